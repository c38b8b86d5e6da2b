/*
 * Describes a booking case: name, code, description, and two optional pairs of account code and
 * account type ids.
 */
namespace PelleZo.ApiResponse
{
    public class BookingCase
    {
        public int IdBookingCase { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public int? IdAccountCode1 { get; set; }
        public int? IdAccountCode2 { get; set; }
        public string Description { get; set; }
        public int? IdAccountType1 { get; set; }
        public int? IdAccountType2 { get; set; }
    }
}
