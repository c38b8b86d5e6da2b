/*
 * Turns articles chosen from several catalogs, or whole treatment sets, into priced TreatmentLine
 * objects and hands them out through the TreatmentLineCreated event. The constructor copies the
 * catalog lists from SharedData. When each main-group TabControl raises Loaded, it is captured and
 * filled with tabs; a selected main group gets a child TabControl of groups, and a selected group
 * gets a WrapPanel of article buttons. A click, or an exact typed number, sets ArticleToAdd, which
 * builds the line and sets Price; the Price setter recomputes the line total. Practitioner, tariff
 * mode, date text, tooth and point value are shared state read whenever a line is built or added.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using SELRELIA.Translations;
using SELRELIA.Treatments.Views;
using PelleZo.ApiResponse;
using PelleZo.Mapper;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CalculationsService;

namespace SELRELIA.Treatments.ViewModels
{
    /// <summary>
    /// The Load methods cast GetView() to TreatmentsToolBoxView and read styles from its Resources,
    /// so they need this screen to be attached to a view of that type. Without it the cast gives
    /// null, and the resulting exception is caught and shown through ShowErrorView.
    /// </summary>
    public class TreatmentsToolBoxViewModel : Screen
    {
        /// <summary>
        /// Kept only so Close can call ActivateInvoiceToolBoxBtnClick on it.
        /// </summary>
        private AddTreatmentViewModel _addTreatmentViewModel;
        /// <summary>
        /// Used for the treatment-set request in LoadTreatmentSet and passed on to the teeth
        /// selection dialog.
        /// </summary>
        private readonly EndpointFactory _endpointFactory;

        /// <summary>
        /// Computes the rounded total of each line built in CreateTreatmentLine. Totals recomputed
        /// later by RecalculateTreatmentLine and CalculatePriceTarifChanged go through
        /// FinanceCalcManager instead.
        /// </summary>
        private ICalculationsManager _calculationsManager;

        private BindableCollection<TreatmentSetGroup> _tsGroups;
        private BindableCollection<TreatmentSetSubGroup> _tsSubGroups;
        private BindableCollection<TreatmentSet> _tsList;
        private BindableCollection<ArticleGroup> _artGroups;
        private BindableCollection<ArticleMainGroup> _artMainGroups;
        private BindableCollection<Article> _artList;
        private TabControl _groupsTabControl;
        private string _word;
        /// <summary>
        /// Multiplier for point-priced lines, set only through SetPointValue. Until that call it
        /// keeps the decimal default 0, so every points total computed here as quantity times
        /// points times this value comes out as 0.
        /// </summary>
        private decimal _pointValue;
        /// <summary>
        /// Last selected group of each section. The selection handlers compare the chosen tab's Tag
        /// against its id, so choosing the same group again does not rebuild the button panel. Null
        /// means nothing has been chosen yet, which always passes the comparison.
        /// </summary>
        private ArticleGroup selectedG;
        private ArticleGroup selectedDentG;
        private CustomArticleGroup selectedArtG;
        /// <summary>
        /// True while the free-text search box has focus. ArticleTextChanged only looks an article
        /// up by number when this is false.
        /// </summary>
        private bool _searchMode;
        private BindableCollection<Article> _searchArtList = new BindableCollection<Article>();
        private BindableCollection<ArticleCatalog> _articleCatalogs;
        private Article _selectedArticle;

        private Article _articleToAdd;
        /// <summary>
        /// Text of the article-number box. It is filled from the chosen article's No, cleared by
        /// CancelEditMode, and read by ArticleTextChanged for an exact number lookup.
        /// </summary>
        private string _wordNo;
        /// <summary>
        /// The line shown for editing before it is added; null when no article is chosen.
        /// </summary>
        private TreatmentLine _treatmentLine;
        private BindableCollection<Employee> _practitioners;
        private BindableCollection<TariffMode> _tariffModes;
        private BindableCollection<TariffType> _tariffTypes;
        private Employee _selectedPractitioner;
        private TariffMode _selectedTarifMode;
        /// <summary>
        /// The subgroup control is replaced by a new TabControl each time LoadTSSubGroups runs. The
        /// group control is captured once from the view.
        /// </summary>
        private TabControl _tsGroupsTabControl;
        private TabControl _tsSubGroupTabControl;
        /// <summary>
        /// Set when a subgroup tab is chosen. TakeSet_ButtonClick does nothing while it is still
        /// null.
        /// </summary>
        private TreatmentSetSubGroup selectedTSSubGroup;
        private string _treatmentSetText;
        private decimal _price;
        /// <summary>
        /// Captured by ArticleTBLoaded. ButtonArticle_Click and AddTreatmentLine call Focus on it
        /// directly, so that Loaded handler must have run before either of them. CancelEditMode
        /// uses a null-conditional call and does not need it.
        /// </summary>
        private TextBox _articleTextBox;
        /// <summary>
        /// Tooth text copied into ToothNo of every line added by AddTreatmentLine or
        /// TakeSet_ButtonClick. The constructor and SetAddingNew set it to an empty string.
        /// </summary>
        private string _selectedTooth;

        private string _addButtonText = "Add";

        private bool _IsCalendarOpen;

        private Calendar _CalendarDateOn;

        private SolidColorBrush _dateBorder;

        private bool _isBorderRed;

        /// <summary>
        /// Last practitioner and tariff mode reported by TreatmentPractitionerChanged and
        /// TreatmentTarifModeChanged. SetAddingNew copies them back into the selections. Both stay
        /// null until those methods are called.
        /// </summary>
        private Employee _treatmentEmployee;
        private TariffMode _treatmentTarifMode;

        private BindableCollection<Article> _laborArtList;
        private ArticleGroup selectedLaborG;
        private ArticleGroup selectedDHG;

        public bool IsBorderRed
        {
            get => _isBorderRed;
            set
            {
                _isBorderRed = value;
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }

        /// <summary>
        /// An orange border marks a date string that parsed. The setter derives IsBorderRed by
        /// comparing the new brush color against that same color string, so any other color,
        /// including the Red set for bad input, makes IsBorderRed true.
        /// </summary>
        public SolidColorBrush DateBorder
        {
            get => _dateBorder;
            set
            {
                _dateBorder = value;
                if (value.Color == (Color)ColorConverter.ConvertFromString("#fc944c"))
                    IsBorderRed = false;
                else
                    IsBorderRed = true;

                NotifyOfPropertyChange(() => DateBorder);
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }

        /// <summary>
        /// Private auto-property backing DateString; it starts as an empty string, not null.
        /// </summary>
        private string _dateString { get; set; } = "";

        /// <summary>
        /// The border changes only for certain lengths. Length 8 or 10 is parsed with
        /// DateTime.TryParse under the current culture: success gives orange, failure red. Length 0
        /// to 7, or exactly 9, gives red without parsing. Length 11 or more leaves the previous
        /// border as it was. A ten-character dd.MM.yyyy string, as written by the constructor, is
        /// parsed; one more typed digit keeps the old color. AddTreatmentLine checks the date
        /// separately through DateManager.ParseDate, so the border color itself never blocks
        /// adding.
        /// </summary>
        public string DateString
        {
            get => _dateString;
            set
            {
                _dateString = value;
                if (!value.IsNullOrEmpty() && (value.Length == 8 || value.Length == 10))
                {
                    if (DateTime.TryParse(DateString, out _))
                        DateBorder = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#fc944c"));
                    else
                        DateBorder = new SolidColorBrush(System.Windows.Media.Colors.Red);
                }
                else if (value != null && (value.Length < 8 || value.Length == 9))
                {
                    DateBorder = new SolidColorBrush(System.Windows.Media.Colors.Red);
                }

                NotifyOfPropertyChange(() => DateString);
            }
        }

        /// <summary>
        /// Captured by CalendarLoaded. SelectedDatesChanged reads its SelectedDate to refill
        /// DateString.
        /// </summary>
        public Calendar CalendarDateOn
        {
            get => _CalendarDateOn;
            set
            {
                _CalendarDateOn = value;
                NotifyOfPropertyChange(() => CalendarDateOn);
            }
        }

        /// <summary>
        /// Toggled by OpenCalendar, and forced to false after a date is picked or when
        /// ResetCalendar runs.
        /// </summary>
        public bool IsCalendarOpen
        {
            get => _IsCalendarOpen;
            set
            {
                _IsCalendarOpen = value;
                NotifyOfPropertyChange(() => IsCalendarOpen);
            }
        }

        public string SelectedTooth
        {
            get => _selectedTooth;
            set
            {
                _selectedTooth = value;
                NotifyOfPropertyChange(() => SelectedTooth);
            }
        }

        /// <summary>
        /// The constructor selects Practitioners[0], so the active practitioner list from
        /// SharedData must hold at least one entry or construction throws.
        /// </summary>
        public BindableCollection<Employee> Practitioners
        {
            get => _practitioners;
            set
            {
                _practitioners = value;
                NotifyOfPropertyChange(() => Practitioners);
            }
        }

        private BindableCollection<Laboratory> _laboratories;
        public BindableCollection<Laboratory> Laboratories
        {
            get => _laboratories;
            set
            {
                _laboratories = value;
                NotifyOfPropertyChange(() => Laboratories);
            }
        }

        /// <summary>
        /// Holds only tariff modes whose IdPriceType is Points. The constructor selects index 0, so
        /// at least one such mode must exist. GetTarifModeForArticle and NewTreatmentLine read
        /// SelectedTarifMode.IdTariffMode, so a null selection stops line creation.
        /// </summary>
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

        public BindableCollection<TreatmentSetGroup> TsGroups
        {
            get => _tsGroups;
            set
            {
                _tsGroups = value;
                NotifyOfPropertyChange(() => TsGroups);
            }
        }

        public BindableCollection<TreatmentSetSubGroup> TsSubGroups
        {
            get => _tsSubGroups;
            set
            {
                _tsSubGroups = value;
                NotifyOfPropertyChange(() => TsSubGroups);
            }
        }

        public BindableCollection<TreatmentSet> TsList
        {
            get => _tsList;
            set
            {
                _tsList = value;
                NotifyOfPropertyChange(() => TsList);
            }
        }

        /// <summary>
        /// Replaced by LoadGroups with only the groups of the selected main group.
        /// GroupTabControl_SelectionChanged resolves tab Tags against this filtered set.
        /// </summary>
        public BindableCollection<ArticleGroup> ArtGroups
        {
            get => _artGroups;
            set
            {
                _artGroups = value;
                NotifyOfPropertyChange(() => ArtGroups);
            }
        }

        /// <summary>
        /// Only main groups of the DENTOTAR catalog. The Dent, Labor and DH sections have their own
        /// collections, each filtered by its catalog id from the same SharedData.ArtMainGroups
        /// list.
        /// </summary>
        public BindableCollection<ArticleMainGroup> ArtMainGroups
        {
            get => _artMainGroups;
            set
            {
                _artMainGroups = value;
                NotifyOfPropertyChange(() => ArtMainGroups);
            }
        }

        private TabControl _articleTabControl;
        /// <summary>
        /// Captured by ArtCatalogTabControl_Loaded. SetActiveCatalog switches its SelectedIndex and
        /// leaves it alone while this is still null.
        /// </summary>
        public TabControl ArticleTabControl
        {
            get => _articleTabControl;
            set
            {
                _articleTabControl = value;
                NotifyOfPropertyChange(() => ArticleTabControl);
            }
        }

        private BindableCollection<ArticleMainGroup> _dentMainGroups;
        public BindableCollection<ArticleMainGroup> DentMainGroups
        {
            get => _dentMainGroups;
            set
            {
                _dentMainGroups = value;
                NotifyOfPropertyChange(() => DentMainGroups);
            }
        }

        private BindableCollection<ArticleGroup> _dentGroups;
        public BindableCollection<ArticleGroup> DentGroups
        {
            get => _dentGroups;
            set
            {
                _dentGroups = value;
                NotifyOfPropertyChange(() => DentGroups);
            }
        }

        private BindableCollection<ArticleMainGroup> _laborMainGroups;
        public BindableCollection<ArticleMainGroup> LaborMainGroups
        {
            get => _laborMainGroups;
            set
            {
                _laborMainGroups = value;
                NotifyOfPropertyChange(() => LaborMainGroups);
            }
        }

        private BindableCollection<ArticleGroup> _laborGroups;
        public BindableCollection<ArticleGroup> LaborGroups
        {
            get => _laborGroups;
            set
            {
                _laborGroups = value;
                NotifyOfPropertyChange(() => LaborGroups);
            }
        }

        private BindableCollection<ArticleMainGroup> _DHMainGroups;
        public BindableCollection<ArticleMainGroup> DHMainGroups
        {
            get => _DHMainGroups;
            set
            {
                _DHMainGroups = value;
                NotifyOfPropertyChange(() => DHMainGroups);
            }
        }

        private BindableCollection<ArticleGroup> _DHGroups;
        public BindableCollection<ArticleGroup> DHGroups
        {
            get => _DHGroups;
            set
            {
                _DHGroups = value;
                NotifyOfPropertyChange(() => DHGroups);
            }
        }

        private BindableCollection<CustomArticleMainGroup> _customArtMainGroups;
        public BindableCollection<CustomArticleMainGroup> CustomArtMainGroups
        {
            get => _customArtMainGroups;
            set
            {
                _customArtMainGroups = value;
                NotifyOfPropertyChange(() => CustomArtMainGroups);
            }
        }

        private BindableCollection<CustomArticleGroup> _customArtGroups;
        public BindableCollection<CustomArticleGroup> CustomArtGroups
        {
            get => _customArtGroups;
            set
            {
                _customArtGroups = value;
                NotifyOfPropertyChange(() => CustomArtGroups);
            }
        }

        /// <summary>
        /// Shared by the DENTOTAR, DH and Labor button builders, so it holds the articles of
        /// whichever of those sections built buttons last.
        /// </summary>
        public BindableCollection<Article> ArtList
        {
            get => _artList;
            set
            {
                _artList = value;
                NotifyOfPropertyChange(() => ArtList);
            }
        }

        private BindableCollection<Article> _customArtList;
        public BindableCollection<Article> CustomArtList
        {
            get => _customArtList;
            set
            {
                _customArtList = value;
                NotifyOfPropertyChange(() => CustomArtList);
            }
        }

        private BindableCollection<Article> _dentArtList;
        public BindableCollection<Article> DentArtList
        {
            get => _dentArtList;
            set
            {
                _dentArtList = value;
                NotifyOfPropertyChange(() => DentArtList);
            }
        }

        /// <summary>
        /// Result of FilterArticles; it starts as every article in SharedData.Articles.
        /// </summary>
        public BindableCollection<Article> SearchArtList
        {
            get => _searchArtList;
            set
            {
                _searchArtList = value;
                NotifyOfPropertyChange(() => SearchArtList);
            }
        }

        /// <summary>
        /// Also acts as a load-once flag: MainGroupsLoaded returns early once this is set, so the
        /// main tabs are built only on the first Loaded event. The other main-group TabControl
        /// properties and TSGroupsTabControl are used the same way.
        /// </summary>
        public TabControl MainGroupsTabControl
        {
            get => _groupsTabControl;
            set
            {
                _groupsTabControl = value;
                NotifyOfPropertyChange(() => MainGroupsTabControl);
            }
        }

        /// <summary>
        /// Starts as an empty TabControl so SetActiveCatalog can set its Visibility before
        /// LoadGroups has run. LoadGroups replaces it with a new control each time a main group is
        /// loaded.
        /// </summary>
        TabControl _groupTabControl = new TabControl();
        public TabControl GroupTabControl
        {
            get => _groupTabControl;
            set
            {
                _groupTabControl = value;
                NotifyOfPropertyChange(() => GroupTabControl);
            }
        }

        private TabControl _dentGroupsTabControl;
        public TabControl DentMainGroupsTabControl
        {
            get => _dentGroupsTabControl;
            set
            {
                _dentGroupsTabControl = value;
                NotifyOfPropertyChange(() => DentMainGroupsTabControl);
            }
        }

        private TabControl _dentGroupTabControl;
        public TabControl DentGroupTabControl
        {
            get => _dentGroupTabControl;
            set
            {
                _dentGroupTabControl = value;
                NotifyOfPropertyChange(() => DentGroupTabControl);
            }
        }

        private TabControl _laborGroupsTabControl;
        public TabControl LaborMainGroupsTabControl
        {
            get => _laborGroupsTabControl;
            set
            {
                _laborGroupsTabControl = value;
                NotifyOfPropertyChange(() => LaborMainGroupsTabControl);
            }
        }

        private TabControl _DHGroupsTabControl;
        public TabControl DHMainGroupsTabControl
        {
            get => _DHGroupsTabControl;
            set
            {
                _DHGroupsTabControl = value;
                NotifyOfPropertyChange(() => DHMainGroupsTabControl);
            }
        }

        private TabControl _laborGroupTabControl;
        public TabControl LaborGroupTabControl
        {
            get => _laborGroupTabControl;
            set
            {
                _laborGroupTabControl = value;
                NotifyOfPropertyChange(() => LaborGroupTabControl);
            }
        }

        private TabControl _DHGroupTabControl;
        public TabControl DHGroupTabControl
        {
            get => _DHGroupTabControl;
            set
            {
                _DHGroupTabControl = value;
                NotifyOfPropertyChange(() => DHGroupTabControl);
            }
        }

        private TabControl _artGroupsTabControl;
        public TabControl ArtMainGroupsTabControl
        {
            get => _artGroupsTabControl;
            set
            {
                _artGroupsTabControl = value;
                NotifyOfPropertyChange(() => ArtMainGroupsTabControl);
            }
        }

        private TabControl _artGroupTabControl;
        public TabControl ArtGroupTabControl
        {
            get => _artGroupTabControl;
            set
            {
                _artGroupTabControl = value;
                NotifyOfPropertyChange(() => ArtGroupTabControl);
            }
        }

        public TabControl TSGroupsTabControl
        {
            get => _tsGroupsTabControl;
            set
            {
                _tsGroupsTabControl = value;
                NotifyOfPropertyChange(() => TSGroupsTabControl);
            }
        }

        public TabControl TSSubGroupTabControl
        {
            get => _tsSubGroupTabControl;
            set
            {
                _tsSubGroupTabControl = value;
                NotifyOfPropertyChange(() => TSSubGroupTabControl);
            }
        }

        /// <summary>
        /// Text listing of the loaded treatment set, built by TreatmentSetToText.
        /// </summary>
        public string TreatmentSetText
        {
            get => _treatmentSetText;
            set
            {
                _treatmentSetText = value;
                NotifyOfPropertyChange(() => TreatmentSetText);
            }
        }

        /// <summary>
        /// Free-text search input; TextChanged filters SearchArtList by it.
        /// </summary>
        public string Word
        {
            get => _word;
            set
            {
                _word = value;
                NotifyOfPropertyChange(() => Word);
            }
        }

        public string WordNo
        {
            get => _wordNo;
            set
            {
                _wordNo = value;
                NotifyOfPropertyChange(() => WordNo);
            }
        }

        public bool SearchMode
        {
            get => _searchMode;
            set
            {
                _searchMode = value;
                NotifyOfPropertyChange(() => SearchMode);
            }
        }

        public TariffMode SelectedTarifMode
        {
            get => _selectedTarifMode;
            set
            {
                _selectedTarifMode = value;
                NotifyOfPropertyChange(() => SelectedTarifMode);
            }
        }

        public Employee SelectedPractitioner
        {
            get => _selectedPractitioner;
            set
            {
                _selectedPractitioner = value;
                NotifyOfPropertyChange(() => SelectedPractitioner);
            }
        }

        private Laboratory _selectedLab;
        public Laboratory SelectedLab
        {
            get => _selectedLab;
            set
            {
                _selectedLab = value;
                NotifyOfPropertyChange(() => SelectedLab);
            }
        }


        /// <summary>
        /// A non-null selection is forwarded to ArticleToAdd, which builds a new line. Setting null
        /// leaves ArticleToAdd and the current line untouched.
        /// </summary>
        public Article SelectedArticle
        {
            get => _selectedArticle;
            set
            {
                _selectedArticle = value;
                NotifyOfPropertyChange(() => SelectedArticle);

                if (_selectedArticle != null)
                {
                    ArticleToAdd = SelectedArticle;
                }
            }
        }

        public string AddButtonText
        {
            get => _addButtonText;
            set
            {
                _addButtonText = value;
                NotifyOfPropertyChange(() => AddButtonText);
            }
        }

        private bool _editMode;
        /// <summary>
        /// Switches the add button's label between "Save" while editing and "Add" otherwise.
        /// AddTreatmentLine never reads this flag, so the same event is raised in both modes.
        /// </summary>
        public bool EditMode
        {
            get => _editMode;
            set
            {
                _editMode = value;

                if (_editMode)
                {
                    AddButtonText = "Save";
                    return;
                }

                AddButtonText = "Add";

                NotifyOfPropertyChange(() => EditMode);
            }
        }

        /// <summary>
        /// Setting a non-null line pulls its Points or Price into Price. The Price setter writes
        /// that value back and recomputes Total from quantity, price and the current point value.
        /// WordNo follows the line's No. Setting null only clears the field and notifies.
        /// </summary>
        public TreatmentLine TreatmentLine
        {
            get => _treatmentLine;
            set
            {
                _treatmentLine = value;

                if (_treatmentLine != null)
                {
                    RecalculatePrice();
                    WordNo = _treatmentLine.No;
                }

                NotifyOfPropertyChange(() => TreatmentLine);
            }
        }

        /// <summary>
        /// Every assignment runs RecalculateTreatmentLine, which copies the value into the line's
        /// Points or Price, according to its price type, and rounds a new Total. With no line set,
        /// the value is only stored.
        /// </summary>
        public decimal Price
        {
            get => _price;
            set
            {
                _price = value;
                RecalculateTreatmentLine();
                NotifyOfPropertyChange(() => Price);
            }
        }

        /// <summary>
        /// A non-null article builds a fresh line with quantity 1 through
        /// CreateTreatmentLineFromArticle and fills WordNo with the article number. Null clears
        /// TreatmentLine.
        /// </summary>
        public Article ArticleToAdd
        {
            get => _articleToAdd;
            set
            {
                _articleToAdd = value;
                NotifyOfPropertyChange(() => ArticleToAdd);
                if (ArticleToAdd != null)
                {
                    CreateTreatmentLineFromArticle();
                    WordNo = ArticleToAdd.No;
                }
                else
                    TreatmentLine = null;
            }
        }


        /// <summary>
        /// Visibility of the laboratory and practitioner combo boxes, swapped by
        /// ArtCatalogTabControl_SelectionChanged. Both keep the enum default, Visible, until the
        /// first tab change.
        /// </summary>
        private Visibility _laboratoiesCBVis;
        public Visibility LaboratoiesCBVis
        {
            get => _laboratoiesCBVis;
            set
            {
                _laboratoiesCBVis = value;
                NotifyOfPropertyChange(() => LaboratoiesCBVis);
            }
        }

        private Visibility _practitionersCBVis;
        public Visibility PractitionersCBVis
        {
            get => _practitionersCBVis;
            set
            {
                _practitionersCBVis = value;
                NotifyOfPropertyChange(() => PractitionersCBVis);
            }
        }

        /// <summary>
        /// This and the other section flags (LaborVis, ArtVis, DHVis, DentVis) are set by
        /// SetActiveCatalog.
        /// </summary>
        private Visibility _dentotarVis;
        public Visibility DentotarVis
        {
            get => _dentotarVis;
            set
            {
                _dentotarVis = value;
                NotifyOfPropertyChange(() => DentotarVis);
            }
        }

        private Visibility _laborVis;
        public Visibility LaborVis
        {
            get => _laborVis;
            set
            {
                _laborVis = value;
                NotifyOfPropertyChange(() => LaborVis);
            }
        }

        private Visibility _artVis;
        public Visibility ArtVis
        {
            get => _artVis;
            set
            {
                _artVis = value;
                NotifyOfPropertyChange(() => ArtVis);
            }
        }

        private Visibility _DHVis;
        public Visibility DHVis
        {
            get { return _DHVis; }
            set
            {
                _DHVis = value;
                NotifyOfPropertyChange(() => DHVis);
            }
        }

        private readonly List<Clinic_ArticleCatalog> _clinic_ArticleCatalogs;

        /// <summary>
        /// Date given at construction, or today when none was given. ResetCalendar restores
        /// DateString from it.
        /// </summary>
        private DateTime selectedDateApp = DateTime.Today;
        /// <summary>
        /// Currently chosen main group of each section. The Load*MainGroups methods default each to
        /// the first entry and reselect its tab when they rebuild the tabs.
        /// </summary>
        private CustomArticleMainGroup selectedArtMG;
        private ArticleMainGroup selectedMG;
        private ArticleMainGroup selectedDentMG;
        private ArticleMainGroup selectedDHMG;
        private ArticleMainGroup selectedLaborMG;
        private TreatmentSetGroup selectedTSGroup;

        private Visibility _dentVis;
        public Visibility DentVis
        {
            get { return _dentVis; }
            set
            {
                _dentVis = value;
                NotifyOfPropertyChange(() => DentVis);
            }
        }

        /// <summary>
        /// Raised with a single line by AddTreatmentLine, or with one line per treatment-set entry
        /// by TakeSet_ButtonClick. The list is built fresh for each raise and not kept by this
        /// model.
        /// </summary>
        public event EventHandler<List<TreatmentLine>> TreatmentLineCreated;

        /// <summary>
        /// Copies the lookup lists from SharedData into bindable collections.
        /// SharedData.TreatmentSetGroups must be non-empty because First() is called on it, and
        /// Practitioners and TariffModes need at least one entry for the index-0 selections.
        /// DateString starts from selectedDate or today, formatted as dd.MM.yyyy.
        /// </summary>
        public TreatmentsToolBoxViewModel(EndpointFactory endpointFactory, ICalculationsManager calculationsManager, AddTreatmentViewModel addTreatmentViewModel, DateTime? selectedDate = null)
        {
            _addTreatmentViewModel = addTreatmentViewModel;
            _endpointFactory = endpointFactory;

            TsGroups = new BindableCollection<TreatmentSetGroup>(SharedData.TreatmentSetGroups);
            // Initial subgroups are those of the first treatment-set group, the same group
            // LoadTSGroups selects by default.
            TsSubGroups = new BindableCollection<TreatmentSetSubGroup>(SharedData.TreatmentSetSubGroups.Where(g => g.IdTreatmentSetGroup == TsGroups.First().IdTreatmentSetGroup));
            ArtGroups = new BindableCollection<ArticleGroup>(SharedData.ArtGroups);
            ArtMainGroups = new BindableCollection<ArticleMainGroup>(SharedData.ArtMainGroups.Where(g => g.IdArticleCatalog == (int)Enums.ArticleCatalogs.DENTOTAR));
            DentMainGroups = new BindableCollection<ArticleMainGroup>(SharedData.ArtMainGroups.Where(g => g.IdArticleCatalog == (int)Enums.ArticleCatalogs.DENTTarif));
            LaborMainGroups = new BindableCollection<ArticleMainGroup>(SharedData.ArtMainGroups.Where(g => g.IdArticleCatalog == (int)Enums.ArticleCatalogs.LaborTarif));
            DHMainGroups = new BindableCollection<ArticleMainGroup>(SharedData.ArtMainGroups.Where(g => g.IdArticleCatalog == (int)Enums.ArticleCatalogs.DHTarif));
            SearchArtList = new BindableCollection<Article>(SharedData.Articles);
            ArticleCatalogs = new BindableCollection<ArticleCatalog>(SharedData.ArticleCatalogs);
            Practitioners = new BindableCollection<Employee>(SharedData.ActivePractitioners);
            Laboratories = new BindableCollection<Laboratory>(SharedData.Laboratories);
            TariffModes = new BindableCollection<TariffMode>(SharedData.TariffModes.Where(m => m.IdPriceType == (int)Enums.PriceType.Points));
            CustomArtGroups = new BindableCollection<CustomArticleGroup>(SharedData.CustomArtGroups);
            // The Artikel catalog uses separate custom group lists, keyed by
            // IdCustomArticleMainGroup and IdCustomArticleGroup instead of the article group ids.
            CustomArtMainGroups = new BindableCollection<CustomArticleMainGroup>(SharedData.CustomArtMainGroups.Where(g => g.IdArticleCatalog == (int)Enums.ArticleCatalogs.Artikel));

            selectedDateApp = selectedDate ?? DateTime.Today;
            DateString = selectedDateApp.ToString("dd.MM.yyyy");
            SelectedPractitioner = Practitioners[0];
            SelectedTarifMode = TariffModes[0];
            SelectedTooth = string.Empty;
            _calculationsManager = calculationsManager;

        }

        /// <summary>
        /// A null id selects the first practitioner but leaves _treatmentEmployee as it was. An id
        /// not in the list sets both SelectedPractitioner and _treatmentEmployee to null.
        /// </summary>
        public void TreatmentPractitionerChanged(string idEmployee)
        {
            if (idEmployee != null)
            {
                SelectedPractitioner = Practitioners.Where(p => p.IdEmployee == idEmployee).FirstOrDefault();
                _treatmentEmployee = SelectedPractitioner;
            }
            else
            {
                SelectedPractitioner = Practitioners.FirstOrDefault();
            }
        }

        /// <summary>
        /// The chosen mode is remembered for SetAddingNew. An unknown id sets both the selection
        /// and the remembered mode to null.
        /// </summary>
        public void TreatmentTarifModeChanged(int idTarifMode)
        {
            SelectedTarifMode = TariffModes.Where(p => p.IdTariffMode == idTarifMode).FirstOrDefault();
            _treatmentTarifMode = SelectedTarifMode;
        }

        /// <summary>
        /// Returns the form to a blank entry. The date goes back to the construction date,
        /// practitioner and tariff mode to the remembered treatment values, and the tooth is
        /// cleared. CancelEditMode drops the current line and leaves edit mode.
        /// </summary>
        public void SetAddingNew()
        {
            ResetCalendar();
            SelectedPractitioner = _treatmentEmployee;
            SelectedTarifMode = _treatmentTarifMode;
            SelectedTooth = "";
            CancelEditMode();
        }

        /// <summary>
        /// Shows the article sections that fit the active catalog. The Labor and Artikel tabs
        /// depend only on clinic_ArticleCatalogs and are collapsed when it is null or lacks that
        /// catalog. The switch then picks one of the Dent, DH or DENTOTAR sections. A null catalog
        /// changes nothing at all.
        /// </summary>
        public void SetActiveCatalog(ArticleCatalog articleCatalog, List<Clinic_ArticleCatalog> clinic_ArticleCatalogs = null)
        {
            if (articleCatalog == null)
                return;

            LaborVis = clinic_ArticleCatalogs != null && clinic_ArticleCatalogs.Any(c => c.IdArticleCatalog == (int)Enums.ArticleCatalogs.LaborTarif) ? Visibility.Visible : Visibility.Collapsed;
            ArtVis = clinic_ArticleCatalogs != null && clinic_ArticleCatalogs.Any(c => c.IdArticleCatalog == (int)Enums.ArticleCatalogs.Artikel) ? Visibility.Visible : Visibility.Collapsed;

            // Labor group tabs are made visible for every catalog; no switch case collapses them.
            if (LaborGroupTabControl != null)
                LaborGroupTabControl.Visibility = Visibility.Visible;
            // Catalog id 2 shows the Dent section and selects tab index 3; id 4 shows DH and
            // selects index 2; any other id shows DENTOTAR and selects index 1. Child TabControls
            // that are still null, because their main tabs never loaded, are skipped.
            switch (articleCatalog.IdArticleCatalog)
            {
                case 2:
                    DHVis = Visibility.Collapsed;
                    DentVis = Visibility.Visible;
                    DentotarVis = Visibility.Collapsed;
                    if (DHGroupTabControl != null)
                        DHGroupTabControl.Visibility = Visibility.Collapsed;
                    if (GroupTabControl != null)
                        GroupTabControl.Visibility = Visibility.Collapsed;
                    if (DentGroupTabControl != null)
                        DentGroupTabControl.Visibility = Visibility.Visible;

                    if (ArticleTabControl != null)
                    {
                        ArticleTabControl.SelectedIndex = 3;
                        NotifyOfPropertyChange(() => ArticleTabControl);
                    }

                    break;

                case 4:
                    DentVis = Visibility.Collapsed;
                    DentotarVis = Visibility.Collapsed;
                    DHVis = Visibility.Visible;

                    if (DHGroupTabControl != null)
                        DHGroupTabControl.Visibility = Visibility.Visible;
                    if (GroupTabControl != null)
                        GroupTabControl.Visibility = Visibility.Collapsed;
                    if (DentGroupTabControl != null)
                        DentGroupTabControl.Visibility = Visibility.Collapsed;

                    if (ArticleTabControl != null)
                    {
                        ArticleTabControl.SelectedIndex = 2;
                        NotifyOfPropertyChange(() => ArticleTabControl);
                    }

                    break;

                default:
                    if (ArticleTabControl != null)
                    {
                        ArticleTabControl.SelectedIndex = 1;
                        NotifyOfPropertyChange(() => ArticleTabControl);
                    }

                    DHVis = Visibility.Collapsed;
                    DentVis = Visibility.Collapsed;
                    DentotarVis = Visibility.Visible;

                    if (DHGroupTabControl != null)
                        DHGroupTabControl.Visibility = Visibility.Collapsed;
                    if (GroupTabControl != null)
                        GroupTabControl.Visibility = Visibility.Visible;
                    if (DentGroupTabControl != null)
                        DentGroupTabControl.Visibility = Visibility.Collapsed;

                    break;
            }

        }

        /// <summary>
        /// Only captures the catalog TabControl so SetActiveCatalog can switch its tab later. It
        /// contains no await, so it completes synchronously.
        /// </summary>
        public async Task ArtCatalogTabControl_Loaded(object sender, SelectionChangedEventArgs e)
        {
            ArticleTabControl = (TabControl)sender;
        }

        /// <summary>
        /// The choice rests on the exact header string "Labor tarif". Renaming that tab header in
        /// the view changes which combo box is shown on it.
        /// </summary>
        public async Task ArtCatalogTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabControl = (TabControl)sender;
            var selectedTab = tabControl.SelectedItem as TabItem;

            // On the labor tariff tab show the laboratory combobox, otherwise the practitioner combobox
            if ((string)selectedTab.Header != "Labor tarif")
            {
                LaboratoiesCBVis = Visibility.Collapsed;
                PractitionersCBVis = Visibility.Visible;
            }
            else
            {
                LaboratoiesCBVis = Visibility.Visible;
                PractitionersCBVis = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Runs on every Loaded event of the Artikel main tab control but builds the tabs only the
        /// first time, while the property is still null. Exceptions from building are shown through
        /// ShowErrorView, not rethrown.
        /// </summary>
        public async Task ArtMainGroupsLoaded(object sender, EventArgs args)
        {
            try
            {
                if (ArtMainGroupsTabControl != null)
                    return;

                ArtMainGroupsTabControl = sender as TabControl;
                await ArtLoadMainGroups();
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Tags hold ids as objects, so both sides are compared as strings. A SelectionChanged
        /// bubbling up from the nested group TabControl leaves this control's SelectedItem
        /// unchanged, so the id check stops a rebuild. selectedArtMG must already be set, which
        /// ArtLoadMainGroups does before adding tabs.
        /// </summary>
        public async Task ArtMainGroupsTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected = ArtMainGroupsTabControl.SelectedItem as TabItem;

            if (selected != null && selected.Tag.ToString() != selectedArtMG.IdCustomArticleMainGroup.ToString())
            {
                selectedArtMG = CustomArtMainGroups.Where(g => g.IdCustomArticleMainGroup.ToString() == selected.Tag.ToString()).FirstOrDefault();
                await LoadArtGroups(selected);
            }

        }

        /// <summary>
        /// Rebuilds the main tabs from CustomArtMainGroups. With no stored selection it takes the
        /// first group; with an empty list that is null and no tab gets selected. Each Tag carries
        /// the group id for the selection handler. The stored group's tab is selected and its child
        /// tabs are built right away.
        /// </summary>
        public async Task ArtLoadMainGroups()
        {
            try
            {
                if (selectedArtMG == null)
                {
                    selectedArtMG = CustomArtMainGroups.FirstOrDefault();
                }

                // Main tabs use the resource key "CustomSubTabItemStyle", while the child builders
                // use "CustomSUBTabItemStyle"; both keys are looked up as written.
                var st = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomSubTabItemStyle"] as Style);

                ArtMainGroupsTabControl.Items.Clear();
                foreach (var group in CustomArtMainGroups)
                {
                    var item = new TabItem();
                    item.Header = group.Name;
                    item.Style = st;
                    item.Tag = group.IdCustomArticleMainGroup;

                    ArtMainGroupsTabControl.Items.Add(item);

                    if (selectedArtMG != null && group.IdCustomArticleMainGroup == selectedArtMG.IdCustomArticleMainGroup)
                    {
                        // A selection handler reacting to this tab finds the same id already in
                        // selectedArtMG and skips its own build, so the child tabs are built once,
                        // by the call below.
                        item.IsSelected = true;
                        await LoadArtGroups(item);
                    }
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Creates a new TabControl with one tab per custom group of the selected main group and
        /// makes it the parent tab's content. The handler is attached to each new control. The
        /// field always points at the newest control, which is the one the handler reads.
        /// selectedArtG is not reset here.
        /// </summary>
        public async Task LoadArtGroups(TabItem parentTabItem)
        {
            try
            {
                if (selectedArtMG != null)
                {
                    CustomArtGroups = new BindableCollection<CustomArticleGroup>(SharedData.CustomArtGroups.Where(g => g.IdCustomArticleMainGroup == selectedArtMG.IdCustomArticleMainGroup));
                    var st = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomSUBTabItemStyle"] as Style);
                    var tabControlStyle = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomTabControlStyle"] as Style);
                    ArtGroupTabControl = new TabControl();
                    ArtGroupTabControl.Style = tabControlStyle;
                    ArtGroupTabControl.SelectionChanged += ArtGroupTabControl_SelectionChanged;
                    foreach (var group in CustomArtGroups)
                    {
                        var item = new TabItem();
                        item.Header = group.Name;
                        item.Style = st;
                        item.Tag = group.IdCustomArticleGroup;

                        ArtGroupTabControl.Items.Add(item);
                    }

                    parentTabItem.Content = ArtGroupTabControl;
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Only events whose source is a TabControl go through. A null selectedArtG (first choice)
        /// always passes; otherwise a tab whose Tag matches the stored group is skipped.
        /// LoadArtButtons is started without await and catches its own exceptions.
        /// </summary>
        void ArtGroupTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is TabControl)
            {
                var selected = ArtGroupTabControl.SelectedItem as TabItem;

                if (selectedArtG == null || selected.Tag.ToString() != selectedArtG.IdCustomArticleGroup.ToString())
                {
                    selectedArtG = CustomArtGroups.Where(g => g.IdCustomArticleGroup.ToString() == selected.Tag.ToString()).FirstOrDefault();
                    LoadArtButtons(selected);
                }
            }
        }

        void ArtGroupTabControl_PreviewMouseLeftButtonUc(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var selected = ArtGroupTabControl.SelectedItem as TabItem;

            if (selected.Tag.ToString() != selectedArtG.IdCustomArticleGroup.ToString())
            {
                selectedArtG = CustomArtGroups.Where(g => g.IdCustomArticleGroup.ToString() == selected.Tag.ToString()).FirstOrDefault();
                LoadArtButtons(selected);
            }
        }

        /// <summary>
        /// Fills the chosen group tab with a WrapPanel holding one button per custom article of
        /// selectedArtG. Each button's Tag is the IdArticle, and its click goes to
        /// ButtonArticle_Click, which resolves that id against SharedData.Articles.
        /// </summary>
        public async Task LoadArtButtons(TabItem parentTabItem)
        {
            try
            {
                if (selectedArtG != null)
                {
                    CustomArtList = new BindableCollection<Article>(SharedData.ArticlesCustom.Where(g => g.IdCustomArticleGroup == selectedArtG.IdCustomArticleGroup));
                    var customPanel = new WrapPanel();
                    customPanel.Background = Brushes.White;
                    var btnStyle = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomButtonStyleToolBox"] as Style);
                    foreach (var item in CustomArtList)
                    {
                        var btn = new System.Windows.Controls.Button();
                        btn.Content = item.ButtonText;
                        btn.Tag = item.IdArticle;
                        btn.Style = btnStyle;
                        btn.Click += ButtonArticle_Click;

                        customPanel.Children.Add(btn);
                    }

                    parentTabItem.Content = customPanel;
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Same id comparison as the Artikel handler. A tab whose Tag equals selectedMG's id,
        /// including one reached through a bubbled child selection, rebuilds nothing. selectedMG
        /// must be set first, which LoadMainGroups does.
        /// </summary>
        public async Task MainGroupsTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected = MainGroupsTabControl.SelectedItem as TabItem;
            if (selected != null)
            {
                if (selected.Tag.ToString() != selectedMG.IdArticleMainGroup.ToString())
                {
                    selectedMG = ArtMainGroups.Where(g => g.IdArticleMainGroup.ToString() == selected.Tag.ToString()).FirstOrDefault();
                    await LoadGroups(selected);
                }
            }
        }

        /// <summary>
        /// Load-once wrapper for the DENTOTAR main tabs, built on the first Loaded event only.
        /// </summary>
        public async Task MainGroupsLoaded(object sender, EventArgs args)
        {
            try
            {
                if (MainGroupsTabControl != null)
                    return;

                MainGroupsTabControl = sender as TabControl;
                await LoadMainGroups();
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// The default uses First(), so an empty ArtMainGroups throws before Items.Clear. The catch
        /// shows the error and no tabs are built.
        /// </summary>
        public async Task LoadMainGroups()
        {
            try
            {
                if (selectedMG == null)
                {
                    selectedMG = ArtMainGroups.First();
                }

                var st = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomSubTabItemStyle"] as Style);

                MainGroupsTabControl.Items.Clear();
                foreach (var group in ArtMainGroups)
                {
                    var item = new TabItem();
                    item.Header = group.Name;
                    item.Style = st;
                    item.Tag = group.IdArticleMainGroup;

                    MainGroupsTabControl.Items.Add(item);

                    if (selectedMG != null && group.IdArticleMainGroup == selectedMG.IdArticleMainGroup)
                    {
                        item.IsSelected = true;
                        await LoadGroups(item);
                    }
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Builds the DENTOTAR group tabs for selectedMG and places them as the content of the main
        /// tab, as LoadArtGroups does for custom groups.
        /// </summary>
        public async Task LoadGroups(TabItem parentTabItem)
        {
            try
            {
                if (selectedMG != null)
                {
                    ArtGroups = new BindableCollection<ArticleGroup>(SharedData.ArtGroups.Where(g => g.IdArticleMainGroup == selectedMG.IdArticleMainGroup));
                    var st = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomSUBTabItemStyle"] as Style);
                    var tabControlStyle = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomTabControlStyle"] as Style);
                    GroupTabControl = new TabControl();
                    GroupTabControl.Style = tabControlStyle;
                    GroupTabControl.SelectionChanged += GroupTabControl_SelectionChanged;
                    foreach (var group in ArtGroups)
                    {
                        var item = new TabItem();
                        item.Header = group.Name;
                        item.Style = st;
                        item.Tag = group.IdArticleGroup;

                        GroupTabControl.Items.Add(item);
                    }
                    parentTabItem.Content = GroupTabControl;
                }

            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Same flow as the Artikel group handler, resolving the Tag against ArtGroups and loading
        /// that group's buttons without await.
        /// </summary>
        void GroupTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is TabControl)
            {
                var selected = GroupTabControl.SelectedItem as TabItem;

                if (selectedG == null || selected.Tag.ToString() != selectedG.IdArticleGroup.ToString())
                {
                    selectedG = ArtGroups.Where(g => g.IdArticleGroup.ToString() == selected.Tag.ToString()).FirstOrDefault();
                    LoadButtons(selected);
                }
            }
        }

        void GroupTabControl_PreviewMouseLeftButtonUc(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var selected = GroupTabControl.SelectedItem as TabItem;

            if (selected.Tag.ToString() != selectedG.IdArticleGroup.ToString())
            {
                selectedG = ArtGroups.Where(g => g.IdArticleGroup.ToString() == selected.Tag.ToString()).FirstOrDefault();
                LoadButtons(selected);
            }
        }

        /// <summary>
        /// Buttons for the DENTOTAR group come from SharedData.Articles filtered by selectedG and
        /// are stored in the shared ArtList.
        /// </summary>
        public async Task LoadButtons(TabItem parentTabItem)
        {
            try
            {
                if (selectedG != null)
                {
                    ArtList = new BindableCollection<Article>(SharedData.Articles.Where(g => g.IdArticleGroup == selectedG.IdArticleGroup));
                    var panel = new WrapPanel();
                    panel.Background = Brushes.Transparent;
                    var btnStyle = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomButtonStyleToolBox"] as Style);
                    foreach (var item in ArtList)
                    {
                        var btn = new System.Windows.Controls.Button();
                        btn.Content = item.ButtonText;
                        btn.Tag = item.IdArticle;
                        btn.Style = btnStyle;
                        btn.Click += ButtonArticle_Click;

                        panel.Children.Add(btn);
                    }

                    parentTabItem.Content = panel;
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Common click handler for every article button. Leaving edit mode first discards any line
        /// being edited. A null Tag becomes an empty id that matches no article; an unknown id
        /// changes nothing. Otherwise ArticleToAdd builds the line and focus moves to the article
        /// number box.
        /// </summary>
        private void ButtonArticle_Click(object sender, RoutedEventArgs e)
        {
            CancelEditMode();

            var idArticle = "";
            if (((Button)sender).Tag != null)
                idArticle = ((Button)sender).Tag.ToString();

            var article = SharedData.Articles.Where(a => a.IdArticle == idArticle).FirstOrDefault();
            if (article != null)
            {
                ArticleToAdd = article;
                _articleTextBox.Focus();
            }
        }

        /// <summary>
        /// Dent counterpart of MainGroupsTabControl_SelectionChanged, working on selectedDentMG and
        /// DentMainGroups. selectedDentMG must be set by LoadMainDentGroups first.
        /// </summary>
        public async Task DentMainGroupsTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected = DentMainGroupsTabControl.SelectedItem as TabItem;
            if (selected != null)
            {
                if (selected.Tag.ToString() != selectedDentMG.IdArticleMainGroup.ToString())
                {
                    selectedDentMG = DentMainGroups.Where(g => g.IdArticleMainGroup.ToString() == selected.Tag.ToString()).FirstOrDefault();
                    await LoadDentGroups(selected);
                }
            }
        }

        /// <summary>
        /// Load-once wrapper for the Dent main tabs.
        /// </summary>
        public async Task DentMainGroupsLoaded(object sender, EventArgs args)
        {
            try
            {
                if (DentMainGroupsTabControl != null)
                    return;

                DentMainGroupsTabControl = sender as TabControl;
                await LoadMainDentGroups();
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// First() on DentMainGroups throws when the Dent catalog has no main groups. The catch
        /// shows the error and no tabs are built.
        /// </summary>
        public async Task LoadMainDentGroups()
        {
            try
            {
                if (selectedDentMG == null)
                {
                    selectedDentMG = DentMainGroups.First();
                }

                var st = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomSubTabItemStyle"] as Style);

                DentMainGroupsTabControl.Items.Clear();
                foreach (var group in DentMainGroups)
                {
                    var item = new TabItem();
                    item.Header = group.Name;
                    item.Style = st;
                    item.Tag = group.IdArticleMainGroup;

                    DentMainGroupsTabControl.Items.Add(item);

                    if (selectedDentMG != null && group.IdArticleMainGroup == selectedDentMG.IdArticleMainGroup)
                    {
                        item.IsSelected = true;
                        await LoadDentGroups(item);
                    }
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Dent groups are filtered from the same SharedData.ArtGroups list by selectedDentMG and
        /// placed under the chosen main tab.
        /// </summary>
        public async Task LoadDentGroups(TabItem parentTabItem)
        {
            try
            {
                if (selectedDentMG != null)
                {
                    DentGroups = new BindableCollection<ArticleGroup>(SharedData.ArtGroups.Where(g => g.IdArticleMainGroup == selectedDentMG.IdArticleMainGroup));
                    var st = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomSUBTabItemStyle"] as Style);
                    var tabControlStyle = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomTabControlStyle"] as Style);
                    DentGroupTabControl = new TabControl();
                    DentGroupTabControl.Style = tabControlStyle;
                    DentGroupTabControl.SelectionChanged += DentGroupTabControl_SelectionChanged;
                    foreach (var group in DentGroups)
                    {
                        var item = new TabItem();
                        item.Header = group.Name;
                        item.Style = st;
                        item.Tag = group.IdArticleGroup;

                        DentGroupTabControl.Items.Add(item);
                    }

                    parentTabItem.Content = DentGroupTabControl;
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Resolves the chosen Tag against DentGroups and loads that group's buttons without await.
        /// </summary>
        void DentGroupTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is TabControl)
            {
                var selected = DentGroupTabControl.SelectedItem as TabItem;

                if (selectedDentG == null || selected.Tag.ToString() != selectedDentG.IdArticleGroup.ToString())
                {
                    selectedDentG = DentGroups.Where(g => g.IdArticleGroup.ToString() == selected.Tag.ToString()).FirstOrDefault();
                    LoadDentButtons(selected);
                }
            }
        }

        void DentGroupTabControl_PreviewMouseLeftButtonUc(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var selected = DentGroupTabControl.SelectedItem as TabItem;

            if (selected.Tag.ToString() != selectedDentG.IdArticleGroup.ToString())
            {
                selectedDentG = DentGroups.Where(g => g.IdArticleGroup.ToString() == selected.Tag.ToString()).FirstOrDefault();
                LoadDentButtons(selected);
            }
        }

        /// <summary>
        /// Unlike the DH and Labor builders, the Dent buttons fill their own DentArtList, so
        /// ArtList is left as it was.
        /// </summary>
        public async Task LoadDentButtons(TabItem parentTabItem)
        {
            try
            {
                if (selectedDentG != null)
                {
                    DentArtList = new BindableCollection<Article>(SharedData.Articles.Where(g => g.IdArticleGroup == selectedDentG.IdArticleGroup));
                    var customPanel = new WrapPanel();
                    customPanel.Background = Brushes.Transparent;
                    var btnStyle = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomButtonStyleToolBox"] as Style);
                    foreach (var item in DentArtList)
                    {
                        var btn = new System.Windows.Controls.Button();
                        btn.Content = item.ButtonText;
                        btn.Tag = item.IdArticle;
                        btn.Style = btnStyle;
                        btn.Click += ButtonArticle_Click;

                        customPanel.Children.Add(btn);
                    }

                    parentTabItem.Content = customPanel;
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// DH counterpart of the main-group selection handler. selectedDHMG must be set by
        /// LoadMainDHGroups first.
        /// </summary>
        public async Task DHMainGroupsTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected = DHMainGroupsTabControl.SelectedItem as TabItem;
            if (selected != null)
            {
                if (selected.Tag.ToString() != selectedDHMG.IdArticleMainGroup.ToString())
                {
                    selectedDHMG = DHMainGroups.Where(g => g.IdArticleMainGroup.ToString() == selected.Tag.ToString()).FirstOrDefault();
                    await LoadDHGroups(selected);
                }
            }
        }

        /// <summary>
        /// Load-once wrapper for the DH main tabs.
        /// </summary>
        public async Task DHMainGroupsLoaded(object sender, EventArgs args)
        {
            try
            {
                if (DHMainGroupsTabControl != null)
                    return;

                DHMainGroupsTabControl = sender as TabControl;
                await LoadMainDHGroups();
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// First() on DHMainGroups throws when the DH catalog has no main groups. The error is
        /// shown and no tabs are built.
        /// </summary>
        public async Task LoadMainDHGroups()
        {
            try
            {
                if (selectedDHMG == null)
                {
                    selectedDHMG = DHMainGroups.First();
                }

                var st = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomSubTabItemStyle"] as Style);

                DHMainGroupsTabControl.Items.Clear();
                foreach (var group in DHMainGroups)
                {
                    var item = new TabItem();
                    item.Header = group.Name;
                    item.Style = st;
                    item.Tag = group.IdArticleMainGroup;

                    DHMainGroupsTabControl.Items.Add(item);

                    if (selectedDHMG != null && group.IdArticleMainGroup == selectedDHMG.IdArticleMainGroup)
                    {
                        item.IsSelected = true;
                        await LoadDHGroups(item);
                    }
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// DH groups are filtered from SharedData.ArtGroups by selectedDHMG and placed under the
        /// chosen main tab.
        /// </summary>
        public async Task LoadDHGroups(TabItem parentTabItem)
        {
            try
            {
                if (selectedDHMG != null)
                {
                    DHGroups = new BindableCollection<ArticleGroup>(SharedData.ArtGroups.Where(g => g.IdArticleMainGroup == selectedDHMG.IdArticleMainGroup));
                    var st = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomSUBTabItemStyle"] as Style);
                    var tabControlStyle = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomTabControlStyle"] as Style);
                    DHGroupTabControl = new TabControl();
                    DHGroupTabControl.Style = tabControlStyle;
                    DHGroupTabControl.SelectionChanged += DHGroupTabControl_SelectionChanged;
                    foreach (var group in DHGroups)
                    {
                        var item = new TabItem();
                        item.Header = group.Name;
                        item.Style = st;
                        item.Tag = group.IdArticleGroup;

                        DHGroupTabControl.Items.Add(item);
                    }

                    parentTabItem.Content = DHGroupTabControl;
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Resolves the chosen Tag against DHGroups and loads that group's buttons without await.
        /// </summary>
        void DHGroupTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is TabControl)
            {
                var selected = DHGroupTabControl.SelectedItem as TabItem;

                if (selectedDHG == null || selected.Tag.ToString() != selectedDHG.IdArticleGroup.ToString())
                {
                    selectedDHG = DHGroups.Where(g => g.IdArticleGroup.ToString() == selected.Tag.ToString()).FirstOrDefault();
                    LoadDHButtons(selected);
                }
            }
        }

        void DHGroupTabControl_PreviewMouseLeftButtonUc(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var selected = DHGroupTabControl.SelectedItem as TabItem;

            if (selected.Tag.ToString() != selectedDHG.IdArticleGroup.ToString())
            {
                selectedDHG = DHGroups.Where(g => g.IdArticleGroup.ToString() == selected.Tag.ToString()).FirstOrDefault();
                LoadDHButtons(selected);
            }
        }

        /// <summary>
        /// DH buttons also get a tooltip made of the article number, a space and the short
        /// description. Their articles overwrite the shared ArtList.
        /// </summary>
        public async Task LoadDHButtons(TabItem parentTabItem)
        {
            try
            {
                if (selectedDHG != null)
                {
                    ArtList = new BindableCollection<Article>(SharedData.Articles.Where(g => g.IdArticleGroup == selectedDHG.IdArticleGroup));
                    var customPanel = new WrapPanel();
                    customPanel.Background = Brushes.Transparent;
                    var btnStyle = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomButtonStyleToolBox"] as Style);
                    foreach (var item in ArtList)
                    {
                        var btn = new System.Windows.Controls.Button();
                        btn.Content = item.ButtonText;
                        btn.Tag = item.IdArticle;
                        btn.Style = btnStyle;
                        btn.Click += ButtonArticle_Click;
                        btn.ToolTip = item.No + " " + item.ShortDescription;

                        customPanel.Children.Add(btn);
                    }

                    parentTabItem.Content = customPanel;
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Labor counterpart of the main-group selection handler. selectedLaborMG must be set by
        /// LoadMainLaborGroups first.
        /// </summary>
        public async Task LaborMainGroupsTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected = LaborMainGroupsTabControl.SelectedItem as TabItem;
            if (selected != null)
            {
                if (selected.Tag.ToString() != selectedLaborMG.IdArticleMainGroup.ToString())
                {
                    selectedLaborMG = LaborMainGroups.Where(g => g.IdArticleMainGroup.ToString() == selected.Tag.ToString()).FirstOrDefault();
                    await LoadLaborGroups(selected);
                }
            }
        }

        /// <summary>
        /// Load-once wrapper for the Labor main tabs.
        /// </summary>
        public async Task LaborMainGroupsLoaded(object sender, EventArgs args)
        {
            try
            {
                if (LaborMainGroupsTabControl != null)
                    return;

                LaborMainGroupsTabControl = sender as TabControl;
                await LoadMainLaborGroups();
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// First() on LaborMainGroups throws when the Labor catalog has no main groups. The error
        /// is shown and no tabs are built.
        /// </summary>
        public async Task LoadMainLaborGroups()
        {
            try
            {
                if (selectedLaborMG == null)
                {
                    selectedLaborMG = LaborMainGroups.First();
                }

                var st = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomSubTabItemStyle"] as Style);

                LaborMainGroupsTabControl.Items.Clear();
                foreach (var group in LaborMainGroups)
                {
                    var item = new TabItem();
                    item.Header = group.Name;
                    item.Style = st;
                    item.Tag = group.IdArticleMainGroup;

                    LaborMainGroupsTabControl.Items.Add(item);

                    if (selectedLaborMG != null && group.IdArticleMainGroup == selectedLaborMG.IdArticleMainGroup)
                    {
                        item.IsSelected = true;
                        await LoadLaborGroups(item);
                    }
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Replaces LaborGroupTabControl with a new control. SetActiveCatalog only sets the
        /// Visibility of the control that exists when it runs; a control created afterwards starts
        /// with the default.
        /// </summary>
        public async Task LoadLaborGroups(TabItem parentTabItem)
        {
            try
            {
                if (selectedLaborMG != null)
                {
                    LaborGroups = new BindableCollection<ArticleGroup>(SharedData.ArtGroups.Where(g => g.IdArticleMainGroup == selectedLaborMG.IdArticleMainGroup));
                    var st = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomSUBTabItemStyle"] as Style);
                    var tabControlStyle = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomTabControlStyle"] as Style);
                    LaborGroupTabControl = new TabControl();

                    LaborGroupTabControl.Style = tabControlStyle;
                    LaborGroupTabControl.SelectionChanged += LaborGroupTabControl_SelectionChanged;
                    foreach (var group in LaborGroups)
                    {
                        var item = new TabItem();
                        item.Header = group.Name;
                        item.Style = st;
                        item.Tag = group.IdArticleGroup;

                        LaborGroupTabControl.Items.Add(item);
                    }

                    parentTabItem.Content = LaborGroupTabControl;
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Resolves the chosen Tag against LaborGroups and loads that group's buttons without
        /// await.
        /// </summary>
        void LaborGroupTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is TabControl)
            {
                var selected = LaborGroupTabControl.SelectedItem as TabItem;

                if (selectedLaborG == null || selected.Tag.ToString() != selectedLaborG.IdArticleGroup.ToString())
                {
                    selectedLaborG = LaborGroups.Where(g => g.IdArticleGroup.ToString() == selected.Tag.ToString()).FirstOrDefault();
                    LoadLaborButtons(selected);
                }
            }
        }

        void LaborGroupTabControl_PreviewMouseLeftButtonUc(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var selected = LaborGroupTabControl.SelectedItem as TabItem;

            if (selected.Tag.ToString() != selectedLaborG.IdArticleGroup.ToString())
            {
                selectedLaborG = LaborGroups.Where(g => g.IdArticleGroup.ToString() == selected.Tag.ToString()).FirstOrDefault();
                LoadLaborButtons(selected);
            }
        }

        /// <summary>
        /// Labor buttons overwrite the shared ArtList with the articles of selectedLaborG.
        /// </summary>
        public async Task LoadLaborButtons(TabItem parentTabItem)
        {
            try
            {
                if (selectedLaborG != null)
                {
                    ArtList = new BindableCollection<Article>(SharedData.Articles.Where(g => g.IdArticleGroup == selectedLaborG.IdArticleGroup));
                    var customPanel = new WrapPanel();
                    customPanel.Background = Brushes.Transparent;
                    var btnStyle = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomButtonStyleToolBox"] as Style);
                    foreach (var item in ArtList)
                    {
                        var btn = new System.Windows.Controls.Button();
                        btn.Content = item.ButtonText;
                        btn.Tag = item.IdArticle;
                        btn.Style = btnStyle;
                        btn.Click += ButtonArticle_Click;

                        customPanel.Children.Add(btn);
                    }

                    parentTabItem.Content = customPanel;
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Treatment-set groups follow the main-group pattern: the Tag holds IdTreatmentSetGroup,
        /// and selectedTSGroup must already be set by LoadTSGroups.
        /// </summary>
        public async Task TSGroupsTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedTab = TSGroupsTabControl.SelectedItem as TabItem;

            if (selectedTab != null && selectedTab.Tag.ToString() !=
                selectedTSGroup.IdTreatmentSetGroup.ToString())
            {
                selectedTSGroup = TsGroups.FirstOrDefault(g =>
                    g.IdTreatmentSetGroup.ToString() == selectedTab.Tag.ToString());
                await LoadTSSubGroups(selectedTab);
            }
        }

        /// <summary>
        /// Load-once wrapper for the treatment-set group tabs.
        /// </summary>
        public async Task TSGroupsLoaded(object sender, EventArgs args)
        {
            try
            {
                if (TSGroupsTabControl != null)
                    return;

                TSGroupsTabControl = sender as TabControl;
                await LoadTSGroups();
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Tab headers use Title rather than Name. First() on TsGroups defaults the selection; the
        /// constructor has already required that list to be non-empty.
        /// </summary>
        public async Task LoadTSGroups()
        {
            try
            {
                if (selectedTSGroup == null)
                {
                    selectedTSGroup = TsGroups.First();
                }
                var st = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomSubTabItemStyle"] as Style);

                TSGroupsTabControl.Items.Clear();
                foreach (var group in TsGroups)
                {
                    var item = new TabItem();
                    item.Header = group.Title;
                    item.Style = st;
                    item.Tag = group.IdTreatmentSetGroup;

                    TSGroupsTabControl.Items.Add(item);

                    if (selectedTSGroup != null && group.IdTreatmentSetGroup == selectedTSGroup.IdTreatmentSetGroup)
                    {
                        item.IsSelected = true;
                        await LoadTSSubGroups(item);
                    }
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Builds one subgroup tab per subgroup of selectedTSGroup. Choosing a subgroup fetches its
        /// set through the endpoint instead of building buttons, so the tabs get no content here.
        /// </summary>
        public async Task LoadTSSubGroups(TabItem parentTabItem)
        {
            try
            {
                if (selectedTSGroup != null)
                {
                    TsSubGroups = new BindableCollection<TreatmentSetSubGroup>(SharedData.TreatmentSetSubGroups.Where(g => g.IdTreatmentSetGroup == selectedTSGroup.IdTreatmentSetGroup));
                    var st = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomSUBTabItemStyle"] as Style);
                    var tabControlStyle = ((this.GetView() as TreatmentsToolBoxView).Resources["CustomTabControlStyle"] as Style);
                    TSSubGroupTabControl = new TabControl();

                    TSSubGroupTabControl.Style = tabControlStyle;
                    TSSubGroupTabControl.SelectionChanged += TSSubGroupTabControl_SelectionChanged;
                    foreach (var subgroup in TsSubGroups)
                    {
                        var item = new TabItem();
                        item.Header = subgroup.Title;
                        item.Style = st;
                        item.Tag = subgroup.IdTreatmentSetSubgroup;

                        TSSubGroupTabControl.Items.Add(item);
                    }

                    parentTabItem.Content = TSSubGroupTabControl;
                }
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Stores the chosen subgroup and starts LoadTreatmentSet without await.
        /// TakeSet_ButtonClick later checks selectedTSSubGroup and uses the TsList filled by that
        /// load.
        /// </summary>
        void TSSubGroupTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is TabControl)
            {
                var selected = TSSubGroupTabControl.SelectedItem as TabItem;

                if (selectedTSSubGroup == null || selected.Tag.ToString() != selectedTSSubGroup.IdTreatmentSetSubgroup.ToString())
                {
                    selectedTSSubGroup = TsSubGroups.Where(g => g.IdTreatmentSetSubgroup.ToString() == selected.Tag.ToString()).FirstOrDefault();
                    LoadTreatmentSet(selectedTSSubGroup);
                }
            }
        }

        /// <summary>
        /// Requests the entries of the subgroup, replaces TsList and rebuilds TreatmentSetText. On
        /// failure, TsList and the text keep their previous contents and the error is shown.
        /// </summary>
        public async Task LoadTreatmentSet(TreatmentSetSubGroup subGroup)
        {
            try
            {
                var tslist = await _endpointFactory.TreatmentSetEndpoint.GetAllSetByIdTreatmentSetSubgroup(subGroup.IdTreatmentSetSubgroup);
                TsList = new BindableCollection<TreatmentSet>(tslist);
                TreatmentSetText = TreatmentSetToText(TsList);
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Builds one line per entry. For example, Quantity 2, No "1234" and Description "Filling"
        /// give "2 x 1234 Filling\n". An empty list gives an empty string.
        /// </summary>
        public string TreatmentSetToText(BindableCollection<TreatmentSet> list)
        {
            var txt = "";

            foreach (var ts in list)
            {
                txt += ts.Quantity.ToString() + " x " + ts.No + " " + ts.Description + "\n";
            }

            return txt;
        }

        /// <summary>
        /// Builds one line per loaded set entry, using the entry's quantity and the current tooth.
        /// TreatmentLineCreated is then raised once with all the lines. Without a chosen subgroup
        /// nothing happens. An exception for one entry is shown, and the loop moves on to the next.
        /// </summary>
        public void TakeSet_ButtonClick()
        {
            CancelEditMode();
            var treatmentLines = new List<TreatmentLine>();
            if (selectedTSSubGroup != null)
            {
                foreach (var set in TsList)
                {
                    try
                    {
                        var article = SharedData.Articles.Where(a => a.IdArticle == set.IdArticle).FirstOrDefault();
                        if (article == null)
                            return;
                        var t = CreateTreatmentLine(article, set.Quantity);
                        t.ToothNo = SelectedTooth;
                        treatmentLines.Add(t);
                    }
                    catch (Exception e)
                    {
                        e.ShowErrorView();
                    }
                }

                // Raised even when TsList is empty, with an empty list.
                TreatmentLineCreated?.Invoke(this, treatmentLines);
            }
        }

        /// <summary>
        /// Replaces SearchArtList with the matches for searchString over all articles.
        /// </summary>
        protected void FilterArticles(string searchString)
        {
            try
            {
                SearchArtList = new BindableCollection<Article>(SearchArticles(SharedData.Articles.ToList(), searchString));
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Null or empty text returns a copy of the whole list. Otherwise the text is split on
        /// single spaces. Each word is uppercased and matched against the article number as stored,
        /// or against the uppercased ShortDescription, and each word's matches are appended in
        /// turn. For "crown 12", articles whose description contains CROWN come first, followed by
        /// those whose number or description contains 12.
        /// </summary>
        public static List<Article> SearchArticles(List<Article> articles, string text)
        {
            List<Article> matchedArticles = new List<Article>();
            if (string.IsNullOrEmpty(text))
            {
                matchedArticles = new List<Article>(articles);
            }
            else
            {
                List<Article> tmpArticles = new List<Article>();
                string[] splitedInputs = text.Split(' ');
                foreach (var searchString in splitedInputs)
                {
                    tmpArticles = articles
                         .Where(p => p.No.ToString().Contains(searchString.ToUpper()) || p.ShortDescription.ToUpper().Contains(searchString.ToUpper()))
                         .ToList();


                    matchedArticles.AddRange(tmpArticles);
                }
            }

            return matchedArticles;
        }

        /// <summary>
        /// Exact lookup: the number must equal the uppercased text in full, so "12" does not find
        /// "123". Null or empty text, or no match, gives null. With several matches, the first in
        /// list order is returned.
        /// </summary>
        public static Article SearchArticleByNo(List<Article> articles, string text)
        {
            List<Article> matchedArticles = new List<Article>();
            if (!string.IsNullOrEmpty(text))
            {
                matchedArticles = articles
                            .Where(p => p.No.ToString().Equals(text.ToUpper()))
                            .ToList();
            }

            return matchedArticles.Any() ? matchedArticles.First() : null;
        }

        /// <summary>
        /// Every change of the search text refilters the whole article list.
        /// </summary>
        public void TextChanged(object sender, EventArgs args)
        {
            FilterArticles(Word);
        }

        /// <summary>
        /// Focusing the search box turns on search mode, which stops ArticleTextChanged from doing
        /// number lookups. Focusing the number box or pressing the exit button turns it off again.
        /// </summary>
        public void FocusTextBox(object sender, EventArgs args)
        {
            SearchMode = true;
        }

        public void BtnExitSearch_Click(object sender, EventArgs args)
        {
            SearchMode = false;
        }

        /// <summary>
        /// Only typing into the focused number box outside search mode triggers a lookup; a text
        /// change while the box lacks keyboard focus is ignored. Each keystroke that does not yet
        /// form an exact number sets ArticleToAdd to null, which also clears TreatmentLine.
        /// </summary>
        public void ArticleTextChanged(object sender, TextChangedEventArgs e)
        {

            try
            {
                if (!SearchMode && ((TextBox)sender).IsKeyboardFocused)
                {
                    var artictles = new List<Article>(SharedData.Articles);
                    ArticleToAdd = SearchArticleByNo(artictles, WordNo);
                }
            }
            catch (Exception ex)
            {
                ex.ShowErrorView();
            }
        }

        public void ArticleTextBoxFoxused(object sender, EventArgs args)
        {
            SearchMode = false;
        }

        /// <summary>
        /// Builds a line with quantity 1 for ArticleToAdd and loads its Points or Price into Price,
        /// according to the line's price type.
        /// </summary>
        public void CreateTreatmentLineFromArticle()
        {
            try
            {
                TreatmentLine = CreateTreatmentLine(ArticleToAdd, 1);
                Price = TreatmentLine.IdPriceType == (int)Enums.PriceType.Points ? TreatmentLine.Points : TreatmentLine.Price;
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// The price lookup key depends on the article: points-priced articles use the selected
        /// tariff mode, all others the selling-price mode. The new line's Total comes from the
        /// calculations manager, applied to the line's mapped calculation model. Without a price,
        /// an error message naming the article number and id is shown and null is returned.
        /// </summary>
        public TreatmentLine CreateTreatmentLine(Article article, int quantity)
        {
            TreatmentLine result = null;
            int tarifMode = GetTarifModeForArticle(article);
            ArticlePrice price = GetArticlePrice(article, tarifMode);

            if (price != null)
            {
                result = NewTreatmentLine(article, quantity, price);
                result.Total = _calculationsManager.GetLineTotalRounded2Dec(result.MapToCalcModel());
            }
            else
                DisplayInfoHelper.ShowShortInfoMessage(Resources.priceNotFoundForArticleNo + article.No + " ID: " + article.IdArticle, closeAutomatically: true, infoType: InfoType.Error);

            return result;
        }

        /// <summary>
        /// LINQ First throws InvalidOperationException when no price matches both the article and
        /// the tariff mode. The shown callers catch it in their try/catch blocks and show the
        /// error.
        /// </summary>
        private ArticlePrice GetArticlePrice(Article article, int tarifMode)
        {
            return SharedData.Prices.Where(p => p.IdArticle == article.IdArticle && p.IdTarifMode == tarifMode).First();
        }

        /// <summary>
        /// A points article with SelectedTarifMode id 5 is priced under mode 5. A price article is
        /// priced under SellingPrice whatever the selection.
        /// </summary>
        private int GetTarifModeForArticle(Article article)
        {
            int tarifMode = (int)Enums.TarifMode.SellingPrice;
            if (article.IdPriceType == (int)Enums.PriceType.Points)
                tarifMode = SelectedTarifMode.IdTariffMode;
            return tarifMode;
        }

        /// <summary>
        /// Points and Price both receive price.Price; when the line is later assigned to
        /// TreatmentLine, RecalculateTreatmentLine zeroes the one that does not match the price
        /// type. Price-type articles get a point value of 1, others the current _pointValue.
        /// IdTariffMode records the selected mode even for price-type articles.
        /// ParseDate(...).Value throws when DateString holds no valid date.
        /// </summary>
        private TreatmentLine NewTreatmentLine(Article article, int quantity, ArticlePrice price)
        {
            decimal pointValue = article.IdPriceType == (int)Enums.PriceType.Price ? 1 : _pointValue;

            return new TreatmentLine()
            {
                No = article.No,
                Date = DateManager.ParseDate(DateString).Value,
                Description = article.Description,
                IdArticle = article.IdArticle,
                IdPriceType = article.IdPriceType.Value,
                Quantity = quantity,
                IdTariffMode = SelectedTarifMode.IdTariffMode,
                IdEmployee = SelectedPractitioner?.IdEmployee,
                Initials = SelectedPractitioner?.Initials,
                IdLaboratory = SelectedLab?.IdLaboratory,
                IdTreatment = "",
                Points = price.Price,
                PointValue = pointValue,
                Price = price.Price,
                ToothNo = "",
                IdClinic = SharedData.SelectedClinic.IdClinic,
                CatalogCode = article.IdArticleCatalog
            };
        }

        /// <summary>
        /// Only points lines are repriced; price-type lines keep their price. For example, quantity
        /// 2, 15 points in the new mode and a point value of 1.2 give 2 × 15 × 1.2 = 36 before
        /// rounding. RecalculatePrice then pushes the points into Price, whose setter recomputes
        /// the total.
        /// </summary>
        public void CalculatePriceTarifChanged()
        {
            if (TreatmentLine?.IdPriceType == (int)Enums.PriceType.Points)
            {
                int tarifMode = SelectedTarifMode.IdTariffMode;
                var selreliaPrice = SharedData.Prices.Where(p => p.IdArticle == TreatmentLine.IdArticle && p.IdTarifMode == tarifMode).First();

                if (selreliaPrice != null)
                {
                    var points = selreliaPrice.Price;
                    var total = FinanceCalcManager.RoundTreatmentLineAmount(TreatmentLine.Quantity * points * _pointValue);
                    TreatmentLine.Points = points;
                    TreatmentLine.IdTariffMode = tarifMode;
                    TreatmentLine.Total = total;
                    RecalculatePrice();
                }
            }
        }

        /// <summary>
        /// Requires a non-null TreatmentLine. The Price setter it triggers writes the value back
        /// into the line and refreshes Total.
        /// </summary>
        public void RecalculatePrice()
        {
            Price = TreatmentLine.IdPriceType == (int)Enums.PriceType.Points ? TreatmentLine.Points : TreatmentLine.Price;
        }

        /// <summary>
        /// For a points line with Price 12, quantity 3 and point value 0.8, the total is 3 × 12 ×
        /// 0.8 = 28.8 and the line's Price becomes 0. For a price line with Price 45.50 and
        /// quantity 2, the total is 91.00 and Points becomes 0. Rounding is left to
        /// FinanceCalcManager.RoundTreatmentLineAmount. The notification on TreatmentLine lets
        /// bindings on the same object refresh.
        /// </summary>
        public void RecalculateTreatmentLine()
        {
            if (TreatmentLine != null)
            {
                var total = default(decimal);
                if (TreatmentLine.IdPriceType == (int)Enums.PriceType.Points)
                {
                    TreatmentLine.Points = Price;
                    TreatmentLine.Price = 0;
                    total = TreatmentLine.Quantity * TreatmentLine.Points * _pointValue;
                }
                else
                {
                    TreatmentLine.Points = 0;
                    TreatmentLine.Price = Price;
                    total = TreatmentLine.Quantity * TreatmentLine.Price;
                }

                TreatmentLine.Total = FinanceCalcManager.RoundTreatmentLineAmount(total);
                NotifyOfPropertyChange(() => TreatmentLine);
            }
        }

        /// <summary>
        /// Quantity 2 multiplied by 3 becomes 6. Multiplying by 0 gives 0, which is reset to 1. A
        /// negative factor gives a negative quantity, which AddTreatmentLine then refuses to add.
        /// The total is recomputed from the new quantity.
        /// </summary>
        public void MultiplyQuantityBy(int value)
        {
            if (TreatmentLine != null)
            {
                TreatmentLine.Quantity *= value;

                if (value == 0)
                    TreatmentLine.Quantity = 1;

                RecalculateTreatmentLine();
            }
        }

        public void BtnAddTreatment_Click(object sender, EventArgs args) => AddTreatmentLine();

        /// <summary>
        /// Before raising the event, the line is stamped with the current practitioner, the parsed
        /// date and the tooth, so selections changed after the article was chosen are kept. The
        /// event receives the object returned by Clone(), and CancelEditMode then clears the form
        /// for the next entry.
        /// </summary>
        public void AddTreatmentLine()
        {
            // A null line, a quantity of 0 or less, or an unparsable date adds nothing. Only the focus is moved back.
            if (TreatmentLine?.Quantity > 0 && DateManager.ParseDate(DateString) != null)
            {
                var list = new List<TreatmentLine>();
                TreatmentLine.IdEmployee = SelectedPractitioner.IdEmployee;
                TreatmentLine.Date = DateManager.ParseDate(DateString).Value;
                TreatmentLine.ToothNo = SelectedTooth;

                var treatmentLine = TreatmentLine.Clone();
                list.Add(treatmentLine);

                TreatmentLineCreated?.Invoke(this, list);
                CancelEditMode();
            }

            // Focus returns to the number box whether or not a line was added. This needs
            // ArticleTBLoaded to have run.
            _articleTextBox.Focus();
        }

        /// <summary>
        /// Clears the number box, sets Price to 0, leaves edit mode and drops the line, in that
        /// order. Because Price = 0 runs while the old line is still set, that line's price field
        /// and Total are zeroed before the field is cleared.
        /// </summary>
        public void CancelEditMode()
        {
            WordNo = "";
            Price = 0;
            EditMode = false;
            TreatmentLine = null;
            _articleTextBox?.Focus();
        }

        /// <summary>
        /// The value is only stored; the current TreatmentLine is not recomputed until Price or the
        /// tariff mode changes next.
        /// </summary>
        public void SetPointValue(decimal PointValue) => _pointValue = PointValue;

        /// <summary>
        /// Wraps CalculatePriceTarifChanged so that a missing price for the new mode, which makes
        /// First throw, is shown instead of propagating.
        /// </summary>
        public void SelectedTarifModeChanged()
        {
            try
            {
                CalculatePriceTarifChanged();
            }
            catch (Exception ex)
            {
                ex.ShowErrorView();
            }
        }

        /// <summary>
        /// Takes the result of line.Clone() as the current line, which through the TreatmentLine
        /// setter also reloads Price and recomputes Total with the current point value. The
        /// selections are then restored from the line. First throws when its employee or tariff
        /// mode is not in the lists; the error is shown and the later assignments are skipped.
        /// </summary>
        public void StartEditMode(TreatmentLine line, TariffMode selectedTarifMode)
        {
            TreatmentLine = line.Clone();
            EditMode = true;

            try
            {
                SelectedPractitioner = Practitioners.Where(p => p.IdEmployee == TreatmentLine.IdEmployee).First();
                DateString = TreatmentLine.Date.Value.ToString("dd.MM.yyyy");
                SelectedTarifMode = TariffModes.Where(m => m.IdTariffMode == TreatmentLine.IdTariffMode).First();
                SelectedTooth = TreatmentLine.ToothNo;
            }
            catch (Exception e)
            {
                e.ShowErrorView();
            }
        }

        /// <summary>
        /// Opens the teeth dialog modally with the current selection and writes its SelectedTeeth
        /// back when the dialog closes. A null SelectedTooth skips the dialog.
        /// </summary>
        public void SelectTeeth(object source, EventArgs args)
        {
            if (SelectedTooth != null)
            {
                SelectTeethViewModel content = new SelectTeethViewModel(_endpointFactory, SelectedTooth);
                var view = new SelectTeethView();
                ViewModelBinder.Bind(content, view, null);
                view.ShowDialog();
                SelectedTooth = content.SelectedTeeth;
            }
        }

        /// <summary>
        /// The candidate text is the box content with the typed characters inserted at the caret,
        /// so typing 5 at the end of "12.5" tests "12.55". In WPF, Handled = true drops the typed
        /// input, so the helper's result decides whether the keystroke is blocked.
        /// </summary>
        public void PreviewTextInputDecimal(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = TextBoxFormatting.IsTextAllowedDecimal((sender as TextBox).Text.Insert((sender as TextBox).SelectionStart, e.Text));
        }

        public void PreviewTextInputInt(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Only the typed characters are checked, not the text that would result.
            e.Handled = TextBoxFormatting.IsTextAllowedInt(e.Text);
        }

        /// <summary>
        /// Enter adds the current line the same way as the add button.
        /// </summary>
        public void OnKeyDownHandler(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                AddTreatmentLine();
            }
        }

        /// <summary>
        /// Captures the article number box used by the Focus calls elsewhere and focuses it at
        /// once.
        /// </summary>
        public void ArticleTBLoaded(object sender, EventArgs args)
        {
            _articleTextBox = sender as TextBox;
            _articleTextBox.Focus();
        }

        /// <summary>
        /// Each call flips the popup state, so a second call closes an open calendar.
        /// </summary>
        public void OpenCalendar()
        {
            IsCalendarOpen = !IsCalendarOpen;
        }
        public void CalendarLoaded(object sender, EventArgs args)
        {
            CalendarDateOn = sender as Calendar;
        }

        /// <summary>
        /// A cleared calendar selection gives a null DateString. There is no await in the body, so
        /// it runs synchronously.
        /// </summary>
        public async void SelectedDatesChanged()
        {
            IsCalendarOpen = false;
            DateString = CalendarDateOn.SelectedDate?.ToString("dd.MM.yyyy");
        }

        /// <summary>
        /// Restores the date given at construction, not the date of a line last edited.
        /// </summary>
        public void ResetCalendar()
        {
            DateString = selectedDateApp.ToString("dd.MM.yyyy");
            IsCalendarOpen = false;
        }

        /// <summary>
        /// Hands control back to the owning AddTreatmentViewModel.
        /// </summary>
        public void Close() => _addTreatmentViewModel.ActivateInvoiceToolBoxBtnClick();
    }
}
