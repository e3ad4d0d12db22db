/*
 * When played, destroys every other level card. While it stays in play, each destroyed target card
 * is sent to its owner's deck instead of its usual destination.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.MobileDefensePlatform
{
	public class SkyDeckCardController : CardController
	{

        public SkyDeckCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

		public override IEnumerator Play() 
		{
			// The c != Card test keeps the sweep from destroying this card along with the other
			// level cards.
			IEnumerator coroutine = base.DestroyCards(DecisionMaker, (Card c) => c.IsLevel && c != Card);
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

		public override void AddTriggers()
		{
			// Only destructions that actually happened and whose destination can still be changed
			// qualify, and only for target cards; non-target cards keep their normal destination.
			Func<DestroyCardAction, bool> criteria = (DestroyCardAction d) => d.WasCardDestroyed && d.PostDestroyDestinationCanBeChanged && d.CardToDestroy.Card.IsTarget;
			base.AddTrigger<DestroyCardAction>(criteria, new Func<DestroyCardAction, IEnumerator>(this.PutUnderDeckResponse), Handelabra.Sentinels.Engine.Model.TriggerType.MoveCard, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
		}

		private IEnumerator PutUnderDeckResponse(DestroyCardAction d)
		{
			Card target = d.CardToDestroy.Card;
			// Rewrites the pending action's post-destroy destination to the owner's deck rather
			// than moving the card directly.
			d.SetPostDestroyDestination(target.Owner.Deck, true, null, true, false, false, GetCardSource(null));
			yield return null;
			yield break;
		}
	}
}
