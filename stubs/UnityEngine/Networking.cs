// Stand-in for the Unity engine: web requests (real HTTP on a background thread) and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        internal byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        readonly string url, method;
        readonly byte[] body;

        public int timeout;
        public DownloadHandler downloadHandler = new DownloadHandler();
        public bool isHttpError { get; private set; }
        public bool isNetworkError { get; private set; }
        public string error { get; private set; }

        UnityWebRequest(string url, string method, byte[] body)
        {
            this.url = url;
            this.method = method;
            this.body = body;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", null);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, "POST", formData.data);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            Thread thread = new Thread(() =>
            {
                Send();
                // isDone is set from the worker thread at any moment in a frame, whereas Unity
                // updates the operation on the main thread.
                op.progress = 1f;
                op.isDone = true;
            });
            thread.IsBackground = true;
            thread.Start();
            return op;
        }

        /// <summary>Nothing native to free here.</summary>
        public void Dispose() { }

        void Send()
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = method;
                if (timeout > 0) req.Timeout = timeout * 1000;
                if (body != null)
                {
                    req.ContentType = "application/x-www-form-urlencoded";
                    using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
                }
                using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
                    Read(res);
            }
            catch (WebException e)
            {
                HttpWebResponse res = e.Response as HttpWebResponse;
                if (res == null)
                {
                    isNetworkError = true;
                    error = e.Message;
                    return;
                }
                using (res) Read(res);
                isHttpError = true;
                error = "HTTP/1.1 " + (int)res.StatusCode + " " + res.StatusDescription;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }

        void Read(HttpWebResponse res)
        {
            using (StreamReader reader = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                downloadHandler.text = reader.ReadToEnd();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the scene at the end of this frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Runtime.RequestScene(sceneName, null);
        }

        /// <summary>Loaded in the background up to 0.9; activated at the end of the frame in which
        /// allowSceneActivation is true.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            // Progress is 0.9 at once, whereas Unity starts it at 0 and raises it as the scene
            // loads.
            AsyncOperation op = new AsyncOperation { progress = 0.9f };
            Runtime.RequestScene(sceneName, op);
            return op;
        }
    }
}
