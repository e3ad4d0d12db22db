/*
 * A game action that makes a card a target with given maximum and current hit points. If the card
 * is already a target, it only raises the maximum and does not lower it. When a card newly becomes
 * a target and is in play with game text, the controller's target-enters-play processing is run.
 * It runs either as a Unity coroutine or exhausted synchronously.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class MakeTargetAction : GameAction
    {
        public MakeTargetAction(GameController gameController, Card target, int maxHP, int currentHP)
            : base(gameController)
        {
            this.CardToMakeTarget = target;
            this.MaximumHitPoints = maxHP;
            this.CurrentHitPoints = currentHP;
        }

        public MakeTargetAction(CardSource cardSource, Card target, int maxHP, int currentHP)
            : this(cardSource.GameController, target, maxHP, currentHP)
        {
            // Set after the chained constructor; cardSource must be non-null since its
            // GameController is read first.
            CardSource = cardSource;
        }
        
        
        public Card CardToMakeTarget
        {
            get;
            private set;
        }
        
        public int MaximumHitPoints { get; private set; }
        
        public int CurrentHitPoints { get; private set; }

        public override string ToString()
        {
            return string.Format("[MakeTargetAction: Source={0}, CardToMakeTarget={1} MaximumHitPoints={2}]", SourceString, CardToMakeTarget.Title, MaximumHitPoints);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Captured before any changes, so the later trigger check uses the card's state before
            // this action.
            var wasI = CardToMakeTarget.IsTarget;
            if(wasI)
            {
                // increase max
                if (MaximumHitPoints > CardToMakeTarget.MaximumHitPoints.Value)
                {
                    CardToMakeTarget.SetMaximumHP(MaximumHitPoints, false);
                    Log.Debug("Increased " + CardToMakeTarget.Title + "'s max HP to " + MaximumHitPoints);
                }
            } else
            {
                // new target
                CardToMakeTarget.SetMaximumHP(MaximumHitPoints, false);
                CardToMakeTarget.SetHitPoints(CurrentHitPoints);
                Log.Debug("Made " + CardToMakeTarget.Title + " a target with " + CardToMakeTarget.MaximumHitPoints.Value + " max HP and " + CardToMakeTarget.HitPoints.Value + " current HP.");
            }

            // Entry processing runs only for cards that were not already targets and are in play
            // with game text.
            if(!wasI && CardToMakeTarget.IsInPlayAndHasGameText)
            {
                var triggers = this.GameController.TargetEntersPlay(CardToMakeTarget, CardSource);
                // With Unity coroutines the nested routine is started and awaited; otherwise it is
                // run to the end at once, then one null is yielded.
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(triggers);
                }
                else
                {
                    GameController.ExhaustCoroutine(triggers);
                    yield return null;
                }
            }
        }
    }
}
