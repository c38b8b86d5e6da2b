namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Dental laboratory of a company; an empty IdLaboratory marks one not yet saved.
    /// </summary>
    public class Laboratory
    {
        public string IdLaboratory { get; set; }
        public string IdCompany { get; set; }
        public string PLC { get; set; }
        public string City { get; set; }
    }
}
