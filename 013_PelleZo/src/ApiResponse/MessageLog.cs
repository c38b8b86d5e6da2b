using System;

namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Log entry of a message sent to a contact (phone number or address), with its type,
    /// category and whether it was delivered.
    /// </summary>
    public class MessageLog
    {
        public string IdClinic { get; set; }
        public string IdPerson { get; set; }
        public string IdPractitoner { get; set; }
        public int IdMessageType { get; set; }
        public int IdMessageCategory { get; set; }
        public string Contact { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime Date { get; set; }
        public bool Delivered { get; set; }
    }
}
