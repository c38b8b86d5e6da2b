/*
 * Holds an agenda remark: a dated time span with text for a clinic, employee and room. It has a
 * block-appointments flag and carries its type.
 */
namespace PelleZo.ApiResponse
{
    public class AgendaRemark
    {
        public string IdAgendaRemark { get; set; }
        public DateTime Date { get; set; }
        public DateTime TimeFrom { get; set; }
        public DateTime TimeTo { get; set; }
        public string Text { get; set; }
        public string IdClinic { get; set; }
        public string IdEmployee { get; set; } 
        public string IdRoom { get; set; }
        public DateTime EntryDate { get; set; }
        public DateTime ModifyDate { get; set; }
        public bool BlockAppointments { get; set; }
        public int IdAgendaRemarkType { get; set; }
        public AgendaRemarkType AgendaRemarkType { get; set; }
        /// <summary>
        /// Returns a shallow copy: value fields are duplicated, but the copy shares the same
        /// AgendaRemarkType instance with the original.
        /// </summary>
        public AgendaRemark Clone()
        {
            return (AgendaRemark)this.MemberwiseClone();
        }

       
    }
}
