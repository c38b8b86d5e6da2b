/*
 * Backs a dialog for creating or editing one company cancelling reason, with no colour handling.
 * For a new reason the constructor builds an entity with an empty id and the company id taken from
 * the clinic; for an existing one the caller must await LoadCompanyCancelingReason. Save disables
 * its button and calls SaveAsync, which inserts when the id is empty and updates otherwise. The
 * _saveFailed flag set in SaveAsync decides whether the dialog closes with a true result or the
 * button is re-enabled.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.ViewModels
{
    public class AddEditCompanyCancelingReasonViewModel : Screen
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

        private CompanyCancelingReason _selecteCompanyCancelingReason;
        public CompanyCancelingReason SelectedCompanyCancelingReason
        {
            get { return _selecteCompanyCancelingReason; }
            set
            {
                _selecteCompanyCancelingReason = value;
                NotifyOfPropertyChange(() => SelectedCompanyCancelingReason);
            }
        }

        public AddEditCompanyCancelingReasonViewModel(EndpointFactory endpointFactory, Clinic clinic, CompanyCancelingReason companyCancelingReason)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;

            // When a reason is passed, SelectedCompanyCancelingReason stays null until
            // LoadCompanyCancelingReason completes.
            if (companyCancelingReason == null)
            {
                SelectedCompanyCancelingReason = new CompanyCancelingReason();
                // An empty id is what SaveAsync reads as a new reason to insert.
                SelectedCompanyCancelingReason.IdCompanyCancelingReason = "";
                // The reason is tied to the clinic's company, not to the clinic itself.
                SelectedCompanyCancelingReason.IdCompany = clinic.IdCompany;
            }
        }

        public async Task LoadCompanyCancelingReason(CompanyCancelingReason companyCancelingReason)
        {
            try
            {
                // Fetches by id and replaces any entity the constructor made; on failure the error
                // is reported and the previous value stays in place.
                SelectedCompanyCancelingReason = await _endpointFactory.CompanyCancelingReasonEndpoint.GetCompanyCancelingReasonById(companyCancelingReason.IdCompanyCancelingReason);
            }
            catch (Exception e)
            {
                string message = "Error on loading Cancelling Reason";
                ExceptionHelper.ErrorHandling(e, message);
            }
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
                
                // Sends SelectedCompanyCancelingReason as it stands; there is no field to convert
                // first.
                await SaveAsync();
                // Closes only when the save succeeded, because SaveAsync catches its own
                // errors.
                if (!_saveFailed)
                    TryCloseAsync(true);
                else
                    (src as Button).IsEnabled = true;
            }
            catch (Exception e)
            {
                string message = "Error on saving Cancelling Reason";
                ExceptionHelper.ErrorHandling(e, message);
            }
        }

        /// <summary>
        /// Reset at the start of every SaveAsync and set only in its catch, so Save reads the
        /// result of the latest attempt.
        /// </summary>
        private bool _saveFailed;

        public async Task SaveAsync()
        {
            _saveFailed = false;
            try
            {

                // Only the empty string selects insert; a null id takes the update branch.
                if (SelectedCompanyCancelingReason.IdCompanyCancelingReason == "")
                { 
                    await _endpointFactory.CompanyCancelingReasonEndpoint.InsertCompanyCancelingReason(SelectedCompanyCancelingReason);

                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.cancelingReasonSaved, true);
                }
                else 
                {
                    await _endpointFactory.CompanyCancelingReasonEndpoint.UpdateCompanyCancelingReason(SelectedCompanyCancelingReason);

                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.cancelingReasonUpdated, true);
                }

            }
            catch (Exception e)
            {
                _saveFailed = true;
                string message = "Error on saving Cancelling Reason";
                ExceptionHelper.ErrorHandling(e, message);
            }
        }


    }
}
