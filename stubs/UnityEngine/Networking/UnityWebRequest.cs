// Stand-in for the Unity engine's UnityWebRequest and DownloadHandler (UnityEngine.Networking): real I/O — file://
// URLs and plain paths read the file at once, http(s):// goes through HttpClient on a task; isDone when finished.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        Task m_Task;

        public string url { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isError => isDone && error != null && responseCode == 0;

        public UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        /// <summary>
        /// Stores any name and value, null or empty included, while Unity throws ArgumentException
        /// for a null or empty name or a null value.
        /// </summary>
        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;

        public UnityWebRequestAsyncOperation Send()
        {
            // A second Send only returns another operation for the same request, while Unity
            // throws InvalidOperationException when a request is sent twice.
            if (m_Task == null && !isDone)
            {
                if (WebIO.IsHttp(url))
                    m_Task = Task.Run(SendHttpAsync);
                else
                    ReadFile();
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        void ReadFile()
        {
            try
            {
                downloadHandler.data = File.ReadAllBytes(WebIO.LocalPath(url));
                responseCode = 200;
            }
            catch (Exception e)
            {
                error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Cannot resolve destination host" : e.Message;
            }
            isDone = true;
        }

        async Task SendHttpAsync()
        {
            try
            {
                using var message = new HttpRequestMessage(HttpMethod.Get, url);
                // A GET carries no body, so a content header such as Content-Type is dropped.
                foreach (var header in m_Headers)
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using var cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
                using HttpResponseMessage response = await s_Client.SendAsync(message, cancel.Token);
                responseCode = (long)response.StatusCode;
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
            }
            catch (OperationCanceledException)
            {
                error = "Request timeout";
            }
            catch (Exception e)
            {
                error = e.InnerException?.Message ?? e.Message;
            }
            isDone = true;
        }
    }

    /// <summary>
    /// A custom yield instruction that polls isDone, while Unity's is an AsyncOperation with
    /// progress and a completed event.
    /// </summary>
    public class UnityWebRequestAsyncOperation : CustomYieldInstruction
    {
        readonly UnityWebRequest m_Request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { m_Request = request; }

        public override bool keepWaiting => !m_Request.isDone;
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);
    }

    static class WebIO
    {
        public static bool IsHttp(string url) =>
            url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);

        public static string LocalPath(string url) =>
            url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
    }
}
