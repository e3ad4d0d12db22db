using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class FreedomFiveAbsoluteZeroCharacterPromoCardUnlockController : FreedomFivePromoCardUnlockController
    {
        public FreedomFiveAbsoluteZeroCharacterPromoCardUnlockController(GameController gameController)
          : base(gameController, "AbsoluteZero", "FreedomFiveAbsoluteZeroCharacter")
        {
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action) && CheckFireColdDamage() && CheckOngoings())
                IsUnlocked = true;
            return IsUnlocked;
        }

        /// <summary>
        /// Both totals must be at least 30: fire damage taken by Absolute Zero and cold damage he
        /// deals. A total of exactly 29 fails.
        /// </summary>
        private bool CheckFireColdDamage()
        {
            int num1 = Enumerable.Sum(Enumerable.Select(Journal.DealDamageEntries().Where(dd => dd.DamageType == DamageType.Fire && dd.TargetCard.Identifier == "AbsoluteZeroCharacter"), dd => dd.Amount));
            int num2 = Enumerable.Sum(Enumerable.Select(Journal.DealDamageEntries().Where(dd => dd.DamageType == DamageType.Cold && dd.SourceCard != null && dd.SourceCard.Identifier == "AbsoluteZeroCharacter"), dd => dd.Amount));
            int num3 = 29;
            if (num1 > num3)
                return num2 > num3;
            return false;
        }

        /// <summary>
        /// Counts Absolute Zero's ongoings in play at once: each entry adds one, and every ongoing
        /// that left play before that entry is subtracted once and removed, so a departure is never
        /// counted twice.
        /// </summary>
        private bool CheckOngoings()
        {
            List<int?> list1 = Enumerable.ToList(Enumerable.Select(Journal.CardEntersPlayEntries().Where(cep => cep.Card.IsOngoing && cep.Card.Owner.Identifier == "AbsoluteZero"), GetEntersPlayIndex));
            List<int?> list2 = Enumerable.ToList(Enumerable.Select(Journal.CardLeavesPlayEntries().Where(clp => clp.Card.IsOngoing && clp.Card.Owner.Identifier == "AbsoluteZero"), GetLeavesPlayIndex));
            int num1 = 0;
            foreach (int? ongoing in list1)
            {
                ++num1;
                foreach (int? nullable in Enumerable.ToList(Enumerable.Where(list2, d =>
                {
                    int? nullable1 = d;
                    int? nullable2 = ongoing;
                    return nullable1 < nullable2;
                })))
                {
                    --num1;
                    list2.Remove(nullable);
                }
                // Six ongoings in play at the same time are enough, and checking stops at once.
                if (num1 >= 6)
                    return true;
            }
            return false;
        }

        private int? GetEntersPlayIndex(Handelabra.Sentinels.Engine.Model.CardEntersPlayJournalEntry je)
        {
            return this.Journal.GetEntryIndex(je);
        }

        private int? GetLeavesPlayIndex(Handelabra.Sentinels.Engine.Model.MoveCardJournalEntry je)
        {
            return this.Journal.GetEntryIndex(je);
        }
    }
}
