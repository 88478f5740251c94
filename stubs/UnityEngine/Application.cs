// Stand-in for Unity's Application, Time, Screen, Input and Debug, with the settings the host and tests change.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }
    public enum SystemLanguage { English, Japanese }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HiddenObjectGame");
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static RuntimePlatform platform
        {
            // Gives the host's OS, so never Android or IPhonePlayer as on a device.
            get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
        }

        // Happens at the end of the frame (Engine.Frame).
        public static void LoadLevel(string name) { Engine.pendingLevel = name; }
        /// <summary>
        /// Only prints the address; Unity would open it in a browser.
        /// </summary>
        public static void OpenURL(string url) { Engine.Print("OpenURL " + url); }
        public static void Quit() { Engine.Print("Quit"); Engine.quitRequested = true; }
    }

    public static class Time
    {
        public static float deltaTime { get { return Engine.step; } }
        public static float time { get { return (float)Engine.time; } }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 640 by 1136, unlike Unity, which reports the real screen size.
        /// </summary>
        public static int width { get { return 640; } }
        public static int height { get { return 1136; } }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Print(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Engine.Print("Error: " + message); }
    }
}
