/*
 * Lists a clinic's acceptor companies in a grid and lets the user add, edit or delete them through
 * a modal dialog. Each successful change ends in LoadDataAsync, which fetches the clinic's full
 * list again and replaces the bound collection rather than patching it. Double-clicking a row
 * selects it and opens the edit dialog. Deleting acts on the selected company, after a server-side
 * check and a user confirmation. IsDarkMode is set to true while a dialog or a delete runs and
 * back to false in a finally block.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Resources = SELRELIA.Translations.Resources;

namespace SELRELIA.CommonViews.ViewModels
{
    public class ClinicAcceptorComapnyViewModel : Screen
    {
        /// <summary>
        /// The same factory is passed on to every add/edit dialog view model this screen creates.
        /// </summary>
        public EndpointFactory _endpointFactory;
        private Clinic _clinic;
        private bool _isDarkMode;
        private BindableCollection<ClinicAcceptorCompany> _clinicAcceptorCompanies;
        private ClinicAcceptorCompany _selectedClinicAcceptorCompany;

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
            get
            {
                return _isDarkMode;
            }
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }

        public BindableCollection<ClinicAcceptorCompany> ClinicAcceptorCompanies
        {
            get
            {
                return _clinicAcceptorCompanies;
            }
            set
            {
                _clinicAcceptorCompanies = value;
                NotifyOfPropertyChange(() => ClinicAcceptorCompanies);
            }
        }

        public ClinicAcceptorCompany SelectedClinicAcceptorCompany
        {
            get
            {
                return _selectedClinicAcceptorCompany;
            }
            set
            {
                _selectedClinicAcceptorCompany = value;
                NotifyOfPropertyChange(() => SelectedClinicAcceptorCompany);
            }
        }

        public ClinicAcceptorComapnyViewModel(EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            _isDarkMode = false;
            // This call is not awaited, so ClinicAcceptorCompanies stays null and the grid stays
            // empty until the request completes.
            LoadDataAsync();
            
        }

        public async Task LoadDataAsync()
        {
            try
            {
                // On failure the existing collection is left as it was, and the error goes to the
                // handler with a fixed context label.
                List<ClinicAcceptorCompany> clinicAcceptorCompanies = await _endpointFactory.ClinicAcceptorCompanyEndpoint.GetAllByIdClinic(_clinic.IdClinic);
                ClinicAcceptorCompanies = new BindableCollection<ClinicAcceptorCompany>(clinicAcceptorCompanies);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load acceptor companies");
            }
        }

        public void Close() => TryCloseAsync(false);

        public async Task HandlePreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Clicks that do not resolve to a DataGridRow, such as on a header or on empty space,
            // are ignored.
            var row = GetHitElement.GetTargetElement(e) as DataGridRow;
            if (row != null)
            {
                var clinicAcceptorCompany = row.DataContext as ClinicAcceptorCompany;
                if (clinicAcceptorCompany != null)
                {
                    // The selection must be set first, because EditClinicAcceptorCompany reads
                    // SelectedClinicAcceptorCompany.
                    SelectedClinicAcceptorCompany = clinicAcceptorCompany;
                    await EditClinicAcceptorCompany();
                }
            }
        }

        public async Task AddClinicAcceptorCompany()
        {
            IsDarkMode = true;
            try
            {
                AddEditClinicAcceptorCompanyView v = new AddEditClinicAcceptorCompanyView();
                // Passing null tells the dialog view model that there is no existing company to
                // edit.
                AddEditClinicAcceptorCompanyViewModel vm = new AddEditClinicAcceptorCompanyViewModel(_endpointFactory, Clinic, null);
                ViewModelBinder.Bind(vm, v, null);
                // New entries start out marked active.
                vm.SelectedClinicAcceptorCompany.Active = true;

                // The list is reloaded only when the dialog closes with a true result; cancelling
                // leaves the grid unchanged.
                if (v.ShowDialog().Value)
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
                // Runs even when the dialog throws, so the flag never stays set.
                IsDarkMode = false;
            }
        }

        public async Task EditClinicAcceptorCompany()
        {
            IsDarkMode = true;
            // There is no catch here, so exceptions reach the caller, such as the double-click
            // handler, after finally has reset IsDarkMode.
            try
            {
                AddEditClinicAcceptorCompanyView v = new AddEditClinicAcceptorCompanyView();
                AddEditClinicAcceptorCompanyViewModel vm = new AddEditClinicAcceptorCompanyViewModel(_endpointFactory, Clinic, SelectedClinicAcceptorCompany);
                // The company is loaded into the dialog view model before binding, so the view is
                // already filled in when it is attached.
                await vm.LoadClinicAcceptorCompany(SelectedClinicAcceptorCompany);
                ViewModelBinder.Bind(vm, v, null);

                if (v.ShowDialog().Value)
                {
                    await LoadDataAsync();
                }
            }
            finally
            {
                IsDarkMode = false;
            }
        }


        public async Task DeleteClinicAcceptorCompany()
        {
            try
            {
                IsDarkMode = true;
                // The server check comes first; when it refuses, the user is told so and is never
                // asked to confirm.
                if (await CheckIfGarantorCanBeDeleted() == false)
                {
                    BaseTableEntryDeleteHelper.InformUserGarantorDeletingNotPossible();
                    return;
                }
                if (BaseTableEntryDeleteHelper.GarantorDeletionUserConfirmation() == false)
                {
                    return;
                }
                // Delete first, then reload, so the grid no longer shows the removed entry.
                await DeleteRecord();
                await LoadDataAsync();
            }
            catch (Exception ex)
            {
                // Any failure, including a null selection, is shown to the user and also passed to
                // the error handler.
                DisplayInfoHelper.ShowInfoMessage(Resources.cacDelete, ex.Message);
                ExceptionHelper.ErrorHandling(ex, Resources.cacDelete);
            }
            finally
            {
                IsDarkMode = false;
            }
        }


        public async Task<bool> CheckIfGarantorCanBeDeleted()
        {
            // Reads the selection directly; with nothing selected this throws, and
            // DeleteClinicAcceptorCompany's catch handles it.
            return await _endpointFactory.ClinicAcceptorCompanyEndpoint.CanDelete(SelectedClinicAcceptorCompany.IdClinicAcceptorCompany);
        }

        public async Task DeleteRecord()
        {
            await _endpointFactory.ClinicAcceptorCompanyEndpoint.DeleteClinicAcceptorCompany(SelectedClinicAcceptorCompany);
        }

    }
}
