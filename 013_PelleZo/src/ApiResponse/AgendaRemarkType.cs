/*
 * Describes an agenda remark type for a clinic, with a name, an integer colour, an active flag and
 * a block-appointments flag.
 */
namespace PelleZo.ApiResponse
{
    public class AgendaRemarkType
    {
        public int IdAgendaRemarkType { get; set; }
        public string Name { get; set; }        
        public int Colour { get; set; }        
        public string IdClinic { get; set; }
        public bool IsActive { get; set; }
        public bool BlockAppointments { get; set; }
    }
}
