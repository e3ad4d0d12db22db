/*
 * While in play, this card gives heroes one extra card play and one extra draw, and at the start
 * of each active villain turn it plays the top card of that villain's deck. Play runs the base
 * class's play first and then applies both grants. AddTriggers registers the same grants as
 * triggers.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine;


namespace Handelabra.Sentinels.Engine.Controller.RealmOfDiscord
{
    public class TimeFliesCardController : DistortionCardController
    {
        public TimeFliesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // The inherited play behaviour runs to completion before any extra phase action is
            // added.
            IEnumerator coroutine = base.Play();
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Each call uses the same hero filter and amount as the matching trigger below, so
            // both paths grant one extra play and one extra draw. Changing one means changing the
            // other.
            coroutine = this.AddAdditionalPhaseActionPlay((TurnTaker tt) => tt.IsHero, Phase.PlayCard, 1);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            coroutine = this.AddAdditionalPhaseActionPlay((TurnTaker tt) => tt.IsHero, Phase.DrawCard, 1);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        public override void AddTriggers()
        {
            this.AddAdditionalPhaseActionTrigger((TurnTaker tt) => tt.IsHero, Phase.PlayCard, 1);
            this.AddAdditionalPhaseActionTrigger((TurnTaker tt) => tt.IsHero, Phase.DrawCard, 1);
            // The controller comes from the turn taker whose phase is starting, so each villain
            // plays from its own deck. Incapacitated or out-of-game villains are skipped.
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt.IsVillain && !tt.IsIncapacitatedOrOutOfGame, (PhaseChangeAction p) => this.PlayTopCardOfDeck(base.FindTurnTakerController(p.ToPhase.TurnTaker), false, 1, false, null, null, null, false, null, false, false, false), TriggerType.PlayCard, null);
        }
    }
}
