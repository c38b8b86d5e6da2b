/*
 * Shows the ClinicNoteType records of one clinic in a grid and handles creating, editing and
 * deleting them. ClinicNoteTypeEndpoint supplies the list by IdClinic, and each LoadDataAsync
 * swaps in a fresh ClinicNoteTypes collection. Adding or editing opens AddEditClinicNoteTypeView
 * modally, and the list is reloaded after an accepted dialog. Deleting first asks the server
 * whether the selected type may go, then asks the user, then deletes and reloads. IsDarkMode is
 * set while any of these actions runs and cleared in finally.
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
    public class ClinicNoteTypeViewModel : Screen
    {
        /// <summary>
        /// Holds the endpoints for all server calls; it is also handed to
        /// AddEditClinicNoteTypeViewModel.
        /// </summary>
        public EndpointFactory _endpointFactory;
        private Clinic _clinic;
        private bool _isDarkMode;
        private BindableCollection<ClinicNoteType> _clinicNoteTypes;
        /// <summary>
        /// Backing field for SelectedClinicNoteTypes; edit and delete read it, so it must be set
        /// before they run.
        /// </summary>
        private ClinicNoteType _selecteClinicNoteTypes;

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
        public BindableCollection<ClinicNoteType> ClinicNoteTypes
        {
            get { return _clinicNoteTypes; }
            set
            {
                _clinicNoteTypes = value;
                NotifyOfPropertyChange(() => ClinicNoteTypes);
            }
        }

        public ClinicNoteType SelectedClinicNoteTypes
        {
            get { return _selecteClinicNoteTypes; }
            set
            {
                _selecteClinicNoteTypes = value;
                NotifyOfPropertyChange(() => SelectedClinicNoteTypes);
            }
        }
        public ClinicNoteTypeViewModel(EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            _isDarkMode = false;

            // The load is not awaited, so ClinicNoteTypes is null for a short time after
            // construction.
            LoadDataAsync();
        }
        public async Task LoadDataAsync()
        {
            var clinicNoteTypes = await _endpointFactory.ClinicNoteTypeEndpoint.GetAllByIdClinic(_clinic.IdClinic);
            // Assigning a new collection fires the ClinicNoteTypes change notification, which
            // replaces the grid contents in one step.
            ClinicNoteTypes = new BindableCollection<ClinicNoteType>(clinicNoteTypes);

        }
        public void Close()
        {
            // Requests closing with false as the dialog result without waiting for it to finish.
            TryCloseAsync(false);
        }

        public async Task HandlePreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            // The property pattern checks both that a row was hit and that its item is a
            // ClinicNoteType; any other hit is ignored.
            if (GetHitElement.GetTargetElement(e) is DataGridRow { DataContext: ClinicNoteType record })
            {
                SelectedClinicNoteTypes = record;
                await EditClinicNoteType();
            }
        }

        public async Task AddClinicNoteType()
        {
            IsDarkMode = true;
            try
            {
                var addEditClinicNoteTypeView = new AddEditClinicNoteTypeView();
                var addEditClinicNoteTypeViewModel = new AddEditClinicNoteTypeViewModel(_endpointFactory,_clinic, null);
                // Bind connects the new view model to the view so the dialog's bindings and
                // actions work once it is shown.
                ViewModelBinder.Bind(addEditClinicNoteTypeViewModel, addEditClinicNoteTypeView, null);

                // after closing addedit view reload list of data
                if (addEditClinicNoteTypeView.ShowDialog() == true)
                {
                    // Reloads only when ShowDialog returns true; false or null leave the list
                    // unchanged.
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

        public async Task EditClinicNoteType()
        {
            // No catch here: exceptions from loading the record or from the dialog propagate to
            // the caller, and only the IsDarkMode reset is guaranteed.
            IsDarkMode = true;
            try
            {
                var addEditClinicNoteTypeView = new AddEditClinicNoteTypeView();
                var addEditClinicNoteTypeViewModel = new AddEditClinicNoteTypeViewModel(_endpointFactory, _clinic, SelectedClinicNoteTypes);
                // Fills the editor with the selected record before the view is bound and shown.
                await addEditClinicNoteTypeViewModel.LoadClinicNoteType(SelectedClinicNoteTypes);
                ViewModelBinder.Bind(addEditClinicNoteTypeViewModel, addEditClinicNoteTypeView, null);

                if (addEditClinicNoteTypeView.ShowDialog() == true)
                {
                    await LoadDataAsync();
                }
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public async Task DeleteClinicNoteType()
        {
            try
            {
                IsDarkMode = true;
                // A type the server reports as not deletable triggers a notice and an early
                // return, before any confirmation prompt appears.
                if (!await CheckIfNoteTypeCanBeDeleted())
                {
                    BaseTableEntryDeleteHelper.InformUserCNTDeletingNotPossible();
                    return;
                }
                // A refused confirmation ends the method here; nothing is sent to the server.
                if (!BaseTableEntryDeleteHelper.CNTDeletionUserConfirmation())
                {
                    return;
                }
                await DeleteRecord();
                // Refreshes the grid so the deleted type disappears; reached only if DeleteRecord
                // completes.
                await LoadDataAsync();
            }
            catch (System.Exception ex)
            {
                // Handle the exception and display information in case of failure
                DisplayInfoHelper.ShowInfoMessage(Resources.cntDelete, ex.Message); 
                // After the short info message, the same exception is also passed to ErrorHandling
                // with the same resource text.
                ExceptionHelper.ErrorHandling(ex, Resources.cntDelete);
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public void ShowInfoMessageTest()
        {
            // Each call shows a short message of a different InfoType: warning, success, then
            // info, in that order.
            DisplayInfoHelper.ShowShortInfoMessage("Warning with loooooooooooooooooonger text message in the box", true, InfoType.Warning);
            DisplayInfoHelper.ShowShortInfoMessage("Success with loooooooooooooooooonger text message in the box", true, InfoType.Success);
            DisplayInfoHelper.ShowShortInfoMessage("Info with loooooooooooooooooonger text message in the box", true, InfoType.Info);
        }

        public async Task<bool> CheckIfNoteTypeCanBeDeleted()
        {
            // Throws NullReferenceException if SelectedClinicNoteTypes is null; the caller's catch
            // turns that into a message.
            bool result = await _endpointFactory.ClinicNoteTypeEndpoint.CanDelete(SelectedClinicNoteTypes.IdClinicNoteType);
            return result;                    
        }

        public async Task DeleteRecord()
        {
            // Passes the full selected ClinicNoteType object to the endpoint rather than its id.
            await _endpointFactory.ClinicNoteTypeEndpoint.DeleteClinicNoteType(SelectedClinicNoteTypes);
        }
    }
}
