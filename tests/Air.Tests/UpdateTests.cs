/*
 * Runs HttpRequestHelper against local servers by setting the process-wide default proxy, so its
 * requests for the example host reach the test server whatever that host is. Three kinds of server
 * are used: the project's UpdateServer serving a folder, a raw TCP server that stops part way
 * through the installer, and a port where nothing listens. Each test asks for the version first
 * and then downloads through the shared Download method. That method waits on the completion
 * callback and returns the loaded flag, so every case ends in a plain true or false.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Common.Update.Helpers;
using Xunit;

namespace Air.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// Version fixture that the helper reads the version, description and installer locations
        /// from.
        /// </summary>
        private const string VersionXml =
            "<VersionInfo><Version>2.1.0.0</Version><DescriptionUrl>http://updates.example/notes.txt</DescriptionUrl>" +
            "<InstallerUrl>http://updates.example/setup.exe</InstallerUrl><StructureUrl>http://updates.example/version.xml</StructureUrl></VersionInfo>";

        /// <summary>
        /// Clears the folder of the download path, starts the download, can cancel it at once with
        /// FinishUpdate, and waits at most ten seconds for LoadingFinished. TrySetResult keeps only
        /// the first callback result.
        /// </summary>
        private static bool Download(HttpRequestHelper helper, bool cancel = false)
        {
            // As on a new machine: the per-user folder is not there yet.
            string userFolder = Path.GetDirectoryName(helper.GetDownloadPath());
            if (Directory.Exists(userFolder))
            {
                Directory.Delete(userFolder, true);
            }
            var finished = new TaskCompletionSource<bool>();
            helper.LoadingFinished = isLoaded => finished.TrySetResult(isLoaded);
            helper.DownloadApplicationAsync();
            if (cancel)
            {
                helper.FinishUpdate();
            }
            Assert.True(finished.Task.Wait(10000));
            return finished.Task.Result;
        }

        [Fact]
        public void VersionDescriptionAndInstallerComeAsServed()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "updates")).FullName;
            File.WriteAllText(Path.Combine(folder, "version.xml"), VersionXml);
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "Faster export.");
            // A seeded generator gives the same 50000 bytes on each run, so the download can be
            // compared byte for byte.
            byte[] installer = new byte[50000];
            new System.Random(1).NextBytes(installer);
            File.WriteAllBytes(Path.Combine(folder, "setup.exe"), installer);

            // Port 0 lets the system choose a free port, which the server reports back through
            // Port.
            using (var server = new UpdateServer.UpdateServer(folder, 0))
            {
                WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", server.Port);
                var helper = new HttpRequestHelper();

                Assert.Equal("2.1.0.0", helper.GetActualVersion());
                Assert.Equal("Faster export.", helper.GetUpdateDescription());
                Assert.True(Download(helper));
                Assert.Equal(installer, File.ReadAllBytes(helper.GetDownloadPath()));

                // A cancelled download is not a loaded installer, whatever it left on disk.
                Assert.False(Download(helper, true));
            }
        }

        [Fact]
        public void MissingInstallerLeavesNoFile()
        {
            // Only version.xml is served here, so the installer request has nothing to return.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "updates-missing")).FullName;
            File.WriteAllText(Path.Combine(folder, "version.xml"), VersionXml);

            using (var server = new UpdateServer.UpdateServer(folder, 0))
            {
                WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", server.Port);
                var helper = new HttpRequestHelper();

                Assert.Equal("2.1.0.0", helper.GetActualVersion());
                Assert.False(Download(helper));
                // A failed download must not leave a file at the download path.
                Assert.False(File.Exists(helper.GetDownloadPath()));
            }
        }

        [Fact]
        public void BrokenOffInstallerIsNotLoaded()
        {
            // The connection closes after 1000 of the 100000 bytes that the installer announces.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Serves one connection at a time: it reads the request line, skips header lines up to
            // the blank line, then writes a reply.
            Task.Run(() =>
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        var reader = new StreamReader(client.GetStream());
                        string request = reader.ReadLine();
                        while (reader.ReadLine().Length > 0)
                        {
                        }
                        bool isInstaller = request.Contains("setup.exe");
                        byte[] body = Encoding.ASCII.GetBytes(isInstaller ? new string('x', 1000) : VersionXml);
                        // The installer reply announces 100000 bytes but sends 1000, and
                        // "Connection: close" ends the stream early; the version reply announces
                        // its true length.
                        byte[] head = Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {(isInstaller ? 100000 : body.Length)}\r\nConnection: close\r\n\r\n");
                        client.GetStream().Write(head, 0, head.Length);
                        // A HEAD request gets the headers without a body.
                        client.GetStream().Write(body, 0, request.StartsWith("HEAD") ? 0 : body.Length);
                    }
                }
            });
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            var helper = new HttpRequestHelper();

            Assert.Equal("2.1.0.0", helper.GetActualVersion());
            Assert.False(Download(helper));
            listener.Stop();
        }

        [Fact]
        public void UnreachableServerGivesNoVersionAndNoFile()
        {
            // Binding to port 0 and stopping at once yields a port with nothing listening, so
            // connections there are refused.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
            var helper = new HttpRequestHelper();

            // With no server, the version comes back as an empty string and the download reports
            // failure.
            Assert.Equal(string.Empty, helper.GetActualVersion());
            Assert.False(Download(helper));
        }
    }
}
