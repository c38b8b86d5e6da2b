/*
 * Drives an article-catalog editing screen. It loads a clinic's articles, its official and custom
 * group hierarchies and its active catalogs into the ...All caches, then narrows them into the
 * bound lists as the user picks a catalog, a main group and a group. Selection setters chain into
 * the Refresh methods, and each level prepends a synthetic "All" entry (id 0 or empty string) that
 * means no filter at that level. Official catalogs use the ArticleMainGroup/ArticleGroup
 * selections with int ids, and custom catalogs use the CustomArticle* selections with string ids.
 * Edit, add and configure actions open modal dialogs, and after a confirmed dialog or a delete the
 * data is reloaded and the current filter reapplied. Start-up goes through ArticleCatalogsLoaded,
 * which loads the data and then builds the catalog ListView items in code.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using SELRELIA.Translations;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELRELIA.CommonViews.ViewModels
{
    public class EditArticlesViewModel : Screen
    {
        #region Class Variables

        /// <summary>
        /// Source of every API endpoint this view model calls. LoadItems takes its own factory
        /// argument, but the other loaders and actions use this field.
        /// </summary>
        public EndpointFactory _endpointFactory;
        private Clinic _clinic;

        private BindableCollection<Clinic_ArticleCatalog> _clinicArticleCatalogs;
        private Clinic_ArticleCatalog _selectedClinicArticleCatalog;

        private ArticleMainGroup _selectedArticleMainGroup;
        private BindableCollection<ArticleMainGroup> _articleMainGroups;
        /// <summary>
        /// Fields ending in All cache the full server lists. The matching fields without All hold
        /// the subset currently shown, and they are rebuilt from these caches, never fetched
        /// directly.
        /// </summary>
        private BindableCollection<ArticleMainGroup> _ArticleMainGroupsAll;

        private ArticleGroup _selectedArticleGroup;
        private BindableCollection<ArticleGroup> _ArticleGroups;
        private BindableCollection<ArticleGroup> _ArticleGroupsAll;

        private CustomArticleMainGroup _selectedCustomArticleMainGroup;
        private BindableCollection<CustomArticleMainGroup> _CustomArticleMainGroups;
        private BindableCollection<CustomArticleMainGroup> _CustomArticleMainGroupsAll;

        private CustomArticleGroup _selectedCustomArticleGroup;
        private BindableCollection<CustomArticleGroup> _CustomArticleGroups;
        private BindableCollection<CustomArticleGroup> _CustomArticleGroupsAll;

        /// <summary>
        /// Visibility flags for parts of the view. LoadItems hides all six, then the Refresh and
        /// SetBtnVisibility methods switch them as selections change.
        /// </summary>
        private Visibility _isEditable;
        private Visibility _addNew;
        private Visibility _isOfficial;
        private Visibility _isCustom;
        private Visibility _canContainMaterial;
        private Visibility _canBeDeleted;

        private Article _selectedArticle;
        private BindableCollection<Article> _articles;
        private BindableCollection<Article> _ArticlesAll;

        /// <summary>
        /// Set to an empty string whenever the user clicks a different catalog; nothing else in
        /// this class reads it.
        /// </summary>
        public string _word;

        private string _filterText;
        /// <summary>
        /// The ListView that ArticleCatalogsLoaded captures from its sender. LoadArticleCatalogs
        /// fills it with ListViewItems built in code rather than through binding.
        /// </summary>
        private ListView _catalogListView;
        #endregion

        #region Properties

        /// <summary>
        /// The clinic whose custom groups, catalogs and articles are loaded; it is also handed to
        /// every dialog.
        /// </summary>
        public Clinic Clinic
        {
            get { return _clinic; }
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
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

        public Clinic_ArticleCatalog SelectedClinicArticleCatalog
        {
            get { return _selectedClinicArticleCatalog; }
            set
            {
                _selectedClinicArticleCatalog = value;

                NotifyOfPropertyChange(() => SelectedClinicArticleCatalog);

                // Runs the whole cascade. RefreshMainGroups resets the group selections to All,
                // which in turn runs the group and article refreshes for the catalog's kind. For
                // this reason the ...All caches must be loaded before this is set.
                RefreshMainGroups();
            }
        }


        public ArticleMainGroup SelectedArticleMainGroup
        {
            get { return _selectedArticleMainGroup; }
            set
            {
                _selectedArticleMainGroup = value;

                NotifyOfPropertyChange(() => SelectedArticleMainGroup);

                // Narrows ArticleGroups to this main group and reselects the All group, which in
                // turn triggers RefreshArticles.
                RefreshGroups();
            }
        }

        public BindableCollection<ArticleMainGroup> ArticleMainGroups
        {
            get { return _articleMainGroups; }
            set
            {
                _articleMainGroups = value;
                NotifyOfPropertyChange(() => ArticleMainGroups);
            }
        }

        public BindableCollection<ArticleMainGroup> ArticleMainGroupsAll
        {
            get { return _ArticleMainGroupsAll; }
            set
            {
                _ArticleMainGroupsAll = value;
                NotifyOfPropertyChange(() => ArticleMainGroupsAll);
            }
        }

        public ArticleGroup SelectedArticleGroup
        {
            get { return _selectedArticleGroup; }
            set
            {
                _selectedArticleGroup = value;

                NotifyOfPropertyChange(() => SelectedArticleGroup);

                // Rebuilds Articles for the current catalog, main group and this group, and clears
                // FilterText.
                RefreshArticles();
            }
        }

        public BindableCollection<ArticleGroup> ArticleGroups
        {
            get { return _ArticleGroups; }
            set
            {
                _ArticleGroups = value;
                NotifyOfPropertyChange(() => ArticleGroups);
            }
        }
        public BindableCollection<ArticleGroup> ArticleGroupsAll
        {
            get { return _ArticleGroupsAll; }
            set
            {
                _ArticleGroupsAll = value;
                NotifyOfPropertyChange(() => ArticleGroupsAll);
            }
        }

        public CustomArticleMainGroup SelectedCustomArticleMainGroup
        {
            get { return _selectedCustomArticleMainGroup; }
            set
            {
                _selectedCustomArticleMainGroup = value;

                NotifyOfPropertyChange(() => SelectedCustomArticleMainGroup);

                // Custom counterpart of the official chain: RefreshCustomGroups selects the custom
                // All group and so runs RefreshCustomArticles.
                RefreshCustomGroups();
            }
        }

        public BindableCollection<CustomArticleMainGroup> CustomArticleMainGroups
        {
            get { return _CustomArticleMainGroups; }
            set
            {
                _CustomArticleMainGroups = value;
                NotifyOfPropertyChange(() => CustomArticleMainGroups);
            }
        }

        public BindableCollection<CustomArticleMainGroup> CustomArticleMainGroupsAll
        {
            get { return _CustomArticleMainGroupsAll; }
            set
            {
                _CustomArticleMainGroupsAll = value;
                NotifyOfPropertyChange(() => CustomArticleMainGroupsAll);
            }
        }

        public CustomArticleGroup SelectedCustomArticleGroup
        {
            get { return _selectedCustomArticleGroup; }
            set
            {
                _selectedCustomArticleGroup = value;

                NotifyOfPropertyChange(() => SelectedCustomArticleGroup);

                // Rebuilds Articles from the custom selections and clears FilterText.
                RefreshCustomArticles();
            }
        }

        public BindableCollection<CustomArticleGroup> CustomArticleGroups
        {
            get { return _CustomArticleGroups; }
            set
            {
                _CustomArticleGroups = value;
                NotifyOfPropertyChange(() => CustomArticleGroups);
            }
        }
        public BindableCollection<CustomArticleGroup> CustomArticleGroupsAll
        {
            get { return _CustomArticleGroupsAll; }
            set
            {
                _CustomArticleGroupsAll = value;
                NotifyOfPropertyChange(() => CustomArticleGroupsAll);
            }
        }

        public Visibility IsEditable
        {
            get { return _isEditable; }
            set
            {
                _isEditable = value;
                NotifyOfPropertyChange(() => IsEditable);
            }
        }

        public Visibility AddNew
        {
            get { return _addNew; }
            set
            {
                _addNew = value;
                NotifyOfPropertyChange(() => AddNew);
            }
        }

        public Visibility IsOfficial
        {
            get { return _isOfficial; }
            set
            {
                _isOfficial = value;
                NotifyOfPropertyChange(() => IsOfficial);
            }
        }

        public Visibility IsCustom
        {
            get { return _isCustom; }
            set
            {
                _isCustom = value;
                NotifyOfPropertyChange(() => IsCustom);
            }
        }

        public Visibility CanContainMaterial
        {
            get { return _canContainMaterial; }
            set
            {
                _canContainMaterial = value;
                NotifyOfPropertyChange(() => CanContainMaterial);
            }
        }

        public Visibility CanBeDeleted
        {
            get { return _canBeDeleted; }
            set
            {
                _canBeDeleted = value;
                NotifyOfPropertyChange(() => CanBeDeleted);
            }
        }

        public Article SelectedArticle
        {
            get { return _selectedArticle; }
            set
            {
                _selectedArticle = value;

                // Runs before the change notification, so CanContainMaterial and CanBeDeleted are
                // already updated when bindings react to the new article.
                SetBtnVisibilityForSelectedArticle();

                NotifyOfPropertyChange(() => SelectedArticle);

            }
        }

        public BindableCollection<Article> Articles
        {
            get { return _articles; }
            set
            {
                _articles = value;
                NotifyOfPropertyChange(() => Articles);
            }
        }

        public BindableCollection<Article> ArticlesAll
        {
            get { return _ArticlesAll; }
            set
            {
                _ArticlesAll = value;
                NotifyOfPropertyChange(() => ArticlesAll);
            }
        }

        public ListView CatalogListView
        {
            get
            {
                return _catalogListView;
            }
            set
            {
                _catalogListView = value;
                NotifyOfPropertyChange(() => CatalogListView);
            }
        }

        /// <summary>
        /// Tracks the catalog highlighted in the catalog ListView. Its setter only notifies; it is
        /// SelectedClinicArticleCatalog that drives the refresh cascade.
        /// </summary>
        public Clinic_ArticleCatalog SelectedCatalog
        {
            get
            {
                return _selectedCatalog;
            }
            set
            {
                _selectedCatalog = value;
                NotifyOfPropertyChange(() => SelectedCatalog);
            }
        }

        public string Word
        {
            get { return _word; }
            set
            {
                _word = value;

                NotifyOfPropertyChange(() => Word);
            }
        }

        /// <summary>
        /// The setter only stores and notifies, so the article list changes only when Filter is
        /// called. The Refresh methods assign an empty string here after each rebuild.
        /// </summary>
        public string FilterText
        {
            get { return _filterText; }
            set
            {
                _filterText = value;

                NotifyOfPropertyChange(() => FilterText);
            }
        }

        private bool _isDarkMode;
        /// <summary>
        /// Set true while a modal dialog is open and back to false afterwards.
        /// </summary>
        public bool IsDarkMode
        {
            get { return _isDarkMode; }
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }

        /// <summary>
        /// Starts as an instance rather than null. LoadArticleCatalogs treats an IdArticleCatalog
        /// of 0 here as "nothing chosen yet" and then takes the first catalog.
        /// </summary>
        private Clinic_ArticleCatalog _selectedCatalog = new Clinic_ArticleCatalog();

        #endregion

        #region Constructors
        /// <summary>
        /// Only stores the dependencies; no data is loaded until ArticleCatalogsLoaded runs
        /// LoadItems.
        /// </summary>
        public EditArticlesViewModel( EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
        }
        #endregion

        /// <summary>
        /// Loads everything the screen needs, then selects the first catalog. The order matters:
        /// articles and all four group caches are filled before SelectedClinicArticleCatalog is
        /// set, because that setter filters them immediately. Any failure is passed to
        /// ExceptionHelper.ErrorHandling and leaves the later steps undone; this includes an empty
        /// catalog list at First().
        /// </summary>
        public async Task LoadItems(EndpointFactory endpointFactory, Clinic clinic)
        {
            try
            {
                // Hide every action-related part until a catalog selection sets them.
                IsEditable = Visibility.Hidden;
                AddNew = Visibility.Hidden;
                IsOfficial = Visibility.Hidden;
                IsCustom = Visibility.Hidden;
                CanContainMaterial = Visibility.Hidden;
                CanBeDeleted = Visibility.Hidden;

                // Awaited first so ArticlesAll is filled before the catalog selection below
                // filters it. LoadArticles handles its own errors, so group loading continues even
                // if it fails.
                await LoadArticles();

                List<ArticleGroup> liAg = await endpointFactory.ArticleGroupEndPoint.GetAllArticleGroupTranslated(2); // anyway translated..
                ArticleGroupsAll = new BindableCollection<ArticleGroup>(liAg);

                List<ArticleMainGroup> liAmg = await endpointFactory.ArticleGroupEndPoint.GetAllArticleMainGroupTranslated(2); // anyway translated..
                ArticleMainGroupsAll = new BindableCollection<ArticleMainGroup>(liAmg);

                // custom..
                List<CustomArticleGroup> liCag = await endpointFactory.ArticleGroupEndPoint.GetCustomArticleGroup(clinic.IdClinic);
                CustomArticleGroupsAll = new BindableCollection<CustomArticleGroup>(liCag);

                List<CustomArticleMainGroup> liCamg = await endpointFactory.ArticleGroupEndPoint.GetCustomArticleMainGroupByIdClinic(clinic.IdClinic);
                CustomArticleMainGroupsAll = new BindableCollection<CustomArticleMainGroup>(liCamg);

                List<Clinic_ArticleCatalog> liArticleCatalogs = await  endpointFactory.ClinicEndpoint.GetActiveClinicArticleCatalogByClinicId(clinic.IdClinic);
                 ClinicArticleCatalogs = new BindableCollection<Clinic_ArticleCatalog>(liArticleCatalogs);

                // Setting the property rather than the field runs RefreshMainGroups over the
                // caches loaded above. First() throws when no active catalog exists, and that
                // lands in the catch below.
                SelectedClinicArticleCatalog = ClinicArticleCatalogs.First();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load data");
            }
        }

        /// <summary>
        /// Replaces ArticlesAll with a fresh server list. It does not rebuild Articles, so callers
        /// follow it with Filter or a Refresh method. The language id comes from
        /// SharedData.SelectedClinic, falling back to 2 when it is null, and errors are reported
        /// rather than thrown.
        /// </summary>
        private async Task LoadArticles()
        {
            try
            {
                List<Article> liA = await _endpointFactory.ArticleEndPoint.GetArticles(SharedData.SelectedClinic.IdLanugage ?? 2, SharedData.SelectedClinic.IdClinic);
                ArticlesAll = new BindableCollection<Article>(liA);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load articles");
            }
        }

        /// <summary>
        /// Rebuilds both group levels and the article list for the selected catalog, and resets
        /// every group selection to All. The body has no await, so it runs to completion inside the
        /// setter that calls it. A null catalog leaves everything unchanged.
        /// </summary>
        public async void RefreshMainGroups()
        {
            if (_selectedClinicArticleCatalog != null)
            {
                // Custom catalog: show the custom lists. The official selections are cleared
                // through their fields so that their setters do not start another refresh. This
                // also sends RefreshArticles and Filter to their catalog-only branch.
                if (_selectedClinicArticleCatalog.IsCustom)
                {
                    AddNew = Visibility.Visible;
                    IsEditable = Visibility.Visible;
                    _selectedArticleMainGroup = null;
                    _selectedArticleGroup = null;

                    IsOfficial = Visibility.Hidden;
                    IsCustom = Visibility.Visible;

                    // Only the custom main groups that belong to the selected catalog are listed.
                    CustomArticleMainGroups = new BindableCollection<CustomArticleMainGroup>(CustomArticleMainGroupsAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog));

                    CustomArticleMainGroup customArticleMainGroup = new CustomArticleMainGroup();
                    customArticleMainGroup.IdArticleCatalog = _selectedClinicArticleCatalog.IdArticleCatalog;
                    // An empty id marks the synthetic All entry; RefreshCustomGroups and
                    // RefreshCustomArticles treat a null or empty id as no filter.
                    customArticleMainGroup.IdCustomArticleMainGroup = "";
                    customArticleMainGroup.Name = "All";
                    CustomArticleMainGroups.Insert(0, customArticleMainGroup);

                    // Goes through the setter, so RefreshCustomGroups runs now and builds a custom
                    // group list and an article list. The lines below then replace that group list
                    // with a new catalog-wide one and select its All entry.
                    SelectedCustomArticleMainGroup = customArticleMainGroup;

                    CustomArticleGroups = new BindableCollection<CustomArticleGroup>(CustomArticleGroupsAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog));

                    CustomArticleGroup customArticleGroup = new CustomArticleGroup();

                    customArticleGroup.IdCustomArticleGroup = "";
                    customArticleGroup.IdArticleCatalog = _selectedClinicArticleCatalog.IdArticleCatalog;
                    // Empty at this point, because the main group just selected is the All entry.
                    customArticleGroup.IdCustomArticleMainGroup = _selectedCustomArticleMainGroup.IdCustomArticleMainGroup;
                    customArticleGroup.Name = "All";

                    CustomArticleGroups.Insert(0, customArticleGroup);

                    // Runs RefreshCustomArticles. With both All entries selected, it lists every
                    // article of the catalog.
                    SelectedCustomArticleGroup = customArticleGroup;
                }
                else
                {
                    IsEditable = Visibility.Hidden;
                    AddNew = Visibility.Hidden;

                    // Cleared through the fields for the same reason as the official selections in
                    // the custom branch.
                    _selectedCustomArticleMainGroup = null;
                    _selectedCustomArticleGroup = null;

                    IsOfficial = Visibility.Visible;
                    IsCustom = Visibility.Hidden;

                    ArticleMainGroups = new BindableCollection<ArticleMainGroup>(ArticleMainGroupsAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog));

                    ArticleMainGroup allArticleMainGroup = new ArticleMainGroup();
                    allArticleMainGroup.IdArticleCatalog = _selectedClinicArticleCatalog.IdArticleCatalog;
                    // Id 0 marks the All entry: RefreshGroups, RefreshArticles and Filter apply a
                    // main-group filter only when the id is greater than 0. Its flags are false,
                    // so it counts neither as editable nor as able to hold material.
                    allArticleMainGroup.IdArticleMainGroup = 0;
                    allArticleMainGroup.Name = "All";
                    allArticleMainGroup.IsEditable = false;
                    allArticleMainGroup.IsDependent = false;
                    allArticleMainGroup.CanContainMaterial = false;
                    ArticleMainGroups.Insert(0, allArticleMainGroup);

                    // Runs RefreshGroups, which takes its else branch for id 0, selects a group
                    // All and sets the flags. This includes AddNew when any listed main group is
                    // editable.
                    SelectedArticleMainGroup = allArticleMainGroup;

                    ArticleGroups = new BindableCollection<ArticleGroup>(ArticleGroupsAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog));

                    ArticleGroup allAg = new ArticleGroup();
                    allAg.IdArticleGroup = 0;
                    allAg.IdArticleCatalog = _selectedClinicArticleCatalog.IdArticleCatalog;
                    // Reads 0 here, since the All main group was selected just above.
                    allAg.IdArticleMainGroup = _selectedArticleMainGroup.IdArticleMainGroup;
                    allAg.Name = "All";

                    ArticleGroups.Insert(0, allAg);

                    SelectedArticleGroup = allAg;
                }

                // Final catalog-wide list sorted by No, replacing whatever the setter chain left.
                // For example, numbers B2, A1 and A10 end up as A1, A10, B2 under the default
                // string ordering.
                Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog).OrderBy(a => a.No));

                // Reset here for the new catalog, whatever value the setter chain left.
                CanContainMaterial = Visibility.Hidden;

                FilterText = "";
            }
        }

        /// <summary>
        /// Narrows the official group list and the article list to the selected main group, or to
        /// the whole catalog when the All main group (id 0) is selected. It then reselects the
        /// group All and updates the flags. Example: main group 4 lists only groups whose
        /// IdArticleMainGroup is 4, and only catalog articles in main group 4.
        /// </summary>
        public void RefreshGroups()
        {
            if (_selectedArticleMainGroup != null)
            {
                if (_selectedArticleMainGroup.IdArticleMainGroup > 0)
                {
                    // Filtered by main group only, not by catalog.
                    ArticleGroups = new BindableCollection<ArticleGroup>(ArticleGroupsAll.Where(x => x.IdArticleMainGroup == _selectedArticleMainGroup.IdArticleMainGroup));

                    // Selecting the new All group runs RefreshArticles, so Articles is rebuilt and
                    // sorted there first.
                    InsertAndSelectGroupAll();

                    // Assigned after that, so this unsorted main-group list is the one left shown.
                    Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && x.IdArticleMainGroup == _selectedArticleMainGroup.IdArticleMainGroup));
                }
                else
                {
                    Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog));

                    ArticleGroups = new BindableCollection<ArticleGroup>(ArticleGroupsAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog));

                    InsertAndSelectGroupAll();
                }

                // Needs a non-null main group, which is why it sits inside this check. The All
                // entry's false flags are applied like any other group's.
                SetBtnVisibilityForSelectedMainGroup();
            }
            // Runs even when no main group is selected and dereferences the selected catalog, so a
            // catalog must already be set. The IsEditable value just taken from the main group is
            // then replaced with Visible.
            SetVisibilityForSelectedCatalog();
            FilterText = "";
        }

        /// <summary>
        /// Uses SelectedClinicArticleCatalog, which is set before the lists are built. For a custom
        /// catalog, ArticleMainGroups is not read.
        /// </summary>
        private void SetVisibilityForSelectedCatalog()
        {
            // For an official catalog, AddNew becomes visible when at least one listed main group
            // is editable. It is never hidden here, so an earlier Visible value persists.
            if (_selectedClinicArticleCatalog.IsCustom || ArticleMainGroups.Where(g => g.IsEditable).Any())
            {
                AddNew = Visibility.Visible;
            }
            IsEditable = Visibility.Visible;
        }

        /// <summary>
        /// Copies the selected main group's CanContainMaterial and IsEditable flags to the matching
        /// visibility properties through ToVisibility. Callers must ensure a main group is
        /// selected.
        /// </summary>
        private void SetBtnVisibilityForSelectedMainGroup()
        {
            CanContainMaterial = _selectedArticleMainGroup.CanContainMaterial.ToVisibility();
            IsEditable = _selectedArticleMainGroup.IsEditable.ToVisibility();
        }

        /// <summary>
        /// Updates the material and delete flags for the newly selected article. With no article,
        /// only CanContainMaterial is hidden and CanBeDeleted keeps its last value.
        /// </summary>
        private void SetBtnVisibilityForSelectedArticle()
        {
            if (SelectedArticle == null)
            {
                CanContainMaterial = Visibility.Hidden;
                return;
            }

            // An article without an official main group leaves CanContainMaterial unchanged.
            // Otherwise the flag comes from that main group in the full cache, not from the
            // filtered list.
            if (SelectedArticle.IdArticleMainGroup != null)
            {
                var mainGroup = ArticleMainGroupsAll.FirstOrDefault(g => g.IdArticleMainGroup == SelectedArticle.IdArticleMainGroup);
                CanContainMaterial = mainGroup.CanContainMaterial.ToVisibility();
            }

            // Deleting is offered only for articles whose source is CUSTOM.
            CanBeDeleted = (SelectedArticle.IdArticleSource == (int)Enums.ArticleSource.CUSTOM).ToVisibility();
        }

        /// <summary>
        /// Prepends the All group to ArticleGroups and selects it through the setter, which runs
        /// RefreshArticles.
        /// </summary>
        private void InsertAndSelectGroupAll()
        {
            var allAg = CreateArticleGroupAll();
            ArticleGroups.Insert(0, allAg);
            SelectedArticleGroup = allAg;
        }

        /// <summary>
        /// Id 0 is the no-filter marker that RefreshArticles and Filter recognise. The entry copies
        /// the current catalog and main group ids, so both selections must be set.
        /// </summary>
        private ArticleGroup CreateArticleGroupAll()
        {
            return new ArticleGroup
            {
                IdArticleGroup = 0,
                IdArticleCatalog = _selectedClinicArticleCatalog.IdArticleCatalog,
                IdArticleMainGroup = _selectedArticleMainGroup.IdArticleMainGroup,
                Name = "All"
            };
        }

        /// <summary>
        /// Custom twin of RefreshGroups using string ids, where an empty id means All. It rebuilds
        /// CustomArticleGroups with a leading All entry and selects it, which runs
        /// RefreshCustomArticles, and it sets Articles. It then updates the flags through
        /// SetVisibilityForSelectedCatalog.
        /// </summary>
        public void RefreshCustomGroups()
        {
            if (_selectedCustomArticleMainGroup != null)
            {
                if (!string.IsNullOrEmpty(_selectedCustomArticleMainGroup.IdCustomArticleMainGroup))
                {
                    // Filtered by custom main group id only, not by catalog.
                    CustomArticleGroups = new BindableCollection<CustomArticleGroup>(CustomArticleGroupsAll.Where(x => x.IdCustomArticleMainGroup == _selectedCustomArticleMainGroup.IdCustomArticleMainGroup));

                    CustomArticleGroup allAg = new CustomArticleGroup();
                    allAg.IdCustomArticleGroup = "";
                    allAg.IdArticleCatalog = _selectedClinicArticleCatalog.IdArticleCatalog;
                    allAg.IdCustomArticleMainGroup = _selectedCustomArticleMainGroup.IdCustomArticleMainGroup;
                    allAg.Name = "All";
                    CustomArticleGroups.Insert(0, allAg);
                    SelectedCustomArticleGroup = allAg;

                    // Assigned after the All group's setter ran RefreshCustomArticles, so this
                    // list is the one left shown.
                    Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && x.IdCustomArticleMainGroup == _selectedCustomArticleMainGroup.IdCustomArticleMainGroup));
                }
                else
                {
                    // All main group: articles and groups are taken from the whole catalog.
                    Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog));

                    CustomArticleGroups = new BindableCollection<CustomArticleGroup>(CustomArticleGroupsAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog));

                    CustomArticleGroup allAg = new CustomArticleGroup();
                    allAg.IdCustomArticleGroup = "";
                    allAg.IdArticleCatalog = _selectedClinicArticleCatalog.IdArticleCatalog;
                    allAg.IdCustomArticleMainGroup = _selectedCustomArticleMainGroup.IdCustomArticleMainGroup;
                    allAg.Name = "All";
                    CustomArticleGroups.Insert(0, allAg);
                    SelectedCustomArticleGroup = allAg;
                }
            }
            SetVisibilityForSelectedCatalog();
        }

        /// <summary>
        /// Rebuilds Articles from the official selections. It always filters by catalog, by main
        /// group when that id is above 0, and by group when that id is above 0. Example: main group
        /// 0 with group 12 gives catalog articles in group 12; main group 3 with group 0 gives
        /// catalog articles in main group 3. For a custom catalog the official main group is null,
        /// so the catalog-only branch is taken.
        /// </summary>
        public void RefreshArticles()
        {
            if (_selectedArticleMainGroup != null)
            {
                if (_selectedArticleMainGroup.IdArticleMainGroup > 0)
                {
                    if (_selectedArticleGroup != null)
                    {
                        if (_selectedArticleGroup.IdArticleGroup > 0)
                        {
                            Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && x.IdArticleMainGroup == _selectedArticleMainGroup.IdArticleMainGroup && x.IdArticleGroup == _selectedArticleGroup.IdArticleGroup));
                        }
                        else
                        {
                            Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && x.IdArticleMainGroup == _selectedArticleMainGroup.IdArticleMainGroup));
                        }
                    }
                    else
                    {
                        Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && x.IdArticleMainGroup == _selectedArticleMainGroup.IdArticleMainGroup));
                    }
                }
                else
                {
                    if (_selectedArticleGroup != null)
                    {
                        if (_selectedArticleGroup.IdArticleGroup > 0)
                        {
                            Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && x.IdArticleGroup == _selectedArticleGroup.IdArticleGroup));
                        }
                        else
                        {
                            Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog));
                        }
                    }
                    else
                    {
                        Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog));
                    }
                }
            }
            else
            {
                Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog));
            }

            // Whatever branch ran, the result is re-sorted by No and the search text is cleared,
            // so an earlier Filter result is discarded.
            Articles = new BindableCollection<Article>(_articles.OrderBy(a => a.No));

            FilterText = "";
        }

        /// <summary>
        /// Same decision tree as RefreshArticles, applied to the custom selections; a null or empty
        /// string id means no filter at that level. Unlike RefreshArticles, it does not sort by No.
        /// </summary>
        public void RefreshCustomArticles()
        {
            if (_selectedCustomArticleMainGroup != null)
            {
                if (!string.IsNullOrEmpty(_selectedCustomArticleMainGroup.IdCustomArticleMainGroup))
                {
                    if (_selectedCustomArticleGroup != null)
                    {
                        if (!string.IsNullOrEmpty(_selectedCustomArticleGroup.IdCustomArticleGroup))
                        {
                            Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && x.IdCustomArticleMainGroup == _selectedCustomArticleMainGroup.IdCustomArticleMainGroup && x.IdCustomArticleGroup == _selectedCustomArticleGroup.IdCustomArticleGroup));
                        }
                        else
                        {
                            Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && x.IdCustomArticleMainGroup == _selectedCustomArticleMainGroup.IdCustomArticleMainGroup));
                        }
                    }
                    else
                    {
                        Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && x.IdCustomArticleMainGroup == _selectedCustomArticleMainGroup.IdCustomArticleMainGroup));
                    }
                }
                else
                {
                    if (_selectedCustomArticleGroup != null)
                    {
                        if (!string.IsNullOrEmpty(_selectedCustomArticleGroup.IdCustomArticleGroup))
                        {
                            Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && x.IdCustomArticleGroup == _selectedCustomArticleGroup.IdCustomArticleGroup));
                        }
                        else
                        {
                            Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog));
                        }
                    }
                    else
                    {
                        Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog));
                    }
                }
            }
            else
            {
                Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog));
            }

            FilterText = "";
        }

        /// <summary>
        /// Opens CustomArticleView for the selected article, passing the four group caches and the
        /// article's No and IdArticle. When the dialog returns true, articles are fetched again and
        /// Filter reapplies the current selection and search text. Errors are shown in an error
        /// view.
        /// </summary>
        public async Task EditCustomArticle()
        {
            try
            {
                // Dims the screen while the dialog is open; it is reset after the try block.
                IsDarkMode = true;

                if (SelectedArticle == null) return; // should be controlled by the button anyway..

                CustomArticleView articleView = new CustomArticleView();

                // Receives the full group caches rather than the filtered lists.
                CustomArticleViewModel articleViewModel = new CustomArticleViewModel(_endpointFactory, this.Clinic, SelectedArticle, ArticleMainGroupsAll, ArticleGroupsAll, CustomArticleMainGroupsAll, CustomArticleGroupsAll, SelectedClinicArticleCatalog, SelectedArticle.No, SelectedArticle.IdArticle);

                ViewModelBinder.Bind(articleViewModel, articleView, null);

                // ShowDialog returns a nullable bool, and only a true result triggers the reload.
                if ((bool)articleView.ShowDialog())
                {
                    // Refetches ArticlesAll; Filter then rebuilds Articles with the current
                    // selection and text.
                    await LoadArticles(); // get updated data from DB.. ???
                    Filter();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

            IsDarkMode = false;
        }

        /// <summary>
        /// Deletes the selected article in a fixed order: server check, then the user's
        /// confirmation, then the delete call, then a reload and refilter. Any exception is shown
        /// as an info message with its text. The finally block restores IsDarkMode on every exit
        /// path, including the early returns.
        /// </summary>
        public async Task Delete()
        {
            try
            {
                if (SelectedArticle == null) return; // should be controlled by the button anyway..

                IsDarkMode = true;

                bool canDelete = await CheckIfRecordCanBeDeleted();

                if (!canDelete)
                {
                    BaseTableEntryDeleteHelper.InformUserArticleDeletingNotPossible();
                    return;
                }

                // Asked only after the server has allowed the deletion, so the user is never asked
                // about an article that cannot be removed.
                bool confirmed = BaseTableEntryDeleteHelper.ArticleDeletionUserConfirmation();

                if (!confirmed) return;

                await DeleteRecord();

                await LoadArticles(); // get updated data from DB.. ???
                Filter();
            }
            catch (Exception ex)
            {
                DisplayInfoHelper.ShowInfoMessage(Resources.capDelete, ex.Message);
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        /// <summary>
        /// returns a bool..
        /// </summary>
        public async Task<bool> CheckIfRecordCanBeDeleted()
        {
            // Needs SelectedArticle to be non-null; the result is the server's CanDelete answer
            // for that article id.
            return await _endpointFactory.ArticleEndPoint.CanDelete(SelectedArticle.IdArticle);
        }

        /// <summary>
        /// The CustomArticle should be deleted..
        /// </summary>
        public async Task DeleteRecord()
        {
            // Converts the selected article with MapToCustomArticle and sends it to
            // DeleteCustomArticle; a selected article is required.
            await _endpointFactory.ArticleEndPoint.DeleteCustomArticle(SelectedArticle.MapToCustomArticle());
        }

        /// <summary>
        /// Opens CustomArticleView to create an article linked to the selected one. It passes no
        /// article, only the dependent main groups and their groups, plus the selected article's No
        /// and IdArticle. A true result reloads the articles and reapplies Filter.
        /// </summary>
        public async Task AddMaterial()
        {
            try
            {
                if (SelectedArticle == null) return;

                IsDarkMode = true;

                // Only main groups flagged IsDependent are offered in the dialog.
                BindableCollection<ArticleMainGroup> articleMainGroups = new BindableCollection<ArticleMainGroup>(ArticleMainGroupsAll.Where(x => x.IsDependent));
                BindableCollection<ArticleGroup> articleGroups = new BindableCollection<ArticleGroup>();

                foreach (ArticleMainGroup amg in articleMainGroups)
                {
                    // Appends the groups of each dependent main group. For example, dependent main
                    // groups 3 and 7 with two and four groups give a list of six, in main-group
                    // order.
                    articleGroups = new BindableCollection<ArticleGroup>(articleGroups.Concat(new BindableCollection<ArticleGroup>(ArticleGroupsAll.Where(x => x.IdArticleMainGroup == amg.IdArticleMainGroup))));
                }

                string identifier = SelectedArticle.No;

                CustomArticleView articleView = new CustomArticleView();

                CustomArticleViewModel articleViewModel = new CustomArticleViewModel(_endpointFactory, this.Clinic, null, articleMainGroups, articleGroups, CustomArticleMainGroupsAll, CustomArticleGroupsAll, SelectedClinicArticleCatalog, identifier, SelectedArticle.IdArticle);

                ViewModelBinder.Bind(articleViewModel, articleView, null);

                if ((bool)articleView.ShowDialog())
                {
                    await LoadArticles(); // get updated data from DB.. ???
                    Filter();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

            IsDarkMode = false;
        }

        /// <summary>
        /// Refetches all articles for _clinic and reapplies the official selection through
        /// RefreshArticles, which also clears the search text. Unlike LoadArticles, it reads the
        /// language from _clinic rather than SharedData.SelectedClinic and has no catch, so errors
        /// reach the caller.
        /// </summary>
        public async Task ReloadArticles()
        {
            List<Article> articles = await _endpointFactory.ArticleEndPoint.GetArticles(_clinic.IdLanugage ?? 2, _clinic.IdClinic);
            ArticlesAll = new BindableCollection<Article>(articles);

            RefreshArticles();
        }

        /// <summary>
        /// Opens CustomArticleView to create a new article with an empty No and IdArticle. For an
        /// official catalog, the dialog gets the editable main groups of the current list and every
        /// official group. For a custom catalog, it gets the custom group caches instead. A true
        /// result reloads the articles and reapplies Filter.
        /// </summary>
        public async Task AddNewCustomArticle()
        {
            try
            {
                IsDarkMode = true;

                if (!_selectedClinicArticleCatalog.IsCustom)
                {
                    // The synthetic All entry has IsEditable false, so it is never offered here.
                    BindableCollection<ArticleMainGroup> articleMainGroups = new BindableCollection<ArticleMainGroup>(ArticleMainGroups.Where(x => x.IsEditable));

                    // For the DENTOTAR catalog, dependent main groups are removed as well.
                    if (_selectedClinicArticleCatalog.IdArticleCatalog == (int)Enums.ArticleCatalogs.DENTOTAR) articleMainGroups = new BindableCollection<ArticleMainGroup>(articleMainGroups.Where(x => !x.IsDependent));

                    BindableCollection<ArticleGroup> articleGroups = ArticleGroupsAll;

                    CustomArticleView articleView = new CustomArticleView();

                    // The custom group arguments are null here, and the article is null with an
                    // empty No and IdArticle for a new entry.
                    CustomArticleViewModel articleViewModel = new CustomArticleViewModel(_endpointFactory, this.Clinic, null, articleMainGroups, articleGroups, null, null, _selectedClinicArticleCatalog, "", "");

                    ViewModelBinder.Bind(articleViewModel, articleView, null);

                    if ((bool)articleView.ShowDialog())
                    {
                        await LoadArticles(); // get updated data from DB.. ???
                        Filter();
                    }
                }
                else
                {
                    CustomArticleView articleView = new CustomArticleView();

                    if (!SelectedClinicArticleCatalog.IsCustom)
                    SelectedClinicArticleCatalog = ClinicArticleCatalogs.FirstOrDefault(x => x.IsCustom == true);

                    // Only the custom caches are passed; the official group arguments are null.
                    CustomArticleViewModel articleViewModel = new CustomArticleViewModel(_endpointFactory, this.Clinic, null, null, null, CustomArticleMainGroupsAll, CustomArticleGroupsAll, SelectedClinicArticleCatalog, "", "");

                    ViewModelBinder.Bind(articleViewModel, articleView, null);

                    if ((bool)articleView.ShowDialog())
                    {
                        await LoadArticles(); // get updated data from DB.. ???
                        Filter();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

            IsDarkMode = false;
        }

        /// <summary>
        /// Reapplies the current selection together with the search text. An article matches when
        /// its No or ShortDescription contains FilterText, ignoring case through ToLower. Only the
        /// official main group and group are used, so a custom catalog is filtered by catalog and
        /// text only. Example: "ab" keeps No "XAB-1" and a description "Lab fee". Results are not
        /// re-sorted, and an empty text falls back to a Refresh method.
        /// </summary>
        public void Filter()
        {
            // With a text present but no catalog selected, Articles is left unchanged.
            if (!string.IsNullOrEmpty(_filterText) && _selectedClinicArticleCatalog != null)
            {
                if (_selectedArticleMainGroup != null)
                {
                    if (_selectedArticleMainGroup.IdArticleMainGroup > 0)
                    {
                        if (_selectedArticleGroup != null)
                        {
                            if (_selectedArticleGroup.IdArticleGroup > 0)
                            {
                                Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && x.IdArticleMainGroup == _selectedArticleMainGroup.IdArticleMainGroup && x.IdArticleGroup == _selectedArticleGroup.IdArticleGroup && (x.No.ToLower().Contains(FilterText.ToLower()) || x.ShortDescription.ToLower().Contains(FilterText.ToLower()))));
                            }
                            else
                            {
                                Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && x.IdArticleMainGroup == _selectedArticleMainGroup.IdArticleMainGroup && (x.No.ToLower().Contains(FilterText.ToLower()) || x.ShortDescription.ToLower().Contains(FilterText.ToLower()))));
                            }
                        }
                        else
                        {
                            Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && x.IdArticleMainGroup == _selectedArticleMainGroup.IdArticleMainGroup && (x.No.ToLower().Contains(FilterText.ToLower()) || x.ShortDescription.ToLower().Contains(FilterText.ToLower()))));
                        }
                    }
                    else
                    {
                        if (_selectedArticleGroup != null)
                        {
                            if (_selectedArticleGroup.IdArticleGroup > 0)
                            {
                                Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && x.IdArticleGroup == _selectedArticleGroup.IdArticleGroup && (x.No.ToLower().Contains(FilterText.ToLower()) || x.ShortDescription.ToLower().Contains(FilterText.ToLower()))));
                            }
                            else
                            {
                                Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && (x.No.ToLower().Contains(FilterText.ToLower()) || x.ShortDescription.ToLower().Contains(FilterText.ToLower()))));
                            }
                        }
                        else
                        {
                            Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && (x.No.ToLower().Contains(FilterText.ToLower()) || x.ShortDescription.ToLower().Contains(FilterText.ToLower()))));
                        }
                    }
                }
                else
                {
                    Articles = new BindableCollection<Article>(ArticlesAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog && (x.No.ToLower().Contains(FilterText.ToLower()) || x.ShortDescription.ToLower().Contains(FilterText.ToLower()))));
                }
            }
            else
            {
                // Empty text: the matching Refresh method rebuilds the list, which also resets
                // FilterText.
                if (_selectedClinicArticleCatalog != null)
                {
                    if (_selectedClinicArticleCatalog.IsCustom) RefreshCustomArticles();
                    else RefreshArticles();
                }
            }
        }

        /// <summary>
        /// Opens the custom main-group configuration dialog. On a true result, it refetches the
        /// clinic's custom main groups and runs RefreshMainGroups, which resets the group
        /// selections to All.
        /// </summary>
        public async Task ConfigureCustomMainGroups()
        {
            try
            {
                IsDarkMode = true;

                ConfigureCustomMainGroupsView view = new ConfigureCustomMainGroupsView();

                ConfigureCustomMainGroupsViewModel viewModel = new ConfigureCustomMainGroupsViewModel(_endpointFactory, Clinic);

                ViewModelBinder.Bind(viewModel, view, null);

                if ((bool)view.ShowDialog())
                {
                    List<CustomArticleMainGroup> customArticleMainGroups = await _endpointFactory.ArticleGroupEndPoint.GetCustomArticleMainGroupByIdClinic(_clinic.IdClinic);
                    CustomArticleMainGroupsAll = new BindableCollection<CustomArticleMainGroup>(customArticleMainGroups);

                    RefreshMainGroups();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

            IsDarkMode = false;
        }

        /// <summary>
        /// Works like ConfigureCustomMainGroups but for custom groups: it refetches
        /// CustomArticleGroupsAll and rebuilds the lists via RefreshMainGroups.
        /// </summary>
        public async Task ConfigureCustomGroups()
        {
            try
            {
                IsDarkMode = true;

                ConfigureCustomGroupsView view = new ConfigureCustomGroupsView();

                ConfigureCustomGroupsViewModel viewModel = new ConfigureCustomGroupsViewModel(_endpointFactory, Clinic);

                ViewModelBinder.Bind(viewModel, view, null);

                if ((bool)view.ShowDialog())
                {
                    List<CustomArticleGroup> customArticleGroups = await _endpointFactory.ArticleGroupEndPoint.GetCustomArticleGroup(_clinic.IdClinic);
                    CustomArticleGroupsAll = new BindableCollection<CustomArticleGroup>(customArticleGroups);

                    RefreshMainGroups();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

            IsDarkMode = false;
        }

        /// <summary>
        /// Passes false as the dialog result to Caliburn's TryCloseAsync; the returned task is not
        /// awaited.
        /// </summary>
        public void Close()
        {
            TryCloseAsync(false);
        }

        /// <summary>
        /// Handles clicks in the catalog list. Its items are the ListViewItems built by
        /// LoadArticleCatalogs, so the catalog is read from the item's DataContext. A click on the
        /// catalog already selected does nothing. A different one clears Word and sets
        /// SelectedClinicArticleCatalog, which runs the refresh cascade. The method contains no
        /// await.
        /// </summary>
        public async Task ListViewArticleCatalog_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                object item = (sender as ListView).SelectedItem;

                if (item != null)
                {
                    ListViewItem listViewItem = item as ListViewItem;

                    // Reference comparison: only a different catalog object triggers the reload.
                    if (this.SelectedCatalog != ((listViewItem.DataContext) as Clinic_ArticleCatalog))
                    {
                        Word = "";
                        SelectedCatalog = (listViewItem.DataContext) as Clinic_ArticleCatalog;
                        SelectedClinicArticleCatalog = SelectedCatalog;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Start-up handler for the catalog list's loaded event; the CatalogListView check makes it
        /// run once even if the event fires again. It captures the ListView, loads all data,
        /// selects the first catalog again and builds the list items.
        /// </summary>
        public async Task ArticleCatalogsLoaded(object sender, System.EventArgs args)
        {
            try
            {
                if (CatalogListView != null)
                    return;

                CatalogListView = sender as ListView;

                await LoadItems(_endpointFactory, _clinic);

                // LoadItems already selected the first catalog, so this assignment runs
                // RefreshMainGroups once more. It throws into the catch below when no catalogs
                // were loaded.
                SelectedClinicArticleCatalog = ClinicArticleCatalogs.First();

                // Runs after the data load because the items are made from ClinicArticleCatalogs,
                // and their style needs the attached view.
                await LoadArticleCatalogs();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Rebuilds the catalog ListView by hand. Each catalog gets a ListViewItem carrying the
        /// catalog as DataContext and a TextBlock with its name, styled from the EditArticlesView
        /// resources. The item of SelectedCatalog is then selected, keeping the earlier choice
        /// across rebuilds by matching IdArticleCatalog. Setting SelectedCatalog here only notifies
        /// and does not refresh the article lists.
        /// </summary>
        public async Task LoadArticleCatalogs()
        {
            try
            {
                // Clearing Items directly works because the list is filled through Items, not
                // ItemsSource.
                CatalogListView.Items.Clear();

                bool first = true;

                ListViewItem selectedCatalogItem = null;

                foreach (Clinic_ArticleCatalog catalog in ClinicArticleCatalogs)
                {
                    ListViewItem lvi = new ListViewItem();

                    if (first)
                    {
                        first = false;

                        // An id of 0 means no catalog was chosen yet, so the first catalog becomes
                        // the selection.
                        if (SelectedCatalog.IdArticleCatalog == 0)
                        {
                            SelectedCatalog = catalog;
                            selectedCatalogItem = lvi;
                        }
                    }

                    if (this.SelectedCatalog != null)
                    {
                        // Matching by id rather than by reference finds the new object for the
                        // earlier choice; for example, a selected id of 5 picks the item whose
                        // catalog has IdArticleCatalog 5.
                        if (catalog.IdArticleCatalog == SelectedCatalog.IdArticleCatalog)
                        {
                            SelectedCatalog = catalog;
                            selectedCatalogItem = lvi;
                        }
                    }

                    lvi.DataContext = catalog;

                    StackPanel sp = new StackPanel();

                    sp.Orientation = System.Windows.Controls.Orientation.Horizontal;
                    lvi.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;

                    TextBlock tb = new TextBlock();
                    tb.Text = catalog.Name;
                    tb.Margin = new Thickness(20, 5, 20, 5);
                    tb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    sp.Children.Add(tb);

                    lvi.Content = sp;

                    // GetView returns the view Caliburn attached to this screen. The lookup
                    // expects it to be an EditArticlesView that holds this style resource.
                    Style preStyle = ((this.GetView() as EditArticlesView).Resources["ListViewItemColumnModernStyle"] as Style);
                    lvi.Style = preStyle;

                    CatalogListView.Items.Add(lvi);
                }

                // Fallback when SelectedCatalog is null: take the first catalog and its item.
                if (this.SelectedCatalog == null)
                {
                    this.SelectedCatalog = ClinicArticleCatalogs[0];
                    CatalogListView.SelectedItem = CatalogListView.Items[0];
                }
                else
                {
                    // Null when no catalog matched the selected id, which leaves nothing selected.
                    CatalogListView.SelectedItem = selectedCatalogItem;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
    }
}
