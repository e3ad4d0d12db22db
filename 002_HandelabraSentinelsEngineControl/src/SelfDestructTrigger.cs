/*
 * Trigger that fires after the card named by its own CardSource is destroyed, running the caller's
 * response with the caller's types. HasResolved starts false and is only ever set by other code.
 */
using System;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SelfDestructTrigger : Trigger<DestroyCardAction>
    {
		public bool HasResolved { get; set; }

        public SelfDestructTrigger(GameController gameController, System.Func<DestroyCardAction, System.Collections.IEnumerator> response, IEnumerable<TriggerType> types, CardSource cardSource)
			: base(gameController, (DestroyCardAction d) => d.CardToDestroy.Card == cardSource.Card, response, types, TriggerTiming.After, cardSource)
        {
			HasResolved = false;
        }
    }
}
