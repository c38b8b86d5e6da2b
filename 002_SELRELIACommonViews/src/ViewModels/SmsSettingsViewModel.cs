/*
 * Edits the SMS settings of one clinic in a dialog. The constructor starts LoadItems without
 * waiting for its task, so the properties fill in after construction as the calls complete.
 * LoadItems loads the shared SettingsManagment settings and the SMS settings for that clinic and
 * points SettingsManagment.ClinicId at it. Save sends SMSSettings back and closes, and
 * TestSmsSettings checks credits for the same clinic. Close first runs DiscardModificatons and
 * then closes. Every action catches its own exception and hands it to
 * ExceptionHelper.ErrorHandling, so failures do not propagate.
 */
using Caliburn.Micro;
using SELRELIA.Library;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo;
using PelleZo.ApiResponse;
using System;
using System.Threading.Tasks;
using System.Windows;
using SELRELIA.CommonViews.Common;
using SELRELIA.Translations;
using SELRELIA.CommonViews.Views;
using System.Reflection.Metadata;

namespace SELRELIA.CommonViews.ViewModels
{
    public class SmsSettingsViewModel : Screen
    {
        #region Fields

        /// <summary>
        /// Supplies the messages endpoint and is passed to SettingsManagment.LoadSettings for both
        /// loading and discarding.
        /// </summary>
        public EndpointFactory _endpointFactory;
        private User _currentUser;
        private BindableCollection<Clinic> _clinics;
        private SMSSettings _smsSettings;
        /// <summary>
        /// Starts false in the constructor and changes only through the IsDarkMode setter.
        /// </summary>
        private bool _isDarkMode;
        #endregion

        #region Properties

        public BindableCollection<Clinic> Clinics
        {
            get { return _clinics; }
            set
            {
                _clinics = value;
                NotifyOfPropertyChange(() => Clinics);
            }
        }

        public SMSSettings SMSSettings
        {
            get { return _smsSettings; }
            set
            {
                _smsSettings = value;
                NotifyOfPropertyChange(() => SMSSettings);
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
        #endregion

        #region Constructor

        public SmsSettingsViewModel(User currentUser, EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _currentUser = currentUser;
            _isDarkMode = false;
            LoadItems(clinic);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Each call replaces Clinics with a new collection holding just this clinic, which
        /// TestSmsSettings later reads as Clinics[0].
        /// </summary>
        public async Task LoadItems(Clinic clinic)
        {
            try
            {
                Clinics = new BindableCollection<Clinic>();
                Clinics.Add(clinic);

                // ClinicId is assigned only after both awaited calls succeed, so if either throws
                // it keeps its previous value.
                await SettingsManagment.LoadSettings(_endpointFactory, clinic.IdClinic);
                SMSSettings = await _endpointFactory.MessagesEndPoint.GetSMSSettingsByClinic(clinic.IdClinic);
                SettingsManagment.ClinicId = clinic.IdClinic;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load settings fault");
            }
        }
        #endregion

        #region Actions

        /// <summary>
        /// Delegates to SaveSMSsettings, which does its own error handling.
        /// </summary>
        public async Task Save()
        {
            await SaveSMSsettings();
        }
        /// <summary>
        /// Reloads the shared settings for the globally selected clinic, which may differ from the
        /// clinic this dialog was opened with, and sets ClinicId back to it.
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

        public async Task SaveSMSsettings()
        {
            try
            {
                await _endpointFactory.MessagesEndPoint.UpdateSMSSettings(SMSSettings);
                // The success message is shown before closing. If UpdateSMSSettings throws,
                // neither line runs and the dialog stays open.
                DisplayInfoHelper.ShowShortInfoMessage(SELRELIA.Translations.Resources.SMSSettingsSaved, true, InfoType.Success);
                // Closing here skips DiscardModificatons, so after a save
                // SettingsManagment.ClinicId stays on this dialog's clinic.
                TryCloseAsync(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Saving SMS settings failed");
            }
        }
        /// <summary>
        /// The test uses the clinic this dialog was opened with. Only a reply whose text before the
        /// first colon is exactly "Credits" counts as correct settings.
        /// </summary>
        public async Task TestSmsSettings()
        {
            try
            {
                var result = await _endpointFactory.MessagesEndPoint.CheckCredits(Clinics[0].IdClinic);
                // For a reply of "Credits: 120" the first split element is "Credits" and it
                // matches. A reply of "credits:5" does not match because the comparison is
                // case-sensitive.
                if (result.Split(':')[0] == "Credits")
                {
                    DisplayInfoHelper.ShowShortInfoMessage(SELRELIA.Translations.Resources.SMSSettingsCorrect, true, InfoType.Info);
                }
                else
                {
                    DisplayInfoHelper.ShowShortInfoMessage(SELRELIA.Translations.Resources.incorrectSMSSettings, true, InfoType.Warning);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Testing SMS settings failed");
            }

        }
        public async Task Close()
        {
            // The discard is awaited before closing, so the shared settings point back at
            // SharedData.SelectedClinic even when the user cancels.
            await DiscardModificatons();
            TryCloseAsync(false);
        }

        #endregion
    }
}
