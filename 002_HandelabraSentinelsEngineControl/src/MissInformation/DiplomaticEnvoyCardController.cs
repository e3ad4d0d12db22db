/*
 * At the end of its owner's turn, this card hits the same hero targets with 2 melee and then 2
 * energy damage. The response first picks the targets and stores them, then deals both damage
 * instances using that stored list.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.MissInformation
{
    public class DiplomaticEnvoyCardController : CardController
    {
        public DiplomaticEnvoyCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, H-2);
        }

        public override void AddTriggers()
        {
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DealMultipleTargetsMultipleDamageResponse), new TriggerType[]
            {
                TriggerType.DealDamage
            }, null);
        }

        private IEnumerator DealMultipleTargetsMultipleDamageResponse(PhaseChangeAction action)
        {

            // Both damage actions are built with a null target. They are templates that give only
            // the source, amount and type; the targets come later from the stored list.
            List<DealDamageAction> damageInfo = new List<DealDamageAction>();
            damageInfo.Add(new DealDamageAction(GetCardSource(null), new DamageSource(GameController, Card), null, 2, DamageType.Melee));
            damageInfo.Add(new DealDamageAction(GetCardSource(null), new DamageSource(GameController, Card), null, 2, DamageType.Energy));

            List<Card> storedResults = new List<Card>();
            // The targets are found once, using the highest-HP rule and the same 1 and H-2 values
            // as the display. The planned damage list is passed to the search as well.
            IEnumerator coroutine = this.FindTargetsWithHighestHitPoints(1, H-2, (Card c) => c.IsHero, storedResults, null, damageInfo);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }

            // Because targets are matched against storedResults instead of being searched again,
            // the energy hit lands on the same cards as the melee hit, even if the melee hit
            // changes which targets have the highest HP.
            coroutine = this.DealMultipleInstancesOfDamage(damageInfo, (Card c) => storedResults.Contains(c), null, null, null);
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
