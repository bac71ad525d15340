// Stand-in for Steamworks.NET's SteamAPI: Steam counts as running when the SteamAppId environment variable holds the id of the app it started, as Steam sets it for a game it launches.
using System;

namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>
        /// The id of the running app; 0 while the API is not started.
        /// </summary>
        internal static uint AppId { get; private set; }

        /// <summary>
        /// False, with nothing started, when no app id is set.
        /// </summary>
        public static bool Init()
        {
            uint appId;
            if (!uint.TryParse(Environment.GetEnvironmentVariable("SteamAppId"), out appId) || appId == 0)
            {
                return false;
            }
            AppId = appId;
            return true;
        }

        /// <summary>
        /// Delivers the answers that arrived since the last call to the handlers registered for them.
        /// </summary>
        public static void RunCallbacks()
        {
            CallbackDispatcher.Run();
        }

        /// <summary>
        /// Drops the handlers, the undelivered answers and the stats in memory; stored stats stay.
        /// </summary>
        public static void Shutdown()
        {
            AppId = 0;
            CallbackDispatcher.Clear();
            SteamUserStats.Unload();
        }
    }
}
