/*
 * Backs a dialog for creating or editing one agenda remark type for a clinic. The view edits
 * separate Name, Colour, IdClinic, IsActive and BlockAppointments properties; LoadAgendaRemarkType
 * fills them from the fetched record, and Save copies them onto SelectedClinicRemarkType before
 * sending it. The constructor always creates an empty entity, then either starts loading the given
 * remark type or sets defaults for a new one. SaveAsync inserts when the id is 0 and updates
 * otherwise, and _saveFailed tells Save whether to close the dialog or re-enable its button.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.ViewModels
{
    public class AddEditClinicRemarkTypeViewModel : Screen
    {
        public EndpointFactory _endpointFactory;

        private Clinic _clinic;
        public Clinic Clinic
        {
            get { return _clinic; }
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }

        /// <summary>
        /// Never null after construction, since the constructor assigns a new instance before any
        /// load can replace it.
        /// </summary>
        private AgendaRemarkType _selectedAgendaRemarkType;
        public AgendaRemarkType SelectedClinicRemarkType
        {
            get { return _selectedAgendaRemarkType; }
            set
            {
                _selectedAgendaRemarkType = value;
                NotifyOfPropertyChange(() => SelectedClinicRemarkType);
            }
        }

        private bool _isColourPickerOpen;
        public bool IsColourPickerOpen
        {
            get { return _isColourPickerOpen; }
            set
            {
                _isColourPickerOpen = value;
                NotifyOfPropertyChange(() => IsColourPickerOpen);
            }
        }

        /// <summary>
        /// Only written by the mouse enter and leave handlers; nothing in this class reads it.
        /// </summary>
        private bool _staysCPOpen;
        public bool StaysCPOpen
        {
            get { return _staysCPOpen; }
            set
            {
                _staysCPOpen = value;
                NotifyOfPropertyChange(() => StaysCPOpen);
            }
        }

        private string _colour;
        public string Colour
        {
            get { return _colour; }
            set
            {
                _colour = value;
                NotifyOfPropertyChange(() => Colour);
            }
        }

        /// <summary>
        /// These form properties are copies of the entity's fields; the entity itself changes only
        /// in Save, so edits are not applied to it until then.
        /// </summary>
        private string _idClinic;
        public string IdClinic
        {
            get { return _idClinic; }
            set
            {
                _idClinic = value;
                NotifyOfPropertyChange(() => IdClinic);
            }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }

        private bool _isActive;
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                NotifyOfPropertyChange(() => IsActive);
            }
        }

        private bool _blockAppointments;
        public bool BlockAppointments
        {
            get { return _blockAppointments; }
            set
            {
                _blockAppointments = value;
                NotifyOfPropertyChange(() => BlockAppointments);
            }
        }

        public AddEditClinicRemarkTypeViewModel(EndpointFactory endpointFactory, Clinic clinic, AgendaRemarkType agendaRemarkType)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            // Created before the branch so Save always has an entity to fill, and so a new remark
            // type keeps the default id that SaveAsync compares with 0.
            _selectedAgendaRemarkType = new AgendaRemarkType();

            if (agendaRemarkType != null)
            {
                // The returned task is not awaited, so the constructor returns at once and the
                // form properties fill in when the fetch completes; errors are caught inside
                // LoadAgendaRemarkType.
                LoadAgendaRemarkType(agendaRemarkType);
            }
            else
            {
                // Defaults for a new remark type: white colour, the current clinic, active, and
                // not blocking appointments.
                Colour = "#ffffff";
                IdClinic = _clinic.IdClinic;
                IsActive = true;
                Name = "";
                BlockAppointments = false;
            }
            

            IsColourPickerOpen = false;
        }

        public async Task LoadAgendaRemarkType(AgendaRemarkType agendaRemarkType)
        {
            try
            {
                // Replaces the entity created in the constructor with the stored record, then
                // copies its fields into the form properties one by one.
                SelectedClinicRemarkType = await _endpointFactory.AgendaRemarkTypeEndpoint.GetById(agendaRemarkType.IdAgendaRemarkType);
                Name = SelectedClinicRemarkType.Name;
                // The stored colour is converted to an integer first, e.g. 16777215, then to hex
                // text behind a '#'.
                Colour = "#" + ColourManager.RGBManager.IntToHexString(Convert.ToInt32(SelectedClinicRemarkType.Colour));
                IdClinic = SelectedClinicRemarkType.IdClinic;
                IsActive = SelectedClinicRemarkType.IsActive;
                BlockAppointments = SelectedClinicRemarkType.BlockAppointments;

            }
            catch (Exception e)
            {
                // Load errors go to ShowErrorView, whereas save errors go through ErrorHandling.
                ExceptionHelper.ShowErrorView(e);
            }
        }


        public void Close()
        {
            TryCloseAsync(false);
        }

        public async Task Save(object src)
        {
            try
            {
                (src as Button).IsEnabled = false;
                // Drops the '#', so "#ffffff" becomes "ffffff" and parses to 16777215; a null or
                // empty Colour throws and is reported by the catch.
                string s = Colour.Remove(0, 1);
                SelectedClinicRemarkType.Colour = int.Parse(s, System.Globalization.NumberStyles.HexNumber);
                // Copies each form property onto the entity, so a form change that is never saved
                // does not reach SelectedClinicRemarkType.
                SelectedClinicRemarkType.Name = Name;
                SelectedClinicRemarkType.IdClinic = IdClinic;
                SelectedClinicRemarkType.IsActive = IsActive;
                SelectedClinicRemarkType.BlockAppointments = BlockAppointments;
                await SaveAsync(); 
                // Stays open when SaveAsync has already caught and reported an error.
                if (!_saveFailed)
                    TryCloseAsync(true);
                else
                    (src as Button).IsEnabled = true;
            }
            catch (Exception e)
            {
                ExceptionHelper.ErrorHandling(e, "Add new Remark Type");
            }
        }

        /// <summary>
        /// Reset at the start of every SaveAsync and set only in its catch, so it reflects the
        /// latest attempt.
        /// </summary>
        private bool _saveFailed;

        public async Task SaveAsync()
        {
            _saveFailed = false;
            try
            {
                // An id of 0 means the remark type is not yet stored and is inserted; any other id
                // is updated.
                if (SelectedClinicRemarkType.IdAgendaRemarkType == 0)
                {
                    await _endpointFactory.AgendaRemarkTypeEndpoint.InsertAgendaRemarkType(SelectedClinicRemarkType);
                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.remarkTypeSaved, true);
                }
                else
                {
                    await _endpointFactory.AgendaRemarkTypeEndpoint.UpdateAgendaRemarkType(SelectedClinicRemarkType);
                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.remarkTypeUpdated, true);
                }
            }
            catch (Exception e)
            {
                _saveFailed = true;
                ExceptionHelper.ErrorHandling(e, "Add new Remark Type");
            }
        }


        public async Task SelectedColourChanged(object sender, SelectionChangedEventArgs args)
        {
            try
            {
                
                // Only closes the popup; sender and args are not read.
                IsColourPickerOpen = false;
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }
        }

        public void OpenColourPicker(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Toggles, so a second click closes a popup that is already open.
            IsColourPickerOpen = !IsColourPickerOpen;
        }

        public void MouseCPEnter(object sender, System.Windows.Input.MouseEventArgs args)
        {
            StaysCPOpen = true;
        }

        public void MouseCPLeave(object sender, System.Windows.Input.MouseEventArgs args)
        {
            StaysCPOpen = false;
        }

    }
}
