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
        /// True while a request of this process is on its way or being answered, for half a
        /// second after an answer, while the app's callback reads it, and while work waits for a
        /// pool thread (a callback that has not yet run).
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return Volatile.Read(ref _busy) > 0 || Volatile.Read(ref _inFlight) > 0 || ThreadPool.PendingWorkItemCount > 0 ||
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
                _ = Serve(client);
            }
        }

        private async Task Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var requestLine = await reader.ReadLineAsync() ?? "";
                    string line;
                    while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync())) { }
                    // The network's own delay: on a phone an answer never comes at once.
                    await Task.Delay(NetworkDelay);
                    var parts = requestLine.Split(' ');
                    Answer answer;
                    try
                    {
                        var url = new Uri(parts[1]);
                        lock (Requests) Requests.Add(url.OriginalString);
                        answer = await AnswerFor(url);
                    }
                    catch (FileNotFoundException) { answer = new Answer(); }
                    catch (Exception ex) { answer = new Answer { Status = 500, Type = "text/plain", Body = Encoding.UTF8.GetBytes(ex.Message) }; }
                    if (answer.Body == null) answer = new Answer { Status = 404, Type = "text/plain", Body = Encoding.UTF8.GetBytes("Not found") };
                    var head = "HTTP/1.1 " + answer.Status + " " + (answer.Status == 200 ? "OK" : answer.Status == 404 ? "Not Found" : "Error") + "\r\n" +
                               "Content-Type: " + answer.Type + "\r\nContent-Length: " + answer.Body.Length + "\r\nConnection: close\r\n\r\n";
                    var headBytes = Encoding.ASCII.GetBytes(head);
                    await stream.WriteAsync(headBytes, 0, headBytes.Length);
                    await stream.WriteAsync(answer.Body, 0, answer.Body.Length);
                }
            }
            catch (IOException) { }
            finally { Interlocked.Decrement(ref _busy); }
        }

        /// <summary>One answer: its status, content type and body (null for 404).</summary>
        private class Answer
        {
            public int Status = 200;
            public string Type = "application/json";
            public byte[] Body;
        }

        /// <summary>The answer to one URL; a data file it needs and lacks is a 404.</summary>
        private async Task<Answer> AnswerFor(Uri url)
        {
            var answer = new Answer();
            var query = ParseQuery(url.Query);
            if (url.Host == "pipes.yahoo.com")
            {
                string id;
                query.TryGetValue("_id", out id);
                if (query.ContainsKey("videoid")) answer.Body = Json(VideoLookup(query["videoid"]));
                else if (id == "YOUR_NEURONS_PIPE_ID") answer.Body = Json(Feed(NeuronsItems()));
                else if (id == "d6c05a02fcaf26f791cee802a6026c50") answer.Body = Json(Feed(Search(query)));
                else if (id == "YOUR_NEWS_PIPE_ID") answer.Body = File.ReadAllBytes(Path.Combine(_data, "ralbezo-news.json"));
                else if (id == "YOUR_FEED_PIPE_ID" && query.ContainsKey("feedurl")) answer.Body = Section(query["feedurl"]);
                return answer;
            }
            if (url.Host == "api.microsofttranslator.com" && url.AbsolutePath == "/V2/Http.svc/Speak")
            {
                answer.Type = "audio/wav";
                string text;
                if (query.TryGetValue("text", out text)) answer.Body = await Speak(text);
                return answer;
            }
            if (Regex.IsMatch(url.AbsolutePath, @"\.(jpe?g|png)$", RegexOptions.IgnoreCase) && DataMentions(url.OriginalString))
            {
                answer.Type = "image/jpeg";
                answer.Body = File.ReadAllBytes(Path.Combine(_data, "placeholder.jpg"));
            }
            return answer;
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

        /// <summary>
        /// A pipe answer with the escaped rtsp addresses of the video, low quality first, as a feed
        /// lists its formats, when the data holds it.
        /// </summary>
        private JsonObject VideoLookup(string videoId)
        {
            var items = new JsonArray();
            var known = Directory.GetFiles(_data, "*.json").Any(f => Regex.IsMatch(File.ReadAllText(f), @"(v=|/videos/|:video:)" + Regex.Escape(videoId) + @"\b"));
            if (known && videoId.Length > 0)
                foreach (var file in new[] { "video.3gp", "video-hq.3gp" })
                    items.Add(new JsonObject { ["content"] = "rtsp://v1.cache.youtube.example/" + videoId + "/" + file });
            return new JsonObject { ["count"] = items.Count, ["value"] = new JsonObject { ["items"] = items } };
        }

        /// <summary>How long espeak-ng may take for one text before the answer fails.</summary>
        public static readonly TimeSpan SpeechTimeLimit = TimeSpan.FromSeconds(20);

        /// <summary>The text spoken by Debian's espeak-ng, as WAV; the text comes after "--", so none is read as an option.</summary>
        private static async Task<byte[]> Speak(string text)
        {
            var file = Path.GetTempFileName();
            try
            {
                var start = new ProcessStartInfo("espeak-ng") { UseShellExecute = false, RedirectStandardError = true };
                foreach (var argument in new[] { "-w", file, "--", text }) start.ArgumentList.Add(argument);
                using (var process = Process.Start(start))
                using (var limit = new CancellationTokenSource(SpeechTimeLimit))
                {
                    var errors = process.StandardError.ReadToEndAsync();
                    try { await process.WaitForExitAsync(limit.Token); }
                    catch (OperationCanceledException) { process.Kill(); throw new TimeoutException("espeak-ng took too long"); }
                    await errors;
                    if (process.ExitCode != 0) throw new InvalidOperationException("espeak-ng failed");
                }
                return await File.ReadAllBytesAsync(file);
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
