/*
 * Trigger that runs a damage-reducing response before a DealDamageAction. The action must pass
 * both the general criteria and an optional check on the damaged target. The trigger type records
 * whether the reduction is unlimited, once per turn or single use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class ReduceDamageTrigger : Trigger<DealDamageAction>
    {
		public Func<Card, bool> TargetCriteria { get; private set; }
		public bool OncePerTurn { get; private set; }
		public bool OneTimeUse { get; private set; }

		public ReduceDamageTrigger(GameController gameController, Func<DealDamageAction, bool> criteria, Func<Card, bool> targetCriteria, Func<DealDamageAction, IEnumerator> response, bool oncePerTurn, bool oneTimeUse, CardSource cardSource)
			: base(gameController, criteria, response, new TriggerType[] { TriggerType.ReduceDamage }, TriggerTiming.Before, cardSource)
        {
			TargetCriteria = targetCriteria;
			OncePerTurn = oncePerTurn;
			OneTimeUse = oneTimeUse;

			// OneTimeUse is checked second, so when both flags are true the type ends up as
			// ReduceDamageOneUse.
			if (OncePerTurn) {
				Types = new TriggerType[] { TriggerType.ReduceDamageLimited };
			}

			if (OneTimeUse) {
				Types = new TriggerType[] { TriggerType.ReduceDamageOneUse };
			}
        }

		protected override bool CheckActionAgainstCriteria(DealDamageAction dd)
		{
			// A once-per-turn reduction never matches damage of zero or less: Amount 0 returns
			// false before Criteria is even called.
			if (OncePerTurn && dd.Amount <= 0) {
				return false;
			}

			bool match = Criteria(dd);
			// A null TargetCriteria means any target qualifies.
			if (match && TargetCriteria != null) {
				match &= TargetCriteria(dd.Target);
			}

			return match;
		}

		public override object Clone()
		{
			// The copy shares the same delegates but gets a cloned CardSource.
			return new ReduceDamageTrigger(GameController, Criteria, TargetCriteria, Response, OncePerTurn, OneTimeUse, (CardSource)CardSource.Clone());
		}
    }
}
