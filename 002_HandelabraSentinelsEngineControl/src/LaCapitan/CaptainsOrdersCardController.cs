/*
 * Sets up an end-of-turn trigger for this card's owner that finds the villain target with the
 * lowest HP and has it deal H-1 melee damage to the hero target with the lowest HP. The response
 * works in two steps. First a lowest-HP search fills a result list. Then a damage call uses the
 * card it found as the source, so nothing is dealt when no villain target exists.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{
    public class CaptainsOrdersCardController : CardController
    {
        public CaptainsOrdersCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowVillainTargetWithLowestHP(1, 1);
            SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1);
        }

        public override void AddTriggers()
        {
            // At the end of your turn, one Villain target with the lowest HP deals one hero target with the lowest hp H-1 melee damage.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, DealDamageToLowestResponse, TriggerType.DealDamage, null);
        }

        /**
         * Villain target will deal the lowest HP hero target H-1 melee damage.
         */
        private IEnumerator DealDamageToLowestResponse(PhaseChangeAction phaseChange)
        {
            // Filled by the search below and stays empty when no villain target is in play.
            var storedResults = new List<Card>();

            var coroutine = base.FindTargetWithLowestHitPoints(1, (Card c) => c.IsVillain, storedResults, null, false, null);
            // Each engine call is either yielded to Unity or run to completion at once, depending
            // on the host; the same pattern repeats for every call below.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            // FirstOrDefault gives null for an empty list, and the check below then skips the
            // damage.
            Card card = storedResults.FirstOrDefault<Card>();

            if (card != null)
            {
                // The found villain target is the damage source; with H = 4, the hero target with
                // the lowest HP takes 3 melee damage.
                coroutine = base.DealDamageToLowestHP(card, 1, (Card c) => c.IsHero, this.H - 1, DamageType.Melee, false, false, null, 1, null, null);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }
            }
            yield break;
        }
    }
}
