namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Message category given by a numeric id; IdDataOwner is null for categories without an owner.
    /// </summary>
    public class MessageCategory
    {
        public int IdMessageCategory { get; set; }
        public string Name { get; set; }
        public int? IdDataOwner { get; set; }
    }
}
