/*
 * Leaves the multiplayer room when this object is clicked, passing on whether the player will
 * return later.
 */
#define DEBUG_CODE

using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class LeaveRoomOnClick : MonoBehaviour
    {
        public bool WillReturnLater;
         
        private void OnClick()
        {
            if(MultiplayerManager.IsInRoom)
            {
                MultiplayerManager.LeaveRoom(WillReturnLater);
            }
        }
    }
}
