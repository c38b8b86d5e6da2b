/*
 * Backs a dialog that creates or edits one clinic appointment type. The constructor stores the
 * endpoint factory and fills the duration list through LoadItems. It then either takes the passed
 * type, turning its stored Colour into a "#" hex string, or starts a blank type tied to the clinic
 * id. Save turns the colour string back into an integer, copies the chosen duration, and inserts
 * or updates depending on ActionText. CopyFromDefault asks the server to add the default types to
 * the clinic. Save closes with true only after its call succeeds, CopyFromDefault closes with true
 * even after an error, and Close returns false.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SELRELIA.ClinicAdministration.ViewModels
{
    public class AddClinicAppTypesViewModel : Screen
    {
        public EndpointFactory _endpointFactory;
        PelleZo.User _currentUser;
        BindableCollection<int> _durations;

        public BindableCollection<int> Durations
        {
            get { return _durations; }
            set
            { _durations = value; NotifyOfPropertyChange(() => Durations); }
        }

        int _selectedDuration;

        public int SelectedDuration
        {
            get { return _selectedDuration; }
            set
            { _selectedDuration = value; NotifyOfPropertyChange(() => SelectedDuration); }
        }
        BindableCollection<AppointmentTypeGroup> _appointmentTypeGroups;

        public BindableCollection<AppointmentTypeGroup> AppointmentTypeGroups
        {
            get { return _appointmentTypeGroups; }
            set
            { _appointmentTypeGroups = value; NotifyOfPropertyChange(() => AppointmentTypeGroups); }
        }
        AppointmentTypeGroup _selectedAppointmentTypeGroups;

        public AppointmentTypeGroup SelectedAppointmentTypeGroups
        {
            get { return _selectedAppointmentTypeGroups; }
            set
            { _selectedAppointmentTypeGroups = value; NotifyOfPropertyChange(() => SelectedAppointmentTypeGroups); }
        }

        ClinicAppointmentType _clinicAppointmentType;

        public ClinicAppointmentType SelectedClinicAppointmentType
        {
            get { return _clinicAppointmentType; }
            set
            { _clinicAppointmentType = value; NotifyOfPropertyChange(() => SelectedClinicAppointmentType); }
        }

        string _contractColour;

        public string ContractColour
        {
            get { return _contractColour; }
            set
            { _contractColour = value; NotifyOfPropertyChange(() => ContractColour); }
        }

        string _actionText;

        public string ActionText
        {
            get { return _actionText; }
            set
            { _actionText = value; NotifyOfPropertyChange(() => ActionText); }
        }

        bool _disable;

        public bool Disable
        {
            get { return _disable; }
            set
            { _disable = value; NotifyOfPropertyChange(() => Disable); }
        }
        /// <summary>
        /// ActionText drives both the Save branch and the Disable flag: "Edit" sets Disable to
        /// false and any other text sets it to true. LoadItems is not awaited, but its body
        /// contains no await, so it runs to completion and the durations exist before the
        /// constructor continues.
        /// </summary>
        public AddClinicAppTypesViewModel(EndpointFactory endpointFactory, ClinicAppointmentType clinicAppointmentType, string actionText, string IdClinic)
        {
            _endpointFactory = endpointFactory;
            ActionText = actionText;
            IdClinicFromContructor = IdClinic;

            LoadItems(_endpointFactory, clinicAppointmentType);



            if (clinicAppointmentType != null)
            {
                SelectedClinicAppointmentType = clinicAppointmentType;
                // A stored Colour integer becomes "#" plus its hex string; a type with no colour
                // leaves ContractColour unset.
                if (SelectedClinicAppointmentType.Colour.HasValue)
                    ContractColour = '#' + ColourManager.RGBManager.IntToHexString(SelectedClinicAppointmentType.Colour.Value);;
            }
            else
            {
                // A new type gets only the clinic id here; Duration and Colour are filled in later
                // by Save.
                SelectedClinicAppointmentType = new ClinicAppointmentType();
                SelectedClinicAppointmentType.IdClinic = IdClinic;
            }

            if (actionText == "Edit")
            {
                Disable = false;
            }
            else
            {
                Disable = true;
            }



        }

        string _idClinic;
        public string IdClinicFromContructor
        {
            get { return _idClinic; }
            set
            { _idClinic = value; NotifyOfPropertyChange(() => IdClinicFromContructor); }
        }
        /// <summary>
        /// Builds the 15-minute duration list and, when editing, selects the type's current
        /// Duration. Errors are shown through the shared error view instead of propagating to the
        /// constructor.
        /// </summary>
        public async Task LoadItems(EndpointFactory endpointFactory, ClinicAppointmentType clinicAppointmentType)
        {
            try
            {

                //fill duration drop down
                Durations = new BindableCollection<int>();


                AppointmentTypeGroups = null;


                // The loop adds 0, 15, 30, 45, 60, 75, 90, 105 and 120, nine values, and stops at
                // 135 because it is no longer below 125.
                for (int i = 0; i < 125; i += 15)
                {
                    Durations.Add(i);
                }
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
        /// <summary>
        /// Gives keyboard focus to the text box that raised this event; the sender is cast to a
        /// TextBox.
        /// </summary>
        public void TextBoxLoaded(object sender, EventArgs args)
        {
            (sender as System.Windows.Controls.TextBox).Focus();
        }
        /// <summary>
        /// The dialog closes with true only when saving succeeded; on failure the error view is
        /// shown and the dialog stays open.
        /// </summary>
        public async Task Save(object sender, EventArgs args)
        {
            try
            {
                // ContractColour is expected to be '#' followed by hex digits: for "#FF0000" the
                // first character is removed and "FF0000" parses to 16711680.
                string colour = ContractColour.Remove(0, 1);
                SelectedClinicAppointmentType.Colour = int.Parse(colour, System.Globalization.NumberStyles.HexNumber);
                SelectedClinicAppointmentType.Duration = SelectedDuration;
                // Only the exact text "Save" inserts; every other ActionText, such as "Edit",
                // updates the existing record.
                if (ActionText == "Save")
                {
                    await _endpointFactory.ClinicAppointmentTypeEndpoint.InsertClinicAppointmentType(SelectedClinicAppointmentType);
                }
                else
                {
                    await _endpointFactory.ClinicAppointmentTypeEndpoint.UpdateClinicAppointmentType(SelectedClinicAppointmentType);
                }
                TryCloseAsync(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        public async Task CopyFromDefault(object sender, EventArgs args)
        {
            try
            {
                // Uses the clinic id passed to the constructor, not anything on
                // SelectedClinicAppointmentType.
                await _endpointFactory.ClinicAppointmentTypeEndpoint.AddAllDefaultAppointmentTypesToClinic(IdClinicFromContructor);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
            // This call sits outside the try, so the dialog closes with true even after an error
            // view has been shown.
            TryCloseAsync(true);
        }

        /// <summary>
        /// Closes with false, so the caller can tell that nothing was saved.
        /// </summary>
        public void Close(object sender, MouseEventArgs args)
        {
            TryCloseAsync(false);
        }

    }
}
