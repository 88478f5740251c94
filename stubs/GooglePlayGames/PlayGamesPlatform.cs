// Stand-in for Google Play Games' PlayGamesPlatform: Activate prints; Social's sign-in lives in the engine stand-in.
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform sInstance;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Activate()
        {
            Engine.Print("PlayGamesPlatform.Activate");
            if (sInstance == null) sInstance = new PlayGamesPlatform();
            return sInstance;
        }
    }
}
