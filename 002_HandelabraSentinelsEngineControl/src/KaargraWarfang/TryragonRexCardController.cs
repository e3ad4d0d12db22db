/*
 * At the end of its own turn, this card hits the H - 2 hero targets with the highest HP with three
 * separate 1-damage instances: fire, cold and toxic. The constructor's special string shows the
 * same selection of targets.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
	public class TryragonRexCardController : CardController
	{
		public TryragonRexCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, H - 2);
		}

		public override void AddTriggers()
		{
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => DealDamageToHighestResponse(p), TriggerType.DealDamage);
		}

		private IEnumerator DealDamageToHighestResponse(PhaseChangeAction p)
		{
			List<DealDamageAction> damageInstances = new List<DealDamageAction>();
			// The target is null because the helper call below chooses targets from its criteria
			// and ranking.
			damageInstances.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 1, DamageType.Fire, false));
			damageInstances.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 1, DamageType.Cold, false));
			damageInstances.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 1, DamageType.Toxic, false));
            // The ranking starts at 1, the highest HP, and covers H - 2 targets, so an H of 5
            // selects 3 hero targets.
            IEnumerator coroutine = DealMultipleInstancesOfDamageToHighestHP(damageInstances, (Card c) => c.IsHero, 1, H - 2);
			if (UseUnityCoroutines)
			{
                yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}
			yield break;
		}
	}
}
