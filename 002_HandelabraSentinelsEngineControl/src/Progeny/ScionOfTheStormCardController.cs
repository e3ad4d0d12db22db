/*
 * Scion that deals lightning damage on entry and has no extra play step. While it is in play, the
 * top card of the villain deck is played at the end of its owner's turn.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Progeny
{
    public class ScionOfTheStormCardController : ProgenyScionCardController
    {
        public ScionOfTheStormCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            this.DamageType = DamageType.Lightning;
        }

        public override IEnumerator ProgenyScionPlay()
        {
            yield return null;
        }

        public override void AddTriggers()
        {
            // This adds a villain card play each end of turn, on top of any other such triggers
            // that are in play.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.PlayTheTopCardOfTheVillainDeckWithMessageResponse), TriggerType.PlayCard, null);
        }
    }
}
