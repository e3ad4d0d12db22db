/*
 * While in play, this card cuts every HP gain by 2. At the start of its owner's turn, it runs the
 * inherited OnePlayerMayDiscardOneCardToDestroyThisCardResponse.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TimeCataclysm
{
    public class OppressiveSmogCardController : CardController
    {
        public OppressiveSmogCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The criteria accepts every gain, whatever the target or source.
            Func<GainHPAction, bool> criteria = (GainHPAction g) => true;
            // The trigger runs Before the gain, so the reduction changes the amount before it is
            // applied.
            this.AddTrigger(criteria, (GainHPAction g) => this.ReduceHPGain(g, 2), TriggerType.ReduceHPGain, TriggerTiming.Before, ActionDescription.Unspecified, false, true, null, false, null, null);
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.OnePlayerMayDiscardOneCardToDestroyThisCardResponse), new TriggerType[]
            {
                TriggerType.DiscardCard,
                TriggerType.DestroyCard
            }, null);
        }
    }
}
