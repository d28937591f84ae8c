// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: real HTTP through HttpClient, run on a task.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public const string kHttpVerbGET = "GET";

        private static readonly HttpClient client = new HttpClient();
        private readonly string url;
        private readonly string method;
        private UnityWebRequestAsyncOperation operation;
        private volatile bool done;
        private long received;
        private long expected = -1;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public DownloadHandler downloadHandler { get; set; }

        public bool isDone => done;

        public bool isNetworkError { get; private set; }

        public bool isHttpError { get; private set; }

        public string error { get; private set; }

        public float downloadProgress => done ? 1f : expected > 0 ? (float)received / expected : 0f;

        /// <summary>
        /// Each call creates a new operation and starts another send on a task. Unity instead
        /// throws InvalidOperationException when a request that has already been sent is sent
        /// again.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            operation = new UnityWebRequestAsyncOperation();
            Task.Run(SendAsync);
            return operation;
        }

        private async Task SendAsync()
        {
            try
            {
                using HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
                using HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
                expected = response.Content.Headers.ContentLength ?? -1;
                using Stream body = await response.Content.ReadAsStreamAsync();
                byte[] buffer = new byte[81920];
                int read;
                while ((read = await body.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    downloadHandler?.ReceiveData(buffer, read);
                    received += read;
                }
                if (!response.IsSuccessStatusCode)
                {
                    isHttpError = true;
                    error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
            finally
            {
                try
                {
                    downloadHandler?.CompleteContent();
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = e.Message;
                }
                done = true;
                operation.MarkDone();
            }
        }
    }

    /// <summary>The operation a coroutine waits on: done when the response has arrived.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerTexture() };
        }
    }
}
