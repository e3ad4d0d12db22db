/*
 * Unlock check for Bunker with BunkerCharacter: after each card play by the controller named
 * Bunker, it counts the different mode cards Bunker has played this game.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class GIBunkerCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public GIBunkerCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Bunker", "GIBunkerCharacter") { }
        public override bool IsUnlockPossibleThisGame() { return IsInGame("Bunker", "BunkerCharacter"); }
        public override bool CheckForUnlock(GameAction action)
        {
            // A null controller is ruled out before Name is read.
            if (action is PlayCardAction && (action as PlayCardAction).TurnTakerController != null && (action as PlayCardAction).TurnTakerController.Name == "Bunker")
            {
                // Distinct identifiers over all play entries, compared with == 3: e.g. playing one
                // mode twice and another once gives 2, not 3.
                if (GameController.Game.Journal.PlayCardEntries().Where((PlayCardJournalEntry e) => e.CardPlayed.Owner.Identifier == "Bunker").Where((PlayCardJournalEntry e) => e.CardPlayed.IsMode).Select((PlayCardJournalEntry e) => e.CardPlayed.Identifier).Distinct().Count() == 3)
                {
                    Log.Debug("Bunker has used all 3 mode cards this game.");
                    IsUnlocked = true;
                }
            }
            return IsUnlocked;
        }
    }
}
