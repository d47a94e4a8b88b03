using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Dinghy.Helpers;
using Xunit;

namespace Dinghy.Tests
{
    /// <summary>
    /// Starts the server stand-in on a free loopback port with a fresh state folder, points the app's
    /// API settings at it and gives the phone a fresh storage folder.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        private readonly Process _server;

        public ServerFixture()
        {
            Storage = Fresh("phone");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Storage);
            State = Fresh("state");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Dinghy.sln")))
                root = Path.GetDirectoryName(root);
            var dll = Directory.GetFiles(Path.Combine(root, "stubs", "DinghyServer", "bin"), "DinghyServer.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            _server = Process.Start(new ProcessStartInfo("dotnet")
            {
                ArgumentList = { dll, "--urls", $"http://127.0.0.1:{port}", "--state", State },
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            _server.OutputDataReceived += (s, e) => { };
            _server.BeginOutputReadLine();
            _server.BeginErrorReadLine();
            Api = $"http://127.0.0.1:{port}/api";
            using var client = new HttpClient();
            for (var i = 0; i < 100; i++)
            {
                try { client.GetAsync(Api + "/v1/news").Wait(); break; }
                catch (AggregateException) { Thread.Sleep(100); }
            }
            Environment.SetEnvironmentVariable("DINGHY_API", Api);
            Settings.DockApiBase = Api;
            Settings.MarketUserApiBase = Api;
        }

        /// <summary>An API base on this machine where nothing listens: every request fails to connect.</summary>
        public const string Offline = "http://127.0.0.1:9/api";

        public string Api { get; }
        public string State { get; }
        public string Storage { get; }

        /// <summary>The last code the server "sent", read from its outbox.</summary>
        public string LastCode() =>
            System.Text.RegularExpressions.Regex.Match(File.ReadLines(Path.Combine(State, "outbox.log")).Last(), @"\d{6}$").Value;

        public static string Fresh(string name) => Directory.CreateTempSubdirectory("dinghy-" + name + "-").FullName;

        public void Dispose()
        {
            _server.Kill(true);
            _server.Dispose();
        }
    }

    [CollectionDefinition("app", DisableParallelization = true)]
    public class AppCollection : ICollectionFixture<ServerFixture>
    {
    }
}
