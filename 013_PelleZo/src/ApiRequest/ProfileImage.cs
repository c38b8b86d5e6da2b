/*
 * A base64 image and its extension, linked through nullable employee, person or company ids.
 */
namespace PelleZo.ApiRequest
{
	public class ProfileImage
	{
		public string ImageBase64 { get; set; }
		public string Extension { get; set; }
		public string? IdEmployee { get; set; }
		public string? IdPerson { get; set; }
		public string? idCompany { get; set; }
	}
}
