/*
 * A card that reacts after a construct is actually destroyed while that construct's destination
 * can still be changed. It offers to destroy itself. If it is destroyed, the construct is played
 * again once its destruction has finished.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
	public class SustainedInfluenceCardController : CardController
	{
		#region Helper Functions
		private const string FirstTimeConstructCardDestroyed = "FirstTimeConstructCardDestroyed";
		#endregion Helper Functions

		public SustainedInfluenceCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			// IsFirstOrOnlyCopyOfThisCardInPlay lets only one copy of this card respond, so two
			// copies in play make one offer per destruction, not two.
			AddTrigger<DestroyCardAction>((DestroyCardAction d) => d.PostDestroyDestinationCanBeChanged && d.CardToDestroy.Card.IsConstruct && d.WasCardDestroyed && IsFirstOrOnlyCopyOfThisCardInPlay(), (DestroyCardAction d) => this.BringItBackResponse(d), TriggerType.PutIntoPlay, TriggerTiming.After, priority:TriggerPriority.High);
		}

		private IEnumerator BringItBackResponse(DestroyCardAction d)
		{
			List<DestroyCardAction> storedResults = new List<DestroyCardAction>();

			//You may destroy this card. If you do, play the destroyed Construct.
			IEnumerator coroutine = DestroyCard(this.Card, true, storedResults, null, new Card[] { d.CardToDestroy.Card });

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}

			// If the player declines, storedResults shows no destruction and the construct's fate
			// is left alone.
			if (DidDestroyCard(storedResults))
			{
				// Locking the destination stops other effects from redirecting the construct.
				// Queuing the play as an after-destroyed action makes it happen only once the
				// destruction is complete.
				d.PostDestroyDestinationCanBeChanged = false;
				d.AddAfterDestroyedAction(() => PlayCard(d.CardToDestroy.Card, true), this);
			}

			yield break;
		}
	}
}
