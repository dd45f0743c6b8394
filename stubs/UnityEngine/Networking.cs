// Stands in for the Unity engine (no engine runs here): UnityWebRequest on file paths and file://
// addresses, done at once (isDone is true as soon as SendWebRequest returns). There is no network.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool _isDone;

        public bool isDone { get { return _isDone; } }
        public float progress { get { return _isDone ? 1f : 0f; } }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] _data = new byte[0];

        public byte[] data { get { return _data; } }
        public string text { get { return Encoding.UTF8.GetString(_data); } }

        public void Dispose() { }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] _data;

        public byte[] data { get { return _data; } }

        public void Dispose() { }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPUT = "PUT";

        private bool _isDone;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool isDone { get { return _isDone; } }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isNetworkError { get { return error != null; } }
        public bool isHttpError { get { return false; } }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandler() };
        }

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, kHttpVerbPUT)
            {
                downloadHandler = new DownloadHandler(),
                uploadHandler = new UploadHandler { _data = bodyData ?? new byte[0] }
            };
        }

        /// <summary>GET reads the file, PUT writes the body to it; done before it returns. Other addresses fail (no network here).</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                string path = LocalPath(url);
                if (path == null)
                    error = "Cannot connect to destination host";
                else if (method == kHttpVerbPUT)
                {
                    string folder = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
                    File.WriteAllBytes(path, uploadHandler != null && uploadHandler._data != null ? uploadHandler._data : new byte[0]);
                    responseCode = 200;
                }
                else if (File.Exists(path))
                {
                    if (downloadHandler != null) downloadHandler._data = File.ReadAllBytes(path);
                    responseCode = 200;
                }
                else
                    error = "Cannot find file: " + path;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            _isDone = true;
            return new UnityWebRequestAsyncOperation { _isDone = true, webRequest = this };
        }

        /// <summary>A plain path, or a file:// address; null for any other address.</summary>
        private static string LocalPath(string address)
        {
            if (string.IsNullOrEmpty(address)) return null;
            if (address.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                Uri uri;
                if (Uri.TryCreate(address, UriKind.Absolute, out uri)) return uri.LocalPath;
                return address.Substring(5).TrimStart('/').Insert(0, "/");
            }
            if (address.Contains("://")) return null;
            return address;
        }

        public void Dispose() { }
    }
}
