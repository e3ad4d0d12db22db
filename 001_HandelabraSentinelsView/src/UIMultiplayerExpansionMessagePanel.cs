using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Tells the host which of the room's required expansion packs a player does not own.
    /// </summary>
    public class UIMultiplayerExpansionMessagePanel : MonoBehaviour
    {
        public UILabel MessageLabel;

        public void CheckPlayerDLC(Player player)
        {
            var owned = MultiplayerManager.GetPlayerCommaSeparatedProperty(SentinelsClient.PlayerOwnedExpansionsKey, player);
            // Expansions are named by title where the product data knows them, else by identifier.
            var missing = MultiplayerManager.GetRoomCommaSeparatedProperty(SentinelsClient.RoomRequiredExpansionsKey).Where(e => !owned.Contains(e))
                .Select(e => DLCHelper.ProductDataModel?.AllExpansions.FirstOrDefault(x => x.Identifier == e)?.Title ?? e).ToList();
            string name = MultiplayerManager.GetPlayerDisplayName(player.NickName);
            MessageLabel.text = missing.Count == 0 ? name + " owns all the required expansion packs." : name + " does not own " + missing.ToCommaList() + ".";
        }
    }
}
