/*
 * Holds a distortion card that restricts hero turns and a shared base for distortion cards. Once a
 * hero has played a card in its own play phase, its power phase is prevented. Once it has used a
 * power in its own power phase, its play phase is prevented. Damage from villain targets is
 * reduced by 1, and DistortionCardController.Play destroys every other distortion card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.RealmOfDiscord
{
    public class TimeCrawlsCardController : DistortionCardController
    {
        public TimeCrawlsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Checked after the phase changes: if the journal shows a card played in this hero's
            // play phase this turn, the power phase just entered is prevented.
            this.AddTrigger<PhaseChangeAction>((PhaseChangeAction p) => p.ToPhase.IsUsePower && this.DidHeroPlayCardDuringCardPhaseThisTurn(p.ToPhase.TurnTaker), new Func<PhaseChangeAction, IEnumerator>(this.SkipPhaseResponse), TriggerType.SkipPhase, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
            // The mirror case: a power used in this hero's power phase this turn prevents its play
            // phase.
            this.AddTrigger<PhaseChangeAction>((PhaseChangeAction p) => p.ToPhase.IsPlayCard && this.DidHeroUsePowerDuringPowerPhaseThisTurn(p.ToPhase.TurnTaker), new Func<PhaseChangeAction, IEnumerator>(this.SkipPhaseResponse), TriggerType.SkipPhase, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
            // Applies only when the villain source is also a target, and reduces that damage by 1.
            base.AddReduceDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsVillain && dd.DamageSource.IsTarget, 1, null, null);
        }

        private IEnumerator SkipPhaseResponse(PhaseChangeAction p)
        {
            IEnumerator e = this.PreventPhaseAction(p.ToPhase, false);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        private bool DidHeroPlayCardDuringCardPhaseThisTurn(TurnTaker tt)
        {
            // Only plays of the hero's own cards in its own play phase count; cards played in
            // another turn taker's turn do not.
            return tt.IsHero && base.Journal.PlayCardEntriesThisTurn().Any((PlayCardJournalEntry p) => p.CardPlayed.Owner == tt && p.TurnPhase.TurnTaker == tt && p.TurnPhase.IsPlayCard);
        }

        private bool DidHeroUsePowerDuringPowerPhaseThisTurn(TurnTaker tt)
        {
            // Only powers used by this hero in its own power phase count.
            return tt.IsHero && base.Journal.UsePowerEntriesThisTurn().Any((UsePowerJournalEntry p) => p.PowerUser == tt && p.TurnPhase.TurnTaker == tt && p.TurnPhase.IsUsePower);
        }
    }

    public abstract class DistortionCardController : CardController
    {
        public DistortionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Excluding itself lets the newly played distortion stay while every other distortion
            // card is destroyed.
            IEnumerator coroutine = base.DestroyCards(this.DecisionMaker, (Card c) => c.IsDistortion && c != this.Card, false, null, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
