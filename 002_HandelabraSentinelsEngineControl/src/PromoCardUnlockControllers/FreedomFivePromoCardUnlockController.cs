/*
 * Base class for the Freedom Five promo unlocks. It stores progress in four persistent flags: an
 * access flag and three condition flags, each earned by losing a game against Progeny with a
 * specific lineup. IsFlagPossibleThisGame considers only the first condition flag not yet set.
 * CheckForFlags, on a defeat, sets at most one condition flag per call. Once all four flags are
 * set, IsUnlockPossibleThisGame allows the derived promo checks in a Megalopolis game against
 * Progeny with the five base heroes.
 */
namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public abstract class FreedomFivePromoCardUnlockController : PromoCardUnlockController
    {
        /// <summary>
        /// Access flag that IsFlagPossibleThisGame and IsUnlockPossibleThisGame require before any
        /// condition counts.
        /// </summary>
        public const string FreedomFiveAreAccessible = "vkXU4rxWdmLbUpUNz11p";
        /// <summary>
        /// Condition flag keys. The methods below spell out the same values as literals rather than
        /// referring to these constants.
        /// </summary>
        public const string FreedomFiveGameOneKey = "FreedomFiveUnlockCondition1-pARAw6";
        public const string FreedomFiveGameTwoKey = "FreedomFiveUnlockCondition2-Eww5lX";
        public const string FreedomFiveGameThreeKey = "FreedomFiveUnlockCondition3-9TiFt2";

        public FreedomFivePromoCardUnlockController(GameController gameController, string turnTakerIdentifier, string promoIdentifier)
          : base(gameController, turnTakerIdentifier, promoIdentifier)
        {
        }

        private bool IsGameOne()
        {
            // Condition one: the five Prime Wardens character variants named here, in an
            // environment that is neither Megalopolis nor RookCity.
            if (IsInGame("TheArgentAdept", "PrimeWardensArgentAdeptCharacter") && IsInGame("Fanatic", "PrimeWardensFanaticCharacter") && (IsInGame("Haka", "PrimeWardensHakaCharacter") && IsInGame("Tempest", "PrimeWardensTempestCharacter")) && (IsInGame("CaptainCosmic", "PrimeWardensCaptainCosmicCharacter") && AreNotInGame(new string[2]
            {
        "Megalopolis",
        "RookCity"
            }, null)))
                return true;
            return false;
        }

        private bool IsGameTwo()
        {
            // Condition two: Game.H equals 4, the four Dark Watch variants named here, and
            // RookCity.
            if (this.GameController.Game.H == 4 && IsInGame("NightMist", "DarkWatchNightMistCharacter") && (IsInGame("MrFixer", "DarkWatchMrFixerCharacter") && IsInGame("Expatriette", "DarkWatchExpatrietteCharacter")) && (IsInGame("Setback", "DarkWatchSetbackCharacter") && IsInGame("RookCity", null)))
                return true;
            return false;
        }

        private bool IsGameThree()
        {
            // Condition three: the five base Freedom Five characters in RookCity.
            if (IsInGame("Legacy", "LegacyCharacter") && IsInGame("TheWraith", "TheWraithCharacter") && (IsInGame("Bunker", "BunkerCharacter") && IsInGame("Tachyon", "TachyonCharacter")) && (IsInGame("AbsoluteZero", "AbsoluteZeroCharacter") && IsInGame("RookCity", null)))
                return true;
            return false;
        }

        public override bool IsFlagPossibleThisGame()
        {
            // Progeny and the access flag are required before any condition is considered.
            if (IsInGame("Progeny", null) && this.HasFlagBeenSetToTrue("vkXU4rxWdmLbUpUNz11p"))
            {
                // The else-if chain means only the earliest unset condition's lineup is tested; if
                // flag one is unset, a game-two lineup returns false here.
                if (!this.HasFlagBeenSetToTrue("FreedomFiveUnlockCondition1-pARAw6"))
                {
                    if (this.IsGameOne())
                        return true;
                }
                else if (!this.HasFlagBeenSetToTrue("FreedomFiveUnlockCondition2-Eww5lX"))
                {
                    if (this.IsGameTwo())
                        return true;
                }
                else if (!this.HasFlagBeenSetToTrue("FreedomFiveUnlockCondition3-9TiFt2") && this.IsGameThree())
                    return true;
            }
            return false;
        }

        public override void CheckForFlags(GameAction action)
        {
            // Flags are earned only on a defeat with Progeny present; the access flag is not
            // checked on this path.
            if (!IsGameOverDefeat(action) || !IsInGame("Progeny", null))
                return;
            // Unlike IsFlagPossibleThisGame, each branch falls through when its lineup doesn't
            // match. So condition two can be set while condition one is still unset.
            if (!this.HasFlagBeenSetToTrue("FreedomFiveUnlockCondition1-pARAw6") && this.IsGameOne())
            {
                this.SetFlag("FreedomFiveUnlockCondition1-pARAw6", true);
                // Cleared after a flag is set, so one call sets at most one condition flag.
                this.ContinueCheckingForFlags = false;
            }
            else if (!this.HasFlagBeenSetToTrue("FreedomFiveUnlockCondition2-Eww5lX") && this.IsGameTwo())
            {
                this.SetFlag("FreedomFiveUnlockCondition2-Eww5lX", true);
                this.ContinueCheckingForFlags = false;
            }
            else
            {
                if (this.HasFlagBeenSetToTrue("FreedomFiveUnlockCondition3-9TiFt2") || !this.IsGameThree())
                    return;
                this.SetFlag("FreedomFiveUnlockCondition3-9TiFt2", true);
                this.ContinueCheckingForFlags = false;
            }
        }

        public override bool IsUnlockPossibleThisGame()
        {
            // Requires all four flags, the five base Freedom Five characters, Progeny and
            // Megalopolis together.
            if (this.HasFlagBeenSetToTrue("vkXU4rxWdmLbUpUNz11p") && this.HasFlagBeenSetToTrue("FreedomFiveUnlockCondition1-pARAw6") && (this.HasFlagBeenSetToTrue("FreedomFiveUnlockCondition2-Eww5lX") && this.HasFlagBeenSetToTrue("FreedomFiveUnlockCondition3-9TiFt2")) && (IsInGame("Legacy", "LegacyCharacter") && IsInGame("TheWraith", "TheWraithCharacter") && (IsInGame("Bunker", "BunkerCharacter") && IsInGame("Tachyon", "TachyonCharacter")) && (IsInGame("AbsoluteZero", "AbsoluteZeroCharacter") && IsInGame("Progeny", null) && IsInGame("Megalopolis", null))))
                return true;
            return false;
        }
    }
}
