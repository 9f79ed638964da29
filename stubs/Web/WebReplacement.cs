// Replacement for the web services that the apps call and that cannot be had here (Yahoo Pipes is
// gone). A small HTTP proxy on 127.0.0.1: the apps' HTTP goes through it (WebRequest.DefaultWebProxy)
// with their URLs unchanged, and each answer is computed from the request and the files in data/.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Web.StandIn
{
    public class WebReplacement : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string _data;
        private int _busy;

        public WebReplacement(string dataFolder = null)
        {
            _data = dataFolder ?? Path.Combine(AppContext.BaseDirectory, "data");
            _listener.Start();
            Address = new Uri("http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/");
            WatchRequests();
            Task.Run(AcceptLoop);
            WarmUp();
        }

        /// <summary>
        /// One request through the proxy before the app's, so that .NET's HTTP stack is loaded and
        /// the app's first request is on its way at once, as a phone's would be.
        /// </summary>
        private void WarmUp()
        {
            var request = (HttpWebRequest)WebRequest.Create("http://warm-up.invalid/");
            request.Proxy = new WebProxy(Address);
            try { request.GetResponse().Dispose(); }
            catch (WebException) { }
            lock (Requests) Requests.Clear();
        }

        /// <summary>The proxy address to hand to WebRequest.DefaultWebProxy.</summary>
        public Uri Address { get; private set; }

        /// <summary>
        /// True while a request of this process is on its way or being answered, and for half a
        /// second after an answer, while the app's callback reads it.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return Volatile.Read(ref _busy) > 0 || Volatile.Read(ref _inFlight) > 0 ||
                       Environment.TickCount64 - Interlocked.Read(ref _lastAnswer) < 500;
            }
        }

        private static int _inFlight;
        private static long _lastAnswer;
        private static int _watching;

        /// <summary>Counts the process's HTTP requests from their start to their response, through .NET's own diagnostics.</summary>
        private static void WatchRequests()
        {
            if (Interlocked.Exchange(ref _watching, 1) == 1) return;
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name != "HttpHandlerDiagnosticListener") return;
                listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                {
                    if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref _inFlight);
                    else if (e.Key == "System.Net.Http.Response")
                    {
                        Interlocked.Exchange(ref _lastAnswer, Environment.TickCount64);
                        Interlocked.Decrement(ref _inFlight);
                    }
                }));
            }));
        }

        private class Observer<T> : IObserver<T>
        {
            private readonly Action<T> _next;
            public Observer(Action<T> next) { _next = next; }
            public void OnNext(T value) { _next(value); }
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        public static readonly TimeSpan NetworkDelay = TimeSpan.FromMilliseconds(250);

        /// <summary>Every URL asked for, in order.</summary>
        public readonly List<string> Requests = new List<string>();

        /// <summary>Makes this the proxy of the process's web requests.</summary>
        public void UseAsProxy()
        {
            WebRequest.DefaultWebProxy = new WebProxy(Address);
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                Interlocked.Increment(ref _busy);
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var requestLine = reader.ReadLine() ?? "";
                    string line;
                    while (!string.IsNullOrEmpty(line = reader.ReadLine())) { }
                    // The network's own delay: on a phone an answer never comes at once.
                    Thread.Sleep(NetworkDelay);
                    var parts = requestLine.Split(' ');
                    int status;
                    string type;
                    byte[] body;
                    try
                    {
                        var url = new Uri(parts[1]);
                        lock (Requests) Requests.Add(url.OriginalString);
                        body = Answer(url, out status, out type);
                    }
                    catch (Exception ex)
                    {
                        status = 500; type = "text/plain"; body = Encoding.UTF8.GetBytes(ex.Message);
                    }
                    if (body == null) { status = 404; type = "text/plain"; body = Encoding.UTF8.GetBytes("Not found"); }
                    var head = "HTTP/1.1 " + status + " " + (status == 200 ? "OK" : status == 404 ? "Not Found" : "Error") + "\r\n" +
                               "Content-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                    var headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(body, 0, body.Length);
                }
            }
            catch (IOException) { }
            finally { Interlocked.Decrement(ref _busy); }
        }

        /// <summary>The answer to one URL, or null for 404.</summary>
        public byte[] Answer(Uri url, out int status, out string type)
        {
            status = 200;
            type = "application/json";
            var query = ParseQuery(url.Query);
            if (url.Host == "pipes.yahoo.com")
            {
                string id;
                query.TryGetValue("_id", out id);
                if (query.ContainsKey("videoid")) return Json(VideoLookup(query["videoid"]));
                if (id == "YOUR_NEURONS_PIPE_ID") return Json(Feed(NeuronsItems()));
                if (id == "d6c05a02fcaf26f791cee802a6026c50") return Json(Feed(Search(query)));
                if (id == "YOUR_NEWS_PIPE_ID") return File.ReadAllBytes(Path.Combine(_data, "ralbezo-news.json"));
                if (id == "YOUR_FEED_PIPE_ID" && query.ContainsKey("feedurl")) return Section(query["feedurl"]);
                return null;
            }
            if (url.Host == "api.microsofttranslator.com" && url.AbsolutePath == "/V2/Http.svc/Speak")
            {
                type = "audio/wav";
                string text;
                return query.TryGetValue("text", out text) ? Speak(text) : null;
            }
            var file = Path.Combine(_data, url.Host, url.AbsolutePath.TrimStart('/'));
            if (url.AbsolutePath.Length > 1 && File.Exists(file)) { type = TypeOf(file); return File.ReadAllBytes(file); }
            if (Regex.IsMatch(url.AbsolutePath, @"\.(jpe?g|png)$", RegexOptions.IgnoreCase) && DataMentions(url.OriginalString))
            {
                type = "image/jpeg";
                return File.ReadAllBytes(Path.Combine(_data, "placeholder.jpg"));
            }
            return null;
        }

        private static string TypeOf(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                case ".json": return "application/json";
                default: return "application/octet-stream";
            }
        }

        /// <summary>Dates go out as the feed wrote them, "\/Date(ms)\/", which the apps' parser needs.</summary>
        private static byte[] Json(JsonNode node)
        {
            return Encoding.UTF8.GetBytes(node.ToJsonString().Replace("\"/Date(", "\"\\/Date(").Replace(")/\"", ")\\/\""));
        }

        private static JsonObject Feed(IEnumerable<JsonNode> items)
        {
            var array = new JsonArray(items.Select(i => i.DeepClone()).ToArray());
            return new JsonObject { ["count"] = array.Count, ["value"] = new JsonObject { ["title"] = "Neurons", ["items"] = array } };
        }

        private List<JsonNode> NeuronsItems()
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(_data, "neurons.json")))["items"].AsArray().ToList();
        }

        /// <summary>The channel's items (its YouTube user) whose title holds the text, in any case.</summary>
        private IEnumerable<JsonNode> Search(Dictionary<string, string> query)
        {
            string user, text;
            query.TryGetValue("neuron", out user);
            query.TryGetValue("searchString", out text);
            return NeuronsItems().Where(i => (string)i["user"] == user && !string.IsNullOrEmpty(user) &&
                ((string)i["title"]).IndexOf(text ?? "", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>A pipe answer with the escaped rtsp address of the video, when the data holds it.</summary>
        private JsonObject VideoLookup(string videoId)
        {
            var items = new JsonArray();
            var known = Directory.GetFiles(_data, "*.json").Any(f => Regex.IsMatch(File.ReadAllText(f), @"(v=|/videos/|:video:)" + Regex.Escape(videoId) + @"\b"));
            if (known && videoId.Length > 0)
                items.Add(new JsonObject { ["content"] = "rtsp://v1.cache.youtube.example/" + videoId + "/video.3gp" });
            return new JsonObject { ["count"] = items.Count, ["value"] = new JsonObject { ["items"] = items } };
        }

        /// <summary>The text spoken by Debian's espeak-ng, as WAV.</summary>
        private static byte[] Speak(string text)
        {
            var file = Path.GetTempFileName();
            try
            {
                var start = new ProcessStartInfo("espeak-ng") { UseShellExecute = false, RedirectStandardError = true };
                start.ArgumentList.Add("-w");
                start.ArgumentList.Add(file);
                start.ArgumentList.Add(text);
                using (var process = Process.Start(start))
                {
                    process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0) throw new InvalidOperationException("espeak-ng failed");
                }
                return File.ReadAllBytes(file);
            }
            finally { File.Delete(file); }
        }

        private byte[] Section(string feedUrl)
        {
            var match = Regex.Match(feedUrl, @"rss_(\w+)\.asp");
            var file = Path.Combine(_data, "ralbezo-section-" + match.Groups[1].Value + ".json");
            return match.Success && File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        private bool DataMentions(string url)
        {
            return Directory.GetFiles(_data, "*.json").Any(f => File.ReadAllText(f).Replace("\\/", "/").Contains(url));
        }

        public static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split(new[] { '=' }, 2);
                result[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
            return result;
        }

        public void Dispose() { _listener.Stop(); }
    }
}
