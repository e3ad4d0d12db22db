using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheDreamer
{
	/// <summary>
	/// Reveals projection cards into play, then resets the deck.
	/// </summary>
	public class ViolentNightmaresCardController : CardController
	{
		public ViolentNightmaresCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

        public override IEnumerator Play()
        {
            // Reveal cards from the top of {Dreamer}'s deck until {H - 2} projection cards are revealed. Put them into play and discard the rest.
            IEnumerator coroutine;
            coroutine = RevealCards_PutSomeIntoPlay_DiscardRemaining(TurnTaker.Deck, null,
                new LinqCardCriteria((Card c) => c.IsProjection, "projection", true),
                true, null, null, null, false, H - 2);

			if (base.UseUnityCoroutines)
			    yield return base.GameController.StartCoroutine(coroutine);
			else
			{
			    base.GameController.ExhaustCoroutine(coroutine);
			    yield return null;
			}

            // Shuffle the trash into the deck.
            coroutine = ShuffleTrashIntoDeck(TurnTaker);
			if (base.UseUnityCoroutines)
			    yield return base.GameController.StartCoroutine(coroutine);
			else
			{
			    base.GameController.ExhaustCoroutine(coroutine);
			    yield return null;
			}
        }
	}
}
