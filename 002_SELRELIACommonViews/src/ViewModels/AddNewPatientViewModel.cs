/*
 * Backs a Caliburn.Micro dialog that creates a new person or edits an existing one, with
 * IDataErrorInfo checks for the first and last name. The constructor picks New or Edit mode from
 * whether a person is passed in. It fills the bound properties either from shared lookup data or
 * from that person, and starts several loads without awaiting them: the next person number,
 * contact types, the stored image and postal codes. Setters for phones, prefixes, contact labels
 * and the birthday recompute the border brushes and red flags that the view binds to.
 * SaveNewPatient copies the bound values back into Person, and SaveNewPatientAsync inserts or
 * updates it through the endpoint factory and uploads any picked image. Many setters write
 * straight into Person, so Person must be assigned before they run.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using Microsoft.IdentityModel.Tokens;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using PelleZo.ApiResponse;
using SELRELIA.Translations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calendar = System.Windows.Controls.Calendar;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace SELRELIA.CommonViews.ViewModels
{
    public class AddNewPatientViewModel : Screen, IDataErrorInfo
    {
        /// <summary>
        /// Defaults to true, so a new record starts as a patient. That makes the birthday and the
        /// gender required, through BirthdayBorder and IsGenderSelected.
        /// </summary>
        private bool _isPatient = true;
        /// <summary>
        /// Set to true only as the last step of the constructor. Place reads it so that it does not
        /// look up the city while the constructor is filling Place from a stored record.
        /// </summary>
        private bool _data1Loaded = false;
        private bool _active = true;
        /// <summary>
        /// Cleared at the start of SaveNewPatientAsync and set to true only after the insert or
        /// update returns. SaveNewPatient reads it to choose between closing the dialog and
        /// re-enabling the button.
        /// </summary>
        private bool _lastSaveSucceeded;
        /// <summary>
        /// Path of a newly captured or browsed image file. When it is non-null after a successful
        /// save, the file is uploaded as the person's profile document.
        /// </summary>
        private string _imageSource;
        private string _birthdayString = "";
        private string _prefixPhone2 = "";
        private string _prefixPhone3 = "";
        /// <summary>
        /// These three visibilities decide which image area the view shows: the empty placeholder,
        /// a newly picked file, or the image loaded for a stored person.
        /// </summary>
        private Visibility _imageNotExistingVisibility;
        private Visibility _imageExistingVisibility;
        private Visibility _personImageExistingVisibility;
        /// <summary>
        /// In New mode this is filled from the server by GetPersonNo; in Edit mode it comes from
        /// Person.PersonNo. SaveNewPatient writes it back into Person.PersonNo.
        /// </summary>
        public int PatNo { get; set; }
        /// <summary>
        /// Both collections are built from the SharedData lists when the view model is created, so
        /// items added to SharedData afterwards do not appear here.
        /// </summary>
        private BindableCollection<Country> _countries = new BindableCollection<Country>(SharedData.Countries);
        private BindableCollection<PatientStatus> _statuses = new BindableCollection<PatientStatus>(SharedData.PatientStatuses);
        /// <summary>
        /// Every server call in this view model goes through this factory: person number, contact
        /// types, postal codes, documents, and insert or update.
        /// </summary>
        private EndpointFactory _endpointFactory;
        public List<Clinic> Clinics { get; set; }
        public List<Salutation> Salutations { get; set; }
        public List<Language> Languages { get; set; }
        public BindableCollection<Country> Countries
        {
            get { return _countries; }
            set
            {
                _countries = value;
                NotifyOfPropertyChange(() => Countries);
            }
        }
        /// <summary>
        /// Stays empty until LoadContactTypes replaces it with the translated list. FindContact can
        /// append labels that are stored on the person but are not in that list.
        /// </summary>
        private List<ContactType> _contactTypes = new List<ContactType>();
        /// <summary>
        /// Gender flags. The IsMale, IsFemale and IsDiverse setters clear the other two when one of
        /// them is set to true, so at most one is true after any setter call.
        /// </summary>
        private bool _isMale = false;
        private bool _isFemale = false;
        private bool _isDiverse = false;
        private Person _person;
        public Person Person
        {
            get { return _person; }
            set
            {
                _person = value;
                NotifyOfPropertyChange(() => Person);
            }
        }
        public SELRELIA.CommonViews.Common.SmsUsage SmsUsage { get; set; } = new();
        public SELRELIA.CommonViews.Common.EmailUsage EmailUsage { get; set; } = new();
        private Clinic _selectedClinic;
        private Language _selectedLanguage;
        private Salutation _selectedSalutation;
        private Country _selectedCountry;
        /// <summary>
        /// Derived in the BirthdayString setter: true only for a parsed age from 0 to 17.
        /// </summary>
        private bool _isChild = false;
        private string _place;
        /// <summary>
        /// True only when the person is both a child and a patient; MultiBinding recomputes it.
        /// </summary>
        private bool _multi = false;
        private string _country;
        /// <summary>
        /// Postal codes for the current country, loaded by UpdatePostalCodes and searched by
        /// SetCity.
        /// </summary>
        private List<PostalCode> _postalCodes;
        private Image _personImage;
        public Image PersonImage
        {
            get {return _personImage;}
            set {
                _personImage = value;
                NotifyOfPropertyChange(() => PersonImage);
            }
        }
        /// <summary>
        /// Popup state and the Calendar control instance captured by CalendarLoaded.
        /// SelectedDatesChanged reads the selected date from that control.
        /// </summary>
        private bool _IsCalendarOpen;
        private Calendar _CalendarDateOn;
        public BindableCollection<PatientStatus> Statuses
        {
            get { return _statuses; }
            set
            {
                _statuses = value;
                NotifyOfPropertyChange(() => Statuses);
            }
        }
        public List<ContactType> ContactTypes
        {
            get { return _contactTypes; }
            set
            {
                _contactTypes = value;
                NotifyOfPropertyChange(() => ContactTypes);
            }
        }
        private SolidColorBrush _birthdayBorder;
        /// <summary>
        /// Brushes are compared by Color because a new brush is created on every assignment.
        /// LightBlue means valid; any other color, red included, sets IsBorderRed.
        /// </summary>
        public SolidColorBrush BirthdayBorder
        {
            get { return _birthdayBorder; }
            set
            {
                _birthdayBorder= value;
                if (value.Color == new SolidColorBrush(Colors.LightBlue).Color)
                {
                    IsBorderRed = false;
                }
                else { IsBorderRed = true; }
                NotifyOfPropertyChange(() => BirthdayBorder);
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }
        private string   _phone1;
        private string _phone2;
        private string _phone3;
        /// <summary>
        /// Each phone, prefix and label setter reruns the check for its own row, but only while
        /// Validation is true. In Edit mode Validation is switched on after the fields are filled,
        /// and the constructor then runs all three checks once.
        /// </summary>
        public string Phone1
        {
            get { return _phone1; }
            set
            {
                _phone1 = value;
                if (Validation)
                {
                    IsFirstValid();
                }
                NotifyOfPropertyChange(()=> Phone1);
            }
        }
        public string Phone2
        {
            get { return _phone2; }
            set
            {
                _phone2 = value;
              
                if (Validation)
                {
                    IsSecondValid();
                }
                NotifyOfPropertyChange(() => Phone2);
            }
        }
        public string Phone3
        {
            get { return _phone3; }
            set
            {
                _phone3 = value;
                if (Validation)
                {
                    IsThirdValid();
                }
                NotifyOfPropertyChange(() => Phone3);
            }
        }
        private bool _validation;
        /// <summary>
        /// Gates the per-row phone checks. In New mode it is enabled before any field is set; in
        /// Edit mode it is enabled only after all fields are loaded.
        /// </summary>
        public bool Validation
        {
            get { return _validation; }
            set
            {
                _validation = value;
                NotifyOfPropertyChange(() => Validation);
            }
        }
        /// <summary>
        /// Type borders use LightBlue for valid and Red for a missing contact label. Country
        /// borders use White for valid and Red for a missing prefix.
        /// </summary>
        private SolidColorBrush _type1Border;
        private SolidColorBrush _country1Border;
        private SolidColorBrush _type2Border;
        private SolidColorBrush _country2Border;
        private SolidColorBrush _type3Border;
        private SolidColorBrush _country3Border;
        private bool _newPatient;
        public Mode mode { get; set; }
        private const string ahvRegex = "/^756\\.(\\d{4})\\.(\\d{4})\\.(\\d{2})$/";
        private bool _isType1BorderRed;
        public bool IsType1BorderRed
        {
            get => _isType1BorderRed;
            set
            {
                _isType1BorderRed = value;
                NotifyOfPropertyChange(() => IsType1BorderRed);

            }
        }

        private bool _isCountry1BorderRed;
        public bool IsCountry1BorderRed
        {
            get => _isCountry1BorderRed;
            set
            {
                _isCountry1BorderRed = value;
                NotifyOfPropertyChange(() => IsCountry1BorderRed);
            }
        }

        /// <summary>
        /// IsType1BorderRed follows the brush: false only when the color equals LightBlue.
        /// </summary>
        public SolidColorBrush Type1Border
        {
            get { return _type1Border; }
            set
            {
                _type1Border = value;
                if (value.Color == new SolidColorBrush(Colors.LightBlue).Color)
                {
                    IsType1BorderRed = false;
                }
                else { IsType1BorderRed = true; }
                NotifyOfPropertyChange(() => Type1Border);
                NotifyOfPropertyChange(() => IsType1BorderRed);
            }
        }

        /// <summary>
        /// Country borders treat White, not LightBlue, as the valid color when deriving
        /// IsCountry1BorderRed.
        /// </summary>
        public SolidColorBrush Country1Border
        {
            get { return _country1Border; }
            set
            {
                _country1Border = value;
                if (value.Color == new SolidColorBrush(Colors.White).Color)
                {
                    IsCountry1BorderRed = false;
                }
                else { IsCountry1BorderRed = true; }
                NotifyOfPropertyChange(() => Country1Border);
                NotifyOfPropertyChange(() => IsCountry1BorderRed);
            }
        }
        private bool _isType2BorderRed;
        public bool IsType2BorderRed
        {
            get => _isType2BorderRed;
            set
            {
                _isType2BorderRed = value;
                NotifyOfPropertyChange(() => IsType2BorderRed);

            }
        }

        private bool _isCountry2BorderRed;
        public bool IsCountry2BorderRed
        {
            get => _isCountry2BorderRed;
            set
            {
                _isCountry2BorderRed = value;
                NotifyOfPropertyChange(() => IsCountry2BorderRed);
            }
        }

        /// <summary>
        /// Writes _isType2BorderRed directly and then raises the change for IsType2BorderRed
        /// itself, so the view still sees the new flag.
        /// </summary>
        public SolidColorBrush Type2Border
        {
            get { return _type2Border; }
            set
            {
                _type2Border = value;
                if (value.Color == new SolidColorBrush(Colors.LightBlue).Color)
                {
                    _isType2BorderRed = false;
                }
                else { _isType2BorderRed = true; }
                NotifyOfPropertyChange(() => Type2Border);
                NotifyOfPropertyChange(() => IsType2BorderRed);
            }
        }

        public SolidColorBrush Country2Border
        {
            get { return _country2Border; }
            set
            {
                _country2Border = value;
                if (value.Color == new SolidColorBrush(Colors.White).Color)
                {
                    IsCountry2BorderRed = false;
                }
                else { IsCountry2BorderRed = true; }
                NotifyOfPropertyChange(() => Country2Border);
                NotifyOfPropertyChange(() => IsCountry2BorderRed);
            }
        }
        private bool _isType3BorderRed;
        public bool IsType3BorderRed
        {
            get => _isType3BorderRed;
            set
            {
                _isType3BorderRed = value;
                NotifyOfPropertyChange(() => IsType3BorderRed);

            }
        }

        private bool _isCountry3BorderRed;
        public bool IsCountry3BorderRed
        {
            get => _isCountry3BorderRed;
            set
            {
                _isCountry3BorderRed = value;
                NotifyOfPropertyChange(() => IsCountry3BorderRed);
            }
        }

        /// <summary>
        /// Same pattern as Type2Border: the backing flag is written directly and its change is
        /// raised explicitly.
        /// </summary>
        public SolidColorBrush Type3Border
        {
            get { return _type3Border; }
            set
            {
                _type3Border = value;
                if (value.Color == new SolidColorBrush(Colors.LightBlue).Color)
                {
                    _isType3BorderRed = false;
                }
                else { _isType3BorderRed = true; }
                NotifyOfPropertyChange(() => Type3Border);
                NotifyOfPropertyChange(() => IsType3BorderRed);
            }
        }

        public SolidColorBrush Country3Border
        {
            get { return _country3Border; }
            set
            {
                _country3Border = value;
                if (value.Color == new SolidColorBrush(Colors.White).Color)
                {
                    IsCountry3BorderRed = false;
                }
                else { IsCountry3BorderRed = true; }
                NotifyOfPropertyChange(() => Country3Border);
                NotifyOfPropertyChange(() => IsCountry3BorderRed);
            }
        }

        private ContactType _selectedContact1;
        /// <summary>
        /// The constructor fills the three selected contact types through LoadContactTypes. In New
        /// mode only the first row gets a default.
        /// </summary>
        public ContactType SelectedContact1
        {
            get { return _selectedContact1; }
            set
            {
                _selectedContact1 = value;
                NotifyOfPropertyChange(() => SelectedContact1);
            }
        }

        private ContactType _selectedContact2;
        public ContactType SelectedContact2
        {
            get { return _selectedContact2; }
            set
            {
                _selectedContact2 = value;
                NotifyOfPropertyChange(() => SelectedContact2);
            }
        }

        private ContactType _selectedContact3;
        public ContactType SelectedContact3
        {
            get { return _selectedContact3; }
            set
            {
                _selectedContact3 = value;
                NotifyOfPropertyChange(() => SelectedContact3);
            }
        }

        /// <summary>
        /// Label text for each phone row. On save it is matched by trimmed name against
        /// ContactTypes, and a non-blank label is required whenever the row has a number.
        /// </summary>
        private string _mobileText1;
        private string _mobileText2;
        private string _mobileText3;
        private string _prefixPhone1;
        /// <summary>
        /// Unlike the second and third prefixes, this one has no empty-string initializer. Both
        /// constructor branches give it a value, defaulting to the Switzerland entry's phone
        /// prefix.
        /// </summary>
        public string PrefixPhone1
        {
            get { return _prefixPhone1; }
            set
            {
                _prefixPhone1 = value;
                if (Validation)
                {
                    IsFirstValid();
                }
                NotifyOfPropertyChange(() => PrefixPhone1);

            }
        }
        public string PrefixPhone2
        {
            get { return _prefixPhone2; }
            set
            {
                _prefixPhone2 = value;
                if (Validation)
                {
                    IsSecondValid();
                }
                NotifyOfPropertyChange(() => PrefixPhone2);

            }
        }
        public string PrefixPhone3
        {
            get { return _prefixPhone3; }
            set
            {
                _prefixPhone3 = value;
                if (Validation)
                {
                    IsThirdValid();
                }
                NotifyOfPropertyChange(() => PrefixPhone3);

            }
        }
        public string MobileText1
        {
            get { return _mobileText1; }
            set
            {
                _mobileText1 = value;
                if (Validation)
                {
                    IsFirstValid();
                }
                NotifyOfPropertyChange(() => MobileText1);

            }
        }
        public string MobileText2
        {
            get { return _mobileText2; }
            set
            {
                _mobileText2 = value;
                if (Validation)
                {
                    IsSecondValid();
                }
                NotifyOfPropertyChange(() => MobileText2);

            }
        }
        public string MobileText3
        {
            get { return _mobileText3; }
            set
            {
                _mobileText3 = value;
                if (Validation)
                {
                    IsThirdValid();
                }
                NotifyOfPropertyChange(() => MobileText3);

            }
        }
        private string ahv1 = "756";
        public string Ahv1
        {
            get { return ahv1; }
            set
            {
                ahv1 = value;
                NotifyOfPropertyChange(() => Ahv1);
            }
        }
        private string ahv2;
        /// <summary>
        /// Ahv2 carries the whole stored number. The constructor loads a non-empty Person.AHVNumber
        /// into it, and the save writes it back only when its length is exactly 22.
        /// </summary>
        public string Ahv2
        {
            get { return ahv2; }
            set
            {
                ahv2 = value;
                NotifyOfPropertyChange(() => Ahv2);

            }
        }
        private string ahv3;
        public string Ahv3
        {
            get { return ahv3; }
            set
            {
                ahv3 = value;
                NotifyOfPropertyChange(() => Ahv3);

            }
        }
        private string ahv4;
        public string Ahv4
        {
            get { return ahv4; }
            set
            {
                ahv4 = value;
                NotifyOfPropertyChange(() => Ahv4);

            }
        }
        /// <summary>
        /// Used by OpenSelectPLCVIew to query postal codes. It is separate from the Country string,
        /// which is what writes Person.IdCountry.
        /// </summary>
        public Country SelectedCountry
        {
            get { return _selectedCountry; }
            set
            {
                _selectedCountry = value;
                NotifyOfPropertyChange(() => SelectedCountry);
            }
        }
        public Language SelectedLanguage
        {
            get { return _selectedLanguage; }
            set
            {
                _selectedLanguage = value;
                NotifyOfPropertyChange(() => SelectedLanguage);
            }
        }
        public Salutation SelectedSalutation
        {
            get { return _selectedSalutation; }
            set
            {
                _selectedSalutation = value;
                NotifyOfPropertyChange(() => SelectedSalutation);
            }
        }
        public Clinic SelectedClinic
        {
            get { return _selectedClinic; }
            set
            {
                _selectedClinic = value;
                NotifyOfPropertyChange(() => SelectedClinic);
            }
        }

        /// <summary>
        /// The person passed in decides the mode: null opens an empty record in New mode, anything
        /// else is edited. idSelectedClinic is used only in New mode and must match one of
        /// SharedData.UserClinics.
        /// </summary>
        public AddNewPatientViewModel(EndpointFactory endpointFactory, Person person, string idSelectedClinic)
        {
            // A reloaded person that has the same IdPerson replaces Person while the dialog is
            // open.
            SharedData.ReloadPerson += SharedData_ReloadPerson;
            
            if(person == null) { mode = Mode.New; }
            else {mode = Mode.Edit;}
            Clinics = SharedData.UserClinics;
            Salutations = SharedData.Salutations;
            Languages = SharedData.Languages;
          
            _endpointFactory = endpointFactory;
            // Validation is switched on first, so the prefix assignment below already runs the
            // first-row check. The border brushes are then set explicitly to their starting
            // colors.
            if (person == null)
            {
                Validation = true;
                _newPatient = true;
                // Person has to exist before the Country setter runs at the end of this branch,
                // because that setter writes Person.IdCountry.
                Person = new Person();
                ImageNotExistingVisibility = Visibility.Visible;
                ImageExistingVisibility = Visibility.Collapsed;
                PersonImageExistingVisibility = Visibility.Collapsed;
                PrefixPhone1 = SharedData.Countries.GetSwitzerland().PhonePrefix;
                Person.IdPatientStatus = (int)Library.Constants.PatientRecallStatus.Active;
                // FirstOrDefault returns null when the id is not among the user's clinics, and the
                // next line reads SelectedClinic.IdClinic, so the id has to match.
                SelectedClinic = Clinics.Where(c => c.IdClinic == idSelectedClinic).FirstOrDefault();
                Person.IdClinic = SelectedClinic.IdClinic;
                Country = SharedData.Countries.GetSwitzerland().IdCountry;
              
                // The language comes from the current clinic, and GetValueOrDefault supplies 2
                // when that clinic has none. It must be set before LoadContactTypes, which
                // translates the contact types by this language.
                SelectedLanguage = Languages.Where(l => l.IdLanguage == SharedData.SelectedClinic.IdLanugage.GetValueOrDefault(2)).FirstOrDefault();
                // Starts red because an empty birthday is required for a patient, and new records
                // are patients by default.
                BirthdayBorder = new SolidColorBrush(Colors.Red);
                Type1Border = new SolidColorBrush(Colors.LightBlue);
                Country1Border = new SolidColorBrush(Colors.White);
                Type2Border = new SolidColorBrush(Colors.LightBlue);
                Country2Border = new SolidColorBrush(Colors.White);
                Type3Border = new SolidColorBrush(Colors.LightBlue);
                Country3Border = new SolidColorBrush(Colors.White);
                // Neither call is awaited. PatNo and the contact types arrive later, and
                // GetPersonNo depends on SelectedClinic being set above.
                GetPersonNo();
                LoadContactTypes(person);
            }
            else
            {
                // Edit branch: Person is the object that was passed in, so the setters below write
                // into that same instance.
                Person = person;
                PatNo = Person.PersonNo;
                FirstName = person.FirstName;
                LastName = person.LastName;
                // The image load is started here and finishes in the background. It then switches
                // the image visibilities.
                LoadPatientImageAsync();
                ObjectCopyManager.CopyProperties(person, Person);
                IsPatient = Person.IsPatient;
                // An IdGender that matches none of the three constants leaves all gender flags
                // false.
                if (Person.IdGender == (int)Library.Constants.Gender.Male)
                {
                    IsMale = true;
                }
                else if (Person.IdGender == (int)Library.Constants.Gender.Female) { IsFemale = true; }
                else if (Person.IdGender == (int)Library.Constants.Gender.Divers) { IsDiverse = true; }
                
                SelectedClinic = Clinics.Where(c => c.IdClinic == Person.IdClinic).FirstOrDefault();
                SelectedSalutation = SharedData.Salutations.Where(s => s.IdSalutation == Person.IdSalutation).FirstOrDefault();
                // The language comes from the person's stored IdLanguage, and from the selected
                // clinic only when no stored language matches.
                SelectedLanguage = SharedData.Languages.Where(l => l.IdLanguage == Person.IdLanguage).FirstOrDefault() ?? SharedData.Languages.Where(l => l.IdLanguage == SharedData.SelectedClinic.IdLanugage).FirstOrDefault();
                SelectedCountry = SharedData.Countries.Where(c => c.IdCountry == Person.IdCountry).FirstOrDefault();
                // Reassigning the stored country runs the Country setter, which starts loading
                // that country's postal codes.
                Country = Person.IdCountry;
                // _data1Loaded is still false at this point, so assigning Place keeps the stored
                // City instead of looking it up again.
                Place = Person.PLC;
                // The stored birthday is formatted as dd.MM.yyyy, ten characters long, so the
                // BirthdayString setter parses it and derives IsChild.
                BirthdayString = Person.Birthday != null ? Person.Birthday.Value.ToString("dd.MM.yyyy") : null;  
                // Null phones become empty strings so that the later Trim calls and comparisons
                // are well defined.
                Phone1 = Person.Phone1 != null ? Person.Phone1 : "";
                Phone2 = Person.Phone2 != null ? Person.Phone2 : "";
                Phone3 = Person.Phone3 != null ? Person.Phone3 : "";
                // A stored prefix is kept only when its phone is non-blank. Otherwise row one gets
                // the Switzerland prefix and rows two and three get an empty string.
                PrefixPhone1 = Person.Phone1 != null && Person.Phone1.Trim() != "" ? Person.PrefixPhone1 : SharedData.Countries.GetSwitzerland().PhonePrefix;
                PrefixPhone2 = Person.Phone2 != null && Person.Phone2.Trim() != "" ? Person.PrefixPhone2 : "";
                PrefixPhone3 = Person.Phone3 != null && Person.Phone3.Trim() != "" ? Person.PrefixPhone3 : "";
                if(Person.AHVNumber != null && Person.AHVNumber!="")
                {
                    Ahv2 = Person.AHVNumber;
                }
                // With the phones already filled above, the stored remark texts are matched
                // against the translated contact types.
                LoadContactTypes(person);
                // Validation is switched on only after every field is filled, and the three checks
                // are run once so the borders reflect the loaded values.
                Validation = true;
                IsFirstValid();
                IsSecondValid();
                IsThirdValid();
            }
            // From now on, changing Place looks up the city.
            _data1Loaded = true;
           
        }

        /// <summary>
        /// A blank phone resets both borders of the row to their valid colors. Otherwise a missing
        /// label turns the type border red and a missing prefix turns the country border red.
        /// Example: a phone number with an empty label and a non-empty prefix gives a Red
        /// Type1Border, so IsType1BorderRed is true, and a White Country1Border.
        /// </summary>
        private void IsFirstValid()
        {
            if (Phone1 != null && Phone1.Trim() != "")
            {
                if (MobileText1 == null || MobileText1.Trim() == "")
                {
                    Type1Border = new SolidColorBrush(Colors.Red);
                }else
                {
                    Type1Border = new SolidColorBrush(Colors.LightBlue);
                }
                if(PrefixPhone1 == null || PrefixPhone1.Trim() == "")
                {
                    Country1Border = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    Country1Border = new SolidColorBrush(Colors.White);
                }

            }else
            {
                Type1Border = new SolidColorBrush(Colors.LightBlue);
                Country1Border = new SolidColorBrush(Colors.White);
            }
               
        }
        /// <summary>
        /// Same rule as IsFirstValid, applied to the second phone row.
        /// </summary>
        private void IsSecondValid()
        {
            if (Phone2 != null && Phone2.Trim() != "")
            {
                if (MobileText2 == null || MobileText2.Trim() == "")
                {
                    Type2Border = new SolidColorBrush(Colors.Red);
                }else
                {
                    Type2Border = new SolidColorBrush(Colors.LightBlue);
                }
                if (PrefixPhone2 == null || PrefixPhone2.Trim() == "")
                {
                    Country2Border = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    Country2Border = new SolidColorBrush(Colors.White);
                }

            }else
            {
                Type2Border = new SolidColorBrush(Colors.LightBlue);
                Country2Border = new SolidColorBrush(Colors.White);
            }
        }
        /// <summary>
        /// Same rule as IsFirstValid, applied to the third phone row.
        /// </summary>
        private void IsThirdValid()
        {
            if (Phone3 != null && Phone3.Trim() != "")
            {
                if (MobileText3 == null || MobileText3.Trim() == "")
                {
                    Type3Border = new SolidColorBrush(Colors.Red);
                }else
                {
                    Type3Border = new SolidColorBrush(Colors.LightBlue);
                }
                if (PrefixPhone3 == null || PrefixPhone3.Trim() == "")
                {
                    Country3Border = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    Country3Border = new SolidColorBrush(Colors.White);
                }

            }
            else
            {
                Type3Border = new SolidColorBrush(Colors.LightBlue);
                Country3Border = new SolidColorBrush(Colors.White);
            }
        }

        /// <summary>
        /// Only Person is replaced. The separate bound fields such as FirstName, Phone1 or
        /// BirthdayString keep their current values.
        /// </summary>
        private void SharedData_ReloadPerson(List<Person> people, Person person)
        {
            if (Person.IdPerson == person.IdPerson)
            {
                Person = person;
            }
        }

        /// <summary>
        /// Matches ContactName against ContactTypes after trimming both sides. When there is no
        /// match, a new type with the trimmed name is returned, and it is added to ContactTypes
        /// only if that name is non-empty. Without a name or a non-blank phone, the first row gets
        /// the first type and the other rows get null. Example: " Work " matches a stored "Work"
        /// and returns that entry.
        /// </summary>
        private ContactType FindContact(string ContactName, string phone, bool isItFirst)
        {
            if (ContactName!=null && phone != null && phone.Trim() != "")
            {
                var contact = ContactTypes.Where(c => c.Name.Trim() == ContactName.Trim()).FirstOrDefault();
                if (contact == null)
                {
                   ContactType ContactType = new ContactType();
                    ContactType.Name = ContactName.Trim();
                    if (!ContactType.Name.Equals(""))
                    {
                        ContactTypes.Add(ContactType);
                    } 
                    return ContactType;
                }
                return contact;
            }
            if (isItFirst)
            {
                return ContactTypes.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// On failure the error is reported and PatNo keeps its previous value.
        /// </summary>
        private async Task GetPersonNo()
        {
            try
            {
                PatNo = await _endpointFactory.PersonEndpoint.GetNextPersonNo(SelectedClinic.IdCompany);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error geting next patient No");
            }
        }
        /// <summary>
        /// Replaces ContactTypes with the list translated into SelectedLanguage. For a new record
        /// only the first row gets the first type. For a stored person each row is matched through
        /// FindContact using Person's remark texts and the current phone values.
        /// </summary>
        private async Task LoadContactTypes(Person? person)
        {
            try
            {
                ContactTypes = await _endpointFactory.PersonContactEndPoint.GetContactTypesTranslated(SelectedLanguage.IdLanguage);
                if (person == null)
                {
                    SelectedContact1 = ContactTypes.FirstOrDefault();
                    return;
                }
                SelectedContact1 = FindContact(Person.RemarksPhone1, Phone1, true);
                SelectedContact2 = FindContact(Person.RemarksPhone2, Phone2, false);
                SelectedContact3 = FindContact(Person.RemarksPhone3, Phone3, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error loading contact types");
            }
        }
        /// <summary>
        /// A null result shows the placeholder; otherwise the stored image area is shown. Any
        /// exception is caught with no message, leaving the visibilities unchanged.
        /// </summary>
        private async Task LoadPatientImageAsync()
        {
            try
            {
                PersonImage = await ImageManager.GetImageForPatientAsync(Person, _endpointFactory);

                if (PersonImage == null)
                {
                    ImageNotExistingVisibility = Visibility.Visible;
                    ImageExistingVisibility = Visibility.Collapsed;
                    PersonImageExistingVisibility = Visibility.Collapsed;
                }
                else { PersonImageExistingVisibility = Visibility.Visible;
                    ImageNotExistingVisibility = Visibility.Collapsed;
                    ImageExistingVisibility = Visibility.Collapsed;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Copies the toggle's value into Person straight away and recomputes Multi, because Multi
        /// depends on IsPatient.
        /// </summary>
        public void TogglePressed()
        {
            Person.IsPatient = IsPatient;
            MultiBinding();
        }

       
        /// <summary>
        /// Returns -1 whenever the text cannot be parsed. The culture-dependent TryParse acts as a
        /// gate; then eight- and ten-character text is parsed exactly as dd.MM.yy or dd.MM.yyyy
        /// with the invariant culture. A FormatException from that exact parse leaves the result at
        /// -1. Example: years differ by 15, birth month 8 and current month 3 give 15 - 1 = 14.
        /// </summary>
        public int GetAge()
        {
            int age = -1;
            try
            {
                if (DateTime.TryParse(BirthdayString, out DateTime birthdate))
                {
                    DateTime normalizedBirthDay = birthdate;
                    if (BirthdayString.Length == 8)
                    {
                        normalizedBirthDay = DateTime.ParseExact(BirthdayString, "dd.MM.yy", CultureInfo.InvariantCulture);
                    }
                    else if (BirthdayString.Length == 10) { normalizedBirthDay = DateTime.ParseExact(BirthdayString, "dd.MM.yyyy", CultureInfo.InvariantCulture); }
                    DateTime today = DateTime.Now;
                    age = today.Year - normalizedBirthDay.Year;
                    if (today.Month < normalizedBirthDay.Month || (today.Month == normalizedBirthDay.Month && today.Day < normalizedBirthDay.Day))
                    {
                        age--;
                    }
                }
            }
            catch (FormatException ex)
            {
                Console.WriteLine("Error while parsing the date: " + ex.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);
            }

            return age;
        }

        /// <summary>
        /// True only when both IsChild and IsPatient are true.
        /// </summary>
        public void MultiBinding()
        {
            Multi = IsChild && IsPatient ? true : false;
        }

        /// <summary>
        /// Person.City is overwritten only when FindCity returns a match for Place in the loaded
        /// PostalCodes.
        /// </summary>
        public void SetCity()
        {
            var result = CommonStaticMethods.FindCity(Place, PostalCodes);
            if(result != null)
            {
                Person.City = result.City;
            }
        }

        /// <summary>
        /// Reads Person.IdCountry, which the Country setter writes just before it calls this
        /// method.
        /// </summary>
        public async Task UpdatePostalCodes()
        {
            PostalCodes = await _endpointFactory.RegionEndpoint.GetPLCForCountry(Person.IdCountry);
        }
        /// <summary>
        /// IsDarkMode stays true while the modal capture dialog is open. A picked image is applied
        /// only when the dialog returns true with a non-empty file name; it switches the view to
        /// the new-image area and is uploaded on save. A camera failure is shown as a warning, and
        /// finally always clears dark mode.
        /// </summary>
        public void OpenCaptureImageView()
        {
            try
            {
                IsDarkMode = true;
                var view = new CaptureImageView();
                var vm = new CaptureImageViewModel(_endpointFactory);
                ViewModelBinder.Bind(vm, view, null);
                var result = view.ShowDialog();

                if (result == true && vm.FileName != string.Empty)
                {
                    ImageNotExistingVisibility = Visibility.Collapsed;
                    ImageExistingVisibility = Visibility.Visible;
                    PersonImageExistingVisibility = Visibility.Collapsed;
                    ImageSource = vm.FileName;
                }
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                DisplayInfoHelper.ShowShortInfoMessage(Resources.cameraNotAvailable, true, InfoType.Warning);
            }
            finally
            {
                IsDarkMode = false;
            }
        }
        /// <summary>
        /// Limits the dialog to jpg and png files. Choosing a file only shows it and records its
        /// path; nothing is uploaded until the save.
        /// </summary>
        public void OpenFileBrowser()
        {
            IsDarkMode = true;
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Image files (*.jpg, *.png) | *.jpg; *.png";
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ImageNotExistingVisibility = Visibility.Collapsed;
                ImageExistingVisibility = Visibility.Visible;
                PersonImageExistingVisibility = Visibility.Collapsed;
                ImageSource = fileDialog.FileName;
            }
            IsDarkMode = false;
        }

        /// <summary>
        /// Closes without a dialog result. SaveNewPatient closes with true instead.
        /// </summary>
        public void Close()
        {
            TryCloseAsync();
        }

        /// <summary>
        /// Runs only once Person has an IdPerson, which the insert returns. The file bytes are read
        /// from the path and sent as a profile-category document titled with the name and the
        /// current short date.
        /// </summary>
        public async Task UploadPersonImageAsync(string path)
        {
            if (Person != null && !string.IsNullOrEmpty(Person.IdPerson))
            {
                byte[] bytes = File.ReadAllBytes(path);
                Document doc = new()
                {
                    Title = $"{Person.FirstName} {Person.LastName} {DateTime.Now.ToShortDateString()}",
                    IdPerson = Person.IdPerson,
                    IdDocumentCategory = (int)Enums.DocumentCategory.PatientProfile,
                    FileBytes = bytes,
                    Extension = "png",
                    EntryDate = DateTime.Now,
                    FileName = "filled on server",
                    IdClinic = Person.IdClinic,
                };
              
                await _endpointFactory.DocumentEndpoint.UploadDocument(doc);
            }

        }
        /// <summary>
        /// The button is disabled first and is enabled again when the save fails. A patient without
        /// a parseable birthday throws, and the error is reported.
        /// </summary>
        public async void SaveNewPatient(object src)
        {
            // src has to be the invoking Button, because it is cast without a check before the
            // first step. The catch block re-enables it only after a type test.
            try
            {
                (src as Button).IsEnabled = false;
                Person.IdClinic = SelectedClinic.IdClinic;
                Person.IdSalutation = SelectedSalutation?.IdSalutation;
                Person.FirstName = FirstName;
                Person.LastName = LastName;
                Person.IdLanguage = SelectedLanguage.IdLanguage;
                Person.IdCompany = SelectedClinic.IdCompany;
                Person.EntryDate = DateTime.Now;
                // The first true flag decides, in the order male, female, diverse. With none set,
                // IdGender becomes null.
                Person.IdGender = IsMale == true ? (int)Library.Constants.Gender.Male : IsFemale == true ? (int)Library.Constants.Gender.Female : IsDiverse == true ? (int)Library.Constants.Gender.Divers : null;
                Person.IsPatient = IsPatient;
                Person.PersonNo = PatNo;
                // For non-patients an unparseable birthday simply saves as null; only patients are
                // rejected.
                Person.Birthday = DateManager.ParseDate(BirthdayString);
                if (IsPatient)
                {
                    if (!Person.Birthday.HasValue)
                    {
                        throw new Exception("Invalid date format. Please enter a valid date.");
                    }
                }
    
                // Phones are trimmed, and null becomes an empty string.
                Person.Phone1 = Phone1 != null ? Phone1.Trim() : "";
                Person.Phone2 = Phone2 != null ? Phone2.Trim() : "";
                Person.Phone3 = Phone3 != null ? Phone3.Trim() : "";
                // A label is stored only for a non-blank phone, mapped through SaveConstactType to
                // the matching contact type name.
                Person.RemarksPhone1 = Person.Phone1 != null && Person.Phone1.Trim() != "" ? SaveConstactType(MobileText1) : null;
                Person.RemarksPhone2 = Person.Phone2 != null && Person.Phone2.Trim() != "" ? SaveConstactType(MobileText2) : null;
                Person.RemarksPhone3 = Person.Phone3 != null && Person.Phone3.Trim() != "" ? SaveConstactType(MobileText3) : null;
                // Prefixes of blank phones are cleared, the reverse of the loading rule in the
                // constructor.
                Person.PrefixPhone1 = Person.Phone1 != null && Person.Phone1.Trim() != "" ? PrefixPhone1 : "";
                Person.PrefixPhone2 = Person.Phone2 != null && Person.Phone2.Trim() != "" ? PrefixPhone2 : "";
                Person.PrefixPhone3 = Person.Phone3 != null && Person.Phone3.Trim() != "" ? PrefixPhone3 : "";
                // Any length other than 22 clears the stored number.
                if (Ahv2 != null && Ahv2.Length == 22)
                {
                    Person.AHVNumber = Ahv2;
                }else
                {
                    Person.AHVNumber = "";
                }
              
                // The save is awaited. The dialog closes only once the person is saved, and save
                // errors are reported from SaveNewPatientAsync.
                await SaveNewPatientAsync();
                if (_lastSaveSucceeded)
                {
                    TryCloseAsync(true);
                }
                else
                {
                    (src as Button).IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error on saving Patient.");
                if (src is Button button)
                {
                    button.IsEnabled = true;
                }
            }
          
        }

        /// <summary>
        /// Returns the stored Name of the first ContactTypes entry whose trimmed name equals the
        /// trimmed text. Otherwise it returns the text untouched, and null becomes an empty string.
        /// Example: "Work " with a stored "Work" yields "Work"; "Other" with no match yields
        /// "Other".
        /// </summary>
        private string SaveConstactType(string selectedPhone)
        {
            if (selectedPhone != null)
            {
                var selected = ContactTypes.Where(c => c.Name.Trim() == selectedPhone.Trim()).FirstOrDefault();
                if (selected == null)
                {
                    return selectedPhone;
                }
                else
                {
                    return selected.Name;
                }
            }
            return "";
        }
        /// <summary>
        /// The mode chooses between insert and update, and Person is replaced by the returned
        /// object so its IdPerson is available for the upload. The success flag is set before the
        /// image upload, so an upload failure still counts as saved: it reports an error and skips
        /// the success message.
        /// </summary>
        public async Task SaveNewPatientAsync()
        {
            _lastSaveSucceeded = false;
            try
            {
                if (mode == Mode.New)
                {
                    Person = await _endpointFactory.PersonEndpoint.InsertPerson(Person);
                }
                else
                {
                    Person = await _endpointFactory.PersonEndpoint.UpdatePerson(Person);
                }
                _lastSaveSucceeded = true;
                if (ImageSource != null)
                {
                    await UploadPersonImageAsync(ImageSource);
                }
                DisplayInfoHelper.ShowShortInfoMessage(Resources.patientSaved, true, InfoType.Success);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error on saving Patient.");
            }
        }
        /// <summary>
        /// Looks up the editable TextBox inside the ComboBox template by its part name. When it
        /// holds text, the caret is moved to the end and the selection is cleared. Any failure
        /// opens the error view.
        /// </summary>
        public void UnselectText(object sender, EventArgs args)
        {
            try
            {
                var textbox = ((sender as ComboBox).Template.FindName("PART_EditableTextBox", (sender as ComboBox))) as TextBox;
                if (!string.IsNullOrEmpty(textbox.Text))
                {
                    textbox.SelectionStart = (sender as ComboBox).Text.Length;
                    textbox.SelectionLength = 0;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Loads the postal codes of SelectedCountry and shows the pick dialog. A choice writes
        /// both PLC and City into Person, and assigning Person to itself raises its change
        /// notification so bindings on its members refresh. Errors from the endpoint are not caught
        /// here, but dark mode is always cleared.
        /// </summary>
        public async Task OpenSelectPLCVIew()
        {
            IsDarkMode = true;
            try
            {
                var postalCodes = await _endpointFactory.RegionEndpoint.GetPLCForCountry(SelectedCountry.IdCountry);
                var view = new SelectPLCView();
                var vm = new SelectPLCViewModel(postalCodes);
                ViewModelBinder.Bind(vm, view, null);
                var result = view.ShowDialog();
                if(result == true && vm.PLC != null)
                {
                    Person.PLC = vm.PLC.PLC;
                    Person.City = vm.PLC.City;
                    Person = Person;
                }
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        /// <summary>
        /// Puts keyboard focus into the text box as soon as it loads.
        /// </summary>
        public void TextBoxLoaded(object sender, EventArgs args)
        {
            (sender as TextBox).Focus();
        }

        /// <summary>
        /// The pattern matches any character other than a dot, a digit or a slash, so text is
        /// allowed only when it contains none of them. Example: "12.3" is allowed, "1a" is not.
        /// </summary>
        private bool IsTextAllowed(string text)
        {
            Regex regex = new Regex("[^.0-9/]+");
            return !regex.IsMatch(text);
        }
        /// <summary>
        /// Marking the event handled stops the typed characters from reaching the date box.
        /// </summary>
        public void DatePicker_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        public void OpenCalendar()
        {
            IsCalendarOpen = !IsCalendarOpen;
        }
        /// <summary>
        /// Closes the popup and writes the picked date as dd.MM.yyyy, so the BirthdayString setter
        /// handles it as a ten-character value. CalendarDateOn must already be captured by
        /// CalendarLoaded.
        /// </summary>
        public async void SelectedDatesChanged()
        {
            IsCalendarOpen = false;
            BirthdayString = CalendarDateOn.SelectedDate?.ToString("dd.MM.yyyy");
        }
        /// <summary>
        /// Keeps the Calendar control so that SelectedDatesChanged can read its selected date.
        /// </summary>
        public void CalendarLoaded(object sender, EventArgs args)
        {
            CalendarDateOn = sender as Calendar;
        }
        /// <summary>
        /// Sets the birthday to today, which parses with age 0 and so marks the person as a child.
        /// </summary>
        public void ResetCalendar()
        {
            BirthdayString = DateTime.Today.ToString("dd.MM.yyyy");
            IsCalendarOpen = false;
        }
        /// <summary>
        /// New leads to InsertPerson and Edit leads to UpdatePerson in SaveNewPatientAsync.
        /// </summary>
        public enum Mode
        {
            New,
            Edit
        }

        public bool IsPatient
        {
            get { return _isPatient; }
            set
            {
                _isPatient = value;
                // A non-patient never needs a birthday, so its border is forced to the valid
                // color. IsGenderSelected also depends on this flag, so its change is raised as
                // well.
                if (!_isPatient)
                {
                    BirthdayBorder = new SolidColorBrush(Colors.LightBlue);
                }
                NotifyOfPropertyChange(() => IsPatient);
                NotifyOfPropertyChange(() => IsGenderSelected);
            }
        }
        public bool IsChild
        {
            get { return _isChild; }
            set
            {
                _isChild = value;
                NotifyOfPropertyChange(() => IsChild);
            }
        }
        public bool Multi
        {
            get { return _multi; }
            set
            {
                _multi = value;
                NotifyOfPropertyChange(() => Multi);
            }
        }

        private bool _isBorderRed;
        public bool IsBorderRed
        {
            get => _isBorderRed;
            set
            {
                _isBorderRed = value;
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }
        /// <summary>
        /// Empty text clears IsChild and turns the border red. With eight or ten characters,
        /// TryParse decides between LightBlue and Red, and IsChild is true for an age from 0 to 17.
        /// Fewer than eight characters, or exactly nine, means not a child and a red border. Eleven
        /// or more characters change neither. A non-patient always ends with LightBlue, and Multi
        /// is recomputed at the end.
        /// </summary>
        public string BirthdayString
        {
            get { return _birthdayString; }
            set
            {
                _birthdayString = value;
                if (_birthdayString.IsNullOrEmpty())
                {
                    IsChild = false;
                    BirthdayBorder = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    if ((_birthdayString.IsNullOrEmpty() == false && _birthdayString.Length == 8) ||
                        (_birthdayString.IsNullOrEmpty() == false && _birthdayString.Length == 10))
                    {
                        DateTime dateValue;
                        if (DateTime.TryParse(BirthdayString, out dateValue))
                        {
                            BirthdayBorder = new SolidColorBrush(Colors.LightBlue);
                        }
                        else
                        {
                            BirthdayBorder = new SolidColorBrush(Colors.Red);
                        }
                        // GetAge returns -1 for unparseable text, which counts as not a child
                        // here. A ten-character value that parses to an age of 9 sets IsChild, and
                        // for a patient Multi as well.
                        IsChild = GetAge() >= 18 || GetAge() < 0 ? false : true;

                    }
                    else if (_birthdayString != null && (_birthdayString.Length < 8 || _birthdayString.Length == 9))
                    {
                        IsChild = false;
                        BirthdayBorder = new SolidColorBrush(Colors.Red);
                    }
                }
                if (IsPatient == false)
                {
                    BirthdayBorder = new SolidColorBrush(Colors.LightBlue);
                }
                MultiBinding();
                NotifyOfPropertyChange(() => BirthdayString);
            }
        }
        /// <summary>
        /// Setting true while another flag is set clears both other flags. Setting false clears
        /// only this flag, which can leave no gender selected.
        /// </summary>
        public bool IsMale
        {
            get { return _isMale; }
            set
            {
                _isMale = value;
                if (value && (_isFemale == true || _isDiverse == true))
                {
                    _isFemale = !_isMale;
                    _isDiverse = !_isMale;
                    NotifyOfPropertyChange(() => IsFemale);
                    NotifyOfPropertyChange(() => IsDiverse);
                }
                NotifyOfPropertyChange(() => IsMale);
                NotifyOfPropertyChange(() => IsGenderSelected);
            }
        }
        /// <summary>
        /// Same exclusive rule as IsMale, applied to the female flag.
        /// </summary>
        public bool IsFemale
        {
            get { return _isFemale; }
            set
            {
                _isFemale = value;
                if (value && (_isMale == true || _isDiverse == true))
                {
                    _isMale = !_isFemale;
                    _isDiverse = !_isFemale;
                    NotifyOfPropertyChange(() => IsDiverse);
                    NotifyOfPropertyChange(() => IsMale);
                }
                NotifyOfPropertyChange(() => IsFemale);
                NotifyOfPropertyChange(() => IsGenderSelected);
            }
        }
        /// <summary>
        /// Same exclusive rule as IsMale, applied to the diverse flag.
        /// </summary>
        public bool IsDiverse
        {
            get { return _isDiverse; }
            set
            {
                _isDiverse = value;
                if (value && (_isMale == true || _isFemale == true))
                {
                    _isMale = !_isDiverse;
                    _isFemale = !_isDiverse;
                    NotifyOfPropertyChange(() => IsMale);
                    NotifyOfPropertyChange(() => IsFemale);
                }

                NotifyOfPropertyChange(() => IsDiverse);
                NotifyOfPropertyChange(() => IsGenderSelected);
            }
        }

        /// <summary>
        /// A non-patient always counts as having a gender selected; a patient needs one of the
        /// three flags.
        /// </summary>
        public bool IsGenderSelected
        {
            get
            {
                return IsPatient == false || IsMale == true || IsFemale == true || IsDiverse == true ? true : false;

            }
        }
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                NotifyOfPropertyChange(() => Active);
            }
        }

        private bool _isDarkMode;
        /// <summary>
        /// Switched on around the modal camera, file and postal-code dialogs, and back off when
        /// they close.
        /// </summary>
        public bool IsDarkMode
        {
            get => _isDarkMode;
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }
        public string ImageSource
        {
            get { return _imageSource; }
            set { _imageSource = value;
                NotifyOfPropertyChange(() => ImageSource);
            }
        }
        /// <summary>
        /// The setter writes Person.IdCountry and starts reloading postal codes without awaiting
        /// them, so Person must not be null when it runs.
        /// </summary>
        public string Country
        {
            get { return _country; }
            set { 
                _country = value;
                Person.IdCountry = value;
                UpdatePostalCodes();
                NotifyOfPropertyChange(() => Country);
            }
        }

        public List<PostalCode> PostalCodes
        {
            get { return _postalCodes; }
            set { 
                _postalCodes = value;
                NotifyOfPropertyChange(() => PostalCodes);
            }
        }

        public Visibility ImageNotExistingVisibility
        {
            get { return _imageNotExistingVisibility; }
            set {
                _imageNotExistingVisibility = value;
                NotifyOfPropertyChange(() => ImageNotExistingVisibility);
            }
        }
        public Visibility ImageExistingVisibility
        {
            get { return _imageExistingVisibility; }
            set {
                _imageExistingVisibility = value;
                NotifyOfPropertyChange(() => ImageExistingVisibility);
            }
        }

        public Visibility PersonImageExistingVisibility
        {
            get { return _personImageExistingVisibility; }
            set {
                _personImageExistingVisibility = value;
                NotifyOfPropertyChange(() => PersonImageExistingVisibility);
            }
        }


        public bool IsCalendarOpen
        {
            get { return _IsCalendarOpen;}
            set { 
                _IsCalendarOpen = value;
                NotifyOfPropertyChange(() => IsCalendarOpen);
            }
        }
        public Calendar CalendarDateOn
        {
            get { return _CalendarDateOn; }
            set
            {
                _CalendarDateOn = value;
                NotifyOfPropertyChange(() => CalendarDateOn);
            }
        }

        private string _firstName;
        private string _lastName;

        /// <summary>
        /// Changing either name also raises Person and CombinedNameLength, because the indexer
        /// checks the combined length.
        /// </summary>
        public string FirstName
        {
            get => _firstName;
            set
            {
                _firstName = value;
                NotifyOfPropertyChange(() => FirstName);
                NotifyOfPropertyChange(() => Person);
                NotifyOfPropertyChange(() => CombinedNameLength);
            }
        }
        public string LastName
        {
            get => _lastName;
            set
            {
                _lastName = value;
                NotifyOfPropertyChange(() => LastName);
                NotifyOfPropertyChange(() => Person);
                NotifyOfPropertyChange(() => CombinedNameLength);
            }
        }
        /// <summary>
        /// Writes Person.PLC straight away. The city lookup runs only after the constructor has
        /// finished.
        /// </summary>
        public string Place
        {
            get { return _place; }
            set
            {
                _place = value;
                Person.PLC = value;
                if (_data1Loaded)
                {
                    SetCity();
                }
                NotifyOfPropertyChange(() => Place);
            }
        }

        /// <summary>
        /// A null name counts as zero characters.
        /// </summary>
        public int CombinedNameLength =>
       (FirstName?.Length ?? 0) + (LastName?.Length ?? 0);

        /// <summary>
        /// No object-level error is reported; validation happens per property in the indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Checks are tried in order: blank, then the name's own length or a combined length over
        /// 50, then a combined length of 49 or more. Example: 30 and 20 characters make a combined
        /// length of 50, which passes the second check and hits the third, so a warning pops up and
        /// the resource message is returned. With 30 and 21 characters the second check returns the
        /// length message.
        /// </summary>
        public string this[string columnName]
        {
            

            get
            {
                switch (columnName)
                {
                    case nameof(FirstName):
                        if (string.IsNullOrWhiteSpace(FirstName))
                            return "First name cannot be empty.";
                        else if (FirstName.Length < 1 || FirstName.Length > 49 || CombinedNameLength > 50)
                            return "First name must be between 1 and 49 characters.";
                        else if (CombinedNameLength < 1 || CombinedNameLength >= 49)
                        {
                            // The warning message appears every time this branch is reached during
                            // validation, as well as the error text being returned.
                            DisplayInfoHelper.ShowShortInfoMessage(Resources.firstNameAndLastName50Characters, true, InfoType.Warning);
                            return Resources.combinedNameBetween1And50Character;
                        }
                        return null;
                    // Same rules as FirstName, applied to the last name.
                    case nameof(LastName):
                        if (string.IsNullOrWhiteSpace(LastName))
                            return "Last name cannot be empty.";
                        else if (LastName.Length < 1 || LastName.Length > 49 || CombinedNameLength > 50)
                            return "Last name must be between 1 and 49 characters.";
                        else if (CombinedNameLength < 1 || CombinedNameLength >= 49)
                        {
                            DisplayInfoHelper.ShowShortInfoMessage(Resources.firstNameAndLastName50Characters, true, InfoType.Warning);
                            return Resources.combinedNameBetween1And50Character;
                        }
                        return null;
                    // No other property reports an error.
                    default:
                        return null;
                }
            }
        }
    }
}
