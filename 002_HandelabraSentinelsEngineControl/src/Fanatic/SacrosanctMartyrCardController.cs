/*
 * Lets Fanatic choose an amount from 1 to 5, deal herself that much radiant damage, and then deal
 * one selected target radiant damage equal to all radiant damage she has taken this turn, read
 * back from the game journal. The constructor sets up an on-card display of that same radiant
 * damage total.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class SacrosanctMartyrCardController : CardController
    {
        public SacrosanctMartyrCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowDamageTaken(this.CharacterCard, null, new LinqDamageTypeCriteria(d => d == DamageType.Radiant, "radiant"), true, () => true);
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // SelectNumber fills this list; the chosen value is read from its completed decision
            // after the coroutine finishes.
            List<SelectNumberDecision> decision = new List<SelectNumberDecision>();

            //"Fanatic deals herself 1-5 radiant damage."
            IEnumerator numberE = this.SelectNumber(this.HeroTurnTakerController, SelectionType.DealDamage, 1, 5, false, false, null, decision);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(numberE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(numberE);
                yield return null;
            }
            // Must run after the selection coroutine, since the list is empty until it completes.
            int selectedAmount = decision.First((SelectNumberDecision d) => d.Completed).SelectedNumber.Value;

            IEnumerator damageE = this.DealDamage(this.CharacterCard, this.CharacterCard, selectedAmount, DamageType.Radiant, false, false, false);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(damageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damageE);
                yield return null;
            }

            //"Fanatic deals 1 target X radiant damage, where X = the amount of radiant damage dealt to Fanatic this turn."
            int amountToDeal = this.GetAmountOfRadiantDamageDealtToFanaticThisTurn();
            // X counts every radiant hit on her this turn, not just the one above; e.g. 2 earlier
            // plus a chosen 3 gives X = 5.
            IEnumerator targetDamageE = this.SelectTargetAndDealDamage(this.CharacterCard, amountToDeal, DamageType.Radiant);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(targetDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(targetDamageE);
                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// Filters this turn's damage journal entries to radiant ones targeting her character card
        /// and sums their amounts; with no matches the sum is 0.
        /// </summary>
        private int GetAmountOfRadiantDamageDealtToFanaticThisTurn()
        {
            return (from e in this.GameController.Game.Journal.DealDamageEntriesThisTurn()
                    where e.TargetCard == this.CharacterCard && e.DamageType == DamageType.Radiant
                    select e).Sum((DealDamageJournalEntry e) => e.Amount);
        }
    }
}
