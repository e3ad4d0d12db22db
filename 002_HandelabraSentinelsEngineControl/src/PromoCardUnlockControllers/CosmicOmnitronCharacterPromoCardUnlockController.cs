/*
 * Unlock check for an Omnitron promo: possible once HasVillainEverBeenDefeated holds for
 * OmnitronCharacter and GrandWarlordVoss is present, and unlocked when two cards identified
 * TcfStalwart or TcfConqueror are destroyed in one round.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class CosmicOmnitronCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public CosmicOmnitronCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Omnitron", "CosmicOmnitronCharacter") { }
        public override bool IsUnlockPossibleThisGame() { return HasVillainEverBeenDefeated("OmnitronCharacter") & IsInGame("GrandWarlordVoss"); }
        public override bool CheckForUnlock(GameAction action)
        {
            if (action is MoveCardAction)
            {
                // Distinct is by card, so two copies of TcfStalwart also count, while one card
                // destroyed twice counts once.
                if (GameController.Game.Journal.DestroyCardEntriesThisRound().Where((DestroyCardJournalEntry e) => e.Card.Identifier == "TcfStalwart" || e.Card.Identifier == "TcfConqueror").Select((DestroyCardJournalEntry e) => e.Card).Distinct().Count() >= 2)
                {
                    IsUnlocked = true;
                }
            }
            return IsUnlocked;
        }
    }
}
