/*
 * Defines a recall type of a clinic with its name, a dentist flag, and the ids of the SMS, email
 * and letter messages it refers to.
 */
namespace PelleZo.ApiResponse
{
    public class ClinicRecallType
    {
        public string IdClinicRecallType { get; set; }

        public string IdClinic { get; set; }

        public string Name { get; set; }

        public bool IsDentist { get; set; }

        public string IdMessageSMS { get; set; }

        public string IdMessageEmail { get; set; }

        public string IdMessageLetter { get; set; }
    }
}
