/*
 * Lists one clinic's ClinicMHCategory records and lets the user add, edit or delete them.
 * LoadDataAsync fetches the records from ClinicMHEndpoint by the clinic's IdClinic and replaces
 * ClinicMHCategories with them as a whole. Add and edit open AddEditClinicMhCategoryView as a
 * modal dialog bound to its view model, and they reload the list only when that dialog returns
 * true. Edit and delete act on SelectedClinicMHCategories, which the grid selection or a row
 * double-click sets first. IsDarkMode is true while a dialog or delete runs and is reset in a
 * finally block.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Translations;
using PelleZo.ApiResponse;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELRELIA.CommonViews.ViewModels
{
    public class ClinicMHCategoryViewModel : Screen
    {
        /// <summary>
        /// Every server call here goes through this factory, and the add/edit view models receive
        /// it as well.
        /// </summary>
        public EndpointFactory _endpointFactory;
        private Clinic _clinic;
        private bool _isDarkMode;
        private BindableCollection<ClinicMHCategory> _clinicMHCategories;
        /// <summary>
        /// Backing field for SelectedClinicMHCategories, the record that edit and delete act on; it
        /// is null until a row is chosen.
        /// </summary>
        private ClinicMHCategory _selecteClinicMHCategories;

        public Clinic Clinic
        {
            get
            {
                return _clinic;
            }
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
        public BindableCollection<ClinicMHCategory> ClinicMHCategories
        {
            get { return _clinicMHCategories; }
            set
            {
                _clinicMHCategories = value;
                NotifyOfPropertyChange(() => ClinicMHCategories);
            }
        }

        public ClinicMHCategory SelectedClinicMHCategories
        {
            get { return _selecteClinicMHCategories; }
            set
            {
                _selecteClinicMHCategories = value;
                NotifyOfPropertyChange(() => SelectedClinicMHCategories);
            }
        }
        public ClinicMHCategoryViewModel(EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            _isDarkMode = false;

            // The load is started but not awaited, so the constructor returns first and
            // ClinicMHCategories stays null until the endpoint call completes.
            LoadDataAsync();
        }
        public async Task LoadDataAsync()
        {
            var clinicMHCategories = await _endpointFactory.ClinicMHEndpoint.GetAllClinicMHCategoryByIdClinic(_clinic.IdClinic);
            // A new collection replaces the old one instead of being refilled, so the property
            // setter raises the change notification and the grid rebinds.
            ClinicMHCategories = new BindableCollection<ClinicMHCategory>(clinicMHCategories);

        }
        public void Close()
        {
            // Passes false as the dialog result and does not await the returned task.
            TryCloseAsync(false);
        }

        public async Task HandlePreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Only a double-click that lands on a DataGridRow holding a ClinicMHCategory opens the
            // editor; clicks on headers or empty grid space do nothing.
            if (GetHitElement.GetTargetElement(e) is DataGridRow { DataContext: ClinicMHCategory record })
            {
                SelectedClinicMHCategories = record;
                await EditClinicMHCategory();
            }
        }

        public async Task AddClinicMHCategory()
        {
            IsDarkMode = true;
            try
            {
                var addEditClinicMHCategoryView = new AddEditClinicMhCategoryView();
                var addEditClinicMHCategoryViewModel = new AddEditClinicMhCategoryViewModel(_endpointFactory, _clinic, null);
                // The view model is bound to the view before ShowDialog, so its properties and
                // actions are wired up when the window opens.
                ViewModelBinder.Bind(addEditClinicMHCategoryViewModel, addEditClinicMHCategoryView, null);

                // after closing addedit view reload list of data
                if (addEditClinicMHCategoryView.ShowDialog() == true)
                {
                    // ShowDialog returns bool?, so both false and null (window closed without
                    // accepting) skip the reload.
                    await LoadDataAsync();
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public async Task EditClinicMHCategory()
        {
            // This method has no catch block, so a failure in the load or the dialog reaches the
            // caller, while finally still clears IsDarkMode.
            IsDarkMode = true;
            try
            {
                var addEditClinicMHCategoryView = new AddEditClinicMhCategoryView();
                var addEditClinicMHCategoryViewModel = new AddEditClinicMhCategoryViewModel(_endpointFactory, _clinic, SelectedClinicMHCategories);
                // The selected record is loaded into the editor before binding, so the dialog
                // opens already filled in.
                await addEditClinicMHCategoryViewModel.LoadClinicMHCategories(SelectedClinicMHCategories);
                ViewModelBinder.Bind(addEditClinicMHCategoryViewModel, addEditClinicMHCategoryView, null);

                //open as dialog
                // in case of accept reload view
                if (addEditClinicMHCategoryView.ShowDialog() == true)
                {
                    await LoadDataAsync();
                }
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public async Task DeleteClinicMHCategory()
        {
            try
            {
                IsDarkMode = true;
                // The server check runs before the user is asked, so a category that cannot be
                // deleted is reported without a confirmation prompt.
                if (!await CheckIfMHCategoryCanBeDeleted())
                {
                    BaseTableEntryDeleteHelper.InformUserMHCDeletingNotPossible();
                    return;
                }
                // If the user declines, the method returns without deleting, and finally still
                // resets IsDarkMode.
                if (!BaseTableEntryDeleteHelper.MHCategoryDeletionUserConfirmation())
                {
                    return;
                }
                await DeleteRecord();
                // The reload removes the deleted row from the grid; it is skipped if DeleteRecord
                // throws.
                await LoadDataAsync();
            }
            catch (System.Exception ex)
            {
                // Handle the exception and display information in case of failure
                DisplayInfoHelper.ShowInfoMessage(Resources.mhcDelete, ex.Message);
            }
            finally
            {
                IsDarkMode = false;
            }
        }
        public async Task<bool> CheckIfMHCategoryCanBeDeleted()
        {
            // With no row selected, reading IdClinicMHCategory throws NullReferenceException,
            // which DeleteClinicMHCategory catches and shows as an info message.
            bool result = await _endpointFactory.ClinicMHEndpoint.CanDeleteMHCategory(SelectedClinicMHCategories.IdClinicMHCategory);
            return result;
        }

        public async Task DeleteRecord()
        {
            // Sends the whole selected object to the endpoint, not just its id.
            await _endpointFactory.ClinicMHEndpoint.DeleteClinicMHCategory(SelectedClinicMHCategories);
        }
    }
}
