/*
 * Edits the user's printer settings, kept in the client settings, and loads the settings of the
 * clinic the screen was opened with. The constructor takes the stored printer settings or a
 * default, lists the installed printer names and starts LoadItems without awaiting it. Save writes
 * the edited settings back, persists them and closes. Close first discards unsaved edits by
 * reloading the stored settings, then closes.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using PelleZo;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System;
using System.Drawing.Printing;
using System.Threading.Tasks;

namespace SELRELIA.CommonViews.ViewModels
{
    public class PrinterSettingsViewModel : Screen
    {
        public EndpointFactory _endpointFactory;
        private User _currentUser;
        public ClinicBookingAccount SelectedAccount { get; set; }
        public BindableCollection<string> Printers { get; private set; } = new BindableCollection<string>();
        private BindableCollection<Clinic> _clinics;
        public BindableCollection<Clinic> Clinics
        {
            get { return _clinics; }
            set { _clinics = value; NotifyOfPropertyChange(() => Clinics); }
        }
        private bool _isDarkMode;
        public bool IsDarkMode
        {
            get { return _isDarkMode; }
            set { _isDarkMode = value; NotifyOfPropertyChange(() => IsDarkMode); }
        }

        private UserPrinterSettings _printerSettings;

        public UserPrinterSettings UserPrinterSettings
        {
            get { return _printerSettings; }
            set { _printerSettings = value; NotifyOfPropertyChange(() => UserPrinterSettings); }
        }

        public PrinterSettingsViewModel(User currentUser, EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _currentUser = currentUser;
            _isDarkMode = false;
            UserPrinterSettings = ClientSettingsManager.ClientSettings.PrinterSettings ?? new UserPrinterSettings();
            // Printers holds the printer names as the system reports them, for the view to choose
            // from.
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                Printers.Add(printer);
            }
            LoadItems(clinic);
        }


        public async Task LoadItems(Clinic clinic)
        {
            try
            {
                Clinics = new BindableCollection<Clinic>();
                // Clinics holds only the clinic passed in, not the user's full clinic list.
                this.Clinics.Add(clinic);
                await SettingsManagment.LoadSettings(_endpointFactory, clinic.IdClinic);
                // ClinicId is set only after the load succeeds; if loading throws, the error is
                // reported and ClinicId keeps its previous value.
                SettingsManagment.ClinicId = clinic.IdClinic;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load settings fault");
            }
        }
        public async Task Save()
        {
            await SavePrinterSettings();
        }
        public async Task SavePrinterSettings()
        {
            try
            {             
                // The edited object replaces the stored printer settings before SaveSettings
                // persists them; the success message and closing happen only when saving does not
                // throw.
                ClientSettingsManager.ClientSettings.PrinterSettings = UserPrinterSettings;
                ClientSettingsManager.SaveSettings();

                DisplayInfoHelper.ShowShortInfoMessage(SELRELIA.Translations.Resources.printerSettingsSaved, true, InfoType.Success);
                TryCloseAsync(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Saving Printer settings failed");
            }
        }

        public async Task DiscardModificatons()
        {
            try
            {
                // Drops the unsaved edits of the printer settings by reading the stored ones
                // again. Reloads from the currently selected clinic, which may differ from the
                // clinic this screen was opened with, and sets ClinicId back to it.
                ClientSettingsManager.LoadSettings();
                await SettingsManagment.LoadSettings(_endpointFactory, SharedData.SelectedClinic.IdClinic);
                SettingsManagment.ClinicId = SharedData.SelectedClinic.IdClinic;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Saving settings failed");
            }
        }

        public async Task Close()
        {
            // Closing always goes through the discard, so edits not saved with Save are dropped.
            // The screen still closes if the reload fails, because DiscardModificatons handles its
            // own exceptions.
            await DiscardModificatons();

            TryCloseAsync(false);
        }
    }
}
