/*
 * Edits a stored multiplayer server address and player name. The fields load from PlayerPrefsX
 * each time the panel is enabled, and applying or clearing writes, saves, then hides the panel.
 */
#define DEBUG_CODE

using UnityEngine;
using Holoville.HOTween;
using Handelabra.Sentinels;

namespace Handelabra.Sentinels.View
{
    public class MultiplayerDemoSettingsPanel : MonoBehaviour
    {
        public UIInput ServerAddressInput;
        public UIInput PlayerNameInput;

        private void OnEnable()
        {
            // Reloading on every enable discards edits that were not applied the last time the
            // panel was shown.
            ServerAddressInput.value = PlayerPrefsX.GetString(GameConstants.MultiplayerOverrideServerAddressKey);
            PlayerNameInput.value = PlayerPrefsX.GetString(GameConstants.MultiplayerOverridePlayerNameKey);
        }

        public void ApplyChanges()
        {
            PlayerPrefsX.SetString(GameConstants.MultiplayerOverrideServerAddressKey, ServerAddressInput.value);
            PlayerPrefsX.SetString(GameConstants.MultiplayerOverridePlayerNameKey, PlayerNameInput.value);
            PlayerPrefsX.Save();

            gameObject.SetActive(false);
        }

        public void Clear()
        {
            // Removes both keys entirely rather than writing empty values.
            PlayerPrefsX.DeleteKey(GameConstants.MultiplayerOverrideServerAddressKey);
            PlayerPrefsX.DeleteKey(GameConstants.MultiplayerOverridePlayerNameKey);
            PlayerPrefsX.Save();

            gameObject.SetActive(false);
        }
    }
}
