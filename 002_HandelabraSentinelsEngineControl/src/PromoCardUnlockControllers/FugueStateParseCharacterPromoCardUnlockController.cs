using Handelabra.Sentinels.Engine.Model;
using System;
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
    public class FugueStateParseCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        [System.Reflection.Obfuscation(Exclude = true)]
        private const string PseudonymTweetr = "Hi there. If you're reading this to discover how to unlock the variant, we would appreciate it if you kept the information to yourself (including screenshots). Many fans enjoy the challenge of finding the variant and unlock conditions, and we don't want that experience to be diminished or destroyed. Obfuscation is more trouble than it's worth. Thanks - Pat Example (pat@studio.example).";

        public FugueStateParseCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Parse", "FugueStateParseCharacter")
        {
        }

        public override bool IsUnlockPossibleThisGame()
        {
            return AreInGame(new string[] { "Parse", "Progeny" }, new Dictionary<string, string>() { { "Parse", "ParseCharacter" } });
        }

        public override bool CheckForUnlock(GameAction action)
        {
            // This is checked only on a victory: Parse must be at exactly 1 HP and must own at
            // least 10 ongoing cards in play with game text.
            if (IsGameOverVictory(action))
            {
                Card parse = FindCard("ParseCharacter");
                if (parse != null)
                {
                    // A null HitPoints value, such as when Parse is incapacitated, never unlocks.
                    if (parse.HitPoints != null)
                    {
                        if (parse.HitPoints.Value == 1)
                        {
                            if (FindCardsWhere(c => c.IsInPlayAndHasGameText && c.Owner == parse.Owner && c.IsOngoing).Count() >= 10)
                            {
                                IsUnlocked = true;
                            }
                        }
                    }
                }
            }
            return IsUnlocked;
        }
    }
}
