/*
 * At the end of its own turn, this card deals 2 melee damage to a target picked by HP ranking. If
 * that target then has fewer HP than this card, it also takes 1 energy damage. The status text
 * shows the HP ranking for 2.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheEnclaveOfTheEndlings
{
    public class OrboCardController : CardController
    {
        public OrboCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHighestHP(2);
        }

        public override void AddTriggers()
        {
            base.AddEndOfTurnTrigger(tt => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            List<DealDamageAction> storedResults = new List<DealDamageAction>();
            // The 2 after the source is the ranking, matching ShowHighestHP(2). The 2 after the
            // criterion is the damage amount. storedResults collects the damage actions.
            IEnumerator coroutine = DealDamageToHighestHP(Card, 2, (Card c) => c.IsTarget, 2, DamageType.Melee, storedResults: storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Only the first stored damage action is used. If none was stored, the follow-up is
            // skipped.
            DealDamageAction topDamageInstance = storedResults.FirstOrDefault();
            if (topDamageInstance != null)
            {
                Card highestHP = topDamageInstance.Target;
                // HP is compared after the melee hit. For example, a target at 5 HP facing this
                // card at 6 HP takes the extra damage, while equal HP does not trigger it.
                if (highestHP.HitPoints < Card.HitPoints)
                {
                    coroutine = this.DealDamage(this.Card, highestHP, 1, DamageType.Energy);
                    if (base.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
            }

            yield break;
        }
    }
}
