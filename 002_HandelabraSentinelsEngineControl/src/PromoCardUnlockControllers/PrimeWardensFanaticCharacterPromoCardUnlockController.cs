/*
 * Unlocks the alternate Fanatic character once Fanatic's cards have destroyed at least two each of
 * "ImpPilferer", "FiendishPugilist" and "RelicSpirit" across the game. The check runs after each
 * villain card destruction. The game needs Apostate and either the base or the Redeemer Fanatic
 * character, plus the shared base requirements.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class PrimeWardensFanaticCharacterPromoCardUnlockController : PrimeWardensPromoCardUnlockController
    {
        public PrimeWardensFanaticCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Fanatic", "PrimeWardensFanaticCharacter") { }

        public override bool IsUnlockPossibleThisGame()
        {
            bool possible = base.IsUnlockPossibleThisGame();

            if (possible)
            {
                possible &= IsInGame("Apostate");
                // Either of the two Fanatic character cards satisfies this condition.
                possible &= IsInGame("Fanatic", "FanaticCharacter") || IsInGame("Fanatic", "RedeemerFanaticCharacter");
            }

            return possible;
        }


        public override bool CheckForUnlock(GameAction action)
        {
            // Only villain destructions trigger the recount, and each recount covers the whole
            // journal.
            if (action is DestroyCardAction && ((DestroyCardAction)action).CardToDestroy.Card.IsVillain)
            {
                // A destruction counts only when its card source has an owner identified as
                // "Fanatic". Entries with no card source or no owner are skipped. For example, two
                // ImpPilferer, two FiendishPugilist and one RelicSpirit leave it locked.
                if (Journal.DestroyCardEntries().Where(d => d.Card.Identifier == "ImpPilferer" && d.CardSource != null && d.CardSource.Owner != null && d.CardSource.Owner.Identifier == "Fanatic").Count() >= 2)
                {
                    if (Journal.DestroyCardEntries().Where(d => d.Card.Identifier == "FiendishPugilist" && d.CardSource != null && d.CardSource.Owner != null && d.CardSource.Owner.Identifier == "Fanatic").Count() >= 2)
                    {
                        if (Journal.DestroyCardEntries().Where(d => d.Card.Identifier == "RelicSpirit" && d.CardSource != null && d.CardSource.Owner != null && d.CardSource.Owner.Identifier == "Fanatic").Count() >= 2)
                        {
                            IsUnlocked = true;
                        }
                    }
                }
            }

            return IsUnlocked;
        }
    }
}
