using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TombOfAnubis
{
    public class SwingingBladesCardController : CardController
    {
        public SwingingBladesCardController(Card card, TurnTakerController turnTakerController) : base (card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            //At the start of your turn, this card deals a hero target {H - 2} melee damage, and is destroyed if it damages itself.
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, this.DealDamageOrDestroyThisCardResponse, TriggerType.DealDamage);
            //At the end of your turn, Swinging Blades deals each target 3 melee damage.
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, this.DealDamageResponse, TriggerType.DealDamage, null);
        }
        private IEnumerator DealDamageOrDestroyThisCardResponse(PhaseChangeAction phaseChange)
        {
            //If this card deals damage to itself, destroy it.
            ITrigger temp = this.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.CardSource.Card == base.Card && dd.DidDealDamage && 
            dd.Target == base.Card, (DealDamageAction dd) => this.DestroyCard(Card), TriggerType.DestroyCard, TriggerTiming.After);
            //Deal a hero target {H - 2} melee damage.
            IEnumerator e = SelectTargetAndDealDamage(base.Card, H - 2, DamageType.Melee, true, false, additionalCriteria: ((Card card) => card.IsHero));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
            }

            // Removed right after, so damage this card deals later, such as at the end of the
            // turn, never destroys it.
            RemoveTrigger(temp);

            yield break;
        }
        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // Hits every target, including this card itself.
            IEnumerator dealDamageM = DealDamage(Card, (Card card) => card.IsTarget, 3, DamageType.Melee);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamageM);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamageM);
            }

            yield break;
        }

    }
}
