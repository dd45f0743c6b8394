// Stands in for the Unity engine (no engine runs here): UnityWebRequest on file paths and file://
// addresses, done at once (isDone is true as soon as SendWebRequest returns). There is no network.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>The operations here are done when they start, so a handler runs as it is added.</summary>
        public event Action<AsyncOperation> completed { add { value(this); } remove { } }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        internal byte[] _data = new byte[0];

        public string text { get { return Encoding.UTF8.GetString(_data); } }
    }

    public class UploadHandler
    {
        internal byte[] _data;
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

        /// <summary>GET reads the file, PUT writes the body to it; done before it returns. Other addresses do nothing (no network here).</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                string path = LocalPath(url);
                if (path != null && method == kHttpVerbPUT)
                {
                    string folder = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
                    File.WriteAllBytes(path, uploadHandler != null && uploadHandler._data != null ? uploadHandler._data : new byte[0]);
                }
                else if (path != null && File.Exists(path) && downloadHandler != null)
                    downloadHandler._data = File.ReadAllBytes(path);
            }
            catch (Exception)
            {
                // A failed read or write does nothing more.
            }
            _isDone = true;
            return new UnityWebRequestAsyncOperation();
        }

        /// <summary>Nothing native is held here.</summary>
        public void Dispose() { }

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
    }
}
