// Stand-in of the studio's cloud server: an HttpListener on 127.0.0.1 that answers the SDK's routes
// with JSON read from data.json and kept in memory, so a route that changes state is seen by a later
// read. "{host}" in the data stands for the server's own base URL (media and click routes).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace Cloud
{
    public static class CloudServer
    {
        private static readonly object Gate = new object();
        private static readonly Random Random = new Random();
        private static HttpListener _listener;
        private static JsonObject _store;

        /// <summary>http://127.0.0.1:port of the running server.</summary>
        public static string BaseUrl { get; private set; }

        /// <summary>Reloads data.json and answers on http://127.0.0.1:port/ from a background thread.</summary>
        public static void Start(int port)
        {
            Stop();
            string folder = Path.GetDirectoryName(typeof(CloudServer).Assembly.Location);
            _store = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "data.json"))).AsObject();
            BaseUrl = "http://127.0.0.1:" + port;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            _listener = listener;
            new Thread(() => Serve(listener)) { IsBackground = true, Name = "Cloud" }.Start();
        }

        public static void Stop()
        {
            _listener?.Close();
            _listener = null;
        }

        private static void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            int status = 200;
            string type = "application/json";
            byte[] body;
            string path = context.Request.Url.AbsolutePath;
            try
            {
                if (path.StartsWith("/media/image/"))
                {
                    body = Png(path);
                    type = "image/png";
                }
                else if (path.StartsWith("/media/video/"))
                {
                    // The first box of an MP4 file: a placeholder clip nobody decodes.
                    body = new byte[] { 0, 0, 0, 16, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'i', (byte)'s', (byte)'o', (byte)'m', 0, 0, 2, 0 };
                    type = "video/mp4";
                }
                else
                {
                    string text = new StreamReader(context.Request.InputStream).ReadToEnd();
                    JsonObject data = string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text).AsObject();
                    JsonObject answer;
                    lock (Gate)
                        answer = Route(path, data, context.Request.Headers["App-Slug"] ?? (string)data["slug"]);
                    body = Encoding.UTF8.GetBytes(answer.ToJsonString().Replace("{host}", BaseUrl));
                }
            }
            catch (CloudError error)
            {
                status = error.Status;
                body = Encoding.UTF8.GetBytes(new JsonObject { ["error"] = new JsonObject { ["status"] = error.Code, ["message"] = error.Message } }.ToJsonString());
            }
            catch (Exception error)
            {
                status = 500;
                body = Encoding.UTF8.GetBytes(new JsonObject { ["error"] = new JsonObject { ["status"] = "UNKNOWN_ERROR", ["message"] = error.Message } }.ToJsonString());
            }
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = type;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private static JsonObject Route(string path, JsonObject data, string slug)
        {
            JsonObject app = (JsonObject)(_store["applications"].AsArray().FirstOrDefault(a => (string)a["slug"] == slug) ?? _store["applications"][0]);
            JsonObject modules = app["modules_config"].AsObject();
            JsonArray chests = _store["user_chests"].AsArray();
            switch (path)
            {
                case "/public/application/get":
                    return Reply("application", app);
                case "/admin/application/module/update":
                    // Merges the given keys into one module's configuration.
                    string module = (string)data["module"] ?? throw new CloudError(400, "BAD_REQUEST", "No module");
                    if (!(modules[module] is JsonObject config))
                        modules[module] = config = new JsonObject();
                    foreach (var pair in data["config"]?.AsObject() ?? new JsonObject())
                        config[pair.Key] = pair.Value?.DeepClone();
                    return Reply("application", app);
                case "/daily_reward/get":
                    return Reply("daily_reward", modules["daily_reward"]["rewards"]);
                case "/shop/catalogue/get":
                    return Reply("catalogue", _store["catalogue"]);
                case "/achievement/get":
                    return Reply("achievements", _store["achievements"]);
                case "/public/random_names/get":
                    return Reply("names", _store["rider_names"]);
                case "/public/cross_promotion/get/config":
                    string format = (string)data["format"];
                    return Reply("applications", new JsonArray(Apps((string)data["platform"])
                        .Where(a => a["cross_promotion"]["medias"][format] != null).Select(a => a.DeepClone()).ToArray()));
                case "/public/application/get/others":
                    return Reply("applications", new JsonArray(Apps((string)data["platform"]).Select(a => a.DeepClone()).ToArray()));
                case "/signed/ads/reward/video/create":
                    _store["action_tokens"].AsArray().Add(data.DeepClone());
                    return Reply("action_token", data);
                case "/chest/get/mine":
                    return Reply("chests", chests);
                case "/chest/activate":
                    FindChest(data)["activatedAt"] = Now();
                    return Reply("chests", chests);
                case "/chest/claim":
                    JsonObject claimed = FindChest(data);
                    double activatedAt = (double)claimed["activatedAt"];
                    if (activatedAt <= 0 || Now() - activatedAt < (double)claimed["activationTime"])
                        throw new CloudError(400, "BAD_REQUEST", "Chest activation time not over");
                    return Reply("chest", OpenChest(claimed));
                case "/chest/open":
                    JsonObject chest = FindChest(data);
                    if (data["action_token"] == null)
                        return Reply("chest", OpenChest(chest));
                    // With an action token (a watched video) the chest is accelerated instead.
                    if ((double)chest["activatedAt"] <= 0)
                        throw new CloudError(400, "BAD_REQUEST", "Chest not activated");
                    chest["activatedAt"] = (double)chest["activatedAt"] - (double)modules["chests"]["acceleration"];
                    return Reply("chests", chests);
                case "/chest/claim/free":
                    return Reply("chests", AddChest((string)modules["chests"]["free_chest"]));
                case "/chest/buy":
                    for (int i = 0; i < Math.Max(1, (int?)data["quantity"] ?? 1); i++)
                        AddChest((string)data["product_id"]);
                    return Reply("chests", chests);
            }
            if (path.StartsWith("/public/cross_promotion/click/") || path.StartsWith("/public/cross_promotion/impression/"))
            {
                JsonObject clicks = _store["clicks"].AsObject();
                clicks[path] = ((int?)clicks[path] ?? 0) + 1;
                return Reply("count", clicks[path]);
            }
            throw new CloudError(404, "NOT_FOUND", "No route " + path);
        }

        private static JsonObject Reply(string rootKey, JsonNode value)
        {
            return new JsonObject { [rootKey] = value?.DeepClone() };
        }

        private static double Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>The studio's other apps; an empty platform gives them all.</summary>
        private static JsonNode[] Apps(string platform)
        {
            return _store["apps"].AsArray().Where(a => string.IsNullOrEmpty(platform) || a["cross_promotion"]["links"][platform] != null).ToArray();
        }

        private static JsonObject Product(string categoryId, string productId)
        {
            JsonNode category = _store["catalogue"]["categories"].AsArray().FirstOrDefault(c => (string)c["category_id"] == categoryId);
            return (JsonObject)(category?["products"].AsArray().FirstOrDefault(p => (string)p["product_id"] == productId)
                                ?? throw new CloudError(404, "NOT_FOUND", "No product " + categoryId + "/" + productId));
        }

        private static JsonObject FindChest(JsonObject data)
        {
            string id = (string)data["user_category_product_ownership_id"];
            return (JsonObject)(_store["user_chests"].AsArray().FirstOrDefault(c => (string)c["user_category_product_ownership_id"] == id)
                                ?? throw new CloudError(404, "NOT_FOUND", "No chest " + id));
        }

        private static JsonObject AddChest(string productId)
        {
            JsonObject chest = Product("chests", productId).DeepClone().AsObject();
            chest["category_id"] = "chests";
            chest["user_category_product_ownership_id"] = Guid.NewGuid().ToString();
            chest["activatedAt"] = 0.0;
            _store["user_chests"].AsArray().Add(chest);
            return chest;
        }

        /// <summary>
        /// Removes the chest from the player's chests and lists the products drawn for it: per
        /// element a category by weight, a level by weight, then a product of that level.
        /// </summary>
        private static JsonObject OpenChest(JsonObject chest)
        {
            _store["user_chests"].AsArray().Remove(chest);
            JsonArray products = new JsonArray();
            foreach (JsonNode element in chest["probabilities"].AsArray())
            {
                JsonNode[] types = element["type"].AsArray().ToArray();
                JsonNode type = types[Draw(types.Select(t => (int)t["probability"]).ToArray())];
                int level = Draw(element["level"].AsArray().Select(l => (int)l).ToArray());
                JsonNode category = _store["catalogue"]["categories"].AsArray().First(c => (string)c["category_id"] == (string)type["category_id"]);
                JsonNode[] candidates = category["products"].AsArray().Where(p => (int?)p["level"] == level).ToArray();
                if (candidates.Length == 0)
                    candidates = category["products"].AsArray().ToArray();
                products.Add(new JsonObject
                {
                    ["category_id"] = (string)type["category_id"],
                    ["product_id"] = (string)candidates[Random.Next(candidates.Length)]["product_id"],
                    ["quantity"] = (int)type["quantity"]
                });
            }
            chest["products"] = products;
            return chest;
        }

        private static int Draw(int[] weights)
        {
            int rand = Random.Next(Math.Max(1, weights.Sum()));
            for (int i = 0; i < weights.Length; i++)
            {
                rand -= weights[i];
                if (rand < 0)
                    return i;
            }
            return 0;
        }

        /// <summary>An 8x8 PNG of one colour taken from the file name.</summary>
        private static byte[] Png(string name)
        {
            int seed = name.Aggregate(17, (h, c) => h * 31 + c);
            byte[] pixel = { (byte)seed, (byte)(seed >> 8), (byte)(seed >> 16) };
            MemoryStream raw = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = 0; y < 8; y++)
                {
                    zlib.WriteByte(0);
                    for (int x = 0; x < 8; x++)
                        zlib.Write(pixel, 0, 3);
                }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", new byte[] { 0, 0, 0, 8, 0, 0, 0, 8, 8, 2, 0, 0, 0 });
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] content = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in content)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            png.Write(BigEndian((uint)data.Length));
            png.Write(content);
            png.Write(BigEndian(~crc));
        }

        private static byte[] BigEndian(uint value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private class CloudError : Exception
        {
            public CloudError(int status, string code, string message) : base(message)
            {
                Status = status;
                Code = code;
            }

            public int Status { get; }
            public string Code { get; }
        }
    }
}
