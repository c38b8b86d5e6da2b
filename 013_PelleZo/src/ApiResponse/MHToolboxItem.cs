/*
 * Carries a toolbox button: its text, colour, action text and integer position, with a reference
 * to its group through the IdMHToolboxGroup string. It also holds per-language translations of
 * both the button text and the action text.
 */
using PelleZo.ApiResponse;
using System.Collections.Generic;

namespace PelleZo.ApiResponse
{
    public class MHToolboxItem
    {
        public string IdMHToolboxItem { get; set; }
        public string IdMHToolboxGroup { get; set; }
        public string ButtonText { get; set; }
        public int Position { get; set; }
        public string ButtonColour { get; set; }
        public string ButtonActionText { get; set; }
        public List<MHToolboxItemTranslation> Translations { get; set; }
    }

    public class MHToolboxItemTranslation
    {
        public string IdMHToolboxItem { get; set; }
        public int IdLanguage { get; set; }
        public string ButtonText { get; set; }
        public string ButtonActionText { get; set; }
    }
}
