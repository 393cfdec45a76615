// Stand-in for the Unity engine (WWW and UnityEngine.Networking), written for this project so that
// the game's scripts build and run without Unity. It is not Unity's code: only the members the game
// calls. Only file:// urls are served, read at once; anything else is an error.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW
    {
        public string text { get; } = "";
        public string error { get; }
        public bool isDone { get { return true; } }

        public WWW(string url)
        {
            string path = Networking.UnityWebRequest.LocalPath(url, out string problem);
            if (path == null) { error = problem; return; }
            try { text = Encoding.UTF8.GetString(File.ReadAllBytes(path)); } // a BOM stays, as in Unity
            catch (Exception e) { error = e.Message; }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        readonly string url;
        internal Texture2D texture;
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return false; } }
        public string error { get; private set; }

        internal UnityWebRequest(string url) { this.url = url; }

        internal static string LocalPath(string url, out string problem)
        {
            problem = null;
            if (string.IsNullOrEmpty(url)) { problem = "Malformed URL"; return null; }
            if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { problem = "Cannot connect to destination host"; return null; }
            string path = Uri.UnescapeDataString(url.Substring("file://".Length));
            if (!File.Exists(path)) { problem = "Cannot connect to destination host: " + path + " not found"; return null; }
            return path;
        }

        // A file that exists gives a blank texture of the PNG's size (the pixels are not decoded).
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string path = LocalPath(url, out string problem);
            if (path == null) { isNetworkError = true; error = problem; }
            else
            {
                byte[] head = new byte[24];
                int read;
                using (FileStream f = File.OpenRead(path)) read = f.Read(head, 0, 24);
                bool png = read == 24 && head[1] == 'P' && head[2] == 'N' && head[3] == 'G';
                texture = png ? new Texture2D(BigEndian(head, 16), BigEndian(head, 20)) : new Texture2D(2, 2);
            }
            return new UnityWebRequestAsyncOperation { isDone = true, progress = 1f };
        }

        static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri); }
    }

    public static class DownloadHandlerTexture
    {
        public static Texture2D GetContent(UnityWebRequest www) { return www.texture; }
    }
}
