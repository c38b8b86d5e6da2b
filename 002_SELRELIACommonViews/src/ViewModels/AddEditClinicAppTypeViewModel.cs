/*
 * Runs a dialog that adds or edits a clinic appointment type, with its colour and duration. With
 * no record passed, the constructor builds a new one with an empty id and a white colour; the
 * duration choices are always filled. An existing record's full data comes from
 * LoadClinicAppointmentType. Colour is held as '#'-prefixed hex text for the picker and turned
 * back into an int on Save, and the mouse handlers toggle the picker's open state. Save then calls
 * SaveAsync, which inserts or updates by whether the id is empty and sets _saveFailed so the
 * dialog stays open after an error.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Caliburn.Micro;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using System.Windows.Controls;
using System.Windows.Input;
using PelleZo.ApiRequest;
using SELRELIA.CommonViews.Views;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Classes;
using SELRELIA.Translations;
using ColourManager;
using Newtonsoft.Json;

namespace SELRELIA.CommonViews.ViewModels
{
    public class AddEditClinicAppTypeViewModel : Screen
    {
        /// <summary>
        /// Gives the appointment type endpoint used for load and save; the constructor sets it.
        /// </summary>
        public EndpointFactory _endpointFactory;

        /// <summary>
        /// Set by SaveAsync when its insert or update throws; Save reads it right after the await
        /// to choose between closing and re-enabling the button.
        /// </summary>
        private bool _saveFailed;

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

        private ClinicAppointmentType _selecteClinicAppointmentTypes;

        public ClinicAppointmentType SelectedClinicAppointmentTypes
        {
            get { return _selecteClinicAppointmentTypes; }
            set
            {
                _selecteClinicAppointmentTypes = value;
                NotifyOfPropertyChange(() => SelectedClinicAppointmentTypes);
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

        private bool _staysCPOpen;

        /// <summary>
        /// True while the mouse is over the colour picker and false once it leaves, set by
        /// MouseCPEnter and MouseCPLeave.
        /// </summary>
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

        /// <summary>
        /// Text such as '#ffffff'. Save removes the first character and parses the rest as hex, so
        /// the leading '#' must be present.
        /// </summary>
        public string Colour
        {
            get { return _colour; }
            set { _colour = value; NotifyOfPropertyChange(() => Colour); }
        }

        private BindableCollection<int> _durations;
        public BindableCollection<int> Durations
        {
            get { return _durations; }
            set
            {
                _durations = value;
                NotifyOfPropertyChange(() => Durations);
            }
        }
        private int _selectedDuration;
        public int SelectedDuration
        {
            get { return _selectedDuration; }
            set
            {
                _selectedDuration = value;
                NotifyOfPropertyChange(() => SelectedDuration);
            }
        }

        private BindableCollection<AppointmentTypeGroup> _appointmentTypeGroups;
        public BindableCollection<AppointmentTypeGroup> AppointmentTypeGroups
        {
            get { return _appointmentTypeGroups; }
            set
            {
                _appointmentTypeGroups = value;
                NotifyOfPropertyChange(() => AppointmentTypeGroups);
            }
        }
        private AppointmentTypeGroup _selectedAppointmentTypeGroups;
        public AppointmentTypeGroup SelectedAppointmentTypeGroups
        {
            get { return _selectedAppointmentTypeGroups; }
            set
            {
                _selectedAppointmentTypeGroups = value;
                NotifyOfPropertyChange(() => SelectedAppointmentTypeGroups);
            }
        }


        public AddEditClinicAppTypeViewModel(EndpointFactory endpointFactory, Clinic clinic, ClinicAppointmentType clinicAppointmentType)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            
            // Add mode: the empty id makes SaveAsync insert, and the white default gives Save a
            // colour to parse. In edit mode Colour is left unset here until
            // LoadClinicAppointmentType sets it.
            if (clinicAppointmentType == null)
            {
                SelectedClinicAppointmentTypes = new PelleZo.ApiResponse.ClinicAppointmentType();
                SelectedClinicAppointmentTypes.IdClinicAppointmentType = "";
                SelectedClinicAppointmentTypes.IdClinic = clinic.IdClinic;
                Colour = "#ffffff";
            }
            // Started without awaiting, but LoadItems contains no await, so the durations are
            // filled before the constructor continues.
            LoadItems(_endpointFactory, clinicAppointmentType);
            IsColourPickerOpen = false;
        }

        public async Task LoadClinicAppointmentType(ClinicAppointmentType clinicAppointmentType)
        {
            try
            {
                SelectedClinicAppointmentTypes = await _endpointFactory.ClinicAppointmentTypeEndpoint.GetClinicAppointmentTypeById(clinicAppointmentType.IdClinicAppointmentType);
                // The stored int colour goes through RGBManager.IntToHexString and gets a '#'
                // prefix, the same form Save strips and parses back to an int.
                Colour = "#" + RGBManager.IntToHexString(Convert.ToInt32(SelectedClinicAppointmentTypes.Colour));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error on loading appointment type");
            }
          
        }

        public async Task LoadItems(EndpointFactory endpointFactory, ClinicAppointmentType clinicAppointmentType)
        {
            try
            {
                Durations = new BindableCollection<int>();
                // The group list is cleared, so no group choices are offered.
                AppointmentTypeGroups = null ;

                // Durations run 0, 15, 30 … 105, eight values in all; 120 is left out by the <
                // test.
                for (int i = 0; i < 120; i += 15)
                {
                    Durations.Add(i);
                }

                // Only edit mode preselects the record's duration; add mode keeps SelectedDuration
                // at 0, which is the first choice.
                if (clinicAppointmentType != null)
                {
                    SelectedDuration = clinicAppointmentType.Duration;
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }

        public void Close()
        {
            // Closes with a false result; Save is the path that closes with true.
            TryCloseAsync(false);
        }

        public async Task Save(object src)
        {
            try
            {
                (src as Button).IsEnabled = false;
                // Example: '#ffffff' becomes 'ffffff', which parses as hex to 16777215 and is
                // stored as the record's int colour.
                string colour = Colour.Remove(0, 1);
                SelectedClinicAppointmentTypes.Colour = int.Parse(colour, System.Globalization.NumberStyles.HexNumber);
                SelectedClinicAppointmentTypes.Duration = SelectedDuration;

                await SaveAsync();
                // The dialog closes with true only when SaveAsync has not caught and reported an
                // error.
                if (!_saveFailed)
                    TryCloseAsync(true);
                else
                    (src as Button).IsEnabled = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Add new appointment type");
            }
        }
        public async Task SaveAsync()
        {
            try
            {
                // Reset first so a failure from an earlier attempt does not carry over to a retry.
                _saveFailed = false;
                // The empty id the constructor sets for a new record selects insert; any other id
                // updates the existing record.
                if (SelectedClinicAppointmentTypes.IdClinicAppointmentType == "")
                {
                    await _endpointFactory.ClinicAppointmentTypeEndpoint.InsertClinicAppointmentType(SelectedClinicAppointmentTypes);
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.clinicAppointmentTypeSaved, true, InfoType.Success);
                }
                else
                {
                    await _endpointFactory.ClinicAppointmentTypeEndpoint.UpdateClinicAppointmentType(SelectedClinicAppointmentTypes);
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.clinicAppointmentTypeUpdated, true, InfoType.Success);
                }


            }
            catch (Exception ex)
            {
                // Reported and flagged rather than rethrown, so Save's own catch does not see it
                // and Save decides from _saveFailed.
                _saveFailed = true;
                ExceptionHelper.ErrorHandling(ex, "Add new appointment type");
            }


        }

        public async Task SelectedColourChanged(object sender, SelectionChangedEventArgs args)
        {
            try
            {
                // Any change of the selected colour closes the picker; sender and args are not
                // read.
                IsColourPickerOpen = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }

        public void OpenColourPicker(object sender, MouseButtonEventArgs e)
        {
            // Each click flips the picker, so a second click closes it again.
            IsColourPickerOpen = !IsColourPickerOpen;
        }

        public void MouseCPEnter(object sender, MouseEventArgs args)
        {
            StaysCPOpen = true;
        }

        public void MouseCPLeave(object sender, MouseEventArgs args)
        {
            StaysCPOpen = false;
        }
    }
}
