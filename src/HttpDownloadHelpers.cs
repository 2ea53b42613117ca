using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace XwaInstallerManager
{
    public static class HttpDownloadHelpers
    {
        /// <summary>
        /// Asks the server for the size alone. 0 means the size is unknown or the request failed.
        /// </summary>
        public static long RetrieveFileLength(string url)
        {
            try
            {
                using (var handler = new HttpClientHandler())
                using (var httpClient = GlobalSettings.CreateHttpClient(handler))
                using (var response = httpClient.SendAsync(new HttpRequestMessage(HttpMethod.Head, url)).Result)
                {
                    return response.IsSuccessStatusCode ? response.Content.Headers.ContentLength ?? 0 : 0;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Streams source into destination and reports the progress as text. A cancel ends it with
        /// TaskCanceledException, since each awaited call is handed the token. The awaits return
        /// to the caller's thread, so progress may update bound properties.
        /// </summary>
        public static async Task DownloadFileAsync(string source, string destination, Action<string> progress, CancellationToken cancellationToken)
        {
            using (var handler = new HttpClientHandler())
            using (var httpClient = GlobalSettings.CreateHttpClient(handler))
            using (var response = await httpClient.GetAsync(source, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                var length = response.Content.Headers.ContentLength ?? 0;
                using (var input = await response.Content.ReadAsStreamAsync())
                using (var output = File.Create(destination))
                {
                    var buffer = new byte[81920];
                    long received = 0;
                    int count;
                    while ((count = await input.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                    {
                        await output.WriteAsync(buffer, 0, count, cancellationToken);
                        received += count;
                        progress(length > 0
                            ? $"{NativeMethods.StrFormatByteSize(received)} of {NativeMethods.StrFormatByteSize(length)} ({received * 100 / length}%)"
                            : NativeMethods.StrFormatByteSize(received));
                    }
                }
            }
        }
    }
}
