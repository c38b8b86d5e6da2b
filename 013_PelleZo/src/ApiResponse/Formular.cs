namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Printed form (formular) given by a numeric id, named in the language asked for.
    /// </summary>
    public class Formular
    {
        public int IdFormular { get; set; }
        public string Name { get; set; }
    }
}
