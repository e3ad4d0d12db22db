/*
 * Makes Absolute Zero deal cold damage to several targets and then take fire damage equal to all
 * the cold damage the character card dealt this turn. That total is read back from the game
 * journal. The constructor sets up a special string that shows the same cold damage total for the
 * current turn.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
    public class ThermalShockwaveCardController : CardController
    {
        public ThermalShockwaveCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) 
        {
            SpecialStringMaker.ShowDamageDealt(new LinqCardCriteria(CharacterCard), null, new LinqDamageTypeCriteria(d => d == DamageType.Cold, "cold"), true, () => true, thisTurn: true);
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // The character card deals 1 cold damage to each of up to 3 chosen targets.
            IEnumerator damageE = SelectTargetsAndDealDamage(CharacterCard, 1, DamageType.Cold, 3, false, 0);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damageE);
            }
            else
            {
                GameController.ExhaustCoroutine(damageE);
                yield return null;
            }

            // After dealing that damage, check how much Cold damage Absolute Zero has dealt this turn.
            int totalColdDamageDealt = GetColdDamageDealtByAbsoluteZeroThisTurn();
            // For example, 2 cold dealt earlier this turn plus 1 to each of 3 targets now gives 5,
            // so the character takes 5 fire. A total of 0 gives 0 fire.
            IEnumerator damage2E = DealDamage(CharacterCard, CharacterCard, totalColdDamageDealt, DamageType.Fire);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damage2E);
            }
            else
            {
                GameController.ExhaustCoroutine(damage2E);
                yield return null;
            }
        }
        /// <summary>
        /// Sums the amounts of this turn's journal entries whose source is the character card and
        /// whose type is cold, skipping entries with a null source. The journal is read after the
        /// cold hits above, so those hits are counted too.
        /// </summary>
        private int GetColdDamageDealtByAbsoluteZeroThisTurn()
        {
            int result = 0;
            // LINQ's Sum over ints is checked, so it throws OverflowException instead of wrapping.
            // The catch logs the exception and returns int.MaxValue.
            try
            {
                result = GameController.Game.Journal.DealDamageEntriesThisTurn()
                    .Where((DealDamageJournalEntry e) => e.SourceCard != null && e.SourceCard == CharacterCard && e.DamageType == DamageType.Cold)
                    .Select((DealDamageJournalEntry e) => e.Amount)
                    .Sum();
            }
            catch (OverflowException ex)
            {
                Log.Warning("GetColdDamageDealtByAbsoluteZeroThisTurn overflowed: " + ex.Message);
                // As a fallback, use the maximum value.
                result = int.MaxValue;
            }

            return result;
        }
    }
}
