/*
 * Bundles an optional person and an optional appointment into one object; either may be null and
 * both stay settable.
 */
using PelleZo.ApiResponse;

namespace SELRELIA.Library.Classes
{
    public class GoToAgendaParams
    {
        public GoToAgendaParams(Person? person, Appointment? appointment) 
        {
            Person = person;
            Appointment = appointment;  
        }
        public Person? Person { get; set; }
        public Appointment? Appointment { get; set; }
    }
}
