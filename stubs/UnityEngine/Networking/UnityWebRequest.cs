// Stand-in for UnityEngine.Networking (UnityWebRequest, its upload and download handlers).
// Requests are real HTTP through System.Net.Http, sent synchronously inside SendWebRequest(): the returned operation
// is already done, so a coroutine that yields it goes on in the next frame with the answer in place.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] payload;
        public byte[] data => payload;
        public string contentType { get; set; }
        /// <summary>
        /// This does nothing here. In Unity, disposing a handler frees its native buffer.
        /// </summary>
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { payload = data; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] received;
        public string text => received == null ? null : Encoding.UTF8.GetString(received);
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;

        string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out string value) ? value : null;

        /// <summary>Sends the request and waits for the answer (real HTTP); the operation returned is done.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Send();
            operation.Complete();
            return operation;
        }

        void Send()
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url))
                {
                    if (uploadHandler != null && uploadHandler.data != null)
                    {
                        request.Content = new ByteArrayContent(uploadHandler.data);
                        string contentType = GetRequestHeader("Content-Type") ?? uploadHandler.contentType ?? "application/octet-stream";
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                    }
                    foreach (KeyValuePair<string, string> header in requestHeaders)
                    {
                        if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                            request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    using (HttpResponseMessage response = client.Send(request))
                    {
                        responseCode = (long)response.StatusCode;
                        byte[] body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        if (downloadHandler != null)
                        {
                            downloadHandler.received = body;
                            downloadHandler.isDone = true;
                        }
                        if (responseCode >= 400)
                        {
                            result = Result.ProtocolError;
                            error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                        else result = Result.Success;
                    }
                }
            }
            catch (HttpRequestException)
            {
                result = Result.ConnectionError;
                error = "Cannot connect to destination host";
            }
            catch (Exception e) when (e is UriFormatException || e is InvalidOperationException || e is FormatException)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
            isDone = true;
        }

        public void Dispose()
        {
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }
}
