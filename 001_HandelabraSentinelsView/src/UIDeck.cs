/*
 * Shows a turn taker's deck as a sprite, and on click lists its cards or refuses. The turn taker
 * comes from the nearest character panel or hero detail popup above this object. The sprite is
 * chosen from the deck's top card, and the owner's deck back is used when the deck is empty.
 */
using UnityEngine;

using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class UIDeck : MonoBehaviour
    {
        public UISprite sprite;
        public UILabel label;
        public UIHeroDetailPopup popup;
        public UIButton button;

        private void Start()
        {
            UpdateSprite();
        }

        public void UpdateSprite()
        {
            // Without an owner the sprite is left as it is.
            TurnTaker owner = FindTurnTaker();
            if (owner != null)
            {
                Card topCard = owner.Deck.IsEmpty ? null : owner.Deck.TopCard;
                if (topCard != null)
                {
                    // The top card's owner can differ from the turn taker, and its atlas and deck
                    // back are the ones used.
                    owner = topCard.Owner;
                }

                string atlasPath = ResourceHelper.PathForSpriteAtlas(owner.Identifier);
                // The atlas is loaded only when none is set or the current atlas name is not part
                // of the wanted path.
                if (sprite.atlas == null || atlasPath.Contains(sprite.atlas.name) == false)
                {
                    ResourceHelper.LoadSpriteAtlas(sprite, atlasPath, owner.DeckDefinition.ExpansionIdentifier ?? ResourceHelper.CoreAssetBundleIdentifier, false);
                }

                // The owner's deck back is the default. A character card on top shows its back,
                // and a face-up card shows its face.
                sprite.spriteName = owner.Identifier + "DeckBack";
                if (topCard != null)
                {
                    string adaptorDeckIdentifier = topCard.PromoIdentifierOrIdentifier;

                    if (topCard.IsCharacter)
                    {
                        sprite.spriteName = adaptorDeckIdentifier + "Back";
                    }
                    else if (topCard.IsFaceUp)
                    {
                        sprite.spriteName = adaptorDeckIdentifier;
                    }
                }
            }
        }

        /// <summary>
        /// When both a character panel and a popup are above this object, the popup's hero wins
        /// because it is checked last.
        /// </summary>
        private TurnTaker FindTurnTaker()
        {
            TurnTaker target = null;
            UICharacterPanel charPanel = GetComponentInParent<UICharacterPanel>();
            if (charPanel != null)
            {
                target = charPanel.turnTaker;
            }

            UIHeroDetailPopup popup = GetComponentInParent<UIHeroDetailPopup>();
            if (popup != null)
            {
                target = popup.heroTurnTaker;
            }
            return target;
        }

        public void OnClick()
        {
            Debug.Log("Deck clicked");

            TurnTaker target = FindTurnTaker();
            if (target != null)
            {
                bool allowShow = true;
                // A closed hand view blocks looking at the deck.
                if (MultiplayerManager.IsClosedHandView(target))
                {
                    allowShow = false;
                }

                if (allowShow)
                {
                    Debug.Log("Showing deck for " + target.Name);
                    // 60000 is passed unchanged to the location view.
                    UIGameView.Instance.ShowCardsForLocation(target.Deck, 60000);
                }
                else
                {
                    string msg = "You may not view the deck of a hero you do not control.";
                    // The refusal uses the popup's hint label when the popup is showing, otherwise
                    // a game prompt.
                    if (popup != null && popup.gameObject.activeSelf)
                    {
                        popup.actionHintLabel.gameObject.SetActive(true);
                        popup.actionHintLabel.text = msg;
                    }
                    else
                    {
                        UIGameView.Instance.ShowPrompt(msg);
                    }
                }
            }
        }
    }
}
