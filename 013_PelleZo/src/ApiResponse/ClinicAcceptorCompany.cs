/*
 * Holds one acceptor company linked to a clinic: names, department, address, country, contact
 * details, active flag and entry date, plus an optional type id and its display name in TypeName.
 */
using System;
namespace PelleZo.ApiResponse
{
    public class ClinicAcceptorCompany
    {
        public string IdClinicAcceptorCompany { get; set; }
        public string Name { get; set; }
        public string ExtraName { get; set; }
        public string Department { get; set; }
        public DateTime EntryDate { get; set; }
        public bool Active { get; set; }
        public string Address { get; set; }
        public string PLC { get; set; }
        public string City { get; set; }
        public string IdCountry { get; set; }
        public string GLN { get; set; }
        public string IdClinic { get; set; }
        public string OldId { get; set; }
        /// <summary>
        /// Null when no type id is set; TypeName is a separate field and is not derived from this
        /// id.
        /// </summary>
        public int? IdAcceptorCompanyType { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string WebSite { get; set; }
        public string TypeName { get; set; }
    }

}
