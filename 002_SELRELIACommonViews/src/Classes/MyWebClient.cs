/*
 * A WebClient that keeps the final response URI, which differs from the requested address after a
 * redirect, for responses received through the asynchronous GetWebResponse path.
 */
using System;
using System.Net;

// ReSharper disable once CheckNamespace
namespace SELRELIA.CommonViews.Classes
{
    public class MyWebClient : WebClient
    {
        public Uri ResponseUri;

        protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
        {
            var response = base.GetWebResponse(request, result);
            ResponseUri = response.ResponseUri;
            return response;
        }
    }
}
