using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Game setup panel shown for a variant that cannot be chosen yet because it is locked.
    /// </summary>
    public class VariantInfoPanel : MonoBehaviour
    {
        public UILabel TitleLabel;

        public void ShowForVariant(Card card)
        {
            TitleLabel.text = card.Title;
            gameObject.SetActive(true);
        }
    }
}
