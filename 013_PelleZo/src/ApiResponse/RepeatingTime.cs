/*
 * Carries a repeat interval as an integer id and a name, plus translations of that name for each
 * language id.
 */
namespace PelleZo.ApiResponse
{
    public class RepeatingTime
    {
        public int IdRepeatingTime { get; set; }//BIGINT IDENTITY(1,1)
        public string Name { get; set; }//ext Tabelle
    }
    public class RepeatingTimeTranslation
    {
        public string IdRepeatingTime { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
    }
}
