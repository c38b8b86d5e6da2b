/*
 * Manages the AgendaRemarkType entries of one clinic: it loads them, shows them in a grid and lets
 * the user add, edit or delete them. AgendaRemarkTypeEndpoint provides the list by IdClinic, and
 * every LoadDataAsync replaces AgendaRemarkTypes with a new collection. Add and edit go through
 * the AddEditClinicRemarkTypeView dialog and reload after a true result. Delete checks with the
 * server, then asks the user, then deletes and reloads. IsDarkMode stays true during each action.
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
    public class ClinicRemarkTypeViewModel : Screen
    {
        /// <summary>
        /// Gives access to the endpoints for all server calls and is passed on to the add/edit view
        /// model.
        /// </summary>
        public EndpointFactory _endpointFactory;
        private Clinic _clinic;
        private bool _isDarkMode;
        private BindableCollection<AgendaRemarkType> _agendaRemarkTypes;
        /// <summary>
        /// Backing field for SelectedAgendaRemarkType, the entry that edit and delete act on.
        /// </summary>
        private AgendaRemarkType _agendaRemarkType;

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
        public BindableCollection<AgendaRemarkType> AgendaRemarkTypes
        {
            get { return _agendaRemarkTypes; }
            set
            {
                _agendaRemarkTypes = value;
                NotifyOfPropertyChange(() => AgendaRemarkTypes);
            }
        }

        public AgendaRemarkType SelectedAgendaRemarkType
        {
            get { return _agendaRemarkType; }
            set
            {
                _agendaRemarkType = value;
                NotifyOfPropertyChange(() => SelectedAgendaRemarkType);
            }
        }
        public ClinicRemarkTypeViewModel(EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            _isDarkMode = false;

            // The constructor does not wait for this load, so AgendaRemarkTypes is null until the
            // fetch completes.
            LoadDataAsync();
        }
        public async Task LoadDataAsync()
        {
            var agendaRemarkTypes = await _endpointFactory.AgendaRemarkTypeEndpoint.GetAllAgendaRemarkTypesByClinic(_clinic.IdClinic);
            // Replacing the collection object, not its items, is what makes the setter notify the
            // bound grid.
            AgendaRemarkTypes = new BindableCollection<AgendaRemarkType>(agendaRemarkTypes);

        }
        public void Close()
        {
            TryCloseAsync(false);
        }

        public async Task HandlePreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Double-clicks that do not resolve to a DataGridRow carrying an AgendaRemarkType are
            // ignored.
            if (GetHitElement.GetTargetElement(e) is DataGridRow { DataContext: AgendaRemarkType record })
            {
                SelectedAgendaRemarkType = record;
                await EditAgendaRemarkType();
            }
        }

        public async Task AddAgendaRemarkType()
        {
            IsDarkMode = true;
            try
            {
                var addEditClinicRemarkTypeView = new AddEditClinicRemarkTypeView();
                var addEditClinicRemarkTypeViewModel = new AddEditClinicRemarkTypeViewModel(_endpointFactory,_clinic, null);
                // Binding must happen before ShowDialog so the dialog opens connected to its view
                // model.
                ViewModelBinder.Bind(addEditClinicRemarkTypeViewModel, addEditClinicRemarkTypeView, null);

                // after closing addedit view reload list of data
                if (addEditClinicRemarkTypeView.ShowDialog() == true)
                {
                    // A dialog result of false or null leaves the list as it is.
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

        public async Task EditAgendaRemarkType()
        {
            IsDarkMode = true;
            try
            {
                var addEditClinicRemarkTypeView = new AddEditClinicRemarkTypeView();
                var addEditClinicRemarkTypeViewModel = new AddEditClinicRemarkTypeViewModel(_endpointFactory, _clinic, SelectedAgendaRemarkType);
                // Unlike the other add/edit screens, no load call runs before binding; the
                // selected entry is handed over only through the constructor.
                ViewModelBinder.Bind(addEditClinicRemarkTypeViewModel, addEditClinicRemarkTypeView, null);

                if (addEditClinicRemarkTypeView.ShowDialog() == true)
                {
                    await LoadDataAsync();
                }
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public async Task DeleteAgendaRemarkType()
        {
            try
            {
                IsDarkMode = true;
                // The server's CanDelete answer is checked first, so a refusal is shown without a
                // confirmation prompt.
                if (!await CheckIfRecordCanBeDeleted())
                {
                    BaseTableEntryDeleteHelper.InformUserRemarkTypeDeletingNotPossible();
                    return;
                }
                // The user declining confirmation exits with nothing deleted.
                if (!BaseTableEntryDeleteHelper.RemarkTypeDeleteUserConfirmation())
                {
                    return;
                }
                await DeleteRecord();
                await LoadDataAsync();
            }
            catch (System.Exception ex)
            {
                // Handle the exception and display information in case of failure
                DisplayInfoHelper.ShowInfoMessage(Resources.rtDeleteConfirm, ex.Message);
                // The failure is reported twice: as an info message and through ErrorHandling,
                // both with the rtDeleteConfirm text.
                ExceptionHelper.ErrorHandling(ex, Resources.rtDeleteConfirm);
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public async Task<bool> CheckIfRecordCanBeDeleted()
        {
            // The id is converted to a string for this endpoint; a null selection throws
            // NullReferenceException here, which the delete method's catch reports.
            bool result = await _endpointFactory.AgendaRemarkTypeEndpoint.CanDelete(SelectedAgendaRemarkType.IdAgendaRemarkType.ToString());
            return result;
        }

        public async Task DeleteRecord()
        {
            // The whole selected AgendaRemarkType is sent to the endpoint.
            await _endpointFactory.AgendaRemarkTypeEndpoint.DeleteAgendaRemarkType(SelectedAgendaRemarkType);
        }
    }
}
