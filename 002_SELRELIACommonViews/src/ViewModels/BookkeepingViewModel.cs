/*
 * Shows the booking accounts for one clinic and lets the user edit one in a modal dialog. The
 * constructor starts LoadItems without awaiting it. LoadItems puts the given clinic in Clinics,
 * refreshes SharedData's account list, copies it into Accounts and loads that clinic's settings
 * into SettingsManagment. EditAccount reloads the accounts only when the dialog returns true.
 * Close reloads settings for SharedData.SelectedClinic before closing with false, while Save just
 * closes with true.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo;
using PelleZo.ApiResponse;
using System;
using System.Threading.Tasks;
using System.Windows;
using SELRELIA.Library;
using System.Windows.Threading;

namespace SELRELIA.CommonViews.ViewModels
{
    public class BookkeepingViewModel : Screen
    {
        public EndpointFactory _endpointFactory;
        private User _currentUser;

        public BindableCollection<ClinicBookingAccount> Accounts { get; set; }
        public ClinicBookingAccount SelectedAccount { get; set; }

        private string _isAllowed;
        public string IsAllowed
        {
            get { return _isAllowed; }
            set
            {
                _isAllowed = value;
                NotifyOfPropertyChange(() => IsAllowed);
            }
        }

        private BindableCollection<Clinic> _clinics;

        public BindableCollection<Clinic> Clinics
        {
            get { return _clinics; }
            set
            {
                _clinics = value;
                NotifyOfPropertyChange(() => Clinics);
            }
        }

        /// <summary>
        /// True while the account dialog is open. The constructor sets the field directly, so no
        /// change is raised there.
        /// </summary>
        private bool _isDarkMode;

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

        /// <summary>
        /// LoadItems is not awaited, so the screen exists before accounts and settings arrive;
        /// LoadItems reports its own failures.
        /// </summary>
        public BookkeepingViewModel(User currentUser, EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _currentUser = currentUser;
            _isDarkMode = false;
            LoadItems(clinic);
        }

        /// <summary>
        /// Accounts has no notifying setter, hence the explicit NotifyOfPropertyChange.
        /// SettingsManagment.ClinicId is assigned only after LoadSettings succeeds, so a failed
        /// load leaves the previous id.
        /// </summary>
        public async Task LoadItems(Clinic clinic)
        {
            try
            {
                Clinics = new BindableCollection<Clinic>();
                Clinics.Add(clinic);

                await SharedData.LoadBookingAccounts(_endpointFactory);
                Accounts = new BindableCollection<ClinicBookingAccount>(SharedData.ClinicBookingAccounts);

                NotifyOfPropertyChange(() => Accounts);

                await SettingsManagment.LoadSettings(_endpointFactory, clinic.IdClinic);
                SettingsManagment.ClinicId = clinic.IdClinic;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load settings fault");
            }
        }

        public async Task EditAccount()
        {
            try
            {
                if (SelectedAccount != null)
                {
                    // IsDarkMode stays true while the modal dialog is open. If reloading throws it
                    // is reset in the catch, since the reset below is skipped.
                    IsDarkMode = true;
                    var view = new AddEditBookkeepingAccountView();
                    // The dialog works on the selected account. Only a true result reloads the
                    // list through SharedData into a new Accounts collection.
                    var viewModel = new AddEditBookkeepingAccountViewModel(_endpointFactory, SelectedAccount);
                    ViewModelBinder.Bind(viewModel, view, null);
                    if (view.ShowDialog() == true)
                    {
                        await SharedData.LoadBookingAccounts(_endpointFactory);
                        Accounts = new BindableCollection<ClinicBookingAccount>(SharedData.ClinicBookingAccounts);

                        NotifyOfPropertyChange(() => Accounts);
                    }
                    IsDarkMode = false;
                }
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ErrorHandling(ex, "Edit Account failed");
            }
        }

        /// <summary>
        /// Only closes with a true result; this method writes nothing.
        /// </summary>
        public async Task Save()
        {
            TryCloseAsync(true);
        }

        /// <summary>
        /// Uses SharedData.SelectedClinic, not the clinic passed to LoadItems. Errors are reported
        /// and swallowed, so Close still goes on to close.
        /// </summary>
        public async Task DiscardModificatons()
        {
            try
            {
                await SettingsManagment.LoadSettings(_endpointFactory, SharedData.SelectedClinic.IdClinic);
                SettingsManagment.ClinicId = SharedData.SelectedClinic.IdClinic;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Saving settings failed");
            }
        }

        /// <summary>
        /// Settings are reloaded before the screen closes with false; the close itself is not
        /// awaited.
        /// </summary>
        public async Task Close()
        {
            await DiscardModificatons();
            TryCloseAsync(false);
        }

    }
}
