/*
 * Builds one Setting for a clinic and inserts it through the setting endpoint. The constructor
 * creates SelectedSetting and stamps it with the clinic's id. The SelectedBool, SelectedInt and
 * SelectedString setters each store their value and also pass it into that setting through
 * SetValue. Save inserts SelectedSetting and then awaits LoadItems.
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

namespace SELRELIA.CommonViews.ViewModels
{
    public class TemporaryForTestingViewModel : Screen
    {
        #region Fields

        public EndpointFactory _endpointFactory;
        /// <summary>
        /// Its IdClinic is copied into SelectedSetting only once, in the constructor. Replacing
        /// Clinic later does not change the id of the setting being saved.
        /// </summary>
        private Clinic _clinic;
        private BindableCollection<Setting> _Setting;
        private BindableCollection<Setting> _SettingInt;
        private BindableCollection<Setting> _SettingBool;
        /// <summary>
        /// The object Save inserts. Each typed value setter writes into it, so it must be non-null
        /// whenever SelectedBool, SelectedInt or SelectedString is assigned.
        /// </summary>
        private Setting _selectedSetting;
        private Setting _selectedSetting1;
        private Setting _selectedSetting2;
        private Setting _selectedSetting3;
        private bool _selectedBool;
        private int _selectedInt;
        private string _selectedString;

        #endregion

        #region Properties

        public Clinic Clinic
        {
            get { return _clinic; }
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }

        public BindableCollection<Setting> Setting
        {
            get { return _Setting; }
            set
            {
                _Setting = value;
                NotifyOfPropertyChange(() => Setting);
            }
        }
        public BindableCollection<Setting> SettingInt
        {
            get { return _SettingInt; }
            set
            {
                _SettingInt = value;
                NotifyOfPropertyChange(() => SettingInt);
            }
        }
        public BindableCollection<Setting> SettingBool
        {
            get { return _SettingBool; }
            set
            {
                _SettingBool = value;
                NotifyOfPropertyChange(() => SettingBool);
            }
        }

        public Setting SelectedSetting
        {
            get { return _selectedSetting; }
            set
            {
                _selectedSetting = value;
                NotifyOfPropertyChange(() => SelectedSetting);
            }
        }
        public Setting SelectedSetting1
        {
            get { return _selectedSetting1; }
            set
            {
                _selectedSetting1 = value;
                NotifyOfPropertyChange(() => SelectedSetting1);
            }
        }
        public Setting SelectedSetting2
        {
            get { return _selectedSetting2; }
            set
            {
                _selectedSetting2 = value;
                NotifyOfPropertyChange(() => SelectedSetting2);
            }
        }
        public Setting SelectedSetting3
        {
            get { return _selectedSetting3; }
            set
            {
                _selectedSetting3 = value;
                NotifyOfPropertyChange(() => SelectedSetting3);
            }
        }


        public bool SelectedBool
        {
            get { return _selectedBool; }
            set
            {
                _selectedBool = value;
                // SetValue runs before the notification is raised. If SelectedSetting has been set
                // to null, this throws and the notification is not raised.
                SelectedSetting.SetValue(_selectedBool);
                NotifyOfPropertyChange(() => SelectedBool);
            }
        }

        public int SelectedInt
        {
            get { return _selectedInt; }
            set
            {
                _selectedInt = value;
                // Same pattern as SelectedBool, passing the int into the current SelectedSetting.
                SelectedSetting.SetValue(_selectedInt);
                NotifyOfPropertyChange(() => SelectedInt);
            }
        }

        public string SelectedString
        {
            get { return _selectedString; }
            set
            {
                _selectedString = value;
                // Same pattern, passing the string into the current SelectedSetting.
                SelectedSetting.SetValue(_selectedString);
                NotifyOfPropertyChange(() => SelectedString);
            }
        }
        #endregion

        #region Constructor

        public TemporaryForTestingViewModel(EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;
            // Created here so the typed value setters have a target as soon as the view binds to
            // them.
            SelectedSetting = new Setting();
            SelectedSetting.IdClinic = clinic.IdClinic;

            LoadItems();
        }
        #endregion

        #region Methods
        public async Task LoadItems()
        {
        }
        #endregion

        #region Actions

        /// <summary>
        /// Passes false as the dialog result, whether or not Save ran.
        /// </summary>
        public void Close()
        {
            TryCloseAsync(false);
        }
        public async Task Save()
        {
            // There is no catch, so an endpoint failure propagates to the caller. SelectedSetting
            // stays the same instance after saving, so a second Save inserts it again with
            // whatever values it then holds.
            await _endpointFactory.SettingEndpoint.InsertSetting(SelectedSetting);
            await LoadItems();
        }

        #endregion
    }
}
