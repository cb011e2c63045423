// Stand-in for the game's web services (Houston environment config and geo-fence, dynamic store, receipt validation, leaderboards, clan service, asset bundle CDN): one HttpListener on 127.0.0.1.
//
// The scripts' host names reach it through ENGINE_HOST_MAP (see HostMap), which keeps the path and
// query, so each service is told apart by its path alone:
//   GET  /?product=702&portal=..&version=..       the environment table of environment.json[product], else 404
//   GET  /profile/?productid=702&portal=..        200, header Valdemex-CA: "NOK" for a product in geofence.json's
//                                                 "blockedProducts", else "OK"
//   GET  /dynamicstore/?product=702&...           store.json, for a product environment.json knows, else 404
//   POST /receipt/apple, /receipt/google          200 with code "-1": every receipt is refused
//   GET  /leaderboard/top?count=N                 the N best of leaderboard.json and the connected player, by score
//   GET  /leaderboard/score?userId="id"           [that entry with its position], or [] for an unknown user
//   ...  /[QA/]clan/v<version>/<call>/             the clan service (ClanService)
//   GET  /bundles/<platform>/<bundle>             the folder <dataFolder>/AssetBundles/<bundle> as one bundle document,
//                                                 {"files":{"<file>":"<text>",...}} (see WWW)
//   GET  /bundles/<platform>/<platform>           the manifest bundle: {"files":{"AssetBundleManifest.json":
//                                                 {"AssetBundles":[{"name","hash","dependencies":[]}]}}}, one entry per
//                                                 bundle folder, the hash an MD5 of its document
// Data files (in the data folder): environment.json, geofence.json, store.json, leaderboard.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace StubServices
{
    /// <summary>
    /// The game's web services, answering from the requests and the data folder. Start it, point the
    /// scripts' host names at it with HostMap, Dispose it when done.
    /// </summary>
    public sealed class WebServices : IDisposable
    {
        private const string k_GameConfigHost = "gamecfg.example";
        private const string k_ClanHost = "clan-service.example";
        private const string k_BundlePath = "bundles";
        private const string k_ManifestAsset = "AssetBundleManifest.json";

        private readonly string m_DataFolder;
        private readonly HttpListener m_Listener;
        private readonly ClanService m_Clans = new ClanService();
        private readonly object m_Lock = new object();

        /// <summary>The port it listens on, on 127.0.0.1.</summary>
        public int port { get; private set; }

        /// <summary>"http://127.0.0.1:port/".</summary>
        public string baseUrl
        {
            get { return "http://127.0.0.1:" + port + "/"; }
        }

        private WebServices(string dataFolder, HttpListener listener, int port)
        {
            m_DataFolder = dataFolder;
            m_Listener = listener;
            this.port = port;
        }

        /// <summary>Starts the services on 127.0.0.1:port; port 0 picks a free one.</summary>
        public static WebServices Start(string dataFolder, int port = 0)
        {
            for (int attempt = 0; ; attempt++)
            {
                int chosen = port != 0 ? port : FreePort();
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + chosen + "/");
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                    // A picked port may have been taken in the meantime: pick again.
                    if (port != 0 || attempt >= 4)
                    {
                        throw;
                    }
                    continue;
                }
                WebServices services = new WebServices(dataFolder, listener, chosen);
                Task.Run(services.Serve);
                return services;
            }
        }

        /// <summary>
        /// The ENGINE_HOST_MAP value pointing the host names at this server; without names, the
        /// scripts' own (gamecfg.example, clan-service.example) and those of the URLs environment.json hands out.
        /// </summary>
        public string HostMap(params string[] hostNames)
        {
            List<string> names = new List<string>(hostNames);
            if (names.Count == 0)
            {
                names.Add(k_GameConfigHost);
                names.Add(k_ClanHost);
                JsonNode environments = ReadData("environment.json");
                foreach (KeyValuePair<string, JsonNode> product in environments == null ? new JsonObject() : environments.AsObject())
                {
                    foreach (KeyValuePair<string, JsonNode> value in product.Value.AsObject())
                    {
                        Uri uri;
                        if (Uri.TryCreate(value.Value.ToString(), UriKind.Absolute, out uri) && !names.Contains(uri.Host))
                        {
                            names.Add(uri.Host);
                        }
                    }
                }
            }
            return string.Join(";", names.ConvertAll(name => name + "=127.0.0.1:" + port));
        }

        public void Dispose()
        {
            if (m_Listener.IsListening)
            {
                m_Listener.Stop();
            }
            m_Listener.Close();
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        private async Task Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_Listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                Answer answer;
                try
                {
                    lock (m_Lock)
                    {
                        answer = Route(context.Request);
                    }
                }
                catch (Exception e)
                {
                    answer = Answer.Error(500, e.Message);
                }
                context.Response.StatusCode = answer.code;
                if (answer.header != null)
                {
                    context.Response.AddHeader(answer.header, answer.headerValue);
                }
                context.Response.ContentType = "application/json; charset=utf-8";
                byte[] body = Encoding.UTF8.GetBytes(answer.body ?? "");
                context.Response.ContentLength64 = body.Length;
                try
                {
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    context.Response.Abort();
                }
            }
        }

        private Answer Route(HttpListenerRequest request)
        {
            string[] path = request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
            Dictionary<string, string> fields = Fields(request);
            string first = path.Length > 0 ? path[0] : "";

            int clan = Array.IndexOf(path, "clan");
            if (clan >= 0 && clan + 2 < path.Length && path[clan + 1].StartsWith("v", StringComparison.Ordinal))
            {
                return m_Clans.Handle(path[clan + 2], request.HttpMethod, fields);
            }
            if (path.Length == 0)
            {
                return Environment(fields);
            }
            if (first == "profile")
            {
                return GeoFence(fields);
            }
            if (first == "dynamicstore")
            {
                return Store(fields);
            }
            if (first == "receipt" && path.Length == 2)
            {
                return Receipt(path[1], request.HttpMethod, fields);
            }
            if (first == "leaderboard" && path.Length == 2)
            {
                return Leaderboard(path[1], fields);
            }
            if (first == k_BundlePath && path.Length >= 2)
            {
                return Bundle(path);
            }
            return Answer.Error(404, "No service at " + request.Url.AbsolutePath);
        }

        /// <summary>The query's fields, and for a POST those of its form.</summary>
        private static Dictionary<string, string> Fields(HttpListenerRequest request)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string key in request.QueryString.AllKeys)
            {
                if (key != null)
                {
                    fields[key] = request.QueryString[key];
                }
            }
            if (request.HasEntityBody)
            {
                string form;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    form = reader.ReadToEnd();
                }
                foreach (string pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int equals = pair.IndexOf('=');
                    string key = WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals));
                    fields[key] = equals < 0 ? "" : WebUtility.UrlDecode(pair.Substring(equals + 1));
                }
            }
            return fields;
        }

        private JsonNode ReadData(string fileName)
        {
            string path = Path.Combine(m_DataFolder, fileName);
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
        }

        private JsonNode ProductEnvironment(string product)
        {
            JsonNode environments = ReadData("environment.json");
            return environments == null || product == null ? null : environments[product];
        }

        private Answer Environment(Dictionary<string, string> fields)
        {
            string product;
            fields.TryGetValue("product", out product);
            JsonNode table = ProductEnvironment(product);
            return table == null ? Answer.Error(404, "Unknown product " + product) : Answer.Json(table.ToJsonString());
        }

        private Answer GeoFence(Dictionary<string, string> fields)
        {
            string product;
            fields.TryGetValue("productid", out product);
            JsonNode geofence = ReadData("geofence.json");
            bool blocked = false;
            foreach (JsonNode blockedProduct in geofence?["blockedProducts"]?.AsArray() ?? new JsonArray())
            {
                blocked |= blockedProduct.ToString() == product;
            }
            Answer answer = Answer.Json("{}");
            answer.header = "Valdemex-CA";
            answer.headerValue = blocked ? "NOK" : "OK";
            return answer;
        }

        private Answer Store(Dictionary<string, string> fields)
        {
            string product;
            fields.TryGetValue("product", out product);
            JsonNode store = ReadData("store.json");
            if (ProductEnvironment(product) == null || store == null)
            {
                return Answer.Error(404, "No store for product " + product);
            }
            return Answer.Json(store.ToJsonString());
        }

        /// <summary>Every receipt is refused: code -1 passes neither Houston's nor the development services' checks.</summary>
        private static Answer Receipt(string store, string method, Dictionary<string, string> fields)
        {
            if (method != "POST")
            {
                return Answer.Error(405, "Receipts are posted.");
            }
            JsonObject answer = new JsonObject { ["code"] = "-1", ["code_str"] = "receipt refused" };
            string receipt;
            fields.TryGetValue("receipt", out receipt);
            if (store == "apple")
            {
                string content;
                fields.TryGetValue("content", out content);
                answer["id"] = content;
                answer["quantity"] = "0";
            }
            else if (store == "google")
            {
                // The receipt is the purchase's original JSON.
                string productId = null;
                try
                {
                    productId = JsonNode.Parse(receipt ?? "")?["productId"]?.ToString();
                }
                catch (JsonException)
                {
                }
                answer["productId"] = productId;
            }
            else
            {
                return Answer.Error(404, "No receipt validation for " + store);
            }
            return Answer.Json(answer.ToJsonString());
        }

        private Answer Leaderboard(string call, Dictionary<string, string> fields)
        {
            List<JsonObject> entries = new List<JsonObject>();
            foreach (JsonNode entry in ReadData("leaderboard.json")?.AsArray() ?? new JsonArray())
            {
                entries.Add(entry.DeepClone().AsObject());
            }
            if (SniperRemote.Client.RemoteApi.isConnected)
            {
                SniperRemote.Client.RemoteCache player = SniperRemote.Client.RemoteApi.cache;
                entries.RemoveAll(e => e["federated_id"]?.ToString() == player.userId);
                entries.Add(new JsonObject
                {
                    ["federated_id"] = player.userId,
                    ["score"] = (long)player.medals,
                    ["name"] = player.GetGameValue("Username"),
                    ["date"] = player.ServerTime.ToString("o"),
                });
            }
            // Best score first; equal scores keep their order.
            List<JsonObject> ranked = new List<JsonObject>(entries);
            ranked.Sort((a, b) =>
            {
                int byScore = b["score"].GetValue<long>().CompareTo(a["score"].GetValue<long>());
                return byScore != 0 ? byScore : entries.IndexOf(a).CompareTo(entries.IndexOf(b));
            });

            JsonArray answer = new JsonArray();
            string value;
            if (call == "top")
            {
                int count;
                if (!fields.TryGetValue("count", out value) || !int.TryParse(value, out count) || count < 0)
                {
                    return Answer.Error(400, "count must be a number.");
                }
                for (int i = 0; i < Math.Min(count, ranked.Count); i++)
                {
                    answer.Add(ranked[i]);
                }
            }
            else if (call == "score")
            {
                if (!fields.TryGetValue("userId", out value))
                {
                    return Answer.Error(400, "userId is needed.");
                }
                string userId = value.Trim('"');
                int index = ranked.FindIndex(e => e["federated_id"]?.ToString() == userId);
                if (index >= 0)
                {
                    JsonObject entry = ranked[index];
                    answer.Add(new JsonObject
                    {
                        ["federated_id"] = userId,
                        ["score"] = entry["score"].DeepClone(),
                        ["name"] = entry["name"]?.DeepClone(),
                        ["date"] = entry["date"]?.DeepClone(),
                        ["position"] = index + 1,
                    });
                }
            }
            else
            {
                return Answer.Error(404, "No leaderboard call " + call);
            }
            return Answer.Json(answer.ToJsonString());
        }

        /// <summary>The manifest bundle when the name repeats the platform before it, else the bundle folder as a bundle document.</summary>
        private Answer Bundle(string[] path)
        {
            string name = path[path.Length - 1];
            string bundles = Path.Combine(m_DataFolder, "AssetBundles");
            if (path.Length >= 3 && name == path[path.Length - 2])
            {
                JsonArray entries = new JsonArray();
                string[] folders = Directory.Exists(bundles) ? Directory.GetDirectories(bundles) : new string[0];
                Array.Sort(folders, StringComparer.Ordinal);
                foreach (string folder in folders)
                {
                    byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(BundleDocument(folder)));
                    entries.Add(new JsonObject
                    {
                        ["name"] = Path.GetFileName(folder),
                        ["hash"] = Convert.ToHexString(hash).ToLowerInvariant(),
                        ["dependencies"] = new JsonArray(),
                    });
                }
                JsonObject manifest = new JsonObject { ["AssetBundles"] = entries };
                return Answer.Json(new JsonObject { ["files"] = new JsonObject { [k_ManifestAsset] = manifest.ToJsonString() } }.ToJsonString());
            }
            if (name == Path.GetFileName(name) && Directory.Exists(Path.Combine(bundles, name)))
            {
                return Answer.Json(BundleDocument(Path.Combine(bundles, name)));
            }
            return Answer.Error(404, "No bundle " + name);
        }

        private static string BundleDocument(string folder)
        {
            string[] files = Directory.GetFiles(folder);
            Array.Sort(files, StringComparer.Ordinal);
            JsonObject listing = new JsonObject();
            foreach (string file in files)
            {
                listing[Path.GetFileName(file)] = File.ReadAllText(file);
            }
            return new JsonObject { ["files"] = listing }.ToJsonString();
        }
    }

    /// <summary>A status, a JSON body and at most one extra header.</summary>
    internal sealed class Answer
    {
        public int code;
        public string body;
        public string header;
        public string headerValue;

        public static Answer Json(string body)
        {
            return new Answer { code = 200, body = body };
        }

        public static Answer Error(int code, string message)
        {
            return new Answer { code = code, body = new JsonObject { ["error"] = message }.ToJsonString() };
        }
    }
}
