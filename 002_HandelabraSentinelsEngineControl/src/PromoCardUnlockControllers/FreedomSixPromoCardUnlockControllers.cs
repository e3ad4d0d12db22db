/*
 * Defines the unlock rules for the Freedom Six promo characters. Five of them derive from the
 * abstract FreedomSixPromoCardUnlockController. Its shared precondition needs a recorded loss to
 * Iron Legacy by the base character held in _baseIdentifier, that base character in this game, and
 * Legacy absent. The Wraith overrides the base class directly and adds a Chairman matchup and a
 * seat check. Each CheckForUnlock waits for a victorious game-over, then tests its own condition
 * from the game's history or the board and latches IsUnlocked.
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
    public class AbsoluteZeroFreedomSixCharacterPromoCardUnlockController : FreedomSixPromoCardUnlockController
    {
        /// <summary>
        /// Passes the turn taker, base character and promo identifiers; the base identifier feeds
        /// the shared Iron Legacy precondition.
        /// </summary>
        public AbsoluteZeroFreedomSixCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "AbsoluteZero", "AbsoluteZeroCharacter", "AbsoluteZeroFreedomSixCharacter")
        {
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action))
            {
                //Absolute Zero did not flip
                if (!HasFlippedThisGame("AbsoluteZeroCharacter"))
                {
                    //All required cards were destroyed
                    if(HasBeenDestroyedThisGame("CryoChamber") && HasBeenDestroyedThisGame("FocusedApertures") && HasBeenDestroyedThisGame("IsothermicTransducer") && HasBeenDestroyedThisGame("NullPointCalibrationUnit"))
                    {
                        IsUnlocked = true;
                    }
                }
            }

            return IsUnlocked;
        }
    }

    public class BunkerFreedomSixCharacterPromoCardUnlockController : FreedomSixPromoCardUnlockController
    {
        public BunkerFreedomSixCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Bunker", "BunkerCharacter", "BunkerFreedomSixCharacter")
        {
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action))
            {
                //Bunker is the only incapacitated hero
                if (IsOnlyIncapacitatedHero(TurnTakerIdentifier, "BunkerCharacter"))
                {
                    //Bunker drew cards at least 12 times this game
                    if (FindNumberOfTimesHeroDrewCardsThisGame(TurnTakerIdentifier) >= 12)
                    {
                        IsUnlocked = true;
                    }
                }
            }

            return IsUnlocked;
        }
    }

    public class TachyonFreedomSixCharacterPromoCardUnlockController : FreedomSixPromoCardUnlockController
    {
        public TachyonFreedomSixCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Tachyon", "TachyonCharacter", "TachyonFreedomSixCharacter")
        {

        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action))
            {
                //Fleet of Foot was played at least 5 times this game
                if (FindNumberOfTimesCardWasPlayedThisGame("FleetOfFoot") >= 5)
                {
                    IsUnlocked = true;
                }
            }

            return IsUnlocked;
        }
    }

    public class TempestFreedomSixCharacterPromoCardUnlockController : FreedomSixPromoCardUnlockController
    {
        public TempestFreedomSixCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Tempest", "TempestCharacter", "TempestFreedomSixCharacter")
        {
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action))
            {
                //Tempest is the only incapacitated hero
                if (IsOnlyIncapacitatedHero(TurnTakerIdentifier, "TempestCharacter"))
                {
                    //Aquatic Correspondence, Localized Hurricane, and Reclaim from the Deep were all played
                    if (WasPlayedThisGame("AquaticCorrespondence") && WasPlayedThisGame("LocalizedHurricane") && WasPlayedThisGame("ReclaimFromTheDeep"))
                    {
                        IsUnlocked = true;
                    }
                }
            }

            return IsUnlocked;
        }
    }

    /// <summary>
    /// Derives from PromoCardUnlockController directly, so it supplies its own precondition instead
    /// of the shared Iron Legacy check of the Freedom Six base class.
    /// </summary>
    public class TheWraithFreedomSixCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public TheWraithFreedomSixCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "TheWraith", "TheWraithFreedomSixCharacter")
        {
        }

        public override bool IsUnlockPossibleThisGame()
        {
            //Iron Legacy defeated the Wraith previously
            if(GetPersistentValueFromView<bool>(GameController.HasLostToVillainKey("TheWraithCharacter", "IronLegacyCharacter")))
            {
                //Wraith must be in the game against the Chairman, must be in position 1, and must not have the Promo character as a hero
                if (AreInGame(new string[] { "TheWraith", "TheChairman" }, new Dictionary<string, string> { { "TheWraith", "TheWraithCharacter" } }) && !IsInGame("Legacy"))
                {
                    // The Wraith's hero seat matters only after all earlier tests pass; any seat
                    // other than 1 returns false.
                    return FindHeroPosition("TheWraith") == 1;
                }
            }
            return false;
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action))
            {
                //Wraith dealt the most recent damage to the Chairman and to the Operative
                if (DidDealMostRecentDamage("TheWraithCharacter","TheChairmanCharacter") && DidDealMostRecentDamage("TheWraithCharacter","TheOperative"))
                {
                    IsUnlocked = true;
                }
            }

            return IsUnlocked;
        }
    }

    public class UnityFreedomSixCharacterPromoCardUnlockController : FreedomSixPromoCardUnlockController
    {
        public UnityFreedomSixCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Unity", "UnityCharacter", "UnityFreedomSixCharacter")
        {
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action))
            {
                //Unity's HP is not null
                if (FindCard("UnityCharacter").HitPoints != null)
                {
                    //Number of mechanical golems in play > Unity's HP
                    if (FindCardsWhere(c => c.IsInPlayAndHasGameText && c.IsMechanicalGolem).Count() > FindCard("UnityCharacter").HitPoints.Value)
                    {
                        IsUnlocked = true;
                    }
                }
            }

            return IsUnlocked;
        }
    }

    /// <summary>
    /// Shared base for five Freedom Six unlocks; it keeps the base character identifier that its
    /// precondition needs.
    /// </summary>
    public abstract class FreedomSixPromoCardUnlockController : PromoCardUnlockController
    {
        /// <summary>
        /// Base character identifier, such as AbsoluteZeroCharacter, set once by the constructor.
        /// </summary>
        private string _baseIdentifier;

        public FreedomSixPromoCardUnlockController(GameController gameController, string turnTakerIdentifier, string baseIdentifier, string promoIdentifier) : base(gameController, turnTakerIdentifier, promoIdentifier)
        {
            _baseIdentifier = baseIdentifier;
        }

        /// <summary>
        /// All three conditions must hold. The Iron Legacy result comes from a persisted value, and
        /// the other two come from this game's setup.
        /// </summary>
        public override bool IsUnlockPossibleThisGame()
        {
            //The base character lost against Iron Legacy previously.
            return GetPersistentValueFromView<bool>(GameController.HasLostToVillainKey(_baseIdentifier, "IronLegacyCharacter"))
                //They are in this game.  They are not Promo heroes.
                && IsInGame(TurnTakerIdentifier, _baseIdentifier) && !IsInGame("Legacy");
        }
    }
}
