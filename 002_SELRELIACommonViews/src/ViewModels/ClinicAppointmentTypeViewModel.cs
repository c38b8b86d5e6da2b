/*
 * Lists a clinic's appointment types in a grid and lets the user add, edit or delete them through
 * a modal dialog. LoadDataAsync fetches the clinic's full list and replaces the bound collection;
 * every successful change calls it again. Double-clicking a row selects it and opens the edit
 * dialog. Deleting checks with the server and asks the user before removing the selected type.
 * IsDarkMode is true while a dialog or a delete runs and is reset in a finally block.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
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
    public class ClinicAppointmentTypeViewModel : Screen
    {
        public EndpointFactory _endpointFactory;
        private Clinic _clinic;
        private bool _isDarkMode;
        private BindableCollection<ClinicAppointmentType> _clinicAppointmentTypes;
        private ClinicAppointmentType _clinicAppointmentType;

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

        public BindableCollection<ClinicAppointmentType> ClinicAppointmentTypes
        {
            get
            {
                return _clinicAppointmentTypes;
            }
            set
            {
                _clinicAppointmentTypes = value;
                NotifyOfPropertyChange(() => ClinicAppointmentTypes);
            }
        }

        public ClinicAppointmentType SelectedClinicAppointmentType
        {
            get
            {
                return _clinicAppointmentType;
            }
            set
            {
                _clinicAppointmentType = value;
                NotifyOfPropertyChange(() => SelectedClinicAppointmentType);
            }
        }

        public ClinicAppointmentTypeViewModel(EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            _isDarkMode = false;
            // This call is not awaited, so ClinicAppointmentTypes stays null and the grid stays
            // empty until the request completes.
            LoadDataAsync();
        }

        public async Task LoadDataAsync()
        {
            // No try/catch here, so failures reach the caller. Rows are shown in the order the
            // endpoint returns them.
            List<ClinicAppointmentType> clinicAppointmentTypes = await _endpointFactory.ClinicEndpoint.GetClinicAppointmentTypeByIdClinic(_clinic.IdClinic);
            ClinicAppointmentTypes = new BindableCollection<ClinicAppointmentType>(clinicAppointmentTypes);
        }

        public void Close() => TryCloseAsync(false);

        public async Task HandlePreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Clicks that do not resolve to a DataGridRow, such as on a header or on empty space,
            // are ignored.
            var row = GetHitElement.GetTargetElement(e) as DataGridRow;
            if (row != null)
            {
                var clinicAppointmentType = row.DataContext as ClinicAppointmentType;
                if (clinicAppointmentType != null)
                {
                    // Must be set first, because EditClinicAppointmentType reads
                    // SelectedClinicAppointmentType.
                    SelectedClinicAppointmentType = clinicAppointmentType;
                    await EditClinicAppointmentType();
                }
            }
        }

        public async Task AddClinicAppointmentType()
        {
            IsDarkMode = true;
            try
            {
                AddEditClinicAppTypeView v = new AddEditClinicAppTypeView();
                // Passing null tells the dialog view model that there is no existing appointment
                // type.
                AddEditClinicAppTypeViewModel vm = new AddEditClinicAppTypeViewModel(_endpointFactory, _clinic, null);
                ViewModelBinder.Bind(vm, v, null);

                // Reloads only when the dialog result is true; cancelling leaves the grid
                // unchanged.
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

        public async Task EditClinicAppointmentType()
        {
            IsDarkMode = true;
            // There is no catch here, so exceptions reach the caller, such as the double-click
            // handler, after finally has reset IsDarkMode.
            try
            {
                AddEditClinicAppTypeView v = new AddEditClinicAppTypeView();
                AddEditClinicAppTypeViewModel vm = new AddEditClinicAppTypeViewModel(_endpointFactory, _clinic, SelectedClinicAppointmentType);
                // The type is loaded into the dialog view model before binding, so the view is
                // already filled in when it is attached.
                await vm.LoadClinicAppointmentType(SelectedClinicAppointmentType);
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


        public async Task DeleteClinicAppointmentType()
        {
            try
            {
                IsDarkMode = true;
                // The server check comes first; when it refuses, the user is told so and is never
                // asked to confirm.
                if (await CheckIfRecordCanBeDeleted() == false)
                {
                    BaseTableEntryDeleteHelper.InformUserAppTypeDeletingNotPossible();
                    return;
                }
                if (BaseTableEntryDeleteHelper.AppTypeDeletionUserConfirmation() == false)
                {
                    return;
                }
                // Delete first, then reload, so the grid no longer shows the removed type.
                await DeleteRecord();
                await LoadDataAsync();
            }
            catch (Exception ex)
            {
                // Any failure, including a null selection, is shown to the user and also passed to
                // the error handler.
                DisplayInfoHelper.ShowInfoMessage(Resources.capDelete, ex.Message);
                ExceptionHelper.ErrorHandling(ex, Resources.capDelete);
            }
            finally
            {
                IsDarkMode = false;
            }
        }


        public async Task<bool> CheckIfRecordCanBeDeleted()
        {
            // Reads the selection directly; with nothing selected this throws, and
            // DeleteClinicAppointmentType's catch handles it.
            return await _endpointFactory.ClinicAppointmentTypeEndpoint.CanDelete(SelectedClinicAppointmentType.IdClinicAppointmentType);
        }

        public async Task DeleteRecord()
        {
            await _endpointFactory.ClinicAppointmentTypeEndpoint.DeleteClinicAppointmentType(SelectedClinicAppointmentType);
        }

    }
}
