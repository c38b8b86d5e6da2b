/*
 * Lists a clinic's people and runs the add, edit, delete and dashboard dialogs for the selected
 * person. The list can be filled in two ways. SearchPeople filters the in-memory AllPeople list,
 * and TextChanged, the SharedData reload event and the dialog actions call it. FilterAsync waits
 * for typing to pause, then ResetSearch loads the first server page into People, and LoadMore
 * appends later pages. IsDarkMode is true while a modal dialog is open and goes back to false in
 * finally blocks, so it resets even when the dialog fails.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using SELRELIA.Library.Utils;
using SELRELIA.Patients.Views;
using SELRELIA.Translations;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SELRELIA.Patients.ViewModels
{
    public class PatientsViewModel : Screen
    {
        private BindableCollection<Person> _people;
        /// <summary>
        /// Full local copy that SearchPeople filters; it is replaced whenever SharedData raises
        /// ReloadPerson.
        /// </summary>
        public List<Person> AllPeople;
        private Person _selectedPerson;
        private string _word;
        private EndpointFactory _endpointFactory;
        private LiveUpdateService liveUpdateService;
        private readonly Window _ownerWindow;
        public bool HasMoreItems { get; private set; } = true;
        private bool _isDarkMode;
        private const int PageSize = 50;
        /// <summary>
        /// Number of the last server page loaded; ResetSearch sets it to 1 and LoadMore moves it up
        /// by one after each successful fetch.
        /// </summary>
        private int _currentPage = 1;
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// Cancels the pending debounce when FilterAsync is called again.
        /// </summary>
        private CancellationTokenSource _cts;

        public PatientsViewModel(EndpointFactory EF, LiveUpdateService service, Window ownerWindow)
        {            
            liveUpdateService = service;
            _ownerWindow = ownerWindow;
            _endpointFactory = EF;
            // Copied into a new list, so filtering never changes the shared collection.
            AllPeople = new List<Person>(SharedData.People);
            People = new BindableCollection<Person>(SharedData.People.OrderBy(p => p.LastName));
            // The subscription keeps the list in step with changes made anywhere in the app,
            // including by the dialogs below.
            SharedData.ReloadPerson += SharedData_ReloadPerson;
        }

        /// <summary>
        /// Takes the new list and reapplies the current search text, so an active filter stays in
        /// effect after a reload.
        /// </summary>
        private void SharedData_ReloadPerson(List<Person> people, Person person)
        {
            AllPeople = new List<Person>(people);
            People = SearchPeople(AllPeople, Word);
        }

        public Person SelectedPerson
        {
            get => _selectedPerson;
            set { _selectedPerson = value; NotifyOfPropertyChange(() => SelectedPerson); }
        }
        public string Word
        {
            get => _word;
            set { _word = value; NotifyOfPropertyChange(() => Word); }
        }
        public BindableCollection<Person> People
        {
            get => _people;
            set { _people = value; NotifyOfPropertyChange(() => People); }
        }
        public bool IsDarkMode
        {
            get => _isDarkMode;
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }

        public void TextChanged(object sender, EventArgs args)
        {
            People = SearchPeople(AllPeople, Word);
        }

        /// <summary>
        /// Each space-separated word must match somewhere (AND across words), and a word matches if
        /// it appears in the first name, last name, city or address ignoring case, or in the person
        /// number. For "ann berl", a person is kept only if both "ANN" and "BERL" appear in some
        /// field. Repeated spaces give empty words, and these match everyone. The result is sorted
        /// by first name, while the constructor sorts by last name.
        /// </summary>
        public static BindableCollection<Person> SearchPeople(List<Person> allPeople, string text)
        {
            BindableCollection<Person> FilteredPeople = new(allPeople);

            if (!string.IsNullOrWhiteSpace(text))
            {
                string[] words = text.Split(' ');

                foreach (string searchString in words)
                {
                    FilteredPeople = new BindableCollection<Person>(FilteredPeople.Where(p => (p.FirstName ?? string.Empty).ToUpper().ToString().Contains(searchString.ToUpper())
                    || (p.LastName ?? string.Empty).ToUpper().Contains(searchString.ToUpper()) 
                    || (p.City ?? string.Empty).ToUpper().Contains(searchString.ToUpper())
                    || (p.Address ?? string.Empty).ToUpper().Contains(searchString.ToUpper())
                    || p.PersonNo.ToString().Contains(searchString)));
                }
            }
            return new BindableCollection<Person>(FilteredPeople.OrderBy(p => p.FirstName));
        }

        public async void AddNewPatient()
        {
            try
            {
                // Set before the dialog opens; finally clears it even if creating or binding the
                // view throws.
                IsDarkMode = true;
                AddNewPatientView view = new AddNewPatientView();
                AddNewPatientViewModel viewModel = new AddNewPatientViewModel(_endpointFactory, null, SharedData.SelectedClinic.IdClinic);
                ViewModelBinder.Bind(viewModel, view, null);
                // Only a true result, meaning the user saved, refreshes the list; false or null
                // leave it unchanged.
                bool? wasUserSaving = view.ShowDialog();
                if (wasUserSaving == true)
                {
                    People = SearchPeople(AllPeople, Word);
                }
            }
            catch(Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Add patient failed");
            }
            finally
            {
                IsDarkMode = false;
            }
        }
        public async void EditSelectedPatient()
        {
            if (SelectedPerson != null)
            {                
                try
                {
                    // Fetches the person again by id, so the dialog edits current server data and
                    // not the possibly stale row.
                    SelectedPerson = await _endpointFactory.PersonEndpoint.GetPersonById(SelectedPerson.IdPerson);
                    IsDarkMode = true;
                    AddNewPatientView view = new AddNewPatientView();
                    AddNewPatientViewModel viewModel = new AddNewPatientViewModel(_endpointFactory, SelectedPerson, "");
                    ViewModelBinder.Bind(viewModel, view, null);
                    view.ShowDialog();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ErrorHandling(ex, "Edit patient failed");
                }
                finally
                {
                    IsDarkMode = false;
                }
            }
        }
        public async void DeleteSelectedPatient()
        {
            if (SelectedPerson != null)
            {
                try
                {
                    SelectedPerson = await _endpointFactory.PersonEndpoint.GetPersonById(SelectedPerson.IdPerson);
                    // The server decides whether deletion is allowed, and only then does the user
                    // see a confirmation.
                    bool canDelete = await _endpointFactory.PersonEndpoint.CanDelete(SelectedPerson.IdPerson);
                    if (canDelete)
                    {
                        IsDarkMode = true;
                        ActionConfirmationView view = new ActionConfirmationView();
                        ActionConfirmationViewModel viewModel = new ActionConfirmationViewModel(Resources.deletePerson, Resources.deletePersonQuestion);
                        ViewModelBinder.Bind(viewModel, view, null);
                        bool? userResult = view.ShowDialog();
                        if (userResult == true)
                        {
                            // Runs only after explicit confirmation; a failure goes to the catch
                            // block and the list is not refreshed.
                            await _endpointFactory.PersonEndpoint.DeletePerson(SelectedPerson);
                            People = SearchPeople(AllPeople, Word);
                        }
                    }
                    else
                    {
                        DisplayInfoHelper.ShowShortInfoMessage(Resources.unableDeletePerson, true, InfoType.Warning);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ErrorHandling(ex, "Delete person failed");
                }
                finally
                {
                    IsDarkMode = false;
                }
            }
        }

        public async void OpenPatentDashboardView()
        {
            // Nothing happens unless a person is selected and is a patient.
            if (SelectedPerson != null && SelectedPerson.IsPatient)
            {
                PatientDashboardViewModel viewModel = new PatientDashboardViewModel(SharedData.CurrentUser, _endpointFactory, SharedData.SelectedClinic, _selectedPerson, "", liveUpdateService);
                PatientDashboardView view = new PatientDashboardView();
                ViewModelBinder.Bind(viewModel, view, null);
                viewModel.GoToAgendaEvent += ViewModel_GoToAgendaEvent;               
                view.Owner = _ownerWindow;
                view.ShowDialog();
                // Runs after the modal dashboard closes, so any changes show with the current
                // filter.
                People = SearchPeople(AllPeople, Word);
            }
        }
        private void ViewModel_GoToAgendaEvent(object sender, GoToAgendaParams param)
        {
            // Raises the event again with this view model as sender, so listeners see one source.
            GoToAgendaEvent?.Invoke(this, param);
        }
        public event EventHandler<GoToAgendaParams> GoToAgendaEvent;
        public event EventHandler<EventArgs> PatientDashboardClosed;
        public void OpenPatientDashboardViewFromTreatments(object sender, Treatment t)
        {
            PatientDashboardViewModel viewModel = new PatientDashboardViewModel(SharedData.CurrentUser, _endpointFactory, SharedData.SelectedClinic, t.Person, t.IdTreatment, liveUpdateService);
            PatientDashboardView view = new PatientDashboardView();
            ViewModelBinder.Bind(viewModel, view, null);
            // Adds this event's current handlers to the dashboard directly; handlers added here
            // later are not included, and the sender they receive is the dashboard view model.
            viewModel.GoToAgendaEvent += GoToAgendaEvent;
            view.Owner = _ownerWindow;
            view.ShowDialog();
            // Raised after the modal window closes, so callers can refresh what they show.
            PatientDashboardClosed?.Invoke(this, new EventArgs());
        }

        public bool IsLoading { get; private set; }

        public void MyDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The first page comes from ResetSearch, so the counter advances once the next page arrives,
        /// and the next page is fetched with the current Word. Results are appended to People.
        /// </summary>
        public async void LoadMore()
        {
            IsLoading = true;
            try
            {
                int nextPage = _currentPage + 1;
                PagedResponse<Person> response = await _endpointFactory.PersonEndpoint.GetPagedPeople(SharedData.SelectedClinic.IdCompany, PageSize, Word, nextPage);
                // Advanced only after the fetch succeeds, so after a failure the next call asks
                // for the same page again.
                _currentPage = nextPage;
                HasMoreItems = response.HasNextPage;
                People.AddRange(response.Items);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load more patients failed");
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Prüfen, ob das Ende erreicht wurde
            if (e.VerticalOffset + e.ViewportHeight >= e.ExtentHeight - 10 && !IsLoading && HasMoreItems)
            {
                LoadMore();                
            }
        }
        /// <summary>
        /// Depth-first search that returns the first descendant of type T, checking a child before
        /// its own children, or null if none is found.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child is T t)
                    return t;

                var childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                    return childOfChild;
            }
            return null;
        }

        /// <summary>
        /// Debounces search input. Each call cancels the previous delay, so typing three keys 200
        /// ms apart starts only one search, 700 ms after the last key. The search uses Word, not
        /// the searchString argument.
        /// </summary>
        public async Task FilterAsync(string searchString)
        {
            try
            {
                _cts?.Cancel();
                _cts = new CancellationTokenSource();
                var token = _cts.Token;

                await Task.Delay(700, token);

                // Covers a cancel that arrives just as the delay finishes without throwing.
                if (token.IsCancellationRequested)
                    return;

                await ResetSearch();
            }
            catch(OperationCanceledException)
            {
                //nothing to do
            }
            catch (Exception ex)
            {
                ErrorView view = new ErrorView();
                ErrorViewModel viewModel = new ErrorViewModel(_endpointFactory, "Fehler", Resources.searchPatientsError, ex);
                ViewModelBinder.Bind(viewModel, view, null);
                view.ShowDialog();
            }
        }

        private async Task ResetSearch()
        {
            // Replaces the whole list with the first page for the current text, and the paging
            // state below starts again from there.
            People = await PeopleManager.ResetPatientSearch(Word, _endpointFactory, PageSize);
            HasMoreItems = true;
            // Setting the page to 1 means the next LoadMore asks for page 2.
            _currentPage = 1;
            _scrollViewer?.ScrollToTop();
        }
    }
}
