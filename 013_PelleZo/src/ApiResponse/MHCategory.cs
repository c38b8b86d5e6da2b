namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Medical history category given by a numeric id; Colour is kept as text.
    /// </summary>
    public class MHCategory
    {
        public int IdMHCategory { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string Colour { get; set; }
    }
}
