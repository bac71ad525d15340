// Stand-in for Steamworks.NET's result code, app id and the three user-stats callback structs.
namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultInvalidParam = 8,
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public static explicit operator AppId_t(uint value)
        {
            return new AppId_t { m_AppId = value };
        }

        public static explicit operator uint(AppId_t that)
        {
            return that.m_AppId;
        }
    }

    /// <summary>
    /// Steamworks.NET's struct also carries the user's m_steamIDUser; this stub has only the game
    /// id and result.
    /// </summary>
    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }
}
