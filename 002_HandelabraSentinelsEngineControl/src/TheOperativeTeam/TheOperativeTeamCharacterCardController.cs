/*
 * Runs the villain team character. On its front side, it deals the two hero targets with the
 * lowest HP 2 melee damage each at the end of its turn. In advanced mode, it restores itself to 10
 * HP when it falls to 0 or below and records that in a card property. On its flipped side, any
 * hero HP gain above 1 is cut to 1. AddSideTriggers picks the trigger set from the flip state.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheOperativeTeam
{
    public class TheOperativeTeamCharacterCardController : VillainTeamCharacterCardController
    {
        public TheOperativeTeamCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Mirrors the end-of-turn damage, which targets the 2 hero targets with the lowest HP.
            SpecialStringMaker.ShowHeroTargetWithLowestHP(2, 1);
            if (base.TurnTaker.IsAdvanced)
            {
                // Picks one of the two texts depending on the property set by
                // DropBelowZeroResponse; it is shown only in advanced mode.
                SpecialStringMaker.ShowIfElseSpecialString(() => HasBeenSetToTrueThisGame(HasDroppedBelowZero),
                    () => CharacterCard.Title + " has been reduced to 0 or fewer HP this game.",
                    () => CharacterCard.Title + " has not yet been reduced to 0 or fewer HP this game.",
                    () => !HasBeenSetToTrueThisGame(HasDroppedBelowZero));
            }

        }

        /// <summary>
        /// Card property key shared by the status text and DropBelowZeroResponse.
        /// </summary>
        private const string HasDroppedBelowZero = "HasDroppedBelowZero";

        public override void AddSideTriggers()
        {
            if (!base.Card.IsFlipped)
            {
                #region Front side only triggers
                AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, 
                    (PhaseChangeAction p) => DealDamageToLowestHP(CharacterCard, 2, 
                            (Card c) => c.IsHero, 
                            2,
                            DamageType.Melee),
                    TriggerType.DealDamage));
                if (base.TurnTaker.IsAdvanced)
                {
                    // In advanced mode, dropping to 0 or below restores the character to 10 HP and
                    // runs DropBelowZeroResponse.
                    AddSideTriggers(base.AddWhenHPDropsToZeroOrBelowRestoreHPTriggers(() => CharacterCard, () => 10, false, DropBelowZeroResponse, false, true, true));
                }
                #endregion
            }
            else
            {
                #region Flip side only triggers
                // Reducing by Amount - 1 leaves exactly 1, so a gain of 4 is reduced by 3; gains
                // of 1 do not match the criteria.
                AddSideTrigger(base.AddTrigger((GainHPAction g) => g.HpGainer.IsHero && g.Amount > 1, (GainHPAction g) => ReduceHPGain(g, g.Amount - 1), TriggerType.ReduceHPGain, TriggerTiming.Before));
                #endregion
            }
        }

        private IEnumerator DropBelowZeroResponse(GameAction ga)
        {
            // The property is set only for real actions, so previews do not mark the character.
            SetCardPropertyToTrueIfRealAction(HasDroppedBelowZero);
            yield return null;
        }
    }
}
