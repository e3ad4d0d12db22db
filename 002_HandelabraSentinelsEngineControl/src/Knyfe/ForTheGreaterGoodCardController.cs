/*
 * On play the hero deals 3 psychic damage to itself. Only if that damage actually lands does it
 * draw a card, play a card from hand and use a power, in that order.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Knyfe
{
	public class ForTheGreaterGoodCardController : CardController
	{
		public ForTheGreaterGoodCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
		    var storedResults = new List<DealDamageAction>();
			// The target predicate accepts only the hero's own character card, so nothing else can
			// be picked, and the stored action records what the damage did.
			IEnumerator coroutine = SelectTargetAndDealDamage(CharacterCard, 3, DamageType.Psychic, false, false, (Card c) => c == CharacterCard, null, storedResults);
            
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
                yield return null;
			}

		    // If the stored action shows no damage dealt to the character card, for example
		    // because it was prevented, none of the three follow-ups happen.
		    if (DidDealDamage(storedResults, CharacterCard))
		    {
		        // Each step finishes before the next starts, so a card drawn here can be the one
		        // played next, and a card played next can be the source of the power used after
		        // it.
		        coroutine = DrawCard(HeroTurnTaker);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

                coroutine = SelectAndPlayCardFromHand(this.HeroTurnTakerController);

                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

                coroutine = SelectAndUsePower(this.HeroTurnTakerController);

                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }

			yield break;
		}
	}
}
