/*
 * Describes an account code by its code text and account type, with button and bank flags, an
 * optional article catalog id, a name and a button text.
 */
namespace PelleZo.ApiResponse
{
    public class AccountCode
    {
        public int IdAccountCode { get; set; }
        public string Code { get; set; }
        public int IdAccountType { get; set; }
        public bool IsButton { get; set; }
        public bool IsBank { get; set; }
        public int? IdArticleCatalog { get; set; }     
        public string Name { get; set; }       
        public string ButtonText { get; set; }    
    }

    
}
