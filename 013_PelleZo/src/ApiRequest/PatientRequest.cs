/*
 * Paged patient search; paging defaults to page 1 with 10 per page, and all properties are set
 * only at initialisation.
 */
namespace PelleZo.ApiRequest
{
	public class PagedRequest
	{
		public int Page { get; init; } = 1;
		public int PageSize { get; init; } = 10;
	}

	public class PatientRequest : PagedRequest
	{
		public string? IdCompany { get; init; }
		public string? Search { get; init; }
	}
}
