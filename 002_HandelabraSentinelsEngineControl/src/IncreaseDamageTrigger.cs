/*
 * Defines a trigger that responds before damage is dealt and is typed as a damage increase. It
 * keeps an optional nemesis card, and a non-null nemesis card marks the increase as a nemesis
 * effect.
 */
using System;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class IncreaseDamageTrigger : Trigger<DealDamageAction>
    {
        public bool IsNemesisEffect { get { return NemesisCard != null; } }

        public Card NemesisCard { get; private set; }

        public IncreaseDamageTrigger(GameController gameController, Func<DealDamageAction, bool> criteria, Func<DealDamageAction, System.Collections.IEnumerator> response, Card nemesisCard, TriggerPriority? priority, CardSource cardSource)
            : base(gameController, criteria, response, new TriggerType[] { TriggerType.IncreaseDamage }, TriggerTiming.Before, cardSource, null, false, true, default(bool?), false, default(bool?), priority)
        {
            NemesisCard = nemesisCard;
        }

        public override object Clone()
        {
            // The copy reuses the criteria, response, nemesis card and priority, but it clones the
            // card source so that the two triggers do not share one.
            return new IncreaseDamageTrigger(GameController, Criteria, Response, NemesisCard, Priority, (CardSource)CardSource.Clone());
        }
    }
}
