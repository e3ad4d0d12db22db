/*
 * Unlocks when a single damage instance is successfully redirected five times. The two fields
 * carry state between calls: which DealDamageAction was last redirected, and how many redirects it
 * has had so far.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Achievements
{
    public class Base_RedirectManyAchievementController : AchievementController
    {
        private const int TargetAmount = 5;
        private Guid _lastDamage;
        private int _redirectCount;

        public Base_RedirectManyAchievementController(GameController gameController, Achievement achievement)
            : base(gameController, achievement)
        {
        }

        public override bool CheckForUnlock(GameAction gameAction)
        {
            bool redirect = gameAction is RedirectDamageAction;
            RedirectDamageAction redirectDamageAction = gameAction as RedirectDamageAction;
            if (redirect)
            {
                bool success = gameAction.IsSuccessful;
                if (success)
                {
                    // A redirect of a different damage instance restarts the count, so the
                    // redirects of one instance must come unbroken. Failed redirects are skipped
                    // and change nothing. For example, instance A redirected 3 times and then B
                    // once leaves the count at 1 for B.
                    if (redirectDamageAction.DealDamageAction.InstanceIdentifier != _lastDamage)
                    {
                        _lastDamage = redirectDamageAction.DealDamageAction.InstanceIdentifier;
                        _redirectCount = 0;
                    }

                    _redirectCount++;

                    if (_redirectCount >= TargetAmount)
                    {
                        HasBeenUnlocked = true;
                    }
                }
            }

            return HasBeenUnlocked;
        }
    }
}
