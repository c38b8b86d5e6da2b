/*
 * Carries a room with its id, name and the id of its clinic.
 */
namespace PelleZo.ApiResponse
{
    public class Room
    {
        public string IdRoom { get; set; }
        public string Name { get; set; }
        public string IdClinic { get; set; }
    }
}
