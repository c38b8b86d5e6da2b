/*
 * Backs a dialog that adds or edits an MH toolbox group of the selected clinic, holding its name
 * and colour. The constructor picks the mode from whether a group is passed and, when editing,
 * turns the stored decimal colour into a "#RRGGBB" string for the view. AddNewAsync turns that
 * string back into decimal text, inserts a new group or updates the passed one, then reloads the
 * shared group data. AddNew closes the dialog only after a successful save.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo.ApiResponse;
using SELRELIA.Translations;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace SELRELIA.CommonViews.ViewModels
{
    public class AddNewMHToolboxGroupViewModel : Screen
    {
        /// <summary>
        /// Set once in the constructor; AddNewAsync reads it to choose insert or update.
        /// </summary>
        public Mode mode;
        private EndpointFactory _endpointFactory;
        private string _text;
        /// <summary>
        /// Starting colour for a new group; editing replaces it with the group's own colour.
        /// </summary>
        private string _colour = "#111111";
        /// <summary>
        /// When editing, AddNewAsync writes Name and Colour into this instance before the update
        /// call, so it holds the new values even if the update fails.
        /// </summary>
        public ClinicMHToolboxGroup _selectedGroup;

        /// <summary>
        /// Read only for its count, which sets a new group's Position.
        /// </summary>
        public BindableCollection<ClinicMHToolboxGroup> Groups { get; set; }

        public AddNewMHToolboxGroupViewModel(EndpointFactory ef, BindableCollection<ClinicMHToolboxGroup> groups, ClinicMHToolboxGroup g)
        {
            _endpointFactory = ef;
            Groups = groups;
            _selectedGroup = g;

            if (_selectedGroup == null)
            {
                mode = Mode.Adding;
            }
            else
            {
                mode = Mode.Editing;
                Text = _selectedGroup.Name;
                // Stored decimal becomes uppercase hex padded to six digits, e.g. "16711680" gives
                // "FF0000", shown as "#FF0000".
                Colour = Convert.ToInt32(_selectedGroup.Colour).ToString("X6");
                Colour = "#" + Colour;
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                NotifyOfPropertyChange(() => Text);
            }
        }

        public string Colour
        {
            get { return _colour; }
            set
            {
                _colour = value;
                NotifyOfPropertyChange(() => Colour);
            }
        }

        public enum Mode
        {
            Adding,
            Editing
        }

        public void Close()
        {
            TryCloseAsync(false);
        }

        /// <summary>
        /// Disables the pressed button so the save runs once; it is enabled again if AddNewAsync
        /// fails, and stays disabled if this method throws.
        /// </summary>
        public async Task AddNew(object src)
        {
            try
            {
                (src as System.Windows.Controls.Button).IsEnabled = false;

                await AddNewAsync();
                if (!_saveFailed)
                    TryCloseAsync(true);
                else
                    (src as System.Windows.Controls.Button).IsEnabled = true;
            }
            catch (Exception e)
            {
                Common.ExceptionHelper.ErrorHandling(e, "Error on saving MH Toolbox Group");
            }
        }

        private bool _saveFailed;

        /// <summary>
        /// Errors are shown here and not rethrown, so AddNew keeps the dialog open after a failed
        /// save.
        /// </summary>
        public async Task AddNewAsync()
        {
            _saveFailed = false;
            try
            {
                if (mode == Mode.Adding)
                {
                    var group = new ClinicMHToolboxGroup();

                    group.Name = Text;
                    group.IdClinic = SharedData.SelectedClinic.IdClinic;
                    // Appends the new group after the existing ones, e.g. 3 groups give Position
                    // 4.
                    group.Position = Groups.Count + 1;
                    // Drops the leading "#" and parses the rest as hex; the default "#111111" is
                    // stored as "1118481". A string that is not hex throws, which marks the save
                    // as failed below.
                    int value = int.Parse(Colour.Remove(0, 1), NumberStyles.HexNumber);
                    group.Colour = value.ToString();

                    await _endpointFactory.ClinicMHEndpoint.InsertClinicMHToolboxGroup(group);
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.MHToolboxGroupSaved, true, InfoType.Success); ;
                    // Reloads the shared group data from the server after the insert succeeded.
                    await SharedData.LoadMhGroups(_endpointFactory);

                }
                else
                {
                    _selectedGroup.Name = Text;
                    int value = int.Parse(Colour.Remove(0, 1), NumberStyles.HexNumber);
                    _selectedGroup.Colour = value.ToString();

                    await _endpointFactory.ClinicMHEndpoint.UpdateClinicMHToolboxGroup(_selectedGroup);
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.MHToolboxGroupUpdated, true, InfoType.Success); ;
                    await SharedData.LoadMhGroups(_endpointFactory);
                }
            }
            catch (Exception e)
            {
                // Read by AddNew, which then re-enables the button and leaves the dialog open.
                _saveFailed = true;
                Common.ExceptionHelper.ErrorHandling(e, "Error on saving MH Toolbox Group");
            }

        }
    }
}
