/*
 * Backs a dialog that adds or edits a button item inside an MH toolbox group: its label, action
 * text and colour. The constructor picks the mode from whether an item is passed and fills Colour
 * as "#RRGGBB", from the group's colour for a new item or from the item's own colour when editing.
 * AddNewAsync converts the colour back to decimal text, inserts a new item linked to the group or
 * updates the passed one, then reloads the shared subgroup data. AddNew closes the dialog only
 * after a successful save.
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
    public class AddNewMHToolboxItemViewModel : Screen
    {
        public Mode mode;
        private EndpointFactory _endpointFactory;
        private ClinicMHToolboxGroup _selectedGroup;
        /// <summary>
        /// Read only for its count, which sets a new item's Position.
        /// </summary>
        private BindableCollection<ClinicMHToolboxItem> Subgroups;
        public ClinicMHToolboxItem _selectedSubgroup;
        /// <summary>
        /// Both constructor branches overwrite this default, so it never reaches the view.
        /// </summary>
        private string _colour = "#11111111";
        private string _buttonName = "";
        private string _buttonText = "";

        public AddNewMHToolboxItemViewModel(EndpointFactory ef, ClinicMHToolboxGroup g, BindableCollection<ClinicMHToolboxItem> subgroups, ClinicMHToolboxItem selectedSubgroup)
        {
            _selectedSubgroup = selectedSubgroup;

            // A null item means adding; the group's colour then becomes the new item's starting
            // colour.
            if (selectedSubgroup == null)
            {
                mode = Mode.Adding;

                // Decimal colour becomes uppercase hex padded to six digits with "#", e.g. "65280"
                // gives "#00FF00".
                Colour = Convert.ToInt32(g.Colour).ToString("X6");
                Colour = "#" + Colour;
            }
            else
            {
                mode = Mode.Editing;

                // ButtonName carries the item's ButtonText and ButtonText carries its
                // ButtonActionText; AddNewAsync writes them back with the same mapping.
                ButtonName = _selectedSubgroup.ButtonText;
                ButtonText = _selectedSubgroup.ButtonActionText;
                Colour = Convert.ToInt32(_selectedSubgroup.ButtonColour).ToString("X6");
                Colour = "#" + Colour;
            }

            // Set in both modes; in adding mode it supplies the group id of the new item.
            SelectedGroup = g;
            Subgroups = subgroups;
            _selectedSubgroup = selectedSubgroup;
            _endpointFactory = ef;
        }

        public string ButtonName
        {
            get { return _buttonName; }
            set
            {
                _buttonName = value;
                NotifyOfPropertyChange(() => ButtonName);
            }
        }

        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                _buttonText = value;
                NotifyOfPropertyChange(() => ButtonText);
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

        public ClinicMHToolboxGroup SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                _selectedGroup = value;
                NotifyOfPropertyChange(() => SelectedGroup);
            }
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
                Common.ExceptionHelper.ErrorHandling(e, "Error on saving MH Toolbox Item");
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
                    var item = new ClinicMHToolboxItem();
                    // Links the new item to the group chosen for this dialog.
                    item.IdClinicMHTooboxGroup = SelectedGroup.IdClinicMHToolboxGroup;
                    item.ButtonText = ButtonName;
                    item.ButtonActionText = ButtonText;
                    // Appends the item after the group's existing ones, e.g. 2 items give Position
                    // 3.
                    item.Position = Subgroups.Count + 1;
                    // Drops the leading "#" and parses the rest as hex, e.g. "#00FF00" is stored
                    // as "65280"; text that is not hex throws and marks the save as failed below.
                    int value = int.Parse(Colour.Remove(0, 1), NumberStyles.HexNumber);
                    item.ButtonColour = value.ToString();

                    await _endpointFactory.ClinicMHEndpoint.InsertClinicMHToolboxItem(item);
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.MHToolboxItemSaved, true, InfoType.Success); ;
                    // Reloads the shared subgroup data from the server after the insert.
                    await SharedData.LoadMhSubgroups(_endpointFactory);
                }
                else
                {
                    // Edits the passed item in place before the update call, so it keeps the new
                    // values even if the update fails.
                    _selectedSubgroup.ButtonText = ButtonName;
                    _selectedSubgroup.ButtonActionText = ButtonText;
                    int value = int.Parse(Colour.Remove(0, 1), NumberStyles.HexNumber);
                    _selectedSubgroup.ButtonColour = value.ToString();

                    await _endpointFactory.ClinicMHEndpoint.UpdateClinicMHToolboxItem(_selectedSubgroup);
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.MHToolboxItemUpdated, true, InfoType.Success); ;
                    await SharedData.LoadMhSubgroups(_endpointFactory);
                }
            }
            catch (Exception e)
            {
                // Read by AddNew, which then re-enables the button and leaves the dialog open.
                _saveFailed = true;
                Common.ExceptionHelper.ErrorHandling(e, "Error on saving MH Toolbox Item");
            }

        }
    }
}
