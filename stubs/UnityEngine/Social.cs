// Stand-in for Unity's Social API (with Google Play Games active): sign-in follows the network setting; reports are printed.
using System;
using System.Globalization;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Engine.Print("ReportProgress " + achievementID + " " + ((float)progress).ToString(CultureInfo.InvariantCulture));
            // The callback always gets true here; on the real platform a failed report gives
            // false.
            if (callback != null) callback(true);
        }

        public static void ShowAchievementsUI() { Engine.Print("ShowAchievementsUI"); }

        class LocalUser : ILocalUser
        {
            public void Authenticate(Action<bool> callback)
            {
                bool ok = Application.internetReachability != NetworkReachability.NotReachable;
                Engine.Print("Social.Authenticate " + (ok ? "true" : "false"));
                if (callback != null) callback(ok);
            }
        }
    }
}
