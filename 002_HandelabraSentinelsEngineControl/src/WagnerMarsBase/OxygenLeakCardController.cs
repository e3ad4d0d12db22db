/*
 * Environment card controller that reduces fire damage by 3, deals toxic damage at the start of
 * its own turn and, at the end of that turn, offers one player a discard to destroy it. Play
 * itself only yields one empty step.
 */
using System;
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagnerMarsBase
{
	public class OxygenLeakCardController : CardController
	{
        public OxygenLeakCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
			
        }

        public override void AddTriggers()
		{
            // The predicate checks only the damage type, so fire damage from any source to any
            // target is reduced.
            AddReduceDamageTrigger((DealDamageAction dealDamage) => dealDamage.DamageType == DamageType.Fire, 3);
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, OnePlayerMayDiscardOneCardToDestroyThisCardResponse, new TriggerType[]
            {
                TriggerType.DiscardCard,
                TriggerType.DestroyCard
            });
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage);
        }

        public override IEnumerator Play()
        {
            yield return null;
            yield break;
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // The target predicate always returns true, and the amount is the environment trash
            // size when each hit resolves; with 4 cards in the trash, each target takes 4 toxic
            // damage.
            IEnumerator dealDamageE = DealDamage(Card, (Card card) => true, (Card card) => TurnTaker.Trash.Cards.Count<Card>(), DamageType.Toxic);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }
    }
}
