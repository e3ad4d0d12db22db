/*
 * When played, the villain character card deals the highest-HP hero target 3 projectile damage.
 * One hero target with 2 or fewer HP is then chosen and destroyed; if none exists, a message is
 * sent and logged instead. The check runs after the damage, so a target brought to 2 HP or less by
 * that hit is eligible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.FrightTrainTeam
{
    public class OffTheRailsCardController : CardController
    {
        public OffTheRailsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Useful to see what the dealt damage will be.
            this.SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        public override IEnumerator Play()
        {
            // Damage goes first. For example, a hero target at 5 HP takes 3, drops to 2 and
            // qualifies for destruction below.
            IEnumerator coroutine = DealDamageToHighestHP(CharacterCard, 1, (Card c) => c.IsHero, 3, DamageType.Projectile);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Check for hero targets with 2 or fewer HP.
            if (GameController.FindCardsWhere(c => c.IsHero && c.IsInPlay && c.IsTarget && c.HitPoints <= 2).Count() > 0)
            {
                // Destroy that target.
                coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria(c => c.IsHero && c.IsTarget && c.HitPoints <= 2, "hero targets with 2 or fewer HP"), false);
                // DecisionMaker chooses among the qualifying targets when more than one exists;
                // only one is destroyed.
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            else
            {
                // The message is sent with high priority so players see why nothing was destroyed.
                coroutine = GameController.SendMessageAction("There are no hero targets in play with 2 or fewer HP.", Priority.High, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                Log.Debug("There are no hero targets in play with 2 or fewer HP.");
            }
        }
    }
}
