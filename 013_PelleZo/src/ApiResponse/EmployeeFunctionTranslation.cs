/*
 * Holds an employee function's name and short name in one language, keyed by a string id.
 */
namespace PelleZo.ApiResponse
{
    public class EmployeeFunctionTranslation
    {
        public string IdEmployeeFunction { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
    }
}
