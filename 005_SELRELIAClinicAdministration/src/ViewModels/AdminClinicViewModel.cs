/*
 * Loads one clinic for editing, or prepares an empty one for creation, together with its rooms,
 * contracts, appointment types, article catalogs, holidays, language, region and postal codes,
 * plus the app-card, header and invoice form settings and their logos. Changes are saved through
 * the EndpointFactory endpoints. The constructor starts LoadItems, which first awaits
 * LoadOtherDataAsync for the shared lists and then, for an existing clinic, LoadClinicDataAsync
 * for the clinic's own data. Two loaded flags stop the Country and Place setters from refetching
 * postal codes or regions until both the constructor and LoadItems have run. Action methods open
 * modal dialogs, call the server and then replace the affected list, and every error goes to
 * ExceptionHelper.ShowErrorView.
 */
using Caliburn.Micro;
using SELRELIA.ClinicAdministration.Views;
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
using System.Windows.Controls;
using System.Windows.Input;

namespace SELRELIA.ClinicAdministration.ViewModels
{
    /// <summary>
    /// Each property setter stores its value and then raises NotifyOfPropertyChange so bound
    /// controls refresh. Lists are mostly replaced with new BindableCollection instances rather
    /// than edited in place, so a reload is a single property change.
    /// </summary>
    public class AdminClinicViewModel : Screen
    {
        /// <summary>
        /// _country holds a country id, not a name. LoadItems assigns it Region.IdCountry or the
        /// Swiss IdCountry, and it is passed straight to the region endpoint calls.
        /// </summary>
        private string _country;
        private string _place;
        /// <summary>
        /// The postal code entries for the current country, which SetCityAndRegion searches when
        /// Place changes.
        /// </summary>
        private List<PostalCode> _postalCodes;
        /// <summary>
        /// Copied from SharedData.Countries when the view model is created. LoadOtherDataAsync
        /// reads element 0 for the first region list, so this must hold at least one country.
        /// </summary>
        private BindableCollection<Country> _countries = new BindableCollection<Country>(SharedData.Countries);
        private BindableCollection<Region> _regions;
        private Region _region;
        private BindableCollection<Language> _languages;
        private Language _language;
        private BindableCollection<Employee_Clinic> _contracts;
        private Employee_Clinic _contract;
        private BindableCollection<Room> _rooms;
        private Room _room;
        private BindableCollection<ClinicAppointmentType> _clinicAppointmentTypes;
        private ClinicAppointmentType _clinicAppointmentType;
        /// <summary>
        /// The clinic being created or edited. Save sends this object as it stands, after copying
        /// the selected language and region into it.
        /// </summary>
        private Clinic _clinic;
        private string _companyName;
        private BindableCollection<Employee> _practitioners;
        private BindableCollection<Clinic> _clinics;
        private BindableCollection<Clinic_ArticleCatalog> _clinicArticleCatalogs;
        private BindableCollection<Clinic_Holiday> _clinicHolidays;
        private Document _logo;
        private Document _logoHeader;
        private Clinic_ArticleCatalog _selectedClinicArticleCatalog;
        private Clinic_Holiday _selectedClinicHoliday;
        private string _actionText;
        /// <summary>
        /// A string "True" or "False", not a bool. The constructor sets "False" for the "Save"
        /// action, and Save sets "True" once a new clinic has been inserted.
        /// </summary>
        private string _isAllowed;
        private bool _selectedTab0;
        private bool _selectedTab1;
        private bool _selectedTab2;
        private bool _selectedTab3;
        private bool _selectedTab4;
        private bool _selectedTab5;
        /// <summary>
        /// 5a, 5b and 5c are sub-selections of tab 5. Any of tabs 0 to 4 turning true clears all
        /// three, and tab 5 turning true selects 5a.
        /// </summary>
        private bool _selectedTab5a;
        private bool _selectedTab5b;
        private bool _selectedTab5c;
        private int _tabIndex;
        private bool _isDarkMode;
        /// <summary>
        /// Each logo has a pair of visibilities that are set together, one Visible and one Hidden,
        /// depending on whether a logo document is present.
        /// </summary>
        private Visibility _logoNotExistingVisibility;
        private Visibility _logoExistingVisibility;
        private Visibility _logoHeaderNotExistingVisibility;
        private Visibility _logoHeaderExistingVisibility;
        private string _logoAlignment;
        private string _logoHeaderAlignment;
        /// <summary>
        /// Raw bytes of the app-card and header logo images. They are filled from the downloaded
        /// documents on load and from the chosen file in the file browser methods, and the upload
        /// methods send them as the new document's FileBytes.
        /// </summary>
        private byte[] _logoFileBytes;
        private byte[] _logoHeaderFileBytes;
        private BindableCollection<Formular> _formulars;
        private Formular _selectedFormular;
        /// <summary>
        /// Settings belongs to the formular in SelectedFormular and is fetched per clinic by
        /// FormularChanged. The other three are per-clinic settings loaded by LoadClinicDataAsync
        /// and saved by the matching Save methods.
        /// </summary>
        private FormularSettings _settings;
        private FormularAppCardSettings _AppCardSettings;
        private FormularHeaderSettings _HeaderSettings;
        private FormularInvoiceSettings _invoiceSettings;
        /// <summary>
        /// Set and cleared only by LoadOtherDataAsync, straight on the field, so no change
        /// notification is raised. FormularChanged reads it through Loading to skip fetching
        /// settings during that load.
        /// </summary>
        private bool _loading;
        private BindableCollection<string> _logoAlignments;
        /// <summary>
        /// The AC pair follows LogoAlignment and the H pair follows LogoHeaderAlignment. Each pair
        /// is set together, with one Visible and one Hidden.
        /// </summary>
        private Visibility _rightOffsetACVisibility;
        private Visibility _leftOffsetACVisibility;
        private Visibility _rightOffsetHVisibility;
        private Visibility _leftOffsetHVisibility;

        public string Country
        {
            get { return _country; }
            set
            {
                _country = value;

                // A change of country refetches postal codes and regions only after both the
                // constructor (_data1Loaded) and LoadItems (_data2Loaded) have finished. During
                // loading, LoadItems sets Country itself and loads PostalCodes directly.
                // UpdatePostalCodesAndRegions is not awaited here, so the lists change later, when
                // its calls return.
                if (_data1Loaded && _data2Loaded)
                {
                    UpdatePostalCodesAndRegions();
                }
                NotifyOfPropertyChange(() => Country);
            }
        }

        public string Place
        {
            get { return _place; }
            set
            {
                _place = value;
                // Place is the postal code text and is mirrored into Clinic.PostalCode. Clinic
                // must therefore be set before Place is assigned, and the constructor assigns
                // Clinic first.
                this.Clinic.PostalCode = value;

                // Once loading is done, a new postal code looks up its city and region in the
                // current PostalCodes list. During loading, the clinic's stored City is left
                // unchanged.
                if (_data1Loaded && _data2Loaded)
                {
                    SetCityAndRegion();
                }
                NotifyOfPropertyChange(() => Place);
            }
        }

        public List<PostalCode> PostalCodes
        {
            get { return _postalCodes; }
            set
            {
                _postalCodes = value;
                NotifyOfPropertyChange(() => PostalCodes);
            }
        }

        public BindableCollection<Region> Regions
        {
            get { return _regions; }
            set
            {
                _regions = value;
                NotifyOfPropertyChange(() => Regions);
            }
        }

        public Region SelectedRegion
        {
            get { return _region; }
            set
            {
                _region = value;
                NotifyOfPropertyChange(() => SelectedRegion);
            }
        }

        public BindableCollection<Language> Languages
        {
            get { return _languages; }
            set
            {
                _languages = value;
                NotifyOfPropertyChange(() => Languages);
            }
        }

        public Language SelectedLanguage
        {
            get { return _language; }
            set
            {
                _language = value;
                NotifyOfPropertyChange(() => SelectedLanguage);
            }
        }

        public BindableCollection<Employee_Clinic> Contracts
        {
            get { return _contracts; }
            set
            {
                _contracts = value;
                NotifyOfPropertyChange(() => Contracts);
            }
        }

        public Employee_Clinic SelectedContract
        {
            get { return _contract; }
            set
            {
                _contract = value;

                NotifyOfPropertyChange(() => SelectedContract);
            }
        }

        public BindableCollection<Room> Rooms
        {
            get { return _rooms; }
            set
            {
                _rooms = value;
                NotifyOfPropertyChange(() => Rooms);
            }
        }

        public Room SelectedRoom
        {
            get { return _room; }
            set
            {
                _room = value;
                NotifyOfPropertyChange(() => SelectedRoom);
            }
        }

        public BindableCollection<ClinicAppointmentType> ClinicAppointmentTypes
        {
            get { return _clinicAppointmentTypes; }
            set
            {
                _clinicAppointmentTypes = value;
                NotifyOfPropertyChange(() => ClinicAppointmentTypes);
            }
        }

        public ClinicAppointmentType SelectedClinicAppointmentType
        {
            get { return _clinicAppointmentType; }
            set
            {
                _clinicAppointmentType = value;
                NotifyOfPropertyChange(() => SelectedClinicAppointmentType);
            }
        }

        public Clinic Clinic
        {
            get { return _clinic; }
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }

        public string CompanyName
        {
            get { return _companyName; }
            set
            {
                _companyName = value;
                NotifyOfPropertyChange(() => CompanyName);
            }
        }

        public BindableCollection<Employee> Practitioners
        {
            get { return _practitioners; }
            set
            {
                _practitioners = value;
                NotifyOfPropertyChange(() => Practitioners);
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

        public BindableCollection<Clinic_ArticleCatalog> ClinicArticleCatalogs
        {
            get { return _clinicArticleCatalogs; }
            set
            {
                _clinicArticleCatalogs = value;
                NotifyOfPropertyChange(() => ClinicArticleCatalogs);
            }
        }

        public BindableCollection<Clinic_Holiday> ClinicHolidays
        {
            get { return _clinicHolidays; }
            set
            {
                _clinicHolidays = value;
                NotifyOfPropertyChange(() => ClinicHolidays);
            }
        }

        public Document Logo
        {
            get { return _logo; }
            set
            {
                _logo = value;
                NotifyOfPropertyChange(() => Logo);
            }
        }

        public Document LogoHeader
        {
            get { return _logoHeader; }
            set
            {
                _logoHeader = value;
                NotifyOfPropertyChange(() => LogoHeader);
            }
        }

        public Clinic_ArticleCatalog SelectedClinicArticleCatalog
        {
            get { return _selectedClinicArticleCatalog; }
            set
            {
                _selectedClinicArticleCatalog = value;
                NotifyOfPropertyChange(() => SelectedClinicArticleCatalog);
            }
        }

        public Clinic_Holiday SelectedClinicHoliday
        {
            get { return _selectedClinicHoliday; }
            set
            {
                _selectedClinicHoliday = value;
                NotifyOfPropertyChange(() => SelectedClinicHoliday);
            }
        }

        public string ActionText
        {
            get { return _actionText; }
            set
            {
                _actionText = value;
                NotifyOfPropertyChange(() => ActionText);
            }
        }

        public string IsAllowed
        {
            get { return _isAllowed; }
            set
            {
                _isAllowed = value;
                NotifyOfPropertyChange(() => IsAllowed);
            }
        }

        public bool SelectedTab0
        {
            get { return _selectedTab0; }
            set
            {
                _selectedTab0 = value;
                NotifyOfPropertyChange(() => SelectedTab0);

                // Selecting any of tabs 0 to 4 clears the three sub-tab flags of tab 5.
                // Deselecting leaves them as they are.
                if (_selectedTab0)
                {
                    SelectedTab5a = false;
                    SelectedTab5b = false;
                    SelectedTab5c = false;
                }
            }
        }

        public bool SelectedTab1
        {
            get { return _selectedTab1; }
            set
            {
                _selectedTab1 = value;
                NotifyOfPropertyChange(() => SelectedTab1);

                if (_selectedTab1)
                {
                    SelectedTab5a = false;
                    SelectedTab5b = false;
                    SelectedTab5c = false;
                }
            }
        }

        public bool SelectedTab2
        {
            get { return _selectedTab2; }
            set
            {
                _selectedTab2 = value;
                NotifyOfPropertyChange(() => SelectedTab2);

                if (_selectedTab2)
                {
                    SelectedTab5a = false;
                    SelectedTab5b = false;
                    SelectedTab5c = false;
                }
            }
        }

        public bool SelectedTab3
        {
            get { return _selectedTab3; }
            set
            {
                _selectedTab3 = value;
                NotifyOfPropertyChange(() => SelectedTab3);

                if (_selectedTab3)
                {
                    SelectedTab5a = false;
                    SelectedTab5b = false;
                    SelectedTab5c = false;
                }
            }
        }

        public bool SelectedTab4
        {
            get { return _selectedTab4; }
            set
            {
                _selectedTab4 = value;
                NotifyOfPropertyChange(() => SelectedTab4);

                if (_selectedTab4)
                {
                    SelectedTab5a = false;
                    SelectedTab5b = false;
                    SelectedTab5c = false;
                }
            }
        }

        public bool SelectedTab5
        {
            get { return _selectedTab5; }
            set
            {
                // Unlike the other tab setters, this one ignores a set to the current value.
                // Selecting tab 5 again while it is already selected therefore does not force the
                // sub-tab back to 5a.
                if (_selectedTab5 != value)
                {
                    _selectedTab5 = value;
                    NotifyOfPropertyChange(() => SelectedTab5);

                    if (_selectedTab5)
                    {
                        // Entering tab 5 starts on sub-tab 5a.
                        SelectedTab5a = true;
                    }
                }
            }
        }

        public bool SelectedTab5a
        {
            get { return _selectedTab5a; }
            set
            {
                _selectedTab5a = value;
                NotifyOfPropertyChange(() => SelectedTab5a);
            }
        }

        public bool SelectedTab5b
        {
            get { return _selectedTab5b; }
            set
            {
                _selectedTab5b = value;
                NotifyOfPropertyChange(() => SelectedTab5b);
            }
        }

        public bool SelectedTab5c
        {
            get { return _selectedTab5c; }
            set
            {
                _selectedTab5c = value;
                NotifyOfPropertyChange(() => SelectedTab5c);
            }
        }

        public int TabIndex
        {
            get { return _tabIndex; }
            set
            {
                _tabIndex = value;
                NotifyOfPropertyChange(() => TabIndex);
            }
        }


        public BindableCollection<Country> Countries
        {
            get { return _countries; }
            set
            {
                _countries = value;
                NotifyOfPropertyChange(() => Countries);
            }
        }

        public bool IsDarkMode
        {
            get { return _isDarkMode; }
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }

        public System.Windows.Visibility LogoNotExistingVisibility
        {
            get { return _logoNotExistingVisibility; }
            set
            {
                _logoNotExistingVisibility = value;
                NotifyOfPropertyChange(() =>  LogoNotExistingVisibility);
            }
        }

        public System.Windows.Visibility LogoExistingVisibility
        {
            get { return _logoExistingVisibility; }
            set
            {
                _logoExistingVisibility = value;
                NotifyOfPropertyChange(() => LogoExistingVisibility);
            }
        }

        public System.Windows.Visibility LogoHeaderNotExistingVisibility
        {
            get { return _logoHeaderNotExistingVisibility; }
            set
            {
                _logoHeaderNotExistingVisibility = value;
                NotifyOfPropertyChange(() => LogoHeaderNotExistingVisibility);
            }
        }

        public System.Windows.Visibility LogoHeaderExistingVisibility
        {
            get { return _logoHeaderExistingVisibility; }
            set
            {
                _logoHeaderExistingVisibility = value;
                NotifyOfPropertyChange(() => LogoHeaderExistingVisibility);
            }
        }

        public string LogoAlignment
        {
            get { return _logoAlignment; }
            set
            {
                _logoAlignment = value;
                NotifyOfPropertyChange(() => LogoAlignment);
            }
        }

        public string LogoHeaderAlignment
        {
            get { return _logoHeaderAlignment; }
            set
            {
                _logoHeaderAlignment = value;
                NotifyOfPropertyChange(() => LogoHeaderAlignment);
            }
        }

        public byte[] LogoFileBytes
        {
            get { return _logoFileBytes; }
            set
            {
                _logoFileBytes = value;
                NotifyOfPropertyChange(() => LogoFileBytes);
            }
        }

        public byte[] LogoHeaderFileBytes
        {
            get { return _logoHeaderFileBytes; }
            set
            {
                _logoHeaderFileBytes = value;
                NotifyOfPropertyChange(() => LogoHeaderFileBytes);
            }
        }

        public BindableCollection<Formular> Formulars
        {
            get { return _formulars; }
            set
            {
                _formulars = value;
                NotifyOfPropertyChange(() => Formulars);
            }
        }

        public Formular SelectedFormular
        {
            get { return _selectedFormular; }
            set
            {
                _selectedFormular = value;
                NotifyOfPropertyChange(() => SelectedFormular);
            }
        }

        public FormularSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                NotifyOfPropertyChange(() => Settings);
            }
        }
        public FormularAppCardSettings AppCardSettings
        {
            get { return _AppCardSettings; }
            set
            {
                _AppCardSettings = value;
                NotifyOfPropertyChange(() => AppCardSettings);
            }
        }

        public FormularHeaderSettings HeaderSettings
        {
            get { return _HeaderSettings; }
            set
            {
                _HeaderSettings = value;
                NotifyOfPropertyChange(() => HeaderSettings);
            }
        }

        public FormularInvoiceSettings InvoiceSettings
        {
            get { return _invoiceSettings; }
            set
            {
                _invoiceSettings = value;
                NotifyOfPropertyChange(() => InvoiceSettings);
            }
        }

        public bool Loading
        {
            get { return _loading; }
            set
            {
                _loading = value;
                NotifyOfPropertyChange(() => Loading);
            }
        }

        public BindableCollection<string> LogoAlignements
        {
            get { return _logoAlignments; }
            set
            {
                _logoAlignments = value;
                NotifyOfPropertyChange(() => LogoAlignements);
            }
        }

        public Visibility RightOffsetACVisibility
        {
            get { return _rightOffsetACVisibility; }
            set
            {
                _rightOffsetACVisibility = value;
                NotifyOfPropertyChange(() => RightOffsetACVisibility);
            }
        }

        public Visibility LeftOffsetACVisibility
        {
            get { return _leftOffsetACVisibility; }
            set
            {
                _leftOffsetACVisibility = value;
                NotifyOfPropertyChange(() => LeftOffsetACVisibility);
            }
        }

        public Visibility RightOffsetHVisibility
        {
            get { return _rightOffsetHVisibility; }
            set
            {
                _rightOffsetHVisibility = value;
                NotifyOfPropertyChange(() => RightOffsetHVisibility);
            }
        }

        public Visibility LeftOffsetHVisibility
        {
            get { return _leftOffsetHVisibility; }
            set
            {
                _leftOffsetHVisibility = value;
                NotifyOfPropertyChange(() => LeftOffsetHVisibility);
            }
        }

        /// <summary>
        /// The source of every server call in this class, set once in the constructor. Several
        /// methods use this field rather than the factory passed to them as a parameter.
        /// </summary>
        public EndpointFactory _endpointFactory;
        private User _currentUser;
        /// <summary>
        /// _data1Loaded is set at the end of the constructor, and _data2Loaded at the end of
        /// LoadItems, even after a failed load. The Country and Place setters act only when both
        /// are true.
        /// </summary>
        private bool _data1Loaded = false;
        private bool _data2Loaded = false;


        /// <summary>
        /// An actionText of "Save" means a new clinic and gives IsAllowed "False". Any other value
        /// gives "True". clinic may be null for a new clinic.
        /// </summary>
        public AdminClinicViewModel(User currentUser, EndpointFactory endpointFactory, Clinic clinic, string actionText)
        {
            // Tab 0 is the starting tab. Setting it also clears the sub-tab flags of tab 5.
            this.SelectedTab0 = true;
            _endpointFactory = endpointFactory;
            _currentUser = currentUser;

            this.ActionText = actionText;
            if (this.ActionText == "Save")
            {
                this.IsAllowed = "False";
            }
            else
            {
                this.IsAllowed = "True";
            }

            // LoadItems is not awaited. The constructor continues as soon as LoadItems reaches its
            // first pending server call, so the Clinic assignment below runs before any list has
            // arrived. It also means _data1Loaded becomes true while loading may still be running.
            LoadItems(_endpointFactory, clinic);

            // A new clinic starts empty and is given the current user's company. Save later
            // inserts it because its IdClinic is empty.
            if (clinic is null)
            {
                this.Clinic = new Clinic();
                this.Clinic.IdCompany = _currentUser.IdCompany;
            }
            else
            {
                Clinic = new Clinic();
                Clinic = clinic;
                // Copies the stored postal code into Place, which writes it back to
                // Clinic.PostalCode. Because _data1Loaded is still false here, no city or region
                // lookup runs.
                this.Place = Clinic.PostalCode;

            }
            _data1Loaded = true;
        }

        /// <summary>
        /// Loads everything the dialog shows. LoadOtherDataAsync must finish first, because the
        /// region, language and defaults below are picked from the Regions and Languages lists it
        /// fills. Any exception is shown in the error view, and _data2Loaded is set afterwards in
        /// either case.
        /// </summary>
        public async Task LoadItems(EndpointFactory endpointFactory, Clinic clinic)
        {
            try
            {
                // The two alignment choices are the same strings that the alignment checks
                // compare. "right" is the default until LoadClinicDataAsync copies the stored
                // alignments.
                LogoAlignements = new BindableCollection<string>();
                LogoAlignements.Add("left");
                LogoAlignements.Add("right");
                LogoAlignment = "right";
                LogoHeaderAlignment = "right";

                await LoadOtherDataAsync(endpointFactory, clinic);

                // Clinics holds just the clinic being edited, or a single null entry when creating
                // a new clinic.
                this.Clinics = new BindableCollection<Clinic>();
                this.Clinics.Add(clinic);

                if (!(clinic is null))
                {
                    await LoadClinicDataAsync(endpointFactory, clinic.IdClinic);


                    // The region is resolved from IdRegion when it is present, otherwise from the
                    // Region code. With neither, SelectedRegion and Country stay unset.
                    if (clinic.IdRegion != null || !string.IsNullOrEmpty(clinic.Region))
                    {

                        if (clinic.IdRegion != null)
                        {
                            // Regions was loaded for the first country in the list. A region of
                            // another country is fetched by its id, and that country's regions are
                            // loaded in place of the first one's.
                            this.SelectedRegion = this.Regions.Where(x => x.IdRegion == clinic.IdRegion).FirstOrDefault();
                            if (SelectedRegion is null)
                            {
                                Region region = await _endpointFactory.RegionEndpoint.GetRegionById(clinic.IdRegion.ToString());
                                this.Regions = new(await _endpointFactory.RegionEndpoint.GetRegionForCountry(region.IdCountry));
                                this.SelectedRegion = this.Regions.Where(x => x.IdRegion == clinic.IdRegion).FirstOrDefault();
                            }
                            this.Country = SelectedRegion.IdCountry;
                        }
                        else
                        {
                            // A clinic that has only a region code is matched against the first
                            // country's regions, and its country is set to Switzerland from
                            // SharedData.Countries.
                            this.SelectedRegion = this.Regions.Where(x => x.Code == clinic.Region).FirstOrDefault();
                            this.Country = SharedData.Countries.GetSwitzerland().IdCountry;
                        }
                    }
                    // The language list was already fetched in this clinic's language by
                    // LoadOtherDataAsync. Here only the matching entry is selected.
                    if (clinic.IdLanugage != null)
                    {
                        int? id = clinic.IdLanugage;
                        this.SelectedLanguage = this.Languages.Where(x => x.IdLanguage == id).FirstOrDefault();
                    }

                    // Country was set while _data2Loaded was still false, so its setter fetched
                    // nothing. The postal codes for that country are loaded here directly instead.
                    this.PostalCodes = await _endpointFactory.RegionEndpoint.GetPLCForCountry(Country);


                }
                else
                {
                    // New clinic: empty lists so the grids have something to bind to, and one
                    // unsaved "Default room" that Save later inserts under the new clinic's id.
                    this.Contracts = new BindableCollection<Employee_Clinic>();
                    this.Rooms = new BindableCollection<Room>();
                    Room defaultRoom = new()
                    {
                        Name = "Default room"
                    };
                    this.Rooms.Add(defaultRoom);
                    this.Practitioners = new BindableCollection<Employee>();
                    this.ClinicAppointmentTypes = new BindableCollection<ClinicAppointmentType>();
                    this.ClinicArticleCatalogs = new BindableCollection<Clinic_ArticleCatalog>();

                    // Set default Language
                    this.SelectedLanguage = this.Languages.Where(x => x.IdLanguage == 2).FirstOrDefault();

                }
                // After loading, the first tab is selected for both new and existing clinics.
                this.TabIndex = 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

            _data2Loaded = true;

        }

        /// <summary>
        /// Starts the language, article catalog, company, formular and region calls together. Only
        /// languages, regions, company and formulars are awaited, and none of their lists is
        /// assigned until all four have succeeded. If one fails, WhenAll throws, this method leaves
        /// the lists unchanged, and LoadItems reports the error.
        /// </summary>
        public async Task LoadOtherDataAsync(EndpointFactory endpointFactory, Clinic clinic)
        {
            _loading = true;

            //get Languages
            var languagesTask = endpointFactory.LanguageEndpoint.GetAllLanguages((clinic?.IdLanugage).GetValueOrDefault(2));

            //get article catalogs
            var t = endpointFactory.ArticleEndPoint.GetActiveArticlesCatalogs();

            //Get own company
            var companyTask = endpointFactory.CompanyEndpoint.GetCompanyById(_currentUser.IdCompany);
            // Like the language call, formulars are requested for the clinic's language id, or 2
            // when the clinic or its IdLanugage is null. For example, a new clinic gives
            // (null).GetValueOrDefault(2) = 2, while a clinic with language 3 requests 3.
            var formularsTask = endpointFactory.FormularEndpoint.ListFormular((clinic?.IdLanugage).GetValueOrDefault(2));
            // Regions always start as those of the first country in the list. LoadItems switches
            // the list when the clinic's region belongs to another country.
            var regionsTask = endpointFactory.RegionEndpoint.GetRegionForCountry(_countries[0].IdCountry);

            await Task.WhenAll(languagesTask, regionsTask, companyTask, formularsTask);



            List<Language>? languages = await languagesTask;



            this.Languages = new(languages);
            // Countries is replaced with a new collection built from the field's current contents,
            // which raises the change notification.
            this.Countries = new BindableCollection<Country>(_countries);
            List<Region> regions = await regionsTask;
            this.Regions = new(regions);

            List<Formular> fromulars = await formularsTask;
            this.Formulars = new(fromulars);
            // The first formular is preselected while _loading is still true, so FormularChanged
            // does not fetch its settings at this point. An empty list leaves SelectedFormular
            // null.
            this.SelectedFormular = Formulars.FirstOrDefault();
            Company? c = await companyTask;

            // If no company comes back, CompanyName keeps its previous value.
            if (!(c is null)) { this.CompanyName = c.Name; }

            _loading = false;

        }

        /// <summary>
        /// Fetches all per-clinic data with nine parallel calls and assigns each list only after
        /// all of them have succeeded. It then downloads the two logos that the header and app-card
        /// settings refer to. Finally it sets the logo visibility pairs and the alignment offsets.
        /// </summary>
        public async Task LoadClinicDataAsync(EndpointFactory endpointFactory, string clinicId)
        {
            var clinicAppointmentTypesTask = endpointFactory.ClinicEndpoint.GetClinicAppointmentTypeByIdClinic(clinicId);
            var roomsTask = endpointFactory.ClinicEndpoint.RoomsByClinic(clinicId);
            var contractsTask = endpointFactory.PractitionerClinicEndpoint.GetContractForClinic(clinicId);
            var practitionersTask = endpointFactory.PractitionerEndpoint.GetAllPractitionersFromClinic(clinicId);

            //Get the previous selected article catalog
            var clinicArticleCatalogsTask = endpointFactory.ClinicEndpoint.GetClinicArticleCatalogByClinicId(clinicId);
            var clinicHolidaysTask = endpointFactory.ClinicHolidayEndpoint.GetByIdClinic(clinicId);

            var headerSettingsTask = endpointFactory.FormularEndpoint.GetFormularHeaderSettingsById(clinicId);
            var appCardSettingsTask = endpointFactory.FormularEndpoint.GetFormularAppCardSettingsById(clinicId);
            var invSettingsTask = endpointFactory.FormularEndpoint.GetFormularInvoiceSettingsById(clinicId);



            await Task.WhenAll(clinicAppointmentTypesTask, roomsTask, contractsTask, practitionersTask, clinicArticleCatalogsTask, clinicHolidaysTask,
                headerSettingsTask, appCardSettingsTask, invSettingsTask);

            List<ClinicAppointmentType>? clinicAppointmentTypes = await clinicAppointmentTypesTask;
            this.ClinicAppointmentTypes = new(clinicAppointmentTypes);
            List<Room>? rooms = await roomsTask;
            this.Rooms = new(rooms);
            List<Employee_Clinic>? contracts = await contractsTask;
            this.Contracts = new(contracts);
            List<Employee>? practitioners = await practitionersTask;
            this.Practitioners = new(practitioners);
            List<Clinic_ArticleCatalog>? clinicArticleCatalogs = await clinicArticleCatalogsTask;
            this.ClinicArticleCatalogs = new(clinicArticleCatalogs);
            List<Clinic_Holiday>? clinicHolidays = await clinicHolidaysTask;
            this.ClinicHolidays = new(clinicHolidays);

            this.HeaderSettings = await headerSettingsTask;
            this.AppCardSettings = await appCardSettingsTask;
            this.InvoiceSettings = await invSettingsTask;

            // Copies the stored alignments into the editable properties. A missing settings object
            // makes them null, replacing the "right" default that LoadItems set.
            this.LogoAlignment = AppCardSettings?.LogoAlignment;
            this.LogoHeaderAlignment = HeaderSettings?.LogoAlignment;

            // A logo is downloaded only when its settings hold a non-empty document id. Otherwise
            // a completed task with a null result is used, so both logos can still be awaited
            // together.
            Task<Document> LogoHeaderTask = !string.IsNullOrEmpty(HeaderSettings?.Logo) ? _endpointFactory.DocumentEndpoint.DownloadDocumentFileById(HeaderSettings?.Logo) : Task.FromResult<Document>(null);
            Task<Document> LogoAppCardTask = !string.IsNullOrEmpty(AppCardSettings?.Logo) ? _endpointFactory.DocumentEndpoint.DownloadDocumentFileById(AppCardSettings?.Logo) : Task.FromResult<Document>(null);

            await Task.WhenAll(LogoHeaderTask, LogoAppCardTask);
            // Get AppCardLogo
            this.Logo = await LogoAppCardTask;
            this.LogoFileBytes = Logo?.FileBytes;
            //Get Header Logo
            this.LogoHeader = await LogoHeaderTask;
            this.LogoHeaderFileBytes = LogoHeader?.FileBytes;

            // For each logo, a downloaded document shows the "existing" element and hides the "not
            // existing" one, and a null result does the reverse.
            if (this.Logo is not null)
            {
                this.LogoNotExistingVisibility = Visibility.Hidden;
                this.LogoExistingVisibility = Visibility.Visible;
            }
            else
            {
                this.LogoNotExistingVisibility = Visibility.Visible;
                this.LogoExistingVisibility = Visibility.Hidden;
            }
            if (this.LogoHeader is not null)
            {
                this.LogoHeaderNotExistingVisibility = Visibility.Hidden;
                this.LogoHeaderExistingVisibility = Visibility.Visible;
            }
            else
            {
                this.LogoHeaderNotExistingVisibility = Visibility.Visible;
                this.LogoHeaderExistingVisibility = Visibility.Hidden;
            }
            // The offsets follow the stored alignment. Exactly "right" shows the right offset, and
            // any other value, including null, shows the left one. Missing settings leave both
            // offsets untouched.
            if (this.AppCardSettings is not null)
            {
                if (AppCardSettings.LogoAlignment == "right")
                {
                    this.RightOffsetACVisibility = Visibility.Visible;
                    this.LeftOffsetACVisibility = Visibility.Hidden;
                }
                else
                {
                    this.RightOffsetACVisibility = Visibility.Hidden;
                    this.LeftOffsetACVisibility = Visibility.Visible;
                }
            }
            if (this.HeaderSettings is not null)
            {
                if (HeaderSettings.LogoAlignment == "right")
                {
                    this.RightOffsetHVisibility = Visibility.Visible;
                    this.LeftOffsetHVisibility = Visibility.Hidden;
                }
                else
                {
                    this.RightOffsetHVisibility = Visibility.Hidden;
                    this.LeftOffsetHVisibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Gives keyboard focus to the text box that raised the event, so sender must be a TextBox.
        /// </summary>
        public void TextBoxLoaded(object sender, EventArgs args)
        {
            (sender as TextBox).Focus();
        }


        /// <summary>
        /// Only shows a short info message. The selection itself is held in SelectedContract
        /// through binding.
        /// </summary>
        public void ContractSelect(object sender, System.Windows.Input.MouseEventArgs args)
        {
            DisplayInfoHelper.ShowShortInfoMessage(Resources.contractSelected, true, InfoType.Info);
        }

        public void ClinicAppointmentTypeSelect(object sender, System.Windows.Input.MouseEventArgs args)
        {
            DisplayInfoHelper.ShowShortInfoMessage(Resources.clinicAppointmentTypeSelected, true, InfoType.Info);
        }

        public void RoomSelect(object sender, System.Windows.Input.MouseEventArgs args)
        {
            DisplayInfoHelper.ShowShortInfoMessage(Resources.roomSelected, true, InfoType.Info);
        }

        /// <summary>
        /// Opens the contract dialog for a new contract in this clinic. IsDarkMode is true while
        /// the modal dialog is open and is cleared on every path, including errors. On a true
        /// dialog result the contract list is refetched from the server.
        /// </summary>
        public async Task AddNewContract(object sender, EventArgs args)
        {
            try
            {
                this.IsDarkMode = true;
                AddContractView contractAddWindow = new();
                AddContractViewModel vm = new AddContractViewModel(_currentUser, _endpointFactory, null, true, Clinic.IdClinic, "", Resources.contract);
                ViewModelBinder.Bind(vm, contractAddWindow, null);
                var dialogResult = contractAddWindow.ShowDialog();
                if (dialogResult == true)
                {
                    // The current collection is cleared before the server call, so the grid stays
                    // empty while the reload runs.
                    Contracts.Clear();
                    List<Employee_Clinic>? contracts = await _endpointFactory.PractitionerClinicEndpoint.GetContractForClinic(Clinic.IdClinic);
                    this.Contracts = new BindableCollection<Employee_Clinic>(contracts);

                    // Reads the contract chosen in the dialog. This throws if the employee is not
                    // in SharedData.CompanyPractitioners, and the catch then resets IsDarkMode.
                    Employee practitioner = SharedData.CompanyPractitioners.FirstOrDefault(e => e.IdEmployee == vm.SelectedContract.IdEmployee);
                    vm.SelectedContract.FunctionOA = practitioner.EmployeeFunction;
                }
                this.IsDarkMode = false;
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
                this.IsDarkMode = false;
            }
        }

        /// <summary>
        /// Does nothing without a selected contract. The dialog receives the contract itself
        /// together with its clinic and employee ids. The list is refetched only when the dialog
        /// returns true.
        /// </summary>
        public async Task EditContract(object sender, EventArgs args)
        {
            try
            {
                if (SelectedContract is null) { return; }
                this.IsDarkMode = true;
                AddContractView contractAddWindow = new();
                AddContractViewModel vm = new AddContractViewModel(_currentUser, _endpointFactory,
                    SelectedContract, false, SelectedContract.IdClinic, SelectedContract.IdEmployee, Resources.contract);
                ViewModelBinder.Bind(vm, contractAddWindow, null);
                var dialogResult = contractAddWindow.ShowDialog();
                if (dialogResult == true)
                {
                    List<Employee_Clinic>? contracts = await _endpointFactory.PractitionerClinicEndpoint.GetContractForClinic(Clinic.IdClinic);
                    this.Contracts = new BindableCollection<Employee_Clinic>(contracts);
                }

                this.IsDarkMode = false;
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
                this.IsDarkMode = false;
            }
        }

        /// <summary>
        /// After confirmation, removes SelectedContract permanently. It first deletes each of the
        /// employee's practitioner appointment-type links for this clinic, one call at a time, then
        /// deletes the contract, then reloads the list. It relies on DeleteContract having checked
        /// SelectedContract for null.
        /// </summary>
        public async Task DeleteContractHard()
        {
            try
            {
                this.IsDarkMode = true;
                ActionConfirmationView confirmationWindow = new ActionConfirmationView();
                ActionConfirmationViewModel vmConfirmation = new ActionConfirmationViewModel(Resources.deleteContract, Resources.deleteContractQuestion);
                ViewModelBinder.Bind(vmConfirmation, confirmationWindow, null);
                var dialogResult = confirmationWindow.ShowDialog();
                if (dialogResult == true)
                {
                    List<Practitioner_ClinicAppointmentType>? pcats = await _endpointFactory.PractitionerClinicAppTypeEndPoint.GetAllForPractitionerPerClinic(SelectedContract.IdEmployee, SelectedContract.IdClinic);
                    {
                        foreach (Practitioner_ClinicAppointmentType pcat in pcats)
                        {
                            await _endpointFactory.PractitionerClinicAppTypeEndPoint.DeletePractitionerClinicAppType(pcat);
                        }
                    }
                    // The reload uses the contract's own IdClinic, which is read before the new
                    // collection replaces the current one.
                    await _endpointFactory.PractitionerClinicEndpoint.DeletePractitionerClinic(SelectedContract);
                    List<Employee_Clinic>? contracts = await _endpointFactory.PractitionerClinicEndpoint.GetContractForClinic(SelectedContract.IdClinic);
                    this.Contracts = new BindableCollection<Employee_Clinic>(contracts);
                }
                this.IsDarkMode = false;
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
                this.IsDarkMode = false;
            }

        }

        /// <summary>
        /// Deactivation path, also relying on the caller's null check. Only an active contract goes
        /// to confirmation, is set to IsActive = false and is saved. An already inactive contract
        /// gets the deleteContractFailed warning and no dialog.
        /// </summary>
        public async Task DeleteContractSoft()
        {
            try
            {
                if (SelectedContract.IsActive)
                {
                    this.IsDarkMode = true;
                    ActionConfirmationView confirmationWindow = new ActionConfirmationView();
                    ActionConfirmationViewModel vmConfirmation = new ActionConfirmationViewModel(Resources.deleteContract, Resources.deleteContractInactive);
                    ViewModelBinder.Bind(vmConfirmation, confirmationWindow, null);
                    var dialogResult = confirmationWindow.ShowDialog();
                    if (dialogResult == true)
                    {
                        SelectedContract.IsActive = false;
                        await _endpointFactory.PractitionerClinicEndpoint.UpdatePractitionerClinic(SelectedContract);
                        List<Employee_Clinic>? contracts = await _endpointFactory.PractitionerClinicEndpoint.GetContractForClinic(Clinic.IdClinic);
                        this.Contracts = new BindableCollection<Employee_Clinic>(contracts);
                    }
                    this.IsDarkMode = false;
                }
                else
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.deleteContractFailed, true, InfoType.Warning);
                }
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
                this.IsDarkMode = false;
            }

        }

        /// <summary>
        /// The server's CanDelete answer decides the path: true leads to DeleteContractHard, false
        /// to DeleteContractSoft. Each path shows its own confirmation dialog.
        /// </summary>
        public async Task DeleteContract(object sender, EventArgs args)
        {
            try
            {
                if (SelectedContract is null) { return; }

                if (await _endpointFactory.ContractEndpoint.CanDelete(SelectedContract.IdClinic, SelectedContract.IdEmployee))
                {
                    await DeleteContractHard();
                }
                else
                {
                    await DeleteContractSoft();
                }
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
                this.IsDarkMode = false;
            }

        }

        /// <summary>
        /// Opens the appointment-type dialog in "Save" mode for this clinic and reloads the types
        /// only when the dialog returns true.
        /// </summary>
        public async Task AddNewClinicAppTypes(object sender, EventArgs args)
        {
            try
            {
                AddClinicAppTypesView clinicAppTypeAddWindow = new();
                AddClinicAppTypesViewModel vm = new AddClinicAppTypesViewModel(_endpointFactory, null, "Save", Clinic.IdClinic);
                ViewModelBinder.Bind(vm, clinicAppTypeAddWindow, null);
                var dialogResult = clinicAppTypeAddWindow.ShowDialog();
                if (dialogResult == true)
                {
                    List<ClinicAppointmentType>? clinicappointmentTypes = await _endpointFactory.ClinicEndpoint.GetClinicAppointmentTypeByIdClinic(Clinic.IdClinic);
                    this.ClinicAppointmentTypes = new BindableCollection<ClinicAppointmentType>(clinicappointmentTypes);
                }
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
                this.IsDarkMode = false;
            }
        }

        /// <summary>
        /// Opens the same dialog in "Edit" mode for the selected type. The list is refetched after
        /// the dialog closes, whatever its result.
        /// </summary>
        public async Task EditClinicAppTypes(object sender, EventArgs args)
        {
            try
            {
                if (SelectedClinicAppointmentType is null) { return; }
                AddClinicAppTypesView clinicAppTypeAddWindow = new();
                AddClinicAppTypesViewModel vm = new AddClinicAppTypesViewModel(_endpointFactory, SelectedClinicAppointmentType, "Edit", Clinic.IdClinic);
                ViewModelBinder.Bind(vm, clinicAppTypeAddWindow, null);
                clinicAppTypeAddWindow.ShowDialog();
                List<ClinicAppointmentType>? clinicappointmentTypes = await _endpointFactory.ClinicEndpoint.GetClinicAppointmentTypeByIdClinic(Clinic.IdClinic);
                this.ClinicAppointmentTypes = new BindableCollection<ClinicAppointmentType>(clinicappointmentTypes);
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
            }
        }

        /// <summary>
        /// Deletes the selected type immediately, without a confirmation dialog, and then refetches
        /// the list.
        /// </summary>
        public async Task DeleteClinicAppTypes(object sender, EventArgs args)
        {
            try
            {
                if (SelectedClinicAppointmentType is null) { return; }
                await _endpointFactory.ClinicAppointmentTypeEndpoint.DeleteClinicAppointmentType(SelectedClinicAppointmentType);
                List<ClinicAppointmentType>? clinicappointmentTypes = await _endpointFactory.ClinicEndpoint.GetClinicAppointmentTypeByIdClinic(Clinic.IdClinic);
                this.ClinicAppointmentTypes = new BindableCollection<ClinicAppointmentType>(clinicappointmentTypes);
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
            }
        }

        /// <summary>
        /// Asks for a room name in the one-word dialog. On a true result, inserts a room with an
        /// empty IdRoom and the current clinic's id, then replaces Rooms with the server's list.
        /// </summary>
        public async Task AddNewRoom()
        {
            try
            {
                this.IsDarkMode = true;
                AddEditOneWordView modifyWindowView = new AddEditOneWordView();
                AddEditOneWordViewModel modifyWindowViewModel = new AddEditOneWordViewModel(_endpointFactory, _clinic, null, Resources.addRoomCapsOn);
                ViewModelBinder.Bind(modifyWindowViewModel, modifyWindowView, null);

                if (modifyWindowView.ShowDialog() == true)
                {
                    Room room = new();
                    room.IdRoom = "";
                    room.IdClinic = Clinic.IdClinic;
                    room.Name = modifyWindowViewModel.ChangingString;
                    await _endpointFactory.RoomEndpoint.InsertRoom(room);
                    List<Room>? rooms = await _endpointFactory.ClinicEndpoint.RoomsByClinic(Clinic.IdClinic);
                    this.Rooms = new BindableCollection<Room>(rooms); ;
                }
                this.IsDarkMode = false;
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
                this.IsDarkMode = false;
            }

        }

        /// <summary>
        /// The new name is written onto the selected Room object before UpdateRoom is called. The
        /// reload then replaces that object with the server's copy.
        /// </summary>
        public async Task EditRoom()
        {
            try
            {
                if (SelectedRoom is null) { return; }
                this.IsDarkMode = true;
                AddEditOneWordView modifyWindowView = new AddEditOneWordView();
                AddEditOneWordViewModel modifyWindowViewModel = new AddEditOneWordViewModel(_endpointFactory, _clinic, SelectedRoom.Name, Resources.editRoomCapsOn);
                ViewModelBinder.Bind(modifyWindowViewModel, modifyWindowView, null);

                if (modifyWindowView.ShowDialog() == true)
                {
                    SelectedRoom.Name = modifyWindowViewModel.ChangingString;
                    await _endpointFactory.RoomEndpoint.UpdateRoom(SelectedRoom);
                    List<Room>? rooms = await _endpointFactory.ClinicEndpoint.RoomsByClinic(Clinic.IdClinic);
                    this.Rooms = new BindableCollection<Room>(rooms); ;
                }
                this.IsDarkMode = false;
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
                this.IsDarkMode = false;
            }

        }

        /// <summary>
        /// Deletes the selected room only after two checks. The server must answer false from
        /// CheckIfRoomCouldBeDeleted, since true shows deletionFailed and stops, and the user must
        /// confirm. IsDarkMode is set only after the server check, so that early return leaves it
        /// unchanged.
        /// </summary>
        public async Task DeleteRoom()
        {
            try
            {
                if (SelectedRoom is null) { return; }

                //Check if there are appointment is the appointment table with Room = room.IdRoom
                if (await _endpointFactory.AppointmentEndpoint.CheckIfRoomCouldBeDeleted(SelectedRoom.IdRoom))
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.deletionFailed, true, InfoType.Warning);
                    return;
                }

                this.IsDarkMode = true;
                ActionConfirmationView confirmationWindow = new ActionConfirmationView();
                ActionConfirmationViewModel vmConfirmation = new ActionConfirmationViewModel(Resources.deleteRoom, Resources.deleteRoomQuestion);
                ViewModelBinder.Bind(vmConfirmation, confirmationWindow, null);
                var dialogResult = confirmationWindow.ShowDialog();
                if (dialogResult == true)
                {
                    await _endpointFactory.RoomEndpoint.DeleteRoom(SelectedRoom);
                    List<Room>? rooms = await _endpointFactory.ClinicEndpoint.RoomsByClinic(Clinic.IdClinic);
                    this.Rooms = new BindableCollection<Room>(rooms); ;
                }
                this.IsDarkMode = false;
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
                this.IsDarkMode = false;
            }

        }

        /// <summary>
        /// Closes with a false result, unlike the update path of Save, which closes with true.
        /// </summary>
        public void Close()
        {
            this.TryCloseAsync(false);
        }

        /// <summary>
        /// Saves a holiday as soon as a cell edit ends. This happens only for the column whose
        /// header text is "IsCelebrated" and only when the row item is a Clinic_Holiday. Because
        /// the method is async void, whatever raised the event does not wait for the save.
        /// </summary>
        public async void IsCelebratedChanged(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.Column.Header.ToString() == "IsCelebrated")
            {
                if (e.Row.Item is Clinic_Holiday)
                {
                    Clinic_Holiday holiday = e.Row.Item as Clinic_Holiday;
                    await _endpointFactory.ClinicHolidayEndpoint.UpdateClinicHoliday(holiday);
                }
            }
        }

        /// <summary>
        /// Fetches postal codes and then regions for the current Country, one call after the other.
        /// SelectedRegion is not changed here.
        /// </summary>
        public async Task UpdatePostalCodesAndRegions()
        {
            PostalCodes = await _endpointFactory.RegionEndpoint.GetPLCForCountry(Country);

            List<Region>? regions = await _endpointFactory.RegionEndpoint.GetRegionForCountry(Country);

            this.Regions = new(regions);

        }

        /// <summary>
        /// Looks up the typed postal code (Place) in PostalCodes through
        /// CommonStaticMethods.FindCity. On a match, the region is selected by the entry's IdRegion
        /// and Clinic.City is overwritten with its city. With no match, both stay as they were.
        /// </summary>
        public void SetCityAndRegion()
        {
            PostalCode? plc = CommonStaticMethods.FindCity(Place, PostalCodes);
            if (plc != null)
            {
                this.SelectedRegion = this.Regions.Where(x => x.IdRegion == plc.IdRegion).FirstOrDefault();
                this.Clinic.City = plc.City;
            }
        }

        /// <summary>
        /// Sends one update per catalog row, in order. If one fails, the loop stops there: rows
        /// before it stay saved and the success message is not shown.
        /// </summary>
        public async Task SaveArticleCatalogs()
        {
            try
            {
                foreach (var acatalog in ClinicArticleCatalogs)
                {
                    await _endpointFactory.ClinicEndpoint.UpdateClinicArticleCatalog(acatalog);
                }

                DisplayInfoHelper.ShowShortInfoMessage(Resources.changesSaved, true, InfoType.Info);
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
            }

        }

        /// <summary>
        /// Same pattern as SaveArticleCatalogs for the holiday rows: updates are sent one at a
        /// time, and a failure stops the loop before the success message.
        /// </summary>
        public async Task SavePublicHolidays()
        {
            try
            {
                foreach (var Holiday in ClinicHolidays)
                {
                    await _endpointFactory.ClinicHolidayEndpoint.UpdateClinicHoliday(Holiday);
                }

                DisplayInfoHelper.ShowShortInfoMessage(Resources.changesSaved, true, InfoType.Info);
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
            }
        }

        /// <summary>
        /// The alignment chosen in the view is copied into the settings before saving.
        /// AppCardSettings is then replaced by the object the server returns.
        /// </summary>
        public async Task SaveAppCard()
        {
            try
            {
                AppCardSettings.LogoAlignment = LogoAlignment;
                AppCardSettings = await _endpointFactory.FormularEndpoint.UpdateFormularAppCardSettings(AppCardSettings);
                DisplayInfoHelper.ShowShortInfoMessage(Resources.changesSaved, true, InfoType.Info);
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
            }


        }

        /// <summary>
        /// Same as SaveAppCard for the header settings: LogoHeaderAlignment is copied in first, and
        /// the returned object replaces HeaderSettings.
        /// </summary>
        public async Task SaveHeader()
        {
            try
            {
                HeaderSettings.LogoAlignment = LogoHeaderAlignment;
                HeaderSettings = await _endpointFactory.FormularEndpoint.UpdateFormularHeaderSettings(HeaderSettings);
                DisplayInfoHelper.ShowShortInfoMessage(Resources.changesSaved, true, InfoType.Info);

            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
            }


        }


        /// <summary>
        /// Saves InvoiceSettings as bound, without copying any other field into it, and keeps the
        /// object the server returns.
        /// </summary>
        public async Task SaveInvSettings()
        {
            try
            {
                InvoiceSettings = await _endpointFactory.FormularEndpoint.UpdateFormularInvoiceSettings(InvoiceSettings);
                DisplayInfoHelper.ShowShortInfoMessage(Resources.changesSaved, true, InfoType.Info);
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
            }
        }

        /// <summary>
        /// Copies the selected language and region into Clinic, then inserts the clinic when
        /// IdClinic is empty and updates it otherwise. An insert keeps the dialog open and switches
        /// it to edit mode, while an update closes it with a true result.
        /// </summary>
        public async Task Save(object sender, EventArgs args)
        {
            try
            {
                if (!(SelectedLanguage is null))
                {
                    Clinic.IdLanugage = SelectedLanguage.IdLanguage;
                }
                if (!(SelectedRegion is null))
                {
                    Clinic.IdRegion = SelectedRegion.IdRegion;
                    // Both the region id and its code are stored, and LoadItems can resolve the
                    // region from either one.
                    Clinic.Region = SelectedRegion.Code;

                }

                if (string.IsNullOrEmpty(Clinic.IdClinic))
                {
                    //Insert
                    Clinic InsertedClinic = await _endpointFactory.ClinicEndpoint.InsertClinic(this.Clinic);

                    //For default clinic inset
                    User_Clinic uc = new User_Clinic()
                    {
                        IdAspNetUser = _currentUser.Id,
                        IdClinic = InsertedClinic.IdClinic,
                        IsDefault = false,
                        EntryDate = DateTime.Now
                    };

                    // The user who creates the clinic is linked to it, not as their default
                    // clinic, with the current local time as the entry date.
                    await _endpointFactory.UserClinicEndpoint.InsertUserClinic(uc);

                    //Insert Default Appointment types
                    if (!(string.IsNullOrEmpty(InsertedClinic.IdClinic)))
                    {
                        // Default appointment types need the id returned by the insert. Without
                        // one, a warning is shown and the rest of the insert still runs.
                        await _endpointFactory.ClinicAppointmentTypeEndpoint.AddAllDefaultAppointmentTypesToClinic(InsertedClinic.IdClinic);
                    }
                    else
                    {
                        DisplayInfoHelper.ShowShortInfoMessage(Resources.cannotAddDefaultAppointmentTypes, true, InfoType.Warning);
                    }


                    // Inset Rooms
                    foreach (Room room in Rooms)
                    {
                        // Every room held so far, such as the unsaved "Default room", is inserted
                        // under the new clinic with IdRoom reset to empty.
                        room.IdRoom = "";
                        room.IdClinic = InsertedClinic.IdClinic;
                        await _endpointFactory.RoomEndpoint.InsertRoom(room);
                    }
                    // Rooms and appointment types are replaced with the server's lists for the new
                    // clinic, including the default types added above.
                    List<Room>? rooms = await _endpointFactory.ClinicEndpoint.RoomsByClinic(InsertedClinic.IdClinic);
                    this.Rooms = new BindableCollection<Room>(rooms);
                    List<ClinicAppointmentType>? clinicappointmentTypes = await _endpointFactory.ClinicEndpoint.GetClinicAppointmentTypeByIdClinic(InsertedClinic.IdClinic);
                    this.ClinicAppointmentTypes = new BindableCollection<ClinicAppointmentType>(clinicappointmentTypes); ;

                    //Do not remove this line code. 
                    Task.WaitAll();

                    // After this switch, a second Save takes the update path, because Clinic is
                    // replaced below by the inserted clinic, which carries the id the insert
                    // returned. TabIndex moves to the third tab.
                    this.ActionText = "Edit";
                    this.IsAllowed = "True";
                    this.TabIndex = 2;

                    Clinic = InsertedClinic;

                }
                else
                {
                    //Update
                    await _endpointFactory.ClinicEndpoint.UpdateClinic(Clinic);

                    //Manage Rooms
                    List<Room>? rooms = await _endpointFactory.ClinicEndpoint.RoomsByClinic(Clinic.IdClinic);
                    // The server's rooms are read before any insert, so rooms added in this pass
                    // are not in RoomsDB and cannot be caught by the delete loop below.
                    BindableCollection<Room>? RoomsDB = new BindableCollection<Room>(rooms);
                    foreach (Room room in Rooms)
                    {
                        // A room whose IdRoom is not exactly 11 characters long is inserted. For
                        // example, the "" id of a room added before the clinic existed has length
                        // 0. Any other room is updated.
                        if (room.IdRoom.Length != 11)
                        {
                            //Insert
                            room.IdClinic = Clinic.IdClinic;
                            await _endpointFactory.RoomEndpoint.InsertRoom(room);
                        }
                        else
                        {
                            await _endpointFactory.RoomEndpoint.UpdateRoom(room);
                        }
                    }

                    //Delete
                    foreach (Room rDB in RoomsDB)
                    {
                        // A server room that is missing from the edited list is deleted. Rooms are
                        // matched by IdRoom only.
                        var r = Rooms.Where(x => x.IdRoom == rDB.IdRoom).FirstOrDefault();
                        if (r is null)
                        {
                            await _endpointFactory.RoomEndpoint.DeleteRoom(rDB);
                        }
                    }


                    // Closing with true ends the dialog after a successful update. An error thrown
                    // above skips this, and the dialog stays open.
                    TryCloseAsync(true);
                }
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ShowErrorView(Ex);
            }

        }

        /// <summary>
        /// Uploads only when Logo exists and the clinic has an id. Otherwise Logo keeps its unsaved
        /// document, without an IdDocument.
        /// </summary>
        private async Task UploadLogo(Clinic clinic)
        {
            // The document takes its bytes from LogoFileBytes, the ClinicLogo category both as an
            // id and as the category object fetched from the server, and a title built from the
            // clinic name, "_Logo_" and today's short date. Logo is replaced by the document that
            // UploadDocument returns, and OpenFileBrowserLogo then reads its IdDocument.
            if (Logo is not null && clinic is not null && !string.IsNullOrEmpty(clinic.IdClinic))
            {

                DocumentCategory Category = await _endpointFactory.DocumentEndpoint.GetDocumentCategoryById((int)Enums.DocumentCategory.ClinicLogo);
                Document archivedocument = new Document()
                {
                    Extension = "png",
                    Title = clinic.Name + "_Logo_" + System.DateTime.Now.ToShortDateString(),
                    IdClinic = clinic.IdClinic,
                    IdDocumentCategory = (int)Enums.DocumentCategory.ClinicLogo,
                    FileBytes = LogoFileBytes,
                    EntryDate = DateTime.Now,
                    FileName = "logo uploaded",
                    DocumentCategory = Category
                };

                Logo = await _endpointFactory.DocumentEndpoint.UploadDocument(archivedocument);
            }
        }

        /// <summary>
        /// Same steps as UploadLogo for the header logo, using LogoHeaderFileBytes and a
        /// "_LogoHeader_" title. It is skipped when LogoHeader is null or the clinic has no id, and
        /// otherwise LogoHeader is replaced by the uploaded document.
        /// </summary>
        private async Task UploadLogoHeader(Clinic clinic)
        {
            if (LogoHeader is not null && clinic is not null && !string.IsNullOrEmpty(clinic.IdClinic))
            {

                DocumentCategory Category = await _endpointFactory.DocumentEndpoint.GetDocumentCategoryById((int)Enums.DocumentCategory.ClinicLogo);
                Document archivedocument = new Document()
                {
                    Extension = "png",
                    Title = clinic.Name + "_LogoHeader_" + System.DateTime.Now.ToShortDateString(),
                    IdClinic = clinic.IdClinic,
                    IdDocumentCategory = 022,

                    FileBytes = LogoHeaderFileBytes,
                    EntryDate = DateTime.Now,
                    FileName = "logo header uploaded",
                    DocumentCategory = Category
                };

                LogoHeader = await _endpointFactory.DocumentEndpoint.UploadDocument(archivedocument);
            }
        }

        /// <summary>
        /// Lets the user pick a .jpg or .png file with the Windows Forms dialog. On OK, the bytes
        /// are read and the logo is uploaded for the clinic. Its IdDocument is then stored in
        /// AppCardSettings.Logo, which is saved and replaced by the server's copy. Cancel changes
        /// nothing.
        /// </summary>
        public async Task OpenFileBrowserLogo()
        {
            try
            {
                // Configure open file dialog box
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = "Image files (*.jpg, *.png) | *.jpg; *.png"; // Filter files by extension

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                    this.LogoNotExistingVisibility = Visibility.Hidden;
                    this.LogoExistingVisibility = Visibility.Visible;
                    // A new Document is created when none was loaded, so the bytes have an object
                    // to go into. For a clinic without an id, UploadLogo leaves it unsaved, and
                    // its IdDocument is stored in the settings as it is.
                    if (Logo is null)
                    {
                        Logo = new Document();
                    }
                    LogoFileBytes = File.ReadAllBytes(dialog.FileName);
                    Logo.FileBytes = LogoFileBytes;
                    await UploadLogo(Clinic);
                    this.AppCardSettings.Logo = Logo.IdDocument;
                    this.AppCardSettings = await _endpointFactory.FormularEndpoint.UpdateFormularAppCardSettings(AppCardSettings);

                }
            }
            catch (Exception Ex)
            {

               ExceptionHelper.ShowErrorView(Ex);
            }





        }

        /// <summary>
        /// Called after LogoAlignment changes. It applies the same rule as on load: exactly "right"
        /// shows the right offset, and anything else shows the left.
        /// </summary>
        public void AlignmentACChanged()
        {
            if(LogoAlignment == "right")
            {
                this.RightOffsetACVisibility = Visibility.Visible;
                this.LeftOffsetACVisibility = Visibility.Hidden;
            }
            else
            {
                this.RightOffsetACVisibility = Visibility.Hidden;
                this.LeftOffsetACVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Same rule as AlignmentACChanged for the header alignment and the H offset pair.
        /// </summary>
        public void AlignmentHChanged()
        {
            if(LogoHeaderAlignment == "right")
            {
                this.RightOffsetHVisibility = Visibility.Visible;
                this.LeftOffsetHVisibility = Visibility.Hidden;
            }
            else
            {
                this.RightOffsetHVisibility = Visibility.Hidden;
                this.LeftOffsetHVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// After confirmation, first clears the logo reference in AppCardSettings and saves it,
        /// then deletes the document itself. If that deletion fails, the settings already no longer
        /// refer to the document. Logo and its visibility pair are reset only after both calls
        /// succeed.
        /// </summary>
        public async Task DeleteLogo()
        {
            try
            {

                //Show confirmation windows first
                ActionConfirmationView ConfirmationWindow = new ActionConfirmationView();
                ActionConfirmationViewModel vmConfirmation = new ActionConfirmationViewModel(Resources.deleteLogo, Resources.deleteLogoQuestion);
                ViewModelBinder.Bind(vmConfirmation, ConfirmationWindow, null);
                if (ConfirmationWindow.ShowDialog() == false)
                {
                    return;
                }

                {
                    // if the user confirmed the deletion
                    //Clear Ids in DB
                    this.AppCardSettings.Logo = null;
                    await _endpointFactory.FormularEndpoint.UpdateFormularAppCardSettings(AppCardSettings);
                    await _endpointFactory.DocumentEndpoint.DeleteDocument(Logo);
                    Logo = null;

                    this.LogoNotExistingVisibility = Visibility.Visible;
                    this.LogoExistingVisibility = Visibility.Hidden;
                }

            }
            catch (Exception Ex)
            {

                ExceptionHelper.ShowErrorView(Ex);
            }
        }

        /// <summary>
        /// Same order as DeleteLogo for the header logo: HeaderSettings is cleared and saved before
        /// LogoHeader is deleted, and the local state is reset last.
        /// </summary>
        public async Task DeleteHeaderLogo()
        {
            try
            {

                //Show confirmation windows first
                ActionConfirmationView ConfirmationWindow = new ActionConfirmationView();
                ActionConfirmationViewModel vmConfirmation = new ActionConfirmationViewModel(Resources.deleteLogo, Resources.deleteLogoQuestion);
                ViewModelBinder.Bind(vmConfirmation, ConfirmationWindow, null);
                if (ConfirmationWindow.ShowDialog() == false)
                {
                    return;
                }
                {
                    // if the user confirmed the deletion
                    //Clear Ids in DB
                    this.HeaderSettings.Logo = null;
                    await _endpointFactory.FormularEndpoint.UpdateFormularHeaderSettings(HeaderSettings);
                    await _endpointFactory.DocumentEndpoint.DeleteDocument(LogoHeader);
                    LogoHeader = null;

                    this.LogoHeaderNotExistingVisibility = Visibility.Visible;
                    this.LogoHeaderExistingVisibility = Visibility.Hidden;



                }

            }
            catch (Exception Ex)
            {

                ExceptionHelper.ShowErrorView(Ex);
            }
        }

        /// <summary>
        /// Same flow as OpenFileBrowserLogo for the header logo. The bytes are read,
        /// UploadLogoHeader runs for the clinic, and the resulting IdDocument is saved into
        /// HeaderSettings, which is then replaced by the server's copy.
        /// </summary>
        public async Task OpenFileBrowserLogoHeader()
        {
            try
            {
                // Configure open file dialog box
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = "Image files (*.jpg, *.png) | *.jpg; *.png"; // Filter files by extension

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    this.LogoHeaderNotExistingVisibility = Visibility.Hidden;
                    this.LogoHeaderExistingVisibility = Visibility.Visible;
                    if (LogoHeader is null)
                    {
                        LogoHeader = new Document();
                    }
                    LogoHeaderFileBytes = File.ReadAllBytes(dialog.FileName);
                    LogoHeader.FileBytes = LogoHeaderFileBytes;
                    await UploadLogoHeader(Clinic);
                    HeaderSettings.Logo = LogoHeader.IdDocument;
                    HeaderSettings = await _endpointFactory.FormularEndpoint.UpdateFormularHeaderSettings(HeaderSettings);
                }

            }
            catch (Exception Ex)
            {

                ExceptionHelper.ShowErrorView(Ex);
            }





        }

        /// <summary>
        /// Fetches the settings of the selected formular for this clinic. It is skipped when
        /// nothing is selected and while LoadOtherDataAsync has _loading set.
        /// </summary>
        public async Task FormularChanged()
        {
            try
            {
                if (SelectedFormular != null && !Loading)
                {
                    this.Settings = await _endpointFactory.FormularEndpoint.GetFormularSettingsById(SelectedFormular.IdFormular, Clinic.IdClinic);
                }

            }
            catch (Exception ex)
            {

                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Points the current formular settings at the app-card logo document, or at null when
        /// there is no logo. Settings must already have been loaded by FormularChanged.
        /// </summary>
        public void SelectLogo()
        {
            Settings.Logo = Logo?.IdDocument;

        }

        /// <summary>
        /// Same as SelectLogo but with the header logo. Both methods write the same Settings.Logo
        /// field, so the last call wins.
        /// </summary>
        public void SelectLogoHeader()
        {
            Settings.Logo = LogoHeader?.IdDocument;


        }

        /// <summary>
        /// Builds the text as it would read after the keystroke by inserting e.Text at the caret.
        /// For example, text "12" with the caret at 2 and "," typed checks "12,". e.Handled is set
        /// to the helper's result, so the keystroke is rejected whenever the helper returns true.
        /// </summary>
        public void PreviewTextInputDecimal(object sender, TextCompositionEventArgs e)
        {
            e.Handled = TextBoxFormatting.IsTextAllowedDecimal((sender as TextBox).Text.Insert((sender as TextBox).SelectionStart, e.Text));

        }

      }
}
