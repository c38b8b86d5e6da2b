namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Gender given by a numeric id, named in the language asked for.
    /// </summary>
    public class Gender
    {
        public int IdGender { get; set; }
        public string Name { get; set; }
    }
}
