/*
 * Shows the cancelling reasons for the clinic's company in a grid and lets the user add, edit and
 * delete them. Add and edit open a separate dialog whose view model gets the endpoint factory.
 * This class writes nothing itself for add or edit and only reloads the list when that dialog
 * returns true. Delete checks with the server, asks the user, deletes and reloads, and IsDarkMode
 * stays raised while each dialog or delete is in progress.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using SELRELIA.Translations;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Controls;
using Screen = Caliburn.Micro.Screen;

namespace SELRELIA.CommonViews.ViewModels
{
    public class CompanyCancelingReasonViewModel : Screen
    {
        #region Endpoint Fielder
        /// <summary>
        /// Every server call here goes through this factory, and the same instance is passed to the
        /// dialog view model.
        /// </summary>
        public EndpointFactory _endpointFactory;
        #endregion

        #region Data-Fielder
        private Clinic _clinic;
        /// <summary>
        /// Null until the first load finishes; each load replaces the whole collection.
        /// </summary>
        private BindableCollection<CompanyCancelingReason> _companyCancelingReasons;
        private bool _isDarkMode;
        /// <summary>
        /// Backs SelectedCompanyCancelingReason, which edit and delete read.
        /// </summary>
        private CompanyCancelingReason _companyCancelingReason;
        #endregion

        #region Properties Region

        public Clinic Clinic
        {
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
            get
            {
                return _clinic;
            }
        }

        public BindableCollection<CompanyCancelingReason> CompanyCancelingReasons
        {
            get { return _companyCancelingReasons; }
            set
            {
                _companyCancelingReasons = value;
                NotifyOfPropertyChange(() => CompanyCancelingReasons);
            }
        }

        public bool IsDarkMode
        {
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
            get
            {
                return _isDarkMode;
            }
        }
        public CompanyCancelingReason SelectedCompanyCancelingReason
        {
            set
            {
                _companyCancelingReason = value;
                NotifyOfPropertyChange(() => SelectedCompanyCancelingReason);
            }
            get
            {
                return _companyCancelingReason;
            }
        }

        #endregion

        #region Constructors and Loading

        public CompanyCancelingReasonViewModel(EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            _isDarkMode = false;

            // Started without await, so the grid is empty until the load completes and the
            // property raises its change.
            LoadDataAsync();
        }

        public async Task LoadDataAsync()
        {
            // Filtered by the clinic's IdCompany, not IdClinic, so the list depends only on the
            // company the clinic belongs to.
            var companyCancelingReasons = await _endpointFactory.CompanyCancelingReasonEndpoint.GetListOfCompanyCancelingReason(_clinic.IdCompany);
            CompanyCancelingReasons = new BindableCollection<CompanyCancelingReason>(companyCancelingReasons);
        }
        #endregion

        #region Control Events
        public void Close()
        {
            TryCloseAsync(false);
        }
        #endregion

        #region Events
        /// <summary>
        /// Only a double-click on a grid row bound to a CompanyCancelingReason selects it and opens
        /// edit.
        /// </summary>
        public async Task HandlePreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            var row = GetHitElement.GetTargetElement(e) as DataGridRow;
            if (row != null)
            {
                var p = row.DataContext as CompanyCancelingReason;
                if (p != null)
                {
                    SelectedCompanyCancelingReason = p;
                    await EditCompnayCancelingReason();
                }
            }
        }

        public async Task AddCompnayCancelingReason()
        {
            IsDarkMode = true;
            try
            {
                var v = new AddEditCompanyCancelingReasonView();
                // Null is passed where edit passes the selected reason.
                var vm = new AddEditCompanyCancelingReasonViewModel(_endpointFactory, _clinic, null);
                ViewModelBinder.Bind(vm, v, null);

                if (v.ShowDialog() == true)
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

        /// <summary>
        /// Unlike add, there is no catch here, so the finally clears IsDarkMode and any exception
        /// then goes on to the caller.
        /// </summary>
        public async Task EditCompnayCancelingReason()
        {
            IsDarkMode = true;
            try
            {
                var v = new AddEditCompanyCancelingReasonView();
                var vm = new AddEditCompanyCancelingReasonViewModel(_endpointFactory, _clinic, SelectedCompanyCancelingReason);
                // The dialog view model is filled with the selected reason before binding, so the
                // view already sees the loaded values when it is attached.
                await vm.LoadCompanyCancelingReason(SelectedCompanyCancelingReason);
                ViewModelBinder.Bind(vm, v, null);

                if (v.ShowDialog() == true)
                {
                    await LoadDataAsync();
                }
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public async Task DeleteCompnayCancelingReason()
        {
            try
            {
                IsDarkMode = true;
                // The server is asked first, so the user only confirms a deletion it allows; both
                // early returns still pass through the finally.
                if (!(await CheckIfCancelingReasonCanBeDeleted()))
                {
                    BaseTableEntryDeleteHelper.InformUserCCRDeletingNotPossible();
                    return;
                }

                if (!BaseTableEntryDeleteHelper.CCRDeletionUserConfirmation()) { return; }

                await DeleteRecord();
                await LoadDataAsync();
            }

            catch (Exception exc)
            {
                DisplayInfoHelper.ShowInfoMessage(Resources.ccrDelete, exc.Message);
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public async Task<bool> CheckIfCancelingReasonCanBeDeleted()
        {
            // Only the id of the selected reason is sent; the answer decides whether deletion goes
            // ahead.
            return await _endpointFactory.CompanyCancelingReasonEndpoint.CanDelete(SelectedCompanyCancelingReason.IdCompanyCancelingReason);
        }

        public async Task DeleteRecord()
        {
            await _endpointFactory.CompanyCancelingReasonEndpoint.DeleteCompanyCancelingReason(SelectedCompanyCancelingReason);
        }
        #endregion
    }
}
