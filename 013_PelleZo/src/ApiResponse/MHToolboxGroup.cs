/*
 * Carries a toolbox group from the API: a name, a colour, an integer position and a colour flag.
 * It also holds a list of per-language names that use the same group id string.
 */
using PelleZo.ApiResponse;
using System.Collections.Generic;

namespace PelleZo.ApiResponse
{
    public class MHToolboxGroup
    {
        public string IdMHToolboxGroup { get; set; }
        public string Name { get; set; }
        public string Colour { get; set; }
        public int Position { get; set; }
        public bool UseCoulourInMH { get; set; }
        public List<MHToolboxGroupTranslation> Translations { get; set; }
    }

    public class MHToolboxGroupTranslation
    {
        public string IdMHToolboxGroup { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
    }
}
