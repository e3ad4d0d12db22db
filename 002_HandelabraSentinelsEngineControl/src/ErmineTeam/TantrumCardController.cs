/*
 * At the end of its turn taker's turn, has the decision maker destroy one environment card. If
 * SkyScraperCharacter is an active hero and no environment card remains in play afterwards, this
 * card deals 2 melee damage to each hero target. The check comes after the destruction, so
 * removing the last environment card is what enables the damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.ErmineTeam
{
    public class TantrumCardController : CardController
    {
        public TantrumCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // At the end of your turn, destroy 1 environment card.
            AddEndOfTurnTrigger(tt => tt == TurnTaker, DestroyAndDamageResponse, TriggerType.DestroyCard);
        }

        private IEnumerator DestroyAndDamageResponse(PhaseChangeAction p)
        {
            IEnumerator coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((c) => c.IsEnvironment, "environment", true));
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // While Sky Scraper is in the game and no environment cards are in play, deal each hero target 2 melee damage.
            if (IsHeroActiveInThisGame("SkyScraperCharacter") && FindCardsWhere(c => c.IsInPlay && c.IsEnvironment).Count() == 0)
            {
                // The source is this card, not the villain character. For example, with one
                // environment card in play that gets destroyed, the count is 0 and each hero
                // target takes 2; with two in play, one remains and no damage is dealt.
                coroutine = DealDamage(Card, (c) => c.IsHero, 2, DamageType.Melee);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }
    }
}
