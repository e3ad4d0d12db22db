/*
 * Unlocks when Knyfe's cards have destroyed at least five agent cards this game without ever
 * destroying "WardenHoefle". The check runs after each destroy action and counts destructions
 * across the whole game.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class KnyfeRogueAgentCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public KnyfeRogueAgentCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Knyfe", "KnyfeRogueAgentCharacter") { }

        public override bool IsUnlockPossibleThisGame()
        {
            return AreInGame(new string[] { "Knyfe", "TheBlock" }, new Dictionary<string, string>() {
                { "Knyfe", "KnyfeCharacter" } 
            });
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (action is DestroyCardAction)
            {
                // A destruction counts for Knyfe when either its card source or its responsible
                // card is owned by "Knyfe". Once "WardenHoefle" has been destroyed this way, this
                // test fails for the rest of the game.
                if (FindNumberOfCardsDestroyedThisGame((e) => e.Card.Identifier == "WardenHoefle" && (e.CardSource != null && e.CardSource.Owner.Identifier == "Knyfe" || e.ResponsibleCard != null && e.ResponsibleCard.Owner.Identifier == "Knyfe")) == 0)
                {
                    // For example, four agent destructions leave it locked, and the destroy action
                    // that makes it five unlocks it.
                    if (FindNumberOfCardsDestroyedThisGame((e) => e.Card.IsAgent && (e.CardSource != null && e.CardSource.Owner.Identifier == "Knyfe" || e.ResponsibleCard != null && e.ResponsibleCard.Owner.Identifier == "Knyfe")) >= 5)
                    {
                        IsUnlocked = true;
                    }
                }
            }

            return IsUnlocked;
        }
    }
}
