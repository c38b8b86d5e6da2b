using System;

namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Contract of an employee (practitioner) at a clinic: active period, colour, bank account and
    /// the online appointment (OA) settings.
    /// </summary>
    public class Employee_Clinic
    {
        public string IdEmployee { get; set; }
        public string IdClinic { get; set; }
        public string PractitionerName { get; set; }
        /// <summary>
        /// Null ActiveFrom or NotActiveFrom means no start or end date is set.
        /// </summary>
        public DateTime? ActiveFrom { get; set; }
        public DateTime? NotActiveFrom { get; set; }
        public bool IsActive { get; set; }
        public int Colour { get; set; }
        public int? IdAccountCode { get; set; }
        public bool IsOAActive { get; set; }
        public int OrderNoOA { get; set; }
        public string FunctionOA { get; set; }
        public string DescriptionOA { get; set; }
        public int BlockFirstDaysOA { get; set; }
        public string ImageUrl { get; set; }
    }
}
