/*
 * Describes a default account with an id, a number and a description.
 */
namespace PelleZo.ApiResponse
{
    public class DefaultAccount
    {
        public int IdDefaultAccount { get; set; }
        public int No { get; set; }
        public string Description { get; set; }
    }
}
