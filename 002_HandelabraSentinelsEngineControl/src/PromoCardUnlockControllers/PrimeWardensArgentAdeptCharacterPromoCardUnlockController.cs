/*
 * Works across two games using persistent flags. A defeat in a game with TheArgentAdept against
 * AkashBhuta sets the loss flag. A later game can then unlock if it has the full listed team, with
 * TheArgentAdept at hero position 1. That game must end in victory with at least six distinct
 * instrument cards played, and the unlock sets a second flag.
 */
using System;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class PrimeWardensArgentAdeptCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public const string ArgentAdeptHasLostToAkashBhutaKey = "ArgentAdeptLosesToAkashBhuta";
        public const string PrimeWardensArgentAdeptCharacterIdentifier = "PrimeWardensArgentAdeptCharacter";
        public const string PrimeWardensArgentAdeptHasBeenUnlockedKey = "PWAAUnlocked";

        public PrimeWardensArgentAdeptCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "TheArgentAdept", "PrimeWardensArgentAdeptCharacter")  { }

        /// <summary>
        /// Once the loss flag is true, flag tracking is no longer possible in later games.
        /// </summary>
        public override bool IsFlagPossibleThisGame()
        {
            if (!HasFlagBeenSetToTrue(ArgentAdeptHasLostToAkashBhutaKey))
            {
                return AreInGame(new string[] { "AkashBhuta", "TheArgentAdept" }, new Dictionary<string, string>()
                {
                    { "TheArgentAdept", "TheArgentAdeptCharacter" }
                });
            }

            return false;
        }

        public override void CheckForFlags(GameAction action)
        {
            // Any defeat counts. Setting ContinueCheckingForFlags to false stops further flag
            // checks this game once the flag is written.
            if (IsGameOverDefeat(action))
            {
                SetFlag(ArgentAdeptHasLostToAkashBhutaKey, true);
                ContinueCheckingForFlags = false;
            }
        }

        public override bool IsUnlockPossibleThisGame()
        {
            bool possible = AreInGame(new string[] { "AkashBhuta", "TheArgentAdept", "Haka", "CaptainCosmic", "Tempest", "Fanatic" }, new Dictionary<string, string>()
            {
                { "TheArgentAdept", "TheArgentAdeptCharacter" },
                { "Haka", "HakaCharacter" },
                { "CaptainCosmic", "CaptainCosmicCharacter" },
                { "Fanatic", "RedeemerFanaticCharacter" },
                { "Tempest", "TempestCharacter" }
            });

            if (possible)
            {
                // FindHeroPosition must return exactly 1 for TheArgentAdept.
                possible &= (FindHeroPosition("TheArgentAdept") == 1);
            }
            
            if (possible)
            {
                // Without an earlier loss recorded by the flag methods, the unlock is impossible
                // even with the right team.
                possible &= HasFlagBeenSetToTrue(ArgentAdeptHasLostToAkashBhutaKey);
            }

            return possible;
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action))
            {
                // Distinct counts each card once, so five instruments each played twice gives 5,
                // which falls short of 6.
                IsUnlocked = FindCardsPlayedThisGame((Card c) => c.IsInstrument).Distinct().Count() >= 6;
                if (IsUnlocked)
                {
                    SetFlag(PrimeWardensArgentAdeptHasBeenUnlockedKey, true);
                }
            }

            return IsUnlocked;
        }
    }
}
