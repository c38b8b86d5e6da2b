/*
 * Backs a tools screen that loads the current user's company clinics and opens a set of modal tool
 * dialogs. Construction stores the endpoint factory, user, live update service and owner window,
 * then starts the clinic load without waiting for it. Each open method raises IsDarkMode, builds a
 * view and its view model, and binds them with Caliburn.Micro's ViewModelBinder. It then shows the
 * view modally and lowers IsDarkMode once the dialog closes or fails. Several tool view models
 * receive the first loaded clinic, so those methods depend on the load having finished.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using PelleZo;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using SELRELIA.Patients.ViewModels;
using SELRELIA.Patients.Views;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace SELRELIA.ViewModels
{
    public class ToolsAndAnalysisViewModel : Screen
    {
        private EndpointFactory _endpointFactory;
        private User _currentUser;
        /// <summary>
        /// Backing list for Clinics. It stays null until LoadDataAsync assigns it, and the open
        /// methods read element 0 directly from it.
        /// </summary>
        private BindableCollection<Clinic> _clinics;
        private bool _isDarkMode;
        private LiveUpdateService liveUpdateService;
        /// <summary>
        /// Passed on to the tool view models that take an owner window; never reassigned after
        /// construction.
        /// </summary>
        private readonly Window _ownerWindow;
        public BindableCollection<Clinic> Clinics
        {
            get { return _clinics; }
            set { _clinics = value; NotifyOfPropertyChange(() => Clinics); }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Held true for as long as an open method's modal dialog is showing; every open method
        /// sets it back to false on close or on error.
        /// </summary>
        public bool IsDarkMode
        {
            get { return _isDarkMode; }
            set { _isDarkMode = value; NotifyOfPropertyChange(() => IsDarkMode); }
        }
        public ToolsAndAnalysisViewModel(User currentUser, EndpointFactory ef, LiveUpdateService service, Window ownerWindow)
        {
            liveUpdateService = service;
            _ownerWindow = ownerWindow;
            _endpointFactory = ef;
            _currentUser = currentUser;
            _isDarkMode = false;
            // The returned task is not awaited, so Clinics stays null until the clinic request
            // completes, and any failure in it is shown through the error view.
            LoadClinicsAndReport();
        }
        /// <summary>
        /// This is async void so the constructor can start it. Exceptions from the load are caught
        /// here because an async void method has no task for a caller to observe.
        /// </summary>
        private async void LoadClinicsAndReport()
        {
            try
            {
                await LoadDataAsync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        public async Task LoadDataAsync()
        {
            // Fetches the clinics of the user's company. The result replaces the whole collection
            // rather than being merged into an existing one, and the Clinics setter raises the
            // change notification.
            var response = await _endpointFactory.CompanyEndpoint.GetClinicsByCompany(_currentUser.IdCompany);
            Clinics = new BindableCollection<Clinic>(response);
        }

        /// <summary>
        /// Runs synchronously despite returning Task, since it contains no await. ShowDialog blocks
        /// until the dialog closes, so the reset of IsDarkMode follows the dialog's lifetime.
        /// </summary>
        public async Task OpenRecallSpecial()
        {
            try
            {
                IsDarkMode = true;
                // Uses the first clinic from the loaded list. If the load has not finished (null)
                // or returned no clinics, indexing throws, and the catch clears IsDarkMode and
                // shows the error view.
                var recallViewModel = new RecallSpecialViewModel(_endpointFactory, _clinics[0], liveUpdateService, _ownerWindow);
                var view = new RecallSpecialView();
                ViewModelBinder.Bind(recallViewModel, view, null);
                view.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }


        }
        public async Task OpenRecall()
        {
            try
            {
                IsDarkMode = true;
                var recallViewModel = new RecallViewModel(_endpointFactory, _clinics[0], liveUpdateService, _ownerWindow);
                var view = new RecallView();



                ViewModelBinder.Bind(recallViewModel, view, null);
                view.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }


        }
        public void OpenRemarkTypes()
        {
            try
            {
                IsDarkMode = true;
                var view = new ClinicRemarkTypeView();
                // Unlike the recall dialogs, this view model gets only the endpoint factory and
                // the first clinic, not the live update service or owner window.
                var recallViewModel = new ClinicRemarkTypeViewModel(_endpointFactory, _clinics[0]);
                ViewModelBinder.Bind(recallViewModel, view, null);
                view.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void OpenReminders()
        {
            try
            {
                IsDarkMode = true;
                var view = new RemindersView();
                var recallViewModel = new RemindersViewModel(_endpointFactory, _clinics[0]);
                ViewModelBinder.Bind(recallViewModel, view, null);
                view.ShowDialog();
                IsDarkMode= false;

            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        public void OpenRemindersNew()
        {
            try
            {
                IsDarkMode = true;
                var view = new RemindersNewView();
                // Of the two reminder dialogs, only this one also receives the live update service
                // and owner window.
                var recallViewModel = new RemindersNewViewModel(_endpointFactory, _clinics[0], liveUpdateService, _ownerWindow);
                ViewModelBinder.Bind(recallViewModel, view, null);
                view.ShowDialog();
                IsDarkMode = false;

            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        public void OpenInvoiceJournal()
        {
            try
            {
                IsDarkMode = true;
                var view = new InvoiceJournalView();
                // The journal view models take only the endpoint factory, so this method and the
                // two below it do not depend on Clinics having loaded.
                var recallViewModel = new InvoiceJournalViewModel(_endpointFactory);
                ViewModelBinder.Bind(recallViewModel, view, null);
                view.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }


        }

        public void InvoiceJournal()
        {
            try
            {
                IsDarkMode = true;
                var view = new AllIvoicesJournalView();
                var recallViewModel = new AllInvoicesJournalViewModel(_endpointFactory); ;
                ViewModelBinder.Bind(recallViewModel, view, null);
                view.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);

            }
        }

        public void PaymentJournal()
        {
            try
            {
                IsDarkMode = true;
                var view = new PaymentJournalView();
                var recallViewModel = new PaymentJournalViewModel(_endpointFactory); ;
                ViewModelBinder.Bind(recallViewModel, view, null);
                view.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);

            }


        }


        public async Task OpenMessagesLog()
        {
            try
            {
                IsDarkMode = true;
                var view = new MessageLogView();
                var logFilter = new MessageLogRequest();
                // The clinic comes from SharedData.SelectedClinic rather than from Clinics, so
                // this dialog uses the shared selection.
                logFilter.idClinic = SharedData.SelectedClinic.IdClinic;  
                logFilter.dateTo = DateTime.Now;
                // Builds a 30-day window ending now: dateFrom is dateTo minus 30 days, and both
                // keep the current time of day.
                logFilter.dateFrom = logFilter.dateTo.AddDays(-30);

                // The categories are awaited before the view model is created, so a failed request
                // goes to the catch and no dialog is shown.
                var res = await _endpointFactory.MessagesEndPoint.GetMessageCategories();
                var mmc = new BindableCollection<MessageCategory>(res);

                var viewModel = new MessageLogViewModel(_endpointFactory, mmc, logFilter); ;
                ViewModelBinder.Bind(viewModel, view, null);
                view.ShowDialog();

            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Open log");
            }
            finally
            {
                // Runs after the dialog closes, after a handled error, and for any exception, so
                // IsDarkMode is reset on every path.
                IsDarkMode = false;
            }
        }

        /// <summary>
        /// Follows OpenMessagesLog's pattern but builds its view model with no arguments and makes
        /// no request here, so it needs no loaded clinic.
        /// </summary>
        public async Task OpenAOLog()
        {
            try
            {
                IsDarkMode = true;
                var view = new AOnlineAppointmentsLogView();

                var viewModel = new AOnlineAppointmentsLogViewModel(); ;
                ViewModelBinder.Bind(viewModel, view, null);
                view.ShowDialog();

            }
            catch (Exception ex)
            {
                // Reports with the same "Open log" label as OpenMessagesLog.
                ExceptionHelper.ErrorHandling(ex, "Open log");
            }
            finally
            {
                IsDarkMode = false;
            }
        }



    }
}
