// Stand-in for the Unity engine, written for this project so that the game's scripts build and run
// without Unity. It is not Unity's code: only the members the game calls. The settings are static
// properties (tests may set them in process) whose defaults come from environment variables.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer, Android }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public static class Application
    {
        static string Env(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        // UNITY_DATAPATH, else the folder of the running program (StreamingAssets is copied there).
        static string dataPathValue;
        public static string dataPath
        {
            get { return dataPathValue ?? (dataPathValue = Env("UNITY_DATAPATH", AppContext.BaseDirectory.TrimEnd('/', '\\'))); }
            set { dataPathValue = value; }
        }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        static string productNameValue;
        public static string productName
        {
            get { return productNameValue ?? (productNameValue = Env("UNITY_PRODUCTNAME", "深渊")); }
            set { productNameValue = value; }
        }

        static string versionValue;
        public static string version
        {
            get { return versionValue ?? (versionValue = Env("UNITY_VERSION", "1.0")); }
            set { versionValue = value; }
        }

        public static string companyName { get; set; } = "DefaultCompany";
        public static string installerName { get; set; } = "";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;

        // UNITY_INTERNET=none: NotReachable.
        static NetworkReachability? reachability;
        public static NetworkReachability internetReachability
        {
            get
            {
                if (reachability == null)
                    reachability = string.Equals(Env("UNITY_INTERNET", ""), "none", StringComparison.OrdinalIgnoreCase)
                        ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                return reachability.Value;
            }
            set { reachability = value; }
        }

        /// <summary>
        /// Only writes the address to standard output, whereas Unity opens it in the system's
        /// browser or URL handler.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }

        public static void Quit()
        {
            // Unity shuts the player down, whereas this stub prints and sets a flag for its host
            // loop instead.
            Console.WriteLine("Quit");
            StandIn.Player.QuitRequested = true;
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Always Windows in this stub, whereas Unity reports the family of the machine actually
        /// running the game.
        /// </summary>
        public static OperatingSystemFamily operatingSystemFamily { get { return OperatingSystemFamily.Windows; } }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        /// <summary>
        /// The fullscreen argument is ignored and the new size is readable at once, whereas Unity
        /// applies a resolution change only after the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class Handheld
    {
        public static void Vibrate() { Console.WriteLine("Vibrate"); }
    }

    public static class GUIUtility
    {
        static string copyBuffer = "";
        /// <summary>
        /// An in-process string rather than the system clipboard that Unity uses. A null assignment
        /// is stored as an empty string.
        /// </summary>
        public static string systemCopyBuffer
        {
            get { return copyBuffer; }
            set { copyBuffer = value ?? ""; Console.WriteLine("systemCopyBuffer " + StandIn.Player.Escape(copyBuffer)); }
        }
    }

    // The console: standard error.
    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
        public static void Log(object message) { Console.Error.WriteLine(Text(message)); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + Text(message)); }
        internal static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    // A fixed frame of 1/60 s, scaled by timeScale.
    public static class Time
    {
        const float frame = 1f / 60f;
        static double now;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get { return frame * timeScale; } }
        public static float time { get { return (float)now; } }
        internal static void Advance() { now += deltaTime; }
    }
}
