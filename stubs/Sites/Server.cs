// Stand-in of the five websites that the finders scrape (genius.com, www.azlyrics.com,
// www.metrolyrics.com, www.last.fm, www.allmusic.com): an HTTP proxy on 127.0.0.1 that answers each
// CONNECT with TLS under a self-signed certificate for those names and serves the files under
// <host>/<path> beside it; anything else is 404. The process that uses it trusts cert.pem through
// SSL_CERT_FILE and reaches it through its proxy setting.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Sites
{
    public static class Server
    {
        private static readonly string Root = AppContext.BaseDirectory;

        private static readonly X509Certificate2 Certificate = X509Certificate2.CreateFromPemFile(
            Path.Combine(Root, "cert.pem"), Path.Combine(Root, "key.pem"));

        /// <summary>
        /// Starts listening on a free port of 127.0.0.1 and gives the proxy's address.
        /// </summary>
        public static Uri Start()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();

            Task.Run(async () =>
            {
                while (true)
                    _ = Serve(await listener.AcceptTcpClientAsync());
            });

            return new Uri($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}");
        }

        private static async Task Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();

                    // "CONNECT genius.com:443 HTTP/1.1"
                    var host = (await ReadHead(stream)).Split(' ')[1].Split(':')[0];
                    await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));

                    await using var tls = new SslStream(stream);
                    await tls.AuthenticateAsServerAsync(Certificate);

                    // "GET /path HTTP/1.1"
                    var path = Uri.UnescapeDataString((await ReadHead(tls)).Split(' ')[1].Split('?')[0]);
                    var file = Path.Combine(Root, host + path);

                    var found = File.Exists(file);
                    var body = found ? await File.ReadAllBytesAsync(file) : Encoding.ASCII.GetBytes("Not Found");
                    var type = file.EndsWith(".png") ? "image/png" : "text/html; charset=utf-8";

                    await tls.WriteAsync(Encoding.ASCII.GetBytes(
                        $"HTTP/1.1 {(found ? "200 OK" : "404 Not Found")}\r\nContent-Type: {type}\r\n" +
                        $"Content-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
                    await tls.WriteAsync(body);
                }
                catch (IOException)
                {
                    // The client went away, e.g. a cancelled search.
                }
            }
        }

        private static async Task<string> ReadHead(Stream stream)
        {
            var head = new StringBuilder();
            var buffer = new byte[1];

            while (!head.ToString().EndsWith("\r\n\r\n") && await stream.ReadAsync(buffer) == 1)
                head.Append((char)buffer[0]);

            return head.ToString();
        }
    }
}
