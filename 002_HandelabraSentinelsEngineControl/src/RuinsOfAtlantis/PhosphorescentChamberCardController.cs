/*
 * Changes the rules while it is in play: every damage action is increased by 1, and every HP gain
 * is increased by 1. At the end of its owner's turn each player discards a card. At the start of
 * that turn a base-class response named EachPlayerMayDiscardOneCardToDestroyThisCardResponse runs.
 * Playing the card does nothing by itself; all of its effect comes from the triggers.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.RuinsOfAtlantis
{
    public class PhosphorescentChamberCardController : CardController
    {
        public PhosphorescentChamberCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            // The predicate is always true, so every damage, hero or otherwise, is raised; for
            // example, 3 becomes 4.
            this.AddIncreaseDamageTrigger(dd => true, 1);
            // Before timing puts the +1 onto the pending gain, and the true predicate matches
            // every GainHPAction.
            AddTrigger<GainHPAction>((GainHPAction a) => true, (GainHPAction gainHP) => this.GainHPResponse(gainHP), TriggerType.IncreaseHPGain, TriggerTiming.Before);
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction phaseChange) => this.EndOfTurnResponse(phaseChange), TriggerType.DiscardCard);
            // Both trigger types are listed because the response can lead to discards and to
            // destroying a card.
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction phaseChange) => this.EachPlayerMayDiscardOneCardToDestroyThisCardResponse(phaseChange), new TriggerType[] { TriggerType.DiscardCard, TriggerType.DestroyCard });
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        private IEnumerator EndOfTurnResponse(PhaseChangeAction phaseChange)
        {
            // Both arguments are 1, so the count is fixed at one card per player whichever bound
            // each argument sets.
            IEnumerator discardE = EachPlayerDiscardsCards(1, 1);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(discardE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(discardE);
                yield return null;
            }
            yield break;
        }

        private IEnumerator GainHPResponse(GainHPAction gainHP)
        {
            // Adds 1 to the gain that matched the trigger; for example, a gain of 2 becomes 3.
            IEnumerator e = this.IncreaseHPGain(gainHP, 1);
            if (this.UseUnityCoroutines)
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
    }
}
