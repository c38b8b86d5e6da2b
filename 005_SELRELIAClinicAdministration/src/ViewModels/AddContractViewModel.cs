/*
 * Backs a Caliburn.Micro dialog that creates or edits a practitioner's contract with a clinic,
 * together with its appointment types, per-catalog point values, bank account and colour. The
 * constructor stores its inputs and starts LoadItems without awaiting it. LoadItems pulls
 * contracts, practitioners, catalogs, point values, clinics and bank accounts from the
 * EndpointFactory endpoints, filters them, and then either adopts the given contract or builds a
 * new one. When the user changes the practitioner, clinic or catalog, the change handlers swap the
 * contract and its lists and set IsInsert, which tells Save whether to insert or update. The date
 * and checkbox handlers each raise a flag while they run, and the other handler skips its work
 * while that flag is set.
 */
using Caliburn.Micro;
using ColourManager;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo;
using PelleZo.ApiResponse;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELRELIA.ClinicAdministration.ViewModels
{
    /// <summary>
    /// Screen subclass whose dialog result comes from TryCloseAsync: true only at the end of a Save
    /// that threw nothing, false from Close.
    /// </summary>
    public class AddContractViewModel : Screen
    {
        /// <summary>
        /// Source of every server endpoint used here. The constructor stores it, and LoadItems also
        /// receives the same instance as a parameter.
        /// </summary>
        public EndpointFactory _endpointFactory;
        /// <summary>
        /// Supplies IdCompany, which limits the practitioner and clinic lists loaded in LoadItems
        /// to one company.
        /// </summary>
        private User _currentUser;

        #region Properties

        /// <summary>
        /// True only while CalculateActive runs. ActiveChecked and ActiveUnchecked make no date
        /// edits while it is true.
        /// </summary>
        private bool _isDateChanged;
        public bool IsDateChanged
        {
            get { return _isDateChanged; }
            set
            {
                _isDateChanged = value;
                NotifyOfPropertyChange(() => IsDateChanged);
            }
        }
        /// <summary>
        /// Set to true by OpenCalendarStart and never reset by this class, so once the start
        /// calendar has been opened, CalculateActive may recompute IsActive on every later call.
        /// </summary>
        private bool _isStartDateChanged;
        public bool IsStartDateChanged
        {
            get { return _isStartDateChanged; }
            set
            {
                _isStartDateChanged = value;
                NotifyOfPropertyChange(() => IsStartDateChanged);
            }
        }
        /// <summary>
        /// End-date counterpart of IsStartDateChanged, set to true by OpenCalendarEnd.
        /// </summary>
        private bool _isEndDateChanged;
        public bool IsEndDateChanged
        {
            get { return _isEndDateChanged; }
            set
            {
                _isEndDateChanged = value;
                NotifyOfPropertyChange(() => IsEndDateChanged);
            }
        }

        /// <summary>
        /// True only while ActiveChecked or ActiveUnchecked runs, including their early-return
        /// paths, which reset it first. CalculateActive leaves IsActive alone while it is set.
        /// </summary>
        private bool _isActivCheckBoxClicked;
        public bool IsActivCheckBoxClicked
        {
            get { return _isActivCheckBoxClicked; }
            set
            {
                _isActivCheckBoxClicked = value;
                NotifyOfPropertyChange(() => IsActivCheckBoxClicked);
            }
        }
        /// <summary>
        /// All clinics of the user's company. LoadItems narrows them to the practitioner's
        /// contracted clinics when HeaderText differs from the contract resource string.
        /// </summary>
        private BindableCollection<Clinic> _clinics;
        public BindableCollection<Clinic> Clinics
        {
            get {  return _clinics; }
            set 
            {
                _clinics = value;
                NotifyOfPropertyChange(() => Clinics);
            }
        }
        /// <summary>
        /// LoadItems sets this to the clinic matching IdClinic. ClinicChanged reads it, and Save
        /// copies its IdClinic into the contract.
        /// </summary>
        private Clinic _clinic;
        public Clinic SelectedClinic
        {
            get { return _clinic; }
            set 
            {
                _clinic = value;
                NotifyOfPropertyChange(() => SelectedClinic);
            }
        }
        /// <summary>
        /// Active practitioners of the company. When no employee id was passed in, those who
        /// already hold a contract in this clinic are removed.
        /// </summary>
        private BindableCollection<Employee> _practitioners;
        public BindableCollection<Employee> Practitioners
        {
            get { return _practitioners; }
            set
            {
                _practitioners = value;
                NotifyOfPropertyChange(() => Practitioners);
            }
        }
        /// <summary>
        /// Save, SelectedPractitionerChanged and SelectedPractitionerPointValueChanged read the
        /// employee id from this selection.
        /// </summary>
        private Employee _selectedPractitioner;
        public Employee SelectedPractitioner
        {
            get { return _selectedPractitioner; }
            set
            {
                _selectedPractitioner = value;
                NotifyOfPropertyChange(() => SelectedPractitioner);
            }
        }
        /// <summary>
        /// The Employee_Clinic being edited. LoadItems, CreateNewContract,
        /// SelectedPractitionerChanged and ClinicChanged replace it, and Save writes it.
        /// </summary>
        private Employee_Clinic _contract;
        public Employee_Clinic SelectedContract
        {
            get { return _contract; }
            set
            {
                _contract = value;                
                NotifyOfPropertyChange(() => SelectedContract);
            }
        }
        
        /// <summary>
        /// Holds "#" followed by hex digits. Save drops the first character and parses the rest as
        /// hex, so "#FFFFFF" becomes 16777215 in SelectedContract.Colour.
        /// </summary>
        private string _contractColour;
        public string ContractColour
        {
            get { return _contractColour; }
            set 
            { 
                _contractColour = value; 
                NotifyOfPropertyChange(() => ContractColour); 
            }
        }

        /// <summary>
        /// Besides being shown, this value steers LoadItems: any text other than
        /// Translations.Resources.contract narrows Clinics to the practitioner's contracted
        /// clinics.
        /// </summary>
        private string _headerText;
        public string HeaderText
        {
            get { return _headerText; }
            set
            {
                _headerText = value;
                NotifyOfPropertyChange(() => HeaderText);
            }
        }

        /// <summary>
        /// Chooses insert or update in Save. SelectedPractitionerPointValueChanged only acts while
        /// it is false.
        /// </summary>
        private bool _isInsert;
        public bool IsInsert
        {
            get { return _isInsert; }
            set
            {
                _isInsert = value;
                NotifyOfPropertyChange(() => IsInsert);
            }
        }
        /// <summary>
        /// Employee id passed to the constructor. An empty value means the practitioner is picked
        /// in the dialog, and ClinicChanged then does nothing.
        /// </summary>
        private string _IdEmployee;
        public string IdEmployee
        {
            get { return _IdEmployee; }
            set
            {
                _IdEmployee = value;
                NotifyOfPropertyChange(() => IdEmployee);
            }
        }

        private string _clinicName;
        public string ClinicName
        {
            get { return _clinicName; }
            set
            {
                _clinicName = value;
                NotifyOfPropertyChange(() => ClinicName);
            }
        }

        private bool _disabledClinic;
        public bool DisabledClinic
        {
            get { return _disabledClinic; }
            set
            {
                _disabledClinic = value;
                NotifyOfPropertyChange(() => DisabledClinic);
            }
        }

        /// <summary>
        /// True when the constructor got no employee id. LoadItems then skips loading point values
        /// and drops practitioners who already have a contract here.
        /// </summary>
        private bool _disabledPractitioner;
        public bool DisabledPractitioner
        {
            get { return _disabledPractitioner; }
            set
            {
                _disabledPractitioner = value;
                NotifyOfPropertyChange(() => DisabledPractitioner);
            }
        }

        /// <summary>
        /// Set once in the constructor to the opposite of DisabledPractitioner.
        /// </summary>
        private bool _disabledPractitionerLabel;
        public bool DisabledPractitionerLabel
        {
            get { return _disabledPractitionerLabel; }
            set
            {
                _disabledPractitionerLabel = value;
                NotifyOfPropertyChange(() => DisabledPractitionerLabel);
            }
        }

        /// <summary>
        /// The contract passed to the constructor, kept as given. LoadItems works on its own
        /// parameter rather than on this property.
        /// </summary>
        private Employee_Clinic _contractFromConstructor;
        public Employee_Clinic ContractFromConstructor
        {
            get { return _contractFromConstructor; }
            set
            {
                _contractFromConstructor = value;
                NotifyOfPropertyChange(() => ContractFromConstructor);
            }
        }

        /// <summary>
        /// Toggled by OpenCalendarEnd and set to false by SelectedDatesEndChanged once a date is
        /// picked.
        /// </summary>
        private bool _isCalendarOpenEnd;
        public bool IsCalendarOpenEnd
        {
            get { return _isCalendarOpenEnd; }
            set
            {
                _isCalendarOpenEnd = value;
                NotifyOfPropertyChange(() => IsCalendarOpenEnd);
            }
        }

        /// <summary>
        /// True while the pointer is inside the region handled by MouseEnter and false after
        /// MouseLeave. MouseEnter and MouseLeave set it together with StaysOpenStart.
        /// </summary>
        private bool _staysOpenEnd;
        public bool StaysOpenEnd
        {
            get { return _staysOpenEnd; }
            set
            {
                _staysOpenEnd = value;
                NotifyOfPropertyChange(() => StaysOpenEnd);
            }
        }

        /// <summary>
        /// Toggled by OpenCalendarStart and set to false by SelectedDatesStartChanged.
        /// </summary>
        private bool _isCalendarOpenStart;
        public bool IsCalendarOpenStart
        {
            get { return _isCalendarOpenStart; }
            set
            {
                _isCalendarOpenStart = value;
                NotifyOfPropertyChange(() => IsCalendarOpenStart);
            }
        }

        private bool _staysOpenStart;
        public bool StaysOpenStart
        {
            get { return _staysOpenStart; }
            set
            {
                _staysOpenStart = value;
                NotifyOfPropertyChange(() => StaysOpenStart);
            }
        }

        /// <summary>
        /// Toggled by OpenColourPicker and set to false by SelectedColourChanged.
        /// </summary>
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
        /// Follows MouseCPEnter and MouseCPLeave, separately from the calendar flags.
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
        /// <summary>
        /// Captured from the sender in CalendarEndLoaded; the "as" cast leaves it null if the
        /// sender is not a Calendar. ClearDateEnd clears its selected date.
        /// </summary>
        private Calendar _calendarEndContract;
        public Calendar CalendarEndContract
        {
            get { return _calendarEndContract; }
            set
            {
                _calendarEndContract = value;
                NotifyOfPropertyChange(() => CalendarEndContract);
            }
        }

        /// <summary>
        /// Captured in CalendarStartLoaded and cleared by ClearDateStart, like CalendarEndContract.
        /// </summary>
        private Calendar _calendarStartContract;
        public Calendar CalendarStartContract
        {
            get { return _calendarStartContract; }
            set
            {
                _calendarStartContract = value;
                NotifyOfPropertyChange(() => CalendarStartContract);
            }
        }

        private Practitioner_ClinicAppointmentType _practitionerClinicAppointmentType;
        public Practitioner_ClinicAppointmentType SelectedPractitionerClinicAppointmentType
        {
            get { return _practitionerClinicAppointmentType; }
            set
            {
                _practitionerClinicAppointmentType = value;
                NotifyOfPropertyChange(() => SelectedPractitionerClinicAppointmentType);
            }
        }
        /// <summary>
        /// Working list of the contract's appointment types. Save compares each row's IsActive and
        /// Duration with the stored rows to decide what to update.
        /// </summary>
        private BindableCollection<Practitioner_ClinicAppointmentType> _practitionerClinicAppointmentTypes;
        public BindableCollection<Practitioner_ClinicAppointmentType> PractitionerClinicAppointmentTypes
        {
            get { return _practitionerClinicAppointmentTypes; }
            set
            {
                _practitionerClinicAppointmentTypes = value;
                NotifyOfPropertyChange(() => PractitionerClinicAppointmentTypes);
            }
        }
        /// <summary>
        /// Active catalogs of IdClinic with IsCustom false. Point-value rows are kept only when
        /// their IdArticleCatalog appears in this list.
        /// </summary>
        private BindableCollection<Clinic_ArticleCatalog> _clinic_ArticleCatalogs;
        public BindableCollection<Clinic_ArticleCatalog> Clinic_ArticleCatalogs
        {
            get { return _clinic_ArticleCatalogs; }
            set
            {
                _clinic_ArticleCatalogs = value;
                NotifyOfPropertyChange(() => Clinic_ArticleCatalogs);
            }
        }
        /// <summary>
        /// Setting this also looks up, or on an existing contract creates, the point value for the
        /// chosen catalog.
        /// </summary>
        private Clinic_ArticleCatalog _selectedClinic_ArticleCatalog;
        public Clinic_ArticleCatalog SelectedClinic_ArticleCatalog
        {
            get { return _selectedClinic_ArticleCatalog; }
            set
            {
                _selectedClinic_ArticleCatalog = value;
                NotifyOfPropertyChange(() => SelectedClinic_ArticleCatalog);
                // SelectedPractitionerPointValueChanged is async void, so the setter returns
                // before any server insert or reload it starts has finished.
                SelectedPractitionerPointValueChanged();
            }
        }
        private PractitionerPointValue _selectedPractitionerPointValue;
        public PractitionerPointValue SelectedPractitionerPointValue
        {
            get { return _selectedPractitionerPointValue; }
            set
            {
                _selectedPractitionerPointValue = value;
                NotifyOfPropertyChange(() => SelectedPractitionerPointValue);
            }
        }
        /// <summary>
        /// One row per catalog. Save inserts every row in insert mode and updates every row in
        /// update mode, whether or not its value changed.
        /// </summary>
        private BindableCollection<PractitionerPointValue> _practitionerPointValues;
        public BindableCollection<PractitionerPointValue> PractitionerPointValues
        {
            get { return _practitionerPointValues; }
            set
            {
                _practitionerPointValues = value;
                NotifyOfPropertyChange(() => PractitionerPointValues);
            }
        }

        /// <summary>
        /// Save copies its IdAccountCode into the contract, or null when nothing is selected.
        /// </summary>
        private BankAccount _selectedBank;
        public BankAccount SelectedBank
        {
            get { return _selectedBank; }
            set
            {
                _selectedBank = value;
                NotifyOfPropertyChange(() => SelectedBank);
            }
        }

        /// <summary>
        /// Bank accounts of IdClinic, keeping only those with a non-empty QRIban.
        /// </summary>
        private BindableCollection<BankAccount> _Banks;
        public BindableCollection<BankAccount> Banks
        {
            get { return _Banks; }
            set
            {
                _Banks = value;
                NotifyOfPropertyChange(() => Banks);
            }
        }

        /// <summary>
        /// Copied from SharedData once, in the constructor.
        /// </summary>
        private bool _isAdmin;
        public bool IsAdmin
        {
            get { return _isAdmin; }
            set
            {
                _isAdmin = value;
                NotifyOfPropertyChange(() => IsAdmin);
            }
        }

        private bool _selectedTab0;
        public bool SelectedTab0
        {
            get { return _selectedTab0; }
            set
            {
                _selectedTab0 = value;
                NotifyOfPropertyChange(() => SelectedTab0);
            }
        }

        /// <summary>
        /// Clinic id passed to the constructor. SelectedPractitionerChanged matches contracts
        /// against this value rather than against SelectedClinic.
        /// </summary>
        private string _idClinic;
        public string IdClinic
        {
            get { return _idClinic; }
            set
            {
                _idClinic = value;
                NotifyOfPropertyChange(() => IdClinic);
            }
        }

        /// <summary>
        /// Every contract of clinic IdClinic, loaded first in LoadItems because the practitioner
        /// filter and SelectedPractitionerChanged search it.
        /// </summary>
        private BindableCollection<Employee_Clinic> _contacts;
        public BindableCollection<Employee_Clinic> Contracts
        {
            get { return _contacts; }
            set
            {
                _contacts = value;
                NotifyOfPropertyChange(() => Contracts);
            }
        }
        #endregion
       

        #region Constructor
        /// <summary>
        /// Contract null means a new contract is built in LoadItems. IdClinic and IdEmployee pick
        /// the clinic and practitioner, and an empty IdEmployee lets the user choose one.
        /// </summary>
        public AddContractViewModel(
            User currentUser,
            EndpointFactory endpointFactory,
            Employee_Clinic contract,
            bool isInsert,
            string IdClinic,
            string IdEmployee,
            string header
        )
        {
            _contractFromConstructor = contract;
            _currentUser = currentUser;
            _endpointFactory = endpointFactory;
            IsInsert = isInsert;
            _headerText = header;
            IsAdmin = SharedData.IsAdmin;
            SelectedTab0 = true;
            _idClinic = IdClinic;
            // Must be set before LoadItems starts, because LoadItems reads it to decide between
            // loading point values and filtering practitioners.
            DisabledPractitioner = string.IsNullOrEmpty(IdEmployee);
            DisabledPractitionerLabel = !DisabledPractitioner;
            _IdEmployee = IdEmployee;

            // Started without awaiting, so the constructor returns before the lists are filled.
            // LoadItems shows its own errors.
            _ = LoadItems(_endpointFactory, contract, IdClinic, IdEmployee);
        }

        /// <summary>
        /// Each step depends on earlier ones: Contracts before the practitioner filter, catalogs
        /// before the point-value filter, Clinics before they are narrowed and before
        /// SelectedClinic is chosen. An exception stops the remaining steps and shows the error
        /// view.
        /// </summary>
        public async Task LoadItems(EndpointFactory endpointFactory, Employee_Clinic contract, string IdClinic, string IdEmployee)
        {
            try
            {
                var resultContracts = await endpointFactory.PractitionerClinicEndpoint.GetContractForClinic(IdClinic);
                Contracts = new BindableCollection<Employee_Clinic>(resultContracts);

                var resultPractitioners = await endpointFactory.PractitionerEndpoint.GetAllPractitionersFromCompany(_currentUser.IdCompany);
                Practitioners = new BindableCollection<Employee>( resultPractitioners);
                // Keeps only practitioners whose Active flag is true.
                Practitioners = new BindableCollection<Employee>(Practitioners.Where(x => x.Active == true));

                // Starts empty, so with no clinic id the point-value filter below finds no
                // catalogs and drops every row.
                Clinic_ArticleCatalogs = new BindableCollection<Clinic_ArticleCatalog>();
                if (!string.IsNullOrEmpty(IdClinic))
                {
                    var resultArticleCatalogClinicSubventionCode = await endpointFactory.ClinicEndpoint.GetActiveClinicArticleCatalogByClinicId(IdClinic);
                    Clinic_ArticleCatalogs = new BindableCollection<Clinic_ArticleCatalog>(resultArticleCatalogClinicSubventionCode);

                    // Custom catalogs are excluded, leaving only catalogs with IsCustom false.
                    Clinic_ArticleCatalogs = new BindableCollection<Clinic_ArticleCatalog>(Clinic_ArticleCatalogs.Where(x => x.IsCustom == false));
                }
                // Stays empty when no practitioner is fixed. Rows for a chosen practitioner are
                // built later in SelectedPractitionerChanged.
                PractitionerPointValues = new BindableCollection<PractitionerPointValue>();
                if (!DisabledPractitioner)
                {
                    var resultPractitionerPointValue = await endpointFactory.PractitionerPointValueEndpoint.ByContract(IdClinic, IdEmployee);
                    PractitionerPointValues = new BindableCollection<PractitionerPointValue>(resultPractitionerPointValue);
                }
                else
                {
                    // Removes anyone who already has a contract in this clinic. With contracts for
                    // A and B and practitioners A, B and C, only C remains.
                    Practitioners = new BindableCollection<Employee>(Practitioners.
                        Where(x => !Contracts.Any(y => y.IdEmployee == x.IdEmployee)));
                }
                // Keeps point values whose catalog is in Clinic_ArticleCatalogs. Rows for catalogs
                // 1, 2 and 3 against catalogs 1 and 3 leave the rows for 1 and 3.
                PractitionerPointValues = new BindableCollection<PractitionerPointValue>(PractitionerPointValues.
                        Where(x => Clinic_ArticleCatalogs.FirstOrDefault(y => y.IdArticleCatalog == x.IdArticleCatalog) != null));
               
                var restulClinicByCompany = await endpointFactory.CompanyEndpoint.GetClinicsByCompany(_currentUser.IdCompany);
                Clinics = new BindableCollection<Clinic>(restulClinicByCompany);

                var resultBank = await endpointFactory.ClinicBookingAccountEndpoint.GetBankAccountsByIdClinic(IdClinic);
                Banks = new BindableCollection<BankAccount>(resultBank);
                // Accounts with a null or empty QRIban are dropped before any selection is made.
                Banks = new BindableCollection<BankAccount>(Banks.Where(x => !string.IsNullOrEmpty(x.QRIban)));

                // A bank is preselected only for an existing contract with a positive
                // IdAccountCode. A code missing from the filtered list leaves SelectedBank null.
                if (Banks.Count > 0 && contract != null)
                {
                    if (contract.IdAccountCode > 0)
                    {
                        SelectedBank = Banks.FirstOrDefault(b => b.IdAccountCode == contract.IdAccountCode);
                    }
                }

                // Narrows Clinics to those where IdEmployee already has a contract, in the order
                // the server returns them. Contract clinic ids not found in Clinics are skipped.
                if (HeaderText != Translations.Resources.contract)
                {
                    var contractsResult = await _endpointFactory.PractitionerClinicEndpoint.GetContractForPractitioner(IdEmployee);
                    BindableCollection<Clinic> clinicsForContract = new BindableCollection<Clinic>();
                    foreach (var practitionerClinic in contractsResult)
                    {
                        var clinic = Clinics.FirstOrDefault(x => x.IdClinic == practitionerClinic.IdClinic);
                        if(clinic != null)
                            clinicsForContract.Add(clinic);
                    }
                    Clinics = clinicsForContract;
                }
                   

                // Null when IdClinic is not among the clinics left after narrowing.
                SelectedClinic = Clinics.Where(x => x.IdClinic == IdClinic).FirstOrDefault();
                if (!string.IsNullOrEmpty(IdEmployee))
                {
                    // Null when that employee is inactive or was filtered out above.
                    SelectedPractitioner = Practitioners.Where(x => x.IdEmployee == IdEmployee).FirstOrDefault();
                }
                // Existing contract: its appointment types are loaded from the server, it becomes
                // SelectedContract, and its integer colour is shown as "#" plus hex.
                if (contract != null)
                {
                    var resultPractitionerClinicAppTypes = await endpointFactory.PractitionerClinicAppTypeEndPoint.GetAllForPractitionerPerClinic(IdEmployee, IdClinic);
                    PractitionerClinicAppointmentTypes = new BindableCollection<Practitioner_ClinicAppointmentType>(resultPractitionerClinicAppTypes);
                    SelectedContract = contract;
                    ContractColour = "#"+ RGBManager.IntToHexString(SelectedContract.Colour);
                    SelectedContract.ActiveFrom = contract.ActiveFrom;
                }
                else
                {
                    // No contract passed in: a default one is built. IsInsert keeps the value the
                    // constructor received.
                    CreateNewContract(IdClinic, IdEmployee);
                }
            }
            catch (Exception ex)
            {
                CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Default contract: active from today with no end date, active, and white. IsInsert is
        /// left to the caller.
        /// </summary>
        private void CreateNewContract(string IdClinic, string IdEmployee)
        {
            SelectedContract = new Employee_Clinic()
            {
                ActiveFrom = DateTime.Today,
                IdClinic = IdClinic,
                IdEmployee = IdEmployee,
                IsActive = true,
                NotActiveFrom = null,               
            };
            ContractColour = "#FFFFFF";
        }
        #endregion

        #region Event handling

        /// <summary>
        /// Runs when the chosen practitioner changes. Contracts is searched for that practitioner
        /// in IdClinic, and the result decides between building a new contract's data in memory and
        /// loading the existing one from the server.
        /// </summary>
        public async void SelectedPractitionerChanged()
        {
            try
            {
            // Matches on the constructor's IdClinic, so a clinic picked in the dialog does not
            // change which contract is found.
            var contract = Contracts.FirstOrDefault(x => x.IdEmployee == SelectedPractitioner.IdEmployee && x.IdClinic == IdClinic);
            if (contract == null)
            {
                //Treba dodati novi ugovor
                IsInsert = true;

                // Without a contract, the clinic's own appointment types serve as the template for
                // the practitioner's types.
                var resultClinicAppTypes = await _endpointFactory.ClinicEndpoint.GetClinicAppointmentTypeByIdClinic(IdClinic);

                PractitionerClinicAppointmentTypes = new BindableCollection<Practitioner_ClinicAppointmentType>();

                // A null result leaves the appointment types empty.
                if (resultClinicAppTypes != null)
                {
                    foreach (var catAppTyp in resultClinicAppTypes)
                    {
                        // Each clinic type becomes an active practitioner row with the clinic's
                        // duration. Nothing is saved until Save.
                        var practClinApptyp = new Practitioner_ClinicAppointmentType
                        {
                            IdClinicAppointmentType = catAppTyp.IdClinicAppointmentType,
                            IdEmployee = SelectedPractitioner.IdEmployee,
                            Duration = catAppTyp.Duration,
                            IsActive = true,
                            ClinicAppointmentType = catAppTyp
                        };
                        PractitionerClinicAppointmentTypes.Add(practClinApptyp);
                    }
                }
                // Rows are added to a fresh PractitionerPointValues list, so each choice holds
                // only the rows of the current practitioner.
                PractitionerPointValues = new BindableCollection<PractitionerPointValue>();
                foreach (var artCat in Clinic_ArticleCatalogs)
                {
                    // Every catalog gets a zero point value. Save inserts these rows when IsInsert
                    // is true.
                    var practitionerPointValue = new PractitionerPointValue
                    {
                        IdClinic = _idClinic,
                        IdEmployee = SelectedPractitioner.IdEmployee,
                        IdArticleCatalog = artCat.IdArticleCatalog,
                        PointValue = Convert.ToDecimal(0),
                        CatalogName = artCat.Name
                    };

                    PractitionerPointValues.Add(practitionerPointValue);
                }

            }
            else
            {
                //Postoji treba samo zameniti podatke ugovora
                SelectedContract = contract;
                // Existing contract: SelectedContract switches to it, and Save will update it.
                IsInsert = false;
                var resultPractitionerClinicAppTypes = await _endpointFactory.
                    PractitionerClinicAppTypeEndPoint.GetAllForPractitionerPerClinic(SelectedPractitioner.IdEmployee, IdClinic);
                PractitionerClinicAppointmentTypes = new BindableCollection<Practitioner_ClinicAppointmentType>(resultPractitionerClinicAppTypes);
                ContractColour = "#" + RGBManager.IntToHexString(SelectedContract.Colour);
                var resultPractitionerPointValue = await _endpointFactory.PractitionerPointValueEndpoint.ByContract(IdClinic, SelectedPractitioner.IdEmployee);              
                PractitionerPointValues = new BindableCollection<PractitionerPointValue>(resultPractitionerPointValue);
               // Same catalog filter as in LoadItems, so only rows for active, non-custom catalogs
               // stay.
               PractitionerPointValues = new BindableCollection<PractitionerPointValue>(PractitionerPointValues.
                        Where(x => Clinic_ArticleCatalogs.FirstOrDefault(y => y.IdArticleCatalog == x.IdArticleCatalog) != null));
            }            
            }
            catch (Exception ex)
            {
                CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Only acts when the practitioner is fixed. A null contract for the chosen clinic clears
        /// the appointment types and starts a new contract for that clinic.
        /// </summary>
        public async void ClinicChanged()
        {
            try
            {
            // Only acts when both a clinic and a fixed employee are present, so nothing happens
            // while the practitioner is still chosen in the dialog.
            if (SelectedClinic != null && !string.IsNullOrEmpty(IdEmployee))
            {
                //Ovde treba da se azuriraju ClinicAppTypes po pracititioner
                SelectedContract = await _endpointFactory.PractitionerClinicEndpoint.GetPractitinerClinicById(IdEmployee, SelectedClinic.IdClinic);
                // A contract found for the new clinic brings its appointment types and colour and
                // switches to update mode.
                if (SelectedContract != null)
                {
                    var resultPractitionerClinicAppTypes = await _endpointFactory.
                        PractitionerClinicAppTypeEndPoint.GetAllForPractitionerPerClinic(SelectedContract.IdEmployee, SelectedContract.IdClinic);
                    PractitionerClinicAppointmentTypes = new BindableCollection<Practitioner_ClinicAppointmentType>(resultPractitionerClinicAppTypes);
                    ContractColour = "#" + RGBManager.IntToHexString(SelectedContract.Colour);
                    IsInsert = false;
                }
                else
                {
                    PractitionerClinicAppointmentTypes = new BindableCollection<Practitioner_ClinicAppointmentType>();
                    CreateNewContract(SelectedClinic.IdClinic, IdEmployee);
                    // Point values are cleared only when the chosen clinic differs from the
                    // dialog's IdClinic. Otherwise the rows loaded for IdClinic stay.
                    if (SelectedClinic.IdClinic != IdClinic)
                        PractitionerPointValues = new BindableCollection<PractitionerPointValue>();
                    IsInsert = true;
                }
            }
            }
            catch (Exception ex)
            {
                CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }


        /// <summary>
        /// Set new colour display msg
        /// </summary>
        public void Colour(object sender, EventArgs args)
        {
            // this event will fire every time the standard color control changes, so don't show an error message because it still needs user interaction
            CommonViews.Common.DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.colourChanged, true, CommonViews.Common.InfoType.Info);
        }

        /// <summary>
        /// Gets the reference of calendar control on view start contract
        /// </summary>
        public void CalendarStartLoaded(object sender, EventArgs args)
        {
            // Kept so ClearDateStart can clear the calendar's displayed selection as well as the
            // contract date.
            CalendarStartContract = sender as Calendar;
        }
        /// <summary>
        /// Gets the reference of calendar control on view end contract
        /// </summary>
        public void CalendarEndLoaded(object sender, EventArgs args)
        {
            CalendarEndContract = sender as Calendar;
        }
        /// <summary>
        /// Clears both the contract's end date and the calendar, so the display and the data agree.
        /// With no end date, CalculateActive leaves IsActive unchanged.
        /// </summary>
        public void ClearDateEnd(object sender, MouseEventArgs args)
        {
            SelectedContract.NotActiveFrom = null;
            CalendarEndContract.SelectedDate = null;
        }
        /// <summary>
        /// Clears the start date in the contract and in the calendar. With no start date,
        /// CalculateActive and both checkbox handlers leave the contract alone.
        /// </summary>
        public void ClearDateStart(object sender, MouseEventArgs args)
        {
            SelectedContract.ActiveFrom = null;
            CalendarStartContract.SelectedDate = null;
        }

        /// <summary>
        /// Save the contract
        /// </summary>
        public async Task Save()
        {
            // The colour, employee, clinic and bank are copied into the contract before either
            // branch runs. "#FF8000" becomes "FF8000" and then 16744448. Any exception shows the
            // error view and skips the close, and writes already sent to the server are not undone
            // here.
            try
            {
                string s = ContractColour.Remove(0, 1);
                SelectedContract.Colour = int.Parse(s, System.Globalization.NumberStyles.HexNumber);
                // Ids come from the current selections, overriding the ids CreateNewContract put
                // into a new contract.
                SelectedContract.IdEmployee = SelectedPractitioner.IdEmployee;
                SelectedContract.IdClinic = SelectedClinic.IdClinic;

                if (SelectedBank != null)
                {
                    SelectedContract.IdAccountCode = SelectedBank.IdAccountCode;
                }
                else
                {
                    SelectedContract.IdAccountCode = null;
                }

                if (IsInsert)
                {
                    // The contract must be inserted before its appointment types are copied from
                    // the clinic, because the copy is keyed by the contract's employee and clinic.
                    // The types built in memory by SelectedPractitionerChanged are replaced by the
                    // copied ones, which first take the durations and active flags set in the dialog.
                    await _endpointFactory.PractitionerClinicEndpoint.InsertPractitionerClinic(SelectedContract);

                    await _endpointFactory.PractitionerClinicAppTypeEndPoint.CopyAllFromClinic(SelectedContract.IdEmployee, SelectedContract.IdClinic);
                    var result = await _endpointFactory.PractitionerClinicAppTypeEndPoint.
                        GetAllForPractitionerPerClinic(SelectedContract.IdEmployee, SelectedContract.IdClinic);
                    foreach (var pcat in result)
                    {
                        var edited = PractitionerClinicAppointmentTypes.FirstOrDefault(x => x.IdClinicAppointmentType == pcat.IdClinicAppointmentType);
                        // Only rows whose active flag or duration differ get updated. A copied
                        // duration of 30 against 45 in the dialog sets 45 on the stored row and
                        // sends it.
                        if (edited != null && (edited.IsActive != pcat.IsActive || edited.Duration != pcat.Duration))
                        {
                            pcat.IsActive = edited.IsActive;
                            pcat.Duration = edited.Duration;
                            await _endpointFactory.PractitionerClinicAppTypeEndPoint.UpdatePractitionerClinicAppType(pcat);
                        }
                    }

                    // The working list is replaced with the rows read back from the server after
                    // the copy.
                    PractitionerClinicAppointmentTypes = new BindableCollection<Practitioner_ClinicAppointmentType>(result);
                    
                    // Every point-value row is inserted, including rows left at zero.
                    foreach (var v in PractitionerPointValues)
                    {
                        await _endpointFactory.PractitionerPointValueEndpoint.InsertPractitionerPointValue(v);
                    }

                    IsInsert = false;
                }
                else
                {
                    // Update path: the contract is saved first, then each stored appointment type
                    // is compared with the working row that has the same type and employee.
                    await _endpointFactory.PractitionerClinicEndpoint.UpdatePractitionerClinic(SelectedContract);
                    var resultPractitionerClinicAppointmentTypes = await _endpointFactory.
                        PractitionerClinicAppTypeEndPoint.GetAllForPractitionerPerClinic(SelectedContract.IdEmployee, SelectedContract.IdClinic);
                    BindableCollection<Practitioner_ClinicAppointmentType> resultAntypeContract = new BindableCollection<Practitioner_ClinicAppointmentType>(resultPractitionerClinicAppointmentTypes);
                
                    foreach(var pcat in resultAntypeContract)
                    {
                      Practitioner_ClinicAppointmentType practitioner_ClinicAppointmentTypes = PractitionerClinicAppointmentTypes.Where
                            (x => x.IdClinicAppointmentType == pcat.IdClinicAppointmentType && x.IdEmployee == pcat.IdEmployee).FirstOrDefault();
                      
                        if (practitioner_ClinicAppointmentTypes != null)
                        {
                            if (practitioner_ClinicAppointmentTypes.IsActive != pcat.IsActive ||
                                    practitioner_ClinicAppointmentTypes.Duration != pcat.Duration)
                            {
                                // Sends the edited working row, not the stored one, and only when
                                // its active flag or duration differs.
                                await _endpointFactory.PractitionerClinicAppTypeEndPoint.
                                    UpdatePractitionerClinicAppType(practitioner_ClinicAppointmentTypes);
                            }
                        }
                    }
                    // Every point-value row is sent as an update, whether or not it changed.
                    foreach (var v in PractitionerPointValues)
                    {
                        await _endpointFactory.PractitionerPointValueEndpoint.UpdatePractitionerPointValue(v);
                    }
                }

                // Runs only after a successful save, so the dialog closes with a true result.
                _ = TryCloseAsync(true);
            }
            catch (Exception ex)
            {
                CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Closes with a false result and saves nothing.
        /// </summary>
        public void Close()
        {
            
            _ = TryCloseAsync(false);
        }
        #endregion
        /// <summary>
        /// Marks the end date as changed when the calendar is merely opened, which lets
        /// CalculateActive recompute IsActive afterwards. Each call toggles the popup.
        /// </summary>
        public void OpenCalendarEnd(object sender, MouseButtonEventArgs e)
        {
            IsEndDateChanged = true;
            IsCalendarOpenEnd = !IsCalendarOpenEnd;
        }
        public void OpenCalendarStart(object sender, MouseButtonEventArgs e)
        {
            // Opening the start calendar counts as a change for CalculateActive, as with the end
            // calendar.
            IsStartDateChanged = true;
            IsCalendarOpenStart = !IsCalendarOpenStart;
        }
        /// <summary>
        /// One pair of handlers drives both calendar popups, so both stay-open flags always change
        /// together.
        /// </summary>
        public void MouseEnter(object sender, MouseEventArgs args)
        {
            StaysOpenEnd = true;
            StaysOpenStart = true;
        }
        public void MouseLeave(object sender, MouseEventArgs args)
        {
            StaysOpenEnd = false;
            StaysOpenStart = false;
        }

        /// <summary>
        /// Acts when user change date in the calendars and hides it afterwards
        /// </summary>
        public async Task SelectedDatesEndChanged(object sender, SelectionChangedEventArgs args)
        {
            // Closes the end-date popup once a date is picked.
            try
            {
                IsCalendarOpenEnd = false;
            }
            catch (Exception ex)
            {
                CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }
        public async Task SelectedDatesStartChanged(object sender, SelectionChangedEventArgs args)
        {
            try
            {
                
                // Closes the start-date popup once a date is picked.
                IsCalendarOpenStart = false;
            }
            catch (Exception ex)
            {
                CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }
        public async Task SelectedColourChanged(object sender, SelectionChangedEventArgs args)
        {
            try
            {
                // Closes the colour picker once a colour is selected.
                IsColourPickerOpen = false;
            }
            catch (Exception ex)
            {
                CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }
        public void OpenColourPicker(object sender, MouseButtonEventArgs e)
        {
            // Each call toggles the picker popup.
            IsColourPickerOpen = !IsColourPickerOpen;
        }
        public void MouseCPEnter(object sender, MouseEventArgs args)
        {
            // Keeps the colour picker open while the pointer is over it; MouseCPLeave clears this.
            StaysCPOpen = true;
        }
        public void MouseCPLeave(object sender, MouseEventArgs args)
        {
            StaysCPOpen = false;
        }

        /// <summary>
        /// Runs from the SelectedClinic_ArticleCatalog setter. In insert mode nothing happens,
        /// because every catalog already has an in-memory row. For an existing contract, the row
        /// for the catalog is found; if it is missing, a zero row is inserted on the server, all
        /// rows for the contract are reloaded, and the new row is selected.
        /// </summary>
        public async void SelectedPractitionerPointValueChanged()
        {
            try
            {
            if (!IsInsert)
            {
                SelectedPractitionerPointValue = PractitionerPointValues.FirstOrDefault(x => x.IdArticleCatalog == SelectedClinic_ArticleCatalog.IdArticleCatalog);
                // No stored value for this catalog yet: one is created at zero for the selected
                // clinic and practitioner.
                if (SelectedPractitionerPointValue == null)
                {
                    PractitionerPointValue practitionerPointValue = new PractitionerPointValue
                    {
                        IdClinic = SelectedClinic.IdClinic,
                        IdEmployee = SelectedPractitioner.IdEmployee,
                        IdArticleCatalog = SelectedClinic_ArticleCatalog.IdArticleCatalog,
                        PointValue = Convert.ToDecimal(0)
                    };
                    await _endpointFactory.PractitionerPointValueEndpoint.InsertPractitionerPointValue(practitionerPointValue);
                    // Reloaded so the selection points at the stored row returned by the server
                    // rather than at the local object.
                    var resultPractitionerPointValues = await _endpointFactory.PractitionerPointValueEndpoint.ByContract(SelectedClinic.IdClinic, SelectedPractitioner.IdEmployee);
                    PractitionerPointValues = new BindableCollection<PractitionerPointValue>(resultPractitionerPointValues);
                    SelectedPractitionerPointValue = PractitionerPointValues.FirstOrDefault(x => x.IdArticleCatalog == SelectedClinic_ArticleCatalog.IdArticleCatalog);
                }
            }
            }
            catch (Exception ex)
            {
                CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Recomputes IsActive from the dates only when a calendar has been opened and no checkbox
        /// handler is running. Both dates must be set, and the end date counts as active. Start
        /// three days ago and end tomorrow gives true; end yesterday gives false; a start tomorrow
        /// gives false.
        /// </summary>
        public void CalculateActive(object sender, MouseButtonEventArgs e)
        {
            // Raised for the duration of this method and cleared at the end, so the checkbox
            // handlers make no date edits while it runs.
            IsDateChanged = true;
            if (!IsActivCheckBoxClicked)
            {
                if (IsStartDateChanged || IsEndDateChanged)
                {
                    // With no start date or no end date, IsActive keeps its current value.
                    if (SelectedContract.ActiveFrom != null)
                    {
                        if (SelectedContract.NotActiveFrom != null)
                        {
                            if (DateTime.Today.Date >= SelectedContract.ActiveFrom.Value.Date)
                            {
                                if (DateTime.Today.Date <= SelectedContract.NotActiveFrom.Value.Date)
                                {
                                    SelectedContract.IsActive = true;
                                }
                                else
                                    SelectedContract.IsActive = false;
                            }
                            else
                                SelectedContract.IsActive = false;
                        }
                    }
                }
            }
            IsDateChanged = false;
        }

        /// <summary>
        /// Handles ticking the active box. When both dates are set, the end date is cleared, and a
        /// start date in the future is first moved to now. With either date missing, nothing
        /// changes.
        /// </summary>
        public void ActiveChecked(object sender, MouseButtonEventArgs e)
        {
            IsActivCheckBoxClicked = true;
            // The contract is left alone while CalculateActive runs or before any contract exists.
            if (!IsDateChanged && SelectedContract != null)
            {
                if (SelectedContract.IsActive)
                {
                    if (SelectedContract.ActiveFrom != null && SelectedContract.NotActiveFrom != null)
                    {
                        if (SelectedContract.ActiveFrom.Value.Date > DateTime.Today.Date) //Buducnost
                        {
                            // DateTime.Now keeps the current time of day, unlike the Today
                            // comparisons above.
                            SelectedContract.ActiveFrom = DateTime.Now;
                            SelectedContract.NotActiveFrom = null;
                        }
                        else
                        {
                            SelectedContract.NotActiveFrom = null;
                        }
                    }
                }
            }
            IsActivCheckBoxClicked = false;
        }
        /// <summary>
        /// Handles unticking the active box by moving dates so the contract reads as ended. Start
        /// before today with end today or later sets the end to yesterday. Start today with end
        /// today or later sets both to yesterday. Both dates in the future or both in the past
        /// change nothing. Other combinations also change nothing.
        /// </summary>
        public void ActiveUnchecked(object sender, MouseButtonEventArgs e)
        {
            IsActivCheckBoxClicked = true;
            if (!IsDateChanged && SelectedContract != null)
            {
                if (!SelectedContract.IsActive)
                {
                    if (SelectedContract.ActiveFrom != null && SelectedContract.NotActiveFrom != null)
                    {
                        if (SelectedContract.ActiveFrom.Value.Date < DateTime.Today.Date
                            && SelectedContract.NotActiveFrom.Value.Date >= DateTime.Today.Date) //Proslost
                        {
                            // AddDays(-1) on Now gives yesterday at the current time of day.
                            SelectedContract.NotActiveFrom = DateTime.Now.AddDays(-1);
                        }
                        else if (SelectedContract.ActiveFrom.Value.Date > DateTime.Today.Date
                            && SelectedContract.NotActiveFrom.Value.Date > DateTime.Today.Date) //Budućnost
                        {
                            // Both dates lie in the future, so nothing is edited; the flag is
                            // reset before returning.
                            IsActivCheckBoxClicked = false;
                            return;
                        }
                        else if (SelectedContract.ActiveFrom.Value.Date < DateTime.Today.Date
                            && SelectedContract.NotActiveFrom.Value.Date < DateTime.Today.Date) //Proslost
                        {
                            // Both dates lie in the past, so the contract already reads as ended;
                            // the flag is reset before returning.
                            IsActivCheckBoxClicked = false;
                            return;
                        }
                        else if (SelectedContract.ActiveFrom.Value.Date == DateTime.Today.Date
                            && SelectedContract.NotActiveFrom.Value.Date >= DateTime.Today.Date)
                        {
                            // A contract starting today is moved so that both its start and end
                            // are yesterday.
                            SelectedContract.NotActiveFrom = DateTime.Now.AddDays(-1);
                            SelectedContract.ActiveFrom = DateTime.Now.AddDays(-1);
                        }
                    }
                    else if (SelectedContract.ActiveFrom != null && SelectedContract.NotActiveFrom == null)
                    {
                        // With no end date, only a start before today gets an end of yesterday. A
                        // start today or later leaves the contract unchanged.
                        if (SelectedContract.ActiveFrom.Value.Date < DateTime.Today.Date)
                        {
                            SelectedContract.NotActiveFrom = DateTime.Now.AddDays(-1);
                        }
                    }
                }
            }
            // Reset on the normal path too, so CalculateActive can act again after this handler.
            IsActivCheckBoxClicked = false;
        }
    }
}
