/*
 * A one-shot card that reveals the top three cards of its owner's deck. Its character card then
 * deals Energy damage to one chosen target, based on how many of the revealed cards are
 * constructs. Afterwards every revealed card is moved to the trash.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
	public class HarshOffenseCardController : CardController
	{
		public HarshOffenseCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			List <Card> storedResults = new List<Card>();

			//Reveal the top 3 cards of {CaptainsDeck}.
			IEnumerator coroutine = RevealCards(TurnTaker.Deck, 3, storedResults);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}

			//{Captain} deals 1 target Energy damage equal to twice the number of Construct cards revealed this way.
			int times = storedResults.Where(c => c.IsConstruct).Count() * 2;
			// optional:false means a target must be chosen, even when the amount is 0.
			coroutine = SelectTargetAndDealDamage(CharacterCard, times, DamageType.Energy, optional:false);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}

			// Every revealed card goes to the trash, construct or not, with a message for each
			// card. This happens only after the damage has been dealt.
			coroutine = MoveCards(storedResults, TurnTaker.Trash, showIndividualMessages: true);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}
			yield break;
		}
	}
}
