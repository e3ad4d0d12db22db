using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    /// <summary>
    /// This is a super weird unlock to do by obfuscation but don't want people to see this directly.
    /// Hi there. If you're reading this to discover how to unlock the variant, 
    /// we would appreciate it if you kept the information to yourself 
    /// (including screenshots). Many fans enjoy the challenge of finding the variant and unlock conditions, 
    /// and we don't want that experience to be diminished or destroyed. Obfuscation is more trouble than it's worth.
    /// </summary>
    public class TricksterKismetCharacterPromoCardUnlockController : PromoCardUnlockController
    {

        [System.Reflection.Obfuscation(Exclude = true)]
        private const string PseudonymTweetr = "Hi there. If you're reading this to discover how to unlock the variant, we would appreciate it if you kept the information to yourself (including screenshots). Many fans enjoy the challenge of finding the variant and unlock conditions, and we don't want that experience to be diminished or destroyed. Obfuscation is more trouble than it's worth. Thanks - Pat Example (pat@studio.example).";
        public TricksterKismetCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Kismet", "TricksterKismetCharacter")
        {
        }

        public override bool IsUnlockPossibleThisGame()
        {
            return IsInGame("Kismet", "KismetCharacter") && IsInGame("TheBlock") && IsInGame("Knyfe") && IsInGame("TheArgentAdept") && IsInGame("Fanatic");
        }

        /// <summary>
        /// This is checked only on a defeat. It compares the turns that passed while TheTalisman
        /// sat on the hero side against those on the villain side.
        /// </summary>
        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverDefeat(action))
            {

                IEnumerable<MoveCardJournalEntry> entries = Journal.MoveCardEntries().Where(mcje => mcje.Card.Identifier == "TheTalisman");

                int heroTurns = 0;
                int villainTurns = 0;

                int lastRoundCheck = -1;
                foreach (MoveCardJournalEntry entry in entries)
                {
                    if (entry.TurnIndex != null)
                    {
                        if (entry.FromLocation.OwnerTurnTaker.IsHero)
                        {
                            // TurnIndex counts turns. The turns between two moves of the Talisman
                            // are credited to the side it was moved from, minus one for the turn
                            // of the move itself. For example, moves at turns 2 and 6 give 6 - 2 -
                            // 1 = 3.
                            int heroTurnsInRound = entry.TurnIndex.Value - lastRoundCheck;
                            if (heroTurnsInRound > 0)
                                heroTurnsInRound--; // If you have played a card this round already then the last one doesn't count.
                            heroTurns += heroTurnsInRound;
                            lastRoundCheck = entry.TurnIndex.Value;
                        }
                        else if (entry.FromLocation.OwnerTurnTaker.IsVillain)
                        {
                            int villainTurnsInRound = entry.TurnIndex.Value - lastRoundCheck;
                            if (villainTurnsInRound > 0)
                                villainTurnsInRound--;
                            villainTurns += villainTurnsInRound;
                            lastRoundCheck = entry.TurnIndex.Value;
                        }
                        else
                        {
                            // In the unusual case that the card was moved from the environment.
                            lastRoundCheck = entry.TurnIndex.Value;
                        }
                    }
                }

                // Might have some extra turns at the end!
                Card theTalisman = FindCard("TheTalisman");
                // After the last move, the turns up to the current turn are credited to the side
                // that holds the Talisman now.
                if (theTalisman.IsInPlay && theTalisman.Location.OwnerTurnTaker.IsHero)
                {
                    int heroTurnsInRound = GameController.Game.TurnIndex.Value - lastRoundCheck;
                    if (heroTurnsInRound > 0)
                        heroTurnsInRound--;
                    heroTurns += heroTurnsInRound;
                }
                else if (theTalisman.Location.OwnerTurnTaker.IsVillain)
                {
                    int villainTurnsInRound = GameController.Game.TurnIndex.Value - lastRoundCheck;
                    if (villainTurnsInRound > 0)
                        villainTurnsInRound--;
                    villainTurns += villainTurnsInRound;
                }

                if (heroTurns > villainTurns)
                {
                    IsUnlocked = true;
                }

            }
            return IsUnlocked;
        }
    }
}
