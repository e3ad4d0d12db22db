/*
 * Shows a card's complexity or difficulty rating as a number tinted from the Colors array, plus an
 * extra sprite for one specific card and an optional background tint. Complexity takes precedence.
 * Difficulty comes from the card, or else from its owner's deck. With neither, the whole object is
 * hidden.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIComplexityDifficulty : MonoBehaviour
    {
        public UILabel ComplexityDifficultyLabel;
        public UILabel RatingLabel;

        public Color[] Colors;
        public UISprite BackgroundSprite;

        public UISprite GuiseSprite;

        public void Show(Card card)
        {
            if (card.Definition.Complexity.HasValue)
            {
                // The rating is floored and indexes Colors at rating minus one, so 2.7 shows "2"
                // in Colors[1]. The rating must be between 1 and Colors.Length.
                int complexity = Mathf.FloorToInt(card.Definition.Complexity.Value);
                ComplexityDifficultyLabel.text = "Complexity";
                RatingLabel.text = "" + complexity;
                RatingLabel.color = Colors[complexity - 1];
                gameObject.SetActive(true);
            }
            else if (card.Definition.Difficulty.HasValue || card.Owner.DeckDefinition.Difficulty.HasValue)
            {
                // The card's own difficulty wins; the deck's difficulty is used only when the card
                // has none.
                float difficulty = (card.Definition.Difficulty ?? card.Owner.DeckDefinition.Difficulty).Value;
                int difficultyRating = Mathf.FloorToInt(difficulty);
                ComplexityDifficultyLabel.text = "Difficulty";
                RatingLabel.text = "" + difficultyRating;
                RatingLabel.color = Colors[difficultyRating - 1];
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }

            if (card.Identifier == "GuiseCharacter")
            {
                GuiseSprite.gameObject.SetActive(true);
                GuiseSprite.spriteName = "GuiseCharacterComplexity";
            }
            else
            {
                GuiseSprite.gameObject.SetActive(false);
            }


            // When the card has no background color, the sprite keeps whatever color an earlier
            // Show call set.
            if (card.BackgroundColor != null)
            {
                BackgroundSprite.color = HexColor.HexToRGB(card.BackgroundColor);
            }
        }
    }
}
