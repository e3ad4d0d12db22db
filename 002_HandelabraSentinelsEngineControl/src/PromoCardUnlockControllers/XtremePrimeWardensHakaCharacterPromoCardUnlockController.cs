/*
 * Unlocks the Xtreme Prime Wardens Haka card on a win in a game with Magmaria and the base Haka.
 * Haka must never have moved equipment into his play area, and his cards must have destroyed at
 * least five environment targets and five villain targets. Both checks read the game journal when
 * the game is won.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class XtremePrimeWardensHakaCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public XtremePrimeWardensHakaCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Haka", "XtremePrimeWardensHakaCharacter")
        {
        }
        public override bool IsUnlockPossibleThisGame()
        {
            return AreInGame(new string[] { "Haka", "Magmaria" }, new Dictionary<string, string>() { { "Haka", "HakaCharacter" } });
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action) && CheckNoEquipment() && CheckDestructions())
            {
                IsUnlocked = true;
            }
            return IsUnlocked;
        }

        private bool CheckNoEquipment()
        {
            // Any move of an equipment card into a location inside Haka's hero play area fails the
            // check, even if that card later left.
            return Journal.MoveCardEntries().Where(mcj => mcj.Card != null && GameController.IsEquipment(mcj.Card) && mcj.ToLocationRecursive != null && mcj.ToLocationRecursive.IsHeroPlayAreaRecursive &&
                    mcj.ToLocationRecursive.OwnerTurnTaker != null && mcj.ToLocationRecursive.OwnerTurnTaker.Identifier == "Haka").Count() == 0;
        }

        private bool CheckDestructions()
        {
            // A destruction counts if the damage that caused it came from a card Haka owns, or if
            // Haka owns the responsible card. The parenthesised OR applies only after the target
            // and card-type tests pass.
            IEnumerable<DestroyCardJournalEntry> ecj = Journal.DestroyCardEntries().Where(dcj => dcj.Card != null && dcj.Card.IsEnvironment && dcj.WasTargetWhenDestroyed &&
                (dcj.DamageThatCausedDestroy != null && dcj.DamageThatCausedDestroy.SourceCard != null && dcj.DamageThatCausedDestroy.SourceCard.Owner.Identifier == "Haka"
                || dcj.ResponsibleCard != null && dcj.ResponsibleCard.Owner.Identifier == "Haka"));


            IEnumerable<DestroyCardJournalEntry> vcj = Journal.DestroyCardEntries().Where(dcj => dcj.Card != null && dcj.Card.IsVillain && dcj.WasTargetWhenDestroyed &&
                (dcj.DamageThatCausedDestroy != null && dcj.DamageThatCausedDestroy.SourceCard != null && dcj.DamageThatCausedDestroy.SourceCard.Owner.Identifier == "Haka"
                || dcj.ResponsibleCard != null && dcj.ResponsibleCard.Owner.Identifier == "Haka"));

            // Both counts need at least five, so six environment and four villain targets fails.
            return (ecj.Count() >= 5 && vcj.Count() >= 5);
        }
    

    }
}
