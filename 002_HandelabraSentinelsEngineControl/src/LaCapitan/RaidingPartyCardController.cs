/*
 * When played, this card reveals cards from its owner's deck until H-1 crew cards have gone into
 * play, and discards the other revealed cards. Then a hero ongoing or equipment card is chosen and
 * destroyed. The two steps run in order, and each finishes before the next begins.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{
    public class RaidingPartyCardController : CardController
    {
        public RaidingPartyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Reveal cards from deck until H-1 crews have been put into play, discard the rest.
            IEnumerator coroutine;
            // The final argument caps how many matching cards go into play: with H = 4, revealing
            // stops once 3 crew cards have entered play.
            coroutine = this.RevealCards_PutSomeIntoPlay_DiscardRemaining(base.TurnTaker.Deck, null, new LinqCardCriteria((Card c) => c.IsCrew, "crew"), true, null, null, null, false, new int?(this.H - 1));

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }

            // Destroy a hero ongoing or equipment.
            coroutine = this.SelectAndDestroyCard(base.DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && (c.IsOngoing || base.IsEquipment(c)), "hero ongoing or equipment"), false, null);
            // The destroy step runs whether or not any crew cards were found.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }

            yield break;
        }
    }
}
