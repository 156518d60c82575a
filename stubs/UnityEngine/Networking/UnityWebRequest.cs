// Stand-in for UnityEngine.Networking (UnityWebRequest, its upload and download handlers) and UnityEngine.WWWForm.
// Requests are real HTTP through System.Net.Http, sent synchronously inside SendWebRequest(): the returned operation
// is already done, so a coroutine that yields it goes on in the next frame with the answer in place.
using System;
using System.Collections.Generic;
using System.Linq;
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
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { payload = data; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] received;
        public byte[] data => received;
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
            ProtocolError,
            DataProcessingError
        }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbDELETE = "DELETE";

        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>Seconds; 0 means no timeout.</summary>
        public int timeout { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        /// <summary>The string is sent URL-escaped as a form body, as in Unity.</summary>
        public static UnityWebRequest Post(string uri, string postData) =>
            Post(uri, Uri.EscapeDataString(postData ?? ""), "application/x-www-form-urlencoded");

        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            UploadHandlerRaw upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UploadHandlerRaw upload = new UploadHandlerRaw(formData.data) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
        }

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> field in formFields) form.AddField(field.Key, field.Value);
            return Post(uri, form);
        }

        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));

        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;

        string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out string value) ? value : null;

        public string GetResponseHeader(string name) =>
            responseHeaders.FirstOrDefault(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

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
                    using (System.Threading.CancellationTokenSource cancel = timeout > 0
                        ? new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout))
                        : new System.Threading.CancellationTokenSource())
                    using (HttpResponseMessage response = client.Send(request, cancel.Token))
                    {
                        responseCode = (long)response.StatusCode;
                        responseHeaders = response.Headers.Concat(response.Content.Headers)
                            .GroupBy(h => h.Key).ToDictionary(g => g.Key, g => string.Join(", ", g.SelectMany(h => h.Value)));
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
            catch (OperationCanceledException)
            {
                result = Result.ConnectionError;
                error = "Request timeout";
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
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }
}

namespace UnityEngine
{
    /// <summary>Form fields sent URL-encoded (application/x-www-form-urlencoded).</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));

        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
    }
}
