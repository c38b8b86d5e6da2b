/*
 * Describes a data owner with a name, a prefix and a default flag.
 */
namespace PelleZo.ApiResponse
{
    public class DataOwner
    {
        public int IdDataOwner { get; set; }
        public string Name { get; set; }
        public string Prefix { get; set; }
        public bool IsDefault { get; set; }
    }
}
