/*
 * Backs the clinic-administration dashboard as a Caliburn.Micro screen. It holds the company's
 * clinics and practitioners as bindable lists, filters practitioners by name, and opens modal
 * dialogs to add, edit or delete clinics and employees and to manage privileges and users. The
 * constructor starts the first load without awaiting it. Each dialog action sets IsDarkMode to
 * true before the modal opens and back to false afterwards or on error. The clinic and employee
 * actions then re-read the affected list from the endpoints, and deletions remove dependent
 * records one at a time before the parent record.
 */
using Caliburn.Micro;
using SELRELIA.ClinicAdministration.Views;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Translations;
using PelleZo;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace SELRELIA.ClinicAdministration.ViewModels;

public class DashboardViewModel : Screen
{
    #region Fields

    /// <summary>
    /// Supplies IdCompany for every company-scoped query and is handed to each child dialog's view
    /// model.
    /// </summary>
    private User _currentUser;
    /// <summary>
    /// Source of every endpoint call in this class; it is passed unchanged to the child view
    /// models.
    /// </summary>
    public EndpointFactory _endpointFactory;
    private Clinic _selectedClinic;
    private Employee _selectedEmployee;
    private BindableCollection<Clinic> _clinics;
    private BindableCollection<Employee> _practitioners;
    /// <summary>
    /// The list shown after filtering. After a load or reload it is the same instance as
    /// _practitioners, because the properties assign the reference rather than a copy.
    /// </summary>
    private BindableCollection<Employee> _practitionersSearch;
    /// <summary>
    /// Cleared to an empty string whenever practitioners are reloaded after an add or edit. Search
    /// reads its text from the TextBox sender, not from this field.
    /// </summary>
    private string _searchBy;
    /// <summary>
    /// True only while a modal child dialog is open. Every dialog action resets it on both the
    /// normal path and the error path.
    /// </summary>
    private bool _isDarkMode;

    #endregion

    #region Properties

    /// <summary>
    /// EditClinic and DeleteClinic return without doing anything while this is null.
    /// </summary>
    public Clinic SelectedClinic
    {
        get => _selectedClinic;
        set
        {
            _selectedClinic = value;
            NotifyOfPropertyChange(() => SelectedClinic);
        }
    }

    public BindableCollection<Clinic> Clinics
    {
        get => _clinics;
        set
        {
            _clinics = value;
            NotifyOfPropertyChange(() => Clinics);
        }
    }

    /// <summary>
    /// EditEmployee and DeleteEmployee return early when this is null, but PractitionerSelect
    /// passes it to the dialog without checking.
    /// </summary>
    public Employee SelectedEmployee
    {
        get => _selectedEmployee;
        set
        {
            _selectedEmployee = value;
            NotifyOfPropertyChange(() => SelectedEmployee);
        }
    }

    public BindableCollection<Employee> Practitioners
    {
        get => _practitioners;
        set
        {
            _practitioners = value;
            NotifyOfPropertyChange(() => Practitioners);
        }
    }

    public BindableCollection<Employee> PractitionersSearch
    {
        get => _practitionersSearch;
        set
        {
            _practitionersSearch = value;
            NotifyOfPropertyChange(() => PractitionersSearch);
        }
    }

    public string SearchBy
    {
        get => _searchBy;
        set
        {
            _searchBy = value;
            NotifyOfPropertyChange(() => SearchBy);
        }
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

    #endregion

    /// <summary>
    /// Both dependencies must be non-null, because the load started here immediately reads
    /// _currentUser.IdCompany and the endpoints.
    /// </summary>
    public DashboardViewModel(User currentUser, EndpointFactory endpointFactory)
    {
        SearchBy = "";
        _currentUser = currentUser;
        _endpointFactory = endpointFactory;
        // Sets the backing field directly, so no change notification is raised during
        // construction.
        _isDarkMode = false;
        // A constructor cannot await, so the load runs on its own. Clinics and Practitioners
        // remain null until it finishes, and any failure is caught by the wrapper rather than by
        // the caller.
        LoadDataWithErrorViewAsync();
    }

    /// <summary>
    /// Declared async void so the constructor can start it. Exceptions cannot reach any caller, so
    /// they are caught and shown here.
    /// </summary>
    private async void LoadDataWithErrorViewAsync()
    {
        try
        {
            await LoadDataAsync();
        }
        catch (Exception e)
        {
            ExceptionHelper.ShowErrorView(e);
        }
    }

    /// <summary>
    /// Clinics come from the server, but the first practitioner list is copied from the
    /// SharedData.CompanyPractitioners cache. Every later refresh calls
    /// GetAllPractitionersFromCompany instead.
    /// </summary>
    public async Task LoadDataAsync()
    {
        var resultClinics = await _endpointFactory.CompanyEndpoint.GetClinicsByCompany(_currentUser.IdCompany);
        Clinics = new BindableCollection<Clinic>(resultClinics);
        Practitioners = new BindableCollection<Employee>(SharedData.CompanyPractitioners);
        PractitionersSearch = Practitioners;
    }

    /// <summary>
    /// Matches case-insensitively by upper-casing both sides. For example, the text "an" keeps an
    /// employee with FirstName "Ana" and one with LastName "Jordan". Empty text keeps every
    /// employee, because Contains("") is true. The filter is rebuilt from the full Practitioners
    /// list each time, so successive searches do not narrow each other.
    /// </summary>
    public void Search(object sender, EventArgs args)
    {
        // The sender is cast to a TextBox, so this handler must be wired to a TextBox event.
        string searchText = (sender as System.Windows.Controls.TextBox).Text;
        PractitionersSearch = new BindableCollection<Employee>(Practitioners.Where(
            x => (x.FirstName.ToUpper().Contains(searchText.ToUpper()) 
           || x.LastName.ToUpper().Contains(searchText.ToUpper()))));
    }
    #region Clinic Section

    /// <summary>
    /// Opens the employee dialog for the currently selected practitioner. ShowDialog blocks until
    /// the dialog closes, and only then does the refresh run.
    /// </summary>
    public async Task PractitionerSelect(object sender, EventArgs args)
    {
        try
        {
            IsDarkMode = true;
            AdminEmployeeView employeeView = new AdminEmployeeView();
            AdminEmployeeViewModel employeeViewModel = new AdminEmployeeViewModel(_currentUser, _endpointFactory, SelectedEmployee, false);
            // Attaches the view model to the view so that Caliburn.Micro conventions apply before
            // the dialog is shown.
            ViewModelBinder.Bind(employeeViewModel, employeeView, null);
            employeeView.ShowDialog();
            // The list is re-read whatever the dialog did, so changes saved inside it appear on
            // the dashboard.
            var result = await _endpointFactory.PractitionerEndpoint.GetAllPractitionersFromCompany(_currentUser.IdCompany);
            Practitioners = new BindableCollection<Employee>(result);
            // Refreshing the filtered list to the full list, together with clearing SearchBy,
            // drops any active filter after the reload.
            PractitionersSearch = Practitioners;
            SearchBy = "";
            IsDarkMode = false;
        }
        catch (Exception e)
        {
            IsDarkMode = false;
            ExceptionHelper.ShowErrorView(e);
        }
    }

    /// <summary>
    /// Passing a null clinic with the "Save" mode makes the clinic dialog create a new record. The
    /// clinic list is reloaded after the dialog closes.
    /// </summary>
    public async Task AddNewClinic(object sender, EventArgs args)
    {
        try
        {
            IsDarkMode = true;
            AdminClinicView clinicView = new AdminClinicView();
            AdminClinicViewModel clinicViewModel = new AdminClinicViewModel(_currentUser, _endpointFactory,null, "Save");
            ViewModelBinder.Bind(clinicViewModel, clinicView, null);
            clinicView.ShowDialog();
            var result = await _endpointFactory.CompanyEndpoint.GetClinicsByCompany(_currentUser.IdCompany);
            Clinics = new BindableCollection<Clinic>(result);
            IsDarkMode = false;
        }
        catch (Exception e)
        {
            IsDarkMode = false;
            ExceptionHelper.ShowErrorView(e);
        }
    }

    /// <summary>
    /// Opens the same clinic dialog with the selected clinic and the "Edit" mode, then reloads the
    /// clinics.
    /// </summary>
    public async Task EditClinic(object sender, EventArgs args)
    {
        try
        {
            if(SelectedClinic == null)
            {
                return;
            }
            IsDarkMode = true;
            AdminClinicView clinicView = new AdminClinicView();
            AdminClinicViewModel clinicViewModel = new AdminClinicViewModel(
                _currentUser, 
                _endpointFactory, SelectedClinic, "Edit");
            ViewModelBinder.Bind(clinicViewModel, clinicView, null);
            clinicView.ShowDialog();
            var clinics = await _endpointFactory.CompanyEndpoint.GetClinicsByCompany(_currentUser.IdCompany);
            Clinics = new BindableCollection<Clinic>(clinics);
            IsDarkMode = false;
        }
        catch (Exception e)
        {
            IsDarkMode = false;
            ExceptionHelper.ShowErrorView(e);
        }
    }

    /// <summary>
    /// Deletes in child-to-parent order: user-clinic links, rooms, each practitioner contract with
    /// its appointment types for this clinic, the clinic's appointment types, and finally the
    /// clinic itself. The calls run one after another. If one throws, the deletions already made
    /// stay in place and the error view is shown.
    /// </summary>
    public async Task DeleteClinic(object sender, EventArgs args)
    {
        try
        {
            if (SelectedClinic == null)
            {
                return;
            }
            IsDarkMode = true;
            ActionConfirmationView confirmationView = new ActionConfirmationView();
            ActionConfirmationViewModel confirmationViewModel = new ActionConfirmationViewModel("Deleting of Clinic" 
                , "Are you sure that you want to delete Clinic including related data (contracts,appointment types, rooms...)?");
            ViewModelBinder.Bind(confirmationViewModel, confirmationView, null);
            // ShowDialog returns a nullable bool, and GetValueOrDefault turns null into false.
            // Only an explicit confirmation goes on to the deletions.
            if(confirmationView.ShowDialog().GetValueOrDefault())
            {
                var userContractList = await _endpointFactory.UserClinicEndpoint.GetUserForClinic(SelectedClinic.IdClinic);
                foreach (var contractUser in userContractList)
                {
                    await _endpointFactory.UserClinicEndpoint.DeleteUserClinic(contractUser);
                }
                var rooms = await _endpointFactory.ClinicEndpoint.RoomsByClinic(SelectedClinic.IdClinic);
                foreach (var room in rooms)
                {
                    await _endpointFactory.RoomEndpoint.DeleteRoom(room);
                }
                var practitionerClinicContracts = await _endpointFactory.PractitionerClinicEndpoint.GetContractForClinic(SelectedClinic.IdClinic);
                foreach (var contract in practitionerClinicContracts)
                {
                    // The practitioner's appointment types for this clinic are removed before the
                    // contract that they belong to.
                    var clinicApps = await _endpointFactory.PractitionerClinicAppTypeEndPoint.GetAllForPractitionerPerClinic(contract.IdEmployee, SelectedClinic.IdClinic);
                    foreach (var clinicApp in clinicApps)
                    {
                        await _endpointFactory.PractitionerClinicAppTypeEndPoint.DeletePractitionerClinicAppType(clinicApp);
                    }
                    await _endpointFactory.PractitionerClinicEndpoint.DeletePractitionerClinic(contract);
                }
                var clinicAppTypes =  await _endpointFactory.ClinicEndpoint.GetClinicAppointmentTypeByIdClinic(SelectedClinic.IdClinic);
                foreach (var item in clinicAppTypes)
                {
                    await _endpointFactory.ClinicAppointmentTypeEndpoint.DeleteClinicAppointmentType(item);
                }
                await _endpointFactory.ClinicEndpoint.DeleteClinic(SelectedClinic);
                // Empties the displayed list first, so the old entries disappear even before the
                // new collection arrives.
                Clinics.Clear();
                var clinics = await _endpointFactory.CompanyEndpoint.GetClinicsByCompany(_currentUser.IdCompany);

                Clinics = new BindableCollection<Clinic>(clinics);

            }
            // Reached both after a confirmed deletion and after a cancel.
            IsDarkMode = false;
        }
        catch (Exception e)
        {
            IsDarkMode = false;
            ExceptionHelper.ShowErrorView(e);
        }
    }

    #endregion

    #region Employee Section

    /// <summary>
    /// A null employee opens the dialog for creating a new employee. Afterwards the practitioner
    /// list is reloaded and any filter is cleared.
    /// </summary>
    public async Task AddNewEmployee(object sender, EventArgs args)
    {
        try
        {
            IsDarkMode = true;
            AdminEmployeeView employeeView = new AdminEmployeeView();
            AdminEmployeeViewModel employeeViewModel = new AdminEmployeeViewModel(_currentUser, _endpointFactory, null, false);
            ViewModelBinder.Bind(employeeViewModel, employeeView, null);
            employeeView.ShowDialog();
            var result = await _endpointFactory.PractitionerEndpoint.GetAllPractitionersFromCompany(_currentUser.IdCompany);
            Practitioners = new BindableCollection<Employee>(result);
            PractitionersSearch = Practitioners;
            SearchBy = "";
            IsDarkMode = false;
        }
        catch(Exception e)
        {
            IsDarkMode = false;
            ExceptionHelper.ShowErrorView(e);
        }
    }

    /// <summary>
    /// Same flow as AddNewEmployee but for the selected employee, and it does nothing when none is
    /// selected.
    /// </summary>
    public async Task EditEmployee(object sender, EventArgs args)
    {
        try
        {
            if (SelectedEmployee == null)
            {
                return;
            }
            IsDarkMode = true;
            AdminEmployeeView employeeView = new AdminEmployeeView();
            AdminEmployeeViewModel employeeViewModel = new AdminEmployeeViewModel(_currentUser, _endpointFactory, SelectedEmployee, false);
            ViewModelBinder.Bind(employeeViewModel, employeeView, null);
            employeeView.ShowDialog();
            var result = await _endpointFactory.PractitionerEndpoint.GetAllPractitionersFromCompany(_currentUser.IdCompany);
            Practitioners = new BindableCollection<Employee>(result);
            PractitionersSearch = Practitioners;
            SearchBy = "";
            IsDarkMode = false;
        }
        catch (Exception e)
        {
            IsDarkMode = false;
            ExceptionHelper.ShowErrorView(e);
        }
    }

    /// <summary>
    /// Removes each of the employee's clinic contracts, in every clinic, together with that
    /// contract's appointment types. It then deletes the profile image and finally the practitioner
    /// record. As with DeleteClinic, a failure partway leaves the earlier deletions done.
    /// </summary>
    public async Task DeleteEmployee(object sender, EventArgs args)
    {
        try
        {
            if (SelectedEmployee == null)
            {
                return;
            }
            IsDarkMode = true;
            ActionConfirmationView confirmationView = new ActionConfirmationView();
            ActionConfirmationViewModel confirmationViewModel = new ActionConfirmationViewModel("Deleting of Employee" 
                , "Are you sure that you want to delete Employee including related data (contracts, image, appointment types...)?");
            ViewModelBinder.Bind(confirmationViewModel, confirmationView, null);
            if(confirmationView.ShowDialog().GetValueOrDefault())
            {
                var practitionerClinicContracts = await _endpointFactory.PractitionerClinicEndpoint.GetContractForPractitioner(SelectedEmployee.IdEmployee);
                foreach (var contract in practitionerClinicContracts)
                {
                    // Uses the contract's own clinic id, because these contracts can span several
                    // clinics.
                    var clinicApps = await _endpointFactory.PractitionerClinicAppTypeEndPoint.GetAllForPractitionerPerClinic(contract.IdEmployee, contract.IdClinic);
                    foreach (var clinicApp in clinicApps)
                    {
                        await _endpointFactory.PractitionerClinicAppTypeEndPoint.DeletePractitionerClinicAppType(clinicApp);
                    }
                    await _endpointFactory.PractitionerClinicEndpoint.DeletePractitionerClinic(contract);
                }
                await _endpointFactory.PractitionerEndpoint.DeleteProfileImage(SelectedEmployee);
                await _endpointFactory.PractitionerEndpoint.DeletePractitioner(SelectedEmployee);
                Task.WaitAll();
                Practitioners.Clear();
                var practitioners = await _endpointFactory.PractitionerEndpoint.GetAllPractitionersFromCompany(_currentUser.IdCompany);

                Practitioners = new BindableCollection<Employee>(practitioners);
                // Points the filtered list back at the freshly loaded full list, so the deleted
                // employee no longer appears there.
                PractitionersSearch = Practitioners;
            }
            IsDarkMode = false;
        }
        catch (Exception e)
        {
            IsDarkMode = false;
            ExceptionHelper.ShowErrorView(e);
        }
    }

    #endregion

    #region Privilege Section
    /// <summary>
    /// Opens the privilege dialog. Nothing is reloaded afterwards, because no dashboard list
    /// depends on it.
    /// </summary>
    public async Task Security(object sender, EventArgs args)
    {
        try
        {
            IsDarkMode = true;
            PrivilegeView privilegeView = new PrivilegeView();
            PrivilegeViewModel privilege = new PrivilegeViewModel(_endpointFactory, _currentUser);
            ViewModelBinder.Bind(privilege, privilegeView, null);
            privilegeView.ShowDialog();
            IsDarkMode = false;
        }
        catch (Exception e)
        {
            IsDarkMode = false;
            ExceptionHelper.ShowErrorView(e);
        }
    }

    /// <summary>
    /// Opens the dialog for the company's login users, their roles and clinics.
    /// </summary>
    public void Users(object sender, EventArgs args)
    {
        try
        {
            IsDarkMode = true;
            UserView userView = new UserView();
            // The view model is created inline, since nothing here reads it after the dialog
            // closes.
            ViewModelBinder.Bind(new UserViewModel(_currentUser, _endpointFactory), userView, null);
            userView.ShowDialog();
            IsDarkMode = false;
        }
        catch (Exception e)
        {
            IsDarkMode = false;
            ExceptionHelper.ShowErrorView(e);
        }
    }
    #endregion
}
