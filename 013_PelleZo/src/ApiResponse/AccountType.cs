/*
 * Describes an account type by numeric id and name.
 */
namespace PelleZo.ApiResponse
{
    public class AccountType
    {
        public int IdAccountType { get; set; }
        public string Name { get; set; }
    }
}
