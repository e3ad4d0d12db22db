/*
 * Fills one hero cell: a portrait sprite named from the promo or hero identifier, and a background
 * tinted with the matching card definition's colour from the deck cache.
 */
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class PeriodicalHeroCell : MonoBehaviour
    {
        public UISprite HeroSprite;
        public UISprite BackgroundSprite;
        public UIAtlasList HeroSpriteAtlasList;

        public void ConfigureWithHero(string identifier, string promoIdentifier)
        {
            // The ?? binds looser than +, so with no promo identifier the name is the identifier
            // plus "Character", e.g. "X" gives "XCharacter"; a promo identifier is used unchanged.
            string spriteName = promoIdentifier ?? identifier + "Character";

            if (spriteName.Contains("SkyScraper")) {
                spriteName = spriteName.Replace("Character", "NormalCharacter");
            }
            else if (spriteName.Contains("Guise")) {
                spriteName = "PeriodicalGames-" + spriteName;
            }
            else if (spriteName.Contains("Sentinels")) {
                spriteName = spriteName.Replace("Character", "Instructions");
            }

            HeroSprite.SetSpriteName(spriteName, HeroSpriteAtlasList);

            DeckDefinition deckDefinition = DeckDefinitionCache.GetDeckDefinition(identifier);
            CardDefinition cardDefinition = null;

            if (promoIdentifier != null) {
                // First throws if no promo card matches, and the deck is always looked up by the
                // base identifier, not the promo one.
                cardDefinition = deckDefinition.PromoCardDefinitions.Where(c => c.PromoIdentifier == promoIdentifier).First();
            }
            else {
                cardDefinition = deckDefinition.CardDefinitions.Where(c => c.IsCharacter).First();
            }

            BackgroundSprite.color = HexColor.HexToRGB(cardDefinition.BackgroundColor);
        }
    }
}
