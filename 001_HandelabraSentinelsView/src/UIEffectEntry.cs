/*
 * One entry in an effect list, linked to a card. Show colours its button from the card and reveals
 * its description. A click opens a full card panel for that card.
 */
using System;
using UnityEngine;

using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class UIEffectEntry : MonoBehaviour
    {
        public UILabel DescriptionLabel;
        public UISprite Background;
        public Color DefaultBackgroundColor;
        public UIButton Button;
        public GameObject FullCardPanelPrefab;

        [NonSerialized]
        public Card AssociatedCard;

        public void Show()
        {
            // Picks the colour in order: the owner's hex colour if it has one, then the hero,
            // environment or villain colour, else the default.
            Color backgroundColor = DefaultBackgroundColor;
            if (AssociatedCard != null)
            {
                if (AssociatedCard.Owner != null && AssociatedCard.Owner.BackgroundColor != null)
                {
                    backgroundColor = HexColor.HexToRGB(AssociatedCard.Owner.BackgroundColor);
                }
                else if (AssociatedCard.IsHero)
                {
                    backgroundColor = GameConstants.HeroBackgroundColor;
                }
                else if(AssociatedCard.IsEnvironment)
                {
                    backgroundColor = GameConstants.EnvironmentBackgroundColor;
                }
                else if (AssociatedCard.IsVillain)
                {
                    backgroundColor = GameConstants.VillainBackgroundColor;
                }
            }

            Button.SetDynamicColors(backgroundColor, 0.5f, 0.97f);
            DescriptionLabel.gameObject.SetActive(true);
        }

        public void OnClick()
        {
            Debug.Log("Clicked on entry for card: " + AssociatedCard);
            if (AssociatedCard != null)
            {
                Analytics.LogShowEffectListFullCard(AssociatedCard);

                // The panel is added under the root of this entry's widget, so it sits above the
                // list.
                GameObject cardPanelObject = NGUITools.AddChild(GetComponent<UIWidget>().root.gameObject, FullCardPanelPrefab);
                UIFullCardPanel fullCardPanel = cardPanelObject.GetComponent<UIFullCardPanel>();
                fullCardPanel.ShowFullCard(null, AssociatedCard, true);
            }
        }
    }
}
