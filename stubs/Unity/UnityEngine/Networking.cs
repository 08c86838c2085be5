// Stand-in for UnityEngine.Networking.UnityWebRequest: Get reads a local file (a path or a file:// address).
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal string content;
        public string text => content;
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError }

        readonly string url;
        Result resultValue = Result.InProgress;
        string errorValue;
        readonly DownloadHandler handler = new DownloadHandler();

        UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public Result result => resultValue;
        public string error => errorValue;
        public DownloadHandler downloadHandler => handler;

        /// <summary>
        /// Unlike Unity, where the request runs in the background with result InProgress until it
        /// finishes, this reads the file at once, so result and text are final before this returns.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string path = url.StartsWith("file://") ? Uri.UnescapeDataString(new Uri(url).LocalPath) : url;
            if (File.Exists(path))
            {
                handler.content = File.ReadAllText(path);
                resultValue = Result.Success;
            }
            else
            {
                errorValue = "Cannot connect to destination host";
                resultValue = Result.ConnectionError;
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose() { }
    }
}
