/*
 * Builds achievement controllers from achievement records by reflection, then checks game actions
 * against them. LoadAchievementControllers maps each identifier to a controller class and returns
 * every controller it could create. It keeps the achievable ones in two lists: one-shot
 * controllers, which set HasBeenUnlocked in CheckForUnlock, and incremental controllers, whose
 * CheckForIncrement stores progress in the game controller's persistent view values.
 * CheckForAchievements and CheckForIncrementedAchievements each take one game action and report
 * only what changed on it. Incremental progress lives under keys built from the achievement
 * identifier, so it outlasts the manager until ClearAllProgress resets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Achievements
{
    /// <summary>
    /// Holds the controllers for one GameController; the two lists start empty, grow only through
    /// LoadAchievementControllers, and no shown code removes entries.
    /// </summary>
    public class AchievementManager
    {
        private GameController GameController { get; set; }

        /// <summary>
        /// One-shot achievements, polled by CheckForAchievements until each unlocks.
        /// </summary>
        private List<AchievementController> AchievementControllers { get; set; }

        /// <summary>
        /// Achievements whose progress accumulates over actions and across games, polled by
        /// CheckForIncrementedAchievements.
        /// </summary>
        private List<IncrementalAchievementController> IncrementalAchievementControllers { get; set; }

        public AchievementManager(GameController gameController)
        {
            this.GameController = gameController;
            this.AchievementControllers = new List<AchievementController>();
            this.IncrementalAchievementControllers = new List<IncrementalAchievementController>();
        }
        
        /// <summary>
        /// The class is found by naming convention: an identifier such as Base_WinGame maps to
        /// Handelabra.Sentinels.Engine.Controller.Achievements.Base_WinGameAchievementController,
        /// which needs a public (GameController, Achievement) constructor. The returned list holds
        /// every controller created, achievable or not. Only achievable ones, or all of them when
        /// requireAchievable is false, are registered for checking. Failures are logged per
        /// achievement, so one bad identifier does not stop the rest.
        /// </summary>
        public IEnumerable<AchievementControllerBase> LoadAchievementControllers(IEnumerable<Achievement> achievements, bool requireAchievable = true)
        {
            var achievs = new List<AchievementControllerBase>();
            foreach (var achievement in achievements)
            {
                var controllerTypeName = string.Format("Handelabra.Sentinels.Engine.Controller.Achievements.{0}AchievementController", achievement.Identifier);
                // find the type for this achievement controller
                try
                {
                    // A namespace-qualified name without an assembly is searched only in the
                    // calling assembly and the core library; Type.GetType returns null rather than
                    // throwing when nothing matches.
                    var type = Type.GetType(controllerTypeName);
                    if (type != null)
                    {
                        // A missing matching constructor or an exception inside the constructor
                        // throws here and lands in the catch below.
                        var objInst = Activator.CreateInstance(type, new object[]{ this.GameController, achievement });
                        // A type that exists but does not derive from AchievementControllerBase
                        // goes to the warning branch.
                        if (objInst != null && objInst is AchievementControllerBase)
                        {
                            var controller = (AchievementControllerBase)objInst;
                            // always record this controller, as we need to identify incorrectly 
                            // achievement types for sanitisation
                            achievs.Add(controller);
                            // IsAchievable is read once, against the game as it is now (which
                            // villain, environment or mode is in play), so the game setup must
                            // exist before loading.
                            if (!requireAchievable || controller.IsAchievable)
                            {
                                // A controller deriving from AchievementControllerBase through
                                // neither subclass is returned but registered in neither list.
                                if (controller is AchievementController)
                                {
                                    // add it an achievement which is checked for when the game ends
                                    Log.Debug("Possible achievement: " + achievement.Identifier);
                                    this.AchievementControllers.Add((AchievementController)controller);
                                }
                                else if (controller is IncrementalAchievementController)
                                {
                                    // add it to one that is additive throughout the game, as the action happens
                                    var incAchiev = controller as IncrementalAchievementController;
                                    // GetProgress reads persisted values, so the logged progress
                                    // includes earlier games.
                                    Log.Debug(string.Format("Possible achievement: {0}, progress: {1}", achievement.Identifier, incAchiev.GetProgress()));
                                    this.IncrementalAchievementControllers.Add(incAchiev);
                                }
                            }
                        }
                        else
                        {
                            Log.Warning("Could not create achievement controller for " + achievement.Identifier);
                        }
                    }
                    else
                    {
                        Log.Warning("Could not find achievement controller class for " + achievement.Identifier);
                    }
                }
                catch (Exception e)
                {
                    // If IsAchievable or GetProgress throws, the controller is already in the
                    // returned list but was not registered for checking.
                    Log.Error("AchievementManager: " + e.Message + " (" + controllerTypeName + ")");
                }
            }
            return achievs;
        }

        /// <summary>
        /// Controllers already unlocked are skipped, so each is reported once, on the action that
        /// first unlocks it. The result is empty when nothing new unlocked. CheckForUnlock's return
        /// value is ignored and HasBeenUnlocked is read afterwards instead.
        /// </summary>
        public IEnumerable<AchievementController> CheckForAchievements(GameAction gameAction)
        {
            var unlocked = new List<AchievementController>();
            // iterate through all the achievements not yet unlocked
            foreach (var controller in this.AchievementControllers)
            {
                if (!controller.HasBeenUnlocked)
                {
                    controller.CheckForUnlock(gameAction);
                    if (controller.HasBeenUnlocked)
                    {
                        unlocked.Add(controller);
                    }
                }
            }
            return unlocked;
        }

        /// <summary>
        /// Every registered incremental controller sees every action. A null result means no
        /// change; otherwise the new total progress is recorded. In the shown controllers that
        /// total runs from 0 to 100.
        /// </summary>
        public Dictionary<IncrementalAchievementController, double> CheckForIncrementedAchievements(GameAction gameAction)
        {
            var progress = new Dictionary<IncrementalAchievementController, double>();
            // check for any incremental achievements
            foreach (var controller in this.IncrementalAchievementControllers)
            {
                var incProgress = controller.CheckForIncrement(gameAction);
                if (incProgress != null)
                {
                    // The cast only unwraps the nullable, which the check above has shown holds a
                    // value.
                    progress.Add(controller, (double)incProgress);
                }
            }
            return progress;
        }

        /// <summary>
        /// Only incremental progress in the persistent view is reset; one-shot controllers keep
        /// their HasBeenUnlocked.
        /// </summary>
        public void ClearAllProgress()
        {
            foreach (var cont in this.IncrementalAchievementControllers)
            {
                cont.ClearProgress();
            }
        }
    }
    /// <summary>
    /// Plain record passed into each controller's constructor. Its HasBeenUnlocked is set only by
    /// this constructor, to false; unlocking during a game is tracked by the controller's own
    /// HasBeenUnlocked.
    /// </summary>
    public class Achievement
    { 
        public Achievement(string identifier, int pointValue, double percentComplete = 0.0, bool isHidden = false)
        {
            this.Identifier = identifier;
            this.PointValue = pointValue;
            this.PercentComplete = percentComplete;
            this.IsHidden = isHidden;
            this.HasBeenUnlocked = false;
        }

        public String Identifier { get; private set; }
        public bool HasBeenUnlocked { get; private set; }
        public int PointValue { get; private set; }
        public double PercentComplete { get; private set; }
        public bool IsHidden { get; private set; }
    }
    /// <summary>
    /// The default progress is a single double stored under the identifier plus "Progress", e.g.
    /// "Base_XProgress" for identifier Base_X. The shown subclasses override GetProgress and
    /// ClearProgress to use per-item keys instead.
    /// </summary>
    public abstract class IncrementalAchievementController : AchievementControllerBase
    {
        public IncrementalAchievementController(GameController gameController, Achievement achievement)
            : base(gameController, achievement)
        {

        }
        
        /// <summary>
        /// Returns null when the action leaves progress unchanged, otherwise the new total
        /// progress.
        /// </summary>
        public abstract double? CheckForIncrement(GameAction gameAction);

        public virtual double GetProgress()
        {
            return this.GameController.GetPersistentValueFromView<double>(this.Achievement.Identifier + "Progress");
        }

        protected virtual void SetProgress(double value)
        {
            this.GameController.SetPersistentValueInView(this.Achievement.Identifier + "Progress", value);
        }

        protected virtual double IncrementProgress(double value)
        {
            // Read-modify-write through the virtual accessors: stored 30 plus a value of 5 writes
            // and returns 35.
            var newValue = this.GetProgress() + value;
            SetProgress(newValue);
            return newValue;
        }

        public virtual void ClearProgress()
        {
            // Writes zero directly instead of going through SetProgress, so an override of
            // SetProgress is not involved.
            this.GameController.SetPersistentValueInView(this.Achievement.Identifier + "Progress", 0d);
        }
    }
    public abstract class AchievementControllerBase
    {
        public AchievementControllerBase(GameController gameController, Achievement achievement)
        {
            this.GameController = gameController;
            this.Achievement = achievement;
        }

        public virtual bool IsAchievable { get { return true; } }
        protected GameController GameController { get; private set; }
        /// <summary>
        /// Reaches through GameController.Game, so it needs a game to exist when read.
        /// </summary>
        protected Journal Journal { get { return this.GameController.Game.Journal; } }
        public bool HasBeenUnlocked { get; protected set; }
        public Achievement Achievement { get; private set; }
    }
    /// <summary>
    /// Unlocks on a single damage instance from a hero source that was actually dealt and was at
    /// least 20: 19 does not count, 20 does. Once set, it stays unlocked for this controller.
    /// </summary>
    public class Base_LargeAttackAchievementController : AchievementController
    {
        public Base_LargeAttackAchievementController(GameController gameController, Achievement achievement)
            : base(gameController, achievement)
		{
		}

		public override bool CheckForUnlock(GameAction gameAction)
		{
			if (gameAction is DealDamageAction)
			{
				DealDamageAction dealDamage = (DealDamageAction)gameAction;
				if (dealDamage.DidDealDamage && dealDamage.Amount >= 20 && dealDamage.DamageSource != null && dealDamage.DamageSource.IsHero)
				{
					// then the achievement is unlocked
					HasBeenUnlocked = true;
				}
			}
			return HasBeenUnlocked;
		}
	}
    /// <summary>
    /// Subclasses set HasBeenUnlocked in CheckForUnlock; the manager reads that property after each
    /// call.
    /// </summary>
    public abstract class AchievementController : AchievementControllerBase
    {
        public abstract bool CheckForUnlock(GameAction gameAction);
        public AchievementController(GameController gameController, Achievement achievement)
            : base(gameController, achievement)
        {

        }
    }
    /// <summary>
    /// Keeps one persistent bool per core villain, keyed "{identifier}-{villain}", each worth 25,
    /// so wins against all four reach 100.
    /// </summary>
    public class Base_DefeatAllVillainsAchievementController : IncrementalAchievementController
    {
        public static string[] CoreGameVillains = new string[] 
        { 
            "BaronBlade", "CitizenDawn", "GrandWarlordVoss", "Omnitron"
        };

        public Base_DefeatAllVillainsAchievementController(GameController gameController, Achievement achievement)
            : base(gameController, achievement)
        {

        }

        public override bool IsAchievable { 
            get {
                var vtt = this.GameController.FindVillainTurnTakerControllers(false).FirstOrDefault();
                // Only the first villain turn taker is examined. The game counts only if it is one
                // of the four listed and has no promo identifier, so a promo variant of a listed
                // villain excludes the game.
                return vtt != null && vtt.TurnTaker.PromoIdentifier == null && CoreGameVillains.Contains(vtt.TurnTaker.Identifier);
            } 
        }

        public override double? CheckForIncrement(GameAction gameAction)
        {
            // if game over was triggered for a win, we need to store the fact this villain was beaten
            if (gameAction is GameOverAction && ((GameOverAction)gameAction).IsSuccessful && ((GameOverAction)gameAction).ResultIsVictory)
            {
                // Returns on the first villain not yet recorded, so only one new key is written
                // per action. A villain outside CoreGameVillains still gets its key set but adds
                // nothing in GetProgress.
                foreach (var vtc in ((GameOverAction)gameAction).GameController.FindVillainTurnTakerControllers(false))
                {
                    // check we have beaten vs this villain before
                    var villainKey = string.Format("{0}-{1}", this.Achievement.Identifier, vtc.TurnTaker.Identifier);
                    if (!((GameOverAction)gameAction).GameController.GetPersistentValueFromView<bool>(villainKey))
                    {
                        ((GameOverAction)gameAction).GameController.SetPersistentValueInView(villainKey, true);
                        // achievement progress changed
                        return GetProgress();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Counts the recorded core villains: BaronBlade and Omnitron recorded gives 50.0.
        /// </summary>
        public override double GetProgress()
        {
            // defeating a villain in any mode increases the achievement
            double progress = 0.0;
            foreach (var vil in CoreGameVillains)
            {
                var villainKey = string.Format("{0}-{1}", this.Achievement.Identifier, vil);
                if (this.GameController.GetPersistentValueFromView<bool>(villainKey))
                {
                    progress += 25.0;
                }
            }
            return progress;
        }

        public override void ClearProgress()
        {
            foreach (var vil in CoreGameVillains)
            {
                var villainKey = string.Format("{0}-{1}", this.Achievement.Identifier, vil);
                // Keys are overwritten with false rather than removed; GetProgress treats false as
                // not beaten.
                this.GameController.SetPersistentValueInView(villainKey, false);
            }
        }
    }
    /// <summary>
    /// Unlocks on any successful GameOverAction whose result is a victory, regardless of villain or
    /// environment.
    /// </summary>
    public class Base_WinGameAchievementController : AchievementController
    {
        public Base_WinGameAchievementController(GameController gameController, Achievement achievement)
            : base(gameController, achievement)
        {

        }

        public override bool CheckForUnlock(GameAction gameAction)
        {
            if (gameAction is GameOverAction && ((GameOverAction)gameAction).IsSuccessful)
            {
                var goGameAction = (GameOverAction)gameAction;

                if (goGameAction.ResultIsVictory)
                {
                    // then we beat the game
                    this.HasBeenUnlocked = true;
                }
            }
            return this.HasBeenUnlocked;
        }
    }
    /// <summary>
    /// Uses this achievement's own identifier in its keys, so its progress is kept apart from the
    /// non-advanced version even though the same methods are used.
    /// </summary>
    public class Base_DefeatAllAdvancedAchievementController : Base_DefeatAllVillainsAchievementController
    {
        public Base_DefeatAllAdvancedAchievementController(GameController gameController, Achievement achievement)
            : base(gameController, achievement)
        {

        }
        /// <summary>
        /// Adds the advanced-mode requirement on top of the core-villain check.
        /// </summary>
        public override bool IsAchievable { get { return base.IsAchievable && this.GameController.Game.IsAdvanced; } }
    }
    public class Base_DefeatAllEnvironmentsAchievementController : IncrementalAchievementController
    {
        public static string[] CoreGameEnvironments = new string[] { "InsulaPrimalis", "Megalopolis", "RuinsOfAtlantis", "WagnerMarsBase" };
        public Base_DefeatAllEnvironmentsAchievementController(GameController gameController, Achievement achievement)
            : base(gameController, achievement)
        {

        }
        public override bool IsAchievable
        {
            get
            {
                var environmentController = this.GameController.FindEnvironmentTurnTakerController();
                // There is no promo check here; only the environment's identifier must be one of
                // the four listed.
                return environmentController != null && CoreGameEnvironments.Contains(environmentController.TurnTaker.Identifier);
            }
        }

        public override double? CheckForIncrement(GameAction gameAction)
        {
            // if game over was triggered for a win, we need to store the fact this environment was beaten
            if (gameAction is GameOverAction && ((GameOverAction)gameAction).IsSuccessful)
            {
                var goGameAction = (GameOverAction)gameAction;
                if (goGameAction.ResultIsVictory)
                {
                    // A game has one environment, so a victory records at most one environment
                    // key.
                    var tt = goGameAction.GameController.FindEnvironmentTurnTakerController().TurnTaker;
                    // check we have beaten vs this environment before
                    var environmentKey = string.Format("{0}-{1}", this.Achievement.Identifier, tt.Identifier);
                    if (!goGameAction.GameController.GetPersistentValueFromView<bool>(environmentKey))
                    {
                        goGameAction.GameController.SetPersistentValueInView(environmentKey, true);
                        // achievement progress changed
                        return GetProgress();
                    }
                    
                }
            }
            return null;
        }

        /// <summary>
        /// Same 25-per-entry scheme: two recorded environments give 50.0.
        /// </summary>
        public override double GetProgress()
        {
            // defeating an environment in any mode increases the achievement
            double progress = 0.0;
            foreach (var env in CoreGameEnvironments)
            {
                var environmentKey = string.Format("{0}-{1}", this.Achievement.Identifier, env);
                if (this.GameController.GetPersistentValueFromView<bool>(environmentKey))
                {
                    progress += 25.0;
                }
            }
            return progress;
        }

        public override void ClearProgress()
        {
            foreach (var env in CoreGameEnvironments)
            {
                var environmentKey = string.Format("{0}-{1}", this.Achievement.Identifier, env);
                this.GameController.SetPersistentValueInView(environmentKey, false);
            }
        }
    }
    /// <summary>
    /// Counts hero damage separately per damage type, capping each type at TargetAmount. Progress
    /// is the capped sum scaled over all types.
    /// </summary>
    public class Base_CumulativeDamageAchievementController : IncrementalAchievementController
    {
        private const int TargetAmount = 100;
        public Base_CumulativeDamageAchievementController(GameController gameController, Achievement achievement)
            : base(gameController, achievement)
        {
        }

        public override double? CheckForIncrement(GameAction gameAction)
        {
            if (gameAction is DealDamageAction)
            {
                var dd = (DealDamageAction)gameAction;
                if (dd.DidDealDamage && dd.Amount > 0 && dd.DamageSource != null && dd.DamageSource.IsHero)
                {
                    // we only care about hero damage of certain types, which count toward this achievement
                    var totalCurrent = GetAmountForType(dd.DamageType);
                    // Once a type reaches 100, more damage of that type returns null, so no
                    // progress is reported for it.
                    if (totalCurrent < TargetAmount)
                    {
                        // we should keep a count per type, so that it's cumulative, and up to a maximum of TargetAmount
                        var newAmount = Math.Min(TargetAmount, totalCurrent + dd.Amount);
                        SetAmountForType(dd.DamageType, newAmount);
                        return GetProgress();
                    }
                }
            }
            return null;
        }

        private void SetAmountForType(DamageType type, int value)
        {
            // The enum formats as its name, so Melee damage for identifier X is stored under
            // "X-Melee".
            var key = string.Format("{0}-{1}", this.Achievement.Identifier, type);
            this.GameController.SetPersistentValueInView(key, value);
        }

        private int GetAmountForType(DamageType type)
        {
            var key = string.Format("{0}-{1}", this.Achievement.Identifier, type);
            return this.GameController.GetPersistentValueFromView<int>(key);
        }

        public override double GetProgress()
        {
            int sum = 0;
            // Steps through every underlying value from Cold to Toxic inclusive, so it depends on
            // the enum's numeric order.
            for (var i = DamageType.Cold; i <= DamageType.Toxic; i++)
            {
                sum += this.GetAmountForType(i);
            }
            // A capped sum of 550 gives 100 * 550 / 1100 = 50.0.
            return 100.0 * (double)sum / 1100.0;
        }

        public override void ClearProgress()
        {
            for (var i = DamageType.Cold; i <= DamageType.Toxic; i++)
            {
                this.SetAmountForType(i, 0);
            }
        }
    }
}
