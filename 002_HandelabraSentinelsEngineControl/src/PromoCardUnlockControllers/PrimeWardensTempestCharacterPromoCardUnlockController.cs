/*
 * Unlocks the alternate Tempest character once each of "BallLightning", "ChainLightning" and
 * "LightningSlash" has been played while all four storm cards were in play. Each qualifying play
 * is recorded as a card property in the journal. After each record, the journal is searched for
 * all three, so the plays may happen at different times in the game. Base Tempest and the shared
 * base requirements are needed.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class PrimeWardensTempestCharacterPromoCardUnlockController : PrimeWardensPromoCardUnlockController
    {
        /// <summary>
        /// Key of the card property entry that marks a lightning card played while all four storms
        /// were in play.
        /// </summary>
        private const string OngoingsKey = "WasPlayedWithOngoingsOut";

        public PrimeWardensTempestCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Tempest", "PrimeWardensTempestCharacter") { }

        public override bool IsUnlockPossibleThisGame()
        {
            bool possible = base.IsUnlockPossibleThisGame();

            if (possible)
            {
                possible &= IsInGame("Tempest", "TempestCharacter");
            }

            return possible;
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (action is PlayCardAction)
            {
                PlayCardAction playCard = (PlayCardAction)action;
                // Plays for which WasCardPlayed is false are ignored.
                if (playCard.WasCardPlayed)
                {
                    if (playCard.CardToPlay.Identifier == "BallLightning" || playCard.CardToPlay.Identifier == "ChainLightning" || playCard.CardToPlay.Identifier == "LightningSlash")
                    {
                        // All four storm cards must be in play at the moment of this play. The
                        // nested checks stop at the first missing one.
                        if (AreAnyInPlay((Card c) => c.Identifier == "ElectricalStorm"))
                        {
                            if (AreAnyInPlay((Card c) => c.Identifier == "GrievousHailStorm"))
                            {
                                if (AreAnyInPlay((Card c) => c.Identifier == "LocalizedHurricane"))
                                {
                                    if (AreAnyInPlay((Card c) => c.Identifier == "ViciousCyclone"))
                                    {
                                        // The play is recorded before the search, so the current
                                        // play counts toward the three.
                                        Journal.RecordCardProperties(playCard.CardToPlay, OngoingsKey, true);

                                        // For example, if BallLightning and ChainLightning were
                                        // recorded earlier and LightningSlash qualifies now, all
                                        // three flags are true and it unlocks.
                                        bool ball = Journal.CardPropertiesEntries((CardPropertiesJournalEntry e) => e.Card.Identifier == "BallLightning" && e.Key == OngoingsKey && e.BoolValue == true).Count() > 0;
                                        bool chain = Journal.CardPropertiesEntries((CardPropertiesJournalEntry e) => e.Card.Identifier == "ChainLightning" && e.Key == OngoingsKey && e.BoolValue == true).Count() > 0;
                                        bool slash = Journal.CardPropertiesEntries((CardPropertiesJournalEntry e) => e.Card.Identifier == "LightningSlash" && e.Key == OngoingsKey && e.BoolValue == true).Count() > 0;
                                        if (ball && chain && slash)
                                        {
                                            IsUnlocked = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return IsUnlocked;
        }
    }
}
