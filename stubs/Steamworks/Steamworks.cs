// Stand-in for Steamworks.NET (Steam friends and Steam Cloud storage). Steam is not running and no
// user is signed in: nobody is known (empty name, offline, no relationship) and the cloud holds no
// files and takes none.
namespace Steamworks
{
    public enum EPersonaState { k_EPersonaStateOffline, k_EPersonaStateOnline, k_EPersonaStateBusy, k_EPersonaStateAway, k_EPersonaStateSnooze, k_EPersonaStateLookingToTrade, k_EPersonaStateLookingToPlay }

    public enum EFriendRelationship { k_EFriendRelationshipNone, k_EFriendRelationshipFriend }

    public struct AccountID_t
    {
        public uint m_AccountID;
    }

    /// <summary>A 64-bit Steam ID; its low 32 bits are the account ID.</summary>
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong steamID)
        {
            this.m_SteamID = steamID;
        }

        public AccountID_t GetAccountID()
        {
            return new AccountID_t { m_AccountID = (uint)(this.m_SteamID & 0xFFFFFFFFUL) };
        }
    }

    public static class SteamFriends
    {
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            return string.Empty;
        }

        public static EPersonaState GetFriendPersonaState(CSteamID steamIDFriend)
        {
            return EPersonaState.k_EPersonaStateOffline;
        }

        public static EFriendRelationship GetFriendRelationship(CSteamID steamIDFriend)
        {
            return EFriendRelationship.k_EFriendRelationshipNone;
        }
    }

    public static class SteamRemoteStorage
    {
        public static bool FileExists(string fileName)
        {
            return false;
        }

        public static int GetFileSize(string fileName)
        {
            return 0;
        }

        /// <summary>Returns the number of bytes read into data: none.</summary>
        public static int FileRead(string fileName, byte[] data, int dataSize)
        {
            return 0;
        }

        /// <summary>Returns whether the file was written: without a signed-in user it is not.</summary>
        public static bool FileWrite(string fileName, byte[] data, int dataSize)
        {
            return false;
        }
    }
}
