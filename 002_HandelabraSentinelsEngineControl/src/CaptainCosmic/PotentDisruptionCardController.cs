/*
 * A one-shot card that destroys a chosen construct. Its character card then deals one target
 * Energy damage equal to that construct's HP before destruction, plus one. The constructor makes
 * the card's special text list the constructs in play, so players can see the options.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
	public class PotentDisruptionCardController : CardController
	{
		public PotentDisruptionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowListOfCardsInPlay(new LinqCardCriteria(c => c.IsConstruct, "construct"));
		}

		public override IEnumerator Play()
		{
			//Destroy a Construct. {Captain} deals 1 target X+1 {Energy} damage, where X is the HP of the Construct destroyed this way.
			IEnumerator coroutine = DestroyTargetAndPerformActionBasedOnHitPointsOfTargetBeforeItWasDestroyed(new LinqCardCriteria(c => c.IsConstruct, "construct"), (int X) =>
			SelectTargetAndDealDamage(CharacterCard, X+1, DamageType.Energy), Card.Title + " did not destroy a construct card, so " + CharacterCard.Title + " will not deal any damage.");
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
