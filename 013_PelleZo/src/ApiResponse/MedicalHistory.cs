using System;

namespace PelleZo.ApiResponse
{
    /// <summary>
    /// One medical history entry of a person, optionally tied to a treatment and a tooth.
    /// DateString and Behandler are filled in for display only.
    /// </summary>
    public class MedicalHistory : ICloneable
    {
        public string IdMedicalHistory { get; set; }
        public string IdPerson { get; set; }
        public string IdClinic { get; set; }
        public string IdTreatment { get; set; }
        public string IdEmployee { get; set; }
        public string IdClinicMHCategory { get; set; }
        public DateTime Date { get; set; }
        public string ToothNo { get; set; }
        public string Text { get; set; }
        public ClinicMHCategory MHCategory { get; set; }
        public string DateString { get; set; }
        public string Behandler { get; set; }

        /// <summary>
        /// Shallow copy: MHCategory is shared with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
