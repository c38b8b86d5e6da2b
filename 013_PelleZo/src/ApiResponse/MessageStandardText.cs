namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Standard message template per message type and category, in the language asked for.
    /// </summary>
    public class MessageStandardText
    {
        public int IdMessageStandardText { get; set; }
        public int IdMessageType { get; set; }
        public int IdMessageCategory { get; set; }
    }
}
