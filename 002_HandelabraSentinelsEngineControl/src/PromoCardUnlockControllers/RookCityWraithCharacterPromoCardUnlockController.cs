/*
 * Unlock check for TheWraith with TheWraithCharacter: after a power is used by this deck's turn
 * taker, it unlocks once InfraredEyepiece powers have been used at least twice this turn.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using System;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class RookCityWraithCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public RookCityWraithCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "TheWraith", "RookCityWraithCharacter") { }
        public override bool IsUnlockPossibleThisGame() { return IsInGame("TheWraith", "TheWraithCharacter"); }
        public override bool CheckForUnlock(GameAction action)
        {
            // Matches by deck identifier against TurnTakerIdentifier; a power with no controller
            // is skipped.
            if (action is UsePowerAction && (action as UsePowerAction).Power.TurnTakerController != null && (action as UsePowerAction).Power.TurnTakerController.TurnTaker.DeckDefinition.Identifier == TurnTakerIdentifier)
            {
                // Counts only this turn's entries, e.g. one use last turn and one now gives 1, not
                // 2.
                if (GameController.Game.Journal.UsePowerEntriesThisTurn().Where((UsePowerJournalEntry e) => e.CardWithPower.Identifier == "InfraredEyepiece").Count() >= 2)
                {
                    Log.Debug("The Wraith used the power of Infrared Eyepiece twice in the same turn.");
                    IsUnlocked = true;
                }
            }
            return IsUnlocked;
        }
    }
}
