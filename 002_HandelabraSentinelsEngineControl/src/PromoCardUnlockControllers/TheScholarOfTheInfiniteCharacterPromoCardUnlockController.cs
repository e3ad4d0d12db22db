/*
 * Unlocks the Scholar of the Infinite when base Scholar faces base Gloom Weaver or any Apostate.
 * The heroes must win while the Scholar is incapacitated, after the Scholar's cards have restored
 * at least 20 HP to heroes over the game.
 */
using System.Linq;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class TheScholarOfTheInfiniteCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public TheScholarOfTheInfiniteCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "TheScholar", "TheScholarOfTheInfiniteCharacter")
        {
        }

        public override bool IsUnlockPossibleThisGame()
        {
            return ((IsInGame("GloomWeaver", "GloomWeaverCharacter") || IsInGame("Apostate")) && IsInGame("TheScholar", "TheScholarCharacter"));
        }

        public override bool CheckForUnlock(GameAction action)
        {
            //Hero win
            if (action is GameOverAction && (action as GameOverAction).ResultIsVictory)
            {
                //The Scholar is down
                if (IsIncapacitated("TheScholar"))
                {
                    //The Scholar's cards have restored 20 or more HP to heroes
                    if (Journal.GainHPEntries().Where(e => e.SourceCard != null && e.SourceCard.Owner.Identifier == "TheScholar" && e.TargetCard.IsHero).Select(e => e.Amount).Sum() >= 20)
                    {
                        IsUnlocked = true;
                    }
                }
            }

            return IsUnlocked;
        }

    }
}
