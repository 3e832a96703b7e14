/*
 * Stands in for the game's remote servers: the cross-promo service that AdInfoLoader asks for its
 * promo list (getPromoList/{version}/{identifier}/{device}) and the promo videos that list names,
 * and the remote level config of CrossRoad.PM. A small HTTP/1.1 server on 127.0.0.1 answering GET
 * in origin form and in proxy form (absolute URL), so http_proxy=http://127.0.0.1:PORT points the
 * game's own URLs here.
 * Usage: dotnet run --project stubs/Server -- [PORT (0 = a free one)] [LEVELS_FILE]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
    public class LocalServer
    {
        public const string PromoListPath = "/rest/games/getPromoList/";
        public const string VideosPath = "/videos/";
        public const string LevelsPath = "/assetbundlefiles/ParkIt/levels.json";

        /// <summary>The file served at LevelsPath; null or missing answers 404.</summary>
        public string LevelsFile;

        /// <summary>A file served as the promo list in place of the built one, when set.</summary>
        public string PromoFile;

        public int Port { get; private set; }

        // The promoted apps, in the order the list offers them.
        private static readonly App[] Apps =
        {
            new App("1", "BubbleFarm", "com.example.bubblefarm", "Play now", "Pop the bubbles, grow the farm!"),
            new App("2", "TowerStack", "com.example.towerstack", "Install", "Stack the tower", "as high as you can"),
            new App("3", "BlockRacer", "com.example.blockracer", "Play now", "Race through the blocks!"),
        };

        private TcpListener _listener;

        public static void Main(string[] args)
        {
            var server = new LocalServer { LevelsFile = args.Length > 1 ? args[1] : null };
            Console.WriteLine("Listening on 127.0.0.1:" + server.Start(args.Length > 0 ? int.Parse(args[0]) : 0));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts listening on 127.0.0.1:port (0 = a free port) and returns the port.</summary>
        public int Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            var listener = _listener;
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await listener.AcceptTcpClientAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Answer(client));
                }
            });
            return Port;
        }

        public void Stop()
        {
            _listener?.Stop();
            _listener = null;
        }

        private void Answer(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var request = (reader.ReadLine() ?? "").Split(' ');
                var host = "";
                string line;
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                {
                    if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
                        host = line.Substring(5).Trim();
                }

                var status = "404 Not Found";
                var type = "text/plain";
                var body = Encoding.UTF8.GetBytes("not found");
                if (request.Length == 3 && request[0] == "GET")
                {
                    // Proxy form carries the whole URL; origin form only the path.
                    var target = request[1];
                    var path = target.StartsWith("http://") ? new Uri(target).AbsolutePath : target.Split('?')[0];
                    var answer = Route(path, host);
                    if (answer != null)
                    {
                        status = "200 OK";
                        type = path.EndsWith(".mp4") ? "video/mp4" : "application/json";
                        body = answer;
                    }
                }

                Console.WriteLine(string.Join(" ", request) + " -> " + status);
                var head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + type +
                                                   "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
        }

        private byte[] Route(string path, string host)
        {
            if (path.StartsWith(PromoListPath))
            {
                // {version}/{identifier}/{device}
                var parts = path.Substring(PromoListPath.Length).Split('/');
                if (parts.Length != 3) return null;
                return PromoFile != null ? File.ReadAllBytes(PromoFile) : PromoList(Uri.UnescapeDataString(parts[1]), host);
            }

            // Blank placeholder bytes for the videos the lists name.
            if (Apps.Any(a => path == VideosPath + a.Package + ".mp4"))
                return new byte[64];

            if (path == LevelsPath && File.Exists(LevelsFile))
                return File.ReadAllBytes(LevelsFile);

            return null;
        }

        /// <summary>
        /// English list of one SMALL (in-cut video) and one BIG (interstitial) entry for the first
        /// two apps other than the requesting one; both carry the list's id.
        /// </summary>
        private static byte[] PromoList(string identifier, string host)
        {
            var apps = Apps.Where(a => a.Package != identifier).Take(2).ToArray();
            var id = apps[0].Number + apps[1].Number;
            var small = Entry(apps[0], id, "SMALL", host);
            var big = Entry(apps[1], id, "BIG", host);
            big["btnColor"] = "#4CAF50";
            big["btnTextColor"] = "#FFFFFF";
            var list = new Dictionary<string, object> { ["EN"] = new Dictionary<string, object> { ["promo"] = new[] { small, big } } };
            return JsonSerializer.SerializeToUtf8Bytes(list);
        }

        private static Dictionary<string, object> Entry(App app, string id, string type, string host)
        {
            return new Dictionary<string, object>
            {
                ["id"] = id,
                ["type"] = type,
                ["name"] = app.Name,
                ["appUrl"] = "https://play.google.com/store/apps/details?id=" + app.Package,
                ["packageName"] = app.Package,
                ["videoUrl"] = "http://" + host + VideosPath + app.Package + ".mp4",
                ["callToAction"] = app.CallToAction,
                ["title"] = app.Title,
            };
        }

        private class App
        {
            public readonly string Number, Name, Package, CallToAction;
            public readonly string[] Title;

            public App(string number, string name, string package, string callToAction, params string[] title)
            {
                Number = number;
                Name = name;
                Package = package;
                CallToAction = callToAction;
                Title = title;
            }
        }
    }
}
