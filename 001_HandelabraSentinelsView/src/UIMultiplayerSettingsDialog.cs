using ExitGames.Client.Photon;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Dialog of room settings shown before a custom game is created. The settings it returns go
    /// into the new room's properties; CreateRoom fills the keys it leaves out from PlayerPrefs.
    /// </summary>
    public class UIMultiplayerSettingsDialog : MonoBehaviour
    {
        public UIButton CreateGameButton;
        public UIToggle OpenHandsToggle;
        public UIToggle EnforceRequiredExpansionsToggle;
        /// <summary>
        /// Lists the voting styles in the order of GameConstants.VotingStyle.
        /// </summary>
        public UIPopupList VotingStylePopupList;
        /// <summary>
        /// Lists numbers of public players as digits.
        /// </summary>
        public UIPopupList NumberOfPublicPlayersPopupList;

        public Hashtable GetMultiplayerSettings()
        {
            Hashtable settings = new Hashtable();
            settings[SentinelsClient.RoomOpenHandsKey] = OpenHandsToggle.value;
            settings[SentinelsClient.RoomEnforceRequiredExpansionsKey] = EnforceRequiredExpansionsToggle.value;
            settings[SentinelsClient.RoomVotingStyleKey] = VotingStylePopupList.items.IndexOf(VotingStylePopupList.value);
            settings[SentinelsClient.RoomNumberOfPublicPlayersKey] = int.Parse(NumberOfPublicPlayersPopupList.value);
            return settings;
        }
    }
}
