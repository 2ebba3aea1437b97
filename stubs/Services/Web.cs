// Stand-in for the internet: a local HTTP proxy that answers plain GETs (with a real Date header) and refuses everything else.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace StandIns
{
    /// <summary>
    /// TimeServer serves each loopback connection on its own task: it reads the request head (up to
    /// a blank line, about 64 KB or a 5 s timeout), answers once and closes, while Web.UseProxy
    /// sets the process-wide default proxies.
    /// </summary>
    public sealed class TimeServer : IDisposable
    {
        readonly TcpListener _listener;

        public int Port { get; }

        TimeServer(TcpListener listener)
        {
            _listener = listener;
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>Starts listening on 127.0.0.1 (port 0 = any free port).</summary>
        public static TimeServer Start(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            TimeServer server = new TimeServer(listener);
            Task.Run(server.AcceptLoop);
            return server;
        }

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = 5000;
                    StringBuilder head = new StringBuilder();
                    byte[] buffer = new byte[4096];
                    while (head.Length < 65536 && !head.ToString().Contains("\r\n\r\n"))
                    {
                        int n = stream.Read(buffer, 0, buffer.Length);
                        if (n <= 0) break;
                        head.Append(Encoding.ASCII.GetString(buffer, 0, n));
                    }
                    string method = head.ToString().Split(' ')[0];
                    string body, status;
                    if (method == "GET")
                    {
                        status = "200 OK";
                        // Every GET, whatever its URL, gets this same body; only the Date header
                        // changes between answers.
                        body = "{\"status\":\"success\",\"country\":\"Stand-in\",\"countryCode\":\"XX\",\"timezone\":\"UTC\",\"query\":\"127.0.0.1\"}";
                    }
                    else
                    {
                        status = "403 Forbidden";
                        body = "";
                    }
                    byte[] bodyBytes = Encoding.UTF8.GetBytes(body);
                    string response = "HTTP/1.1 " + status + "\r\n"
                        + "Date: " + DateTime.UtcNow.ToString("R") + "\r\n"
                        + (bodyBytes.Length > 0 ? "Content-Type: application/json\r\n" : "")
                        + "Content-Length: " + bodyBytes.Length + "\r\n"
                        + "Connection: close\r\n\r\n";
                    stream.Write(Encoding.ASCII.GetBytes(response));
                    stream.Write(bodyBytes);
                    client.Client.Shutdown(SocketShutdown.Send);
                }
                catch { }
            }
        }

        public void Dispose() { _listener.Stop(); }
    }

    public static class Web
    {
        /// <summary>Sends every HttpClient and HttpWebRequest through the proxy at url (call before the first request).</summary>
        public static void UseProxy(string url)
        {
            WebProxy proxy = new WebProxy(url);
            HttpClient.DefaultProxy = proxy;
            WebRequest.DefaultWebProxy = proxy;
        }
    }
}
