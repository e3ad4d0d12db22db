/*
 * Unlocks the Freedom Five Tachyon promo after a victory. Tachyon must have played at least ten
 * cards in a single turn and shuffled her trash into her deck while drawing at least once. Tachyon
 * must also be incapacitated when the game ends.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class FreedomFiveTachyonCharacterPromoCardUnlockController : FreedomFivePromoCardUnlockController
    {
        public FreedomFiveTachyonCharacterPromoCardUnlockController(GameController gameController)
          : base(gameController, "Tachyon", "FreedomFiveTachyonCharacter")
        {
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action) && CheckPlays() && (CheckShuffle() && IsIncapacitated("Tachyon")))
                IsUnlocked = true;
            return IsUnlocked;
        }

        private bool CheckPlays()
        {
            // Plays without a turn index are dropped before .Value is read. The result is a
            // deferred query that is re-run for every distinct turn below.
            var playTurnIndices = Enumerable.Select(Journal.PlayCardEntries().Where(pc =>
            {
                if (pc.ResponsibleTurnTaker != null && pc.ResponsibleTurnTaker.Identifier == "Tachyon")
                    return pc.TurnIndex.HasValue;
                return false;
            }), pc => pc.TurnIndex.Value);
            int mostPlaysInATurn = 0;
            // Counts plays per distinct turn and keeps the highest; turn indices 3, 3 and 5 give
            // counts 2 and 1, so the maximum is 2.
            foreach (int turn in Enumerable.Distinct(playTurnIndices))
            {
                int playsInTurn = Enumerable.Count(Enumerable.Where(playTurnIndices, t => t == turn));
                if (mostPlaysInATurn < playsInTurn)
                    mostPlaysInATurn = playsInTurn;
            }
            return mostPlaysInATurn >= 10;
        }

        private bool CheckShuffle()
        {
            // Any draw for Tachyon with ShuffledTrashIntoDeck set is enough.
            return Enumerable.Any(Journal.DrawCardEntries(), dc =>
           {
                if (dc.Hero.Identifier == "Tachyon")
                    return dc.ShuffledTrashIntoDeck;
                return false;
            });
        }
    }
}
