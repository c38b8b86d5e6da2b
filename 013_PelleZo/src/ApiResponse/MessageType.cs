namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Message type (1 SMS, 2 e-mail, 3 letter) given by a numeric id.
    /// </summary>
    public class MessageType
    {
        public int IdMessageType { get; set; }
        public string Name { get; set; }
    }
}
