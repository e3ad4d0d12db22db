/*
 * Unlocks at a victory against TheCourtOfBlood with Fanatic's character in play. Six differently
 * titled Vampire cards must have been destroyed by Fanatic's cards, and Fanatic's character must
 * never have taken positive infernal damage. Both checks rescan the journal, and IsUnlocked
 * latches once set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class XtremePrimeWardensFanaticCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public XtremePrimeWardensFanaticCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Fanatic", "XtremePrimeWardensFanaticCharacter") { }

        public override bool IsUnlockPossibleThisGame()
        {
            return AreInGame(new string[] { "Fanatic", "TheCourtOfBlood" }, new Dictionary<string, string>() { { "Fanatic", "FanaticCharacter" } });
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action) && CheckDestroyEachVampire() && CheckNoInfernalDamage())
            {
                IsUnlocked = true;
            }
            return IsUnlocked;
        }

        private bool CheckDestroyEachVampire()
        {
            // A destruction counts when the destroying card, or the source of the damage that
            // caused it, is owned by Fanatic. Distinct titles mean repeat copies count once, and
            // the test is exactly 6, not at least 6.
            return (from dcj in Journal.DestroyCardEntries() where dcj.Card != null && dcj.Card.IsVampire where (dcj.CardSource != null && dcj.CardSource.Owner.Identifier == "Fanatic" || (dcj.DamageThatCausedDestroy != null && dcj.DamageThatCausedDestroy.SourceCard != null && dcj.DamageThatCausedDestroy.SourceCard.Owner.Identifier == "Fanatic")) select dcj.Card.Title).Distinct().Count() == 6;
        }

        private bool CheckNoInfernalDamage()
        {
            // Only hits with Amount > 0 count, so infernal damage reduced to 0 does not block the
            // unlock.
            return Journal.DealDamageEntries().Where((DealDamageJournalEntry ddj) => ddj.DamageType == DamageType.Infernal && ddj.TargetCard != null && ddj.TargetCard.Identifier == "FanaticCharacter" && ddj.Amount > 0).Count() == 0;
        }
    }
}
