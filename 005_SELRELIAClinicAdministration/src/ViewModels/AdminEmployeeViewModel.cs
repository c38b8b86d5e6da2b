/*
 * Backs the screen for creating or editing one employee. The constructor seeds Employee and starts
 * LoadItems, which fills the lookup lists, the employee's contracts, appointment types, clinics,
 * profile image and signature, and then picks the country and its postal codes. Bound properties
 * raise change notification, so the view follows each assignment, and the Country and Place
 * setters chain into postal-code loading and city lookup. Contract actions open modal dialogs and
 * reload Contracts from the server when each one closes. Save either inserts a new employee, swaps
 * in the returned record and moves to the contract tab, or updates an existing one; both paths
 * upload the chosen image and signature as documents tied to the employee's id.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using SELRELIA.Translations;
using PelleZo;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SELRELIA.ClinicAdministration.Views;
using System.Windows.Controls;

namespace SELRELIA.ClinicAdministration.ViewModels
{
    /// <summary>
    /// A Caliburn.Micro Screen, so Close can end it through TryCloseAsync, and ViewModelBinder
    /// pairs each child view model opened here with its view.
    /// </summary>
    public class AdminEmployeeViewModel : Screen
    {
        /// <summary>
        /// Source of every server endpoint this screen calls; it is also passed on to the contract
        /// and camera dialogs.
        /// </summary>
        public EndpointFactory _endpointFactory = null;
        string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// Signed-in user. Its IdCompany becomes the company of a new employee, and it is passed to
        /// the contract dialogs.
        /// </summary>
        private User _currentUser;
        /// <summary>
        /// Stays false until LoadItems finishes, whether it succeeds or fails. Until then the Place
        /// setter skips the city lookup, including when the constructor copies the stored PLC
        /// before PostalCodes exists.
        /// </summary>
        private bool _data1Loaded = false;

        private BindableCollection<EmployeeFunction> _EmployeeFunctions;

        /// <summary>
        /// Each property below stores its value and raises change notification without an equality
        /// check, so assigning the same instance again still refreshes the view.
        /// </summary>
        public BindableCollection<EmployeeFunction> EmployeeFunctions
        {
            get
            {
                return _EmployeeFunctions;
            }
            set
            {
                _EmployeeFunctions = value;
                NotifyOfPropertyChange(() => EmployeeFunctions);
            }
        }

        private EmployeeFunction _EmployeeFunction;

        /// <summary>
        /// Save copies this selection's id into Employee.IdEmployeeFunction only when it is not
        /// null, so a null selection keeps the stored id.
        /// </summary>
        public EmployeeFunction SelectedEmployeeFunction
        {
            get
            {
                return _EmployeeFunction;
            }
            set
            {
                _EmployeeFunction = value;
                NotifyOfPropertyChange(() => SelectedEmployeeFunction);
            }
        }

        private BindableCollection<Salutation> _salutations;

        public BindableCollection<Salutation> Salutations
        {
            get
            {
                return _salutations;
            }
            set
            {
                _salutations = value;
                NotifyOfPropertyChange(() => Salutations);
            }
        }

        private Salutation _salutation;

        /// <summary>
        /// Handled like SelectedEmployeeFunction: Save writes its id into Employee.IdSalutation
        /// only when a salutation is selected.
        /// </summary>
        public Salutation SelectedSalutation
        {
            get
            {
                return _salutation;
            }
            set
            {
                _salutation = value;
                NotifyOfPropertyChange(() => SelectedSalutation);
            }
        }

        private BindableCollection<Title> _titles;

        public BindableCollection<Title> Titles
        {
            get
            {
                return _titles;
            }
            set
            {
                _titles = value;
                NotifyOfPropertyChange(() => Titles);
            }
        }

        private Title _title;

        public Title SelectedTitle
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                NotifyOfPropertyChange(() => SelectedTitle);
            }
        }

        private BindableCollection<Employee_Clinic> _contracts;

        /// <summary>
        /// Replaced with a fresh collection from GetContractForPractitioner after each contract
        /// dialog or delete, rather than edited in place.
        /// </summary>
        public BindableCollection<Employee_Clinic> Contracts
        {
            get
            {
                return _contracts;
            }
            set
            {
                _contracts = value;
                NotifyOfPropertyChange(() => Contracts);
            }
        }

        /// <summary>
        /// Starts as a copy of SharedData.Countries taken when the view model is built.
        /// </summary>
        private BindableCollection<Country> _countries = new BindableCollection<Country>(SharedData.Countries);

        public BindableCollection<Country> Countries
        {
            get
            {
                return _countries;
            }
            set
            {
                _countries = value;
                NotifyOfPropertyChange(() => Countries);
            }
        }

        private string _country;
        /// <summary>
        /// Setting a country starts UpdatePostalCodesAndRegions without awaiting it. The
        /// notification below fires at once, while PostalCodes is replaced later, when that request
        /// completes.
        /// </summary>
        public string Country
        {
            get
            {
                return _country;
            }
            set
            {
                _country = value;
                UpdatePostalCodesAndRegions();
                NotifyOfPropertyChange(() => Country);
            }
        }

        private List<PostalCode> _postalCodes;

        /// <summary>
        /// The list SetCity searches. It stays null until the first postal-code request returns.
        /// </summary>
        public List<PostalCode> PostalCodes
        {
            get
            {
                return _postalCodes;
            }
            set
            {
                _postalCodes = value;
                NotifyOfPropertyChange(() => PostalCodes);
            }
        }

        private string _place;

        /// <summary>
        /// Mirrors the value into Employee.PLC, so Employee must be set before Place is assigned,
        /// as the constructor does. After loading, each change also looks up the city: a code that
        /// is found in PostalCodes fills Employee.City.
        /// </summary>
        public string Place
        {
            get
            {
                return _place;
            }
            set
            {
                _place = value;
                Employee.PLC = value;
                if (_data1Loaded)
                {
                    SetCity();
                }
                NotifyOfPropertyChange(() => Place);
            }
        }

        private Employee_Clinic _contract;

        /// <summary>
        /// Drives IsContractSelectedVis: a null selection collapses the contract-dependent
        /// controls, and any contract shows them.
        /// </summary>
        public Employee_Clinic SelectedContract
        {
            get
            {
                return _contract;
            }
            set
            {
                _contract = value;
                IsContractSelectedVis = value == null ? Visibility.Collapsed : Visibility.Visible;
                NotifyOfPropertyChange(() => SelectedContract);
            }
        }

        /// <summary>
        /// Starts collapsed. The constructor shows it only for an existing employee when
        /// isAgendaPref is false and the user is an admin, and a successful insert in Save shows
        /// it.
        /// </summary>
        private Visibility _isAddNewContractEnabled = Visibility.Collapsed;

        public Visibility IsAddNewContractEnabled
        {
            get
            {
                return _isAddNewContractEnabled;
            }
            set
            {
                _isAddNewContractEnabled = value;
                NotifyOfPropertyChange(() => IsAddNewContractEnabled);
            }
        }

        private Visibility _isContractSelectedVis;

        public Visibility IsContractSelectedVis
        {
            get
            {
                return _isContractSelectedVis;
            }
            set
            {
                _isContractSelectedVis = value;
                NotifyOfPropertyChange(() => IsContractSelectedVis);
            }
        }

        private BindableCollection<ClinicAppointmentType> _pracClinicAppointmentTypes;

        public BindableCollection<ClinicAppointmentType> PractitionerClinicAppointmentTypes
        {
            get
            {
                return _pracClinicAppointmentTypes;
            }
            set
            {
                _pracClinicAppointmentTypes = value;
                NotifyOfPropertyChange(() => PractitionerClinicAppointmentTypes);
            }
        }

        private ClinicAppointmentType _practitionerClinicAppointmentType;

        public ClinicAppointmentType SelectedPractitionerClinicAppointmentType
        {
            get
            {
                return _practitionerClinicAppointmentType;
            }
            set
            {
                _practitionerClinicAppointmentType = value;
                NotifyOfPropertyChange(() => SelectedPractitionerClinicAppointmentType);
            }
        }

        private Employee _employyee;

        /// <summary>
        /// The record being edited. Save may replace it with the instance returned by
        /// InsertPractitioner, and UploadSignatureAsync reads the id from it rather than from a
        /// parameter.
        /// </summary>
        public Employee Employee
        {
            get
            {
                return _employyee;
            }
            set
            {
                _employyee = value;
                NotifyOfPropertyChange(() => Employee);
            }
        }

        private BindableCollection<Employee> _practitioners;
        public BindableCollection<Employee> Practitioners
        {
            get
            {
                return _practitioners;
            }
            set
            {
                _practitioners = value;
                NotifyOfPropertyChange(() => Practitioners);
            }
        }

        private BindableCollection<Clinic> _clinics;
        public BindableCollection<Clinic> Clinics
        {
            get
            {
                return _clinics;
            }
            set
            {
                _clinics = value;
                NotifyOfPropertyChange(() => Clinics);
            }
        }

        private string _isAllowed;
        /// <summary>
        /// String flag that Save sets to "True" once a new employee has been inserted.
        /// </summary>
        public string IsAllowed
        {
            get
            {
                return _isAllowed;
            }
            set
            {
                _isAllowed = value;
                NotifyOfPropertyChange(() => IsAllowed);
            }
        }

        private bool _isAdmin;
        /// <summary>
        /// Copied from SharedData.IsAdmin in the constructor; for an existing employee it decides
        /// whether contracts can be added.
        /// </summary>
        public bool IsAdmin
        {
            get
            {
                return _isAdmin;
            }
            set
            {
                _isAdmin = value;
                NotifyOfPropertyChange(() => IsAdmin);
            }
        }

        private bool _selectedTab0;
        public bool SelectedTab0
        {
            get
            {
                return _selectedTab0;
            }
            set
            {
                _selectedTab0 = value;
                NotifyOfPropertyChange(() => SelectedTab0);
            }
        }

        private bool _selectedTab1;
        public bool SelectedTab1
        {
            get
            {
                return _selectedTab1;
            }
            set
            {
                _selectedTab1 = value;
                NotifyOfPropertyChange(() => SelectedTab1);
            }
        }

        private bool _selectedTab2;
        public bool SelectedTab2
        {
            get
            {
                return _selectedTab2;
            }
            set
            {
                _selectedTab2 = value;
                NotifyOfPropertyChange(() => SelectedTab2);
            }
        }

        private int _tabIndex;
        /// <summary>
        /// LoadItems sets it to 0 after loading, and an insert in Save sets it to 1.
        /// </summary>
        public int TabIndex
        {
            get
            {
                return _tabIndex;
            }
            set
            {
                _tabIndex = value;
                NotifyOfPropertyChange(() => TabIndex);
            }
        }

        private string _companyName;

        public string CompanyName
        {
            get
            {
                return _companyName;
            }
            set
            {
                _companyName = value;
                NotifyOfPropertyChange(() => CompanyName);
            }
        }

        private string _imageSource;

        /// <summary>
        /// Path of a newly chosen image file or camera capture. For an existing employee, Save
        /// uploads the image only when this is set and ImageChanged is true.
        /// </summary>
        public string ImageSource
        {
            get
            {
                return _imageSource;
            }
            set
            {
                _imageSource = value;
                NotifyOfPropertyChange(() => ImageSource);
            }
        }

        private string _signatureSource;

        /// <summary>
        /// Path of the chosen signature file. UploadSignatureAsync reads the file again from this
        /// path at save time instead of using SignatureByteArray.
        /// </summary>
        public string SignatureSource
        {
            get
            {
                return _signatureSource;
            }
            set
            {
                _signatureSource = value;
                NotifyOfPropertyChange(() => SignatureSource);
            }
        }

        private byte[] _signatureByteArray;
        /// <summary>
        /// Signature bytes shown in the view, taken from the downloaded document or from the chosen
        /// file.
        /// </summary>
        public byte[] SignatureByteArray
        {
            get
            {
                return _signatureByteArray;
            }
            set
            {
                _signatureByteArray = value;
                NotifyOfPropertyChange(() => SignatureByteArray);
            }
        }

        private Visibility _imageNotExistingVisibility;
        /// <summary>
        /// Paired with ImageExistingVisibility: every place that sets one also sets the other to
        /// the opposite value.
        /// </summary>
        public Visibility ImageNotExistingVisibility
        {
            get
            {
                return _imageNotExistingVisibility;
            }
            set
            {
                _imageNotExistingVisibility = value;
                NotifyOfPropertyChange(() => ImageNotExistingVisibility);
            }
        }

        private Visibility _imageExistingVisibility;
        public Visibility ImageExistingVisibility
        {
            get
            {
                return _imageExistingVisibility;
            }
            set
            {
                _imageExistingVisibility = value;
                NotifyOfPropertyChange(() => ImageExistingVisibility);
            }
        }

        private Visibility _signatureNotExistingVisibility;
        /// <summary>
        /// Paired the same way with SignatureExistingVisibility, and set in the same places as the
        /// signature bytes.
        /// </summary>
        public Visibility SignatureNotExistingVisibility
        {
            get
            {
                return _signatureNotExistingVisibility;
            }
            set
            {
                _signatureNotExistingVisibility = value;
                NotifyOfPropertyChange(() => SignatureNotExistingVisibility);
            }
        }

        private Visibility _signatureExistingVisibility;
        public Visibility SignatureExistingVisibility
        {
            get
            {
                return _signatureExistingVisibility;
            }
            set
            {
                _signatureExistingVisibility = value;
                NotifyOfPropertyChange(() => SignatureExistingVisibility);
            }
        }

        private bool _imageChanged;
        /// <summary>
        /// Cleared when the image is loaded from the server and set when a file or capture is
        /// chosen.
        /// </summary>
        public bool ImageChanged
        {
            get
            {
                return _imageChanged;
            }
            set
            {
                _imageChanged = value;
                NotifyOfPropertyChange(() => ImageChanged);
            }
        }

        private bool _signatureChanged;
        public bool SignatureChanged
        {
            get
            {
                return _signatureChanged;
            }
            set
            {
                _signatureChanged = value;
                NotifyOfPropertyChange(() => SignatureChanged);
            }
        }

        private bool _isDarkMode;
        /// <summary>
        /// Set to true by most dialog actions before a modal window opens, and reset to false after
        /// it closes or throws.
        /// </summary>
        public bool IsDarkMode
        {
            get
            {
                return _isDarkMode;
            }
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }

        private byte[] _imageByteArray;
        /// <summary>
        /// Image bytes shown in the view and uploaded by UploadImage. They come from the server on
        /// load, or from a chosen file or capture.
        /// </summary>
        public byte[] ImageByteArray
        {
            get
            {
                return _imageByteArray;
            }
            set
            {
                _imageByteArray = value;
                NotifyOfPropertyChange(() => ImageByteArray);
            }
        }

        /// <summary>
        /// Starts from a blank Employee. A null employee means a new record in the user's company,
        /// with contract adding hidden until it is saved; otherwise the given instance itself is
        /// edited. LoadItems is started without awaiting, so the constructor returns before any
        /// data arrives, and load errors surface through ShowErrorView, not to the caller.
        /// </summary>
        public AdminEmployeeViewModel(User currentUser, EndpointFactory endpointFactory, Employee employee, bool isAgendaPref = false)
        {
            IsDarkMode = false;
            SelectedTab0 = true;
            IsContractSelectedVis = Visibility.Collapsed;
            _endpointFactory = endpointFactory;
            _currentUser = currentUser;
            IsAdmin = SharedData.IsAdmin;
            Employee = new Employee();
            if (employee == null)
            {
                Employee.IdCompany = _currentUser.IdCompany;
                IsAddNewContractEnabled = Visibility.Collapsed;
            }
            else
            {
                Employee = employee;
                // Employee already holds the given record here, so the Place setter writes PLC
                // back unchanged; _data1Loaded is still false, so no city lookup runs.
                Place = employee.PLC;
                IsAddNewContractEnabled = isAgendaPref ? Visibility.Collapsed : IsAdmin ? Visibility.Visible : Visibility.Collapsed;
            }

            LoadItems(_endpointFactory, Employee);
        }

        /// <summary>
        /// Common lookups load first because the selections below search EmployeeFunctions and
        /// Salutations. Practitioner data loads only for a record that already has an id; a new
        /// record gets empty contract and appointment-type lists instead.
        /// </summary>
        public async Task LoadItems(EndpointFactory endpointFactory, Employee employee)
        {
            try
            {
                await LoadCommonDataAsync(SharedData.IdLanguage, employee.IdCompany, employee);

                if (employee.IdEmployee != null)
                {
                    List<Document> documents = await LoadPractitionerDataAsync(employee.IdEmployee, employee.IdCompany);

                    if (employee.IdEmployeeFunction is not null)
                    {
                        int id = employee.IdEmployeeFunction ?? EmployeeFunctions.FirstOrDefault().IdEmployeeFunction;
                        // The selection is matched by id. If the list holds no entry with that id,
                        // the selection becomes null, and Save then keeps the stored value.
                        SelectedEmployeeFunction = EmployeeFunctions.Where(x => x.IdEmployeeFunction == id).FirstOrDefault();
                    }

                    if (employee.IdSalutation is not null)
                    {
                        int id = employee.IdSalutation ?? Salutations.FirstOrDefault().IdSalutation;
                        SelectedSalutation = Salutations.Where(x => x.IdSalutation == id).FirstOrDefault();
                    }

                    // Image and signature errors are caught here, so the country and postal codes
                    // below still load.
                    try
                    {
                        await LoadImageAndSignatureAsync(employee, documents);
                    }
                    catch (Exception e)
                    {
                        var x = e.ToString();
                    }
                }
                else
                {
                    Contracts = new BindableCollection<Employee_Clinic>();
                    PractitionerClinicAppointmentTypes = new BindableCollection<ClinicAppointmentType>();
                }

                // Country takes the loaded employee's IdCountry, falling back to Switzerland when
                // none is stored, and Save then writes this value back into Employee.IdCountry.
                Country = string.IsNullOrEmpty(employee.IdCountry) ? SharedData.Countries.GetSwitzerland().IdCountry : employee.IdCountry;
                // Setting Country above already started the same request without awaiting it; this
                // awaited call makes sure PostalCodes holds the selected country's list before
                // loading is marked done.
                PostalCodes = await _endpointFactory.RegionEndpoint.GetPLCForCountry(Country);
                TabIndex = 0;
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }

            // Set outside the try, so a failed load still enables the city lookup for later Place
            // edits.
            _data1Loaded = true;
        }

        /// <summary>
        /// Requests the profile image and the signature in parallel. The signature is the last
        /// document in category 21, the category UploadSignatureAsync writes. When there is none,
        /// an already completed null task lets WhenAll await both in the same way.
        /// </summary>
        public async Task LoadImageAndSignatureAsync(Employee employee, List<Document> documents)
        {
            ImageChanged = false;
            SignatureChanged = false;

            var imageTask = _endpointFactory.PractitionerEndpoint.GetProfileImage(employee);
            var document = documents.LastOrDefault(x => x.IdDocumentCategory == 21);
            var signatureTask = document != null ? _endpointFactory.DocumentEndpoint.DownloadDocumentFile(document) : Task.FromResult<Document>(null);

            await Task.WhenAll(imageTask, signatureTask);

            // The image is stored on the employee and also shown through ImageByteArray; a null
            // result selects the not-existing visibilities below.
            employee.Image = await imageTask;
            ImageByteArray = employee.Image;

            var downloadedDocument = await signatureTask;
            SignatureByteArray = downloadedDocument?.FileBytes;

            if (employee.Image != null)
            {
                ImageNotExistingVisibility = Visibility.Collapsed;
                ImageExistingVisibility = Visibility.Visible;
            }
            else
            {
                ImageNotExistingVisibility = Visibility.Visible;
                ImageExistingVisibility = Visibility.Collapsed;
            }

            if (SignatureByteArray != null)
            {
                SignatureNotExistingVisibility = Visibility.Collapsed;
                SignatureExistingVisibility = Visibility.Visible;
            }
            else
            {
                SignatureNotExistingVisibility = Visibility.Visible;
                SignatureExistingVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Starts three requests in parallel and awaits them together, so a failure in any of them
        /// throws out of this method before any list is assigned.
        /// </summary>
        public async Task LoadCommonDataAsync(int languageId, string companyId, Employee employee)
        {
            var employeeFunctionsTask = _endpointFactory.EmployeeFunctionEndpoint.GetEmployeeFunctionsTranslated(languageId);
            var salutationsTask = _endpointFactory.SalutationEndpoint.GetAllSalutationsTranslated(languageId);
            var companyTask = _endpointFactory.CompanyEndpoint.GetCompanyById(companyId);

            await Task.WhenAll(employeeFunctionsTask, salutationsTask, companyTask);

            var employeeFunctions = await employeeFunctionsTask;
            EmployeeFunctions = new BindableCollection<EmployeeFunction>(employeeFunctions);

            var salutations = await salutationsTask;
            Salutations = new BindableCollection<Salutation>(salutations);

            // Practitioners holds only the employee being edited.
            Practitioners = new BindableCollection<Employee>();
            Practitioners.Add(employee);

            SignatureChanged = false;

            var company = await companyTask;
            // A null company leaves CompanyName as it was.
            if (company != null)
            {
                CompanyName = company.Name;
            }
        }

        /// <summary>
        /// Runs four requests in parallel. Contracts, appointment types and clinics are assigned
        /// here, and the documents list is returned for LoadImageAndSignatureAsync to search for
        /// the signature.
        /// </summary>
        public async Task<List<Document>> LoadPractitionerDataAsync(string practitionerId, string companyId)
        {
            var contractsTask = _endpointFactory.PractitionerClinicEndpoint.GetContractForPractitioner(practitionerId);
            var practitionerClinicAppointmentTypesTask = _endpointFactory.PractitionerClinicAppTypeEndPoint.GetAllForPractitionerPerCompany(practitionerId, companyId);
            var clinicsTask = _endpointFactory.ClinicEndpoint.GetClinicsByPractitonerId(practitionerId);
            var documentsTask = _endpointFactory.DocumentEndpoint.GetForPractitioner(practitionerId);

            await Task.WhenAll(contractsTask, practitionerClinicAppointmentTypesTask, clinicsTask, documentsTask);

            var contracts = await contractsTask;
            Contracts = new BindableCollection<Employee_Clinic>(contracts);

            var practitionerClinicAppointmentTypes = await practitionerClinicAppointmentTypesTask;
            PractitionerClinicAppointmentTypes = new BindableCollection<ClinicAppointmentType>(practitionerClinicAppointmentTypes);

            var clinics = await clinicsTask;
            Clinics = new BindableCollection<Clinic>(clinics);

            return await documentsTask;
        }

        /// <summary>
        /// Gives keyboard focus to the sender, which must be a TextBox for the cast to yield a
        /// value.
        /// </summary>
        public void TextBoxLoaded(object sender, EventArgs args)
        {
            (sender as TextBox).Focus();
        }
        /// <summary>
        /// Replaces PostalCodes with the list for the current Country. The Country setter calls
        /// this without awaiting it.
        /// </summary>
        public async Task UpdatePostalCodesAndRegions()
        {
            PostalCodes = await _endpointFactory.RegionEndpoint.GetPLCForCountry(Country);
        }
        /// <summary>
        /// Looks up Place in PostalCodes through FindCity and copies the match's city into
        /// Employee.City; with no match, the city stays unchanged.
        /// </summary>
        public void SetCity()
        {
            PostalCode city = CommonStaticMethods.FindCity(Place, PostalCodes);
            if (city != null)
            {
                Employee.City = city.City;
            }
        }
        /// <summary>
        /// Opens the contract dialog with no existing contract, for the current employee and the
        /// clinic in SharedData.SelectedClinic. Contracts is reloaded once the dialog closes,
        /// whatever its result.
        /// </summary>
        public async Task AddNewContract(object sender, EventArgs args)
        {
            try
            {
                IsDarkMode = true;

                AddContractView view = new AddContractView();
                AddContractViewModel context = new AddContractViewModel(_currentUser, _endpointFactory, null, true, SharedData.SelectedClinic.IdClinic, Employee.IdEmployee, Resources.contract);

                ViewModelBinder.Bind(context, view, null);

                // ShowDialog blocks until the dialog closes, so the reload below sees anything the
                // dialog saved.
                view.ShowDialog();

                var contracts = await _endpointFactory.PractitionerClinicEndpoint.GetContractForPractitioner(Employee.IdEmployee);
                Contracts = new BindableCollection<Employee_Clinic>(contracts);

                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                // IsDarkMode is reset on the error path too, before the error view is shown.
                IsDarkMode = false;

                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Opens the contract dialog on the selected contract and its clinic, then reloads the list
        /// from the server.
        /// </summary>
        public async Task EditContract(object sender, EventArgs args)
        {
            try
            {
                IsDarkMode = true;

                if (SelectedContract == null)
                {
                    return;
                }

                AddContractView view = new AddContractView();
                AddContractViewModel context = new AddContractViewModel(_currentUser, _endpointFactory, SelectedContract, false, SelectedContract.IdClinic, Employee.IdEmployee, Resources.contract);

                ViewModelBinder.Bind(context, view, null);

                view.ShowDialog();

                var contracts = await _endpointFactory.PractitionerClinicEndpoint.GetContractForPractitioner(Employee.IdEmployee);
                _contracts = new BindableCollection<Employee_Clinic>(contracts);
                // Assigning through the property raises the change notification that setting the
                // field alone does not.
                Contracts = _contracts;

                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;

                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Runs the same steps as EditContract under a separate action name.
        /// </summary>
        public async Task ContractSelected(object sender, EventArgs args)
        {
            try
            {
                IsDarkMode = true;
                if (SelectedContract == null)
                {
                    return;
                }

                AddContractView view = new AddContractView();
                AddContractViewModel context = new AddContractViewModel(_currentUser, _endpointFactory, SelectedContract, false, SelectedContract.IdClinic, Employee.IdEmployee, Resources.contract);

                ViewModelBinder.Bind(context, view, null);

                view.ShowDialog();

                var contracts = await _endpointFactory.PractitionerClinicEndpoint.GetContractForPractitioner(Employee.IdEmployee);
                _contracts = new BindableCollection<Employee_Clinic>(contracts);
                Contracts = _contracts;

                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;

                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Asks for confirmation. Only on a true dialog result does it delete, one at a time, the
        /// appointment types for the contract's employee and clinic, then the contract itself. A
        /// failure partway stops the remaining deletes and shows the error.
        /// </summary>
        public async Task DeleteContract(object sender, EventArgs args)
        {
            try
            {
                if (SelectedContract == null)
                {
                    return;
                }

                IsDarkMode = true;
                var actionConfirmationWindow = new ActionConfirmationView();
                var context = new ActionConfirmationViewModel("Deleting of Contract", "Are you sure that you want to delete Contract?");
                ViewModelBinder.Bind(context, actionConfirmationWindow, null);


                var result = actionConfirmationWindow.ShowDialog();

                if (result == true)
                {
                    var contractAppTypes = await _endpointFactory.PractitionerClinicAppTypeEndPoint.GetAllForPractitionerPerClinic(SelectedContract.IdEmployee, SelectedContract.IdClinic);
                    foreach (var practcat in contractAppTypes)
                    {
                        await _endpointFactory.PractitionerClinicAppTypeEndPoint.DeletePractitionerClinicAppType(practcat);
                    }

                    await _endpointFactory.PractitionerClinicEndpoint.DeletePractitionerClinic(SelectedContract);
                    var contracts = await _endpointFactory.PractitionerClinicEndpoint.GetContractForPractitioner(Employee.IdEmployee);
                    Contracts = new BindableCollection<Employee_Clinic>(contracts);
                }

                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;

                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Copies the chosen salutation, function and country into Employee, then branches on the
        /// employee id: an empty id means insert, otherwise update.
        /// </summary>
        public async Task Save(object sender, EventArgs args)
        {
            try
            {
                if (SelectedSalutation != null)
                {
                    Employee.IdSalutation = SelectedSalutation.IdSalutation;
                }

                if (SelectedEmployeeFunction != null)
                {
                    Employee.IdEmployeeFunction = SelectedEmployeeFunction.IdEmployeeFunction;
                }

                // An empty country is stored as null, not as an empty string.
                Employee.IdCountry = string.IsNullOrEmpty(Country) ? null : Country;

                if (string.IsNullOrEmpty(Employee.IdEmployee))
                {
                    // The inserted record goes to UploadImage, which uploads whenever
                    // ImageByteArray holds bytes; unlike the update branch, ImageChanged is not
                    // checked here.
                    Employee? insertedPractitioner = await _endpointFactory.PractitionerEndpoint.InsertPractitioner(Employee);

                    await UploadImage(insertedPractitioner);

                    Employee = insertedPractitioner;

                    if (SignatureSource != null && SignatureChanged)
                    {
                        // UploadSignatureAsync reads Employee, which now holds the inserted
                        // record with its id.
                        await UploadSignatureAsync(SignatureSource);
                    }
                    Task.WaitAll();
                    // A new employee then moves to tab 1 with contract adding shown, and the
                    // method returns without the success message that the update path shows.
                    IsAllowed = "True";
                    TabIndex = 1;
                    IsAddNewContractEnabled = Visibility.Visible;

                    return;
                }
                else
                {
                    // An existing employee is updated first, then the image and signature are
                    // uploaded only if they have changed since loading.
                    await _endpointFactory.PractitionerEndpoint.UpdatePractitioner(Employee);

                    if (ImageSource != null && ImageChanged)
                    {
                        await UploadImage(Employee);
                    }

                    if (SignatureSource != null && SignatureChanged)
                    {
                        await UploadSignatureAsync(SignatureSource);
                    }
                }

                DisplayInfoHelper.ShowShortInfoMessage(Resources.employeeSavedSuccessfully, true, InfoType.Success);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }


        /// <summary>
        /// Uploads the file at path as a category 21 document for Employee, the category
        /// LoadImageAndSignatureAsync reads back. Nothing is uploaded while Employee has no id, and
        /// because the file is read here, a missing file throws to Save's handler.
        /// </summary>
        public async Task UploadSignatureAsync(string path)
        {
            if (Employee is not null && !string.IsNullOrEmpty(Employee.IdEmployee))
            {
                byte[] fileBytes = File.ReadAllBytes(path);

                Document documentEntity = new Document
                {
                    Extension = "png",
                    Title = $"{Employee.FirstName} {Employee.LastName} {DateTime.Now.ToShortDateString()}",
                    IdEmployee = Employee.IdEmployee,
                    IdDocumentCategory = 21,
                    FileBytes = fileBytes,
                    EntryDate = DateTime.Now,
                    FileName = "signature on server",
                    IdClinic = SharedData.SelectedClinic.IdClinic
                };

                await _endpointFactory.DocumentEndpoint.UploadDocument(documentEntity);
            }
        }

        /// <summary>
        /// Uploads ImageByteArray as a profile-category document for the given practitioner,
        /// fetching the category record first so it can be attached. With no bytes, no practitioner
        /// or no id, it does nothing.
        /// </summary>
        private async Task UploadImage(Employee? Practitioner)
        {
            if (ImageByteArray != null && Practitioner != null && !string.IsNullOrEmpty(Practitioner.IdEmployee))
            {
                var category = await _endpointFactory.DocumentEndpoint.GetDocumentCategoryById((int)Enums.DocumentCategory.PractitionerProfile);

                Document documentEntity = new Document
                {
                    Extension = "png",
                    Title = $"{Practitioner.FirstName} {Practitioner.LastName} {DateTime.Now.ToShortDateString()}",
                    IdEmployee = Practitioner.IdEmployee,
                    IdDocumentCategory = (int)Enums.DocumentCategory.PractitionerProfile,
                    FileBytes = ImageByteArray,
                    EntryDate = DateTime.Now,
                    FileName = "filled on server",
                    IdClinic = SharedData.SelectedClinic.IdClinic,
                    DocumentCategory = category
                };

                await _endpointFactory.DocumentEndpoint.UploadDocument(documentEntity);
            }
        }

        /// <summary>
        /// Shows the short index-changed success message each time it runs.
        /// </summary>
        void TabEmployee_SelectedIndexChanged(object sender, EventArgs e)
        {
            DisplayInfoHelper.ShowShortInfoMessage(Resources.indexChangedSuccessfully, true, InfoType.Success);
        }

        /// <summary>
        /// Lets the user pick a .jpg or .png file. On OK it shows the image area, records the path,
        /// sets ImageChanged and reads the bytes that Save uploads. Cancel changes nothing, and a
        /// read error goes to ErrorHandling.
        /// </summary>
        public void OpenFileBrowser()
        {
            try
            {
                System.Windows.Forms.OpenFileDialog fileBrowser = new()
                {
                    Filter = "Image files (*.jpg, *.png) | *.jpg; *.png"
                };

                if (fileBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ImageNotExistingVisibility = Visibility.Collapsed;
                    ImageExistingVisibility = Visibility.Visible;
                    ImageSource = fileBrowser.FileName;
                    ImageChanged = true;

                    // file is selected
                    if (!string.IsNullOrEmpty(fileBrowser.FileName))
                    {
                        ImageByteArray = File.ReadAllBytes(fileBrowser.FileName);
                    }
                }

                return;
            }
            catch (Exception e)
            {
                ExceptionHelper.ErrorHandling(e, "Error selecting image");
            }
            finally
            {
                // Resets IsDarkMode on every exit, although this method never sets it to true.
                IsDarkMode = false;
            }
        }

        /// <summary>
        /// Follows the same flow as OpenFileBrowser for the signature, but a failure resets
        /// IsDarkMode and is rethrown to the caller instead of being handled here.
        /// </summary>
        public void OpenSignatureFileBrowser()
        {
            try
            {
                IsDarkMode = true;

                System.Windows.Forms.OpenFileDialog fileBrowser = new()
                {
                    Filter = "Image files (*.jpg, *.png) | *.jpg; *.png"
                };

                if (fileBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SignatureNotExistingVisibility = Visibility.Collapsed;
                    SignatureExistingVisibility = Visibility.Visible;
                    SignatureSource = fileBrowser.FileName;
                    SignatureChanged = true;

                    // file is selected
                    if (!string.IsNullOrEmpty(fileBrowser.FileName))
                    {
                        SignatureByteArray = File.ReadAllBytes(fileBrowser.FileName);
                    }
                }

                IsDarkMode = false;
            }
            catch (Exception)
            {
                IsDarkMode = false;
                
                throw;
            }
        }

        /// <summary>
        /// Shows the camera dialog and, on a true result with a file name, treats the capture like
        /// a picked file. Any exception, whatever its cause, is reported as the camera being
        /// unavailable.
        /// </summary>
        public void OpenCaptureImageView()
        {
            try
            {
                IsDarkMode = true;
                var captureImageView = new CaptureImageView();
                var context = new CaptureImageViewModel(_endpointFactory);
                ViewModelBinder.Bind(context, captureImageView, null);
                var result = captureImageView.ShowDialog();

                if (result == true)
                {
                    // A camera capture sets the path and reads the captured bytes for upload.
                    if (context.FileName != string.Empty)
                    {
                        ImageNotExistingVisibility = Visibility.Collapsed;
                        ImageExistingVisibility = Visibility.Visible;
                        ImageSource = context.FileName;
                        ImageChanged = true;
                        if (!string.IsNullOrEmpty(context.FileName))
                        {
                            ImageByteArray = File.ReadAllBytes(context.FileName);
                        }
                    }
                }

                IsDarkMode = false;

                return;
            }
            catch (Exception)
            {
                DisplayInfoHelper.ShowShortInfoMessage(Resources.cameraNotAvailable, true, InfoType.Error);
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        /// <summary>
        /// Starts closing the screen with a false result, without awaiting it.
        /// </summary>
        public void Close()
        {
            TryCloseAsync(false);
        }
    }
}
