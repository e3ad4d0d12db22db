/*
 * Unlocks the Freedom Five Absolute Zero promo by reading the game journal after a victory.
 * AbsoluteZeroCharacter must have taken at least 30 fire damage and dealt at least 30 cold damage.
 * At some point six or more ongoing cards owned by AbsoluteZero must have been in play at once.
 * CheckForUnlock runs the journal checks only when the action is a game-over victory, and it never
 * clears IsUnlocked once set.
 */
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

        private bool CheckFireColdDamage()
        {
            // Sums the Amount of every fire damage entry whose target is AbsoluteZeroCharacter,
            // whatever dealt it.
            int fireDamageTaken = Enumerable.Sum(Enumerable.Select(Journal.DealDamageEntries().Where(dd => dd.DamageType == DamageType.Fire && dd.TargetCard.Identifier == "AbsoluteZeroCharacter"), dd => dd.Amount));
            // The null check skips damage with no source card, so such damage never counts toward
            // the cold total.
            int coldDamageDealt = Enumerable.Sum(Enumerable.Select(Journal.DealDamageEntries().Where(dd => dd.DamageType == DamageType.Cold && dd.SourceCard != null && dd.SourceCard.Identifier == "AbsoluteZeroCharacter"), dd => dd.Amount));
            // Both comparisons are strict, so each total must reach 30; for example, 30 fire and
            // 29 cold returns false.
            int threshold = 29;
            if (fireDamageTaken > threshold)
                return coldDamageDealt > threshold;
            return false;
        }

        private bool CheckOngoings()
        {
            // Collects the journal index of each AbsoluteZero ongoing entering play; the leave
            // indices below are matched against these.
            List<int?> enterIndices = Enumerable.ToList(Enumerable.Select(Journal.CardEntersPlayEntries().Where(cep => cep.Card.IsOngoing && cep.Card.Owner.Identifier == "AbsoluteZero"), GetEntersPlayIndex));
            List<int?> leaveIndices = Enumerable.ToList(Enumerable.Select(Journal.CardLeavesPlayEntries().Where(clp => clp.Card.IsOngoing && clp.Card.Owner.Identifier == "AbsoluteZero"), GetLeavesPlayIndex));
            // Running count of ongoings in play, rebuilt by replaying enter and leave events in
            // journal order.
            int ongoingsInPlay = 0;
            // For each enter, the count goes up by one, then drops by one for each leave recorded
            // before that enter. Example: enters at 1, 2, 4 and a leave at 3 give 1, 2, then 3 - 1
            // = 2.
            foreach (int? ongoing in enterIndices)
            {
                ++ongoingsInPlay;
                // The matches are copied with ToList so removing from leaveIndices does not alter
                // the sequence being enumerated. A null index compares false and is never
                // subtracted.
                foreach (int? leaveIndex in Enumerable.ToList(Enumerable.Where(leaveIndices, d =>
                {
                    return d < ongoing;
                })))
                {
                    --ongoingsInPlay;
                    leaveIndices.Remove(leaveIndex);
                }
                // Tested after leaves are subtracted, so the count is the number of ongoings in
                // play right after this card entered.
                if (ongoingsInPlay >= 6)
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
