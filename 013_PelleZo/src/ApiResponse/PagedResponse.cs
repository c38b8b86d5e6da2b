/*
 * Wraps one page of results with its page size, page number and total count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace PelleZo.ApiResponse
{
    public class PagedResponse<TResponse>
    {
        public int PageSize { get; init; }
        public int Page { get; init; }
        public long Total { get; init; }
        /// <summary>
        /// Example: Page 2, PageSize 10 and Total 25 give 25 &gt; 20, so true; with Total 20 it is
        /// false.
        /// </summary>
        public bool HasNextPage => Total > Page * PageSize;

        public IEnumerable<TResponse> Items { get; init; } = Enumerable.Empty<TResponse>();
    }
}
