/*
 * A one-shot play with three steps in sequence, each finishing before the next starts. It draws a
 * card, lets the hero pick a module card from the deck to put into hand, then plays a card chosen
 * from hand. The constructor's special string shows how many module cards remain in this turn
 * taker's deck.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
    public class OnboardModuleInstallationCardController : CardController
    {
        public OnboardModuleInstallationCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowNumberOfCardsAtLocation(this.TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsModule, "module"));
        }

        /// <summary>
        /// Left empty, so the card keeps no lasting triggers and all of its effect happens in Play.
        /// </summary>
        public override void AddTriggers()
        {

        }

        public override IEnumerator Play()
        {
            //Take the module card from your deck and put it in your hand. Play that card.

            IEnumerator drawE = base.DrawCard(this.HeroTurnTakerController.HeroTurnTaker, true, null, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(drawE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(drawE);
                yield return null;
            }

            // The hero turn taker whose deck is searched and whose hand receives the module.
            var htt = HeroTurnTakerController.HeroTurnTaker;

            // Only cards with IsModule are offered from the deck. The single destination is the
            // hand, so this step does not put the module into play.
            IEnumerator moveE = this.SelectCardFromLocationAndMoveIt(this.HeroTurnTakerController, htt.Deck, new LinqCardCriteria((Card card) => card.IsModule, "module"), new MoveCardDestination[] { new MoveCardDestination(htt.Hand) }, false, true, true);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(moveE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(moveE);
                yield return null;
            }

            // Asks the hero to choose a card in hand to play; the module moved above is among the
            // choices.
            IEnumerator playE = base.SelectAndPlayCardFromHand(this.HeroTurnTakerController);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(playE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(playE);
                yield return null;
            }


            yield break;
        }
    }
}
