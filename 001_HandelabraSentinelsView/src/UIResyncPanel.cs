/*
 * Shows the resync panel in one of two states: ready, with the resync button visible, or still
 * requesting data from another player, with the button hidden.
 */
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIResyncPanel : MonoBehaviour
    {
        public UILabel DescriptionLabel;
        public UIButton ResyncButton;

        public void Show(bool resyncReady)
        {
            gameObject.SetActive(true);

            if (resyncReady)
            {
                DescriptionLabel.text = "Ready to resynchronize.";
                ResyncButton.gameObject.SetActive(true);
            }
            else
            {
                DescriptionLabel.text = "Requesting data from another player...";
                this.ResyncButton.gameObject.SetActive(false);
            }
        }
    }
}
