/*
 * Unlocks Spite, Agent of Gloom when base Gloom Weaver is in the game and Spite has been recorded
 * as defeated. Only an alternate-victory game-over qualifies. Then no voodoo pin may be in play,
 * and at least two of four named cards must be in play and not under another card.
 */
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class SpiteAgentOfGloomCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public SpiteAgentOfGloomCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Spite", "SpiteAgentOfGloomCharacter")
        {
        }

        public override bool IsUnlockPossibleThisGame()
        {
            return IsInGame("GloomWeaver", "GloomWeaverCharacter") && HasVillainEverBeenDefeated("SpiteCharacter");
        }

        public override bool CheckForUnlock(GameAction action)
        {
            //Alt condition
            if (IsGameOverVictory(action, EndingResult.AlternateVictory))
            {
                //No voodoo pins in play
                if (!AreAnyInPlay(c => c.IsVoodooPin))
                {
                    //At least 2 of the 4 acolytes/ophidia
                    int acolytes = 0;
                    // Checks the four identifiers in order and stops counting at two. With
                    // CursedAcolyte and ChosenDisciple in play, the loop breaks after the third
                    // name without checking Ophidia.
                    foreach (string identifier in new string[]
                    {
                        "CursedAcolyte",
                        "ProfaneZealot",
                        "ChosenDisciple",
                        "OphidiaTheDeceiver"
                    })
                    {
                        if (IsInPlayAndNotUnderCard(identifier))
                        {
                            acolytes++;
                        }
                        if (acolytes >= 2)
                        {
                            break;
                        }
                    }
                    // This test repeats after the loop because the loop can also end by running
                    // through the list with fewer than two matches.
                    if (acolytes >= 2)
                    {
                        IsUnlocked = true;
                    }
                }
            }

            return IsUnlocked;
        }

    }
}
