/*
 * Unlocks at a victory with Tempest's character in play in the DokThorathCapital environment.
 * Tempest's character must have dealt positive damage on every Tempest turn, and GeneBoundShackles
 * and ElementalSubwaveInducer must be in play and not under a card. Turns are found from
 * phase-change entries and then crossed off by matching damage entries. IsUnlocked latches once
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class XtremePrimeWardensTempestCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public XtremePrimeWardensTempestCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Tempest", "XtremePrimeWardensTempestCharacter") { }

        public override bool IsUnlockPossibleThisGame()
        {
            return AreInGame(new string[] { "Tempest", "DokThorathCapital" }, new Dictionary<string, string>() { { "Tempest", "TempestCharacter" } });
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action) && DealtDamageEachTurn() && IsInPlayAndNotUnderCard("GeneBoundShackles") && IsInPlayAndNotUnderCard("ElementalSubwaveInducer"))
            {
                IsUnlocked = true;
            }
            return IsUnlocked;
        }

        private bool DealtDamageEachTurn()
        {
            // Collects each change into a Tempest phase from another turn taker's phase and adds
            // one to its turn index. For example, a change recorded at index 6 makes turn 7 one
            // that needs damage.
            List<int?> FailedTurnIndices = (from pcj in Journal.PhaseChangeEntries() where pcj.ToPhase != null && pcj.ToPhase.TurnTaker != null && pcj.ToPhase.TurnTaker.Identifier == "Tempest" && pcj.FromPhase != null && pcj.FromPhase.TurnTaker != pcj.ToPhase.TurnTaker && pcj.TurnIndex.HasValue select pcj.TurnIndex + 1).Distinct().ToList();
            foreach (DealDamageJournalEntry damageEntry in Journal.DealDamageEntries().Where((DealDamageJournalEntry ddj) => ddj.SourceCard != null && ddj.SourceCard.Identifier == "TempestCharacter"))
            {
                if (damageEntry.Amount > 0)
                {
                    // Each matching turn is removed once; later damage on the same turn finds
                    // nothing left to remove.
                    if (damageEntry.TurnIndex.HasValue && FailedTurnIndices.Contains(damageEntry.TurnIndex))
                    {
                        FailedTurnIndices.Remove(damageEntry.TurnIndex);
                    }
                }
            }
            // An empty list passes, including a game where no such phase change was recorded.
            return FailedTurnIndices.Count() == 0;
        }
    }
}
