/*
 * Ties an employee to a clinic appointment type with a duration, an active flag and an
 * availability flag. It raises PropertyChanged only when NameOA is set, so bound views refresh
 * that name.
 */
using PelleZo.ApiResponse;
using System.ComponentModel;

namespace PelleZo.ApiResponse
{
    public class Practitioner_ClinicAppointmentType : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for NameOA; its setter raises PropertyChanged on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        private string _nameOA;

        public event PropertyChangedEventHandler PropertyChanged;

        public string IdEmployee { get; set; }
        public int Duration { get; set; }
        public bool IsActive { get; set; }
        public string IdClinicAppointmentType { get; set; }
        public string IdClinic { get; set; }
        public bool IsAvailableOA { get; set; }
        public string NameOA { 
            get => _nameOA;
            set
            {
                _nameOA = value;
                OnPropertyChanged(nameof(NameOA));
            }
        }
        /// <summary>
        /// A plain auto-property, so replacing this object raises no change notification.
        /// </summary>
        public ClinicAppointmentType ClinicAppointmentType { get; set; }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
