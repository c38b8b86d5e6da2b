namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Standard message template per message type and category, in the language asked for.
    /// </summary>
    public class MessageStandardText
    {
    }
}
