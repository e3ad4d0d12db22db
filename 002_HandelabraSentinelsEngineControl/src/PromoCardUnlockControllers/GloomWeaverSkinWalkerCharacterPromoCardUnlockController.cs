/*
 * Decides the Skin Walker Gloom Weaver promo unlock. It is available only with Spite, Agent of
 * Gloom in a Rook City game after both Spite and Gloom Weaver have been recorded as defeated. At
 * game over it offers two routes keyed on the result. One is a win with Spite's card flipped and
 * Safe House empty; the other is any other ending with Spite unflipped, few unflipped drugs and
 * many victims destroyed by Spite.
 */
using System;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class GloomWeaverSkinWalkerCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public GloomWeaverSkinWalkerCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "GloomWeaver", "GloomWeaverSkinWalkerCharacter")
        {
        }

        public override bool IsUnlockPossibleThisGame()
        {
            // All four tests must pass; Rook City is passed with a null character identifier.
            return IsCharacterInGame("SpiteAgentOfGloomCharacter") && IsInGame("RookCity", null) && HasVillainEverBeenDefeated("SpiteCharacter") && HasVillainEverBeenDefeated("GloomWeaverCharacter");
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOver(action))
            {
                // The cast relies on IsGameOver having already accepted this action.
                if ((action as GameOverAction).ResultIsVictory)
                {
                    if (IsCardFlipped("SpiteAgentOfGloomCharacter"))
                    {
                        //No victims under Safe House
                        if (FindCardsWhere(c => c.IsUnderCard && c.Location.OwnerCard.Identifier == "SafeHouse").Count() == 0)
                        {
                            //At least 5 victims
                            if (FindCardsWhere(c => c.IsInPlay && c.IsVictim).Count() >= 5)
                            {
                                IsUnlocked = true;
                            }
                        }
                    }
                }
                else
                {
                    if (!IsCardFlipped("SpiteAgentOfGloomCharacter"))
                    {
                        //No more than 2 unflipped drugs
                        if (FindCardsWhere(c => !c.IsFlipped && c.IsDrug).Count() <= 2)
                        {
                            //At least 5 victims destroyed by Spite
                            if (FindNumberOfCardsDestroyedThisGame(e => e.Card.IsVictim && e.CardSource.Owner.Identifier == "Spite") >= 5)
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
