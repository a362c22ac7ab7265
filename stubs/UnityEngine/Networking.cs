// Stand-in for the Unity engine's UnityEngine.Networking: UnityWebRequest doing real HTTP with System.Net.Http.
// SendWebRequest completes the request at once (synchronously) and returns a finished operation.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";

        static readonly HttpClient client = new HttpClient();

        public string url;
        public string method = kHttpVerbGET;
        public DownloadHandler downloadHandler;

        public UnityWebRequest(string url) { this.url = url; }

        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };

        /// <summary>Sends the request and waits for the answer; the returned operation is already done.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                using var response = client.Send(new HttpRequestMessage(new HttpMethod(method), url));
                responseCode = (long)response.StatusCode;
                var body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                isHttpError = !response.IsSuccessStatusCode;
                if (isHttpError) error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                // An error answer's body is received too, as the engine does (a file handler writes it).
                downloadHandler?.Receive(body);
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException)
            {
                isNetworkError = true;
                error = "Cannot connect to destination host: " + e.Message;
            }
            var operation = new UnityWebRequestAsyncOperation { webRequest = this };
            operation.Complete();
            return operation;
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public abstract class DownloadHandler
    {
        public byte[] data { get; private set; }

        internal virtual void Receive(byte[] body) => data = body;
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>Writes a successful answer's body to its path.</summary>
    public class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;

        /// <summary>A request is never aborted here, so no partial file is left either way.</summary>
        public bool removeFileOnAbort;

        public DownloadHandlerFile(string path) { this.path = path; }

        internal override void Receive(byte[] body) => File.WriteAllBytes(path, body);
    }
}
