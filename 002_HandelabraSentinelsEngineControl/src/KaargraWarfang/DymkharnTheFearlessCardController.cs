/*
 * Villain target that, at the end of its owner's turn, deals 3 lightning damage to hero targets
 * ranked by highest HP. Whenever it is actually hurt, it becomes immune to damage for the rest of
 * that turn.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    public class DymkharnTheFearlessCardController : CardController
    {
        public DymkharnTheFearlessCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 2);
        }

        public override void AddTriggers()
        {
            Func<Card, bool> heroCriteria = (Card c) => c.IsHero;
            // Ranking 1 and the trailing 2 are the same pair the constructor's special string
            // shows, so the display and the damage use one ranking.
            base.AddEndOfTurnTrigger(tt => tt == this.TurnTaker, (PhaseChangeAction p) => DealDamageToHighestHP(this.Card, 1, heroCriteria, 3, DamageType.Lightning, false, false, null, 2), TriggerType.DealDamage);
            // Only damage actually dealt counts, so a hit that is fully prevented does not start
            // this response.
            this.AddTrigger((DealDamageAction dd) => dd.DidDealDamage && dd.Target == this.Card, new Func<DealDamageAction, IEnumerator>(this.ImmuneTillEndOfTurnResponse), TriggerType.MakeImmuneToDamage, TriggerTiming.After);
        }
        private IEnumerator ImmuneTillEndOfTurnResponse(DealDamageAction dd)
        {
            // The effect is tied to this card alone and ends at the end of the current turn or
            // when this card leaves play.
            ImmuneToDamageStatusEffect immuneToDamageStatusEffect = new ImmuneToDamageStatusEffect();
            immuneToDamageStatusEffect.TargetCriteria.IsSpecificCard = Card;
            immuneToDamageStatusEffect.UntilThisTurnIsOver(this.Game);
            immuneToDamageStatusEffect.UntilCardLeavesPlay(Card);
            IEnumerator coroutine = this.AddStatusEffect(immuneToDamageStatusEffect, true);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }
    }

}
