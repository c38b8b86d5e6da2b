/*
 * Carries a person record: names, address and phone data, contact consent flags, billing and
 * tariff values, and linked employee and person ids. It raises PropertyChanged only when City or
 * IsPatient is set, so bound views refresh for those two. All other properties are plain
 * auto-properties and raise nothing. ToString builds a display label, Clone makes a shallow copy,
 * and GetHashCode(Person) derives a hash from a given person's IdPerson.
 */
using System;
using System.ComponentModel;

namespace PelleZo.ApiResponse
{
    public class Person : INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// The null-forgiving initialiser only silences nullable warnings; the value is still null
        /// at runtime until it is set.
        /// </summary>
        public string IdPerson { get; set; } = null!;
        public string IdCompany { get; set; } = null!;
        public string IdClinic { get; set; } = null!;
        public int PersonNo { get; set; }
        public int? IdSalutation { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime? Birthday { get; set; }
        public string AHVNumber { get; set; }
        public int? IdLanguage { get; set; }
        public bool? Sex { get; set; } //true = male false = female
        public DateTime EntryDate { get; set; }
        public int? IdPatientStatus { get; set; }
        public string Address { get; set; }
        public string PLC { get; set; }

        /// <summary>
        /// Backing field for City, so the setter can store the value and then raise
        /// PropertyChanged.
        /// </summary>
        private string _city;
        public string City
        {
            get { return _city; }
            set
            {
                _city = value;
                // Raises the event on every assignment, even when the new value equals the old
                // one.
                OnPropertyChanged(nameof(City));
            }
        }

        public string Email { get; set; }
        /// <summary>
        /// The consent flags start as true, so a newly created Person allows SMS and email contact
        /// until a caller clears them.
        /// </summary>
        public bool IsSMSAllowedRecall { get; set; } = true;
        public bool IsSMSAllowedAppointment { get; set; } = true;
        public bool IsEmailAllowedRecall { get; set; } = true;
        public bool IsEmailAllowedCE { get; set; } = true;
        public bool IsEmailAllowedPP { get; set; } = true;
        public string IdCountry { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Phone3 { get; set; }
        public string PrefixPhone1 { get; set; }
        public string PrefixPhone2 { get; set; }
        public string PrefixPhone3 { get; set; }
        public string RemarksPhone1 { get; set; }
        public string RemarksPhone2 { get; set; }
        public string RemarksPhone3 { get; set; }
        /// <summary>
        /// A new instance starts with tariff mode 1.
        /// </summary>
        public int IdTariffMode { get; set; } = 1;
        public string Professions { get; set; }
        public string Info { get; set; }
        public byte[] Image { get; set; }
        public string ImageFileName { get; set; }
        /// <summary>
        /// Holds the value behind IsPatient. Because it is a public auto-property, writing it
        /// directly skips the change notification.
        /// </summary>
        public bool _isPatient { get; set; }
        public bool IsPatient 
        {
            get => _isPatient;
            set
            {
                _isPatient = value;
                OnPropertyChanged(nameof(IsPatient));
            }
        }
        public decimal OpenAmount { get; set; }
        public decimal ReservedAmount { get; set; }
        public DateTime? StopReminderUntil { get; set; }
        public byte[] RowVersion { get; set; }

        public string Employer { get; set; }
        public DateTime? LastInvoice { get; set; }
        public int? IdGender { get; set; }
        public decimal? Discount { get; set; }
        public decimal? PointValue { get; set; }
        public int? IdTariffType { get; set; }
        public int? IdCreditCheckStatus { get; set; }
        public DateTime? LastCreditCheckDate { get; set; }
        public string IdEmployeeDentist { get; set; }
        public string IdEmployeeDH { get; set; }
        public string IdPersonGuarantor { get; set; }
        public string IdClinicAcceptorCompany { get; set; }
        public string IdPersonLegalRepresentative { get; set; }
        public string HouseDoctor { get; set; }
        public string TransferFrom { get; set; }
        public string RecommendedFrom { get; set; }
        public string Friends { get; set; }
        public bool IsFactoring { get; set; }
        public DateTime? LastTreatmentDate { get; set; }
        public DateTime? FirstLoginDateOA { get; set; }

        #endregion
        /// <summary>
        /// Example: FirstName "A", LastName "B" and PersonNo 7 give "A B (7)"; a null name shows up
        /// as empty text.
        /// </summary>
        public override string ToString()
        {
            return $"{FirstName} {LastName} ({PersonNo})";
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Image and RowVersion arrays are shared with the
        /// original, and the copy keeps the same PropertyChanged subscribers.
        /// </summary>
        public Person Clone()
        {
            return (Person)this.MemberwiseClone();
        }

        /// <summary>
        /// Hashes the argument's IdPerson, not this instance's, and does not override
        /// object.GetHashCode. A null IdPerson on obj throws NullReferenceException.
        /// </summary>
        public int GetHashCode(Person obj)
        {
            return obj.IdPerson.GetHashCode();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Calls subscribers synchronously; when there are no subscribers, the null-conditional
        /// call does nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
