/*
 * Links one privilege to an employee and a clinic, carrying the privilege, practitioner and clinic
 * names as text.
 */
namespace PelleZo.ApiResponse
{
    public class EmployeePrivilege
    {
        public int IdPrivilege { get; set; }
        public string IdEmployee { get; set; }
        public string IdClinic { get; set; }
        public string PrivilegeName { get; set; }
        public string PractitionerName { get; set; }
        public string ClinicName { get; set; }
    }
}
