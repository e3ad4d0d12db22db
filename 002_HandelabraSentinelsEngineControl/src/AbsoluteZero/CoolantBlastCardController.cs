/*
 * A power has the character card deal cold damage to one chosen target that is not a hero. The
 * amount is the fire damage the character card has taken since its last turn, read from the game
 * journal. The constructor's special string shows that same fire total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
    public class CoolantBlastCardController : CardController
    {
        public CoolantBlastCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowDamageTaken(this.CharacterCard, null, 
                new LinqDamageTypeCriteria((DamageType d) => d == DamageType.Fire, "fire"), true, 
                () => true, TurnTaker);
        }
        public override IEnumerator UsePower(int index = 0)
        {
            // Recomputed on each use of the power; with no fire damage since the last turn the
            // amount is 0.
            var amount = GetFireDamageToAbsoluteZeroSinceLastTurn();
            IEnumerator dealDamageE = this.SelectTargetAndDealDamage(this.CharacterCard, amount, DamageType.Cold, additionalCriteria: c => !c.IsHero);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }

        int GetFireDamageToAbsoluteZeroSinceLastTurn()
        {
            int value = 0;
            try
            {
                // Keeps only fire entries aimed at the character card since the hero turn taker's
                // last turn and sums their Amount. For example, entries of 3 fire, 2 cold and 4
                // fire give 7. LINQ's int Sum is checked, so a total past int.MaxValue throws
                // OverflowException.
                value = base.GameController.Game.Journal.DealDamageEntriesToTargetSinceLastTurn(this.CharacterCard, this.HeroTurnTakerController.TurnTaker).Where((DealDamageJournalEntry e) => e.DamageType == DamageType.Fire).Select((DealDamageJournalEntry e) => e.Amount).Sum();
            }
            catch (OverflowException ex)
            {
                Log.Warning("GetFireDamageToAbsoluteZeroSinceLastTurn overflowed: " + ex.Message);
                // An overflowing total is logged and capped at int.MaxValue, so the power still
                // goes ahead.
                value = int.MaxValue;
            }
            return value;
        }
    }
}
