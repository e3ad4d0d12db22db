#define USE_CUSTOM_HOLOVILLE
#define DEBUG_CODE

using Holoville.HOTween;

using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// This class should not be used by itself. The messages sent by the subclasses contain
    /// the PlayerID.
    /// </summary>
    public class BaseRemoteRequest
    {
        /// <summary>
        /// Subclasses add their fields to the same hashtable, so they must not use "p" as a key.
        /// </summary>
        private const string PlayerIDKey = "p";

        public BaseRemoteRequest(int playerID)
        {
            PlayerID = playerID;
        }

        public BaseRemoteRequest(ExitGames.Client.Photon.Hashtable hash)
        {
            // The hashtable must hold an int under "p"; a missing key or a value of another type
            // makes this cast throw.
            PlayerID = (int)hash[PlayerIDKey];
        }

        public int PlayerID { get; private set; }

        public virtual ExitGames.Client.Photon.Hashtable ToHashtable()
        {
            return new ExitGames.Client.Photon.Hashtable
            {
                { PlayerIDKey, PlayerID }
            };
        }
    }
}
