/*
 * Lists the laboratories of the clinic's company in a grid and runs add, edit and delete through
 * modal dialogs and the laboratory endpoint. The constructor starts the first load, and the list
 * is fetched again after a dialog returns true or a delete goes through. IsDarkMode is true while
 * each dialog or delete flow runs and is reset in finally. Editing and deleting both act on
 * SelectedLaboratory, which a row double click sets.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Translations;
using PelleZo.ApiResponse;

namespace SELRELIA.CommonViews.ViewModels
{
    public class LaboratoryViewModel : Screen
    {
        /// <summary>
        /// Passed unchanged to each AddEditLaboratoryViewModel created here, so the dialogs use the
        /// same endpoints as the list.
        /// </summary>
        public EndpointFactory _endpointFactory;

        private Clinic _clinic;
        public Clinic Clinic
        {
            get => _clinic;
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }

        private bool _isDarkMode;
        public bool IsDarkMode
        {
            get => _isDarkMode;
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }

        private BindableCollection<Laboratory> _laboratories;
        /// <summary>
        /// Each load replaces the whole collection, and the setter's notification makes the bound
        /// grid take the new instance.
        /// </summary>
        public BindableCollection<Laboratory> Laboratories
        {
            get => _laboratories;
            set
            {
                _laboratories = value;
                NotifyOfPropertyChange(() => Laboratories);
            }
        }

        private Laboratory _selectedLaboratory;
        public Laboratory SelectedLaboratory
        {
            get => _selectedLaboratory;
            set
            {
                _selectedLaboratory = value;
                NotifyOfPropertyChange(() => SelectedLaboratory);
            }
        }

        public LaboratoryViewModel(EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            _isDarkMode = false;

            // Not awaited, so the constructor returns before the list is filled and Laboratories
            // stays null until the first load ends.
            LoadDataAsync();
        }

        public async Task LoadDataAsync()
        {
            // Filters by the clinic's IdCompany, so laboratories of the whole company are shown,
            // not just this clinic's.
            var laboratories = await _endpointFactory.LaboratoryEndpoint.GetByIdCompany(_clinic.IdCompany);
            Laboratories = new BindableCollection<Laboratory>(laboratories);
        }

        public void Close()
        {
            TryCloseAsync(false);
        }

        public async Task HandlePreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Only a double click on a row whose DataContext is a Laboratory opens editing; clicks
            // on headers or empty space do nothing.
            if (GetHitElement.GetTargetElement(e) is DataGridRow row)
            {
                if (row.DataContext is Laboratory labRowData)
                {
                        SelectedLaboratory = labRowData;
                        await EditLaboratory();
                }
            }
        }

        public async Task AddLaboratory()
        {
            // Set before try, so finally resets it even when building the dialog throws.
            IsDarkMode = true;
            try
            {
                var addEditLaboratoryView = new AddEditLaboratoryView();
                // Passes null where EditLaboratory passes the selected laboratory.
                var addEditLaboratoryViewModel = new AddEditLaboratoryViewModel(_endpointFactory, _clinic, null);
                ViewModelBinder.Bind(addEditLaboratoryViewModel, addEditLaboratoryView, null);
                // ShowDialog blocks until the dialog closes; a cancel or close returns false or
                // null and skips the reload.
                if (addEditLaboratoryView.ShowDialog() == true)
                {
                    await LoadDataAsync();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public async Task EditLaboratory()
        {
            IsDarkMode = true;
            // There is no catch here, unlike AddLaboratory, so exceptions reach the caller;
            // finally still resets IsDarkMode.
            try
            {
                var addEditLaboratoryView = new AddEditLaboratoryView();
                var addEditLaboratoryViewModel = new AddEditLaboratoryViewModel(_endpointFactory, _clinic, SelectedLaboratory);
                // The laboratory is loaded into the dialog's view model before binding, so the
                // view binds to data already in place.
                await addEditLaboratoryViewModel.LoadLaboratory(SelectedLaboratory);
                ViewModelBinder.Bind(addEditLaboratoryViewModel, addEditLaboratoryView, null);

                if (addEditLaboratoryView.ShowDialog() == true)
                {
                    await LoadDataAsync();
                }
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public async Task DeleteLaboratory()
        {
            try
            {
                IsDarkMode = true;
                // If the endpoint reports the laboratory cannot be deleted, the user is told and
                // nothing is removed; the early returns still run finally.
                var canDelete = await CheckIfLaboratoryCanBeDeleted();
                if (!canDelete)
                {
                    BaseTableEntryDeleteHelper.InformUserLABDeletingNotPossible();
                    return;
                }

                bool confirm = BaseTableEntryDeleteHelper.LABDeletionUserConfirmation();
                if (!confirm)
                {
                    return;
                }

                // Any exception from the check, the delete or the reload ends up in the catch
                // below as an info message.
                await DeleteRecord();
                await LoadDataAsync();
            }
            catch (Exception e)
            {
                DisplayInfoHelper.ShowInfoMessage(Resources.labDelete, e.Message);
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public async Task<bool> CheckIfLaboratoryCanBeDeleted()
        {
            // Needs SelectedLaboratory to be set; when it is null the dereference throws, which
            // DeleteLaboratory catches.
            return await _endpointFactory.LaboratoryEndpoint.CanDelete(SelectedLaboratory.IdLaboratory);
        }

        public async Task DeleteRecord()
        {
            await _endpointFactory.LaboratoryEndpoint.DeleteLaboratory(SelectedLaboratory);
        }
    }
}
