/*
 * Unlocks when "Oblivion" moves from play to the trash while "MasterOfMagic" is in play and not
 * under another card. The last two cards Oblivion revealed from a deck this turn must both have
 * magic number 4. Oblivion must also have damaged at least one hero and one villain this turn.
 * Every check reads the journal, and IsUnlocked is the only state kept.
 */
using System;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class DarkWatchNightMistCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public DarkWatchNightMistCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "NightMist", "DarkWatchNightMistCharacter") { }

        public override bool IsUnlockPossibleThisGame()
        {
            return AreInGame(new string[] { "NightMist", "Expatriette", "RealmOfDiscord" }, new Dictionary<string, string>()
            {
                { "NightMist", "NightMistCharacter" }
            });
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (WasJustMovedToTrashFromPlay(action, "Oblivion") && IsInPlayAndNotUnderCard("MasterOfMagic"))
            {
                // Ordering by journal index descending puts the newest reveals first, so Take(2)
                // keeps the two most recent reveals made by Oblivion this turn.
                IEnumerable<Card> revealedCards = from e in Journal.MoveCardEntriesThisTurn()
                                                  where e.FromLocation.IsDeck
                                                  where e.ToLocation.IsRevealed
                                                  where e.CardSource.Identifier == "Oblivion"
                                                  orderby Journal.GetEntryIndex(e) descending
                                                  select e.Card;

                revealedCards = revealedCards.Take(2);
                // With fewer than two such reveals this turn, the check ends without unlocking.
                if (revealedCards.Count() == 2)
                {
                    if (revealedCards.All(c => c.MagicNumber != null && c.MagicNumber == 4))
                    {
                        // The Oblivion card that was just moved is compared with each damage
                        // entry, so only damage caused by this card counts.
                        Card oblivion = ((MoveCardAction)action).CardToMove;
                        bool forHeroes = GetDealDamageEntriesThisTurn().Any((DealDamageJournalEntry e) => e.TargetCard.IsHero && e.CardThatCausedDamageToOccur == oblivion);
                        bool forVillain = GetDealDamageEntriesThisTurn().Any((DealDamageJournalEntry e) => e.TargetCard.IsVillain && e.CardThatCausedDamageToOccur == oblivion);
                        // Both a hero target and a villain target must have been damaged by this
                        // card this turn.
                        if (forHeroes && forVillain)
                        {
                            IsUnlocked = true;
                        }
                    }
                }
            }
            return IsUnlocked;
        }
    }
}
