/*
 * Relays NGUI drops received on this object, such as a player marker, to the nearest
 * GameSetupDropHandler found through its parents, and warns when there is none.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class GameSetupDropForwarder : MonoBehaviour
    {
        public void OnDrop(GameObject gameObject)
        {
            GameSetupDropHandler gameSetupDropHandler = NGUITools.FindInParents<GameSetupDropHandler>(this.gameObject);
            if (gameSetupDropHandler != null)
            {
                gameSetupDropHandler.OnDrop(gameObject);
            }
            else
            {
                Debug.LogWarning("Could not find a GameSetupDropHandler!", this);
            }
        }
    }
}
