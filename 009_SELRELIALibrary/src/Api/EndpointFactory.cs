/*
 * Builds one ApiCallManager from the service URL, MSAL client application, scopes and token, and
 * hands out endpoint objects that all route their HTTP calls through it. Each endpoint property
 * creates its object the first time it is read, stores it in a private field and returns that same
 * instance on later reads, so an endpoint that is never touched is never built. The manager is set
 * once in the constructor and has no setter, so every endpoint made by one factory shares the same
 * client, and the factory itself offers no way to swap it.
 */
using Microsoft.Identity.Client;
namespace SELRELIA.Library.Api;
public class EndpointFactory
{

    /// <summary>
    /// These are the backing fields for the lazily built endpoints. Each stays null until its
    /// property is first read and is never reset afterwards, so it lives as long as the factory.
    /// </summary>
    private RoomEndpoint _roomEndpoint;
    private AppointmentEndpoint _appointmentEndpoint;
    private PractitionerWorkingTimeEndpoint _practitionerWorkingTimeEndpoint;
    private PersonEndpoint _personEndpoint;
    private ClinicEndpoint _clinicEndpoint;
    /// <summary>
    /// This field holds a UserEndpoint even though the field and its property carry the UserClinic
    /// name.
    /// </summary>
    private UserEndpoint _userClinicEndpoint;
    private PractitionerEndpoint _practitionerEndpoint;
    private ClinicAppointmentTypeEndpoint _clinicAppointmentTypeEndpoint;
    private AgendaRemarkEndpoint _agendaRemarkEndpoint;
    private AgendaRemarkTypeEndpoint _agendaRemarkTypeEndpoint;
    private WaitingListEndpoint _waitingListEndpoint;
    private LanguageEndpoint _languageEndpoint;
    private RegionEndpoint _regionEndpoint;
    private SalutationEndpoint _salutationEndpoint;
    private EmployeeFunctionEndpoint _EmployeeFunctionEndpoint;
    private PractitionerClinicEndpoint _practitionerClinicEndpoint;
    private PractitionerClinicAppTypeEndPoint _practitionerClinicAppTypeEndPoint;
    private CompanyCancelingReasonEndpoint _companyCancelingReasonEndpoint;
    private SecurityEndPoint _securityEndpoint;
    private PersonContactEndpoint _personContactEndPoint;
    private CompanyEndpoint _companyEndpoint;
    private TreatmentEndpoint _treatmentEndpoint;
    private TreatmentSetEndpoint _treatmentSetEndpoint;
    private ArticleEndpoint _articleEndPoint;
    private ArticleGroupEndpoint _ArticleGroupEndPoint;
    private MessagesEndPoint _messagesEndPoint;
    private EmployeePrivilegeEndpoint _employeePrivilegeEndpoint;
    private ClinicTreatmentTitleEndpoint _clinicTreatmentTitleEndpoint;
    private ClinicNoteTypeEndpoint _clinicNoteTypeEndpoint;
    private MedicalHistoryEndpoint _medicalHistoryEndpoint;
    private AnamneseEndpoint _anamneseEndpoint;
    private ClinicMHEndpoint _clinicMHEndpoint;
    private ClinicAcceptorCompanyEndpoint _clinicAcceptorCompanyEndpoint;
    private InvoiceEndpoint _invoiceEndpoint;
    private CollectionAgencyEndpoint _collectionAgencyEndpoint;
    private ClinicInactivStatusEndpoint _clinicInactivStatusEndpoint;
    private SettingEndpoint _settingEndpoint;
    private LaboratoryEndpoint _laboratoryEndpoint;
    private PractitionerPointValueEndpoint _practitionerPointValueEndpoint;
    private BookingEndpoint _BookingEndpoint;
    private PaymentEndpoint _PaymentEndpoint;
    private AccountEndpoint _AccountEndpoint;
    private ClinicBookingAccountEndpoint _ClinicBookingAccountEndpoint;
    private RecallEndpoint _RecallEndpoint;
    private ReminderEndpoint _ReminderEndpoint;
    private DocumentEndpoint _DocumentEndpoint;
    private ClinicHolidayEndpoint _ClinicHolidayEndpoint;
    private HolidayEndpoint _HolidayEndpoint;
    private FormularEndpoint _FormularEndpoint;
    private ContractEndpoint _ContractEndpoint;
    private ClinicOAEndpoint _clinicOAEndpoint;
    private EmployeeOAAvailabilityEndpoint _employeeOAAvailabilityEndpoint;
    private ErrorLogEndpoint _errorLogEndpoint;
    private NoteEndpoint _noteEndpoint;

    /// <summary>
    /// The four arguments are passed straight to the ApiCallManager constructor. No endpoint is
    /// created here, so constructing the factory builds only the manager.
    /// </summary>
    public EndpointFactory(string serviceUrl, IPublicClientApplication app, string[] scopes, string token)
    {
        this.ApiCallManager = new ApiCallManager(serviceUrl, app, scopes, token);
    }

    /// <summary>
    /// This is exposed as the concrete ApiCallManager, which the endpoint constructors accept as
    /// IApiCallManager. Callers reading it get the same instance the endpoints use, so any state
    /// changed through it is seen by all of them.
    /// </summary>
    public ApiCallManager ApiCallManager { get; }
    /// <summary>
    /// The first read builds a RoomEndpoint over the shared manager, and later reads return that
    /// cached instance.
    /// </summary>
    public RoomEndpoint RoomEndpoint
    {
        get
        {
            // The null check is the only guard, so the field doubles as the "already built" flag.
            if (_roomEndpoint == null)
            {
                _roomEndpoint = new RoomEndpoint(this.ApiCallManager);
            }
            return _roomEndpoint;
        }
    }

    /// <summary>
    /// This is lazily created like the rest, and the AppointmentEndpoint instance persists for the
    /// factory's lifetime.
    /// </summary>
    public AppointmentEndpoint AppointmentEndpoint
    {
        get
        {
            if (_appointmentEndpoint == null)
            {
                _appointmentEndpoint = new AppointmentEndpoint(this.ApiCallManager);
            }
            return _appointmentEndpoint;
        }
    }

    /// <summary>
    /// Returns one PractitionerWorkingTimeEndpoint per factory, built on demand with the factory's
    /// ApiCallManager.
    /// </summary>
    public PractitionerWorkingTimeEndpoint PractitionerWorkingTimeEndpoint
    {
        get
        {
            if (_practitionerWorkingTimeEndpoint == null)
            {
                _practitionerWorkingTimeEndpoint = new PractitionerWorkingTimeEndpoint(this.ApiCallManager);
            }
            return _practitionerWorkingTimeEndpoint;
        }
    }
    /// <summary>
    /// The PersonEndpoint is not created until this getter runs, so nothing is built for it if this
    /// property is never read.
    /// </summary>
    public PersonEndpoint PersonEndpoint
    {
        get
        {
            if (_personEndpoint == null)
            {
                _personEndpoint = new PersonEndpoint(this.ApiCallManager);
            }
            return _personEndpoint;
        }
    }

    /// <summary>
    /// This uses the same lazy pattern, so repeated reads of ClinicEndpoint yield reference-equal
    /// objects.
    /// </summary>
    public ClinicEndpoint ClinicEndpoint
    {
        get
        {
            if (_clinicEndpoint == null)
            {
                _clinicEndpoint = new ClinicEndpoint(this.ApiCallManager);
            }
            return _clinicEndpoint;
        }
    }
    /// <summary>
    /// This property is named UserClinicEndpoint but typed UserEndpoint, and callers must use this
    /// property name to reach it.
    /// </summary>
    public UserEndpoint UserClinicEndpoint
    {
        get
        {
            if (_userClinicEndpoint == null)
            {
                _userClinicEndpoint = new UserEndpoint(this.ApiCallManager);
            }
            return _userClinicEndpoint;
        }
    }
    /// <summary>
    /// Returns a cached PractitionerEndpoint, created on first access from the shared
    /// ApiCallManager.
    /// </summary>
    public PractitionerEndpoint PractitionerEndpoint
    {
        get
        {
            if (_practitionerEndpoint == null)
            {
                _practitionerEndpoint = new PractitionerEndpoint(this.ApiCallManager);
            }
            return _practitionerEndpoint;
        }
    }


    /// <summary>
    /// The ClinicAppointmentTypeEndpoint is built once on demand and then reused.
    /// </summary>
    public ClinicAppointmentTypeEndpoint ClinicAppointmentTypeEndpoint
    {
        get
        {
            if (_clinicAppointmentTypeEndpoint == null)
            {
                _clinicAppointmentTypeEndpoint = new ClinicAppointmentTypeEndpoint(this.ApiCallManager);
            }
            return _clinicAppointmentTypeEndpoint;
        }
    }

    /// <summary>
    /// Lazily creates the AgendaRemarkEndpoint; nothing outside this getter assigns its field.
    /// </summary>
    public AgendaRemarkEndpoint AgendaRemarkEndpoint
    {
        get
        {
            if (_agendaRemarkEndpoint == null)
            {
                _agendaRemarkEndpoint = new AgendaRemarkEndpoint(this.ApiCallManager);
            }
            return _agendaRemarkEndpoint;
        }
    }
    /// <summary>
    /// Returns a cached AgendaRemarkTypeEndpoint bound to the same manager as AgendaRemarkEndpoint.
    /// </summary>
    public AgendaRemarkTypeEndpoint AgendaRemarkTypeEndpoint
    {
        get
        {
            if (_agendaRemarkTypeEndpoint == null)
            {
                _agendaRemarkTypeEndpoint = new AgendaRemarkTypeEndpoint(this.ApiCallManager);
            }
            return _agendaRemarkTypeEndpoint;
        }
    }

    /// <summary>
    /// The WaitingListEndpoint follows the build-on-first-read rule, and its field is never
    /// cleared.
    /// </summary>
    public WaitingListEndpoint WaitingListEndpoint
    {
        get
        {
            if (_waitingListEndpoint == null)
            {
                _waitingListEndpoint = new WaitingListEndpoint(this.ApiCallManager);
            }
            return _waitingListEndpoint;
        }
    }
    /// <summary>
    /// There is one LanguageEndpoint per factory, created the first time this getter sees a null
    /// field.
    /// </summary>
    public LanguageEndpoint LanguageEndpoint
    {
        get
        {
            if (_languageEndpoint == null)
            {
                _languageEndpoint = new LanguageEndpoint(this.ApiCallManager);
            }
            return _languageEndpoint;
        }
    }
    /// <summary>
    /// The RegionEndpoint is constructed lazily and returned unchanged on every later call.
    /// </summary>
    public RegionEndpoint RegionEndpoint
    {
        get
        {
            if (_regionEndpoint == null)
            {
                _regionEndpoint = new RegionEndpoint(this.ApiCallManager);
            }
            return _regionEndpoint;
        }
    }

    /// <summary>
    /// Returns a cached SalutationEndpoint sharing the factory's single ApiCallManager.
    /// </summary>
    public SalutationEndpoint SalutationEndpoint
    {
        get
        {
            if (_salutationEndpoint == null)
            {
                _salutationEndpoint = new SalutationEndpoint(this.ApiCallManager);
            }
            return _salutationEndpoint;
        }
    }

    /// <summary>
    /// The backing field's capitalized name differs from its neighbours, but the lazy
    /// build-and-cache logic is identical.
    /// </summary>
    public EmployeeFunctionEndpoint EmployeeFunctionEndpoint
    {
        get
        {
            if (_EmployeeFunctionEndpoint == null)
            {
                _EmployeeFunctionEndpoint = new EmployeeFunctionEndpoint(this.ApiCallManager);
            }
            return _EmployeeFunctionEndpoint;
        }
    }
    /// <summary>
    /// The PractitionerClinicEndpoint is built on first read and then reused.
    /// </summary>
    public PractitionerClinicEndpoint PractitionerClinicEndpoint
    {
        get
        {
            if (_practitionerClinicEndpoint == null)
            {
                _practitionerClinicEndpoint = new PractitionerClinicEndpoint(this.ApiCallManager);
            }
            return _practitionerClinicEndpoint;
        }
    }
    /// <summary>
    /// Both the type and the property use the EndPoint spelling, and call sites must match it
    /// exactly.
    /// </summary>
    public PractitionerClinicAppTypeEndPoint PractitionerClinicAppTypeEndPoint
    {
        get
        {
            if (_practitionerClinicAppTypeEndPoint == null)
            {
                _practitionerClinicAppTypeEndPoint = new PractitionerClinicAppTypeEndPoint(this.ApiCallManager);
            }
            return _practitionerClinicAppTypeEndPoint;
        }
    }
    /// <summary>
    /// Returns a lazily created CompanyCancelingReasonEndpoint, one instance per factory.
    /// </summary>
    public CompanyCancelingReasonEndpoint CompanyCancelingReasonEndpoint
    {
        get
        {
            if (_companyCancelingReasonEndpoint == null)
            {
                _companyCancelingReasonEndpoint = new CompanyCancelingReasonEndpoint(this.ApiCallManager);
            }
            return _companyCancelingReasonEndpoint;
        }
    }

    /// <summary>
    /// The property is spelled SecurityEndpoint while the type is SecurityEndPoint, and it still
    /// caches a single instance.
    /// </summary>
    public SecurityEndPoint SecurityEndpoint
    {
        get
        {
            if (_securityEndpoint == null)
            {
                _securityEndpoint = new SecurityEndPoint(this.ApiCallManager); ;
            }
            return _securityEndpoint;
        }
    }
    /// <summary>
    /// The property spelled PersonContactEndPoint returns a PersonContactEndpoint, created once and
    /// then reused.
    /// </summary>
    public PersonContactEndpoint PersonContactEndPoint
    {
        get
        {
            if (_personContactEndPoint == null)
            {
                _personContactEndPoint = new PersonContactEndpoint(this.ApiCallManager); ;
            }
            return _personContactEndPoint;
        }
    }

    /// <summary>
    /// The CompanyEndpoint is built on demand from the shared manager.
    /// </summary>
    public CompanyEndpoint CompanyEndpoint
    {
        get
        {
            if (_companyEndpoint == null)
            {
                _companyEndpoint = new CompanyEndpoint(this.ApiCallManager); ;
            }
            return _companyEndpoint;
        }
    }

    /// <summary>
    /// Returns a cached TreatmentEndpoint, and the first read pays the construction cost.
    /// </summary>
    public TreatmentEndpoint TreatmentEndpoint
    {
        get
        {
            if (_treatmentEndpoint == null)
            {
                _treatmentEndpoint = new TreatmentEndpoint(this.ApiCallManager);
            }
            return _treatmentEndpoint;
        }
    }

    /// <summary>
    /// The TreatmentSetEndpoint is created independently of TreatmentEndpoint, so reading one
    /// property does not build the other.
    /// </summary>
    public TreatmentSetEndpoint TreatmentSetEndpoint
    {
        get
        {
            if (_treatmentSetEndpoint == null)
            {
                _treatmentSetEndpoint = new TreatmentSetEndpoint(this.ApiCallManager);
            }
            return _treatmentSetEndpoint;
        }
    }

    /// <summary>
    /// The ArticleEndPoint property yields the lazily created ArticleEndpoint.
    /// </summary>
    public ArticleEndpoint ArticleEndPoint
    {
        get
        {
            if (_articleEndPoint == null)
            {
                _articleEndPoint = new ArticleEndpoint(this.ApiCallManager);
            }
            return _articleEndPoint;
        }
    }

    /// <summary>
    /// ArticleGroupEndpoint uses the same lazy caching and is exposed as ArticleGroupEndPoint.
    /// </summary>
    public ArticleGroupEndpoint ArticleGroupEndPoint
    {
        get
        {
            if (_ArticleGroupEndPoint == null)
            {
                _ArticleGroupEndPoint = new ArticleGroupEndpoint(this.ApiCallManager);
            }
            return _ArticleGroupEndPoint;
        }
    }

    /// <summary>
    /// The MessagesEndPoint is built once per factory, on first read.
    /// </summary>
    public MessagesEndPoint MessagesEndPoint
    {
        get
        {
            if (_messagesEndPoint == null)
            {
                _messagesEndPoint = new MessagesEndPoint(this.ApiCallManager);
            }
            return _messagesEndPoint;
        }
    }

    /// <summary>
    /// The EmployeePrivilegeEndpoint is created here with the shared manager, so its GET, POST and
    /// hand-built DELETE requests all go through the same HttpClient.
    /// </summary>
    public EmployeePrivilegeEndpoint EmployeePrivilegeEndpoint
    {
        get
        {
            if (_employeePrivilegeEndpoint == null)
            {
                _employeePrivilegeEndpoint = new EmployeePrivilegeEndpoint(this.ApiCallManager);
            }
            return _employeePrivilegeEndpoint;
        }
    }
    /// <summary>
    /// The ClinicTreatmentTitleEndpoint is cached after first access.
    /// </summary>
    public ClinicTreatmentTitleEndpoint ClinicTreatmentTitleEndpoint
    {
        get
        {
            if (_clinicTreatmentTitleEndpoint == null)
            {
                _clinicTreatmentTitleEndpoint = new ClinicTreatmentTitleEndpoint(this.ApiCallManager);
            }
            return _clinicTreatmentTitleEndpoint;
        }
    }
    /// <summary>
    /// Returns a lazily built ClinicNoteTypeEndpoint bound to the factory's manager.
    /// </summary>
    public ClinicNoteTypeEndpoint ClinicNoteTypeEndpoint
    {
        get
        {
            if (_clinicNoteTypeEndpoint == null)
            {
                _clinicNoteTypeEndpoint = new ClinicNoteTypeEndpoint(this.ApiCallManager);
            }
            return _clinicNoteTypeEndpoint;
        }
    }

    /// <summary>
    /// The MedicalHistoryEndpoint is created on first read and kept for later reads.
    /// </summary>
    public MedicalHistoryEndpoint MedicalHistoryEndpoint
    {
        get
        {
            if (_medicalHistoryEndpoint == null)
            {
                _medicalHistoryEndpoint = new MedicalHistoryEndpoint(this.ApiCallManager);
            }
            return _medicalHistoryEndpoint;
        }
    }

    /// <summary>
    /// There is one AnamneseEndpoint per factory, built on demand.
    /// </summary>
    public AnamneseEndpoint AnamneseEndpoint
    {
        get
        {
            if (_anamneseEndpoint == null)
            {
                _anamneseEndpoint = new AnamneseEndpoint(this.ApiCallManager);
            }
            return _anamneseEndpoint;
        }
    }

    /// <summary>
    /// The ClinicMHEndpoint follows the same null-check-then-create pattern.
    /// </summary>
    public ClinicMHEndpoint ClinicMHEndpoint
    {
        get
        {
            if (_clinicMHEndpoint == null)
            {
                _clinicMHEndpoint = new ClinicMHEndpoint(this.ApiCallManager);
            }
            return _clinicMHEndpoint;
        }
    }
    /// <summary>
    /// The ClinicAcceptorCompanyEndpoint is instantiated only when this property is first read.
    /// </summary>
    public ClinicAcceptorCompanyEndpoint ClinicAcceptorCompanyEndpoint
    {
        get
        {
            if (_clinicAcceptorCompanyEndpoint == null)
            {
                _clinicAcceptorCompanyEndpoint = new ClinicAcceptorCompanyEndpoint(this.ApiCallManager);
            }
            return _clinicAcceptorCompanyEndpoint;
        }
    }

    /// <summary>
    /// Returns a cached InvoiceEndpoint sharing the single ApiCallManager.
    /// </summary>
    public InvoiceEndpoint InvoiceEndpoint
    {
        get
        {
            if (_invoiceEndpoint == null)
            {
                _invoiceEndpoint = new InvoiceEndpoint(this.ApiCallManager);
            }
            return _invoiceEndpoint;
        }
    }
    /// <summary>
    /// The CollectionAgencyEndpoint is built lazily and returned as the same object thereafter.
    /// </summary>
    public CollectionAgencyEndpoint CollectionAgencyEndpoint
    {
        get
        {
            if (_collectionAgencyEndpoint == null)
            {
                _collectionAgencyEndpoint = new CollectionAgencyEndpoint(this.ApiCallManager);
            }
            return _collectionAgencyEndpoint;
        }
    }

    /// <summary>
    /// Returns a ClinicInactivStatusEndpoint, created once on first access.
    /// </summary>
    public ClinicInactivStatusEndpoint ClinicInactivStatusEndpoint
    {
        get
        {
            if (_clinicInactivStatusEndpoint == null)
            {
                _clinicInactivStatusEndpoint = new ClinicInactivStatusEndpoint(this.ApiCallManager);
            }
            return _clinicInactivStatusEndpoint;
        }
    }
    /// <summary>
    /// The SettingEndpoint is built on demand from the shared manager.
    /// </summary>
    public SettingEndpoint SettingEndpoint
    {
        get
        {
            if (_settingEndpoint == null)
            {
                _settingEndpoint = new SettingEndpoint(this.ApiCallManager);
            }
            return _settingEndpoint;
        }
    }

    /// <summary>
    /// The LaboratoryEndpoint is cached after its first creation.
    /// </summary>
    public LaboratoryEndpoint LaboratoryEndpoint
    {
        get
        {
            if (_laboratoryEndpoint == null)
            {
                _laboratoryEndpoint = new LaboratoryEndpoint(this.ApiCallManager);
            }
            return _laboratoryEndpoint;
        }
    }

    /// <summary>
    /// The PractitionerPointValueEndpoint is lazily created, one per factory.
    /// </summary>
    public PractitionerPointValueEndpoint PractitionerPointValueEndpoint
    {
        get
        {
            if (_practitionerPointValueEndpoint == null)
            {
                _practitionerPointValueEndpoint = new PractitionerPointValueEndpoint(this.ApiCallManager);
            }
            return _practitionerPointValueEndpoint;
        }
    }
    /// <summary>
    /// The BookingEndpoint is created on first read; its field is capitalized but behaves like the
    /// others.
    /// </summary>
    public BookingEndpoint BookingEndpoint
    {
        get
        {
            if (_BookingEndpoint == null)
            {
                _BookingEndpoint = new BookingEndpoint(this.ApiCallManager);
            }
            return _BookingEndpoint;
        }
    }
    /// <summary>
    /// Returns a cached PaymentEndpoint bound to the same client as BookingEndpoint.
    /// </summary>
    public PaymentEndpoint PaymentEndpoint
    {
        get
        {
            if (_PaymentEndpoint == null)
            {
                _PaymentEndpoint = new PaymentEndpoint(this.ApiCallManager);
            }
            return _PaymentEndpoint;
        }
    }
    /// <summary>
    /// The AccountEndpoint is built once, on first access.
    /// </summary>
    public AccountEndpoint AccountEndpoint
    {
        get
        {
            if (_AccountEndpoint == null)
            {
                _AccountEndpoint = new AccountEndpoint(this.ApiCallManager);
            }
            return _AccountEndpoint;
        }
    }
    /// <summary>
    /// The ClinicBookingAccountEndpoint follows the lazy build-and-cache rule.
    /// </summary>
    public ClinicBookingAccountEndpoint ClinicBookingAccountEndpoint
    {
        get
        {
            if (_ClinicBookingAccountEndpoint == null)
            {
                _ClinicBookingAccountEndpoint = new ClinicBookingAccountEndpoint(this.ApiCallManager);
            }
            return _ClinicBookingAccountEndpoint;
        }
    }
    /// <summary>
    /// The RecallEndpoint is constructed only when first requested.
    /// </summary>
    public RecallEndpoint RecallEndpoint
    {
        get
        {
            if (_RecallEndpoint == null)
            {
                _RecallEndpoint = new RecallEndpoint(this.ApiCallManager);
            }
            return _RecallEndpoint;
        }
    }
    /// <summary>
    /// The ReminderEndpoint is created lazily and reused afterwards.
    /// </summary>
    public ReminderEndpoint ReminderEndpoint
    {
        get
        {
            if (_ReminderEndpoint == null)
            {
                _ReminderEndpoint = new ReminderEndpoint(this.ApiCallManager);
            }
            return _ReminderEndpoint;
        }
    }
    /// <summary>
    /// The DocumentEndpoint is built on first read from the shared manager.
    /// </summary>
    public DocumentEndpoint DocumentEndpoint
    {
        get
        {
            if (_DocumentEndpoint == null)
            {
                _DocumentEndpoint = new DocumentEndpoint(this.ApiCallManager);
            }
            return _DocumentEndpoint;
        }
    }

    /// <summary>
    /// ClinicHolidayEndpoint and HolidayEndpoint are separate cached objects, each built only when
    /// its own property is read.
    /// </summary>
    public ClinicHolidayEndpoint ClinicHolidayEndpoint
    {
        get
        {
            if (_ClinicHolidayEndpoint == null)
            {
                _ClinicHolidayEndpoint = new ClinicHolidayEndpoint(this.ApiCallManager);
            }
            return _ClinicHolidayEndpoint;
        }
    }

    public HolidayEndpoint HolidayEndpoint
    {
        get
        {
            if (_HolidayEndpoint == null)
            {
                _HolidayEndpoint = new HolidayEndpoint(this.ApiCallManager);
            }
            return _HolidayEndpoint;
        }
    }
    /// <summary>
    /// The FormularEndpoint is created once per factory.
    /// </summary>
    public FormularEndpoint FormularEndpoint
    {
        get
        {
            if (_FormularEndpoint == null)
            {
                _FormularEndpoint = new FormularEndpoint(this.ApiCallManager);
            }
            return _FormularEndpoint;
        }
    }
    /// <summary>
    /// The ContractEndpoint is built on demand and then reused.
    /// </summary>
    public ContractEndpoint ContractEndpoint
    {
        get
        {
            if (_ContractEndpoint == null)
            {
                _ContractEndpoint = new ContractEndpoint(this.ApiCallManager);
            }
            return _ContractEndpoint;
        }
    }

    /// <summary>
    /// The ClinicOAEndpoint is lazily created over the shared manager.
    /// </summary>
    public ClinicOAEndpoint ClinicOAEndpoint
    {
        get
        {
            if (_clinicOAEndpoint == null)
            {
                _clinicOAEndpoint = new ClinicOAEndpoint(this.ApiCallManager);
            }
            return _clinicOAEndpoint;
        }
    }
    /// <summary>
    /// The EmployeeOAAvailabilityEndpoint built here receives the factory's manager, so its
    /// availability reads and writes use the same HttpClient and BaseAddress as the other
    /// endpoints.
    /// </summary>
    public EmployeeOAAvailabilityEndpoint EmployeeOAAvailabilityEndpoint
    {
        get
        {
            if (_employeeOAAvailabilityEndpoint == null)
            {
                _employeeOAAvailabilityEndpoint = new EmployeeOAAvailabilityEndpoint(this.ApiCallManager);
            }
            return _employeeOAAvailabilityEndpoint;
        }
    }

    /// <summary>
    /// This is built on first read, and the ErrorLogEndpoint it returns posts error logs with the
    /// same client and base address as other requests.
    /// </summary>
    public ErrorLogEndpoint ErrorLogEndpoint
    {
        get
        {
            if (_errorLogEndpoint == null)
            {
                _errorLogEndpoint = new ErrorLogEndpoint(this.ApiCallManager); ;
            }
            return _errorLogEndpoint;
        }
    }
    /// <summary>
    /// The NoteEndpoint, last of the lazily cached endpoints, is built on first access.
    /// </summary>
    public NoteEndpoint NoteEndpoint
    {
        get
        {
            if (_noteEndpoint == null)
            {
                _noteEndpoint = new NoteEndpoint(this.ApiCallManager);
            }
            return _noteEndpoint;
        }
    }

}
