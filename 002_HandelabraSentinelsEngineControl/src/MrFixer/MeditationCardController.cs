/*
 * Has the player search for one style card when played; the status text counts the style cards in
 * the trash and deck.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
    public class MeditationCardController : CardController
    {
        public MeditationCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNumberOfCardsAtLocations(() => new Location[2]
            {
            TurnTaker.Trash,
            TurnTaker.Deck
            }, new LinqCardCriteria((Card c) => c.IsStyle, "style", true, false));
        }

        public override IEnumerator Play()
        {
            // Both count limits are 1, so exactly one style card is taken if one matches.
            IEnumerator e = SearchForCards(HeroTurnTakerController, true, true, 1, 1, new LinqCardCriteria((Card c) => c.IsStyle, "style", true, false));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
            }
        }
    }
}
