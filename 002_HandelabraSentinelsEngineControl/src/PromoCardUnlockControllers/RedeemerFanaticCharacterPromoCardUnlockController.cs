/*
 * Decides the Redeemer Fanatic promo unlock in games pairing Apostate with base Fanatic. A victory
 * must come with Undaunted still in play and with Absolution behind Fanatic's final damage to
 * Apostate. It then compares journal positions: the Aegis of Resurrection HP-setting on Fanatic
 * must come before the last play of Prayer of Desperation.
 */
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class RedeemerFanaticCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public RedeemerFanaticCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Fanatic", "RedeemerFanaticCharacter")
        {
        }

        public override bool IsUnlockPossibleThisGame()
        {
            //Don't do this if promo hero is playing
            if (!AreInGame(new string[2]
			{
				"Apostate",
				"Fanatic"
			}, new Dictionary<string, string> { { "Fanatic", "FanaticCharacter" } }))
            {
                return false;
            }

            return true;
        }

        public override bool CheckForUnlock(GameAction action)
        {
            //Hero wins
            if (IsGameOverVictory(action))
            {
                //Hero still alive
                if (IsInPlayAndNotUnderCard("Undaunted"))
                {
                    //Hero dealt the final damage to Apostate
                    if (DidDealFinalDamage("FanaticCharacter", "ApostateCharacter", dd => dd.CardThatCausedDamageToOccur.Identifier == "Absolution"))
                    {
                        // Takes the first matching entry the query returns, or null if Aegis of
                        // Resurrection never set Fanatic's HP.
                        SetHPJournalEntry aegis = Journal.QueryJournalEntries<SetHPJournalEntry>(e => e.Card.Identifier == "FanaticCharacter" && e.CardSource.Identifier == "AegisOfResurrection").FirstOrDefault();

                        if (aegis != null)
                        {
                            // LastOrDefault takes the final Prayer of Desperation play in the
                            // query's results.
                            PlayCardJournalEntry prayerOfDesperation = Journal.QueryJournalEntries<PlayCardJournalEntry>(e => e.CardPlayed.Identifier == "PrayerOfDesperation").LastOrDefault();

                            int? aegisIndex = Journal.GetEntryIndex(aegis);
                            int? prayerIndex = Journal.GetEntryIndex(prayerOfDesperation);

                            // A lifted comparison on nullable ints is false when either side is
                            // null, and the HasValue tests state that outright. For example, aegis
                            // at 40 and prayer at 95 unlocks, and the reverse does not.
                            if (aegisIndex < prayerIndex && aegisIndex.HasValue && prayerIndex.HasValue)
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
