// Stand-in for the update host (http://updates.example), which can't be had here: it serves the
// files of one folder over HTTP on 127.0.0.1 (GET and HEAD), and its root answers the folder's
// version.xml. A client reaches it through the proxy setting, http_proxy=http://127.0.0.1:PORT.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UpdateServer
{
    public class UpdateServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly string _folder;

        public UpdateServer(string folder, int port)
        {
            _folder = folder;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public static void Main(string[] args)
        {
            using (var server = new UpdateServer(args[0], int.Parse(args[1])))
            {
                Console.WriteLine($"Serving {args[0]} on http://127.0.0.1:{server.Port}");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        /// <summary>
        /// The request line may hold the whole URL, as a proxy gets it, or the path alone.
        /// </summary>
        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? string.Empty).Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }
                if (request.Length < 2)
                {
                    return;
                }

                string name = Path.GetFileName(Uri.UnescapeDataString(new Uri(new Uri("http://updates.example"), request[1]).AbsolutePath));
                string file = Path.Combine(_folder, name.Length == 0 ? "version.xml" : name);
                bool found = File.Exists(file);
                byte[] body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("Not found");
                byte[] header = Encoding.ASCII.GetBytes($"HTTP/1.1 {(found ? "200 OK" : "404 Not Found")}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
                stream.Write(header, 0, header.Length);
                if (request[0] != "HEAD")
                {
                    stream.Write(body, 0, body.Length);
                }
            }
        }
    }
}
