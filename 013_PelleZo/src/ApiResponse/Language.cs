namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Language given by a numeric id, with its name in the language asked for.
    /// </summary>
    public class Language
    {
        public int IdLanguage { get; set; }
        public string Name { get; set; }
    }
}
