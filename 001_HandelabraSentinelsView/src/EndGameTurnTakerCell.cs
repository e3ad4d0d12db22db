/*
 * Fills one end-of-game summary cell for a hero or a villain turn taker: the name label, portrait
 * sprite, hit-point badges, a fade for cards out of the game, a difficulty indicator and a
 * multiplayer marker. ConfigureWithHero and ConfigureWithVillain are the entry points. Both use
 * ConfigureHP to fill a label and sprite pair. For turn takers with several character cards, they
 * clone the HPSprite widget under the same parent and anchor each clone. Each call adds new child
 * widgets rather than reusing earlier ones.
 */
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Handelabra.Sentinels.View
{
    public class EndGameTurnTakerCell : MonoBehaviour 
    {
        public UILabel NameLabel;
        public UISprite HeroSprite;
        public UILabel HPLabel;
        public UISprite HPSprite;
        /// <summary>
        /// Optional; ConfigureWithVillain checks it for null before use, and ConfigureWithHero
        /// never touches it.
        /// </summary>
        public EndGameDifficultyIndicator DifficultyIndicator;
        /// <summary>
        /// Instantiated as a child of PlayerMarkerWidget, and only while MultiplayerManager reports
        /// being in a room.
        /// </summary>
        public GameObject PlayerMarkerPrefab;
        public GameObject PlayerMarkerWidget;
        public UISprite GuiseSprite;
        public UIAtlasList HeroSpriteAtlasList;

        public EndGameTurnTakerCell()
        {
        }

        /// <summary>
        /// Does nothing at all when the hero has no CharacterCard.
        /// </summary>
        public void ConfigureWithHero(HeroTurnTaker hero)
        {
            Card card = hero.CharacterCard;
            if (card != null)
            {
                this.NameLabel.text = card.Title;
                this.NameLabel.color = card.BackgroundColor.HexToRGB();
                // The unsuffixed identifier serves both as the base of the portrait sprite name
                // and as part of the Guise atlas path.
                string identifier = card.Definition.PromoIdentifierOrIdentifier;
                string heroSpriteName = identifier;
                if (hero.HasMultipleCharacterCards)
                {
                    // The order comes from the Concat chain, not from CharacterCards, and cards
                    // with any other identifier are left out. For example, a hero holding only
                    // Writhe and Dr Medico shows Writhe in the original HPSprite and Dr Medico in
                    // a clone.
                    IEnumerable<Card> source = hero.CharacterCards.Where(c => c.Identifier == "MainstayCharacter")
                        .Concat(hero.CharacterCards.Where(c => c.Identifier == "TheIdealistCharacter"))
                        .Concat(hero.CharacterCards.Where(c => c.Identifier == "WritheCharacter"))
                        .Concat(hero.CharacterCards.Where(c => c.Identifier == "DrMedicoCharacter"));
                    Card mainCharacter = source.First<Card>();
                    this.ConfigureHP(mainCharacter, this.HPLabel, this.HPSprite);
                    // In landscape or villain team mode, badges form a row with each one anchored
                    // to the previous one. Otherwise each clone gets a fixed slot chosen by its
                    // identifier.
                    bool chainWidgets = GameConstants.IsLandscape || hero.Game.IsVillainTeamMode;
                    if (!chainWidgets)
                    {
                        // Places the original badge in the right half of the cell, with its bottom
                        // 15 px above the cell's bottom edge. It takes this slot whichever card
                        // came first in source.
                        this.HPSprite.SetAnchor(base.gameObject, 0.5f, 3, 0f, 15, 1f, -5, 0f, this.HPSprite.height + 15);
                    }
                    GameObject previousHPObject = this.HPSprite.gameObject;
                    foreach (Card otherCharacter in source.Skip(1))
                    {
                        // The clone copies the already configured HPSprite together with its child
                        // label, then gets its own values from ConfigureHP.
                        GameObject hpClone = NGUITools.AddChild(this.HPSprite.transform.parent.gameObject, this.HPSprite.gameObject);
                        UISprite hpSprite = hpClone.GetComponent<UISprite>();
                        UILabel hpLabel = hpClone.GetComponentInChildren<UILabel>();
                        this.ConfigureHP(otherCharacter, hpLabel, hpSprite);
                        if (chainWidgets)
                        {
                            // previousHPObject advances only in chain mode, so each new badge
                            // hangs off the one made just before it.
                            hpSprite.SetAnchor(previousHPObject, -1f, 3, 0f, 0, 0f, 3, 1f, 0);
                            previousHPObject = hpClone;
                        }
                        else if (otherCharacter.Identifier == "TheIdealistCharacter")
                        {
                            // These three anchors complete a 2x2 block: Idealist below Mainstay in
                            // the right half, and Writhe above Dr Medico in the left half. The
                            // lower row's top sits 10 px above the cell's bottom edge.
                            hpSprite.SetAnchor(base.gameObject, 0.5f, 3, 0f, 10 - this.HPSprite.height, 1f, -5, 0f, 10);
                        }
                        else if (otherCharacter.Identifier == "WritheCharacter")
                        {
                            hpSprite.SetAnchor(base.gameObject, 0f, 5, 0f, 15, 0.5f, -3, 0f, this.HPSprite.height + 15);
                        }
                        else if (otherCharacter.Identifier == "DrMedicoCharacter")
                        {
                            hpSprite.SetAnchor(base.gameObject, 0f, 5, 0f, 10 - this.HPSprite.height, 0.5f, -3, 0f, 10);
                        }
                    }
                }
                else
                {
                    this.ConfigureHP(card, this.HPLabel, this.HPSprite);
                }
                if (hero.IsIncapacitatedOrOutOfGame)
                {
                    // The "Flipped" suffix selects the incapacitated portrait. It is applied after
                    // the HP setup so that identifier still holds the unsuffixed value for the
                    // Guise atlas path.
                    heroSpriteName += "Flipped";
                }
                // The fade depends on the main character card only, while the Flipped portrait
                // depends on the hero as a whole.
                if (card.IsOutOfGame)
                {
                    base.GetComponent<UIWidget>().alpha = 0.3f;
                }
                HeroSprite.SetSpriteName(heroSpriteName, this.HeroSpriteAtlasList, false);
                if (card.Identifier == "GuiseCharacter" && card.IsInPlay)
                {
                    GuiseSprite.gameObject.SetActive(true);
                    // The sprite name set on the next lines is the file name of the cutout path,
                    // so it must exist in this "Atlas/" + identifier + "Ending" atlas.
                    ResourceHelper.LoadSpriteAtlas(this.GuiseSprite, "Atlas/" + identifier + "Ending", card.Owner.DeckDefinition.ExpansionIdentifier, false);
                    string cutoutPath = ResourceHelper.PathForCutoutTexture(card, DeckDefinition.DeckKind.Hero, false, null);
                    this.GuiseSprite.spriteName = Path.GetFileName(cutoutPath);
                }
                if (MultiplayerManager.IsInRoom)
                {
                    GameObject markerObject = NGUITools.AddChild(this.PlayerMarkerWidget.gameObject, this.PlayerMarkerPrefab);
                    UIPlayerMarker playerMarker = markerObject.GetComponent<UIPlayerMarker>();
                    // The marker is keyed by the owning turn taker's identifier, not by the card.
                    playerMarker.ConfigureWithHeroIdentifier(card.Owner.Identifier);
                }
            }
        }

        /// <summary>
        /// Handles three cases: an active card shows its hit points; an incapacitated card still in
        /// play shows "0"; any other card hides the badge. The sprite is renamed in every case, for
        /// example "MainstayCharacter HP Sprite".
        /// </summary>
        private void ConfigureHP(Card card, UILabel label, UISprite sprite)
        {        
            if (!card.IsIncapacitatedOrOutOfGame)
            {
                label.text = card.HitPoints.ToString();
            }
            else if (card.IsInPlay)
            {
                label.text = "0";
            }
            else
            {
                sprite.gameObject.SetActive(false);
            }
            sprite.name = card.Identifier + " HP Sprite";
        }

        public void ConfigureWithVillain(TurnTaker villain)
        {
            // Promo villains show the card title; all others show the turn taker's name.
            if (villain.CharacterCard.IsPromoCard)
            {
                this.NameLabel.text = villain.CharacterCard.Title;
            }
            else
            {
                this.NameLabel.text = villain.Name;
            }
            if (villain.IsVillainTeam)
            {
                string portraitName = villain.CharacterCard.PromoIdentifierOrIdentifier;
                if (villain.HasMultipleCharacterCards)
                {
                    // A team villain with several cards uses the turn taker's identifier as its
                    // portrait. The cell fades only when every character card is out of the game.
                    portraitName = villain.Identifier;
                    if (villain.CharacterCards.All((Card c) => c.IsOutOfGame))
                    {
                        base.GetComponent<UIWidget>().alpha = 0.3f;
                    }
                    Card card = villain.CharacterCards.First<Card>();
                    Card lastCharacter = villain.CharacterCards.Last<Card>();
                    // Only two badges appear, whatever the number of cards. The last card goes in
                    // the original sprite and the first card goes in a clone anchored to it.
                    this.ConfigureHP(lastCharacter, this.HPLabel, this.HPSprite);
                    GameObject hpClone = NGUITools.AddChild(this.HPSprite.transform.parent.gameObject, this.HPSprite.gameObject);
                    UISprite hpSprite = hpClone.GetComponent<UISprite>();
                    UILabel hpLabel = hpClone.GetComponentInChildren<UILabel>();
                    this.ConfigureHP(card, hpLabel, hpSprite);
                    hpSprite.SetAnchor(this.HPSprite.gameObject, -1f, 3, 0f, 0, 0f, 3, 1f, 0);
                }
                else
                {
                    if (villain.CharacterCard.IsOutOfGame)
                    {
                        base.GetComponent<UIWidget>().alpha = 0.3f;
                    }
                    this.ConfigureHP(villain.CharacterCard, this.HPLabel, this.HPSprite);
                }
                if (villain.IsIncapacitatedOrOutOfGame)
                {
                    portraitName += "Flipped";
                }
                this.HeroSprite.spriteName = portraitName;
            }
            else
            {
                // Non-team villains get no portrait name, only a tint from the card's background
                // colour. HP is filled here directly instead of through ConfigureHP, so the sprite
                // is not renamed.
                this.HeroSprite.color = villain.CharacterCard.BackgroundColor.HexToRGB();
                if (villain.CharacterCard.HitPoints.HasValue)
                {
                    int? hitPoints = villain.CharacterCard.HitPoints;
                    // GetValueOrDefault is safe here because HasValue was checked above. A value
                    // of zero or below, or a card not in play, shows "0".
                    if (villain.CharacterCard.IsInPlay && hitPoints.GetValueOrDefault() > 0)
                    {
                        this.HPLabel.text = villain.CharacterCard.HitPoints.ToString();
                    }
                    else
                    {
                        this.HPLabel.text = "0";
                    }
                }
                else
                {
                    this.HPSprite.gameObject.SetActive(false);
                }
            }
            if (this.DifficultyIndicator != null)
            {
                this.DifficultyIndicator.UpdateDifficultyIndicator(villain.IsAdvanced, villain.IsChallenge);
            }
        }
    }
}
