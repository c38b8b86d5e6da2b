/*
 * Backs a reminder settings window for one clinic, built on Caliburn.Micro's Screen so that every
 * property setter raises change notifications for the bound view. The constructor starts
 * LoadItems, which fetches the general clinic settings, the clinic's reminder settings list and
 * its SMS reminder standard text through the endpoint factory. The view edits the ReminderSettings
 * items in place. Save sends each item back and closes the window, while Close reloads the shared
 * settings before closing. MessageSettings opens a modal editor for the standard text whose id and
 * title travel in a control's Tag, built by TagSMSReminder.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo;
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SELRELIA.CommonViews.ViewModels
{
    public class ReminderSettingsViewModel : Screen
    {

        #region Properties
        /// <summary>
        /// Set once in the constructor, and every server call in this class goes through it,
        /// including the shared settings reload.
        /// </summary>
        public EndpointFactory _endpointFactory;
        User _currentUser;
        /// <summary>
        /// Held as a string rather than a bool, and this class touches it only through IsAllowed.
        /// </summary>
        string _isAllowed;
        /// <summary>
        /// Tab selection flags bound to the view; the only one given a value here is SelectedTab0,
        /// set to true by the constructor.
        /// </summary>
        bool _selectedTab0;
        bool _selectedTab1;
        bool _selectedTab2;
        bool _selectedTab3;
        bool _selectedTab4;
        bool _selectedTab5;
        bool _selectedTab6;
        int _tabIndex0;
        int _tabIndex1;
        bool _selectedTab11;
        bool _selectedTab12;
        /// <summary>
        /// Filled by LoadItems with just the clinic passed to the constructor.
        /// </summary>
        BindableCollection<Clinic> _clinics;
        bool _isDarkMode;
        /// <summary>
        /// One entry per reminder setting returned for the clinic; the view edits these objects
        /// directly and SaveReminderSettings sends each of them back.
        /// </summary>
        BindableCollection<ReminderSettings> _reminderSettings;

        /// <summary>
        /// Four title, text and final-text triples bound to the view; this class only stores them
        /// and raises change notifications.
        /// </summary>
        string _titleTextNo1;
        string _textNo1;
        string _finalTextNo1;

        string _titleTextNo2;
        string _textNo2;
        string _finalTextNo2;

        string _titleTextNo3;
        string _textNo3;
        string _finalTextNo3;

        string _titleTextNo4;
        string _textNo4;
        string _finalTextNo4;
        bool _selectedTab21;
        bool _selectedTab22;
        bool _selectedTab23;
        bool _selectedTab24;
        bool _selectedTab25;


        public string IsAllowed
        {
            get { return _isAllowed; }
            set
            {
                _isAllowed = value;
                NotifyOfPropertyChange(() => IsAllowed);
            }
        }
        public bool SelectedTab0
        {
            get { return _selectedTab0; }
            set
            {
                _selectedTab0 = value;
                NotifyOfPropertyChange(() => SelectedTab0);
            }
        }
        public bool SelectedTab1
        {
            get { return _selectedTab1; }
            set
            {
                _selectedTab1 = value;
                NotifyOfPropertyChange(() => SelectedTab1);
            }
        }

        public bool SelectedTab2
        {
            get { return _selectedTab2; }
            set
            {
                _selectedTab2 = value;
                NotifyOfPropertyChange(() => SelectedTab2);
            }
        }

        public bool SelectedTab3
        {
            get { return _selectedTab3; }
            set
            {
                _selectedTab3 = value;
                NotifyOfPropertyChange(() => SelectedTab3);
            }
        }

        public bool SelectedTab4
        {
            get { return _selectedTab4; }
            set
            {
                _selectedTab4 = value;
                NotifyOfPropertyChange(() => SelectedTab4);
            }
        }

        public bool SelectedTab5
        {
            get { return _selectedTab5; }
            set
            {
                _selectedTab5 = value;
                NotifyOfPropertyChange(() => SelectedTab5);
            }
        }

        public bool SelectedTab6
        {
            get { return _selectedTab6; }
            set
            {
                _selectedTab6 = value;
                NotifyOfPropertyChange(() => SelectedTab6);
            }
        }

        public int TabIndex0
        {
            get
            {
                return _tabIndex0;
            }
            set
            {
                _tabIndex0 = value;
                NotifyOfPropertyChange(() => TabIndex0);
            }
        }

        public int TabIndex1
        {
            get
            {
                return _tabIndex1;
            }
            set
            {
                _tabIndex1 = value;
                NotifyOfPropertyChange(() => TabIndex1);
            }
        }

        public bool SelectedTab11
        {
            get { return _selectedTab11; }
            set
            {
                _selectedTab11 = value;
                NotifyOfPropertyChange(() => SelectedTab11);
            }
        }

        public bool SelectedTab12
        {
            get { return _selectedTab12; }
            set
            {
                _selectedTab12 = value;
                NotifyOfPropertyChange(() => SelectedTab12);
            }
        }

        public BindableCollection<Clinic> Clinics
        {
            get
            {
                return _clinics;
            }
            set
            {
                _clinics = value;
                NotifyOfPropertyChange(() => Clinics);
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

        public BindableCollection<ReminderSettings> ReminderSettings
        {
            get
            {
                return _reminderSettings;
            }
            set
            {
                _reminderSettings = value;
                NotifyOfPropertyChange(() => ReminderSettings);
            }
        }

        /// <summary>
        /// Starts as an empty object so TagSMSReminder can be read before LoadItems finishes;
        /// LoadItems replaces it with the first SMS reminder text it gets.
        /// </summary>
        ClinicMessageStandardText _ReminderSMS = new ClinicMessageStandardText();
        public ClinicMessageStandardText ReminderSMS
        {
            get
            {
                return _ReminderSMS;
            }
            set
            {
                _ReminderSMS = value;
                NotifyOfPropertyChange(() => ReminderSMS);
                // TagSMSReminder is computed from ReminderSMS, so it is announced here too;
                // without this, a Tag bound to it would keep the old id.
                NotifyOfPropertyChange(() => TagSMSReminder);

            }

        }

        public string TitleTextNo1
        {
            get { return _titleTextNo1; }
            set
            {
                _titleTextNo1 = value;
                NotifyOfPropertyChange(() => TitleTextNo1);
            }
        }


        public string TextNo1
        {
            get { return _textNo1; }
            set
            {
                _textNo1 = value;
                NotifyOfPropertyChange(() => TextNo1);
            }
        }

        public string FinalTextNo1
        {
            get { return _finalTextNo1; }
            set
            {
                _finalTextNo1 = value;
                NotifyOfPropertyChange(() => FinalTextNo1);
            }
        }


        public string TitleTextNo2
        {
            get { return _titleTextNo2; }
            set
            {
                _titleTextNo2 = value;
                NotifyOfPropertyChange(() => TitleTextNo2);
            }
        }


        public string TextNo2
        {
            get { return _textNo2; }
            set
            {
                _textNo2 = value;
                NotifyOfPropertyChange(() => TextNo2);
            }
        }

        public string FinalTextNo2
        {
            get { return _finalTextNo2; }
            set
            {
                _finalTextNo2 = value;
                NotifyOfPropertyChange(() => FinalTextNo2);
            }
        }


        public string TitleTextNo3
        {
            get { return _titleTextNo3; }
            set
            {
                _titleTextNo3 = value;
                NotifyOfPropertyChange(() => TitleTextNo3);
            }
        }


        public string TextNo3
        {
            get { return _textNo3; }
            set
            {
                _textNo3 = value;
                NotifyOfPropertyChange(() => TextNo3);
            }
        }

        public string FinalTextNo3
        {
            get { return _finalTextNo3; }
            set
            {
                _finalTextNo3 = value;
                NotifyOfPropertyChange(() => FinalTextNo3);
            }
        }


        public string TitleTextNo4
        {
            get { return _titleTextNo4; }
            set
            {
                _titleTextNo4 = value;
                NotifyOfPropertyChange(() => TitleTextNo4);
            }
        }


        public string TextNo4
        {
            get { return _textNo4; }
            set
            {
                _textNo4 = value;
                NotifyOfPropertyChange(() => TextNo4);
            }
        }

        public string FinalTextNo4
        {
            get { return _finalTextNo4; }
            set
            {
                _finalTextNo4 = value;
                NotifyOfPropertyChange(() => FinalTextNo4);
            }
        }

        public bool SelectedTab21
        {
            get { return _selectedTab21; }
            set
            {
                _selectedTab21 = value;
                NotifyOfPropertyChange(() => SelectedTab21);
            }
        }
        public bool SelectedTab22
        {
            get { return _selectedTab22; }
            set
            {
                _selectedTab22 = value;
                NotifyOfPropertyChange(() => SelectedTab22);
            }
        }
        public bool SelectedTab23
        {
            get { return _selectedTab23; }
            set
            {
                _selectedTab23 = value;
                NotifyOfPropertyChange(() => SelectedTab23);
            }
        }
        public bool SelectedTab24
        {
            get { return _selectedTab24; }
            set
            {
                _selectedTab24 = value;
                NotifyOfPropertyChange(() => SelectedTab24);
            }
        }
        public bool SelectedTab25
        {
            get { return _selectedTab25; }
            set
            {
                _selectedTab25 = value;
                NotifyOfPropertyChange(() => SelectedTab25);
            }
        }
        /// <summary>
        /// Recomputed on each read and meant for a control's Tag, where MessageSettings unpacks it,
        /// with Item1 the text id and Item2 the translated title. Example: a ReminderSMS with id
        /// "7" gives ("7", reminderSMSText).
        /// </summary>
        public Tuple<string, string> TagSMSReminder
        {
            get
            {
                string id = ReminderSMS.IdClinicMessageStandardText;
                string title = Translations.Resources.reminderSMSText;

                return new Tuple<string, string>(id, title);
            }
        }

        #endregion

        #region Constructor

        public  BindableCollection<string> Printers { get; private set; } = new BindableCollection<string>();
        public ReminderSettingsViewModel(User currentUser, EndpointFactory endpointFactory, Clinic clinic)
        {
            // Marks the first tab as selected before loading starts.
            SelectedTab0 = true;

            _endpointFactory = endpointFactory;
            _currentUser = currentUser;

            _isDarkMode = false;

            // Started without await, so the constructor returns while the loads are still running;
            // bound properties fill in as each value arrives and raises its change notification.
            // LoadItems handles its own errors.
            LoadItems(clinic);
        }

        #endregion

        #region Method
        /// <summary>
        /// Loads in a fixed order: shared clinic settings, then reminder settings, then the SMS
        /// reminder text. Any exception stops the sequence and is reported through ExceptionHelper.
        /// Properties set by later steps keep their previous values, so ReminderSettings stays null
        /// if the first load fails.
        /// </summary>
        public async Task LoadItems(Clinic clinic)
        {
            try
            {
                // Replaced by a new one-item collection on each call rather than appended to.
                Clinics = new BindableCollection<Clinic>();
                Clinics.Add(clinic);

                await SettingsManagment.LoadSettings(_endpointFactory, clinic.IdClinic);
                List<ReminderSettings> ReminderSettingsList = await _endpointFactory.ReminderEndpoint.GetReminderSettingssByClinic(clinic.IdClinic);
                ReminderSettings = new BindableCollection<ReminderSettings>(ReminderSettingsList);
                // The call asks for the SMS standard text of the reminder category. Only the
                // first result is used, and an empty result leaves ReminderSMS null.
                var ReminderSMSList = await _endpointFactory.MessagesEndPoint.GetClinicMessageStandardTextByTypeAndCategory(clinic.IdClinic, (int)Enums.MessageTypes.Sms, (int)Enums.MessageCategory.Reminder);
                ReminderSMS = ReminderSMSList.FirstOrDefault();

              
                // Set only after all three loads succeed, so a failure leaves the previous
                // ClinicId in SettingsManagment.
                SettingsManagment.ClinicId = clinic.IdClinic;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, $"Load settings fault");
            }
        }



        /// <summary>
        /// Converts the string in columnName according to type. Example: ("42", "int") gives 42,
        /// ("True", "bool") gives true and ("abc", "text") gives "abc". The match on type is exact
        /// and case-sensitive, so "Int" falls through to the string branch. ("abc", "int") throws
        /// FormatException.
        /// </summary>
        public object GetColumnValue(string columnName, string type)
        {
            if (type == "int")
            {
                return Convert.ToInt32(columnName);
            }
            else if (type == "bool")
            {
                return Convert.ToBoolean(columnName);
            }
            else
            {
                return columnName.ToString();
            }
        }
        #endregion

        #region Commands
       

        /// <summary>
        /// Command bound from the view; all of its work happens in SaveReminderSettings.
        /// </summary>
        public async Task Save()
        {

            await SaveReminderSettings();

        }
        /// <summary>
        /// Sends the settings one at a time, awaiting each update before the next. If one update
        /// throws, earlier ones are already stored and later ones are not sent. No success message
        /// is shown and the window stays open. A null ReminderSettings, left by a failed load, also
        /// ends in the catch.
        /// </summary>
        public async Task SaveReminderSettings()
        {
            try
            {
                foreach (ReminderSettings ReminderSetting in ReminderSettings)
                {

                    await _endpointFactory.ReminderEndpoint.UpdateReminderSettings(ReminderSetting);
                }


                DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.reminderSettingsSaved, true, InfoType.Success);
                // Closes with a false result even after a successful save.
                TryCloseAsync(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, $"Saving Reminders settings failed");
            }
        }



        /// <summary>
        /// Reloads the shared settings for SharedData.SelectedClinic and points
        /// SettingsManagment.ClinicId at it. The ReminderSettings objects held here are not
        /// reloaded; unsaved edits to them are simply never sent.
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
                ExceptionHelper.ErrorHandling(ex, $"Saving settings failed");
            }
        }

      

        /// <summary>
        /// source must be a Control, because the cast is direct. If its Tag is not the tuple from
        /// TagSMSReminder, or the id is null or empty, the method does nothing.
        /// </summary>
        public async Task MessageSettings(object source)
        {
            if (((Control)source).Tag is Tuple<string, string> tuple)
            {
                string id = tuple.Item1;
                string title = tuple.Item2;
                if (!string.IsNullOrEmpty(id))
                {
                    // IsDarkMode stays true while the modal ShowDialog blocks, then is reset. If
                    // the fetch throws, the error is reported and it is reset to false.
                    IsDarkMode = true;
                    try
                    {
                        // The text is fetched again by id rather than reusing ReminderSMS, so the
                        // editor starts from the stored version.
                        ClinicMessageStandardText tempMessage = await _endpointFactory.MessagesEndPoint.GetClinicMessageStandardTextById(id);
                        AddNewStandardMessageView view = new AddNewStandardMessageView();
                        AddNewStandardMessageViewModel context = new AddNewStandardMessageViewModel(_endpointFactory, tempMessage, tempMessage.IdMessageType, false, title);
                        // The editor's view model is bound to a new window by hand and shown
                        // modally; the finally block runs only once the editor closes.
                        ViewModelBinder.Bind(context, view, null);
                        view.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ErrorHandling(ex, $"Loading message failed");
                    }
                    finally
                    {
                        IsDarkMode = false;
                    }

                }
            }
        }
        /// <summary>
        /// Reloads the shared settings, then closes with a false result. DiscardModificatons
        /// catches its own errors, so the window closes even if the reload fails.
        /// </summary>
        public async Task Close()
        {
            await DiscardModificatons();
            TryCloseAsync(false);
        }
        #endregion

    }
}
