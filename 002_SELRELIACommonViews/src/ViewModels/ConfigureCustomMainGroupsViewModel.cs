/*
 * A Caliburn.Micro screen that lets the user pick one of a clinic's custom article catalogs and
 * add, rename or delete the custom article main groups under it. When the catalog list view first
 * loads, all of the clinic's custom main groups and its custom catalogs are fetched, and the
 * catalog list is built in code as ListViewItems whose DataContext is the catalog. Choosing a
 * catalog, by click or in code, goes through the SelectedClinicArticleCatalog setter, which
 * filters the cached full list down to that catalog's groups. New, Edit and Delete open dialogs,
 * call the endpoint, then rerun LoadItems so the cache and the filtered list match the server,
 * with IsDarkMode true while they run.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using PelleZo.ApiResponse;
using SELRELIA.Library.Api;
using System.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using PelleZo.ApiRequest;
using SELRELIA.CommonViews.Views;

namespace SELRELIA.CommonViews.ViewModels
{
    /// <summary>
    /// Two separate notions of the current catalog exist: SelectedCatalog tracks the item shown as
    /// selected in the list view, while SelectedClinicArticleCatalog drives the main-group list;
    /// the click handler sets both.
    /// </summary>
    public class ConfigureCustomMainGroupsViewModel : Screen
    {
        public EndpointFactory _endpointFactory;
        /// <summary>
        /// Its IdClinic scopes both fetches in LoadItems and is stamped on every new main group.
        /// </summary>
        private Clinic _clinic;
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
        public bool IsDarkMode
        {
            get { return _isDarkMode; }
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }

        private BindableCollection<Clinic_ArticleCatalog> _clinicArticleCatalogs;
        private Clinic_ArticleCatalog _selectedClinicArticleCatalog;
        private Clinic_ArticleCatalog _oldSelectedClinicArticleCatalog;
        private CustomArticleMainGroup _selectedCustomArticleMainGroup;
        private BindableCollection<CustomArticleMainGroup> _CustomArticleMainGroups;
        /// <summary>
        /// Cache of the clinic's main groups across all its catalogs; switching catalogs only
        /// filters this list and makes no server call.
        /// </summary>
        private BindableCollection<CustomArticleMainGroup> _CustomArticleMainGroupsAll;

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
                // Every assignment, even of the same catalog, refilters the main groups, so
                // LoadItems and the click handler both rely on this setter to update the visible
                // list.
                RefreshCustomMainGroups();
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
        public CustomArticleMainGroup SelectedCustomArticleMainGroup
        {
            get { return _selectedCustomArticleMainGroup; }
            set
            {
                _selectedCustomArticleMainGroup = value;
                NotifyOfPropertyChange(() => SelectedCustomArticleMainGroup);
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

        private System.Windows.Controls.ListView _catalogListView;

        public System.Windows.Controls.ListView CatalogListView
        {
            get
            { return _catalogListView; }
            set
            { 
                _catalogListView = value;
                NotifyOfPropertyChange(() => CatalogListView);
            }
        }

        public Clinic_ArticleCatalog SelectedCatalog { get { return _selectedCatalog; }
            set {
                _selectedCatalog = value;
                NotifyOfPropertyChange(() => SelectedCatalog);
            }
        }

        public ConfigureCustomMainGroupsViewModel(EndpointFactory endpointFactory, Clinic clinic)
        {
            this._endpointFactory = endpointFactory;
            this._clinic = clinic;
        }

        /// <summary>
        /// Fetches first and selects afterwards: the selection at the end fires the refresh, which
        /// must see the fresh cache.
        /// </summary>
        public async Task LoadItems(EndpointFactory endpointFactory, Clinic clinic)
        {
            var chargeTypeList = await endpointFactory.ArticleGroupEndPoint.GetCustomArticleMainGroupByIdClinic(clinic.IdClinic);
            // The cache is filled before SelectedClinicArticleCatalog is set below; otherwise the
            // refresh would filter the previous list, or, on the first load, a null source, which
            // makes Where throw.
            CustomArticleMainGroupsAll = new BindableCollection<CustomArticleMainGroup>(chargeTypeList);
            var clientTypes = await endpointFactory.ClinicEndpoint.GetActiveClinicArticleCatalogByClinicId(clinic.IdClinic);
            // Only catalogs with IsCustom == true are offered; other entries returned by the call
            // are dropped.
            ClinicArticleCatalogs = new BindableCollection<Clinic_ArticleCatalog>(clientTypes.Where(x => x.IsCustom == true));
            // First() throws when the clinic has no active custom catalog; ArticleCatalogsLoaded
            // catches that and shows the error view. Each reload, including after New, Edit and
            // Delete, keeps the catalog selected before, matched by id, or else picks the first one.
            SelectedClinicArticleCatalog = ClinicArticleCatalogs.FirstOrDefault(x => _selectedClinicArticleCatalog != null && x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog) ?? ClinicArticleCatalogs.First();
            OldSelectedClinicArticleCatalog = SelectedClinicArticleCatalog;
            // For example, one custom catalog gives 0 and three give 50, so the height value is
            // nonzero only when there is a choice to make.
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
        /// Contains no awaits, so it runs to the end synchronously inside the setter that calls it.
        /// </summary>
        public async void RefreshCustomMainGroups()
        {
            // Assigning null as the selection leaves the previously shown main groups in place.
            if (_selectedClinicArticleCatalog != null)
            {
#pragma warning disable CS4014 // Da dieser Aufruf nicht abgewartet wird, wird die Ausführung der aktuellen Methode fortgesetzt, bevor der Aufruf abgeschlossen ist.

                // The previous group belonged to the old catalog's list; it is cleared through the
                // backing field, so this step raises no change notification for
                // SelectedCustomArticleMainGroup.
                _selectedCustomArticleMainGroup = null;

                // For example, with catalog id 7 selected and cached groups whose catalog ids are
                // 7, 7 and 3, the new collection holds the two groups of catalog 7.
                CustomArticleMainGroups = new BindableCollection<CustomArticleMainGroup>(CustomArticleMainGroupsAll.Where(x => x.IdArticleCatalog == _selectedClinicArticleCatalog.IdArticleCatalog));

                OldSelectedClinicArticleCatalog = SelectedClinicArticleCatalog;

#pragma warning restore CS4014 // Da dieser Aufruf nicht abgewartet wird, wird die Ausführung der aktuellen Methode fortgesetzt, bevor der Aufruf abgeschlossen ist.
            }
        }
        private int _heightMenu;
        /// <summary>
        /// Starts as an instance rather than null so LoadArticleCatalogs can read its id before any
        /// click; that method treats id 0 as nothing chosen yet.
        /// </summary>
        private Clinic_ArticleCatalog _selectedCatalog = new Clinic_ArticleCatalog();

        public int heightMenu
        {
            get { return _heightMenu; }
            set
            {
                _heightMenu = value;
                NotifyOfPropertyChange(() => heightMenu);
            }
        }
        /// <summary>
        /// The items are ListViewItems added in code, so SelectedItem is the item itself and its
        /// DataContext holds the catalog.
        /// </summary>
        public async Task ListViewArticleCatalog_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                var item = (sender as System.Windows.Controls.ListView).SelectedItem;

                if (item != null)
                {
                    var listViewItem = item as ListViewItem;

                    // Only a different catalog goes on, so clicking the one already selected does
                    // not refilter the main groups.
                    if (SelectedCatalog != (listViewItem as FrameworkElement).DataContext as Clinic_ArticleCatalog)
                    {
                        SelectedCatalog = (listViewItem as FrameworkElement).DataContext as Clinic_ArticleCatalog;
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
                // Only the first call stores the list view and loads; later calls, such as another
                // Loaded event, return at once.
                if (this.CatalogListView != null)
                    return;
                this.CatalogListView = sender as ListView;
                await LoadItems(_endpointFactory, _clinic);

                // Picks the first catalog again after LoadItems, which reruns the refresh; on a
                // first load LoadItems has already chosen the same one.
                this.SelectedClinicArticleCatalog = this.ClinicArticleCatalogs.First();
                await LoadArticleCatalogs();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Rebuilds the catalog list from ClinicArticleCatalogs and marks the item whose id equals
        /// SelectedCatalog's id as selected.
        /// </summary>
        public async Task LoadArticleCatalogs()
        {
            try
            {
                // Items are added directly rather than through ItemsSource, so they are cleared by
                // hand before the rebuild.
                CatalogListView.Items.Clear();

                bool first = true;
                ListViewItem firstItem = null;
                foreach (var catalog in ClinicArticleCatalogs)
                {
                    var listViewItem = new ListViewItem();
                    if (first)
                    {
                        first = false;

                        // Example: SelectedCatalog id 0, catalogs 4 and 9 gives catalog 4 selected
                        // here. With SelectedCatalog id 9 from an earlier click, this branch is
                        // skipped and the id match below picks catalog 9.
                        if (SelectedCatalog.IdArticleCatalog == 0)
                        {
                            this.SelectedCatalog = catalog;
                            firstItem = listViewItem;
                        }
                    }
                    // A match swaps SelectedCatalog for the instance from the current list, so the
                    // reference comparison in the click handler works against fresh objects.
                    if (SelectedCatalog != null && catalog.IdArticleCatalog == SelectedCatalog.IdArticleCatalog)
                    {

                        this.SelectedCatalog = catalog;
                        firstItem = listViewItem;
                    }
                    listViewItem.DataContext = catalog;


                    var stackPanel = new StackPanel();
                    stackPanel.Orientation = Orientation.Horizontal;
                    listViewItem.HorizontalContentAlignment = HorizontalAlignment.Left;

                    var textbox = new TextBlock();
                    textbox.Text = catalog.Name;
                    textbox.Margin = new Thickness(20, 5, 20, 5);
                    textbox.VerticalAlignment = VerticalAlignment.Center;
                    stackPanel.Children.Add(textbox);

                    listViewItem.Content = stackPanel;
                    // The item style is looked up from the attached view's resources for each
                    // catalog, so the view must be attached before this runs.
                    var listViewItemStyle = (this.GetView(null) as Views.ConfigureCustomMainGroupsView).Resources["ListViewItemColumnModernStyle"] as Style;
                    listViewItem.Style = listViewItemStyle;

                    CatalogListView.Items.Add(listViewItem);
                }


                if (SelectedCatalog == null)
                {
                    this.SelectedCatalog = ClinicArticleCatalogs[0];
                    CatalogListView.SelectedItem = CatalogListView.Items[0];
                }
                else
                {
                    // Selects the matched item; firstItem stays null when no catalog's id matched
                    // a nonzero SelectedCatalog id.
                    CatalogListView.SelectedItem = firstItem;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void Close()
        {
            // Passes false as the dialog result; the returned task is not awaited.
            TryCloseAsync(false);
        }

        public async Task New()
        {
            try
            {
                // Set before the dialog opens and reset after the try/catch, so both success and
                // handled errors clear it.
                IsDarkMode = true;

                var newCustomArticleMainGroup = new CustomArticleMainGroup();
                newCustomArticleMainGroup.IdCustomArticleMainGroup = "";
                newCustomArticleMainGroup.IdClinic = Clinic.IdClinic;
                // The new group takes the catalog shown at the moment New runs, which must be set
                // or the error view appears.
                newCustomArticleMainGroup.IdArticleCatalog = SelectedClinicArticleCatalog.IdArticleCatalog;

                var view = new AddEditOneWordView();
                var colorNameVm = new AddEditOneWordViewModel(_endpointFactory, Clinic, Translations.Resources.mainGroupCapsOn, Translations.Resources.addNewMainGroupCapsOn);
                ViewModelBinder.Bind(colorNameVm, view, null);
                // Only a true result saves; closing the dialog with false or null sends nothing.
                bool? result = view.ShowDialog();

                if (result == true)
                {
                    newCustomArticleMainGroup.Name = colorNameVm.ChangingString;
                    // Insert first, then reload, so the new group appears in the refreshed list of
                    // the still-selected catalog.
                    await _endpointFactory.ArticleGroupEndPoint.InsertCustomArticleMainGroup(newCustomArticleMainGroup);
                    await LoadItems(_endpointFactory, Clinic);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
            IsDarkMode = false;
        }
        /// <summary>
        /// Renames the selected main group through the shared one-word dialog, then reloads.
        /// </summary>
        public async Task Edit()
        {
            try
            {
                IsDarkMode = true;

                var view = new AddEditOneWordView();
                var colorNameVm = new AddEditOneWordViewModel(_endpointFactory, Clinic, Translations.Resources.mainGroupCapsOn, Translations.Resources.editMainGroupCapsOn);
                ViewModelBinder.Bind(colorNameVm, view, null);
                // A selected main group is needed only after the dialog confirms; without one the
                // rename fails and the error view is shown.
                bool? result = view.ShowDialog();

                if (result == true)
                {
                    // The selected instance is changed in place before the update call; the reload
                    // below replaces it with the server's data, and a failed update restores the
                    // old name.
                    string oldName = SelectedCustomArticleMainGroup.Name;
                    SelectedCustomArticleMainGroup.Name = colorNameVm.ChangingString;
                    try
                    {
                        await _endpointFactory.ArticleGroupEndPoint.UpdateCustomArticleMainGroup(SelectedCustomArticleMainGroup);
                    }
                    catch
                    {
                        SelectedCustomArticleMainGroup.Name = oldName;
                        throw;
                    }
                    await LoadItems(_endpointFactory, Clinic);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
            IsDarkMode = false;
        }
        /// <summary>
        /// Runs in order: server-side check for child groups, user confirmation, delete, reload;
        /// either refusal ends without contacting the delete endpoint.
        /// </summary>
        public async Task Delete()
        {
            try
            {
                IsDarkMode = true;

                // When the check says no, the user is informed and the method returns before any
                // confirmation is asked.
                bool customMainGropupAllowedToBeDeleted = await CheckIfMainGroupCanBeDeleted();
                if (!customMainGropupAllowedToBeDeleted)
                {
                    BaseTableEntryDeleteHelper.InformUserCustomMainGroupDeletingNotPossible();
                    return;
                }
                bool userHasConfirmedDeleting = BaseTableEntryDeleteHelper.MainGroupDeletionUserConfirmation();
                if (!userHasConfirmedDeleting)
                {
                    return;
                }
                await DeleteRecord();
                // Reloading refilters from the fresh cache, so the deleted group disappears from
                // the list.
                await LoadItems(_endpointFactory, Clinic);
                return;
            }
            catch (Exception ex)
            {
                // On failure the user sees the exception message and the same exception is also
                // passed to the general error handling under the same title.
                DisplayInfoHelper.ShowInfoMessage(Translations.Resources.mGroupDelete, ex.Message);
                ExceptionHelper.ErrorHandling(ex, Translations.Resources.mGroupDelete);
                return;
            }
            finally
            {
                // In finally, so the early returns for a refused or unconfirmed delete also reset
                // it.
                IsDarkMode = false;
            }
        }

        /// <summary>
        /// Awaits the list of custom article groups under the selected main group and negates
        /// Any(): an empty list gives true, one or more entries gives false.
        /// </summary>
        public async Task<bool> CheckIfMainGroupCanBeDeleted()
        {
            // A main group that still has custom article groups under it cannot be deleted.
            return !(await _endpointFactory.ArticleGroupEndPoint.GetCustomArticleGroupByIdCustomArticleMainGroup(SelectedCustomArticleMainGroup.IdCustomArticleMainGroup)).Any();
        }

        public async Task DeleteRecord()
        {
            // Sends the whole selected object to the delete endpoint; CheckIfMainGroupCanBeDeleted
            // is expected to have run first, as Delete does.
            await _endpointFactory.ArticleGroupEndPoint.DeleteCustomArticleMainGroup(SelectedCustomArticleMainGroup);
        }
    }
}
