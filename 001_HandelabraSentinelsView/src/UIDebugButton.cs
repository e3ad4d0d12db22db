/*
 * Logs each custom property of the current multiplayer room as "key: value", and does nothing when
 * not in a room.
 */
using UnityEngine;

using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class UIDebugButton : MonoBehaviour
    {
        public void OutputRoomProperties()
        {
            if (MultiplayerManager.IsInRoom)
            {
                var room = MultiplayerManager.Instance.Client.CurrentRoom;
                var hash = room.CustomProperties;
                foreach(var key in hash.Keys)
                {
                    Debug.Log(key + ": " + hash[key]);
                }
            }
        }
    }
}
