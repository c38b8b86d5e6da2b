/*
 * Defines a named, coloured toolbox group of a clinic, with a Position number and the
 * UseCoulourInMH flag.
 */
namespace PelleZo.ApiResponse
{
    public class ClinicMHToolboxGroup
    {
        public string IdClinicMHToolboxGroup { get; set; }
        public string IdClinic { get; set; }
        public string Name { get; set; }
        public string Colour { get; set; }
        public int Position { get; set; }
        public bool UseCoulourInMH { get; set; }
    }
}
