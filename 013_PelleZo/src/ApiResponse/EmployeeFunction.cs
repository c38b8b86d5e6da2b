/*
 * Describes an employee function with a name, a priority and a practitioner flag.
 */
namespace PelleZo.ApiResponse
{
    public class EmployeeFunction
    {
        public int IdEmployeeFunction { get; set; }
        public string Name { get; set; }
        public int Priority { get; set; }
        public bool IsPractitioner { get; set; }
    }
}
