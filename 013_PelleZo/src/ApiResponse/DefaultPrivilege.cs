/*
 * Pairs a privilege id with an employee function id.
 */
namespace PelleZo.ApiResponse
{
    public class DefaultPrivilege
    {
        public int IdPrivilege { get; set; }
        public int IdEmployeeFunction { get; set; }
    }
}
