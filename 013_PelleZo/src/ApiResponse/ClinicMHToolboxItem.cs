/*
 * Defines one toolbox button with its text, action text, colour and Position, linked to its group
 * through IdClinicMHTooboxGroup.
 */
namespace PelleZo.ApiResponse
{
    public class ClinicMHToolboxItem
    {
        public string IdClinicMHToolboxItem { get; set; }
        public string IdClinicMHTooboxGroup { get; set; }
        public string ButtonText { get; set; }
        public string ButtonActionText { get; set; }
        public int Position { get; set; }
        public string ButtonColour { get; set; }
    }
}
