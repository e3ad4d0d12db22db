/*
 * Applies an environment card's lasting rules. Any HP gain by a non-Vampire is cancelled before it
 * resolves, an immunity trigger covers radiant damage whose source is a target, and all infernal
 * damage increases by 1. Cancelled heals show a notice at most once per turn for each source card.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheCourtOfBlood
{
    public class UnhallowedHallsCardController : CardController
    {
        /// <summary>
        /// Base name for the per-turn card property that records whether the notice has been shown
        /// for a given source card.
        /// </summary>
        private const string HasShownHealBlockMessage = "HasShownHealBlockMessage";

        public UnhallowedHallsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            Func<GainHPAction, bool> criteria = (GainHPAction g) => !g.HpGainer.IsVampire;
            AddTrigger<GainHPAction>(criteria, HealResponse, TriggerType.CancelAction, TriggerTiming.Before);

            AddImmuneToDamageTrigger((DealDamageAction dd) => dd.DamageType == DamageType.Radiant && dd.DamageSource.IsTarget);
            Func<DealDamageAction, bool> increaseInfernoCriteria = (DealDamageAction dd) => dd.DamageType == DamageType.Infernal;
            AddIncreaseDamageTrigger(increaseInfernoCriteria, 1);
        }

        private IEnumerator HealResponse(GainHPAction g)
        {
            IEnumerator coroutine = CancelAction(g, false, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }

            // The key combines the constant with g.CardSource.Card. Two heals from the same source
            // in one turn show one message, while a heal from a different source shows its own.
            if (!HasBeenSetToTrueThisTurn(GeneratePerTargetKey(HasShownHealBlockMessage, g.CardSource.Card)))
            {
                SetCardPropertyToTrueIfRealAction(GeneratePerTargetKey(HasShownHealBlockMessage, g.CardSource.Card));
                coroutine = SendMessage(this.Card.Title + " prevents non-Vampire targets from regaining HP.", Priority.Medium, null, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }

        }
    }
}
