// Stand-in for the game's servers: a minimal HTTP/1.1 proxy on 127.0.0.1 that answers itself for the hosts it serves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Servers
{
    public class Request
    {
        public string Method, Host, Path;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        public string Header(string name) { string v; return Headers.TryGetValue(name, out v) ? v : null; }
    }

    public class Response
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body = new byte[0];

        public static Response Json(string json) { return new Response { Body = Encoding.UTF8.GetBytes(json) }; }
        public static Response NotFound() { return new Response { Status = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("not found") }; }
    }

    /// <summary>
    /// Requests come as to a proxy (absolute URL) or plainly (Host header); each is answered by the site
    /// serving its host, others get 502 as from a proxy that cannot reach them. One request per connection.
    /// </summary>
    public class Proxy
    {
        readonly Dictionary<string, Func<Request, Response>> sites = new Dictionary<string, Func<Request, Response>>(StringComparer.OrdinalIgnoreCase);
        TcpListener listener;

        public int Port { get; private set; }

        public Proxy Serve(string host, Func<Request, Response> site) { sites[host] = site; return this; }

        /// <summary>Listens on 127.0.0.1 at the port (0: any free one).</summary>
        public Proxy Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(Accept);
            return this;
        }

        async Task Accept()
        {
            TcpListener l = listener;
            while (true)
            {
                TcpClient client;
                try { client = await l.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(client));
            }
        }

        void Handle(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                Response response;
                try
                {
                    Request request = Read(stream);
                    Func<Request, Response> site;
                    response = sites.TryGetValue(request.Host, out site) ? site(request) : new Response { Status = 502, ContentType = "text/plain" };
                }
                catch (Exception e) { response = new Response { Status = 400, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes(e.Message) }; }

                // Only 200, 404 and 401 get their standard reason phrases. This stub writes
                // "Error" for every other status, where HTTP names 400 Bad Request and 502 Bad
                // Gateway.
                string head = "HTTP/1.1 " + response.Status + " " + (response.Status == 200 ? "OK" : response.Status == 404 ? "Not Found" : response.Status == 401 ? "Unauthorized" : "Error") + "\r\n"
                    + "Content-Type: " + response.ContentType + "\r\nContent-Length: " + response.Body.Length + "\r\nConnection: close\r\n\r\n";
                byte[] bytes = Encoding.ASCII.GetBytes(head);
                stream.Write(bytes, 0, bytes.Length);
                stream.Write(response.Body, 0, response.Body.Length);
            }
        }

        static Request Read(Stream stream)
        {
            var head = new List<byte>();
            while (head.Count < 4 || head[head.Count - 4] != '\r' || head[head.Count - 3] != '\n' || head[head.Count - 2] != '\r' || head[head.Count - 1] != '\n')
            {
                int b = stream.ReadByte();
                if (b < 0) throw new IOException("connection closed in the request head");
                head.Add((byte)b);
            }
            string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
            string[] start = lines[0].Split(' ');
            var request = new Request { Method = start[0] };
            for (int i = 1; i < lines.Length && lines[i].Length > 0; i++)
            {
                int colon = lines[i].IndexOf(':');
                request.Headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
            }
            Uri target = start[1].StartsWith("/") ? new Uri("http://" + request.Header("Host") + start[1]) : new Uri(start[1]);
            request.Host = target.Host;
            request.Path = target.AbsolutePath;

            // The body is read only by Content-Length. Unlike a full HTTP server, this stub does
            // not decode a chunked request body, and a request with no length is taken as having
            // an empty body.
            int length = int.Parse(request.Header("Content-Length") ?? "0");
            request.Body = new byte[length];
            for (int read = 0; read < length;)
            {
                int n = stream.Read(request.Body, read, length - read);
                if (n <= 0) throw new IOException("connection closed in the request body");
                read += n;
            }
            return request;
        }
    }
}
