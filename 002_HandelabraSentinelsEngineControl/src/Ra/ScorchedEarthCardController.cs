/*
 * Runs Scorched Earth: Ra's character card deals fire damage to every non-hero target, and the
 * amount equals the number of environment cards currently in play. The constructor adds a display
 * of that same count so the player can see it before the card is played.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class ScorchedEarthCardController : CardController
    {
        public ScorchedEarthCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Counts every environment card in play, which is the number the damage amount is
            // based on.
            base.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsEnvironment, "environment", true, false, null, null), null, null);
        }

        public override IEnumerator Play()
        {
            // The amount is recalculated by this function whenever the engine asks for it. For
            // example, with 3 environment cards in play each non-hero target takes 3 fire damage.
            Func<Card, int?> damageAmount = (Card card) => new int?(GetNumberOfEnvironmentCardsInPlay());
            // The filter excludes hero cards only, so villain and environment targets are all hit.
            IEnumerator action = base.DealDamage(base.CharacterCard, (Card card) => !card.IsHero, damageAmount, DamageType.Fire, false, false, null, null, null, false, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(action);
            }
            else
            {
                base.GameController.ExhaustCoroutine(action);
                yield return null;
            }
            yield break;
        }

        private int GetNumberOfEnvironmentCardsInPlay()
        {
            // Counts environment cards anywhere in play across the game, not only in the
            // environment's own play area.
            return (from c in base.GameController.FindCardsWhere((Card c) => c.IsInPlay && c.IsEnvironment, true)
                    select c).Count();
        }
    }
}
