using System;
using System.Net;

namespace Valberio.Lansatix.Core.Commands.Project
{
    /// <summary>
    /// A WebClient that keeps the address of the last response, so that a download that was
    /// redirected can be named after the file the server really sent.
    /// </summary>
    public class MyWebClient : WebClient
    {
        public Uri ResponseUri { get; private set; }

        protected override WebResponse GetWebResponse(WebRequest request)
        {
            var response = base.GetWebResponse(request);
            ResponseUri = response?.ResponseUri;
            return response;
        }

        protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
        {
            var response = base.GetWebResponse(request, result);
            ResponseUri = response?.ResponseUri;
            return response;
        }
    }
}
