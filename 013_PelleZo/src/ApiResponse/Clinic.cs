/*
 * Holds one clinic's master data: address and contact details, identifiers, logos, feature flags,
 * and lists of holidays, rooms and employee links. City is the only property that raises
 * PropertyChanged, so a bound view sees changes to that property alone. Every other property is a
 * plain auto-property.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace PelleZo.ApiResponse
{
    public class Clinic : INotifyPropertyChanged
    {
        /// <summary>
        /// Marks IdClinic as the entity key for tooling that reads data annotations.
        /// </summary>
        [Key]
        public string IdClinic { get; set; }

        public string IdCompany { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Street { get; set; }
        public string PostalCode { get; set; }

        private string _city;
        public string City
        {
            get { return _city; }
            // Raises City on every assignment, even when the new value equals the old one.
            set
            {
                _city = value;
                OnPropertyChanged("City");
            }
        }

        public string Region { get; set; }
        public string GLN { get; set; }
        public string ZSR { get; set; }
        public string MWST { get; set; }
        public string SenderLetterBox { get; set; }
        public string Number { get; set; }
        public int? IdLanugage { get; set; }
        public int? IdRegion { get; set; }
        public string AdditionalDescription { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string AdditionalEmail { get; set; }

        public List<Clinic_Holiday> Holidays { get; set; }

        public List<Room> Rooms { get; set; }

        public List<Employee_Clinic> PractitionerClinics { get; set; }
        public byte[] Logo1 { get; set; }
        public byte[] Logo2 { get; set; }
        public bool IsDHClinic { get; set; }
        public bool IsOAAvailable { get; set; }
        public bool IsVDDSEnabled { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Declared virtual so a subclass can add its own handling; it invokes the event only when
        /// at least one handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
