/*
 * Unlocks the Ra Setting Sun promo. The game must have Ra in first hero position against TheEnnead
 * in TombOfAnubis without Fanatic. After a victory, Ra must have dropped to exactly 1 HP and later
 * returned to full HP, and Ra's cards must have removed at least three Ennead targets. The
 * constructor saves Ra's maximum HP in the journal so CheckRaHP can compare healed values against
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class RaSettingSunCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public RaSettingSunCharacterPromoCardUnlockController(GameController gameController)
          : base(gameController, "Ra", "RaSettingSunCharacter")
        {
            CardController cardController = FindCardController("RaCharacter");
            if (cardController != null)
            {
                // Stored only when no value is recorded yet, so the first recorded maximum is the
                // one CheckRaHP compares against.
                if (!cardController.GetCardPropertyJournalEntryInteger("MaximumHitPoints").HasValue)
                {
                    int? maximumHitPoints = cardController.Card.MaximumHitPoints;
                    if (maximumHitPoints.HasValue)
                    {
                        cardController.SetCardProperty("MaximumHitPoints", maximumHitPoints.Value);
                    }
                }
            }
        }

        public override bool IsUnlockPossibleThisGame()
        {
            // RaHorusOfTwoHorizonsCharacter is passed as Ra's character; Fanatic must be absent,
            // and Ra must also be at hero position 1.
            if (AreInGame(new string[3]
            {
                "Ra",
                "TheEnnead",
                "TombOfAnubis"
            }, new System.Collections.Generic.Dictionary<string, string>()
            {
                {
                    "Ra",
                    "RaHorusOfTwoHorizonsCharacter"
                }
            }) && AreNotInGame(new string[1] { "Fanatic" }, null))
                return FindHeroPosition("Ra") == 1;
            return false;
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action) && CheckRaHP() && CheckEnneadIncaps())
                IsUnlocked = true;
            return IsUnlocked;
        }

        private bool CheckRaHP()
        {
            bool droppedToOneHP = false;
            bool recoveredToMaximum = false;
            // Only the first damage entry leaving RaCharacter at 1 HP is used as the starting
            // point.
            DealDamageJournalEntry dropToOneEntry = Enumerable.FirstOrDefault(Journal.DealDamageEntries().Where(ddje =>
            {
                if (ddje.TargetCard.Identifier == "RaCharacter")
                {
                    int? afterDamage = ddje.TargetCardsHitPointsAfterDamage;
                    // Equivalent to afterDamage == 1: a null value fails HasValue instead of being
                    // read as 0.
                    return (afterDamage.GetValueOrDefault() == 1) & afterDamage.HasValue;
                }
                return false;
            }));
            if (dropToOneEntry != null)
            {
                droppedToOneHP = true;
                // Recovery entries count only when their journal index is at or after this one. A
                // null index on either side makes the >= comparison false.
                int? dropIndex = Journal.GetEntryIndex(dropToOneEntry);
                IEnumerable<GainHPJournalEntry> healToMaximumEntries = Journal.GainHPEntries().Where(ghje =>
                {
                    var targetCard = ghje.TargetCard;
                    if (targetCard != null && targetCard.Identifier == "RaCharacter")
                    {
                        int afterGain = ghje.TargetCardsHitPointsAfterGain;
                        // Reads the maximum saved by the constructor; .Value on the next line
                        // needs that property to be present.
                        int? hitPoints = this.FindCardController(targetCard).GetCardPropertyJournalEntryInteger("MaximumHitPoints");
                        // For example, with a saved maximum of 30, a heal leaving Ra at 30 after
                        // the drop qualifies, but one leaving Ra at 29 does not.
                        if (afterGain == hitPoints.Value)
                            return this.Journal.GetEntryIndex(ghje) >= dropIndex;
                    }
                    return false;
                });
                // Setting HP directly to the saved maximum counts as a recovery too, under the
                // same ordering rule.
                IEnumerable<SetHPJournalEntry> setToMaximumEntries = Journal.SetHPEntries().Where(shje =>
                {
                    var card = shje.Card;
                    if (card != null && card.Identifier == "RaCharacter")
                    {
                        int amount = shje.Amount;
                        int? hitPoints = this.FindCardController(card).GetCardPropertyJournalEntryInteger("MaximumHitPoints");
                        if (amount == hitPoints.Value)
                        {
                            int? setHPIndex = this.Journal.GetEntryIndex(shje);
                            return setHPIndex >= dropIndex;
                        }
                    }
                    return false;
                });
                // Either kind of recovery is enough.
                if (Enumerable.Count(healToMaximumEntries) > 0 || Enumerable.Count(setToMaximumEntries) > 0)
                    recoveredToMaximum = true;
            }
            return droppedToOneHP & recoveredToMaximum;
        }

        private bool CheckEnneadIncaps()
        {
            // Counts Ennead targets leaving play through a card owned by Ra; entries without a
            // source card or owner are skipped. Three or more are required.
            return Enumerable.Count(Journal.TargetLeavesPlayEntries().Where(tlje =>
            {
                if (tlje.Target.IsEnneadCharacter && tlje.CardSource != null && tlje.CardSource.Owner != null)
                    return tlje.CardSource.Owner.Identifier == "Ra";
                return false;
            })) >= 3;
        }
    }
}
