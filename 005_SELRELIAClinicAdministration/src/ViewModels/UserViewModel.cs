/*
 * Backs a WPF screen that manages the login users of the current user's company: it lists them,
 * creates, edits and deletes them, and edits each user's roles, clinic links and lockout date. The
 * constructor starts LoadItems, which fills the role names, the user list and the company.
 * UserSelected copies the chosen row into SelectedUser and builds RolesUser and ClinicsUser, one
 * checkbox entry per role and per company clinic, flagged from the server's answer kept in
 * RolesOfUser and ClinicsOfUser. Save compares each edited list with its server list and sends
 * only the differences before closing. EditUser, DeleteUser and ClearUser share one reset of the
 * selection and lists, and InsertUser checks the form fields in a fixed order and reports the
 * first failure through Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using SELRELIA.Library.Api;
using PelleZo;
using Caliburn.Micro;
using PelleZo.ApiResponse;
using SELRELIA.CommonViews.Common;
using System.Windows.Input;
using System.Windows.Controls;

namespace SELRELIA.ClinicAdministration.ViewModels
{
    /// <summary>
    /// A Caliburn.Micro Screen, so TryCloseAsync closes it and each property setter notifies
    /// bindings through NotifyOfPropertyChange.
    /// </summary>
    public class UserViewModel : Screen
    {
        /// <summary>
        /// Source of every server call here: SecurityEndpoint for users and roles,
        /// UserClinicEndpoint for clinic links, CompanyEndpoint for the company and its clinics.
        /// </summary>
        public EndpointFactory _endpointFactory;
        /// <summary>
        /// Logged-in user; only its IdCompany is read, to limit the user list and new registrations
        /// to one company.
        /// </summary>
        private User _currentUser;

        #region Properties

        /// <summary>
        /// Default-clinic checkboxes added by OnCheckBoxLoaded as they load, so OnDefChanged can
        /// uncheck the others directly.
        /// </summary>
        public List<CheckBox> IsDefaultList { get; set; }
        private BindableCollection<AspNetUsers> _aspNetUsers;

        /// <summary>
        /// Users of the company; after each load, insert, edit or delete it is replaced with a new
        /// collection rather than changed in place.
        /// </summary>
        public BindableCollection<AspNetUsers> AspNetUsers
        {
            get { return _aspNetUsers; }
            set
            {
                _aspNetUsers = value;
                NotifyOfPropertyChange(() => AspNetUsers);
            }
        }

        private AspNetUsers _selectedUser;

        /// <summary>
        /// The form's working copy: a blank AspNetUsers after load and after every reset, or the
        /// row copied in by UserSelected; InsertUser, EditUser and DeleteUser all act on it.
        /// </summary>
        public AspNetUsers SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                _selectedUser = value;
                NotifyOfPropertyChange(() => SelectedUser);
            }
        }
        private AspNetUsers _selectedUserData;

        /// <summary>
        /// Row chosen in the list; UserSelected returns early while it is null, otherwise copies it
        /// to SelectedUser and sets it back to null.
        /// </summary>
        public AspNetUsers SelectedUserData
        {
            get { return _selectedUserData; }
            set
            {
                _selectedUserData = value;
                NotifyOfPropertyChange(() => SelectedUserData);
            }
        }

        private BindableCollection<string> _roles;

        /// <summary>
        /// All role names from the server; UserSelected makes one RolesUser entry per name.
        /// </summary>
        public BindableCollection<string> Roles
        {
            get { return _roles; }
            set
            {
                _roles = value;
                NotifyOfPropertyChange(() => Roles);
            }
        }

        private string _role;

        public string Role
        {
            get { return _role; }
            set
            {
                _role = value;
                NotifyOfPropertyChange(() => Role);
            }
        }

        private BindableCollection<ActiveUserRoles> _rolesUser;

        /// <summary>
        /// Editable role flags for the selected user, one per name in Roles; Save compares their
        /// Active values with RolesOfUser.
        /// </summary>
        public BindableCollection<ActiveUserRoles> RolesUser
        {
            get { return _rolesUser; }
            set
            {
                _rolesUser = value;
                NotifyOfPropertyChange(() => RolesUser);
            }
        }

        private BindableCollection<User_Clinic> _clinicsUser;

        /// <summary>
        /// Editable clinic flags for the selected user, one per clinic of the company; Save
        /// compares them with ClinicsOfUser.
        /// </summary>
        public BindableCollection<User_Clinic> ClinicsUser
        {
            get { return _clinicsUser; }
            set
            {
                _clinicsUser = value;
                NotifyOfPropertyChange(() => ClinicsUser);
            }
        }

        private ActiveUserRoles _roleUser;

        public ActiveUserRoles RoleUser
        {
            get { return _roleUser; }
            set
            {
                _roleUser = value;
                NotifyOfPropertyChange(() => RoleUser);
            }
        }


        private BindableCollection<string> _rolesOfUser;

        /// <summary>
        /// Roles the server reported for the selected user when it was selected, left unchanged as
        /// the baseline Save compares against.
        /// </summary>
        public BindableCollection<string> RolesOfUser
        {
            get { return _rolesOfUser; }
            set
            {
                _rolesOfUser = value;
                NotifyOfPropertyChange(() => RolesOfUser);
            }
        }

        private BindableCollection<User_Clinic> _clinicsOfUser;

        /// <summary>
        /// Clinic links the server reported for the selected user, the baseline Save compares
        /// ClinicsUser against.
        /// </summary>
        public BindableCollection<User_Clinic> ClinicsOfUser
        {
            get { return _clinicsOfUser; }
            set
            {
                _clinicsOfUser = value;
                NotifyOfPropertyChange(() => ClinicsOfUser);
            }
        }

        private string _selectedRole;

        public string SelectedRole
        {
            get { return _selectedRole; }
            set
            {
                _selectedRole = value;
                NotifyOfPropertyChange(() => SelectedRole);
            }
        }
        private Company _company;

        public Company Company
        {
            get { return _company; }
            set
            {
                _company = value;
                NotifyOfPropertyChange(() => Company);
            }
        }
        private string _password;

        /// <summary>
        /// Filled by OnPasswordChanged from the PasswordBox on each change; InsertUser validates
        /// it.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                NotifyOfPropertyChange(() => Password);
            }
        }
        private string _confirmedPassword;

        public string ConfirmedPassword
        {
            get { return _confirmedPassword; }
            set
            {
                _confirmedPassword = value;
                NotifyOfPropertyChange(() => ConfirmedPassword);
            }
        }
        private string _error;

        /// <summary>
        /// InsertUser proceeds only while this is empty, so it is cleared at the start of
        /// InsertUser and EditUser.
        /// </summary>
        public string Error
        {
            get { return _error; }
            set
            {
                _error = value;
                NotifyOfPropertyChange(() => Error);
            }
        }



        private bool _isCalendarOpen;

        public bool IsCalendarOpen
        {
            get { return _isCalendarOpen; }
            set
            {
                _isCalendarOpen = value;
                NotifyOfPropertyChange(() => IsCalendarOpen);
            }
        }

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

        private bool _isEditing;

        /// <summary>
        /// Set true once UserSelected has filled the role and clinic lists; every reset sets it
        /// back to false.
        /// </summary>
        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                _isEditing = value;
                NotifyOfPropertyChange(() => IsEditing);
            }
        }

        private Calendar _calendarLockoutEnd;

        /// <summary>
        /// Calendar control captured by CalendarLoaded so ClearDate can reset its SelectedDate.
        /// </summary>
        public Calendar CalendarLockoutEnd
        {
            get { return _calendarLockoutEnd; }
            set
            {
                _calendarLockoutEnd = value;
                NotifyOfPropertyChange(() => CalendarLockoutEnd);
            }
        }

        private DateTime? _tempDate;

        /// <summary>
        /// Lockout end as a plain DateTime; UserSelected fills it from SelectedUser.LockoutEnd and
        /// SelectedDatesChanged writes it back.
        /// </summary>
        public DateTime? TempDate
        {
            get { return _tempDate; }
            set
            {
                _tempDate = value;
                NotifyOfPropertyChange(() => TempDate);
            }
        }

        #endregion

        /// <summary>
        /// LoadItems is started but not awaited, so the constructor returns before the server calls
        /// finish and the bound collections fill in as each call completes.
        /// </summary>
        public UserViewModel(User currentUser, EndpointFactory endpointFactory)
        {
            IsDefaultList = new List<CheckBox>();
            _endpointFactory = endpointFactory;
            _currentUser = currentUser;
            LoadItems();
        }
       
        #region Methods

        /// <summary>
        /// The first PasswordBox seen by each change handler, kept so InsertUser and ClearUser can
        /// empty the boxes.
        /// </summary>
        PasswordBox Password1;
        PasswordBox Password2;
        #region EditUser
        /// <summary>
        /// Sends SelectedUser as edited, then clears the lockout date, the four role and clinic
        /// lists and the selection, and reloads the user list so the grid shows the saved values. A
        /// failure at any step goes to ExceptionHelper and skips the rest of the reset.
        /// </summary>
        public async Task EditUser(object sender, EventArgs args)
        {
            Error = "";
            try
            {
                await _endpointFactory.SecurityEndpoint.UpdateUser(SelectedUser);
                TempDate = null;
                // RolesOfUser and ClinicsOfUser stay null until a user has been selected, and the
                // other two until LoadItems has set them, so each is checked before Clear.
                if (ClinicsUser != null)
                {
                    ClinicsUser.Clear();
                }
                if (ClinicsOfUser != null)
                {
                    ClinicsOfUser.Clear();
                }
                if (RolesOfUser != null)
                {
                    RolesOfUser.Clear();
                }
                if (RolesUser != null)
                {
                    RolesUser.Clear();
                }

                IsEditing = false;
                SelectedUser = new AspNetUsers();
                var aspNetUsers = await _endpointFactory.SecurityEndpoint.GetUsersForCompany(_currentUser.IdCompany);
                AspNetUsers = new BindableCollection<AspNetUsers>(aspNetUsers);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        #endregion

        #region DeleteUser
        /// <summary>
        /// Deletes SelectedUser on the server, reloads the list, then resets the form the same way
        /// EditUser does.
        /// </summary>
        public async Task DeleteUser(object sender, EventArgs args)
        {
            try
            {
                await _endpointFactory.SecurityEndpoint.DeleteUser(SelectedUser);
                var aspNetUsers = await _endpointFactory.SecurityEndpoint.GetUsersForCompany(_currentUser.IdCompany);
                AspNetUsers = new BindableCollection<AspNetUsers>(aspNetUsers);
                TempDate = null;
                if (ClinicsUser != null)
                {
                    ClinicsUser.Clear();
                }
                if (ClinicsOfUser != null)
                {
                    ClinicsOfUser.Clear();
                }
                if (RolesOfUser != null)
                {
                    RolesOfUser.Clear();
                }
                if (RolesUser != null)
                {
                    RolesUser.Clear();
                }

                IsEditing = false;
                SelectedUser = new AspNetUsers();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        #endregion
        #region Password
        /// <summary>
        /// Keeps Password in step with the box on every change and remembers the box the first time
        /// it fires.
        /// </summary>
        public void OnPasswordChanged(PasswordBox source, EventArgs args)
        {
            Password = source.Password;
            if (Password1 == null)
            {
                Password1 = source;
            }
        }
        /// <summary>
        /// Same as OnPasswordChanged, for the confirmation box and ConfirmedPassword.
        /// </summary>
        public void OnPasswordConfirmedChanged(PasswordBox source, EventArgs args)
        {
            ConfirmedPassword = source.Password;
            if (Password2 == null)
            {
                Password2 = source;
            }
        }
        #endregion

        #region insertUser
        /// <summary>
        /// Registers SelectedUser as a new company user after checks run in this order: a user
        /// name, no company user with the same name, an email, the password rules, then the
        /// confirmation match. Only the first failing check writes Error and nothing is sent; for
        /// example abcdef is long enough but fails the upper-case test and gives Password must
        /// contain upper case!, while Abcde!1 passes every rule. Any exception becomes a generic
        /// message in Error rather than the error view.
        /// </summary>
        public async Task InsertUser(object sender, EventArgs args)
        {
            try
            {
                Error = "";
                UserRegistration Ureg = new UserRegistration();
                if (SelectedUser != null)
                {
                    if (!string.IsNullOrEmpty(SelectedUser.UserName))
                    {
                        // The whole company list is fetched and names are compared by exact,
                        // case-sensitive string equality.
                        var sve = await _endpointFactory.SecurityEndpoint.GetUsersForCompany(_currentUser.IdCompany);
                        foreach (var us in sve)
                        {
                            if (us.UserName == SelectedUser.UserName)
                            {
                                Error = "UserName " + SelectedUser.UserName + " already exists!";
                            }
                        }
                        Ureg.Username = SelectedUser.UserName;

                        // Error was cleared at the top, so it is empty here only when no duplicate
                        // name was found.
                        if (string.IsNullOrEmpty(Error))
                        {
                            if (!string.IsNullOrEmpty(SelectedUser.Email))
                            {

                                Ureg.Email = SelectedUser.Email;

                                // Rules: at least 6 characters, then at least one upper-case
                                // letter, one lower-case letter, and one character that is neither
                                // a letter nor a digit.
                                if (!string.IsNullOrEmpty(Password) && Password.Length >= 6)
                                {
                                    if (Password.Any(char.IsUpper))
                                    {							
                                    if (Password.Any(char.IsLower))
                                    {
                                        if (Password.Any(ch => !char.IsLetterOrDigit(ch)))
                                        {
                                            if (Password == ConfirmedPassword)
                                            {
                                                Ureg.Phone = SelectedUser.PhoneNumber;
                                                Ureg.Password = Password;
                                                Ureg.ConfirmPassword = ConfirmedPassword;
                                                Ureg.LockoutEnabled = SelectedUser.LockoutEnabled;
                                                Ureg.LockoutEnd = SelectedUser.LockoutEnd;
                                                Ureg.TwoFactorEnabled = SelectedUser.TwoFactorEnabled;
                                                // The new user is placed in the current user's
                                                // company, whatever IdCompany SelectedUser holds.
                                                Ureg.IdCompany = _currentUser.IdCompany;
                                                await _endpointFactory.SecurityEndpoint.InsertUser(Ureg);
                                                // After a successful insert the form is blanked,
                                                // both password boxes are emptied and the grid is
                                                // reloaded.
                                                SelectedUser = new AspNetUsers();
                                                if (Password1 != null)
                                                {
                                                    Password1.Clear();
                                                }
                                                if (Password2 != null)
                                                {
                                                    Password2.Clear();
                                                }
                                                var aspNetUsers = await _endpointFactory.SecurityEndpoint.GetUsersForCompany(_currentUser.IdCompany);
                                                AspNetUsers = new BindableCollection<AspNetUsers>(aspNetUsers);
                                            }
                                            else
                                            {
                                                Error = "Password and confirmed password don't match";
                                            }
                                        }
                                        else
                                        {
                                            Error = "Password must contain special character!";
                                        }
                                    }
                                    else
                                    {
                                        Error = "Password must contain lower case!";
                                    }
                                }
                                else
                                    {
                                        Error = "Password must contain upper case!";
                                }

                                    }
                                    else
                                    {
                                        Error = "Password is too short!";
                                    }

                            }
                            else
                            {
                                Error = "Please,enter Email";
                            }
                        }
                    }
                    else
                    {
                        Error = "Please,enter User Name";
                    }
                }
                else
                {
                    Error = "Enter Data";
                }
            }
            catch (Exception ex)
            {
                Error = "Something went wrong,contact administrator!";
            }

        }
        #endregion

        #region clearUser
        /// <summary>
        /// Resets the form without any server call: the same list and selection reset as EditUser,
        /// plus emptying both password boxes.
        /// </summary>
        public async Task ClearUser(object sender, EventArgs args)
        {
            try
            {
                TempDate = null;
                if (ClinicsUser != null)
                {
                    ClinicsUser.Clear();
                }
                if (ClinicsOfUser != null)
                {
                    ClinicsOfUser.Clear();
                }
                if (RolesOfUser != null)
                {
                    RolesOfUser.Clear();
                }
                if (RolesUser != null)
                {
                    RolesUser.Clear();
                }

                IsEditing = false;
                SelectedUser = new AspNetUsers();
                if(Password1!=null)                
                {
                    Password1.Clear();
                }
                if(Password2!=null)
                {
                    Password2.Clear();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        #endregion

        #region LoadItems
        /// <summary>
        /// Fills the screen in sequence: role names, company users, empty RolesUser and
        /// ClinicsUser, the company record, then a blank selection with no date, no error and edit
        /// mode off. A failure at any step shows the error view and leaves the later properties
        /// unset.
        /// </summary>
        public async Task LoadItems()
        {
            try
            {
                var rolesList = await _endpointFactory.SecurityEndpoint.GetRoles();
                Roles = new BindableCollection<string>(rolesList);
                var aspNetUsers = await _endpointFactory.SecurityEndpoint.GetUsersForCompany(_currentUser.IdCompany);
                AspNetUsers = new BindableCollection<AspNetUsers>(aspNetUsers);
                RolesUser = new BindableCollection<ActiveUserRoles>();
                ClinicsUser = new BindableCollection<User_Clinic>();
                Company = await _endpointFactory.CompanyEndpoint.GetCompanyById(_currentUser.IdCompany);
                SelectedUser = new AspNetUsers();
                TempDate = null;
                Error = "";
                IsEditing = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }
        #endregion

        #region UserSelect
        /// <summary>
        /// Prepares edit state for the row in SelectedUserData: loads its roles, its clinic links
        /// and the company's clinics, converts the lockout end into TempDate, then builds one
        /// RolesUser entry per role and one ClinicsUser entry per company clinic, and turns on edit
        /// mode.
        /// </summary>
        public async Task UserSelected(object sender, EventArgs args)
        {
            try
            {
                if (SelectedUserData == null) return;
                // Cleared in place rather than replaced, so these collections must already exist
                // from LoadItems.
                RolesUser.Clear();
                ClinicsUser.Clear();
                SelectedUser = SelectedUserData;
                var rolesOfUser = await _endpointFactory.SecurityEndpoint.GetRolesForUser(SelectedUser.Id);
                RolesOfUser = new BindableCollection<string>(rolesOfUser);
                var clinicsOfUser = await _endpointFactory.UserClinicEndpoint.GetClinicForUser(SelectedUser.Id);
                ClinicsOfUser = new BindableCollection<User_Clinic>(clinicsOfUser);
                var Cl = await _endpointFactory.CompanyEndpoint.GetClinicsByCompany(SelectedUser.IdCompany);
                BindableCollection<Clinic> ClinicsOfCompany=new BindableCollection<Clinic>(Cl);

                // TempDate gets the lockout end as a UTC DateTime; with no lockout end it is null.
                if (SelectedUser.LockoutEnd!=null)
                {
                    var dateTemp = new DateTimeOffset();
                    dateTemp = SelectedUser.LockoutEnd ?? Convert.ToDateTime(SelectedUserData.LockoutEnd);
                    TempDate = dateTemp.UtcDateTime;
                }
                else
                {
                    TempDate = null;
                }
                // Clearing the chosen row means the next call returns early until a row is chosen
                // again.
                SelectedUserData = null;

                // Example: Roles Admin, Doctor and Nurse with RolesOfUser holding only Doctor
                // gives three entries, only Doctor active.
                foreach (var r in Roles)
                {
                    ActiveUserRoles newRole = new ActiveUserRoles();
                    newRole.RoleName = r;
                    newRole.User = SelectedUser.Id;
                    if (RolesOfUser.Contains(r))
                    {
                        newRole.Active = true;
                    }
                    else
                    {
                        newRole.Active = false;
                    }
                    RolesUser.Add(newRole);

                }
                // Each company clinic becomes an inactive, non-default entry unless ClinicsOfUser
                // has a link with the same IdClinic, in which case it is active and takes that
                // link's IsDefault.
                foreach (var c in ClinicsOfCompany)
                {

                    User_Clinic newClinic = new User_Clinic();
                    newClinic.ClinicName = c.Name;
                    newClinic.IdClinic = c.IdClinic;
                    newClinic.IdAspNetUser = SelectedUser.Id;
                    newClinic.Active = false;
                    newClinic.IsDefault = false;
                    foreach (var clinUser in ClinicsOfUser)
                    {
                        if (clinUser.IdClinic == c.IdClinic)
                        {
                            newClinic.Active = true;
                            newClinic.IsDefault = clinUser.IsDefault;
                        }
                    }
                    ClinicsUser.Add(newClinic);
                }
                IsEditing = true;
            }

            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }
        #endregion

        #region Calendar
        /// <summary>
        /// Toggles the lockout calendar popup on each click.
        /// </summary>
        public void OpenCalendar(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsCalendarOpen = !IsCalendarOpen;
        }
        public void CalendarLoaded(object sender, EventArgs args)
        {
            CalendarLockoutEnd = sender as Calendar;
        }
        /// <summary>
        /// Removes the lockout end from TempDate, from the selected user and from the calendar
        /// control; the user and the calendar are each checked for null first.
        /// </summary>
        public void ClearDate(object sender, MouseEventArgs args)
        {
            TempDate = null;
            if (SelectedUser != null)
            {
                SelectedUser.LockoutEnd = null;
            }
            if (CalendarLockoutEnd != null)
            {
                CalendarLockoutEnd.SelectedDate = null;
            }
        }
        /// <summary>
        /// Closes the popup and, when TempDate holds a date, stores it in SelectedUser.LockoutEnd;
        /// DateTimeOffset takes its offset from the DateTime's Kind, so a local or unspecified date
        /// gets the machine's local offset and a UTC date gets zero.
        /// </summary>
        public void SelectedDatesChanged(object sender, SelectionChangedEventArgs args)
        {
            try
            {
                IsCalendarOpen = false;
                if (TempDate != null)
                {
                    SelectedUser.LockoutEnd = new DateTimeOffset(Convert.ToDateTime(TempDate));
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        #endregion

        #region Button
        /// <summary>
        /// Closes the screen with a false dialog result and saves nothing.
        /// </summary>
        public void Close(object sender, MouseEventArgs args)
        {
            TryCloseAsync(false);
        }
    
        /// <summary>
        /// Removes the default flag from the first clinic marked default but no longer active, then
        /// stops, so at most one clinic is changed per call.
        /// </summary>
        public void RefreshClear()
        {
            foreach(var i in ClinicsUser)
            {
                if(i.Active==false && i.IsDefault==true)
                {
                    i.IsDefault = false;                
                    break;
                }
            }
        
        }
        /// <summary>
        /// Writes the differences between the edited lists and the server baselines, clinics first,
        /// then roles, and closes the screen with a true result. Example: baseline clinics 3 and 5,
        /// with 3 now inactive, 5 active with a changed default and 7 newly active, gives a delete
        /// for 3, an update for 5 and an insert for 7. Requests are awaited one by one, so a
        /// failure shows the error view, keeps the screen open and leaves earlier changes on the
        /// server.
        /// </summary>
        public async Task Save(object sender)
        {
            try
            {
                RefreshClear();
                foreach (var AUC in ClinicsUser)
                {

                    if (AUC.Active == false)
                    {
                        foreach (var x in ClinicsOfUser)
                        {
                            if (x.IdClinic == AUC.IdClinic)
                            {

                                // Only links that exist on the server are deleted; an inactive
                                // clinic that was never linked sends nothing.
                                await _endpointFactory.UserClinicEndpoint.DeleteUserClinicById(AUC.IdAspNetUser, x.IdClinic);
                            }
                        }

                    }
                    else
                    {
                        bool ADD = true;
                        foreach (var y in ClinicsOfUser)
                        {

                            if (y.IdClinic == AUC.IdClinic)
                            {
                                ADD = false;
                                // An existing active link is updated only when its default flag
                                // changed.
                                if (y.IsDefault != AUC.IsDefault)
                                {
                                    await _endpointFactory.UserClinicEndpoint.UpdateUserClinic(AUC);
                                }
                            }

                        }
                        if (ADD)
                        {
                            User_Clinic UC = new User_Clinic();
                            UC.IdClinic = AUC.IdClinic;
                            UC.IdAspNetUser = AUC.IdAspNetUser;
                            UC.IsDefault = AUC.IsDefault;
                            // New links copy only the clinic, user and default flag, with today's
                            // date as EntryDate.
                            UC.EntryDate = DateTime.Today;
                            await _endpointFactory.UserClinicEndpoint.InsertUserClinic(UC);
                        }
                    }
                }
                // Roles follow the same rule without an update step: inactive roles the user held
                // are removed, and active roles the user lacked are added.
                foreach (var AUR in RolesUser)
                {
                    if (AUR.Active == false)
                    {
                        foreach (var r in RolesOfUser)
                        {
                            if (AUR.RoleName == r)
                            {
                                await _endpointFactory.SecurityEndpoint.DeleteUserRole(AUR.User, AUR.RoleName);
                            }
                        }
                    }
                    else
                    {
                        bool ADD = true;
                        foreach (var r in RolesOfUser)
                        {
                            if (AUR.RoleName == r)
                            {
                                ADD = false;
                            }
                        }
                        if (ADD)
                        {
                            await _endpointFactory.SecurityEndpoint.InsertUserRole(AUR.User, AUR.RoleName);
                        }
                    }
                }
                TryCloseAsync(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        #endregion

        #region isDefaultList
        /// <summary>
        /// Keeps a single default clinic: every other entry in ClinicsUser has IsDefault cleared,
        /// and every registered checkbox bound to a different clinic is unchecked. The clicked
        /// box's DataContext is read as a User_Clinic, and that entry's own flag is not set here.
        /// </summary>
        public void OnDefChanged(CheckBox source)
        {
            var currentCBC = source.DataContext as User_Clinic;
            foreach (var Use in ClinicsUser)
            {
                if (Use.IdClinic != currentCBC.IdClinic)
                {
                    Use.IsDefault = false;
                }
            }
            foreach (var ch in IsDefaultList)
            {
                var Conn_Us = ch.DataContext as User_Clinic;
                if (Conn_Us != null && Conn_Us.IdClinic != currentCBC.IdClinic)
                {
                    ch.IsChecked = false;
                }
                

            }
        }
        
        /// <summary>
        /// Adds each default checkbox as it loads so OnDefChanged can reach it.
        /// </summary>
        public void OnCheckBoxLoaded(CheckBox source)
        {
            IsDefaultList.Add(source);
        }
        #endregion
        #endregion
    }
}
