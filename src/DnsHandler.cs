using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DnsClient;

namespace XwaInstallerManager
{
    /// <summary>
    /// Resolves the request's host through EndPoint when it is set, for systems whose own DNS
    /// fails to find the list's host.
    /// </summary>
    public class DnsHandler : HttpClientHandler
    {
        public IPEndPoint EndPoint { get; set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (EndPoint != null && request.RequestUri.HostNameType == UriHostNameType.Dns)
            {
                var lookupClient = new LookupClient(EndPoint);
                var response = await lookupClient.QueryAsync(request.RequestUri.Host, QueryType.A, cancellationToken: cancellationToken).ConfigureAwait(false);
                var address = response.Answers.ARecords().FirstOrDefault()?.Address;
                if (address != null)
                {
                    // The request goes to the address found. The Host header keeps the original
                    // name, and the framework checks the server's certificate against that name.
                    request.Headers.Host = request.RequestUri.Authority;
                    request.RequestUri = new UriBuilder(request.RequestUri) { Host = address.ToString() }.Uri;
                }
            }

            // The caller may wait on the result from the UI thread, so no await here returns to it.
            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
