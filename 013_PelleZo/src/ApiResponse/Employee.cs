/*
 * Holds an employee's master data: function, company, names, GLN, address, contact details, dates,
 * image and security code. City is the only property that raises PropertyChanged, and it does so
 * only when its value changes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace PelleZo.ApiResponse
{
    public class Employee : INotifyPropertyChanged
    {
        /// <summary>
        /// Marks IdEmployee as the entity key for tooling that reads data annotations.
        /// </summary>
        [Key]
        public string IdEmployee { get; set; }
        public int? IdEmployeeFunction { get; set; }

        public string IdCompany { get; set; }

        public bool Active { get; set; }

        public int? IdSalutation { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string ShortName { get; set; }

        public string GLN { get; set; }

        public string Address { get; set; }

        /// <summary>
        /// A private auto-property that backs City; the City getter and setter read and write it.
        /// </summary>
        private string city { get; set; }
        public string City { 
            get
            {
                return city;
            }
            set
            {
                // Unlike Clinic.City, this setter skips the event when the value is unchanged.
                if (city != value)
                {
                    city = value;
                    OnPropertyChanged("City");
                }
            }
        }

        public string PLC { get; set; }

        public string Email { get; set; }

        public DateTime? EntryDate { get; set; }

        public DateTime? ModificationDate { get; set; }

        public byte[] Image { get; set; }

        public string SecurityCode { get; set; }

        public string Initials { get; set; }
        public string Mobile { get; set; }
        /// <summary>
        /// Salutation and EmployeeFunction hold display texts next to the IdSalutation and
        /// IdEmployeeFunction ids, and nothing here keeps them in step.
        /// </summary>
        public string Salutation { get; set; }

        public string EmployeeFunction { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string IdCountry { get; set; }
    }
}
