/*
 * Unlock check for Tachyon with TachyonCharacter: whenever a burst card moves, it counts this
 * turn's moves of burst cards into Tachyon's trash and unlocks at five or more.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using System;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class TheSuperScientificTachyonCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public TheSuperScientificTachyonCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Tachyon", "TheSuperScientificTachyonCharacter") { }
        public override bool IsUnlockPossibleThisGame() { return IsInGame("Tachyon", "TachyonCharacter"); }
        public override bool CheckForUnlock(GameAction action)
        {
            if (action is MoveCardAction && (action as MoveCardAction).CardToMove.IsBurst)
            {
                TurnTakerController tachyon = GameController.FindTurnTakerController(TurnTakerIdentifier);
                //Count times a burst has been moved to Tachyon's trash this turn.
                if (tachyon != null && GameController.Game.Journal.MoveCardEntriesThisTurn().Where((MoveCardJournalEntry e) => e.Card.IsBurst && e.ToLocation == tachyon.TurnTaker.Trash).Count() >= 5)
                {
                    // Entries are counted, not cards, so one burst card moved into that trash five
                    // times this turn is enough; a missing Tachyon controller prevents unlocking.
                    IsUnlocked = true;
                }
            }
            return IsUnlocked;
        }
    }

}
