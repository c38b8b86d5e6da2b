namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Dental laboratory of a company; an empty IdLaboratory marks one not yet saved.
    /// </summary>
    public class Laboratory
    {
        public string IdLaboratory { get; set; }
        public string IdCompany { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string GLN { get; set; }
        public bool Active { get; set; }
        public string ContactPerson { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string PLC { get; set; }
        public string City { get; set; }
    }
}
