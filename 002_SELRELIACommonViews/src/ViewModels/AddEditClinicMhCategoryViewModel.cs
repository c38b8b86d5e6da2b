/*
 * Backs a dialog for creating or editing one clinic MH category. It holds the entity the view
 * binds to, along with the colour-picker state. For a new category the constructor builds an
 * entity with an empty id, the clinic's id and a white colour; for an existing one the caller must
 * await LoadClinicMHCategories, which fetches the stored record and turns its numeric colour into
 * a '#' hex string. Save turns the hex string back into decimal text on the entity, then SaveAsync
 * inserts or updates depending on whether the id is empty. SaveAsync records the outcome in
 * _saveSucceeded, which Save reads to decide whether to close.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.ViewModels
{
    public class AddEditClinicMhCategoryViewModel : Screen
    {
        public EndpointFactory _endpointFactory;

        /// <summary>
        /// Set false at the start of every SaveAsync call and true only once the endpoint call and
        /// info message have completed, so it describes only the latest attempt.
        /// </summary>
        private bool _saveSucceeded;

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

        private ClinicMHCategory _selecteClinicMHCategories;
        public ClinicMHCategory SelectedClinicMHCategories
        {
            get { return _selecteClinicMHCategories; }
            set
            {
                _selecteClinicMHCategories = value;
                NotifyOfPropertyChange(() => SelectedClinicMHCategories);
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
        /// Only written in this class: true while the pointer is over the picker, false when it
        /// leaves; nothing here reads it.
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


        public AddEditClinicMhCategoryViewModel(EndpointFactory endpointFactory, Clinic clinic, ClinicMHCategory clinicMHCategory)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;

            // When an existing category is passed, nothing is set here, so
            // SelectedClinicMHCategories and Colour stay null until LoadClinicMHCategories has
            // finished.
            if (clinicMHCategory == null)
            {
                SelectedClinicMHCategories = new ClinicMHCategory();
                // An empty id is what SaveAsync reads as not yet stored, which sends the entity to
                // InsertClinicMHCategory.
                SelectedClinicMHCategories.IdClinicMHCategory = "";
                SelectedClinicMHCategories.IdClinic = clinic.IdClinic;
                Colour = "#ffffff";

            }

            IsColourPickerOpen = false;
        }

        public async Task LoadClinicMHCategories(ClinicMHCategory clinicMHCategory)
        {
            try
            {

                // Only the id of the given category is used; the full record comes from the
                // endpoint. Errors are reported through ErrorHandling and do not reach the caller.
                SelectedClinicMHCategories = await _endpointFactory.ClinicMHEndpoint.GetClinicMHCategoryById(clinicMHCategory.IdClinicMHCategory);
                // The stored colour is decimal text, so "16777215" becomes the integer 16777215
                // before IntToHexString and the '#' prefix are applied. A non-numeric value throws
                // and is reported by the catch below.
                Colour = "#" + ColourManager.RGBManager.IntToHexString(Convert.ToInt32(SelectedClinicMHCategories.Colour)); 
                
            }
            catch (Exception e)
            {
                string message = "Error on loading Clinic MH Category";
                ExceptionHelper.ErrorHandling(e, message);
            }
        }


        public void Close()
        {
            // Closing with a false dialog result lets the caller tell a cancel apart from the true
            // result Save uses after a successful save.
            TryCloseAsync(false);
        }

        public async Task Save(object src)
        {
            try
            {
                (src as Button).IsEnabled = false;
                // The button stays disabled while the request runs, so a second click cannot start
                // another save. Remove drops the leading '#', turning "#ffffff" into "ffffff"; a
                // null or empty Colour throws and lands in the catch below.
                string s = Colour.Remove(0, 1);
                // The hex text is parsed as a number and stored back as decimal text, e.g.
                // "ffffff" to 16777215 to "16777215", the same form LoadClinicMHCategories reads.
                SelectedClinicMHCategories.Colour = int.Parse(s, System.Globalization.NumberStyles.HexNumber).ToString();
                await SaveAsync();
                // SaveAsync reports its own failures and does not rethrow, so its outcome is
                // checked before closing.
                if (_saveSucceeded)
                    TryCloseAsync(true);
                else
                    (src as Button).IsEnabled = true;
            }
            catch (Exception e)
            {
                string message = "Error on saving Clinic MH Category";
                ExceptionHelper.ErrorHandling(e, message);
            }
        }

        public async Task SaveAsync()
        {
            _saveSucceeded = false;
            try
            {

                // The id is compared with the empty string only, so a null id takes the update
                // branch.
                if (_selecteClinicMHCategories.IdClinicMHCategory == "")
                {
                    await _endpointFactory.ClinicMHEndpoint.InsertClinicMHCategory(_selecteClinicMHCategories);
                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.clinicMHCategorySaved, true);
                }
                else
                {
                    await _endpointFactory.ClinicMHEndpoint.UpdateClinicMHCategory(_selecteClinicMHCategories);
                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.clinicMHCategoryUpdated, true);
                }
                // Reached only if neither the endpoint call nor the info message threw.
                _saveSucceeded = true;

            }
            catch (Exception e)
            {
                string message = "Error on saving Clinic MH Category";
                ExceptionHelper.ErrorHandling(e, message);
            }
        }


        /// <summary>
        /// Only closes the popup; neither sender nor args is read, so this method does not change
        /// Colour.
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
            // Toggles, so a second click on the same element closes a popup that is already open.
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
