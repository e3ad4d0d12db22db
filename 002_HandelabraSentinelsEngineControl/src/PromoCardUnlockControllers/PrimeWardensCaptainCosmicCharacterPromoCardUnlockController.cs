/*
 * Unlocks the alternate CaptainCosmic character when his point total reaches 20. Points are
 * recomputed from the journal after each damage action. They are the damage "EnergyBracer" reduced
 * for other hero character cards plus the damage redirected from "AbjectRefugees" to
 * CaptainCosmic. The base class requirements apply, along with DokThorathCapital and base
 * CaptainCosmic. The two counters hold the last totals seen and are used only to log increases.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class PrimeWardensCaptainCosmicCharacterPromoCardUnlockController : PrimeWardensPromoCardUnlockController
    {
        /// <summary>
        /// Last reduction total seen. GetPoints compares each new total with it to report the gain.
        /// </summary>
        private int _damageReduced;
        private int _damageRedirected;

        public PrimeWardensCaptainCosmicCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "CaptainCosmic", "PrimeWardensCaptainCosmicCharacter") { }

        /// <summary>
        /// The base requirements are checked first, and the extra ones only if those pass.
        /// </summary>
        public override bool IsUnlockPossibleThisGame()
        {
            bool possible = base.IsUnlockPossibleThisGame();

            if (possible)
            {
                possible &= AreInGame(new string[] { "DokThorathCapital", "CaptainCosmic" }, new Dictionary<string, string>()
                {
                    { "CaptainCosmic", "CaptainCosmicCharacter" }
                });
            }

            return possible;
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (action is DealDamageAction)
            {
                int points = GetPoints();
                // IsUnlocked is reassigned on every damage action from the freshly summed total,
                // rather than only ever being set to true.
                IsUnlocked = points >= 20;
            }

            return IsUnlocked;
        }

        public int GetPoints()
        {
            // Sums over the whole journal, so this is the running game total. For example, three
            // reductions of 2 by EnergyBracer give 6 reduction points.
            int reductionPoints = Journal.ReduceDamageEntries((ReduceDamageJournalEntry rd) => rd.Target.IsHeroCharacterCard && rd.Target.Identifier != "CaptainCosmicCharacter" && rd.CardSource.Identifier == "EnergyBracer")
                .Select((ReduceDamageJournalEntry dr) => dr.AmountOfDamageReduced).Sum();

            int redirectionPoints = Journal.RedirectDamageEntries((RedirectDamageJournalEntry rd) => rd.FromTarget.Identifier == "AbjectRefugees" && rd.ToTarget.Identifier == "CaptainCosmicCharacter")
                .Select((RedirectDamageJournalEntry dr) => dr.AmoutRedirected).Sum();

            // For example, 12 reduction points plus 8 redirection points gives 20, which unlocks.
            int points = reductionPoints + redirectionPoints;
            bool pointOutput = false;
            // The counters advance even when ShowPointOutput is off, so turning it on later
            // reports only new gains.
            if (reductionPoints > _damageReduced)
            {
                if (ShowPointOutput)
                {
                    int difference = reductionPoints - _damageReduced;
                    Log.Debug(LogName.Unlocks, "-> Prime Wardens Captain Cosmic: +" + difference + " reduction points.");
                    pointOutput = true;
                }

                _damageReduced = reductionPoints;
            }

            if (redirectionPoints > _damageRedirected)
            {
                if (ShowPointOutput)
                {
                    int difference = redirectionPoints - _damageRedirected;
                    Log.Debug(LogName.Unlocks, "-> Prime Wardens Captain Cosmic: +" + difference + " redirection points.");
                    pointOutput = true;
                }

                _damageRedirected = redirectionPoints;
            }

            // pointOutput is true only if at least one gain was logged above, so the total is
            // logged only after a logged gain.
            if (pointOutput && ShowPointOutput)
            {
                Log.Debug(LogName.Unlocks, "-> Prime Wardens Captain Cosmic: " + points + " points total.");
            }

            return points;
        }

        public bool ShowPointOutput { get; set; }
    }
}
