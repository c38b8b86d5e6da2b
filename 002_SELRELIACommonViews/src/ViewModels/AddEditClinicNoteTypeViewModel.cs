/*
 * Backs a dialog for creating or editing one clinic note type, using a numeric id and an integer
 * colour. When no note type is given, the constructor prepares a fresh entity with the clinic's id
 * and a white colour; otherwise the caller must await LoadClinicNoteType to fetch it. Save parses
 * the '#' hex colour into the entity's integer Colour, then SaveAsync inserts when the id is 0 and
 * updates otherwise. SaveAsync sets _saveFailed when the endpoint call throws, so Save can keep
 * the dialog open and re-enable its button.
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
    public class AddEditClinicNoteTypeViewModel : Screen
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

        private ClinicNoteType _selecteClinicNoteTypes;
        public ClinicNoteType SelectedClinicNoteTypes
        {
            get { return _selecteClinicNoteTypes; }
            set
            {
                _selecteClinicNoteTypes = value;
                NotifyOfPropertyChange(() => SelectedClinicNoteTypes);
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
        /// Written by the mouse enter and leave handlers only; nothing in this class reads it.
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


        public AddEditClinicNoteTypeViewModel(EndpointFactory endpointFactory, Clinic clinic, ClinicNoteType clinicNoteType)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;

            // For an existing note type, SelectedClinicNoteTypes and Colour remain null until
            // LoadClinicNoteType completes.
            if (clinicNoteType == null)
            {
                SelectedClinicNoteTypes = new ClinicNoteType();
                // No id is assigned, so the insert branch in SaveAsync relies on a fresh
                // ClinicNoteType carrying an id of 0.
                SelectedClinicNoteTypes.IdClinic = clinic.IdClinic;
                Colour = "#ffffff";

            }

            IsColourPickerOpen = false;
        }

        /// <summary>
        /// Has no try/catch, so a failed fetch or a null clinicNoteType surfaces as a faulted task
        /// to whoever awaits it.
        /// </summary>
        public async Task LoadClinicNoteType(ClinicNoteType clinicNoteType)
        {
            SelectedClinicNoteTypes = await _endpointFactory.ClinicNoteTypeEndpoint.GetClinicNoteTypeById(clinicNoteType.IdClinicNoteType);
            // Colour is already an integer here, so it goes straight to IntToHexString, e.g.
            // 16777215 gives the hex text that follows the '#'.
            Colour = "#" + ColourManager.RGBManager.IntToHexString(SelectedClinicNoteTypes.Colour);
        }


        public void Close()
        {
            // A false dialog result marks a cancel; Save closes with true after a successful save.
            TryCloseAsync(false);
        }

        public async Task Save(object src)
        {
            try
            {
                (src as Button).IsEnabled = false;
                // Strips the '#', so "#ffffff" becomes "ffffff", which parses to 16777215 and is
                // stored as the integer colour. A null or empty Colour throws and is reported by
                // the catch.
                string s = Colour.Remove(0, 1);
                SelectedClinicNoteTypes.Colour = int.Parse(s, System.Globalization.NumberStyles.HexNumber);
                await SaveAsync();
                // Closes only after a successful save, since SaveAsync swallows its own exceptions.
                if (!_saveFailed)
                    TryCloseAsync(true);
                else
                    (src as Button).IsEnabled = true;
            }
            catch (Exception e)
            {
                string message = "Error on saving Clinic Note Type";
                ExceptionHelper.ErrorHandling(e, message);
            }
        }

        /// <summary>
        /// Reset at the start of every SaveAsync and set only in its catch, so Save sees the
        /// outcome of the latest attempt.
        /// </summary>
        private bool _saveFailed;

        public async Task SaveAsync()
        {
            _saveFailed = false;
            try
            {

                // 0 marks a note type not yet stored; any other id is treated as an existing
                // record and updated.
                if (SelectedClinicNoteTypes.IdClinicNoteType == 0)
                {
                    await _endpointFactory.ClinicNoteTypeEndpoint.InsertClinicNoteType(SelectedClinicNoteTypes);
                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.clinicNoteTypeSaved, true);
                }
                else
                {
                    await _endpointFactory.ClinicNoteTypeEndpoint.UpdateClinicNoteType(SelectedClinicNoteTypes);
                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.clinicNoteTypeUpdated, true);
                }

            }
            catch (Exception e)
            {
                _saveFailed = true;
                string message = "Error on saving Clinic Note Type";
                ExceptionHelper.ErrorHandling(e, message);
            }
        }


        /// <summary>
        /// Only closes the popup; neither sender nor args is read, so Colour is not changed here.
        /// </summary>
        public async Task SelectedColourChanged(object sender, SelectionChangedEventArgs args)
        {
            try
            {
              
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
