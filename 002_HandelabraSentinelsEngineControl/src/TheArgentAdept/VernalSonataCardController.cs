/*
 * One-shot card. All hero cards regain 1 HP, and then each player may move a card from their trash
 * to the top of their deck, where any card identified as "VernalSonata" is not allowed. The
 * constructor adds a count of cards in the trashes of heroes that are neither incapacitated nor
 * out of the game.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class VernalSonataCardController : CardController
    {
        public VernalSonataCardController(Card card, TurnTakerController turnTakerController)
             : base(card, turnTakerController)
        {
            // The trash list is rebuilt from the controllers each time the display is read, so it
            // follows heroes becoming incapacitated.
            SpecialStringMaker.ShowNumberOfCardsAtLocations(() => from httc in this.GameController.FindHeroTurnTakerControllers() where !httc.IsIncapacitatedOrOutOfGame select httc.TurnTaker.Trash);
        }

        /// <summary>
        /// The identifier check in the move criterion keeps this card from picking itself out of
        /// the trash.
        /// </summary>
        public override IEnumerator Play()
        {
            // Hero targets gain 1HP
            IEnumerator scherzoCoroutine = GainHP(this.HeroTurnTakerController, (Card c) => c.IsHero, 1);
            // Each player may move a card from their trash to the top of their deck (other than self)
            IEnumerator moveCardCoroutine = EachPlayerMayMoveACardFromTheirTrashToTheTopOfTheirDeck(new LinqCardCriteria((Card c) => c.Identifier != "VernalSonata", "other than Vernal Sonata", false, true));

            // The healing finishes before any trash-to-deck moves start.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(scherzoCoroutine);
                yield return GameController.StartCoroutine(moveCardCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(scherzoCoroutine);
                GameController.ExhaustCoroutine(moveCardCoroutine);
                yield return null;
            }
            yield break;
        }
    }
}
