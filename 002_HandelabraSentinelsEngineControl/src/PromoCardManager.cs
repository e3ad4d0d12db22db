/*
 * Tracks which promo cards can still be unlocked or flagged in a game, and defines the action that
 * records an unlock. For each available promo identifier not yet unlocked, the manager builds an
 * unlock controller by reflection. It keeps the controller in one list if an unlock is possible
 * this game and in another if flags are possible, so one controller may be in both.
 * AddUnlockablePromoCards must run before CheckForUnlocks, which takes each game action and
 * returns the controllers it unlocked. Lookups check the game controller's record of earlier
 * unlocks before the per-game controllers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class PromoCardManager
    {
        /// <summary>
        /// Controllers whose unlock is possible this game; entries are never removed, so later
        /// checks filter on IsUnlocked.
        /// </summary>
        private List<PromoCardUnlockController> _promos;
        /// <summary>
        /// Controllers that may set flags; each is consulted only while its
        /// ContinueCheckingForFlags is true.
        /// </summary>
        private List<PromoCardUnlockController> _flags;
        private GameController _gameController;

        public PromoCardManager(GameController gameController)
        {
            _promos = new List<PromoCardUnlockController>();
            _flags = new List<PromoCardUnlockController>();
            _gameController = gameController;
        }

        public void AddUnlockablePromoCards()
        {
            foreach (string availablePromo in DeckDefinition.AvailablePromos)
            {
                if (!IsPromoCardUnlocked(availablePromo))
                {
                    PromoCardUnlockController promoController = null;
                    // For an identifier X this names XPromoCardUnlockController in the
                    // PromoCardUnlockControllers namespace; if Type.GetType finds no such type it
                    // returns null and the promo is skipped without logging.
                    string promoClassName = $"Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers.{availablePromo}PromoCardUnlockController";
                    
                    try
                    {
                        Type promoClass = Type.GetType(promoClassName);
                        if (promoClass != null)
                        {
                            object theObject = Activator.CreateInstance(promoClass, new object[] { _gameController });
                            if (theObject != null && theObject is PromoCardUnlockController)
                            {
                                promoController = (PromoCardUnlockController)theObject;
                                if (promoController.IsUnlockPossibleThisGame())
                                {
                                    Log.Debug(LogName.GameController, $"{availablePromo} is unlockable this game.");
                                    _promos.Add(promoController);
                                }

                                if (promoController.IsFlagPossibleThisGame())
                                {
                                    // Turned on here; clearing it later removes the controller
                                    // from the flag pass in CheckForUnlocks.
                                    promoController.ContinueCheckingForFlags = true;
                                    _flags.Add(promoController);
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while creating or querying one controller is logged with the
                        // class name, and the loop goes on to the next promo.
                        Log.Error("Promo Card Manager: " + ex.Message + " (" + promoClassName + ")");
                    }
                    
                }
            }
        }

        public IEnumerable<PromoCardUnlockController> CheckForUnlocks(GameAction action)
        {
            var result = new List<PromoCardUnlockController>();

            // Controllers already marked unlocked are skipped; each remaining one gets the action
            // and is returned when CheckForUnlock reports true.
            var checkableUnlocks = _promos.Where(p => !p.IsUnlocked);
            foreach (var unlock in checkableUnlocks)
            {
                if (unlock.CheckForUnlock(action))
                {
                    result.Add(unlock);
                }
            }

            var check = _flags.Where(p => p.ContinueCheckingForFlags);
            foreach (var controller in check)
            {
                controller.CheckForFlags(action);
            }

            return result;
        }

        public bool IsPromoCardUnlocked(string identifier)
        {
            if (_gameController.HasPromoCardAlreadyBeenUnlocked(identifier))
            {
                return true;
            }

            foreach (var unlock in _promos)
            {
                if (unlock.Card != null && unlock.Card.Definition.PromoIdentifier == identifier)
                {
                    // The first controller whose card carries the identifier decides the answer;
                    // controllers without a card are passed over.
                    return unlock.IsUnlocked;
                }
            }

            return false;
        }

        public bool IsPromoCardUnlockableThisGame(string identifier)
        {
            if (_gameController.HasPromoCardAlreadyBeenUnlocked(identifier))
            {
                return false;
            }

            foreach (var unlock in _promos)
            {
                if (unlock.Card != null && unlock.Card.Definition.PromoIdentifier == identifier)
                {
                    return unlock.IsUnlockPossibleThisGame();
                }
            }

            return false;
        }

        public PromoCardUnlockController FindPromoCardUnlockController(string identifier)
        {
            // Matches on the controller's own PromoIdentifier rather than its card's, and returns
            // null when no loaded controller matches.
            return _promos.Where(p => p.PromoIdentifier == identifier).FirstOrDefault();
        }
    }

    /// <summary>
    /// Carries one unlocked promo; PromoCardUnlockedPropertyKey stays null until the action
    /// succeeds and fetches it from the game controller.
    /// </summary>
    public class UnlockPromoCardAction : GameAction
    {
        public PromoCardUnlockController PromoCardToUnlock;
        public string PromoCardUnlockedPropertyKey;

        public UnlockPromoCardAction(GameController gameController, PromoCardUnlockController promoCardToUnlock) : base(gameController)
        {
            this.PromoCardToUnlock = promoCardToUnlock;
        }
        
        protected override IEnumerator DoActionOnSuccess()
        {
            Log.Debug(LogName.PlayerAction, "You just unlocked the promo card: " + this.PromoCardToUnlock.Card.Title + "!");

            this.PromoCardUnlockedPropertyKey = GameController.PromoCardHasBeenUnlockedKey(this.PromoCardToUnlock.PromoIdentifier);


            yield return null;
        }
    }
}
