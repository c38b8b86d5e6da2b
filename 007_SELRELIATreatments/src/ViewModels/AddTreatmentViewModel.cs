/*
 * Drives the screen that creates or edits one treatment of a patient. It holds the Treatment, its
 * lines and a baseline copy from the server, keeps the lines split into a cost-estimate set and an
 * invoice set, and recomputes point values and totals through SharedData.CalculationsManager. The
 * constructor loads reference data and builds three child screens, of which the conductor keeps
 * one active: the positions tool box, the medical history tool box and the invoice tool box.
 * InitView must run after the view is loaded; it either reloads an existing treatment or inserts a
 * new one, then loads medical history and invoices. Writes go through _endpointFactory endpoints
 * and are mostly followed by TreatmentChanged, which reloads treatment, lines, invoices and
 * totals; SharedData.treatmentChangedSelfSource is raised before the screen's own writes so the
 * change callbacks near the end consume it once instead of reloading again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using Caliburn.Micro;
using System.Windows.Controls;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Treatments.Common;
using CalculationsService;
using PelleZo.Mapper;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Threading.Tasks;
using System.IO;
using Microsoft.IdentityModel.Tokens;

namespace SELRELIA.Treatments.ViewModels
{
    /// <summary>
    /// Conductor&lt;IScreen&gt;.Collection.OneActive keeps at most one child screen active; the
    /// ActivateItemAsync calls on ToolBoxVM, MHToolBoxVM and InvoiceBoxVM switch between them, and
    /// activating one deactivates the one shown before.
    /// </summary>
    public class AddTreatmentViewModel : Conductor<IScreen>.Collection.OneActive
    {
        #region Props

        /// <summary>
        /// Gateway to every server endpoint the screen calls; it is also handed to the child tool
        /// boxes and to the error dialogs built in the catch blocks.
        /// </summary>
        public EndpointFactory _endpointFactory;
        private Clinic _selectedClinic;
        private Treatment _Treatment;
        private Person _acceptor;
        /// <summary>
        /// The three status visibilities are set only by NewTreatment, which shows the first and
        /// collapses the other two.
        /// </summary>
        private Visibility _status1Visibility;
        private Visibility _status234Visibility;
        private Visibility _status5Visibility;
        private BindableCollection<TreatmentStatus> _treatmentStatusList;
        private TreatmentStatus _treatmentStatus;
        private BindableCollection<TreatmentLine> _treatmentLines;
        private BindableCollection<MedicalHistory> _MHLines;
        private ClinicAcceptorCompany _clinicAcceptorCompany;
        private MedicalHistory _selectedMHRecord;
        private AcceptorCompanyType _acceptorCompanyType;
        private List<Employee_Clinic> _Employee_Clinic;
        private List<Clinic_ArticleCatalog> _clinic_ArticleCatalog;
        private string _gender;
        private bool _child;
        private string _timeTo;
        private decimal _prepayment;
        private decimal _documentTotal;
        private Visibility _isPositionsVisible;
        /// <summary>
        /// Starts collapsed; the tool box switches below set this flag and IsPositionsVisible to
        /// opposite values.
        /// </summary>
        private Visibility _isInvoiceVisible = Visibility.Collapsed;
        /// <summary>
        /// Stays false until InitView has loaded or created the treatment; UpdatePointValue does
        /// nothing before that, so point values are not applied to a half-loaded screen.
        /// </summary>
        private bool isLoadingFinished;
        /// <summary>
        /// True while InitView loads an existing treatment; SelectedPractitionerChanged and
        /// UpdatePointValue skip their work then, so the stored practitioner and point value are
        /// not replaced by contract values during loading.
        /// </summary>
        private bool isLoadingExistingTreatment;
        /// <summary>
        /// Starts true, so PositionsActivated does nothing until something sets it to false;
        /// HideInvoiceToolBox and MedicalHistoryActivated do that.
        /// </summary>
        public bool IsPositionsActive = true;
        /// <summary>
        /// Grid selections of the invoice lines and of the cost-estimate lines; editing, deleting
        /// and invoicing read the list that matches the current TreatmentType.
        /// </summary>
        private List<TreatmentLine> _selectedPositions = new List<TreatmentLine>();
        private List<TreatmentLine> _selectedCEPositions = new List<TreatmentLine>();
        /// <summary>
        /// Both collections are projections of TreatmentLines rebuilt by FilterTreatmentLines; each
        /// rebuild replaces them with new objects, so changes made directly on them do not survive
        /// it.
        /// </summary>
        private BindableCollection<TreatmentLine> _treatmentLinesCE = new BindableCollection<TreatmentLine>();
        private BindableCollection<TreatmentLine> _treatmentLinesInvoice = new BindableCollection<TreatmentLine>();

        public TreatmentsToolBoxViewModel ToolBoxVM { get; set; }
        public InvoiceToolBoxViewModel InvoiceBoxVM { get; set; }
        public AddMedicalHistoryRecordViewModel MHToolBoxVM { get; set; }
        public event EventHandler TreatmentTabUnloadedEvent;
        /// <summary>
        /// True once LoadTitles has finished and the lines are loaded; for a new treatment the
        /// constructor marks the lines as loaded at once, so only the titles matter then.
        /// </summary>
        public bool IsWindowLoaded { get { return titlesLoaded && linesLoaded; } }
        public System.Windows.Media.SolidColorBrush BackgroundBrush
        {
            get { return _backgroundBrush; }
            set
            {
                _backgroundBrush = value;
                NotifyOfPropertyChange(() => BackgroundBrush);
            }
        }

        /// <summary>
        /// The path follows the process's current working directory at construction time; the
        /// setters below store a new path without raising a change notification.
        /// </summary>
        private string _imgChairSource = Directory.GetCurrentDirectory() + "\\Images\\Chair.jpg";
        public string ImgChairSource
        {
            get => _imgChairSource;
            set => _imgChairSource = value;
        }
        private string _imgTSSource = Directory.GetCurrentDirectory() + "\\Images\\TS.jpg";
        public string ImgTSSource
        {
            get => _imgTSSource;
            set => _imgTSSource = value;
        }

        public Person Person
        {
            get { return _person; }
            set
            {
                _person = value;
                NotifyOfPropertyChange(() => Person);
            }
        }

        public string Gender
        {
            get { return _gender; }
            set
            {
                _gender = value;
                NotifyOfPropertyChange(() => Gender);
            }
        }
        public bool Child
        {
            get { return _child; }
            set
            {
                _child = value;
                NotifyOfPropertyChange(() => Child);
            }
        }
        /// <summary>
        /// Making this visible also clears SelectedMHRecord, so a medical history selection does
        /// not survive a tool box switch; ActivatePositionsToobox and MedicalHistoryActivated make
        /// it visible.
        /// </summary>
        public Visibility IsInvoiceVisible
        {
            get { return _isInvoiceVisible; }
            set
            {
                _isInvoiceVisible = value;
                if (_isInvoiceVisible == Visibility.Visible)
                {
                    SelectedMHRecord = null;
                }
                NotifyOfPropertyChange(() => IsInvoiceVisible);
            }
        }
        /// <summary>
        /// Making this visible clears SelectedMHRecord as well; ActivateInvoicesToolbox and
        /// AddTreatmentLineToInvoice make it visible.
        /// </summary>
        public Visibility IsPositionsVisible
        {
            get { return _isPositionsVisible; }
            set
            {
                _isPositionsVisible = value;
                if (_isPositionsVisible == Visibility.Visible)
                {
                    SelectedMHRecord = null;
                }
                NotifyOfPropertyChange(() => IsPositionsVisible);
            }
        }
        private BindableCollection<ClinicMHCategory> _MHCategories;
        public BindableCollection<ClinicMHCategory> MHCategories
        {
            get { return _MHCategories; }
            set
            {
                _MHCategories = value;
                NotifyOfPropertyChange(() => MHCategories);
            }
        }
        public Enums.TreatmentStatuses TreatStatuses;
        public TreatmentStatusGroups treatmentStatusGroups;
        private bool _isTreatmentInWork;
        public bool IsTreatmentInWork
        {
            get { return _isTreatmentInWork; }
            set
            {
                _isTreatmentInWork = value;
                NotifyOfPropertyChange(() => IsTreatmentInWork);
            }
        }
        /// <summary>
        /// True when TreatmentLines is null or empty, through the IsNullOrEmpty collection
        /// extension; since it depends on that collection, the TreatmentLines setter raises the
        /// change for it, while in-place Add or Remove does not.
        /// </summary>
        public bool IsCatalogEnabled { get { return TreatmentLines.IsNullOrEmpty(); } }
        public enum Mode { New, Edit }
        /// <summary>
        /// Defaults to Edit; NewTreatment switches to New, and SaveTreatment,
        /// AskOptionsCreateInvoice and OpenSelectedInvoice switch back to Edit.
        /// SetNewTreatmentCEStatus reads it to decide the initial status id.
        /// </summary>
        public Mode mode = Mode.Edit;
        public enum SavingState { Saved, Unsaved }
        /// <summary>
        /// Set to Saved by SaveTreatment before its server write and by TreatmentModified; reset to
        /// Unsaved when a save fails and when a treatment is opened or created.
        /// </summary>
        public SavingState savingState = SavingState.Unsaved;
        public decimal Prepayment
        {
            get { return _prepayment; }
            set
            {
                _prepayment = value;
                NotifyOfPropertyChange(() => Prepayment);
            }
        }
        public decimal DocumentTotal
        {
            get { return _documentTotal; }
            set
            {
                _documentTotal = value;
                NotifyOfPropertyChange(() => DocumentTotal);
            }
        }
        public List<TreatmentLine> SelectedPositions
        {
            get { return _selectedPositions; }
            set
            {
                _selectedPositions = value;
                NotifyOfPropertyChange(() => SelectedPositions);
            }
        }
        public List<TreatmentLine> SelectedCEPositions
        {
            get { return _selectedCEPositions; }
            set
            {
                _selectedCEPositions = value;
                NotifyOfPropertyChange(() => SelectedCEPositions);
            }
        }
        private CalculationsService.CalcModel.TreatmentTotals _treatmentTotals;
        /// <summary>
        /// titlesLoaded and linesLoaded feed IsWindowLoaded. practitionerPointValues holds the
        /// contract point values of the selected practitioner and stays null until
        /// SelectedPractitionerChanged loads them, which GetPointValue tolerates through its
        /// null-conditional lookup.
        /// </summary>
        bool titlesLoaded = false;
        bool linesLoaded = false;
        List<PractitionerPointValue> practitionerPointValues;

        public List<Clinic_ArticleCatalog> Clinic_ArticleCatalogs
        {
            get { return _clinic_ArticleCatalog; }
            set
            {
                _clinic_ArticleCatalog = value;
                NotifyOfPropertyChange(() => Clinic_ArticleCatalogs);
            }
        }
        public List<Employee_Clinic> Employee_Clinic
        {
            get { return _Employee_Clinic; }
            set
            {
                _Employee_Clinic = value;
                NotifyOfPropertyChange(() => Employee_Clinic);
            }
        }

        private BindableCollection<Employee> _practitioners;
        public string TimeFrom { get { return _timeFrom; } set { _timeFrom = value; NotifyOfPropertyChange(() => TimeFrom); } }
        public string TimeTo { get { return _timeTo; } set { _timeTo = value; NotifyOfPropertyChange(() => TimeTo); } }

        private int _MHRowSpan;
        private int _PosRowSpan;
        private int _MHRow;
        private int _MHColumn;
        private int _PosRow;
        private int _PosColumn;
        private int _TSColumnSpan;
        private Visibility _TRVis;
        private Visibility _RemarksVis;
        private Visibility _MHVis;
        private Visibility _PosVis;
        private int _MHTitleRow;
        private int _PosZIndex;
        private int _MHZIndex;
        private Thickness _PosMargin;

        private Visibility _MHVisTable;
        private Visibility _MHVisButtons;
        private Visibility _BtnMHArrowRVis;
        private Visibility _BtnMHArrowLVis;
        private Visibility _BtnMHArrowDVis;
        private Visibility _BtnMHArrowUVis;

        private BindableCollection<TariffMode> _tariffModes;
        private BindableCollection<TariffType> _tariffTypes;
        private BindableCollection<ArticleCatalog> _articleCatalogs;
        private BindableCollection<ArticleCatalog> _activeArticleCatalogs;
        private TariffMode _selectedTarifMode;
        private Employee _selectedPractitioner;
        private DateTime _selectedDate;
        private ArticleCatalog _selectedCatalog;
        private BindableCollection<ClinicTreatmentTitle> _treatmentTitles;

        private Treatment _TreatmentCopy;

        private string _timeFrom;

        public Visibility Status1Visibility { get { return _status1Visibility; } set { _status1Visibility = value; NotifyOfPropertyChange(() => Status1Visibility); } }
        public Visibility Status5Visibility { get { return _status5Visibility; } set { _status5Visibility = value; NotifyOfPropertyChange(() => Status5Visibility); } }
        public Visibility Status234Visibility { get { return _status234Visibility; } set { _status234Visibility = value; NotifyOfPropertyChange(() => Status234Visibility); } }

        private Person _person;
        public TreatmentStatus TreatmentStatus
        {
            get { return _treatmentStatus; }
            set
            {
                _treatmentStatus = value;
                NotifyOfPropertyChange(() => TreatmentStatus);
            }
        }

        public CostEstimateStatus CostEstimateStatus
        {
            get { return _costEstimateStatus; }
            set
            {
                _costEstimateStatus = value;
                NotifyOfPropertyChange(() => CostEstimateStatus);
            }
        }

        private CostEstimateStatus _costEstimateStatus;

        private BindableCollection<CostEstimateStatus> _costEstimateStatusList;

        public MedicalHistory SelectedMHRecord
        {
            get { return _selectedMHRecord; }
            set
            {
                _selectedMHRecord = value;
                NotifyOfPropertyChange(() => SelectedMHRecord);
            }
        }

        private System.Windows.Media.SolidColorBrush _backgroundBrush;

        public AcceptorCompanyType AcceptorCompanyType
        {
            get { return _acceptorCompanyType; }
            set
            {
                _acceptorCompanyType = value;
                NotifyOfPropertyChange(() => AcceptorCompanyType);
            }
        }

        public ClinicAcceptorCompany ClinicAcceptorCompany
        {
            get { return _clinicAcceptorCompany; }
            set
            {
                _clinicAcceptorCompany = value;
                NotifyOfPropertyChange(() => ClinicAcceptorCompany);
            }
        }

        public bool IsMHToolBoxActive;

        public BindableCollection<MedicalHistory> MHLines
        {
            get { return _MHLines; }
            set
            {
                _MHLines = value;
                NotifyOfPropertyChange(() => MHLines);
            }
        }

        public Clinic SelectedClinic
        {
            get { return _selectedClinic; }
            set
            {
                _selectedClinic = value;
                NotifyOfPropertyChange(() => SelectedClinic);
            }
        }

        /// <summary>
        /// ToolBoxVM can still be null here because LoadBasicData, started from the constructor
        /// before the tool boxes exist, sets the first tariff mode; only a non-null mode is
        /// forwarded to the tool box.
        /// </summary>
        public TariffMode SelectedTarifMode
        {
            get { return _selectedTarifMode; }
            set
            {
                _selectedTarifMode = value;
                if (_selectedTarifMode != null)
                {
                    if (ToolBoxVM is not null)
                    {
                        ToolBoxVM.TreatmentTarifModeChanged(this._selectedTarifMode.IdTariffMode);
                    }
                }
                NotifyOfPropertyChange(() => SelectedTarifMode);
            }
        }

        /// <summary>
        /// Both tool boxes are called without a null check, so a non-null practitioner may only be
        /// assigned after the constructor has created them. Assigning here does not reload point
        /// values; SelectedPractitionerChanged does that separately.
        /// </summary>
        public Employee SelectedPractitioner
        {
            get { return _selectedPractitioner; }
            set
            {
                _selectedPractitioner = value;
                if (_selectedPractitioner != null)
                {
                    MHToolBoxVM.TreatmentPractitionerChanged(this._selectedPractitioner.IdEmployee);
                    ToolBoxVM.TreatmentPractitionerChanged(this._selectedPractitioner.IdEmployee);
                }
                NotifyOfPropertyChange(() => SelectedPractitioner);
            }
        }

        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                _selectedDate = value;
                NotifyOfPropertyChange(() => SelectedDate);
            }
        }

        /// <summary>
        /// Passes the catalog together with the clinic's catalog links to the positions tool box; a
        /// null catalog is stored but not forwarded. The treatment's IdArticleCatalog is changed in
        /// SelectedCatalogChanged and SaveTreatment, not here.
        /// </summary>
        public ArticleCatalog SelectedCatalog
        {
            get { return _selectedCatalog; }
            set
            {
                _selectedCatalog = value;
                if (_selectedCatalog != null)
                {
                    ToolBoxVM?.SetActiveCatalog(SelectedCatalog, _clinic_ArticleCatalog);
                }
                NotifyOfPropertyChange(() => SelectedCatalog);
            }
        }

        public Person Acceptor
        {
            get { return _acceptor; }
            set
            {
                _acceptor = value;
                NotifyOfPropertyChange(() => Acceptor);
            }
        }

        public Treatment Treatment
        {
            get { return _Treatment; }
            set
            {
                _Treatment = value;
                NotifyOfPropertyChange(() => Treatment);
            }
        }

        public CalculationsService.CalcModel.TreatmentTotals TreatmentTotals
        {
            get { return _treatmentTotals; }
            set
            {
                _treatmentTotals = value;
                NotifyOfPropertyChange(() => TreatmentTotals);
            }
        }

        public Treatment TreatmentCopy
        {
            get => _TreatmentCopy;
            set
            {
                _TreatmentCopy = value;
                NotifyOfPropertyChange(() => TreatmentCopy);
            }
        }

        /// <summary>
        /// Assigning a new collection rebuilds TreatmentLinesCE and TreatmentLinesInvoice and
        /// refreshes IsCatalogEnabled; the value must not be null because FilterTreatmentLines
        /// enumerates it. In-place changes do none of this, which is why AddTreatmentLine and
        /// DeleteTreatmentLine call FilterTreatmentLines themselves and other paths reassign a
        /// resorted collection.
        /// </summary>
        public BindableCollection<TreatmentLine> TreatmentLines
        {
            get => _treatmentLines;
            set
            {
                _treatmentLines = value;
                FilterTreatmentLines();
                NotifyOfPropertyChange(() => TreatmentLines);
                NotifyOfPropertyChange(() => IsCatalogEnabled);
            }
        }

        public BindableCollection<TreatmentLine> TreatmentLinesCE
        {
            get => _treatmentLinesCE;
            set
            {
                _treatmentLinesCE = value;
                NotifyOfPropertyChange(() => TreatmentLinesCE);
            }
        }

        public BindableCollection<TreatmentLine> TreatmentLinesInvoice
        {
            get => _treatmentLinesInvoice;
            set
            {
                _treatmentLinesInvoice = value;
                NotifyOfPropertyChange(() => TreatmentLinesInvoice);
            }
        }

        /// <summary>
        /// The lines as last read from the server, sorted by descending OrderNo;
        /// IsTreatmentModified compares the current collection against it element by element in
        /// order, so a mere reordering of TreatmentLines already counts as a change.
        /// </summary>
        private List<TreatmentLine> _treatmentLinesOriginal;

        public BindableCollection<Employee> Practitioners
        {
            get => _practitioners;
            set
            {
                _practitioners = value;
                NotifyOfPropertyChange(() => Practitioners);
            }
        }

        public BindableCollection<TreatmentStatus> TreatmentStatusList
        {
            get { return _treatmentStatusList; }
            set
            {
                _treatmentStatusList = value;
                NotifyOfPropertyChange(() => TreatmentStatusList);
            }
        }

        public BindableCollection<CostEstimateStatus> CostEstimateStatusList
        {
            get { return _costEstimateStatusList; }
            set
            {
                _costEstimateStatusList = value;
                NotifyOfPropertyChange(() => CostEstimateStatusList);
            }
        }

        public BindableCollection<TariffMode> TariffModes
        {
            get => _tariffModes;
            set
            {
                _tariffModes = value;
                NotifyOfPropertyChange(() => TariffModes);
            }
        }

        public BindableCollection<TariffType> TariffTypes
        {
            get => _tariffTypes;
            set
            {
                _tariffTypes = value;
                NotifyOfPropertyChange(() => TariffTypes);
            }
        }

        public BindableCollection<ArticleCatalog> ArticleCatalogs
        {
            get => _articleCatalogs;
            set
            {
                _articleCatalogs = value;
                NotifyOfPropertyChange(() => ArticleCatalogs);
            }
        }

        public BindableCollection<ArticleCatalog> ActiveArticleCatalogs
        {
            get => _activeArticleCatalogs;
            set
            {
                _activeArticleCatalogs = value;
                NotifyOfPropertyChange(() => ActiveArticleCatalogs);
            }
        }

        public BindableCollection<ClinicTreatmentTitle> TreatmentTitles
        {
            get => _treatmentTitles;
            set
            {
                _treatmentTitles = value;
                NotifyOfPropertyChange(() => TreatmentTitles);
            }
        }

        public Visibility TRVis { get { return _TRVis; } set { _TRVis = value; NotifyOfPropertyChange(() => TRVis); } }
        public Visibility BtnMHArrowRVis { get { return _BtnMHArrowRVis; } set { _BtnMHArrowRVis = value; NotifyOfPropertyChange(() => BtnMHArrowRVis); } }
        public Visibility BtnMHArrowLVis { get { return _BtnMHArrowLVis; } set { _BtnMHArrowLVis = value; NotifyOfPropertyChange(() => BtnMHArrowLVis); } }
        public Visibility BtnMHArrowDVis { get { return _BtnMHArrowDVis; } set { _BtnMHArrowDVis = value; NotifyOfPropertyChange(() => BtnMHArrowDVis); } }
        public Visibility BtnMHArrowUVis { get { return _BtnMHArrowUVis; } set { _BtnMHArrowUVis = value; NotifyOfPropertyChange(() => BtnMHArrowUVis); } }
        public Visibility RemarksVis { get { return _RemarksVis; } set { _RemarksVis = value; NotifyOfPropertyChange(() => RemarksVis); } }
        public Visibility MHVis { get { return _MHVis; } set { _MHVis = value; NotifyOfPropertyChange(() => MHVis); } }
        public Visibility MHVisTable { get { return _MHVisTable; } set { _MHVisTable = value; NotifyOfPropertyChange(() => MHVisTable); } }
        public Visibility MHVisButtons { get { return _MHVisButtons; } set { _MHVisButtons = value; NotifyOfPropertyChange(() => MHVisButtons); } }
        public Visibility PosVis { get { return _PosVis; } set { _PosVis = value; NotifyOfPropertyChange(() => PosVis); } }
        public int MHRowSpan { get { return _MHRowSpan; } set { _MHRowSpan = value; NotifyOfPropertyChange(() => MHRowSpan); } }
        public int MHRow { get { return _MHRow; } set { _MHRow = value; NotifyOfPropertyChange(() => MHRow); } }
        public int MHTitleRow { get { return _MHTitleRow; } set { _MHTitleRow = value; NotifyOfPropertyChange(() => MHTitleRow); } }
        public int MHColumn { get { return _MHColumn; } set { _MHColumn = value; NotifyOfPropertyChange(() => MHColumn); } }
        public int PosZIndex { get { return _PosZIndex; } set { _PosZIndex = value; NotifyOfPropertyChange(() => PosZIndex); } }
        public int MHZIndex { get { return _MHZIndex; } set { _MHZIndex = value; NotifyOfPropertyChange(() => MHZIndex); } }
        public Thickness PosMargin { get { return _PosMargin; } set { _PosMargin = value; NotifyOfPropertyChange(() => PosMargin); } }
        public int PosRowSpan { get { return _PosRowSpan; } set { _PosRowSpan = value; NotifyOfPropertyChange(() => PosRowSpan); } }
        public int PosRow { get { return _PosRow; } set { _PosRow = value; NotifyOfPropertyChange(() => PosRow); } }
        public int PosColumn { get { return _PosColumn; } set { _PosColumn = value; NotifyOfPropertyChange(() => PosColumn); } }
        public int TSColumnSpan { get { return _TSColumnSpan; } set { _TSColumnSpan = value; NotifyOfPropertyChange(() => TSColumnSpan); } }

        #endregion

        #region Init
        /// <summary>
        /// LoadBasicData is started without being awaited, so reference data may still be arriving
        /// while the rest runs. For an existing treatment the line load is also started without
        /// await and the total is computed at once from whatever invoice lines are present then;
        /// EditExistingTreatment later repeats both with awaits. The child view models are created
        /// afterwards, which is why setters reached from LoadBasicData check ToolBoxVM for null.
        /// </summary>
        public AddTreatmentViewModel(EndpointFactory endpointFactory, Clinic selectedClinic, Treatment selectedTreatment, BindableCollection<Employee> practitioners, CalculationsService.ICalculationsManager calculationsManager, string idEmployeeFromAppointment = "", DateTime? appointmentDate = null)
        {
            _endpointFactory = endpointFactory;
            this.SelectedClinic = selectedClinic;
            this.Treatment = selectedTreatment;
            _idEmployeeFromAppointment = idEmployeeFromAppointment;
            _appointmentDate = appointmentDate;

            LoadBasicData();

            if (this.Treatment != null)
            {
                LoadTreatmentLinesFromDB();
                CalculateTreatmentTotal();
            }
            else
            {
                // With no treatment there are no lines to wait for, so IsWindowLoaded then depends
                // only on the titles.
                linesLoaded = true;
            }

            MHToolBoxVM = new AddMedicalHistoryRecordViewModel(_endpointFactory, appointmentDate);
            ToolBoxVM = new TreatmentsToolBoxViewModel(_endpointFactory, calculationsManager, this, appointmentDate);
            // The invoice tool box receives the catalog and brush current at this moment; later
            // catalog changes reach it through SelectedCatalogChanged, which calls UpdateCatalog.
            InvoiceBoxVM = new InvoiceToolBoxViewModel(_endpointFactory, SelectedCatalog, BackgroundBrush);
            // Line removal, invoice deletion, hiding and invoice creation requested in the invoice
            // tool box are carried out here, where the treatment lines and the reload logic live.
            InvoiceBoxVM.RemoveTreatmentLineCliked += TreatmentLineRemovedFromInvoice;
            InvoiceBoxVM.DeleteInvoiceClicked += DeleteSelectedInvoiceEventHandler;
            InvoiceBoxVM.HideInvoiceToolBoxClicked += HideInvoiceToolBox;
            InvoiceBoxVM.CreateNewInvoiceClicked += CreateNewEvoiceEventHandler;
            // The async lambda lets the event await line insertion and total recalculation;
            // exceptions are caught inside ToolBoxVM_TreatmentLineCreated.
            ToolBoxVM.TreatmentLineCreated += async (object s, List<TreatmentLine> m) => await ToolBoxVM_TreatmentLineCreated(s, m);
            // Gives the positions tool box the catalog chosen by LoadBasicData if it is already
            // set, since the catalog setter skipped the tool box while it did not exist.
            ToolBoxVM.SetActiveCatalog(SelectedCatalog, _clinic_ArticleCatalog);
            // Starts in the default layout with both the medical history and the positions panels
            // shown; ButtonMHUpClick and ButtonMHDownClick move between the layouts from there.
            CollapseMHAndPos();
        }

        /// <summary>
        /// Returns full years since Person.Birthday, or -1 when no birthday is set; Person must not
        /// be null. The year difference drops by one while this year's birthday is still ahead:
        /// year difference 14, same month, today's day earlier than the birth day gives 13; a later
        /// month or the same day keeps 14.
        /// </summary>
        public int GetAge()
        {
            int age = -1;
            if (Person.Birthday.HasValue)
            {
                DateTime birthday = Person.Birthday.Value;
                DateTime today = DateTime.Now;
                age = today.Year - birthday.Year;
                if (today.Month < birthday.Month || today.Month == birthday.Month && today.Day < birthday.Day)
                {
                    age--;
                }
            }
            return age;
        }

        /// <summary>
        /// Both come from the appointment that opened the screen, if any: the date becomes DateFrom
        /// and DateTo of a new treatment and is also passed to the tool boxes, and the employee id
        /// overrides the default practitioner in NewTreatment and SetData.
        /// </summary>
        private readonly string _idEmployeeFromAppointment;
        private readonly DateTime? _appointmentDate;

        /// <summary>
        /// view initialisation after view is loaded.
        /// </summary>
        public async Task InitView(Treatment selectedTreatment, Person person, bool isCostEstimate)
        {
            // Person is set first because NewTreatment, SetGender and GetAge read it. The
            // existing-treatment flag stays true until the end so reloading and restoring the
            // selections keeps the stored point value. isLoadingFinished is set before
            // SelectedPractitionerChanged so that for a new treatment the practitioner's contract
            // point value is applied; for an existing one that call returns without work. Any
            // failure shows an error dialog and leaves the flags as they were at that point.
            try
            {
                Person = person;
                // Resets the shared marker so a value left over from another write does not
                // swallow the next change notification for this screen.
                SharedData.treatmentChangedSelfSource = false;
                if (selectedTreatment != null)
                {
                    isLoadingExistingTreatment = true;
                    // TreatmentChanged reloads the treatment from the server by id and fills
                    // lines, invoices and totals before EditExistingTreatment restores the
                    // selections.
                    Treatment = selectedTreatment;
                    await TreatmentChanged();
                    MHToolBoxVM.IdTreatment = Treatment.IdTreatment;
                    SetTreatmentCEStatus();
                    // Clears the tool box's current invoice so the ReloadInvoices call in
                    // ActivateToolBoxAtStart has no earlier selection to fall back to.
                    InvoiceBoxVM.Invoice = null;
                    await EditExistingTreatment(Treatment);
                }
                else
                {
                    await NewTreatment(isCostEstimate);
                }

                ToolBoxVM.SetAddingNew();

                SetGender();
                // Child is true only for a known age from 0 to 17: age 17 gives true, 18 gives
                // false, and the -1 returned for a missing birthday gives false.
                Child = GetAge() >= 18 || GetAge() < 0 ? false : true;
                isLoadingFinished = true;
                SelectedPractitionerChanged();
                // Runs after MHToolBoxVM.IdTreatment has been set on both paths, so the medical
                // history tool box knows the treatment when it receives the person.
                await LoadMH(person);

                await ActivateToolBoxAtStart();
                isLoadingExistingTreatment = false;
            }
            catch (Exception ex)
            {
                ErrorView _errorView = new ErrorView();
                ErrorViewModel _errorViewModel = new ErrorViewModel(_endpointFactory, "Fehler", "Fehler beim Initialisieren des Fensters „Behandlung hinzufügen“!", ex);
                ViewModelBinder.Bind(_errorViewModel, _errorView, null);
                _errorView.ShowDialog();
            }
        }
        /// <summary>
        /// Builds the label from a resource prefix plus the gender name for ids 1, 2 and 3; any
        /// other id, a null IdGender or a null Person leaves only the prefix.
        /// </summary>
        private void SetGender()
        {
            Gender = Translations.Resources.sex + ": ";
            if (Person?.IdGender != null)
            {
                Gender += Person.IdGender switch
                {
                    1 => Translations.Resources.genderM,
                    2 => Translations.Resources.genderF,
                    3 => Translations.Resources.genderD,
                    _ => string.Empty
                };
            }
        }
        /// <summary>
        /// Restores the selections from the stored ids. First throws when the stored tariff mode is
        /// not among the points-based TariffModes, and that exception leaves through InitView's
        /// catch. The catalog is looked up among all catalogs rather than only the active ones, so
        /// a treatment on a deactivated catalog still shows it.
        /// </summary>
        public async Task EditExistingTreatment(Treatment selectedTreatment)
        {
            mode = Mode.Edit;

            SelectedTarifMode = TariffModes.Where(t => t.IdTariffMode == selectedTreatment.IdTariffMode).First();
            try
            {
                SelectedCatalog = ArticleCatalogs.Where(t => t.IdArticleCatalog == selectedTreatment.IdArticleCatalog).FirstOrDefault();
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }
            // Practitioners holds only active practitioners; when the stored one is not among them
            // the selection stays null and InactivePractitionerOccured fetches the employee by id
            // only to show a warning with the name.
            SelectedPractitioner = Practitioners.Where(p => p.IdEmployee == selectedTreatment.IdEmployee).FirstOrDefault();

            if (SelectedPractitioner == null)
            {
                await InactivePractitionerOccured(selectedTreatment.IdEmployee);
            }

            savingState = SavingState.Unsaved;
            // The clone is taken before the recalculation, so it keeps the total as stored.
            // CalculateTreatmentTotal then writes the computed total into Treatment; when the
            // argument is that same object, as in InitView, the comparison below shows both values
            // whenever they differ.
            TreatmentCopy = selectedTreatment.Clone();
            await LoadTreatmentLinesFromDB();
            CalculateTreatmentTotal();
            // Hands the stored point value to the positions tool box unchanged; UpdatePointValue
            // is not used here because it would look up contract values.
            ToolBoxVM.SetPointValue(Treatment.PointValue);

            if (TreatmentCopy.Total != selectedTreatment.Total)
            {
                DisplayInfoHelper.ShowShortInfoMessage($"{Translations.Resources.differenceOriginalTreatmentTotal} {selectedTreatment.Total} {Translations.Resources.calculated} {TreatmentCopy.Total}", true, CommonViews.Common.InfoType.Warning);
            }
        }

        /// <summary>
        /// Only informs: the treatment keeps the inactive employee's id and the practitioner
        /// selection stays empty.
        /// </summary>
        public async Task InactivePractitionerOccured(string IdEmployee)
        {
            Employee practitioner = await _endpointFactory.PractitionerEndpoint.GetPractitionerById(IdEmployee);
            DisplayInfoHelper.ShowShortInfoMessage($"{Translations.Resources.practitioner} {practitioner.FirstName} {practitioner.LastName} {Translations.Resources.currentlyInactive}", true, CommonViews.Common.InfoType.Warning);
        }
        public void InitMhCategories(BindableCollection<ClinicMHCategory> mhCategories)
        {
            MHCategories = mhCategories;
        }

        public void SetAcceptor(Person p)
        {
            Acceptor = p;
        }

        #endregion Init

        #region Treatment

        /// <summary>
        /// Builds a treatment with defaults and inserts it right away, so the screen works on a
        /// treatment that has a server id. The defaults need at least one entry in TariffModes and
        /// ActiveArticleCatalogs and, without an appointment employee, in
        /// SharedData.ActivePractitioners, since index 0 and First throw on empty lists. Person
        /// must already be set.
        /// </summary>
        public async Task NewTreatment(bool isCostEstimate)
        {
            mode = Mode.New;
            savingState = SavingState.Unsaved;

            Status1Visibility = Visibility.Visible;
            Status234Visibility = Visibility.Collapsed;
            Status5Visibility = Visibility.Collapsed;

            Treatment = new Treatment();
            Treatment.IsCostEstimate = isCostEstimate;
            // mode was just set to New, so this assigns the initial status id 1;
            // SetTreatmentCEStatus after the insert resolves the matching status object.
            SetNewTreatmentCEStatus();
            Treatment.IdTariffMode = TariffModes[0].IdTariffMode;
            Treatment.DateFrom = _appointmentDate ?? DateTime.Today;
            Treatment.DateTo = _appointmentDate ?? DateTime.Today;
            Treatment.CreationDate = DateTime.Now;
            Treatment.IdTariffType = (int)Enums.TarifType.PraxisTariff;
            Treatment.TreatmentTitle = "";
            Treatment.Remarks = "";
            Treatment.PointValue = 0;
            Treatment.IdPerson = Person.IdPerson;
            // The clinic comes from SharedData.SelectedClinic, not from the SelectedClinic passed
            // to the constructor.
            Treatment.IdClinic = SharedData.SelectedClinic.IdClinic;
            Treatment.IdArticleCatalog = ActiveArticleCatalogs.First().IdArticleCatalog;
            Treatment.IdEmployee = string.IsNullOrEmpty(_idEmployeeFromAppointment) ? SharedData.ActivePractitioners.First().IdEmployee : _idEmployeeFromAppointment;
            // The treatment returned by the insert replaces the local object and brings the
            // server-assigned IdTreatment used by the medical history tool box and by every later
            // call.
            Treatment = await _endpointFactory.TreatmentEndpoint.InsertTreatment(Treatment);
            //end create a new treatment
            SetTreatmentCEStatus();
            // Baseline for IsTreatmentModified, taken from the inserted state.
            TreatmentCopy = Treatment.Clone();
            MHToolBoxVM.IdTreatment = Treatment.IdTreatment;
            SetData();
        }

        /// <summary>
        /// Resets the per-treatment collections and picks defaults: the appointment's employee if
        /// one was given, else the first practitioner whose IdEmployeeFunction equals
        /// EmployeeFunction.Dentist, else the first practitioner at all; an appointment id not
        /// among active practitioners leaves the selection null. Assigning TreatmentLines also
        /// empties both filtered views. The totals object is replaced by an empty one instead of
        /// being recalculated.
        /// </summary>
        public void SetData()
        {
            MHLines = new BindableCollection<MedicalHistory>();

            TreatmentLines = new BindableCollection<TreatmentLine>();

            if (!string.IsNullOrEmpty(_idEmployeeFromAppointment))
            {
                SelectedPractitioner = Practitioners
                    .Where(p => p.IdEmployee == _idEmployeeFromAppointment).FirstOrDefault();
            }
            else
            {
                var defaultPractitioners = Practitioners.Where(p => p.IdEmployeeFunction == (int)Enums.EmployeeFunction.Dentist);
                SelectedPractitioner = defaultPractitioners.Any() ? defaultPractitioners.FirstOrDefault() : Practitioners.FirstOrDefault();
            }

            SelectedCatalog = ActiveArticleCatalogs.FirstOrDefault();

            TreatmentTotals = new CalculationsService.CalcModel.TreatmentTotals();
            Prepayment = 0;
            DocumentTotal = 0;
        }
        /// <summary>
        /// Drops the references to treatment, copy, patient, acceptor and company; lines,
        /// selections and medical history are left as they are.
        /// </summary>
        public void Clear()
        {
            Treatment = null;
            TreatmentCopy = null;
            Person = null;
            Acceptor = null;
            ClinicAcceptorCompany = null;
        }

        /// <summary>
        /// Replaces both the baseline list and TreatmentLines with the server's lines, highest
        /// OrderNo first; the setter then rebuilds the filtered views. Treatment must be set, since
        /// the query is made for it. TimeFrom and TimeTo are formatted as day.month.year only when
        /// lines exist, otherwise they keep their earlier text. On failure the error is shown,
        /// nothing is rethrown and linesLoaded stays as it was.
        /// </summary>
        public async Task LoadTreatmentLinesFromDB()
        {
            try
            {
                _treatmentLinesOriginal = await _endpointFactory.TreatmentEndpoint.GetTreatmentLinesExtended(Treatment);
                _treatmentLinesOriginal = _treatmentLinesOriginal.OrderByDescending(t => t.OrderNo).ToList();
                // TreatmentLines starts with the same line objects as the baseline, so lines left
                // untouched compare equal in IsTreatmentModified.
                TreatmentLines = new BindableCollection<TreatmentLine>(_treatmentLinesOriginal);
                if (TreatmentLines != null && TreatmentLines.Any())
                {
                    TimeFrom = Treatment.DateFrom?.ToString("dd.MM.yyyy");
                    TimeTo = Treatment.DateTo?.ToString("dd.MM.yyyy");
                }
                linesLoaded = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Fetches the full line list only to count it; AreThereUnsavedTreatmentLines compares that
        /// count with the local collection.
        /// </summary>
        public async Task<int> LoadTreatmentLinesCountFromDB()
        {
            var count1 = await _endpointFactory.TreatmentEndpoint.GetTreatmentLinesExtended(Treatment);
            return count1.Count;
        }

        #endregion Treatment
        #region Load Basic Data
        /// <summary>
        /// Being async void, it cannot be awaited by the constructor, and errors from its steps are
        /// shown through ExceptionHelper rather than reaching the caller. ArticleCatalogs must be
        /// filled before FilterArticleCatalogs, which maps the clinic's catalog links onto it. The
        /// final selections take the first points-based tariff mode and the first active main
        /// catalog, or null when those lists are empty.
        /// </summary>
        public async void LoadBasicData()
        {
            try
            {
                ArticleCatalogs = new BindableCollection<ArticleCatalog>(SharedData.ArticleCatalogs);

                await FilterArticleCatalogs();

                LoadPractitioners();

                TariffModes = new BindableCollection<TariffMode>(SharedData.TariffModes.Where(tm => tm.IdPriceType == (int)Enums.PriceType.Points));

                // LoadTitles returns a task that is not awaited here; it handles its own errors
                // and sets titlesLoaded when it finishes.
                LoadTitles();

                TreatmentStatusList = new BindableCollection<TreatmentStatus>(SharedData.TreatmentStatuses);

                CostEstimateStatusList = new BindableCollection<CostEstimateStatus>(SharedData.CostEstimateStatuses);

                SelectedDate = DateTime.Today;

                SelectedTarifMode = TariffModes.FirstOrDefault();

                SelectedCatalog = ActiveArticleCatalogs.FirstOrDefault();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }


        /// <summary>
        /// Loads the clinic's treatment titles sorted by name; titlesLoaded is set only on success,
        /// so IsWindowLoaded stays false after a failure.
        /// </summary>
        public async Task LoadTitles()
        {
            try
            {
                var titles = await _endpointFactory.ClinicTreatmentTitleEndpoint.GetAllByIdClinic(SharedData.SelectedClinic.IdClinic);
                TreatmentTitles = new BindableCollection<ClinicTreatmentTitle>(titles.OrderBy(t => t.Name));
                titlesLoaded = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Contains no await, so it completes synchronously; it copies the active practitioners
        /// from SharedData sorted by ShortName.
        /// </summary>
        public async Task LoadPractitioners()
        {
            try
            {
                Practitioners = new BindableCollection<Employee>(SharedData.ActivePractitioners.OrderBy(p => p.ShortName));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// filter catalogs on the clinic level
        /// </summary>
        public async Task FilterArticleCatalogs()
        {
            // Each active link between the clinic and a catalog is resolved to the full catalog in
            // ArticleCatalogs; First throws when a link names a catalog absent from that list.
            // Only catalogs that are Active and IsMain remain, in link order. Example: links to A,
            // B and C where B is inactive and C is not main leave only A.
            Clinic_ArticleCatalogs = await _endpointFactory.ClinicEndpoint.GetActiveClinicArticleCatalogByClinicId(SharedData.SelectedClinic.IdClinic);
            IEnumerable<ArticleCatalog> selectedCatalogs = Clinic_ArticleCatalogs.Select(c => ArticleCatalogs.First(a => a.IdArticleCatalog == c.IdArticleCatalog));
            ActiveArticleCatalogs = new BindableCollection<ArticleCatalog>(selectedCatalogs.Where(c => c.Active && c.IsMain));
        }

        #endregion

        #region Serialization Deserialization
        /// <summary>
        /// Writes the object with DataContractJsonSerializer into memory and decodes the bytes with
        /// Encoding.Default. IsTreatmentModified puts both sides through this same path, so objects
        /// with equal serialized members give equal strings.
        /// </summary>
        public string Serialize(object obj)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
            using (MemoryStream ms = new MemoryStream())
            {
                serializer.WriteObject(ms, obj);
                return Encoding.Default.GetString(ms.ToArray());
            }
        }
        #endregion

        #region EVENTS & Methods
        /// <summary>
        /// Sets the initial mode only once the view exists, because the TreatmentType setter reads
        /// header brushes from the attached view's resources; before loading there is no view to
        /// read them from.
        /// </summary>
        public async Task WindowLoaded(object sender, EventArgs args)
        {
            try
            {
                TreatmentType = TreatmentMode.Treatment;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Recomputes the point value after a tariff radio button change; UpdatePointValue itself
        /// skips the work while loading.
        /// </summary>
        public async Task TarifChanged(RadioButton sender, EventArgs args)
        {
            try
            {
                await UpdatePointValue();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Does nothing while an existing treatment is loading, so its stored practitioner and
        /// point value stay. Otherwise it writes the practitioner into the treatment and loads that
        /// practitioner's contract point values for the clinic. With none found it only warns and
        /// keeps the current point value; with some it applies the one matching the selected
        /// catalog.
        /// </summary>
        public async Task SelectedPractitionerChanged()
        {
            try
            {
                if (Treatment != null && SelectedPractitioner != null && !isLoadingExistingTreatment)
                {
                    Treatment.IdEmployee = SelectedPractitioner.IdEmployee;
                    practitionerPointValues = await _endpointFactory.PractitionerPointValueEndpoint.ByContract(SharedData.SelectedClinic.IdClinic, SelectedPractitioner.IdEmployee);
                    if (practitionerPointValues.Count == 0)
                    {
                        DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.noPointValuesFoundFor + " " + SelectedPractitioner.ShortName, true, CommonViews.Common.InfoType.Warning);
                    }
                    else
                    {
                        await UpdatePointValue();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Stores the catalog id on the treatment, tells the invoice tool box, then looks up the
        /// point value again, since contract and clinic point values are stored per catalog.
        /// </summary>
        public async Task SelectedCatalogChanged()
        {
            try
            {

                if (Treatment != null)
                {
                    Treatment.IdArticleCatalog = SelectedCatalog.IdArticleCatalog;
                }
                InvoiceBoxVM.UpdateCatalog(SelectedCatalog);
                await UpdatePointValue();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Copies the tariff mode into the treatment and into the positions tool box; no point
        /// value lookup happens here.
        /// </summary>
        public void SelectedTarifModeChanged()
        {
            try
            {
                if (Treatment != null)
                {
                    Treatment.IdTariffMode = SelectedTarifMode.IdTariffMode;
                }
                ToolBoxVM.SelectedTarifMode = SelectedTarifMode;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Runs only on a loaded treatment and never while InitView loads an existing one. It looks
        /// up the point value, reprices the unlocked point-based lines, informs the positions tool
        /// box and recalculates the totals, in that order, because the totals read the repriced
        /// lines.
        /// </summary>
        public async Task UpdatePointValue()
        {
            if (Treatment != null && isLoadingFinished && !isLoadingExistingTreatment)
            {
                Treatment.PointValue = GetPointValue();
                SetNewPointValue(Treatment.PointValue);
                ToolBoxVM.SetPointValue(Treatment.PointValue);
                CalculateTreatmentTotal();
            }
        }

        /// <summary>
        /// When Treatment.IdTariffType equals TarifType.PraxisTariff the value comes from the
        /// practitioner's contract entry for the selected catalog, otherwise from the clinic's link
        /// to that catalog. When no entry matches, or the list or catalog is null, the current
        /// value is returned. Example: contract entries with 1.05 for catalog A and 0.95 for
        /// catalog B give 0.95 with B selected; with catalog C selected the current value stays.
        /// </summary>
        public decimal GetPointValue()
        {
            try
            {
                if (Treatment.IdTariffType == (int)Enums.TarifType.PraxisTariff)
                {
                    return practitionerPointValues?.Where(cac => cac.IdArticleCatalog == SelectedCatalog?.IdArticleCatalog).FirstOrDefault()?.PointValue ?? Treatment.PointValue;
                }
                else
                {
                    return Clinic_ArticleCatalogs?.Where(cac => cac.IdArticleCatalog == SelectedCatalog?.IdArticleCatalog).FirstOrDefault()?.PointValue ?? Treatment.PointValue;
                }
            }
            catch
            {
                // A missing contract or catalog entry, or point values that were not loaded yet,
                // keep the treatment's current point value, so the unlocked lines keep their price.
                return Treatment?.PointValue ?? 0;
            }
        }

        /// <summary>
        /// Applies the point value already stored on Treatment, without the contract lookup of
        /// UpdatePointValue and outside its loading guards.
        /// </summary>
        public void PointValueChanged(object source, EventArgs args)
        {
            try
            {
                if (Treatment != null)
                {
                    SetNewPointValue(Treatment.PointValue);
                    ToolBoxVM.SetPointValue(Treatment.PointValue);
                    CalculateTreatmentTotal();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Reprices only lines that are unlocked and priced in points; locked lines and other price
        /// types keep their stored point value and total. Each total comes from the calculations
        /// manager rounded to two decimals. The collection is then reassigned sorted by descending
        /// Date, which also rebuilds the filtered views.
        /// </summary>
        public void SetNewPointValue(decimal pointValue)
        {
            foreach (TreatmentLine line in TreatmentLines)
            {
                if (line.IsLocked == false && line.IdPriceType == (int)Enums.PriceType.Points)
                {
                    line.PointValue = pointValue;
                    line.Total = SharedData.CalculationsManager.GetLineTotalRounded2Dec(LineMapper.MapToCalcModel(line));
                }
            }
            TreatmentLines = new BindableCollection<TreatmentLine>(_treatmentLines.OrderByDescending(x => x.Date));
        }

        /// <summary>
        /// The discount affects only the totals, so lines are not repriced here.
        /// </summary>
        public void DiscountChanged(object source, EventArgs args)
        {
            try
            {
                CalculateTreatmentTotal();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Totals come from the invoice lines only, so cost-estimate lines never count, together
        /// with the treatment's discount and the Prepayment property; Treatment must not be null.
        /// The total is written into the existing Treatment object, which fires no setter, so the
        /// change for Treatment is raised explicitly to refresh bindings on its members.
        /// </summary>
        public void CalculateTreatmentTotal()
        {
            TreatmentTotals = SharedData.CalculationsManager.CalculateTreatmentTotals(TreatmentLinesInvoice.Select(item => LineMapper.MapToCalcModel(item)).ToList(), Treatment.Discount, Prepayment);
            Treatment.Total = TreatmentTotals.Total;
            NotifyOfPropertyChange(() => Treatment);
            NotifyOfPropertyChange(() => TreatmentTotals);
        }

        public void Save()
        {
            ObjectCopyManager.CopyProperties(TreatmentCopy, Treatment);
        }
        /// <summary>
        /// Returns false only when the serialized Treatment equals the serialized TreatmentCopy and
        /// both line lists exist and hold the same elements in the same order; when either line
        /// list is null the result is true. A new treatment whose lines were never loaded from the
        /// server has no baseline list, so it counts as modified.
        /// </summary>
        public bool IsTreatmentModified()
        {
            string currentString = Serialize(Treatment);
            string originalString = Serialize(TreatmentCopy);
            bool isTreatmentModified = string.Equals(currentString, originalString);
            bool areLinesEqual = false;
            if (_treatmentLinesOriginal != null && _treatmentLines != null)
            {
                areLinesEqual = _treatmentLinesOriginal.SequenceEqual(_treatmentLines);
            }
            if (isTreatmentModified && areLinesEqual)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Raises TreatmentTabUnloadedEvent after saving; when SaveTreatment throws, the event is
        /// not raised and the exception reaches the caller.
        /// </summary>
        public async Task SaveTreatmentInDB(object source, EventArgs args)
        {
            await SaveTreatment();
            TreatmentTabUnloaded(this, null);
        }

        /// <summary>
        /// Writes only when IsTreatmentModified reports a change. The current selections, patient
        /// and clinic are copied onto Treatment first, so SelectedCatalog, SelectedTarifMode,
        /// SelectedPractitioner and Person must be set. The self-source marker is raised before the
        /// write so the notification that follows is consumed instead of triggering a second
        /// reload, and TreatmentChanged then loads the saved state.
        /// </summary>
        public async Task SaveTreatment()
        {
            try
            {
                if (Treatment != null && IsTreatmentModified())
                {
                    Treatment.IdArticleCatalog = SelectedCatalog.IdArticleCatalog;
                    Treatment.IdClinic = SharedData.SelectedClinic.IdClinic;
                    Treatment.Person = Person;
                    Treatment.IdPerson = Person.IdPerson;
                    Treatment.IdTariffMode = SelectedTarifMode.IdTariffMode;
                    Treatment.IdEmployee = SelectedPractitioner.IdEmployee;
                    SharedData.treatmentChangedSelfSource = true;

                    savingState = SavingState.Saved;

                    // The date range is taken from the invoice lines before the write, so it is
                    // stored together with the lines.
                    UpdateTreatmentDateFromAndTo();

                    // The whole current line collection is sent with the treatment in a single
                    // call.
                    await _endpointFactory.TreatmentEndpoint.SaveTreatmentAndReplaceTreatmentLines(this.TreatmentLines.ToList(), Treatment);

                    await TreatmentChanged();

                    //Behandlung erfolgreich gespeichert.
                    DisplayInfoHelper.ShowShortInfoMessage("Treatment saved successfully!", true, CommonViews.Common.InfoType.Success);

                    mode = Mode.Edit;
                }
            }
            catch (Exception ex)
            {
                // The marker and saving state are reset so the next notification is not swallowed;
                // for a concurrency conflict the server state is reloaded before the exception is
                // passed on to the caller.
                SharedData.treatmentChangedSelfSource = false;
                savingState = SavingState.Unsaved;
                if (ExceptionHelper.IsConcurrencyException(ex))
                {
                    ExceptionHelper.ErrorHandling(ex, "Treatment saving");
                    await TreatmentChanged();
                }
                throw ex;
            }
        }

        private void UpdateTreatmentDateFromAndTo()
        {
            // DateFrom and DateTo become the earliest and latest Date among the invoice lines;
            // cost-estimate lines do not count. Example: invoice lines on days 3, 10 and 7 of a
            // month give day 3 to day 10. Nothing changes when there are no lines at all.
            if (Treatment != null && TreatmentLines.Any())
            {
                Treatment.DateFrom = TreatmentLinesInvoice.Min(t => t.Date);
                Treatment.DateTo = TreatmentLinesInvoice.Max(t => t.Date);
            }
        }

        private void SetNewTreatmentCEStatus()
        {
            // Only a treatment in New mode gets the initial status id 1; in Edit mode the status
            // is left alone.
            Treatment.IdTreatmentStatus = mode == Mode.New ? 1 : Treatment.IdTreatmentStatus;
        }

        private void SetTreatmentCEStatus()
        {
            // Resolves the status object for the current id, null when the list has no match, and
            // sets IsTreatmentInWork, true only for the Open status; that flag gates the positions
            // and medical history switches and the tool box chosen at start.
            Treatment.Status = TreatmentStatusList.Where(s => s.IdTreatmentStatus == Treatment.IdTreatmentStatus).FirstOrDefault();
            IsTreatmentInWork = Treatment.IdTreatmentStatus == (int)Enums.TreatmentStatuses.Open;
        }

        /// <summary>
        /// Switches to the positions tool box only when it is not marked active and the treatment
        /// is open; for any other status the tool box shown stays.
        /// </summary>
        public void PositionsActivated()
        {
            if (!IsPositionsActive && IsTreatmentInWork)
            {
                ActivatePositionsToobox();

                IsPositionsActive = true;
                IsMHToolBoxActive = false;
            }
        }

        public void PositionsClicked()
        {
        }

        public void CEClicked() { }

        /// <summary>
        /// Edits the first selected line of the current mode's grid; an empty selection or a locked
        /// line does nothing. The tool box receives the tariff mode along with the line.
        /// </summary>
        public void EditTreatmentLine()
        {
            try
            {
                TreatmentLine line = TreatmentType == TreatmentMode.Treatment ? SelectedPositions.FirstOrDefault() : SelectedCEPositions.FirstOrDefault();
                if (line != null && !line.IsLocked)
                {
                    ActivatePositionsToobox();
                    ToolBoxVM.StartEditMode(line, SelectedTarifMode);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Switches to the positions tool box without checking the treatment status and resets it
        /// to adding a new line.
        /// </summary>
        public void NewTreatmentLine()
        {
            ActivatePositionsToobox();
            ToolBoxVM.SetAddingNew();
        }

        /// <summary>
        /// Deletes the unlocked lines selected in the current mode's grid after the user confirms.
        /// Lines with a null IdTreatmentLine exist only locally and are just removed from the
        /// collection. If saved lines remain in the selection, or unsaved lines remain in the
        /// treatment, the server is called: without unsaved lines it gets only the selection,
        /// otherwise the full current line list as well. TreatmentChanged then reloads everything.
        /// </summary>
        public async Task DeleteTreatmentLine()
        {
            try
            {
                List<TreatmentLine> notLockedSelectedToBeDeletedLines = this.IsCostEstimateMode ? SelectedCEPositions.Where(p => !p.IsLocked).ToList() : SelectedPositions.Where(p => !p.IsLocked).ToList();
                if (notLockedSelectedToBeDeletedLines.Any() && TreatmentHelper.TreatmentPositionDeleteUserConfirmation())
                {
                    // Iterates over a copy because matching items are removed from the list being
                    // looped over.
                    foreach (TreatmentLine item in notLockedSelectedToBeDeletedLines.ToList())
                    {
                        if (item.IdTreatmentLine == null)
                        {
                            notLockedSelectedToBeDeletedLines.Remove(item);
                            this.TreatmentLines.Remove(item);
                            FilterTreatmentLines();
                        }
                    }
                    if (notLockedSelectedToBeDeletedLines.Where(tl => !string.IsNullOrEmpty(tl.IdTreatmentLine)).Any() || IsThereAnyUnsavedTreatmentLine())
                    {
                        // The date range is recomputed from the remaining invoice lines before the
                        // server call.
                        UpdateTreatmentDateFromAndTo();
                        SharedData.treatmentChangedSelfSource = true;
                        if (!await AreThereUnsavedTreatmentLines())
                        {
                            await _endpointFactory.TreatmentEndpoint.DeleteTreatmentLines(notLockedSelectedToBeDeletedLines, Treatment, null);
                        }
                        else
                        {
                            await _endpointFactory.TreatmentEndpoint.DeleteTreatmentLines(notLockedSelectedToBeDeletedLines, Treatment, TreatmentLines.ToList());
                        }
                        await TreatmentChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Delete Treatment line error");
            }
        }

        /// <summary>
        /// A line counts as unsaved when its IdTreatmentLine is null or empty.
        /// </summary>
        private bool IsThereAnyUnsavedTreatmentLine()
        {
            return TreatmentLines.Where(t => string.IsNullOrEmpty(t.IdTreatmentLine)).Any();
        }

        public async Task ImportXML()
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "camt files (*.xml)|*.xml|v11 files (*.v11)|*.v11|All files (*.*)|*.*"
                };
                dlg.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }


        /// <summary>
        /// In add mode each new line is appended with its own OrderNo. In edit mode only the first
        /// line is used: it replaces the line with the same OrderNo in the current mode's section,
        /// since OrderNo is numbered per section. Reassigning the collection sorted by descending
        /// OrderNo rebuilds the filtered views after either path; then totals are recalculated and
        /// the tool box leaves edit mode. An empty list in edit mode returns before all that, so
        /// edit mode stays on.
        /// </summary>
        private async Task ToolBoxVM_TreatmentLineCreated(object sender, List<TreatmentLine> lines)
        {
            try
            {
                if (!ToolBoxVM.EditMode)
                {
                    foreach (TreatmentLine line in lines)
                    {
                        await AddTreatmentLine(line);
                    }
                }
                else
                {
                    if (lines.IsNullOrEmpty())
                    {
                        return;
                    }
                    TreatmentLine editedLine = _treatmentLines.Where(l => l.OrderNo == lines[0].OrderNo && l.IsCostEstimate == IsCostEstimateMode).FirstOrDefault();
                    // Remove does nothing when no line matched, so an unmatched edit ends up added
                    // as an extra line.
                    TreatmentLines.Remove(editedLine);
                    TreatmentLines.Add(lines[0]);
                }
                TreatmentLines = new BindableCollection<TreatmentLine>(TreatmentLines.OrderByDescending(x => x.OrderNo));
                CalculateTreatmentTotal();
                ToolBoxVM.CancelEditMode();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Links the line to the treatment, marks it with the current mode and numbers it one past
        /// the highest OrderNo in that mode's section, or 1 when the section is empty: invoice
        /// lines numbered 1, 2 and 5 make the new one 6. Refiltering right after the add matters
        /// when several lines arrive together, because the next number is computed from the
        /// refreshed section.
        /// </summary>
        public async Task AddTreatmentLine(TreatmentLine line)
        {
            try
            {
                line.IdTreatment = this.Treatment.IdTreatment;
                line.IsCostEstimate = this.IsCostEstimateMode;

                line.OrderNo = this.IsCostEstimateMode ? (this.TreatmentLinesCE.Any() ? this.TreatmentLinesCE.Max(p => p.OrderNo) + 1 : 1) : (this.TreatmentLinesInvoice.Any() ? this.TreatmentLinesInvoice.Max(p => p.OrderNo) + 1 : 1);
                this.TreatmentLines.Add(line);
                FilterTreatmentLines();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        #endregion EVENTS

        #region Medical History
        /// <summary>
        /// Activates the medical history tool box only when it is not yet active and the treatment
        /// is open; making the invoice switch visible also clears SelectedMHRecord.
        /// </summary>
        public void MedicalHistoryActivated()
        {
            if (!IsMHToolBoxActive && IsTreatmentInWork)
            {
                ActivateItemAsync(MHToolBoxVM);
                IsPositionsActive = false;
                IsMHToolBoxActive = true;
                IsInvoiceVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// Records without a category, and records whose category short name equals the literal
        /// tested below, are not handed to the tool box for editing.
        /// </summary>
        public void EditMhRecord()
        {
            if (SelectedMHRecord != null)
            {
                if (SelectedMHRecord.MHCategory != null && !SelectedMHRecord.MHCategory.ShortName.Equals("AD"))
                {
                    MHToolBoxVM.SetEdit(SelectedMHRecord);
                }
            }
        }
        public void MHLostFocus()
        {
        }
        public void NewMhRecord()
        {
            MHToolBoxVM.SetAddingNew();
        }
        /// <summary>
        /// Deletes the selected record on the server after confirmation, with the self-source
        /// marker raised first; MHLines is not changed here, and RemoveMedicalHistoryRecord removes
        /// entries by id.
        /// </summary>
        public async Task DeleteMhRecord()
        {
            try
            {
                if (SelectedMHRecord != null && MHDeleteHelper.MHeDeletionUserConfirmation())
                {
                    SharedData.treatmentChangedSelfSource = true;
                    await _endpointFactory.ClinicMHEndpoint.DeleteMedicalHistory(SelectedMHRecord);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }


        /// <summary>
        /// Loads the shared employee list first when it is not there yet, then gives the person to
        /// the medical history tool box and replaces MHLines with the person's records passed
        /// through FillDateString.
        /// </summary>
        public async Task LoadMH(Person person)
        {
            if (SharedData.AllEmployees == null)
            {
                await SharedData.LoadPractitioners(_endpointFactory, SharedData.SelectedClinic.IdClinic);
            }
            MHToolBoxVM.Person = person;
            // load all medical history records, even those which are not related to a treatment():
            var medicalHistories = await _endpointFactory.ClinicMHEndpoint.GetAllByPersonExtendedByTreatmentLines(person.IdPerson);
            this.MHLines = new BindableCollection<MedicalHistory>(medicalHistories.FillDateString());
        }

        /// <summary>
        /// Puts a newly created record at the top of the list.
        /// </summary>
        private void MHToolBoxRecordCreated(object sender, MedicalHistory mh)
        {
            this.MHLines.Insert(0, mh);
        }
        /// <summary>
        /// Replaces the first record with the same IdMedicalHistory; an unknown id leaves the list
        /// unchanged.
        /// </summary>
        private void MHToolBoxRecordEdited(object sender, MedicalHistory mh)
        {
            for (int i = 0; i < this.MHLines.Count; i++)
            {
                if (this.MHLines[i].IdMedicalHistory == mh.IdMedicalHistory)
                {
                    MHLines[i] = mh;
                    break;
                }
            }
        }

        #endregion Medical History

        #region Invoice

        /// <summary>
        /// Thin wrappers around the confirmation dialogs in TreatmentHelper.
        /// </summary>
        public bool AskToCreateNewInvoice()
        {
            return TreatmentHelper.TreatmentAddNewInvoicesUserConfirmation();
        }

        public bool AskToSaveTreatmentLines()
        {
            return TreatmentHelper.TreatmentLinesUnsavedUserConfirmation();
        }

        /// <summary>
        /// Builds invoice texts from the patient with the SettingsManagment static remark and an
        /// empty invoice id, passes the last invoice of the tool box or null when there is none,
        /// and raises the self-source marker before the insert. list carries the full line
        /// collection when unsaved lines exist; selectedList carries the unlocked lines chosen by
        /// TryCreateInvoiceAsync.
        /// </summary>
        public async Task<Invoice> CreateNewInvoice(List<TreatmentLine> list = null, List<TreatmentLine> selectedList = null)
        {
            InvoiceTexts invoiceInputTexts = CreateInvoiceTextsFromInvoice(Person, "", SettingsManagment.InvoiceStaticRemark);
            Invoice lastInvoice = null;
            if (InvoiceBoxVM.Invoices.Any())
            {
                lastInvoice = InvoiceBoxVM.Invoices.Last();
            }
            SharedData.treatmentChangedSelfSource = true;
            return await _endpointFactory.TreatmentEndpoint.InsertInvoiceAndInvoiceTexts(this.Treatment, lastInvoice, invoiceInputTexts, list, selectedList);
        }

        /// <summary>
        /// Patient and recipient fields are both filled from the same person; a null IdCountry
        /// becomes an empty string for the patient but is passed through unchanged for the
        /// recipient.
        /// </summary>
        public InvoiceTexts CreateInvoiceTextsFromInvoice(Person person, string idInvoice, string invoiceText)
        {
            return new InvoiceTexts
            {
                IdInvoice = idInvoice,
                PatAddress = person.Address,
                PatCity = person.City,
                PatFirstName = person.FirstName,
                PatIdCountry = person.IdCountry ?? "",
                PatLastName = person.LastName,
                PatPersonNo = person.PersonNo,
                PatPLC = person.PLC,
                RecAddress = person.Address,
                RecCity = person.City,
                RecFirstName = person.FirstName,
                RecIdCountry = person.IdCountry,
                RecLastName = person.LastName,
                RecPersonNo = person.PersonNo,
                RecPLC = person.PLC,
                PatientExtraName = "",
                PaymentCondition = "",
                InvoiceText = invoiceText,
                RecExtraName = "",
            };
        }

        public void TreatmentTabUnloaded(object sender, EventArgs args)
        {
            TreatmentTabUnloadedEvent?.Invoke(this, args);
        }
        /// <summary>
        /// Switches the screen to the given treatment in Edit mode with a fresh baseline copy,
        /// loads its lines, then loads the invoices with the requested one selected before the
        /// invoice tool box opens it.
        /// </summary>
        public async Task OpenSelectedInvoice(string idInvoice, Treatment treatment)
        {
            Treatment = treatment;
            TreatmentCopy = Treatment.Clone();
            mode = Mode.Edit;

            await LoadTreatmentLinesFromDB();

            await ReloadInvoices(idInvoice);

            await InvoiceBoxVM.OpenSelectedInvoice(idInvoice);
        }

        /// <summary>
        /// Looks at both sections; GetUnlockedTreatmentLines below restricts to one section through
        /// the IsCostEstimate flag.
        /// </summary>
        public bool AreThereUnlockedTreatmentLines()
        {
            return TreatmentLines.Where(l => !l.IsLocked).Any();
        }

        public List<TreatmentLine> GetUnlockedTreatmentLines(bool isCE)
        {
            return TreatmentLines.Where(l => !l.IsLocked && l.IsCostEstimate == isCE).ToList();
        }

        /// <summary>
        /// Shows the invoice tool box only when invoices exist; otherwise a warning appears.
        /// </summary>
        public async Task ActivateInvoiceToolBoxBtnClick()
        {
            if (InvoiceBoxVM.AnyInvoice())
            {
                ActivateInvoicesToolbox();
            }
            else
            {
                DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.noInvoicesAvailable, true, CommonViews.Common.InfoType.Warning);
            }
        }

        /// <summary>
        /// The default option is All; passing null lets the user choose through
        /// AskForInvoiceHelper. When Person.IsNewPatient() is true or the treatment has no title, a
        /// warning appears and false is returned. After creation the tool box is activated, the
        /// screen reloads with the new invoice selected and the invoice goes to
        /// ReadyToPrintClicked.
        /// </summary>
        public async Task<bool> AskOptionsCreateInvoice(InvoiceCreationOptions? selectedOption = InvoiceCreationOptions.All)
        {
            if (Person.IsNewPatient())
            {
                DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.patientAddressMissingForInvoice, true, CommonViews.Common.InfoType.Warning);
                return false;
            }

            if (Treatment.TreatmentTitle.IsNullOrEmpty())
            {
                DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.treatmentTitleMissing, true, CommonViews.Common.InfoType.Warning);
                return false;
            }

            InvoiceCreationOptions option = selectedOption ?? AskForInvoiceHelper.AskForOption();
            UpdateTreatmentDateFromAndTo();
            var invoice = await TryCreateInvoiceAsync(option);
            if (invoice == null)
            {
                return false;
            }
            ActivateItemAsync(InvoiceBoxVM);
            this.mode = Mode.Edit;
            await TreatmentChanged(invoice?.IdInvoice);
            await InvoiceBoxVM.ReadyToPrintClicked(this, null);
            return true;
        }

        private async Task<Invoice> TryCreateInvoiceAsync(InvoiceCreationOptions option)
        {
            // All takes every line of the current mode's section, Selected the grid selection of
            // that mode, and any other option yields no list and so no invoice, without a message.
            // Locked lines are dropped. Selected with no unlocked line warns and returns null,
            // while All continues even when nothing is unlocked. Example: five invoice lines with
            // two locked give three lines under All. When unsaved lines exist the full collection
            // is passed too.
            var allLines = IsCostEstimateMode ? TreatmentLinesCE.ToList() : TreatmentLinesInvoice.ToList();
            var list = option == InvoiceCreationOptions.All
                       ? allLines
                       : (option == InvoiceCreationOptions.Selected
                          ? (IsCostEstimateMode ? SelectedCEPositions : SelectedPositions)
                          : null);
            var unlockedList = list?.Where(tl => !tl.IsLocked).ToList();
            if (unlockedList == null) return null;
            if (option == InvoiceCreationOptions.Selected && unlockedList.Count() == 0)
            {
                DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.noSelectedUnlockedPositions, false, CommonViews.Common.InfoType.Warning);
                return null;
            }

            var unsaveList = await AreThereUnsavedTreatmentLines() ? TreatmentLines.ToList() : null;
            return await CreateNewInvoice(unsaveList, unlockedList);
        }

        public async Task ReloadInvoices(string idInvoiceToBeSelected)
        {
            try
            {
                // Only null falls back to the invoice currently open in the tool box; the empty
                // string that TreatmentChanged passes by default goes to SetInvoices as it is.
                if (idInvoiceToBeSelected == null)
                {
                    idInvoiceToBeSelected = InvoiceBoxVM.Invoice?.IdInvoice;
                }
                // Invoices are requested for this treatment within the selected clinic; a failure
                // shows an error dialog instead of propagating.
                InvoicesRequest request = new InvoicesRequest { IdTreatment = Treatment.IdTreatment, IdClinic = SharedData.SelectedClinic.IdClinic };
                var invoicesList = await _endpointFactory.InvoiceEndpoint.GetInvoicesByRequest(request);
                await InvoiceBoxVM.SetInvoices(invoicesList, idInvoiceToBeSelected);
            }
            catch (Exception ex)
            {
                ErrorView _errorView = new ErrorView();
                ErrorViewModel _errorViewModel = new ErrorViewModel(_endpointFactory, "Fehler", "Rechnungen für Behandlungsfehler erhalten!", ex);
                ViewModelBinder.Bind(_errorViewModel, _errorView, null);
                _errorView.ShowDialog();
            }
        }

        public async Task ActivateToolBoxAtStart()
        {
            try
            {
                // Invoices are loaded first because the choice depends on them: an open treatment,
                // or one without invoices, starts in the positions tool box; any other status with
                // invoices starts in the invoice tool box.
                await ReloadInvoices(null);
                if (IsTreatmentInWork || !InvoiceBoxVM.AnyInvoice())
                {
                    ActivatePositionsToobox();
                }
                else
                {
                    ActivateInvoicesToolbox();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        private void ActivateInvoicesToolbox()
        {
            // This switch and the one below set IsInvoiceVisible and IsPositionsVisible to
            // opposite values.
            ActivateItemAsync(InvoiceBoxVM);
            IsInvoiceVisible = Visibility.Collapsed;
            IsPositionsVisible = Visibility.Visible;
        }

        private void ActivatePositionsToobox()
        {
            // SelectedTarifMode must be set because its id is passed to the tool box; the
            // treatment status is not checked here.
            ActivateItemAsync(ToolBoxVM);
            ToolBoxVM.TreatmentTarifModeChanged(SelectedTarifMode.IdTariffMode);
            IsInvoiceVisible = Visibility.Visible;
            IsPositionsVisible = Visibility.Collapsed;
        }

        public void OpenInvoice()
        {

        }

        /// <summary>
        ///  Adds single treatment line from the treatmentslist to the invoice if the treatmentline is not locked yet.
        /// </summary>
        public async Task AddTreatmentLineToInvoice(object source)
        {
            try
            {
                // A sender that is not a StackPanel ends in the catch. The clicked line
                // temporarily becomes the only selection so the usual Selected path can be reused;
                // afterwards the selection is cleared and the flags take the values
                // ActivateInvoicesToolbox sets.
                StackPanel panel = source as StackPanel;
                if (panel.DataContext is TreatmentLine line)
                {
                    // Temporary Lists to add to Invoice
                    SelectedPositions.Clear();
                    SelectedPositions.Add(line);
                    await ProcessAddingTreatmentLinesToInvoice(false);
                    SelectedPositions.Clear();
                    IsInvoiceVisible = Visibility.Collapsed;
                    IsPositionsVisible = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }
        /// <summary>
        /// Runs only when some line in either section is unlocked; the All option then takes the
        /// current mode's section.
        /// </summary>
        public async Task AddAllTreatmentLinesToInvoice()
        {
            try
            {
                bool canTheyBeLocked = AreThereUnlockedTreatmentLines();
                if (canTheyBeLocked)
                {
                    await ProcessAddingTreatmentLinesToInvoice(true);
                    SelectedPositions.Clear();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Add all treatment lines to invoice failed");
            }
        }
        /// <summary>
        /// Needs at least one selected line; the selection is cleared once processing returns.
        /// </summary>
        public async Task AddSelectedTreatmentLinesToInvoice()
        {
            try
            {
                if (SelectedPositions.Count > 0)
                {
                    await ProcessAddingTreatmentLinesToInvoice(false);
                    SelectedPositions.Clear();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Add selected treatment lines to invoice failed");
            }
        }
        /// <summary>
        /// The path follows TreatmentType, the mode chosen in the combo box, not the treatment's
        /// own IsCostEstimate flag.
        /// </summary>
        public async Task ProcessAddingTreatmentLinesToInvoice(bool addAll)
        {
            var option = addAll ? InvoiceCreationOptions.All : InvoiceCreationOptions.Selected;
            if (TreatmentType == TreatmentMode.Treatment)
            {
                await ProcessTreatmentInvoiceAdding(option);
            }
            else
            {
                await ProcessCEInvoiceAdding(option);
            }
        }
        /// <summary>
        /// With invoices present: if the selected invoice is in work, the unlocked invoice lines,
        /// all or the selected non-cost-estimate ones, are added to it and the screen reloads; if
        /// no invoice is in work at all, the user may confirm creating a new one; if another
        /// invoice is in work but not the selected one, a warning appears. Without any invoice the
        /// user confirms first, and a created invoice brings the tool box to the front.
        /// </summary>
        private async Task ProcessTreatmentInvoiceAdding(InvoiceCreationOptions option)
        {
            if (InvoiceBoxVM.IsThereAnyInvoice())
            {
                ActivateItemAsync(InvoiceBoxVM);
                if (InvoiceBoxVM.IsInvoiceInWork())
                {
                    List<TreatmentLine> list = option == InvoiceCreationOptions.All ? GetUnlockedTreatmentLines(false) : SelectedPositions.Where(tl => !tl.IsLocked && !tl.IsCostEstimate).ToList();
                    await AddLinesToInvoice(list, InvoiceBoxVM.Invoice, Treatment);
                    await TreatmentChanged();
                }
                else if (!InvoiceBoxVM.IsThereAnyInvoiceInWork())
                {
                    if (TreatmentHelper.TreatmentNoInvoicesInWorkUserConfirmation() && await AskOptionsCreateInvoice(option))
                    {
                        //do nothing
                    }
                }
                else
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.selectedInvoiceCantBeModified, true, CommonViews.Common.InfoType.Warning);
                }
            }
            else if (TreatmentHelper.TreatmentAddInvoiceLinesUserConfirmation() && await AskOptionsCreateInvoice(option))
            {
                ActivateItemAsync(InvoiceBoxVM);
            }
        }

        /// <summary>
        /// Same decision tree for cost estimates, keyed on open cost estimates instead of invoices
        /// in work and without the confirmation dialogs; selected lines come from SelectedPositions
        /// filtered to cost-estimate lines.
        /// </summary>
        private async Task ProcessCEInvoiceAdding(InvoiceCreationOptions option)
        {
            if (InvoiceBoxVM.IsThereAnyInvoice())
            {
                ActivateItemAsync(InvoiceBoxVM);
                if (InvoiceBoxVM.IsSelectedCEOpen())
                {
                    List<TreatmentLine> list = option == InvoiceCreationOptions.All ? GetUnlockedTreatmentLines(true) : SelectedPositions.Where(tl => !tl.IsLocked && tl.IsCostEstimate).ToList();
                    await AddLinesToInvoice(list, InvoiceBoxVM.Invoice, Treatment);
                    await TreatmentChanged();
                }
                else if (!InvoiceBoxVM.IsThereAnyOpenCE())
                {
                    if (await AskOptionsCreateInvoice(option)) { }
                }
                else
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.selectedInvoiceCantBeModified, true, CommonViews.Common.InfoType.Warning);
                }
            }
            else
            {
                if (await AskOptionsCreateInvoice(option))
                {
                    ActivateItemAsync(InvoiceBoxVM);
                }
            }
        }

        /// <summary>
        /// All lines must belong to one invoice, since the id of the first line is used both for
        /// the removal and for the reselection; an empty list fails on the first index and is shown
        /// as an error.
        /// </summary>
        public async Task RemoveTreatmentLineFromInvoice(List<TreatmentLine> lines)
        {
            try
            {
                if (lines != null)
                {
                    await RemoveLinesFromInvoice(Treatment, lines, lines[0].IdInvoice);
                    await TreatmentChanged(lines[0].IdInvoice);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// async void because it is an event handler; errors are handled inside
        /// RemoveTreatmentLineFromInvoice.
        /// </summary>
        private async void TreatmentLineRemovedFromInvoice(object sender, List<TreatmentLine> e)
        {
            await RemoveTreatmentLineFromInvoice(e);
        }
        /// <summary>
        /// Raises the self-source marker and refreshes the date range, then adds the lines on the
        /// server; when the local collection holds more lines than the server, the full collection
        /// is sent along. The caller does the reload; failures are shown, not rethrown.
        /// </summary>
        public async Task AddLinesToInvoice(List<TreatmentLine> lines, Invoice invoice, Treatment treatment)
        {
            try
            {
                SharedData.treatmentChangedSelfSource = true;
                UpdateTreatmentDateFromAndTo();
                if (!await AreThereUnsavedTreatmentLines())
                {
                    await _endpointFactory.TreatmentEndpoint.AddTreatmentLinesToInvoice(invoice.IdInvoice, lines, treatment, null);
                }
                else
                {
                    await _endpointFactory.TreatmentEndpoint.AddTreatmentLinesToInvoice(invoice.IdInvoice, lines, treatment, TreatmentLines.ToList());
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Raises the self-source marker before the server call; the caller does the reload.
        /// </summary>
        public async Task RemoveLinesFromInvoice(Treatment t, List<TreatmentLine> lines, string idInvoice)
        {
            try
            {
                SharedData.treatmentChangedSelfSource = true;
                await _endpointFactory.TreatmentEndpoint.RemoveTreatmentLinesFromInvoice(idInvoice, lines, t);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        private async Task SaveTreatmentLine(TreatmentLine line)
        {
            try
            {
                if (line != null)
                {
                    await _endpointFactory.TreatmentEndpoint.UpdateTreatmentLine(line);
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Reloads the invoice list with the updated invoice selected; the returned task is not
        /// awaited.
        /// </summary>
        public void InvoiceInToolboxUpdated(object source, Invoice invoice)
        {
            ReloadInvoices(invoice.IdInvoice);
        }
        /// <summary>
        /// Builds an in-work invoice from the treatment: the patient as person and guarantor, the
        /// treatment's employee, discount, title, remarks and point value, every date set to now
        /// and invoice number 0. A null IdTariffType becomes 0, and First throws when
        /// SharedData.InvoiceStatuses has no in-work status.
        /// </summary>
        public Invoice NewInvoice()
        {
            Invoice newInvoice = new Invoice
            {
                IdClinic = Treatment.IdClinic,
                IdPerson = Treatment.IdPerson,
                IdInvoiceStatus = (int)Enums.InvoiceStatuses.InWork,
                IdEmployee = Treatment.IdEmployee,
                IdPersonGuarantor = Treatment.IdPerson,
                IdRecipientType = (int)Enums.RecipientType.Person,
                Person = Person,
                BillAtText = Person.FirstName + " " + Person.LastName, //ist standardmäßig gleich dem Namen des zugehörigen Patienten
                DateFrom = DateTime.Now,
                DateTo = DateTime.Now,
                InvoiceDate = DateTime.Now,
                Discount = Treatment.Discount,
                IdTariffType = Treatment.IdTariffType ?? 0,
                IdTreatment = Treatment.IdTreatment,
                InvoiceTitle = Treatment.TreatmentTitle,
                Remarks = Treatment.Remarks,
                InvoiceNumber = 0,
                PointValue = Treatment.PointValue,
                Status = SharedData.InvoiceStatuses.Where(s => s.IdInvoiceStatus == (int)Enums.InvoiceStatuses.InWork).First()
            };
            return newInvoice;
        }
        /// <summary>
        /// Refuses with a warning when no line in either section is unlocked.
        /// AskOptionsCreateInvoice, with its default All option, creates the invoice and already
        /// reloads with it selected; on success the tool box is activated and TreatmentChanged
        /// reloads once more with the default selection. On an exception the marker is reset before
        /// the error is shown.
        /// </summary>
        public async Task BtnNewInvoiceClick()
        {
            try
            {
                bool canTheyBeLocked = AreThereUnlockedTreatmentLines();
                if (!canTheyBeLocked)
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.thereAreNoPositionsForNewInvoice, true, CommonViews.Common.InfoType.Warning);
                    return;
                }
                SharedData.treatmentChangedSelfSource = true;
                if (await AskOptionsCreateInvoice())
                {
                    ActivateItemAsync(InvoiceBoxVM);
                    await TreatmentChanged();
                }
            }
            catch (Exception ex)
            {
                SharedData.treatmentChangedSelfSource = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Compares the local line count with the server's: 7 local against 5 stored gives true;
        /// equal counts, fewer local lines or a null local collection give false.
        /// </summary>
        public async Task<bool> AreThereUnsavedTreatmentLines()
        {
            int numOfLines = await LoadTreatmentLinesCountFromDB();
            if (TreatmentLines?.Count > numOfLines)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Clears the active flag so PositionsActivated performs its switch; the switch itself
        /// still requires an open treatment.
        /// </summary>
        public void HideInvoiceToolBox()
        {
            this.IsPositionsActive = false;
            PositionsActivated();
        }

        private void HideInvoiceToolBox(object sender, EventArgs e)
        {
            HideInvoiceToolBox();
        }

        /// <summary>
        /// Starts BtnNewInvoiceClick without awaiting it; its errors are handled inside.
        /// </summary>
        private void CreateNewEvoiceEventHandler()
        {
            BtnNewInvoiceClick();
        }

        /// <summary>
        /// Reloads in dependency order: the treatment first, since the lines query and the invoice
        /// request use it, then the lines, then the invoices with the given selection, and the
        /// totals last because they read the reloaded invoice lines.
        /// </summary>
        public async Task TreatmentChanged(string idInvoiceToBeSelected = "")
        {
            await ReloadTreatment();
            await LoadTreatmentLinesFromDB();
            await ReloadInvoices(idInvoiceToBeSelected);
            CalculateTreatmentTotal();
        }


        /// <summary>
        /// The fresh server copy also replaces TreatmentCopy, so after every reload
        /// IsTreatmentModified compares against the server state.
        /// </summary>
        private async Task ReloadTreatment()
        {
            Treatment = await _endpointFactory.TreatmentEndpoint.GetTreatmentById(Treatment.IdTreatment);
            SetTreatmentCEStatus();
            TreatmentCopy = Treatment.Clone();
        }

        /// <summary>
        /// A regular invoice can be deleted only while the selected one is in work, otherwise a
        /// warning appears; a cost estimate only while the selected one is open, otherwise it
        /// returns silently. After confirmation the invoice is deleted under the self-source marker
        /// and the screen reloads; when no invoice is left, the view returns to the positions tool
        /// box if the treatment is open.
        /// </summary>
        private async void DeleteSelectedInvoiceEventHandler(object sender, Invoice inv)
        {
            try
            {
                if (InvoiceBoxVM.Invoice?.IsCostEstimate != true && !InvoiceBoxVM.IsInvoiceInWork())
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.deleteInvoiceNotPossibleMessage, true, CommonViews.Common.InfoType.Warning);
                    return;
                }
                if (InvoiceBoxVM.Invoice?.IsCostEstimate == true && !InvoiceBoxVM.IsSelectedCEOpen())
                {
                    return;
                }
                if (TreatmentHelper.TreatmentInvoiceDeleteLinesUserConfirmation())
                {
                    SharedData.treatmentChangedSelfSource = true;
                    await _endpointFactory.InvoiceEndpoint.DeleteInvoice(inv, Treatment);
                    await TreatmentChanged();
                    if (!InvoiceBoxVM.AnyInvoice())
                    {
                        this.HideInvoiceToolBox();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorView _errorView = new ErrorView();
                ErrorViewModel _errorViewModel = new ErrorViewModel(_endpointFactory, "Fehler", "Vorgang zum Löschen der Rechnung ist fehlgeschlagen!", ex);
                ViewModelBinder.Bind(_errorViewModel, _errorView, null);
                _errorView.ShowDialog();
            }
        }

        /// <summary>
        /// Opening the tab at index 1 without a chosen company prompts for one at once; a cancelled
        /// dialog leaves the company null, so the prompt comes again on the next visit.
        /// </summary>
        public void TabChanged(object sender, EventArgs args)
        {
            if ((sender as TabControl).SelectedIndex == 1)
            {
                if (ClinicAcceptorCompany == null)
                {
                    SelectCompany();
                }
            }
        }

        /// <summary>
        /// On OK the company and its type, looked up by id in SharedData.AcceptorCompanyTypes, are
        /// set; Acceptor is left as it is. Cancelling changes nothing.
        /// </summary>
        public void SelectCompany()
        {
            SelectCompanyView _selectmedicalcompanyView = new SelectCompanyView();
            SelectCompanyViewModel _selectmedicalcompanyViewModel = new SelectCompanyViewModel();

            ViewModelBinder.Bind(_selectmedicalcompanyViewModel, _selectmedicalcompanyView, null);
            if (_selectmedicalcompanyView.ShowDialog().GetValueOrDefault())
            {
                ClinicAcceptorCompany = _selectmedicalcompanyViewModel.Company;
                AcceptorCompanyType = SharedData.AcceptorCompanyTypes.Where(c => c.IdAcceptorCompanyType == this.ClinicAcceptorCompany.IdAcceptorCompanyType).FirstOrDefault();
            }
        }

        /// <summary>
        /// Choosing a person as acceptor clears the company; a null result changes nothing.
        /// </summary>
        public void SelectPerson(object sender, EventArgs args)
        {
            Person p = PersonViewHelper.SelectPerson(_endpointFactory);
            if (p != null)
            {
                Acceptor = p;
                ClinicAcceptorCompany = null;
            }
        }
        /// <summary>
        /// Cost estimates change status through a dialog, regular treatments toggle between open
        /// and closed.
        /// </summary>
        public async Task SetStatus()
        {
            if (Treatment.IsCostEstimate)
            {
                await ChangeCEStatus();
            }
            else
            {
                await SetTreatmentStatus();
            }
        }
        /// <summary>
        /// A closed treatment can be reopened after confirmation. Any other status can be closed
        /// only when every line is locked, otherwise a warning appears and nothing changes. The new
        /// status is stored through SaveTreatment, whose exceptions are shown here after the marker
        /// is reset.
        /// </summary>
        public async Task SetTreatmentStatus()
        {
            try
            {
                if (this.Treatment.IdTreatmentStatus == (int)Enums.TreatmentStatuses.Closed)
                {
                    if (YesNoHelper.AskYesNo(Translations.Resources.openTreatment, Translations.Resources.areYouSure))
                    {
                        Treatment.IdTreatmentStatus = (int)Enums.TreatmentStatuses.Open;
                        await SaveTreatment();
                    }
                }
                else
                {
                    if (AreThereUnlockedTreatmentLines())
                    {
                        DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.lockAllPositionsBeforeClosingTreatment, true, CommonViews.Common.InfoType.Warning);
                        return;
                    }
                    if (YesNoHelper.AskYesNo(Translations.Resources.closeTreatment, Translations.Resources.areYouSure))
                    {
                        Treatment.IdTreatmentStatus = (int)Enums.TreatmentStatuses.Closed;
                        await SaveTreatment();
                    }
                }
            }
            catch (Exception ex)
            {
                SharedData.treatmentChangedSelfSource = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Refreshes the status fields before the dialog, starts the dialog from the treatment's
        /// CEStatus and, on OK, stores the chosen status id and saves.
        /// </summary>
        public async Task ChangeCEStatus()
        {
            try
            {
                SetTreatmentCEStatus();

                Views.ChangeTreatmentStatusView _changeTreatmentStatusView = new();
                ChangeTreatmentStatusViewModel _changeTreatmentStatusViewModel = new(this.Treatment.CEStatus);

                ViewModelBinder.Bind(_changeTreatmentStatusViewModel, _changeTreatmentStatusView, null);
                if (_changeTreatmentStatusView.ShowDialog().GetValueOrDefault())
                {

                    this.Treatment.IdCostEstimateStatus = _changeTreatmentStatusViewModel.SelectedCostEstimateStatus.IdCostEstimateStatus;
                    await SaveTreatment();
                }
            }
            catch (Exception ex)
            {
                SharedData.treatmentChangedSelfSource = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        #region Collapsable TopFrame
        /// <summary>
        /// Any state other than Collapsed, including Hidden, switches to Collapsed; the two toggles
        /// below work the same way for the positions and medical history panels.
        /// </summary>
        public void ShowHideRemarks(object sender, EventArgs args)
        {
            if (RemarksVis == Visibility.Collapsed)
            {
                RemarksVis = Visibility.Visible;
            }
            else
            {
                RemarksVis = Visibility.Collapsed;
            }
        }
        public void ShowHidePos(object sender, EventArgs args)
        {
            if (PosVis == Visibility.Collapsed)
            {
                PosVis = Visibility.Visible;
            }
            else
            {
                PosVis = Visibility.Collapsed;
            }
        }
        public void ShowHideMH(object sender, EventArgs args)
        {
            if (MHVis == Visibility.Collapsed)
            {
                MHVis = Visibility.Visible;
            }
            else
            {
                MHVis = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Layout with TRVis collapsed: medical history spans two rows from row 1 in column 1 and
        /// positions span three rows from row 1 in column 3. MHRow 1 makes ButtonMHDownClick return
        /// to the default layout from here.
        /// </summary>
        public void ExpandMHAndPos()
        {
            TRVis = Visibility.Collapsed;
            MHVis = Visibility.Visible;
            PosVis = Visibility.Visible;
            MHColumn = 1;
            MHRow = 1;
            MHRowSpan = 2;
            PosColumn = 3;
            PosRow = 1;
            PosRowSpan = 3;
            MHVisButtons = Visibility.Visible;
            MHVisTable = Visibility.Visible;
            MHTitleRow = 1;
            BtnMHArrowDVis = Visibility.Collapsed;
            BtnMHArrowUVis = Visibility.Visible;
            BtnMHArrowLVis = Visibility.Collapsed;
            BtnMHArrowRVis = Visibility.Visible;
        }
        /// <summary>
        /// Default layout, set by the constructor: medical history in row 2 and positions in row 1,
        /// both in column 3 with single row spans. MHRow 2 together with MHTitleRow 1 identifies
        /// this state to the arrow handlers.
        /// </summary>
        public void CollapseMHAndPos()
        {
            MHVis = Visibility.Visible;
            PosVis = Visibility.Visible;
            TRVis = Visibility.Visible;
            MHColumn = 3;
            MHRow = 2;
            MHRowSpan = 1;
            PosColumn = 3;
            PosRow = 1;
            PosRowSpan = 1;
            PosMargin = new Thickness(0);
            PosZIndex = 0;
            MHVisButtons = Visibility.Visible;
            MHVisTable = Visibility.Visible;
            MHTitleRow = 1;
            BtnMHArrowDVis = Visibility.Visible;
            BtnMHArrowUVis = Visibility.Visible;
            BtnMHArrowLVis = Visibility.Visible;
            BtnMHArrowRVis = Visibility.Collapsed;
        }
        /// <summary>
        /// Positions span two rows with z-index 1 and a bottom margin of 50 while the medical
        /// history table and buttons are collapsed; MHTitleRow 8 is the marker the arrow handlers
        /// use to recognise this state.
        /// </summary>
        public void CollapseMHExpendPos()
        {
            MHVis = Visibility.Visible;
            PosVis = Visibility.Visible;
            MHColumn = 3;
            MHRow = 2;
            MHRowSpan = 1;
            MHVisButtons = Visibility.Collapsed;
            MHVisTable = Visibility.Collapsed;
            MHTitleRow = 8;
            PosColumn = 3;
            PosRow = 1;
            PosRowSpan = 2;
            PosMargin = new Thickness(0, 0, 0, 50);
            PosZIndex = 1;
            BtnMHArrowDVis = Visibility.Collapsed;
            BtnMHArrowUVis = Visibility.Visible;
            BtnMHArrowLVis = Visibility.Visible;
            BtnMHArrowRVis = Visibility.Collapsed;
        }
        /// <summary>
        /// Positions are collapsed and medical history spans three rows from row 1; MHRow 1 lets
        /// ButtonMHDownClick return to the default layout.
        /// </summary>
        public void CollapsePos()
        {
            MHVis = Visibility.Visible;
            PosVis = Visibility.Collapsed;
            MHColumn = 3;
            MHRow = 1;
            MHRowSpan = 3;
            MHVisButtons = Visibility.Visible;
            MHVisTable = Visibility.Visible;
            MHTitleRow = 1;
            PosZIndex = 0;
            BtnMHArrowDVis = Visibility.Visible;
            BtnMHArrowUVis = Visibility.Collapsed;
            BtnMHArrowLVis = Visibility.Visible;
            BtnMHArrowRVis = Visibility.Collapsed;
        }

        /// <summary>
        /// Moves from the default layout to CollapsePos and from the CollapseMHExpendPos layout
        /// back to the default; when MHRow is 1 nothing happens.
        /// </summary>
        public void ButtonMHUpClick()
        {
            if ((this.MHRow == 2) && (this.MHTitleRow != 8))
            {
                CollapsePos();
            }
            else
            {
                if ((this.MHRow == 2) && (this.MHTitleRow == 8))
                {
                    CollapseMHAndPos();
                }
            }
        }

        /// <summary>
        /// Moves from the default layout to CollapseMHExpendPos and from CollapsePos or
        /// ExpandMHAndPos, where MHRow is 1, back to the default; from CollapseMHExpendPos nothing
        /// happens.
        /// </summary>
        public void ButtonMHDownClick()
        {
            if ((this.MHRow == 2) && (this.MHTitleRow != 8))
            {
                CollapseMHExpendPos();
            }
            else
            {
                if (this.MHRow == 1)
                {
                    CollapseMHAndPos();
                }
            }
        }
        #endregion Collapsable TopFrame

        /// <summary>
        /// Checks the text as it would read after the input, with the typed characters inserted at
        /// the caret, not only the typed characters: text 1.5 with the caret at the end and 0 typed
        /// checks 1.50. WPF drops the input when Handled is true, so the helper's result decides.
        /// </summary>
        public void PreviewTextInputDecimal(object sender, TextCompositionEventArgs e)
        {
            e.Handled = TextBoxFormatting.IsTextAllowedDecimal((sender as TextBox).Text.Insert((sender as TextBox).SelectionStart, e.Text));
        }

        /// <summary>
        /// Only the typed characters are checked here, not the resulting text.
        /// </summary>
        public void PreviewTextInputInt(object sender, TextCompositionEventArgs e)
        {
            e.Handled = TextBoxFormatting.IsTextAllowedInt(e.Text);
        }

        /// <summary>
        /// The shared self-source marker works as a one-shot: a notification for this screen's own
        /// write clears it and skips the reload, any other notification reloads. savingState
        /// becomes Saved in both cases.
        /// </summary>
        public async Task TreatmentModified(Treatment t)
        {
            if (!SharedData.treatmentChangedSelfSource)
            {
                await TreatmentChanged();
            }
            else
            {
                SharedData.treatmentChangedSelfSource = false;
            }
            savingState = SavingState.Saved;
        }

        /// <summary>
        /// Same one-shot handling, reloading with the given invoice selected.
        /// </summary>
        public async Task TreatmentLinesModified(Treatment t, string idInvoice)
        {
            if (!SharedData.treatmentChangedSelfSource)
            {
                await TreatmentChanged(idInvoice);
            }
            else
            {
                SharedData.treatmentChangedSelfSource = false;
            }
        }

        /// <summary>
        /// For an external change, an open view of that invoice is closed and the invoice is
        /// replaced in the tool box's collection; an own change only clears the marker.
        /// </summary>
        public void InvoiceModified(Invoice inv)
        {
            if (!SharedData.treatmentChangedSelfSource)
            {
                if (InvoiceBoxVM.GetOpenedInvoiceId() == inv.IdInvoice)
                {
                    InvoiceBoxVM.CloseInvoiceView();
                }
                InvoiceBoxVM.ReplaceInvoiceInCollection(inv);
            }
            else
            {
                SharedData.treatmentChangedSelfSource = false;
            }
        }

        /// <summary>
        /// Unlike the other handlers this always reloads; the marker only decides whether an open
        /// view of that invoice is closed first.
        /// </summary>
        public async Task TreatmentAndInvoiceModified(Invoice inv)
        {
            if (!SharedData.treatmentChangedSelfSource)
            {
                if (InvoiceBoxVM.GetOpenedInvoiceId() == inv.IdInvoice)
                {
                    InvoiceBoxVM.CloseInvoiceView();
                }
            }
            else
            {
                SharedData.treatmentChangedSelfSource = false;
            }
            await TreatmentChanged(inv.IdInvoice);
        }

        /// <summary>
        /// Replaces the patient with a Clone of the invoice's person and reloads the invoices with
        /// that invoice selected.
        /// </summary>
        public async Task ReloadPersonAndInvoices(Invoice inv)
        {
            Person = inv.Person.Clone();
            await ReloadInvoices(inv.IdInvoice);
        }


        /// <summary>
        /// Applies a treatment changed elsewhere; nothing happens while no treatment is loaded. The
        /// catalog, tariff mode and employee ids are compared before the local treatment is
        /// replaced, because afterwards the old ids are gone, and only the selections whose id
        /// changed are brought back in line. Treatment and TreatmentCopy get separate clones of the
        /// same object, so their serialized forms match in IsTreatmentModified.
        /// </summary>
        public async Task SaveTreatmentValue(Treatment t)
        {
            if (Treatment != null)
            {
                bool _shouldReloadSelectedCatalog = false;
                bool _shouldReloadSelectedTarrif = false;
                bool _shouldReloadSelectedPractitioner = false;

                if (this.Treatment?.IdArticleCatalog != t.IdArticleCatalog)
                {
                    _shouldReloadSelectedCatalog = true;
                }

                if (this.Treatment?.IdTariffMode != t.IdTariffMode)
                {
                    _shouldReloadSelectedTarrif = true;
                }

                if (this.Treatment?.IdEmployee != t.IdEmployee)
                {
                    _shouldReloadSelectedPractitioner = true;
                }

                this.Treatment = t.Clone();
                this.TreatmentCopy = t.Clone();

                if (_shouldReloadSelectedCatalog)
                {
                    await UpdateSelectedCatalog();
                }

                if (_shouldReloadSelectedTarrif)
                {
                    UpdateSelectedTarifMode();
                }

                if (_shouldReloadSelectedPractitioner)
                {
                    await UpdateSelectedPractitioner();
                }
            }
        }

        /// <summary>
        /// Searches only the active main catalogs, so a catalog outside that set gives a null
        /// selection; SelectedCatalogChanged then pushes the catalog to the treatment, the invoice
        /// tool box and the point value.
        /// </summary>
        private async Task UpdateSelectedCatalog()
        {
            this.SelectedCatalog = ActiveArticleCatalogs.Where(ac => ac.IdArticleCatalog == Treatment.IdArticleCatalog).FirstOrDefault();
            await SelectedCatalogChanged();

        }

        /// <summary>
        /// Goes through SelectedTarifModeChanged so the positions tool box receives the new mode.
        /// </summary>
        private void UpdateSelectedTarifMode()
        {
            this.SelectedTarifMode = TariffModes.Where(tm => tm.IdTariffMode == Treatment.IdTariffMode).FirstOrDefault();
            SelectedTarifModeChanged();
        }

        /// <summary>
        /// SelectedPractitionerChanged reloads the contract point values unless an existing
        /// treatment is still loading.
        /// </summary>
        private async Task UpdateSelectedPractitioner()
        {
            this.SelectedPractitioner = Practitioners.Where(p => p.IdEmployee == Treatment.IdEmployee).FirstOrDefault();
            await SelectedPractitionerChanged();
        }


        #endregion Invoice

        #region DPA

        /// <summary>
        /// Reloads every medical history record of the patient instead of inserting the one
        /// received; the load is started without being awaited, and a raised self-source marker is
        /// cleared.
        /// </summary>
        public async Task MedicalHistoryInserted(MedicalHistory mh)
        {
            LoadMH(this.Person);
            if (SharedData.treatmentChangedSelfSource)
            {
                SharedData.treatmentChangedSelfSource = false;
            }
        }

        public async Task MedicalHistoryUpdated(MedicalHistory mh)
        {
            ReplaceMedicalHistoryRecord(mh);
        }

        public async Task MedicalHistoryDeleted(MedicalHistory mh)
        {
            RemoveMedicalHistoryRecord(mh);
        }

        /// <summary>
        /// Before removing, it resets the tool box if it is editing that record and clears the
        /// selection if it points to it; a record absent from the list leaves MHLines unchanged.
        /// </summary>
        public void RemoveMedicalHistoryRecord(MedicalHistory mh)
        {
            if (MHToolBoxVM.SelectedMHRecord?.IdMedicalHistory == mh.IdMedicalHistory)
            {
                MHToolBoxVM.SetAddingNew();
            }
            if (SelectedMHRecord?.IdMedicalHistory == mh.IdMedicalHistory)
            {
                SelectedMHRecord = null;
            }
            MHLines.Remove(MHLines.Where(m => m.IdMedicalHistory == mh.IdMedicalHistory).FirstOrDefault());
        }
        /// <summary>
        /// Replaces the record with the same id; when it is selected, the selection moves to the
        /// new object so bindings show the updated data.
        /// </summary>
        public void ReplaceMedicalHistoryRecord(MedicalHistory mh)
        {
            for (int i = 0; i < this.MHLines.Count; i++)
            {
                if (this.MHLines[i].IdMedicalHistory == mh.IdMedicalHistory)
                {
                    if (SelectedMHRecord?.IdMedicalHistory == mh.IdMedicalHistory)
                    {
                        MHLines[i] = mh;
                        SelectedMHRecord = mh;
                    }
                    else
                    {
                        MHLines[i] = mh;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Changing the mode also raises IsCostEstimateMode and picks the header brush from the
        /// view's resources, brCEHeader for cost estimates and brTreatmentHeader otherwise; the
        /// view must be attached, which is why the first assignment happens in WindowLoaded.
        /// </summary>
        private TreatmentMode TreatmentType
        {
            get { return _treatmentType; }
            set
            {
                _treatmentType = value;
                NotifyOfPropertyChange(() => TreatmentType);
                NotifyOfPropertyChange(() => IsCostEstimateMode);
                BackgroundBrush = TreatmentType == TreatmentMode.CostEstimate ?
                    (((this.GetView() as Views.AddTreatmentView) as FrameworkElement).Resources["brCEHeader"] as System.Windows.Media.SolidColorBrush)
                    : (((this.GetView() as Views.AddTreatmentView) as FrameworkElement).Resources["brTreatmentHeader"] as System.Windows.Media.SolidColorBrush);
            }
        }
        public bool IsCostEstimateMode
        {
            get { return TreatmentType == TreatmentMode.CostEstimate; }
        }

        public void PositionsCBLoaded(object sender, EventArgs args)
        {
            (sender as ComboBox).SelectedIndex = 0;
            // Setting SelectedIndex to 0 just before raises the selection change while this flag
            // is still false, so TreatmentModeChanged ignores that first programmatic change.
            isCBInitialised = true;

        }
        /// <summary>
        /// The combo box index is cast to TreatmentMode, so the item order must match the enum: 0
        /// is Treatment, 1 is CostEstimate; -1, no selection, is ignored.
        /// </summary>
        public void TreatmentModeChanged(object sender, EventArgs args)
        {
            if (!isCBInitialised) return;
            ComboBox cb = sender as ComboBox;
            if (cb.SelectedIndex == -1) return;
            TreatmentType = (TreatmentMode)(cb.SelectedIndex);
        }
        /// <summary>
        /// Cost-estimate lines are sorted by descending OrderNo while invoice lines keep the order
        /// of TreatmentLines. Both collections are new objects, so bindings receive a property
        /// change rather than item changes.
        /// </summary>
        public void FilterTreatmentLines()
        {
            this.TreatmentLinesCE = new BindableCollection<TreatmentLine>(this.TreatmentLines.Where(tl => tl.IsCostEstimate == true).OrderByDescending(tl => tl.OrderNo));
            this.TreatmentLinesInvoice = new BindableCollection<TreatmentLine>(this.TreatmentLines.Where(tl => tl.IsCostEstimate == false));
        }
        private bool isCBInitialised = false;
        private TreatmentMode _treatmentType;
        /// <summary>
        /// The member order matters because TreatmentModeChanged casts a combo box index to this
        /// enum.
        /// </summary>
        private enum TreatmentMode { Treatment, CostEstimate };
        public enum TreatmentStatusGroups { ReadyToPrint_Waiting, InWork_Waiting, ReadyToPrint_InWork }
        #endregion
    }
}
