// Stand-in for UnityEngine.Networking.UnityWebRequest (GET over HttpClient, 5 s timeout, honours HttpClient.DefaultProxy).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public string text { get; internal set; }
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest m_Request;

        public override bool isDone => m_Request.isDone;
        /// <summary>
        /// Gives only 0 or 1, while Unity's progress also reports values in between.
        /// </summary>
        public override float progress => m_Request.isDone ? 1f : 0f;
    }

    public class UnityWebRequest : IDisposable
    {
        // a device's network takes time: an answer is seen this much game time after sending;
        // frames that run faster than real time wait there for a slower real answer (up to the timeout)
        const float Latency = 0.5f;
        Task m_Task;
        float m_DueTime;
        Dictionary<string, string> m_Headers;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>
        /// Defaults to 5 seconds, where Unity's default of 0 means no timeout.
        /// </summary>
        public int timeout { get; set; } = 5;
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone
        {
            get
            {
                if (m_Task == null || Time.unscaledTime < m_DueTime) return false;
                // Blocks the calling thread until the request ends once the latency has passed,
                // while Unity's isDone never waits.
                m_Task.Wait();
                return true;
            }
        }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandler() };

        // the call runs in the background; the operation is done when it ends
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_DueTime = Time.unscaledTime + Latency;
            m_Task = Task.Run(Send);
            return new UnityWebRequestAsyncOperation { m_Request = this };
        }

        async Task Send()
        {
            try
            {
                // a client per request, so the process-wide HttpClient.DefaultProxy in force now is used
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(timeout) })
                using (var response = await client.SendAsync(new HttpRequestMessage(new HttpMethod(method), url)))
                {
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in response.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    m_Headers = headers;
                    responseCode = (long)response.StatusCode;
                    if (downloadHandler != null)
                    {
                        downloadHandler.data = body;
                        downloadHandler.text = System.Text.Encoding.UTF8.GetString(body);
                    }
                    if (responseCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
        }

        public string GetResponseHeader(string name)
        {
            var h = isDone ? m_Headers : null;
            return h != null && name != null && h.TryGetValue(name, out var v) ? v : null;
        }

        public void Dispose() { downloadHandler?.Dispose(); }
    }
}
