namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Article catalog (tariff) given by a numeric id; IsMain marks the catalogs offered first.
    /// </summary>
    public class ArticleCatalog
    {
        public int IdArticleCatalog { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
        public bool IsMain { get; set; }
    }
}
