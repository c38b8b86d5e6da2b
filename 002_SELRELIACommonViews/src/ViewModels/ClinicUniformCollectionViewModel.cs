/*
 * Lets a user keep two lists for one clinic, inactive statuses and treatment titles, and the
 * constructor flags decide which of them is shown and loaded. Each list is read from the server by
 * clinic id into a fresh bindable collection. Add and edit open a one-word dialog, write the
 * entered text through the endpoint, show a short success note and reload. Delete first asks the
 * server whether the entry may go, then asks the user, then deletes and reloads. The selected
 * entry must be set before edit or delete runs, and IsDarkMode stays raised while a dialog or
 * delete is in progress.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SELRELIA.Translations;
using SELRELIA.CommonViews.Views;
using System.Windows.Controls;
using Screen = Caliburn.Micro.Screen;

namespace SELRELIA.CommonViews.ViewModels
{
    /// <summary>
    /// Caliburn's Screen base supplies NotifyOfPropertyChange, which every setter below calls so
    /// the bound view refreshes, and TryCloseAsync, which Close uses.
    /// </summary>
    public class ClinicUniformCollectionViewModel : Screen
    {

        #region Endpoint Fielder
        /// <summary>
        /// Every server call goes through this factory, and the same instance is handed to each
        /// dialog view model opened here.
        /// </summary>
        public EndpointFactory _endpointFactory;
        #endregion

        #region Data-Fielder

        /// <summary>
        /// The IdClinic of this clinic filters both loads and is written into every new entry; the
        /// constructor sets it.
        /// </summary>
        private Clinic _clinic;

        private bool _isDarkMode;

        /// <summary>
        /// Null until the first load completes; each load replaces the whole collection instead of
        /// changing it in place.
        /// </summary>
        private BindableCollection<ClinicInactivStatus> _clinicInactivStatus;
        /// <summary>
        /// The entry that edit and delete act on; the double-click handler sets it just before
        /// calling edit.
        /// </summary>
        private ClinicInactivStatus _selecteClinicInactivStatus;

        private BindableCollection<ClinicTreatmentTitle> _clinicTreatmentTitle;
        private ClinicTreatmentTitle _selecteClinicTreatmentTitle;

        /// <summary>
        /// Set from the constructor flags; Collapsed also frees the space the section would take in
        /// the layout.
        /// </summary>
        private Visibility _IsInactivStatus;
        private Visibility _IsTreatmentTitle;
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
        public BindableCollection<ClinicInactivStatus> ClinicInactivStatus
        {
            set
            {
                _clinicInactivStatus = value;
                NotifyOfPropertyChange(() => ClinicInactivStatus);
            }
            get
            {
                return _clinicInactivStatus;
            }
        }
        public ClinicInactivStatus SelectedClinicInactivStatus
        {
            set
            {
                _selecteClinicInactivStatus = value;
                NotifyOfPropertyChange(() => SelectedClinicInactivStatus);
            }
            get
            {
                return _selecteClinicInactivStatus;
            }
        }

        public BindableCollection<ClinicTreatmentTitle> ClinicTreatmentTitle
        {
            set
            {
                _clinicTreatmentTitle = value;
                NotifyOfPropertyChange(() => ClinicTreatmentTitle);
            }
            get
            {
                return _clinicTreatmentTitle;
            }
        }
        public ClinicTreatmentTitle SelectedClinicTreatmentTitle
        {
            set
            {
                _selecteClinicTreatmentTitle = value;
                NotifyOfPropertyChange(() => SelectedClinicTreatmentTitle);
            }
            get
            {
                return _selecteClinicTreatmentTitle;
            }
        }

        public Visibility IsInactivStatus
        {
            set
            {
                _IsInactivStatus = value;
                NotifyOfPropertyChange(() => IsInactivStatus);
            }
            get
            {
                return _IsInactivStatus;
            }
        }

        public Visibility IsTreatmentTitle
        {
            set
            {
                _IsTreatmentTitle = value;
                NotifyOfPropertyChange(() => IsTreatmentTitle);
            }
            get
            {
                return _IsTreatmentTitle;
            }
        }

        #endregion

        #region Constructors and Loading

        /// <summary>
        /// The load calls are started without being awaited, so the constructor returns before the
        /// lists arrive and each collection property stays null until its load finishes and raises
        /// its change.
        /// </summary>
        public ClinicUniformCollectionViewModel(EndpointFactory endpointFactory, Clinic clinic, bool isInactiveStatus, bool isTreatmentTitle)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            _isDarkMode = false;

            // A section that is switched off is collapsed and never loaded, so its collection
            // stays null.
            if (isInactiveStatus)
            {
                LoadDataInactiveStatusAsync();
                IsInactivStatus = Visibility.Visible;
            }
            else
            {
                IsInactivStatus = Visibility.Collapsed;
            }
            if (isTreatmentTitle)
            {
                LoadDataTreatmentTitleAsync();
                IsTreatmentTitle = Visibility.Visible;
            }
            else
            {
                IsTreatmentTitle = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Assigns through the property, not the field, so the change notice makes the grid rebind
        /// to the new collection; the selected entry still holds an object from the old list.
        /// </summary>
        public async Task LoadDataInactiveStatusAsync()
        {
            var clinicInactivStatus = await _endpointFactory.ClinicInactivStatusEndpoint.GetAllByIdClinic(_clinic.IdClinic);
            ClinicInactivStatus = new BindableCollection<ClinicInactivStatus>(clinicInactivStatus);
        }

        public async Task LoadDataTreatmentTitleAsync()
        {
            var clinicTreatmentTitle = await _endpointFactory.ClinicTreatmentTitleEndpoint.GetAllByIdClinic(_clinic.IdClinic);
            ClinicTreatmentTitle = new BindableCollection<ClinicTreatmentTitle>(clinicTreatmentTitle);
        }
        #endregion

        #region Control Events
        /// <summary>
        /// Passes false as the dialog result; the returned task is not awaited.
        /// </summary>
        public void Close()
        {
            TryCloseAsync(false);
        }
        #endregion

        #region ClinicInactivStatus
        /// <summary>
        /// A hit that is not a DataGridRow, or a row whose data is not a ClinicInactivStatus, does
        /// nothing.
        /// </summary>
        public async Task HandlePreviewMouseDoubleClickInactiveStatus(MouseButtonEventArgs e)
        {
            var row = GetHitElement.GetTargetElement(e) as DataGridRow;
            if (row != null)
            {
                var p = row.DataContext as ClinicInactivStatus;
                if (p != null)
                {
                    // Must be set before the edit, which reads this entry's name and sends this
                    // object to the server.
                    SelectedClinicInactivStatus = p;
                    await EditClinicInactivStatus();
                }
            }
        }

        /// <summary>
        /// The inner method catches its own exceptions and resets IsDarkMode, so this handler
        /// reports only what escapes that catch.
        /// </summary>
        public async Task AddClinicInactivStatus()
        {
            try
            {
                await AddClinicInactivStatusAsync();
            }
            catch (Exception exp)
            {
                ExceptionHelper.ErrorHandling(exp, "Error on saving Clinic Inactive Status");
            }
        }

        /// <summary>
        /// IsDarkMode dims the screen while a modal dialog is open. It is reset after the try body,
        /// and in the catch when an exception is thrown.
        /// </summary>
        public async Task AddClinicInactivStatusAsync()
        {
            try
            {
                IsDarkMode = true;
                var v = new AddEditOneWordView();
                // Null as the third argument opens the dialog with no text, where edit passes the
                // current name; the last argument is the translated text for adding.
                var vm = new AddEditOneWordViewModel(_endpointFactory, _clinic, null, Resources.addInactiveStatus);
                // Caliburn attaches vm to v so the dialog's bindings and actions reach this view
                // model.
                ViewModelBinder.Bind(vm, v, null);

                // ShowDialog blocks until the dialog closes; only a true result saves, so
                // cancelling or closing the window leaves both the server and the list untouched.
                if (v.ShowDialog() == true)
                {
                    var clInactiveStatus = new ClinicInactivStatus();
                    clInactiveStatus.IdClinicInactivStatus = string.Empty;
                    clInactiveStatus.IdClinic = Clinic.IdClinic;
                    // ChangingString carries the text the user entered in the dialog.
                    clInactiveStatus.Name = vm.ChangingString;

                    await _endpointFactory.ClinicInactivStatusEndpoint.InsertClinicInactivStatus(clInactiveStatus);
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.clinicInactiveStatusSaved, true, InfoType.Success);
                    // Reloads from the server so the grid shows the stored entries rather than the
                    // local object.
                    await LoadDataInactiveStatusAsync();
                }

                // Reached both after a save and after a cancelled dialog.
                IsDarkMode = false;
            }
            catch (Exception exp)
            {
                IsDarkMode = false;
                ExceptionHelper.ErrorHandling(exp, "Error on saving Clinic Inactive Status");
            }
        }

        public async Task EditClinicInactivStatus()
        {
            try
            {
                await EditClinicInactivStatusAsync();
            }
            catch (Exception exp)
            {
                ExceptionHelper.ErrorHandling(exp, "Error on editing Clinic Inactive Status");
            }
        }

        public async Task EditClinicInactivStatusAsync()
        {
            try
            {
                IsDarkMode = true;
                var v = new AddEditOneWordView();
                // The current name is passed so the dialog opens with it filled in; with no
                // selection, reading Name throws here and the catch below handles it.
                var vm = new AddEditOneWordViewModel(_endpointFactory, _clinic, SelectedClinicInactivStatus.Name, Resources.editInactiveStatus);
                ViewModelBinder.Bind(vm, v, null);

                if (v.ShowDialog() == true)
                {
                    // The selected object itself is changed and then sent whole to the update
                    // endpoint.
                    SelectedClinicInactivStatus.Name = vm.ChangingString;

                    await _endpointFactory.ClinicInactivStatusEndpoint.UpdateClinicInactivStatus(SelectedClinicInactivStatus);
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.clinicInactiveStatusUpdated, true, InfoType.Success);
                    await LoadDataInactiveStatusAsync();
                }

                IsDarkMode = false;
            }
            catch (Exception exp)
            {
                IsDarkMode = false;
                ExceptionHelper.ErrorHandling(exp, "Error on editing Clinic Inactive Status");
            }
        }

        /// <summary>
        /// The server check runs before the confirmation, so the user is never asked to confirm a
        /// deletion the server refuses; only when both pass is the record deleted and the list
        /// reloaded.
        /// </summary>
        public async Task DeleteClinicInactivStatus()
        {
            try
            {
                IsDarkMode = true;

                if (!(await CheckIfCISCanBeDeleted()))
                {
                    // The user is told and the list stays as it is.
                    BaseTableEntryDeleteHelper.InformUserCISDeletingNotPossible();
                    return;
                }

                // A declined confirmation returns here with nothing deleted.
                if (!BaseTableEntryDeleteHelper.CISDeletionUserConfiration()) { return; }

                await DeleteRecord();
                await LoadDataInactiveStatusAsync();
            }

            catch (Exception exc)
            {
                // Errors from the check, the delete or the reload are shown as an info message
                // with the exception text, not through ExceptionHelper.
                DisplayInfoHelper.ShowInfoMessage(Resources.cisDelete, exc.Message);
            }
            finally
            {
                // Runs on every exit path, including both early returns above.
                IsDarkMode = false;
            }
        }

        public async Task<bool> CheckIfCISCanBeDeleted()
        {
            // Only the id of the selected entry is sent; the returned value decides whether
            // deletion goes ahead.
            return await _endpointFactory.ClinicInactivStatusEndpoint.CanDelete(SelectedClinicInactivStatus.IdClinicInactivStatus);
        }

        public async Task DeleteRecord()
        {
            // The whole selected object is passed, not only its id.
            await _endpointFactory.ClinicInactivStatusEndpoint.DeleteClinicInactivStatus(SelectedClinicInactivStatus);
        }
        #endregion

        #region ClinicTreatmentTitle
        /// <summary>
        /// Same steps as the inactive-status handler, for the treatment-title grid.
        /// </summary>
        public async Task HandlePreviewMouseDoubleClickTreatmentTitle(MouseButtonEventArgs e)
        {
            var row = GetHitElement.GetTargetElement(e) as DataGridRow;
            if (row != null)
            {
                var p = row.DataContext as ClinicTreatmentTitle;
                if (p != null)
                {
                    SelectedClinicTreatmentTitle = p;
                    await EditClinicTreatmentTitle();
                }
            }
        }
        public async Task AddClinicTreatmentTitle()
        {
            try
            {
                await AddClinicTreatmentTitleAsync();
            }
            catch (Exception exp)
            {
                ExceptionHelper.ErrorHandling(exp, "Error on saving Clinic Treatment Title");
            }
        }

        /// <summary>
        /// Mirrors AddClinicInactivStatusAsync with the treatment-title endpoint and texts,
        /// resetting IsDarkMode in both the try and the catch.
        /// </summary>
        public async Task AddClinicTreatmentTitleAsync()
        {
            try
            {
                IsDarkMode = true;
                var v = new AddEditOneWordView();
                var vm = new AddEditOneWordViewModel(_endpointFactory, _clinic, null, Resources.addTreatmentTitle);
                ViewModelBinder.Bind(vm, v, null);

                if (v.ShowDialog() == true)
                {
                    var clTreatmentTitle = new ClinicTreatmentTitle();
                    clTreatmentTitle.IdClinicTreatmentTitle = string.Empty;
                    clTreatmentTitle.IdClinic = Clinic.IdClinic;
                    clTreatmentTitle.Name = vm.ChangingString;

                    await _endpointFactory.ClinicTreatmentTitleEndpoint.InsertClinicTreatmentTitle(clTreatmentTitle);
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.clinicTreatmentTitleSaved, true, InfoType.Success);
                    await LoadDataTreatmentTitleAsync();
                }

                IsDarkMode = false;
            }
            catch (Exception exp)
            {
                IsDarkMode = false;
                ExceptionHelper.ErrorHandling(exp, "Error on saving Clinic Treatment Title");
            }
        }

        public async Task EditClinicTreatmentTitle()
        {
            try
            {
                await EditClinicTreatmentTitleAsync();
            }
            catch (Exception exp)
            {
                ExceptionHelper.ErrorHandling(exp, "Error on editing Clinic Treatment Title");
            }
        }

        public async Task EditClinicTreatmentTitleAsync()
        {
            try
            {
                IsDarkMode = true;
                var v = new AddEditOneWordView();
                // The current title name is passed so the dialog opens filled in.
                var vm = new AddEditOneWordViewModel(_endpointFactory, _clinic, SelectedClinicTreatmentTitle.Name, Resources.editTreatmentTitle);
                ViewModelBinder.Bind(vm, v, null);

                if (v.ShowDialog() == true)
                {
                    SelectedClinicTreatmentTitle.Name = vm.ChangingString;

                    await _endpointFactory.ClinicTreatmentTitleEndpoint.UpdateClinicTreatmentTitle(SelectedClinicTreatmentTitle);
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.clinicTreatmentTitleUpdated, true, InfoType.Success);
                    await LoadDataTreatmentTitleAsync();
                }

                IsDarkMode = false;
            }
            catch (Exception exp)
            {
                IsDarkMode = false;
                ExceptionHelper.ErrorHandling(exp, "Error on editing Clinic Treatment Title");
            }
        }

        /// <summary>
        /// Same order as DeleteClinicInactivStatus: server check, user confirmation, delete,
        /// reload, with the treatment-title helpers and endpoint.
        /// </summary>
        public async Task DeleteClinicTreatmentTitle()
        {
            try
            {
                IsDarkMode = true;

                if (!(await CheckIfCTTCanBeDeleted()))
                {
                    BaseTableEntryDeleteHelper.InformUserCTTDeletingNotPossible();
                    return;
                }

                if (!BaseTableEntryDeleteHelper.CTTDeletionUserConfirmation()) { return; }

                await DeleteCTTRecord();
                await LoadDataTreatmentTitleAsync();
            }

            catch (Exception exc)
            {
                DisplayInfoHelper.ShowInfoMessage(Resources.cttDelete, exc.Message);
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public async Task<bool> CheckIfCTTCanBeDeleted()
        {
            // Only the id of the selected title is sent.
            return await _endpointFactory.ClinicTreatmentTitleEndpoint.CanDelete(SelectedClinicTreatmentTitle.IdClinicTreatmentTitle);
        }

        public async Task DeleteCTTRecord()
        {
            await _endpointFactory.ClinicTreatmentTitleEndpoint.DeleteClinicTreatmentTitle(SelectedClinicTreatmentTitle);
        }
        #endregion
    }
}
