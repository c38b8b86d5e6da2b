/*
 * Describes an account by id, number, description, active/passive flag and company id.
 */
namespace PelleZo.ApiResponse
{
    public class Account
    {
        public string IdAccount { get; set; }
        public int No { get; set; }
        public string Description { get; set; }        
        public bool ActivePassive { get; set; }
        public string IdCompany { get; set; }       
    }
}
