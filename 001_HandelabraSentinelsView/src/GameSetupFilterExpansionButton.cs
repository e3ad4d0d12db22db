/*
 * Shows one expansion's filter toggle and keeps it in step with the stored filter setting.
 * ConfigureWithExpansion uses the identifier as the object name and the sprite names.
 * ToggleValueChanged later reads that name back to save the new state and notify OnToggle.
 */
using System;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class GameSetupFilterExpansionButton : MonoBehaviour
    {
        public UISprite EnabledSprite;
        public UISprite DisabledSprite;
        public UIToggle Toggle;

        public Action<string> OnToggle;

        #region Public Methods

        public void ConfigureWithExpansion(string expansion)
        {
            name = expansion;
            EnabledSprite.spriteName = expansion;
            DisabledSprite.spriteName = expansion + "Off";
            // Only the initial toggle state comes from the stored setting.
            Toggle.startsActive = GameConstants.IsExpansionFilterEnabled(expansion);
        }

        public void ToggleValueChanged()
        {
            bool expansionFilterEnabled = GameConstants.IsExpansionFilterEnabled(name);
            // Saves and notifies only on a real difference, so callbacks that match the stored
            // value, such as the initial one, do nothing.
            if (expansionFilterEnabled != Toggle.value)
            {
                Debug.Log("ToggleValueChanged: " + name + " - " + Toggle.value, this);
                GameConstants.SetExpansionFilterEnabled(name, Toggle.value);

                if (OnToggle != null)
                {
                    OnToggle(name);
                }
            }
        }
        #endregion
    }
}
