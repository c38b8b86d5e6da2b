/*
 * Loads and edits one clinic's recall settings on a Caliburn.Micro screen. The settings are a
 * default recall code, a minimum-days value, and three clinic recall types whose message ids drive
 * message-editing buttons. The constructor starts LoadItems without awaiting it. LoadItems loads
 * settings through SettingsManagment, fetches the translated recall codes and the clinic's recall
 * types, and picks three of those types by name. Each recall-type setter re-announces its SMS,
 * email and letter tag tuples; MessageSettings reads such a tuple from the clicked control and
 * opens a modal editor for that message. Save writes both settings back and closes, while Close
 * reloads the shared settings for the selected clinic before closing.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Classes;
using PelleZo;
using PelleZo.ApiResponse;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.ViewModels
{
    public class RecallSettingsViewModel : Screen
    {
        #region Fields

        private User _currentUser;
        /// <summary>
        /// Every endpoint call in this screen (settings, recall codes, recall types, standard
        /// messages) goes through this factory.
        /// </summary>
        public SELRELIA.Library.Api.EndpointFactory _endpointFactory;

        private bool _isDarkMode;
        private BindableCollection<Clinic> _clinics;
        private BindableCollection<RecallCode> _RecallCodes;
        private RecallCode _SelectRecallTypeControlCode;
        private BindableCollection<ClinicRecallType> _ClinicRecallTypes;
        /// <summary>
        /// The three recall types start as empty instances so the tag getters have an object to
        /// read before LoadItems has finished.
        /// </summary>
        private ClinicRecallType _ClinicRecallTypeSchoolControl = new ClinicRecallType();
        private ClinicRecallType _ClinicRecallTypeControl = new ClinicRecallType();
        private ClinicRecallType _ClinicRecallTypeToothCleaning = new ClinicRecallType();
        private Setting _recallMinDays;
        private Setting _recallDefaultMessageType;

        #endregion Fields

        #region Properties

        public bool IsDarkMode
        {
            get => _isDarkMode;
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }

        public BindableCollection<Clinic> Clinics
        {
            get => _clinics;
            set
            {
                _clinics = value;
                NotifyOfPropertyChange(() => Clinics);
            }
        }
        public BindableCollection<RecallCode> RecallCodes
        {
            get => _RecallCodes;
            set
            {
                _RecallCodes = value;
                NotifyOfPropertyChange(() => RecallCodes);
            }
        }

        public RecallCode SelectRecallTypeControlCode
        {
            get => _SelectRecallTypeControlCode;
            set
            {
                _SelectRecallTypeControlCode = value;
                NotifyOfPropertyChange(() => SelectRecallTypeControlCode);
            }
        }
        public BindableCollection<ClinicRecallType> ClinicRecallTypes
        {
            get => _ClinicRecallTypes;
            set
            {
                _ClinicRecallTypes = value;
                NotifyOfPropertyChange(() => ClinicRecallTypes);
            }
        }
        public PelleZo.ApiResponse.Setting RecallMinDays
        {
            get => _recallMinDays;
            set
            {
                _recallMinDays = value;
                NotifyOfPropertyChange(() => RecallMinDays);
            }
        }
        public PelleZo.ApiResponse.Setting RecallDefaultMessageType
        {
            get => _recallDefaultMessageType;
            set
            {
                _recallDefaultMessageType = value;
                NotifyOfPropertyChange(() => RecallDefaultMessageType);
            }
        }
        /// <summary>
        /// Besides its own notice, the setter raises notices for the three school tags, because
        /// those getters are computed from this object and have no setters that would announce
        /// changes.
        /// </summary>
        public ClinicRecallType ClinicRecallTypeSchoolControl
        {
            get => _ClinicRecallTypeSchoolControl;
            set
            {
                _ClinicRecallTypeSchoolControl = value;
                NotifyOfPropertyChange(() => ClinicRecallTypeSchoolControl);
                NotifyOfPropertyChange(() => TagSMSSchool);
                NotifyOfPropertyChange(() => TagEmailSchool);
                NotifyOfPropertyChange(() => TagLetterSchool);
            }
        }
        public ClinicRecallType ClinicRecallTypeControl
        {
            get => _ClinicRecallTypeControl;
            set
            {
                _ClinicRecallTypeControl = value;
                NotifyOfPropertyChange(() => ClinicRecallTypeControl);
                NotifyOfPropertyChange(() => TagSMSControl);
                NotifyOfPropertyChange(() => TagEmailControl);
                NotifyOfPropertyChange(() => TagLetterControl);
            }
        }
        public ClinicRecallType ClinicRecallTypeToothCleaning
        {
            get => _ClinicRecallTypeToothCleaning;
            set
            {
                _ClinicRecallTypeToothCleaning = value;
                NotifyOfPropertyChange(() => ClinicRecallTypeToothCleaning);
                NotifyOfPropertyChange(() => TagSMSCleaning);
                NotifyOfPropertyChange(() => TagEmailCleaning);
                NotifyOfPropertyChange(() => TagLetterCleaning);
            }
        }

        /// <summary>
        /// Item1 is the message id and Item2 the localized editor title; MessageSettings reads the
        /// pair from a control's Tag in that order.
        /// </summary>
        public Tuple<string, string> TagSMSSchool
        {
            get
            {
                var IdMessageSMS = ClinicRecallTypeSchoolControl.IdMessageSMS;
                var title = Translations.Resources.recallSMSTextSchoolControl;
                return new Tuple<string, string>(IdMessageSMS, title);
            }
        }

        public Tuple<string, string> TagEmailSchool
        {
            get
            {
                var IdMessageEmail = ClinicRecallTypeSchoolControl.IdMessageEmail;
                var title = Translations.Resources.recallEmailTextSchoolControl;
                return new Tuple<string, string>(IdMessageEmail, title);
            }
        }

        public Tuple<string, string> TagLetterSchool
        {
            get
            {
                var IdMessageLetter = ClinicRecallTypeSchoolControl.IdMessageLetter;
                var title = Translations.Resources.recallLetterTextSchoolControl;
                return new Tuple<string, string>(IdMessageLetter, title);
            }
        }

        public Tuple<string, string> TagSMSControl
        {
            get
            {
                var IdMessageSMS = ClinicRecallTypeControl.IdMessageSMS;
                var title = Translations.Resources.recallSMSTextControl;
                return new Tuple<string, string>(IdMessageSMS, title);
            }
        }

        public Tuple<string, string> TagEmailControl
        {
            get
            {
                var IdMessageEmail = ClinicRecallTypeControl.IdMessageEmail;
                var title = Translations.Resources.recallEmailTextControl;
                return new Tuple<string, string>(IdMessageEmail, title);
            }
        }

        public Tuple<string, string> TagLetterControl
        {
            get
            {
                var IdMessageLetter = ClinicRecallTypeControl.IdMessageLetter;
                var title = Translations.Resources.recallLetterTextControl;
                return new Tuple<string, string>(IdMessageLetter, title);
            }
        }

        public Tuple<string, string> TagSMSCleaning
        {
            get
            {
                var IdMessageSMS = ClinicRecallTypeToothCleaning.IdMessageSMS;
                var title = Translations.Resources.recallSMSTextToothCleaning;
                return new Tuple<string, string>(IdMessageSMS, title);
            }
        }

        public Tuple<string, string> TagEmailCleaning
        {
            get
            {
                var IdMessageEmail = ClinicRecallTypeToothCleaning.IdMessageEmail;
                var title = Translations.Resources.recallEmailTextToothCleaning;
                return new Tuple<string, string>(IdMessageEmail, title);
            }
        }

        public Tuple<string, string> TagLetterCleaning
        {
            get
            {
                var IdMessageLetter = ClinicRecallTypeToothCleaning.IdMessageLetter;
                var title = Translations.Resources.recallLetterTextToothCleaning;
                return new Tuple<string, string>(IdMessageLetter, title);
            }
        }


        #endregion Properties

        #region Initialization

        /// <summary>
        /// LoadItems is started but not awaited, so the constructor returns before any data exists.
        /// Properties fill in as each awaited call completes, and their change notices update the
        /// bound view. Failures are caught inside LoadItems.
        /// </summary>
        public RecallSettingsViewModel(User currentUser, SELRELIA.Library.Api.EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _currentUser = currentUser;
            _isDarkMode = false;

            LoadItems(clinic);
        }

        #endregion Initialization

        #region Loading

        /// <summary>
        /// Order matters here: the settings must load first because the default recall code id is
        /// read from them before the recall codes arrive. That id is then used to preselect one of
        /// the codes.
        /// </summary>
        public async Task LoadItems(Clinic clinic)
        {
            try
            {
                #region Clinics

                // Clinics is replaced with an empty collection; nothing in this method adds
                // clinics to it.
                Clinics = new BindableCollection<Clinic>();

                #endregion Clinics

                #region Settings

                await SettingsManagment.LoadSettings(_endpointFactory, clinic.IdClinic);

                RecallDefaultMessageType = SettingsManagment.GetByName("RecallDefaultMessageType");
                // The stored setting value is converted to an int recall-code id. For example, a
                // stored 3 later selects the code whose IdRecallCode is 3, and no matching code
                // leaves the selection null.
                int selectControlId = RecallDefaultMessageType.GetDynamic(typeof(int));

                RecallMinDays = SettingsManagment.GetByName("RecallMinDays");

                #endregion Settings

                var recallCodes = await _endpointFactory.RecallEndpoint.GetRecallCodeTranslated(SharedData.IdLanguage);
                RecallCodes = new BindableCollection<RecallCode>(recallCodes);
                SelectRecallTypeControlCode = RecallCodes.FirstOrDefault(x => x.IdRecallCode == selectControlId);

                var clinicRecallTypes = await _endpointFactory.RecallEndpoint.GetClinicRecallTypesByClinic(clinic.IdClinic);
                ClinicRecallTypes = new BindableCollection<ClinicRecallType>(clinicRecallTypes);

                // The shared settings manager is pointed at this clinic only after the settings
                // and recall data have been fetched.
                SettingsManagment.ClinicId = clinic.IdClinic;
                if (ClinicRecallTypes != null)
                {
                    // Matching uses exact string equality on Name. If a name is absent,
                    // FirstOrDefault yields null and the property is set to null.
                    ClinicRecallTypeSchoolControl = ClinicRecallTypes.FirstOrDefault(x => x.Name == "SchulKontrolle");
                    ClinicRecallTypeControl = ClinicRecallTypes.FirstOrDefault(x => x.Name == "Zahnarzt");
                    ClinicRecallTypeToothCleaning = ClinicRecallTypes.FirstOrDefault(x => x.Name == "DH/PH");
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load settings fault");
            }
        }

        #endregion Loading

        #region Events

        /// <summary>
        /// Called from a button whose Tag is bound to one of the Tag properties; source is that
        /// control.
        /// </summary>
        public async Task MessageSettings(object source)
        {
            // A Tag that is not a pair of strings yields null here, and the method then does
            // nothing.
            Tuple<string, string> myTuple = ((Control)source).Tag as Tuple<string, string>;
            if (myTuple != null)
            {
                var IdMessageStandardText = myTuple.Item1;
                var title = myTuple.Item2;

                // A null or empty message id skips the editor, so nothing opens for a recall type
                // without a message of that kind.
                if (!String.IsNullOrEmpty(IdMessageStandardText))
                {
                    // IsDarkMode stays true while the modal editor is open and is reset after
                    // ShowDialog returns. If the fetch throws, the error is reported and it is reset too.
                    IsDarkMode = true;
                    try
                    {
                        var message = await _endpointFactory.MessagesEndPoint.GetClinicMessageStandardTextById(IdMessageStandardText);

                        var view = new AddNewStandardMessageView();
                        // The fetched message and its type id go to the editor, and the tuple's
                        // title becomes the editor's heading.
                        var viewModel = new AddNewStandardMessageViewModel(_endpointFactory, message, message.IdMessageType, false, title);

                        // The view is created by hand rather than located by convention, so Bind
                        // attaches the view model to it before ShowDialog blocks until the editor
                        // closes.
                        ViewModelBinder.Bind(viewModel, view, null);
                        view.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ErrorHandling(ex, "Load standard message fault");
                    }
                    finally
                    {
                        IsDarkMode = false;
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to SaveClinicRecallType so the view's save action and the recall-type save
        /// share one path.
        /// </summary>
        public async Task Save()
        {
            await SaveClinicRecallType();
        }

        public async Task SaveClinicRecallType()
        {
            try
            {
                // The currently selected code's id is copied into the setting before it is sent.
                // The two updates run one after the other, so an exception in the first stops the
                // second, skips the success message and keeps the screen open.
                RecallDefaultMessageType.SetValue(SelectRecallTypeControlCode.IdRecallCode);
                await _endpointFactory.SettingEndpoint.UpdateSetting(RecallDefaultMessageType);

                await _endpointFactory.SettingEndpoint.UpdateSetting(RecallMinDays);
                
                DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.clinicRecallTypeSaved, true, InfoType.Success);
                // Closes with a false result once both updates have succeeded; the close task is
                // not awaited.
                TryCloseAsync(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Saving Recall settings failed");
            }
        }

        /// <summary>
        /// Reloads settings from the server for SharedData.SelectedClinic rather than the clinic
        /// passed to the constructor, then points the settings manager at that clinic again.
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
        /// The reload is awaited first, and its errors are caught inside DiscardModificatons, so
        /// the close still runs after a failed reload.
        /// </summary>
        public async Task Close()
        {
            await DiscardModificatons();
            TryCloseAsync(false);
        }

        #endregion Events

    }
}
