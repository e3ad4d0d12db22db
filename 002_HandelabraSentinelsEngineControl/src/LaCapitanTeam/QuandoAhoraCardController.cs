/*
 * Runs three destroy-then-replay rounds in a fixed order: a villain ongoing card, then a hero
 * ongoing card, then an environment card, each chosen by the decision maker. After a villain or
 * hero destruction, the destroyed card's owner plays the top card of their deck. The environment
 * plays its top card after the third round whether or not anything was destroyed. One result list
 * is shared and cleared between rounds.
 */
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitanTeam
{
    public class QuandoAhoraCardController : CardController
    {
        public QuandoAhoraCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }
        public override IEnumerator Play()
        {
           // Shared by all three rounds; the first record read after each round names the card
           // destroyed in it.
           var storedResults = new List<DestroyCardAction>();
            //DESTROY 1 VILLAIN ONGOING CARD. THAT CARD'S TURNTAKER PLAYS THEIR TOP CARD
            var destroyvillain = this.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsInPlay && c.IsVillain && c.IsOngoing, "villain ongoing"), false, storedResults);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(destroyvillain);
            }
            else
            {
                this.GameController.ExhaustCoroutine(destroyvillain);
                yield return null;
            }

            // When nothing was destroyed, for example when no villain ongoing is in play, this
            // round has no replay.
            var destroyed = storedResults.FirstOrDefault();
            if (destroyed != null && destroyed.CardToDestroy != null)
            {
                // The replay goes to the destroyed card's owner, reached through its turn taker
                // controller.
                var playvillain = PlayTopCardOfDeck(this.FindTurnTakerController(destroyed.CardToDestroy.Card.Owner));
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(playvillain);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(playvillain);
                    yield return null;
                }
            }


            // Clearing keeps the villain round's record from being read as the hero round's
            // result.
            storedResults.Clear();
            //DESTROY 1 HERO ONGOING CARD. THAT CARD'S TURNTAKER PLAYS THEIR TOP CARD
            var destroyhero = this.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsInPlay && c.IsHero && c.IsOngoing, "hero ongoing"), false, storedResults);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(destroyhero);
            }
            else
            {
                this.GameController.ExhaustCoroutine(destroyhero);
                yield return null;
            }

            destroyed = storedResults.FirstOrDefault();
            if (destroyed != null && destroyed.CardToDestroy != null)
            {
                var playhero = PlayTopCardOfDeck(this.FindTurnTakerController(destroyed.CardToDestroy.Card.Owner));
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(playhero);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(playhero);
                    yield return null;
                }
            }



            // Cleared the same way, although the environment replay below does not read the list.
            storedResults.Clear();
            //DESTROY 1 ENVIRONMENT CARD. THE ENVIRONMENT PLAYS ITS TOP CARD
            var destroyenv = this.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsInPlay && c.IsEnvironment, "environment"), false, storedResults);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(destroyenv);
            }
            else
            {
                this.GameController.ExhaustCoroutine(destroyenv);
                yield return null;
            }

            // Unlike the two replays above, this one does not depend on a destruction.
            var playenv = this.PlayTopCardOfDeck(this.FindEnvironmentTurnTakerController());
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(playenv);
            }
            else
            {
                this.GameController.ExhaustCoroutine(playenv);
                yield return null;
            }

        }



    }
}
