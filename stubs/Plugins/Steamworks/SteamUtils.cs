// Stand-in for Steamworks.NET's SteamUtils: the running app's id.
namespace Steamworks
{
    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return (AppId_t)SteamAPI.AppId;
        }
    }
}
