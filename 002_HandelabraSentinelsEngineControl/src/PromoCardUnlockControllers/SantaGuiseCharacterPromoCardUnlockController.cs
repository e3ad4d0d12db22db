/*
 * Unlocks Santa Guise once any hero has received 25 gifts. A gift is a play of the hero's card, a
 * use of the hero's power, or a draw by the hero that a hero card caused during another turn
 * taker's turn. Each count is recomputed from the whole journal, so the totals cover the whole
 * game and need no stored state. The GiftTracker dictionary serves only debug logging. When
 * ShowGiftOutput is on, it remembers the last counts per hero so that each recount logs only the
 * increase.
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
    public class SantaGuiseCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        /// <summary>
        /// Last-seen counts per hero for the debug logs. It stays null unless ShowGiftOutput is
        /// true when a qualifying action arrives.
        /// </summary>
        private Dictionary<HeroTurnTaker, GiftTracker> _gifts;

        public bool ShowGiftOutput { get; set; }

        public SantaGuiseCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Guise", "SantaGuiseCharacter")
        {
        }

        public override bool IsUnlockPossibleThisGame()
        {
            return IsInGame("Guise", "GuiseCharacter");
        }

        public override bool CheckForUnlock(GameAction action)
        {
            //For efficiency purposes, don't bother to check if a gift is given until a Play, Power, or Draw action happens.
            if(action is PlayCardAction || action is UsePowerAction || action is DrawCardAction)
            {
                //Set up for debug output
                if(ShowGiftOutput && _gifts == null)
                {
                    _gifts = new Dictionary<HeroTurnTaker, GiftTracker>();
                    foreach(HeroTurnTakerController httc in FindHeroTurnTakerControllers())
                    {
                        _gifts.Add(httc.HeroTurnTaker, new GiftTracker());
                    }
                }

                foreach (HeroTurnTakerController httc in FindHeroTurnTakerControllers())
                {
                    // Stops at the first hero to reach 25. For example, 10 gifted plays, 8 gifted
                    // powers and 7 gifted draws total exactly 25 and unlock.
                    if (TotalGiftCount(httc.HeroTurnTaker) >= 25)
                    {
                        IsUnlocked = true;
                        break;
                    }
                }
            }

            return IsUnlocked;
        }

        public int GiftedCardPlays(HeroTurnTaker hero)
        {
            // A play counts when the played card belongs to the hero, its source card is a
            // non-null hero card, and the turn phase belongs to someone else. Plays on the hero's
            // own turn never count.
            int plays = Journal.PlayCardEntries().Where(e => e.CardPlayed.Owner == hero && e.CardSource != null && e.CardSource.IsHero && e.TurnPhase.TurnTaker != hero).Count();
            if(ShowGiftOutput && _gifts != null)
            {
                // Each count is a full recount, so its difference from the stored value is the
                // newly earned gifts; a zero or negative difference logs nothing.
                int difference = plays - _gifts[hero].Plays;
                if(difference > 0)
                {
                    Log.Debug(LogName.PromoCardUnlock, hero.Name + " gains " + difference + " gifted PLAY point. Total gifted PLAY points are now " + plays + ".");
                }
                _gifts[hero].Plays = plays;
            }
            return plays;
        }

        public int GiftedPowerUsages(HeroTurnTaker hero)
        {
            // The hero must both use the power and own the card carrying it, and the card that
            // allowed the use must be a hero card.
            int powers = Journal.UsePowerEntries().Where(e => e.PowerUser == hero && e.CardWithPower.Owner == hero && e.CardThatAllowedPowerToBeUsed != null && e.CardThatAllowedPowerToBeUsed.IsHero && e.TurnPhase.TurnTaker != hero).Count();
            if(ShowGiftOutput && _gifts != null)
            {
                int difference = powers - _gifts[hero].Powers;
                if(difference > 0)
                {
                    Log.Debug(LogName.PromoCardUnlock, hero.Name + " gains " + difference + " gifted POWER point. Total gifted POWER points are now " + powers + ".");
                }
                _gifts[hero].Powers = powers;
            }
            return powers;
        }

        public int GiftedCardDraws(HeroTurnTaker hero)
        {
            // Counts draws by the hero that a hero card caused outside the hero's own turn.
            int draws = Journal.DrawCardEntries().Where(e => e.Hero == hero && e.CardSource != null && e.CardSource.IsHero && e.TurnPhase.TurnTaker != hero).Count();
            if(ShowGiftOutput && _gifts != null)
            {
                int difference = draws - _gifts[hero].Draws;
                if(difference > 0)
                {
                    Log.Debug(LogName.PromoCardUnlock, hero.Name + " gains " + difference + " gifted DRAW point. Total gifted DRAW points are now " + draws + ".");
                }
                _gifts[hero].Draws = draws;
            }
            return draws;
        }

        public int TotalGiftCount(HeroTurnTaker hero)
        {
            int cardPlays = GiftedCardPlays(hero);
            int powerUsages = GiftedPowerUsages(hero);
            int cardDraws = GiftedCardDraws(hero);
            // The three kinds weigh the same: one gifted draw is worth as much as one gifted play.
            int total = cardPlays + powerUsages + cardDraws;
            if (ShowGiftOutput && _gifts != null)
            {
                int difference = total - _gifts[hero].Total;
                if (difference > 0)
                {
                    Log.Debug(LogName.PromoCardUnlock, hero.Name + "'s TOTAL gift points are now " + total + ".");
                }
                _gifts[hero].Total = total;
            }
            return total;
        }

        /// <summary>
        /// Holds the last logged counts for one hero; it is used only for the debug differences.
        /// </summary>
        public class GiftTracker
        {
            public int Plays { get; set; }
            public int Powers { get; set; }
            public int Draws { get; set; }
            public int Total { get; set; }

            public GiftTracker()
            {
            }
        }

    }
}
