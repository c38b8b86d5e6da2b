/*
 * Describes a text placeholder token with the column name it maps to, a description, button text
 * and an optional data owner id. It also holds translations of the description and button text for
 * each language id.
 */
namespace PelleZo.ApiResponse
{
    public class TextPlaceHolder
    {
        public int IdTextPlaceHolder { get; set; }
        public int? IdDataOwner { get; set; }
        public string PlaceHolder { get; set; }
        public string ColumnName { get; set; }
        public string Descripton { get; set; }
        public string ButtonText { get; set; }
    }
    public class TextPlaceHolderTranslation
    {
        public int IdTextPlaceHolder { get; set; }
        public int IdLanguage { get; set; }
        public string Descripton { get; set; }
        public string ButtonText { get; set; }
    }
}
