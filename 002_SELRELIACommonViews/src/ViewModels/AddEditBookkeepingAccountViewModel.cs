/*
 * Edits a clinic booking account and, when its account code is marked as a bank, the bank account
 * linked to it, in a dialog with per-field validation through IDataErrorInfo. The constructor
 * reloads the account by clinic and account code and copies its fields into bindable properties;
 * LoadBank then loads or creates the bank record and copies its fields, and setting PLC looks up
 * the city among the postal codes of the selected country. Save writes the properties back and,
 * for each of the two records, updates it when a fetch by the same keys finds one and inserts it
 * otherwise. The indexer demands most fields only while IsActive is true. Loading runs through
 * async void methods, so the constructor returns before the data is in place.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using PelleZo.ApiResponse;
using PhoneNumbers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace SELRELIA.CommonViews.ViewModels
{
    public class AddEditBookkeepingAccountViewModel : Screen, IDataErrorInfo
    {
        public EndpointFactory _endpointFactory;

        ClinicBookingAccount _selectedClinicBookingAccount;
        BankAccount _selectedBankAccount;

        /// <summary>
        /// Postal code text, mirrored into SelectedBankAccount.Zip whenever it is set.
        /// </summary>
        string _plc;
        string _city;
        string _account;
        string _buttonName;
        string _bankName;
        string _street;
        string _iban;
        string _qriban;
        string _ref;

        bool _isActive;

        Country _selectedCountry;
        /// <summary>
        /// Postal codes of the selected country, filled by UpdatePostalCodes and searched by
        /// FindCity.
        /// </summary>
        List<PostalCode> _postalCodes;

        /// <summary>
        /// No whole-object error; all messages come from the per-property indexer.
        /// </summary>
        public string Error => null;

        public ClinicBookingAccount SelectedClinicBookingAccount
        {
            get => _selectedClinicBookingAccount;
            set
            {
                _selectedClinicBookingAccount = value;
                NotifyOfPropertyChange(() => SelectedClinicBookingAccount);
            }
        }

        public BankAccount SelectedBankAccount
        {
            get => _selectedBankAccount;
            set
            {
                _selectedBankAccount = value;
                NotifyOfPropertyChange(() => SelectedBankAccount);
            }
        }


        public string PLC
        {
            get => _plc;
            set
            {
                _plc = value;
                // Needs SelectedBankAccount to be loaded first; setting PLC while it is null
                // throws NullReferenceException.
                SelectedBankAccount.Zip = value;
                // Not awaited, so the city lookup, and any choice dialog it opens, can finish
                // after the setter returns.
                FindCity();
                NotifyOfPropertyChange(() => PLC);
            }
        }
        public string City
        {
            get => _city;
            set
            {
                _city = value;
                NotifyOfPropertyChange(() => City);
            }
        }
        public string Account
        {
            get => _account;
            set
            {
                _account = value;
                NotifyOfPropertyChange(() => Account);
            }
        }
        public string ButtonName
        {
            get => _buttonName;
            set
            {
                _buttonName = value;
                NotifyOfPropertyChange(() => ButtonName);
            }
        }
        public string BankName
        {
            get => _bankName;
            set
            {
                _bankName = value;
                NotifyOfPropertyChange(() => BankName);
            }
        }
        public string Street
        {
            get => _street;
            set
            {
                _street = value;
                NotifyOfPropertyChange(() => Street);
            }
        }
        public string Iban
        {
            get => _iban;
            set
            {
                _iban = value;
                NotifyOfPropertyChange(() => Iban);
            }
        }
        public string QrIban
        {
            get => _qriban;
            set
            {
                _qriban = value;
                NotifyOfPropertyChange(() => QrIban);
            }
        }
        public string Ref
        {
            get => _ref;
            set
            {
                _ref = value;
                NotifyOfPropertyChange(() => Ref);
            }
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;

                // The indexer rules for these fields depend on IsActive, so their change notices
                // are raised again to make the view re-check their errors.
                NotifyOfPropertyChange(() => IsActive);
                NotifyOfPropertyChange(() => ButtonName);
                NotifyOfPropertyChange(() => Account);
                NotifyOfPropertyChange(() => BankName);
                NotifyOfPropertyChange(() => PLC);
                NotifyOfPropertyChange(() => Street);
                NotifyOfPropertyChange(() => City);
                NotifyOfPropertyChange(() => Iban);
                NotifyOfPropertyChange(() => QrIban);
                NotifyOfPropertyChange(() => Ref);

            }
        }

        public List<Country> Countries { get; set; }
        public Country SelectedCountry
        {
            get => _selectedCountry;
            set
            {
                _selectedCountry = value;
                // A null choice is replaced through a nested set with the value from
                // Countries.GetSwitzerland(); the nested call runs this whole setter, and the
                // outer call then repeats the last three steps with that country.
                if (_selectedCountry == null)
                {
                    SelectedCountry = Countries.GetSwitzerland();
                }
                SelectedBankAccount.IdCountry = _selectedCountry?.IdCountry;
                // Not awaited; PostalCodes stays at the previous country's list until the fetch
                // returns.
                UpdatePostalCodes();
                NotifyOfPropertyChange(() => SelectedCountry);
            }
        }
        public async Task UpdatePostalCodes()
        {
            PostalCodes = await  _endpointFactory.RegionEndpoint.GetPLCForCountry(SelectedBankAccount.IdCountry);
            // Notifies SelectedBankAccount by name so bindings on the bank account are refreshed
            // once the postal codes arrive.
            NotifyOfPropertyChange("SelectedBankAccount");
        }

        public List<PostalCode> PostalCodes 
        { 
            get => _postalCodes;  
            set
            {
                _postalCodes = value;
                NotifyOfPropertyChange(() => PostalCodes);
            }
        }

        /// <summary>
        /// Matches PLC exactly against PostalCodes: one match sets City directly, several open a
        /// modal list to choose from, and none, or no list yet, leaves City unchanged. Example: a
        /// code shared by two places shows both, and City is set only when the dialog returns true
        /// with a pick.
        /// </summary>
        public async Task FindCity()
        {
            try
            {
                if (PostalCodes != null)
                {
                    var c = PostalCodes.Where(p => p.PLC == PLC).ToList();

                    if (c.Count() == 1)
                    {
                        City = c.First().City;
                    }
                    else if (c.Count() > 1)
                    {
                        PLCView view = new PLCView();
                        PLCViewModel model = new PLCViewModel(c);
                        ViewModelBinder.Bind(model, view, null);
                        bool? dialog = view.ShowDialog();
                        if (dialog == true)
                        {
                            if (model.PLC != null)
                            {

                                City = model.PLC.City;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }
        }

        /// <summary>
        /// With a null account nothing is loaded and the fields stay empty.
        /// </summary>
        public AddEditBookkeepingAccountViewModel(EndpointFactory endpointFactory, ClinicBookingAccount clinicBookingAccount)
        {
            _endpointFactory = endpointFactory;
            Countries = SharedData.Countries;
            if (clinicBookingAccount != null)
            {
                LoadClinicBookingAccount(clinicBookingAccount.IdAccountCode);
            }
        }

        public async void LoadClinicBookingAccount(int idAccountCode)
        {
            SelectedClinicBookingAccount = await _endpointFactory.ClinicBookingAccountEndpoint.GetClinicBookingAccountById(SharedData.SelectedClinic.IdClinic, idAccountCode);
            // The full account code object is taken from the shared list by id, because Save and
            // the bank check read AccountCode.IsBank.
            SelectedClinicBookingAccount.AccountCode = SharedData.AccountCodes.Where(c => c.IdAccountCode == SelectedClinicBookingAccount.IdAccountCode).FirstOrDefault();

            NotifyOfPropertyChange(() => SelectedClinicBookingAccount);
            ButtonName = SelectedClinicBookingAccount.ButtonName;
            // Set after ButtonName and before Account; its setter raises notices for all validated
            // fields.
            IsActive = SelectedClinicBookingAccount.IsActive;
            Account = SelectedClinicBookingAccount.Account;

            if (SelectedClinicBookingAccount.AccountCode.IsBank)
            {
                LoadBank();
            }           
        }

        public async void LoadBank()
        {
            // Keyed by the same clinic and account code as the booking account.
            SelectedBankAccount = await _endpointFactory.ClinicBookingAccountEndpoint.GetBankAccountById(_selectedClinicBookingAccount.IdClinic, _selectedClinicBookingAccount.IdAccountCode);
            if (SelectedBankAccount == null)
            {
                // With no stored bank record, a new one with the booking account's keys is set up
                // so Save can insert it.
                SelectedBankAccount = new BankAccount();
                SelectedBankAccount.IdClinic = _selectedClinicBookingAccount.IdClinic;
                SelectedBankAccount.IdAccountCode = _selectedClinicBookingAccount.IdAccountCode;
            }

            BankName = SelectedBankAccount.Name;
            // Setting PLC starts FindCity, which does nothing while PostalCodes is still null;
            // City is then taken from the stored record.
            PLC = SelectedBankAccount.Zip;
            City = SelectedBankAccount.City;
            Street = SelectedBankAccount.Street;
            Iban = SelectedBankAccount.Iban;
            QrIban = SelectedBankAccount.QRIban;
            Ref = SelectedBankAccount.ReferenceNo;
            // Set last; no match gives null, which the setter turns into Switzerland, and this
            // also starts loading that country's postal codes.
            SelectedCountry = Countries.Find(x => x.IdCountry == SelectedBankAccount.IdCountry);
        }

        public async void Close()
        {
            TryCloseAsync(false);
        }

        public async Task Save()
        {
            try
            {                
                SelectedClinicBookingAccount.ButtonName = ButtonName;
                SelectedClinicBookingAccount.IsActive = IsActive;
                SelectedClinicBookingAccount.Account = Account;

                // Upsert: the account is updated when a fetch by clinic and account code returns a
                // record, and inserted otherwise.
                if (await _endpointFactory.ClinicBookingAccountEndpoint.GetClinicBookingAccountById(SelectedClinicBookingAccount.IdClinic, SelectedClinicBookingAccount.IdAccountCode) != null)
                {
                    await _endpointFactory.ClinicBookingAccountEndpoint.UpdateClinicBookingAccount(SelectedClinicBookingAccount);
                }
                else
                {
                    await _endpointFactory.ClinicBookingAccountEndpoint.InsertClinicBookingAccount(SelectedClinicBookingAccount);
                }

                // Bank details are saved only for bank account codes, and only once LoadBank has
                // supplied a record.
                if (SelectedClinicBookingAccount.AccountCode.IsBank)
                {
                    if (SelectedBankAccount != null)
                    {
                        SelectedBankAccount.Name = BankName;
                        SelectedBankAccount.Zip = PLC;
                        SelectedBankAccount.Street = Street;
                        SelectedBankAccount.QRIban = QrIban;
                        SelectedBankAccount.Iban = Iban;
                        SelectedBankAccount.ReferenceNo = Ref;
                        SelectedBankAccount.City = City;

                        SelectedBankAccount.IdAccountCode = SelectedBankAccount.IdAccountCode;
                        if (SelectedCountry != null)
                        {
                            SelectedBankAccount.IdCountry = SelectedCountry.IdCountry;
                        }
                        else
                        {
                            SelectedBankAccount.IdCountry = Countries[0].IdCountry;
                        }

                        // A region id of 0 is stored as null, meaning no region.
                        if (SelectedBankAccount.IdRegion == 0)
                        {
                            SelectedBankAccount.IdRegion = null;
                        }

                        if (await _endpointFactory.ClinicBookingAccountEndpoint.GetBankAccountById(SelectedBankAccount.IdClinic, SelectedBankAccount.IdAccountCode) != null)
                        {
                            await _endpointFactory.ClinicBookingAccountEndpoint.UpdateBankAccount(SelectedBankAccount);
                        }
                        else
                        {
                            await _endpointFactory.ClinicBookingAccountEndpoint.InsertBankAccount(SelectedBankAccount);
                        }
                    }
                }

                TryCloseAsync(true);
            }
            catch (Exception e)
            {
                // Any failure shows the error and closes the dialog with false.
                ExceptionHelper.ShowErrorView(e);
                TryCloseAsync(false);
            }
        }

        /// <summary>
        /// Returns the property's own name as the error text for an invalid field and null for a
        /// valid field or any other property name.
        /// </summary>
        public string this[string name]
        {
            get
            {
                string err = null;
                switch (name)
                {
                    case nameof(Account):
                        if (IsActive)
                        {
                            if (string.IsNullOrEmpty(Account))
                            {
                                return "Account";
                            }
                        }
                        break;
                    case nameof(ButtonName):
                        // Since && binds tighter than ||, an empty name fails only while active,
                        // but a name longer than 12 characters fails even when inactive, e.g. a
                        // 13-letter name.
                        if (IsActive && string.IsNullOrEmpty(ButtonName) || (!string.IsNullOrEmpty(ButtonName) && ButtonName.Length > 12))
                        {
                            return "ButtonName";
                        }
                        break;
                    case nameof(BankName):
                        if (IsActive)
                        {
                            if (string.IsNullOrEmpty(BankName))
                            {
                                return "BankName";
                            }
                        }
                        break;
                    case nameof(City):
                        if (IsActive)
                        {
                            if (string.IsNullOrEmpty(City))
                            {
                                return "City";
                            }
                        }
                        break;
                    case nameof(PLC):
                        if (IsActive)
                        {
                            if (string.IsNullOrEmpty(PLC))
                            {
                                return "PLC";
                            }
                        }
                        break;
                    case nameof(Street):
                        if (IsActive)
                        {
                            if (string.IsNullOrEmpty(Street))
                            {
                                return "Street";
                            }
                        }
                        break;
                    case nameof(Iban):
                        if (IsActive)
                        {
                            // An active account needs a non-empty Iban that also passes
                            // IbanValidation.IsValidIban.
                            if (string.IsNullOrEmpty(Iban) || !IbanValidation.IsValidIban(Iban))
                            {
                                return "Iban";
                            }
                        }
                        break;
                    case nameof(QrIban):
                        if (IsActive)
                        {
                            if (string.IsNullOrEmpty(QrIban) || !IbanValidation.IsValidIban(QrIban))
                            {
                                return "QrIban";
                            }                            
                        }
                        break;
                    case nameof(Ref):
                        if (IsActive)
                        {
                            // The reference number must pass
                            // BankReferenceNoValidation.IsValidReferenceNo while active.
                            if (string.IsNullOrEmpty(Ref) || !BankReferenceNoValidation.IsValidReferenceNo(Ref))
                            {
                                return "Ref";
                            }
                        }
                        break;
                    default:
                        return null;
                }
                return err;
            }
        }
    }
}
