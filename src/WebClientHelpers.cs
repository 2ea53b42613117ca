/*
 * Fetches text over HTTP with retries, and reports the final error in a dialog instead of
 * throwing. Both DownloadLines overloads lead into DownloadText, which returns null for an empty
 * URL or after every attempt has failed. The line variant turns null or blank text into an empty
 * array.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Windows;
using IOExtensions;
using iNKORE.UI.WPF.Modern.Controls;
using Application = System.Windows.Application;
using MessageBox = iNKORE.UI.WPF.Modern.Controls.MessageBox;

namespace XwaInstallerManager
{
    internal static class WebClientHelpers
    {
        public static string[] DownloadLines(string directoryUrl, string fileName)
        {
            // The directory URL is made absolute before the file name is appended, so the request
            // goes to a full URI. A malformed URL throws UriFormatException here, outside the
            // retry handling.
            return DownloadLines(new Uri(Path.Combine(new Uri(directoryUrl).AbsoluteUri, fileName)).AbsoluteUri);
        }

        public static string[] DownloadLines(string contentUrl)
        {
            var contents = DownloadText(contentUrl);
            if (string.IsNullOrWhiteSpace(contents)) return Array.Empty<string>();
            return contents.GetLines(true);
        }

        public static string DownloadText(string contentUrl)
        {
            if (string.IsNullOrEmpty(contentUrl))
                return null;
            string result = null;
            // A new handler and client are created for each call, and both are disposed before it
            // returns.
            using (var dnsHandler = new DnsHandler())
            using (var httpClient = GlobalSettings.CreateHttpClient(dnsHandler))
            {
                try
                {
                    // attempt the first few downloads without the alternate DNS server
                    for (var i = 1; i <= 6; i++)
                    {
                        try
                        {
                            // Attempts 1 to 3 use the default resolution. From attempt 4 on, the
                            // alternate endpoint is set, and it stays set for attempts 5 and 6.
                            if (i >= 4)
                            {
                                // attempt the last few downloads with the alternate DNS server
                                dnsHandler.EndPoint = GlobalSettings.AlternateEndPoint;
                            }
                            // .Result blocks until the response arrives, and a failure comes out
                            // as an AggregateException that the catch below handles.
                            result = httpClient.GetStringAsync(contentUrl).Result;

                            break;
                        }
                        catch
                        {
                            // After the sixth failure the exception goes to the outer handler.
                            // Each earlier failure waits 100 ms and then retries, so the five
                            // waits add at most 0.5 s.
                            if (i == 6)
                            {
                                throw;
                            }

                            // sleep for 100 ms
                            Thread.Sleep(100);
                        }
                    }
                }
                catch (Exception ex)
                {
                    result = null;
                    // The full exception text is shown so the user can copy it, and the caller
                    // then receives null.
                    MessageBox.Show(Application.Current.MainWindow, ex.ToString(), "Press Ctrl+C to copy this error message", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                return result;
            }
        }
    }
}
