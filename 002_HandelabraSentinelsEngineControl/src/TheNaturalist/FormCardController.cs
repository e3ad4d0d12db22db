/*
 * Base for the form cards: each one registers as an effect activator for its animal key, and
 * playing one destroys every other form card in play.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TheNaturalist
{
	public abstract class FormCardController : NaturalistCardController
	{
		protected string Animal { get; private set; }

		public FormCardController(Card card, TurnTakerController turnTakerController, string animal) : base(card, turnTakerController)
		{
			base.AddThisCardControllerToList(CardControllerListType.ActivatesEffects);
			Animal = animal;
		}

		/// <summary>
		/// Returns true only for this card's own player and its own animal key, and null rather
		/// than false otherwise.
		/// </summary>
		public override bool? AskIfActivatesEffect(TurnTakerController turnTakerController, string effectKey)
		{
			bool? askFlag = null;

			if ((turnTakerController == base.TurnTakerController) && (effectKey == Animal))
			{
				askFlag = true;
			}

			return askFlag;
		}

		public override IEnumerator Play()
		{
			// Matches form cards of any owner and skips this card itself.
			IEnumerator coroutine = base.DestroyCards(DecisionMaker, (Card c) => ((c != Card) && c.IsForm));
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
	}
}
