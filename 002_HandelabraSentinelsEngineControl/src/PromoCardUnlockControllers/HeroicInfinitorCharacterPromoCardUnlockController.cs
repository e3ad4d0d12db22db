/*
 * Decides the Heroic Infinitor promo unlock. Base Infinitor must play alongside Captain Cosmic,
 * who sits in hero seat 1. On a victorious game-over, the construct final-damage check must pass,
 * no hero may ever have been incapacitated, and exactly five different manifestations must have
 * been played.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class HeroicInfinitorCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public HeroicInfinitorCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Infinitor", "HeroicInfinitorCharacter")
        {
        }

        public override bool IsUnlockPossibleThisGame()
        {
            //Must be playing base Infinitor with Captain Cosmic in position 1
            if (AreInGame(new string[]
            {
                "Infinitor",
                "CaptainCosmic"
            },new Dictionary<string, string> { { "Infinitor", "InfinitorCharacter" } }))
            {
                // Seat order is checked only once both heroes are confirmed present.
                return FindHeroPosition("CaptainCosmic") == 1;
            }
            return false;
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOver(action) && (action as GameOverAction).ResultIsVictory)
            {
                if (DidDealFinalDamage(c => c.IsConstruct, "InfinitorCharacter"))
                {
                    //No hero was ever incapacitated
                    if (!WasEverIncapacitated(httc => true))
                    {
                        //Five different manifestations were played
                        if (FindCardsPlayedThisGame(c => c.IsManifestation).Select(c => c.Identifier).Distinct().Count() == 5)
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
