/*
 * When played, destroys construct cards and passes the number destroyed, X, to a response that
 * lets the hero character card deal damage in one of two ways. Before it builds the options, it
 * asks the game controller whether something prevents the character card from dealing damage. If
 * something does, the only result is a message naming the card that prevents it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
    public class ConstructCataclysmCardController : CardController
    {
        public ConstructCataclysmCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsConstruct, "construct"));
        }

        public override IEnumerator Play()
        {
            // DealDamageResponse is passed in as the callback that receives the destroyed count as
            // X.
            IEnumerator coroutine = DestroyCardsAndDoActionBasedOnNumberOfCardsDestroyed(DecisionMaker, new LinqCardCriteria((Card c) => c.IsConstruct, "construct"), DealDamageResponse);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        private IEnumerator DealDamageResponse(int X)
        {
            // A non-null result names the card that stops the character card from dealing damage,
            // and the message below uses that card's title. A null result means damage can go
            // ahead.
            CardSource preventsDamage = GameController.CanDealDamage(CharacterCard, true, GetCardSource());
            // This choice affects only the label wording, so X = 1 reads "target".
            string targets = X == 1 ? "target" : "targets";
            {
                IEnumerator coroutine;
                if (preventsDamage == null)
                {
                    // For example, X = 2 offers one target 2 irreducible energy damage, or up to 2
                    // targets 3 energy damage each. With X = 0, the X > 0 argument makes the
                    // second option unavailable, leaving only the first one.
                    List<Function> storedResults = new List<Function>
                    {
                        new Function(DecisionMaker, "Deal 1 target " + X + " irreducible energy damage", SelectionType.DealDamage, () => SelectTargetAndDealDamage(CharacterCard, X, DamageType.Energy, X == 0, true)),
                        new Function(DecisionMaker, "Deal up to " + X + " " + targets + " 3 energy damage each", SelectionType.DealDamage, () => SelectTargetsAndDealDamage(CharacterCard, 3, DamageType.Energy, X,false, 0), X > 0)
                    };

                    coroutine = SelectAndPerformFunction(DecisionMaker, storedResults, false);
                }
                else
                {
                    coroutine = this.SendMessage(preventsDamage.Card.Title + " prevents " + CharacterCard.Title + " from dealing damage.", Priority.High, new Card[] { preventsDamage.Card });
                }

                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }

            yield break;
        }
    }
}
