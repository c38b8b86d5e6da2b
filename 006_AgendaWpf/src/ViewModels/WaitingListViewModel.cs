/*
 * Shows the company's waiting list in a Caliburn.Micro screen and lets the user add, edit or
 * delete entries, make an entry's person the agenda patient, or open that person's dashboard. The
 * constructor starts loading the list, copies the shared people list and subscribes to live
 * waiting-list changes and shared person reloads; both subscriptions are removed when the view's
 * window closes. Adding, editing and any live change re-fetch the whole list for
 * SharedData.IdCompany, while deleting removes the entry locally. Server calls go through
 * AgendaVM's endpoint factory, and the injected factory is used only for choosing a person.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using SELRELIA.Translations;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace AgendaWpf.ViewModels
{
    public class WaitingListViewModel : Screen
    {
        /// <summary>
        /// Backing field for WaitingListData; each load swaps in a new collection, and only
        /// deletion edits it in place.
        /// </summary>
        public BindableCollection<WaitingList> _waitingListData;
        private BindableCollection<Clinic> _clinics;
        private WaitingList _selectedRecord;
        /// <summary>
        /// Owner of the patient dashboard dialog opened from this screen.
        /// </summary>
        private readonly Window _ownerWindow;
        private EndpointFactory _endpointFactory;

        public List<Person>? People { get; set; }


        public AgendaViewModel AgendaVM { get; set; }

        public Person? Person { get; set; }

        /// <summary>
        /// The list load is started here without being awaited, so the grid fills when the request
        /// completes. The two event subscriptions made here are undone in OnViewAttached's Closed
        /// handler.
        /// </summary>
        public WaitingListViewModel(EndpointFactory endpointFactory, AgendaViewModel agendaVm, Window ownerWindow)
        {
            _endpointFactory = endpointFactory;
            AgendaVM = agendaVm;
            _ownerWindow = ownerWindow;
            Clinics = new BindableCollection<Clinic>(SharedData.UserClinics);
            LoadWaitingListData();
            LoadAllPeople();
            SignalR(agendaVm.liveUpdateService);
            SharedData.ReloadPerson += SharedData_ReloadPerson;
        }

        /// <summary>
        /// Keeps People in step with the shared reload; the single person argument is not used.
        /// </summary>
        private void SharedData_ReloadPerson(List<Person> PeopleUpdates, Person person)
        {
            People = PeopleUpdates;
        }

        /// <summary>
        /// Only attaches the handler and awaits nothing, so it finishes at once.
        /// </summary>
        public async Task SignalR(LiveUpdateService liveUpdateService)
        {

            liveUpdateService.WaitingListChanged += LiveUpdateService_WaitingListChanged;
        }

        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);
            // The dialog is shown with ShowDialog, not activated, so its window closing is what
            // ends it.
            if (view is Window window)
            {
                // Without these removals the shared service and SharedData would still hold this
                // view model and keep reloading its list after the window is gone.
                window.Closed += (sender, e) =>
                {
                    AgendaVM.liveUpdateService.WaitingListChanged -= LiveUpdateService_WaitingListChanged;
                    SharedData.ReloadPerson -= SharedData_ReloadPerson;
                };
            }
        }
        /// <summary>
        /// Any live change reloads the whole list; the group and the changed entry are ignored.
        /// This is async void because it is an event handler, so an exception thrown by the reload
        /// is caught and shown here.
        /// </summary>
        private async void LiveUpdateService_WaitingListChanged(string group, WaitingList wl)
        {
            try
            {
                await LoadWaitingListData();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public WaitingList SelectedRecord
        {
            get
            {
                return _selectedRecord;
            }
            set
            {
                _selectedRecord = value;
                NotifyOfPropertyChange(() => SelectedRecord);
            }
        }

        /// <summary>
        /// Replaces the collection rather than clearing it, so one change notification makes the
        /// grid rebind to the fresh server data.
        /// </summary>
        public async Task LoadWaitingListData()
        {
            List<WaitingList> waitingLists = await AgendaVM._endpointFactory.WaitingListEndpoint.GetWaitingListForCompany(SharedData.IdCompany);

            WaitingListData = new BindableCollection<WaitingList>(waitingLists);
        }

        public BindableCollection<WaitingList> WaitingListData
        {
            get { return _waitingListData; }
            set
            {
                _waitingListData = value;
                NotifyOfPropertyChange(() => WaitingListData);
            }
        }
        public BindableCollection<Clinic> Clinics
        {
            get { return _clinics; }
            set
            {
                _clinics = value;
                NotifyOfPropertyChange(() => Clinics);
            }

        }

        /// <summary>
        /// Contains no await, so it runs synchronously and only copies the shared list reference.
        /// </summary>
        public async Task LoadAllPeople()
        {
            try
            {
                People = SharedData.People;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Cancelling either the person picker or the entry dialog returns without any change. On
        /// confirmation the entry takes the clinic and company of the clinic chosen in the dialog,
        /// which starts on the agenda's selected clinic. It is then inserted and the list
        /// re-fetched. Any exception in these steps is shown in the error view.
        /// </summary>
        public async Task AddNewRecordWaitngList()
        {
            try
            {
                var person = PersonViewHelper.SelectPerson(_endpointFactory, 430, 100);
                //when not selected correctly
                if (person == null)
                    return;

                Person = person;
                var inputview = new Views.AddRecordWaitingListView();
                var vmInput = new AddRecordWaitingListVIewModel(SharedData.UserClinics, AgendaVM.SelectedClinic);
                ViewModelBinder.Bind(vmInput, inputview, null);
                if (inputview.ShowDialog() == true)
                {
                    //if it retured true then were are ready to Add new recor to waiting list a
                    WaitingList waitingList = new WaitingList();
                    waitingList.Person = Person;
                    waitingList.IdPerson = Person.IdPerson;
                    waitingList.IdClinic = vmInput.SelectedClinic.IdClinic;
                    waitingList.IdCompany = vmInput.SelectedClinic.IdCompany;
                    waitingList.Text = vmInput.Text;

                    // The request date is the local time of the insert, not a date the user
                    // enters.
                    waitingList.EntryDateRequest = DateTime.Now;

                    // The returned entry is not shown directly; the reload below brings it in with
                    // the rest of the list.
                    waitingList = await AgendaVM._endpointFactory.WaitingListEndpoint.InsertWaitingList(waitingList);
                    await LoadWaitingListData();


                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }

        /// <summary>
        /// Closes with a false dialog result; the returned task is not awaited.
        /// </summary>
        public void Close(object sender, MouseEventArgs args)
        {
            TryCloseAsync(false);
        }


        /// <summary>
        /// Nothing happens without a selection or if the confirmation is declined. The server
        /// delete comes first, then the entry is removed from the bound collection without a
        /// re-fetch.
        /// </summary>
        public async Task DeleteRecordWaitngList()
        {
            if (SelectedRecord == null)
                return;
            var actionConfirmation = new ActionConfirmationView();
            var vmconfirmation = new ActionConfirmationViewModel(Resources.deletingPatient, Resources.deletePatientQuestion);
            ViewModelBinder.Bind(vmconfirmation, actionConfirmation, null);
            //Confirm delete

            if (actionConfirmation.ShowDialog() == true)
            {
                await AgendaVM._endpointFactory.WaitingListEndpoint.DeleteWaitingList(SelectedRecord);
                WaitingListData.Remove(SelectedRecord);
            }
        }
        /// <summary>
        /// Hands the entry's Person to the agenda and then closes this dialog.
        /// </summary>
        public async Task SelectRecordWaitngList(object sender, MouseEventArgs args)
        {
            if (SelectedRecord == null)
                return;
            await AgendaVM.SetPatientAsync(SelectedRecord.Person);
            Close(sender, args);
        }

        /// <summary>
        /// The selected entry is changed in place before the update call, and EntryDateRequest is
        /// reset to now, so editing also resets the request date.
        /// </summary>
        public async Task EditRecordWaitngList()
        {
            if (SelectedRecord == null)
                return;
            var inputview = new Views.AddRecordWaitingListView();
            var vmInput = new AddRecordWaitingListVIewModel(SharedData.UserClinics, AgendaVM.SelectedClinic, SelectedRecord);
            ViewModelBinder.Bind(vmInput, inputview, null);

            if (inputview.ShowDialog() == true)
            {
                SelectedRecord.IdClinic = vmInput.SelectedClinic.IdClinic;
                SelectedRecord.IdCompany = vmInput.SelectedClinic.IdCompany;
                SelectedRecord.Text = vmInput.Text;

                SelectedRecord.EntryDateRequest = DateTime.Now;

                // The server's copy replaces the selection, and the setter raises the change
                // notification.
                SelectedRecord = await AgendaVM._endpointFactory.WaitingListEndpoint.UpdateWaitingList(SelectedRecord);


                // Re-fetches like LoadWaitingListData, so the grid holds new objects after an
                // edit.
                var waitingLists = await AgendaVM._endpointFactory.WaitingListEndpoint.GetWaitingListForCompany(SharedData.IdCompany);
                WaitingListData = new BindableCollection<WaitingList>(waitingLists);

            }
        }

        public void OpenPatientDashboardView()
        {
            if (SelectedRecord != null)
            {
                // The person is looked up by IdPerson in SharedData.People, not taken from the
                // entry. If no match is found, null is passed on to the dashboard.
                Person person = SharedData.People.Where(p => p.IdPerson == SelectedRecord.IdPerson).FirstOrDefault();

                var dashboardViewModel = new SELRELIA.Patients.ViewModels.PatientDashboardViewModel(SharedData.CurrentUser, AgendaVM._endpointFactory, SharedData.SelectedClinic, person, "", AgendaVM.liveUpdateService, "", null);
                var dashboardView = new SELRELIA.Patients.Views.PatientDashboardView();
                // These flags tell the dashboard it was opened from the waiting list.
                dashboardViewModel.CameFromWaitingList = true;
                dashboardViewModel.CameFromRecall = false;
                dashboardViewModel.CameFromReminder = false;
                ViewModelBinder.Bind(dashboardViewModel, dashboardView, null);
                dashboardViewModel.GoToAgendaEvent += ViewModel_GoToAgendaEvent;
                dashboardView.Owner = _ownerWindow;
                // Modal and owned by the window given at construction, so this screen waits until
                // the dashboard closes.
                dashboardView.ShowDialog();
            }

        }

        /// <summary>
        /// Passes the dashboard's go-to-agenda request on to this screen's own subscribers, then
        /// closes this screen.
        /// </summary>
        private void ViewModel_GoToAgendaEvent(object? sender, GoToAgendaParams param)
        {
            GoToAgendaEvent?.Invoke(this, param);
            TryCloseAsync();
        }

        /// <summary>
        /// Raised only when an opened patient dashboard asks to go to the agenda.
        /// </summary>
        public event EventHandler<GoToAgendaParams> GoToAgendaEvent;
    }
}
