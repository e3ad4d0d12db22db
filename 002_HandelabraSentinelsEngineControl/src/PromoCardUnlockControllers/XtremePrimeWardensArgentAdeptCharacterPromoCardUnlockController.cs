/*
 * Unlocks the Xtreme Prime Wardens Argent Adept card on a win in a game with Insula Primalis and
 * the base Argent Adept character. The unlock needs exactly nine distinct card titles to have had
 * abilities activated through the Argent Adept's character card.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class XtremePrimeWardensArgentAdeptCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public XtremePrimeWardensArgentAdeptCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "TheArgentAdept", "XtremePrimeWardensArgentAdeptCharacter")
        {
        }
        public override bool IsUnlockPossibleThisGame()
        {
            return AreInGame(new string[] { "InsulaPrimalis", "TheArgentAdept" }, new Dictionary<string, string>() { { "TheArgentAdept", "TheArgentAdeptCharacter" } });
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action) && GetNumberOfUniqueVocalizedSongs() == 9)
            {
                IsUnlocked = true;
            }
            return IsUnlocked;
        }

        private int GetNumberOfUniqueVocalizedSongs()
        {
            // Keeps activate-ability journal entries sourced by the character card with
            // TheArgentAdept as activator, then counts distinct titles, so repeat activations of
            // one card count once.
            return Journal.ActivateAbilityEntries().Where(aaj => aaj.CardSource != null &&
                aaj.CardSource.Identifier == "TheArgentAdeptCharacter" &&
                aaj.ActivatingTurnTaker != null && aaj.ActivatingTurnTaker.Identifier == "TheArgentAdept").Where(aaj => aaj.CardWithAbility != null).Select(aaj => aaj.CardWithAbility.Title).Distinct().Count();
        }
    }
}
