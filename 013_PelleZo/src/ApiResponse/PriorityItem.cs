/*
 * Pairs an integer id with a display name for a priority entry.
 */
namespace PelleZo.ApiResponse
{
    public class PriorityItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
