/*
 * Manages a clinic's custom article subgroups. It loads every custom main group, every custom
 * subgroup and the clinic's custom catalogs once. It then filters the subgroups in memory whenever
 * the selected catalog or main group changes. The catalog list is built by hand as ListViewItems
 * inside a ListView that the first call to ArticleCatalogsLoaded captures, and that same call
 * triggers the first load. New, Edit and Delete open the add/edit dialog or call the delete
 * endpoint, then reload all three lists and re-apply the selected catalog. IsDarkMode is true
 * while a dialog or deletion runs and is set back to false afterwards.
 */
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Translations;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;

namespace SELRELIA.CommonViews.ViewModels
{
    public class ConfigureCustomGroupsViewModel : Screen
    {
        

        #region properties

        /// <summary>
        /// Source of the group, article and clinic endpoints that every load, check and delete goes
        /// through.
        /// </summary>
        public EndpointFactory _endpointFactory;
        private Clinic? _clinic;

        /// <summary>
        /// Holds only the catalogs flagged IsCustom, because LoadItems filters them before
        /// assigning.
        /// </summary>
        private BindableCollection<Clinic_ArticleCatalog> _clinicArticleCatalogs;

        private Clinic_ArticleCatalog _selectedClinicArticleCatalog;
        private Clinic_ArticleCatalog _oldSelectedClinicArticleCatalog;

        /// <summary>
        /// A null value means no main group has been picked; RefreshCustomGroupsAfterCatalogChanged
        /// resets it to null whenever the catalog changes.
        /// </summary>
        private CustomArticleMainGroup? _selectedCustomArticleMainGroup;

        /// <summary>
        /// Main groups of the selected catalog only, filtered from CustomArticleMainGroupsAll.
        /// </summary>
        private BindableCollection<CustomArticleMainGroup>? _CustomArticleMainGroups;

        /// <summary>
        /// Every custom main group of the clinic, as fetched by LoadItems; the filtered lists are
        /// always rebuilt from this one.
        /// </summary>
        private BindableCollection<CustomArticleMainGroup>? _CustomArticleMainGroupsAll;

        private CustomArticleGroup _selectedCustomArticleGroup;

        private BindableCollection<CustomArticleGroup> _CustomArticleGroups;

        private BindableCollection<CustomArticleGroup>? _CustomArticleGroupsAll;

        private ListView _catalogListView;

        private int _heightMenu;

        private bool _isDarkMode;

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

        /// <summary>
        /// Every assignment, even of the same catalog, re-filters the main group and subgroup lists
        /// for that catalog.
        /// </summary>
        public Clinic_ArticleCatalog SelectedClinicArticleCatalog
        {
            get { return _selectedClinicArticleCatalog; }
            set
            {
                _selectedClinicArticleCatalog = value;
                NotifyOfPropertyChange(() => SelectedClinicArticleCatalog);
                RefreshCustomGroupsAfterCatalogChanged();
            }
        }

        public Clinic_ArticleCatalog OldSelectedClinicArticleCatalog
        {
            get { return _oldSelectedClinicArticleCatalog; }
            set
            {
                _oldSelectedClinicArticleCatalog = value;
                NotifyOfPropertyChange(() => OldSelectedClinicArticleCatalog);
            }
        }

        /// <summary>
        /// Assigning a main group narrows the subgroup list to that main group's subgroups.
        /// </summary>
        public CustomArticleMainGroup SelectedCustomArticleMainGroup
        {
            get { return _selectedCustomArticleMainGroup; }
            set
            {
                _selectedCustomArticleMainGroup = value;
                NotifyOfPropertyChange(() => SelectedCustomArticleMainGroup);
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

        public ListView CatalogListView
        {
            get { return _catalogListView; }
            set
            {
                _catalogListView = value;
                NotifyOfPropertyChange(() => CatalogListView);
            }
        }

        /// <summary>
        /// Starts as an empty object, and LoadArticleCatalogs treats an IdArticleCatalog of 0 as
        /// meaning no selection yet, so the first catalog is chosen.
        /// </summary>
        private Clinic_ArticleCatalog _selectedCatalog = new Clinic_ArticleCatalog { };

        public Clinic_ArticleCatalog SelectedCatalog
        {
            get { return _selectedCatalog; }
            set
            {
                _selectedCatalog = value;
                NotifyOfPropertyChange(() => SelectedCatalog);
            }
        }

        /// <summary>
        /// Set to 50 when there is more than one custom catalog to choose from, and to 0 otherwise.
        /// </summary>
        public int heightMenu
        {
            get { return _heightMenu; }
            set
            {
                _heightMenu = value;
                NotifyOfPropertyChange(() => heightMenu);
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

        

        

        #endregion


        #region constructor
        public ConfigureCustomGroupsViewModel(EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
        }

        #endregion

        /// <summary>
        /// The subgroup list is fetched with the fields _endpointFactory and _clinic, and the other
        /// two lists with the parameters; every caller shown passes those same fields.
        /// </summary>
        public async Task LoadItems(EndpointFactory endpointFactory, Clinic clinic)
        {
            var v_listCustomArticleMainGroup = await endpointFactory.ArticleGroupEndPoint.GetCustomArticleMainGroupByIdClinic(clinic.IdClinic);
            CustomArticleMainGroupsAll = new BindableCollection<CustomArticleMainGroup>(v_listCustomArticleMainGroup);

            var v_listCustomArtigelGroup = await _endpointFactory.ArticleGroupEndPoint.GetCustomArticleGroup(_clinic.IdClinic);
            CustomArticleGroupsAll = new BindableCollection<CustomArticleGroup>(v_listCustomArtigelGroup);

            var v_listClinicArticleCatalog = await endpointFactory.ClinicEndpoint.GetActiveClinicArticleCatalogByClinicId(clinic.IdClinic);
            // Non-custom catalogs are dropped here, so only catalogs flagged IsCustom can be
            // selected.
            ClinicArticleCatalogs = new BindableCollection<Clinic_ArticleCatalog>(v_listClinicArticleCatalog.Where(x=>x.IsCustom));
            // First() throws InvalidOperationException when the clinic has no custom catalog. The
            // setter filters both All lists, so they must be loaded before this line runs.
            SelectedClinicArticleCatalog = ClinicArticleCatalogs.First();
            OldSelectedClinicArticleCatalog = SelectedClinicArticleCatalog;

            // For example, two custom catalogs give heightMenu 50, and a single catalog gives 0.
            if (ClinicArticleCatalogs != null && ClinicArticleCatalogs.Count > 1)
            {
                heightMenu = 50;
                
            }
            else
            {
                heightMenu = 0;
               
            }
        }

        /// <summary>
        /// Contains no await, so it runs synchronously inside the SelectedClinicArticleCatalog
        /// setter. The main group is cleared through the field, so RefreshCustomGroups is not run
        /// and no change notification is raised for that property.
        /// </summary>
        public async void RefreshCustomGroupsAfterCatalogChanged()
        {
            if (_selectedClinicArticleCatalog != null)
            {
                _selectedCustomArticleMainGroup = null;
                // For example, a selected catalog with IdArticleCatalog 3 keeps only the main
                // groups and subgroups whose IdArticleCatalog is 3.
                var _CustomArticleMainGroups1 = CustomArticleMainGroupsAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog);
                CustomArticleMainGroups = new BindableCollection<CustomArticleMainGroup>(_CustomArticleMainGroups1);
                var _CustomArticleGroups1 = CustomArticleGroupsAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog);
                CustomArticleGroups = new BindableCollection<CustomArticleGroup>(_CustomArticleGroups1);

                OldSelectedClinicArticleCatalog = SelectedClinicArticleCatalog;
            }
            
        }
        /// <summary>
        /// Filters the full subgroup list rather than the catalog-filtered one, matching on the
        /// selected main group's id, so a main group must be selected when this runs.
        /// </summary>
        public void RefreshCustomGroups()
        {
            var _CustomArticleGroups1 = CustomArticleGroupsAll.Where(x => x.IdCustomArticleMainGroup == _selectedCustomArticleMainGroup.IdCustomArticleMainGroup);
            CustomArticleGroups = new BindableCollection<CustomArticleGroup>(_CustomArticleGroups1);
        }
        /// <summary>
        /// Rebuilds the catalog ListView from ClinicArticleCatalogs. It needs CatalogListView to be
        /// set and the view to be attached, because the item style is read from the view's
        /// resources. Across reloads the selection is kept by matching IdArticleCatalog.
        /// </summary>
        public async Task LoadArticleCatalogs()
        {
            try
            {
                CatalogListView.Items.Clear();

                bool isFirst = true;

                ListViewItem selectedCatalogItem = null;

                foreach (Clinic_ArticleCatalog v_articleCatalog in ClinicArticleCatalogs)
                {
                    ListViewItem v_listViewItem = new ListViewItem();

                    // Only the first catalog can fill an unset selection, whose IdArticleCatalog
                    // is 0.
                    if (isFirst)
                    {
                        isFirst = false;
                        if (SelectedCatalog.IdArticleCatalog == 0)
                        {
                            SelectedCatalog = v_articleCatalog;
                            selectedCatalogItem = v_listViewItem;
                        }
                    }

                    // Matching is by id, and SelectedCatalog is then replaced with the freshly
                    // loaded instance. This lets the reference comparison in the click handler
                    // work after a reload. For example, a selected id of 7 picks the reloaded
                    // catalog 7 and its item.
                    if (SelectedCatalog != null && v_articleCatalog.IdArticleCatalog == SelectedCatalog.IdArticleCatalog)
                    {
                        SelectedCatalog = v_articleCatalog;
                        selectedCatalogItem = v_listViewItem;
                    }




                    // The click handler reads the catalog back from this DataContext.
                    v_listViewItem.DataContext = v_articleCatalog;

                    StackPanel v_stackPanelItem = new StackPanel();
                    v_stackPanelItem.Orientation = System.Windows.Controls.Orientation.Horizontal;
                    v_listViewItem.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;

                    TextBlock v_articleCatalogText = new TextBlock();
                    v_articleCatalogText.Text = v_articleCatalog.Name;
                    v_articleCatalogText.Margin = new Thickness(20, 5, 20, 5);
                    v_articleCatalogText.VerticalAlignment = VerticalAlignment.Center;
                    v_stackPanelItem.Children.Add(v_articleCatalogText);

                    v_listViewItem.Content = v_stackPanelItem;
                    // Casts GetView() to ConfigureCustomGroupsView and looks up the style by key
                    // on every iteration.
                    var style = ((GetView() as ConfigureCustomGroupsView).Resources["ListViewItemColumnModernStyle"] as Style);
                    v_listViewItem.Style = style;
                    CatalogListView.Items.Add(v_listViewItem);
                }
                // If SelectedCatalog is not null but matches no loaded catalog,
                // selectedCatalogItem stays null and no item ends up selected.
                if (SelectedCatalog == null)
                {
                    SelectedCatalog = ClinicArticleCatalogs[0];
                    CatalogListView.SelectedItem = CatalogListView.Items[0];
                }
                else
                    CatalogListView.SelectedItem = selectedCatalogItem;
            }
            catch (Exception ex)
            {
                // Any failure while building the list is shown in the error view and is not
                // rethrown.
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        #region Functions
        /// <summary>
        /// Compares by reference against the DataContext of the clicked item. Only a different
        /// catalog updates both selection properties, and the SelectedClinicArticleCatalog setter
        /// then re-filters the groups.
        /// </summary>
        public async Task ListViewArticleCatalog_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var v_item = (sender as ListView).SelectedItem;
                if (v_item != null)
                {
                    ListViewItem item = v_item as ListViewItem;
                    if (SelectedCatalog != item.DataContext as Clinic_ArticleCatalog)
                    {
                        SelectedCatalog = item.DataContext as Clinic_ArticleCatalog;
                        SelectedClinicArticleCatalog = SelectedCatalog;
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        public async Task ArticleCatalogsLoaded(object sender, EventArgs args)
        {
            try
            {
                // Only the first call with a ListView loads data; any later call returns at once
                // because CatalogListView is already set.
                if (CatalogListView != null)
                    return;

                CatalogListView = sender as ListView;
                await LoadItems(this._endpointFactory, this._clinic);
                // Assigns the first catalog again, which re-runs the filtering.
                // LoadArticleCatalogs then finds SelectedCatalog with id 0 and selects that same
                // first item.
                SelectedClinicArticleCatalog = ClinicArticleCatalogs.First();
                await LoadArticleCatalogs();

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }


        #endregion


        #region Bottom Menu Methods
        public void Close()
        {
            // The close request is started without awaiting it.
            TryCloseAsync(false);
        }

        /// <summary>
        /// Builds a new subgroup with an empty id for the clinic and the current catalog. It links
        /// the subgroup to the selected main group only when one is selected.
        /// </summary>
        public async Task New()
        {
            try
            {
                IsDarkMode = true;
                PelleZo.ApiResponse.CustomArticleGroup customArticleGroup = new CustomArticleGroup();
                customArticleGroup.IdCustomArticleGroup = "";
                customArticleGroup.IdClinic = Clinic.IdClinic;
                customArticleGroup.IdArticleCatalog = SelectedClinicArticleCatalog.IdArticleCatalog;
                if (SelectedCustomArticleMainGroup != null)
                    customArticleGroup.IdCustomArticleMainGroup = SelectedCustomArticleMainGroup.IdCustomArticleMainGroup;

                SELRELIA.CommonViews.Views.AddEditGroupView v_view = new SELRELIA.CommonViews.Views.AddEditGroupView();
                // Passes only the current catalog's main groups, so the dialog offers only those
                // as parents.
                var v_viewModel = new AddEditGroupViewModel(this._endpointFactory, this.Clinic, customArticleGroup, CustomArticleMainGroups);
                ViewModelBinder.Bind(v_viewModel, v_view, null);
                bool? result = v_view.ShowDialog();


                // Only a confirmed dialog reloads the data. LoadItems resets the selection to the
                // first catalog, so the previously selected catalog is restored afterwards.
                if (result == true)
                {
                    await LoadItems(this._endpointFactory, this.Clinic);
                    await LoadArticleCatalogs();
                    SelectedClinicArticleCatalog = SelectedCatalog;
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
            // Placed after the try/catch, so it runs whether or not the dialog or the reload
            // threw.
            IsDarkMode = false;
        }

        public async Task Edit()
        {
            try
            {
                IsDarkMode = true;

                SELRELIA.CommonViews.Views.AddEditGroupView v_view = new SELRELIA.CommonViews.Views.AddEditGroupView();
                // Hands the selected subgroup object itself to the dialog for editing.
                var v_viewModel = new AddEditGroupViewModel(this._endpointFactory, this.Clinic, this.SelectedCustomArticleGroup, CustomArticleMainGroups);
                ViewModelBinder.Bind(v_viewModel, v_view, null);
                bool? result = v_view.ShowDialog();

                if (result == true)
                {
                    await LoadItems(this._endpointFactory, this.Clinic);
                    await LoadArticleCatalogs();
                    SelectedClinicArticleCatalog = SelectedCatalog;
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
            IsDarkMode = false;
        }


        /// <summary>
        /// Runs in order: check that the subgroup has no articles, ask the user to confirm, delete
        /// it, then reload and restore the selected catalog. The finally block resets IsDarkMode on
        /// the early returns as well.
        /// </summary>
        public async Task Delete()
        {
            try
            {
                IsDarkMode = true;

                var v_assigned = await CheckIfSubGroupCanBeDeleted();
                if (!v_assigned)
                {
                    BaseTableEntryDeleteHelper.InformUserCustomSubGroupDeletingNotPossible();
                    return;
                }

                if (!BaseTableEntryDeleteHelper.SubGroupDeletionUserConfirmation())
                    return;

                await DeleteRecord();
                await LoadItems(this._endpointFactory, this.Clinic);
                await LoadArticleCatalogs();
                SelectedClinicArticleCatalog = SelectedCatalog;
            }
            catch (Exception ex)
            {
                // The error is shown to the user as an info message and is also passed to
                // ErrorHandling under the same title.
                DisplayInfoHelper.ShowInfoMessage(Resources.subGroupDelete, ex.Message);
                ExceptionHelper.ErrorHandling(ex, Resources.subGroupDelete);
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        /// <summary>
        /// A group that still has custom articles under it cannot be deleted, so a subgroup must be
        /// selected before Delete is called.
        /// </summary>
        public async Task<bool> CheckIfSubGroupCanBeDeleted()
        {
            // Returns true only when the endpoint lists no custom articles for the selected
            // subgroup's id.
            return !(await _endpointFactory.ArticleEndPoint.GetCustomArticlesByIdCustomArticleGroup(SelectedCustomArticleGroup.IdCustomArticleGroup)).Any();
        }

        public async Task DeleteRecord()
        {
            // Sends the whole selected subgroup object to the delete endpoint, not just its id.
            await _endpointFactory.ArticleGroupEndPoint.DeleteCustomArticleGroup(this.SelectedCustomArticleGroup);
        }
        #endregion










    }





}
