/*
 * Describes a per-clinic category with names, a colour and a fixed flag.
 */
namespace PelleZo.ApiResponse
{
    public class ClinicMHCategory
    {
        public string IdClinicMHCategory { get; set; }
        public string IdClinic { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string Colour { get; set; }
        public bool IsFixed { get; set; }
        /// <summary>
        /// Recomputed on each read: ShortName "A" and Name "B" give "A - B", and a null part reads
        /// as empty text.
        /// </summary>
        public string ShortNameExtended => ShortName + " - " + Name;
    }

}
