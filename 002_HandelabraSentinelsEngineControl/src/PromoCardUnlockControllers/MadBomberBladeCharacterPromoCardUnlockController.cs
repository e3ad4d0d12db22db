/*
 * Unlock check for a Baron Blade promo: possible once HasVillainEverBeenDefeated holds for
 * BaronBladeCharacter and CitizenDawn is present, and unlocked after a destruction when
 * CitizenBlood, CitizenSweat and CitizenTears have all been destroyed this round.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class MadBomberBladeCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public MadBomberBladeCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "BaronBlade", "MadBomberBladeCharacter") { }
        public override bool IsUnlockPossibleThisGame() { return HasVillainEverBeenDefeated("BaronBladeCharacter") & IsInGame("CitizenDawn"); }
        public override bool CheckForUnlock(GameAction action)
        {
            if (action is DestroyCardAction)
            {
                // Each Any rescans this round's destroy entries, so the three may fall in any
                // order, e.g. Blood and Sweat on one turn and Tears on the next turn of the same
                // round.
                IEnumerable<Card> destroyed = GameController.Game.Journal.DestroyCardEntriesThisRound().Select((DestroyCardJournalEntry e) => e.Card);
                if (destroyed.Any((Card e) => e.Identifier == "CitizenBlood"))
                {
                    if (destroyed.Any((Card e) => e.Identifier == "CitizenSweat"))
                    {
                        if (destroyed.Any((Card e) => e.Identifier == "CitizenTears"))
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
