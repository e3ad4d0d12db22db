using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
	public class UnflaggingAnimationCardController : CardController
	{
		//=============================================================================
		//		CONSTRUCTOR
		//=============================================================================
		#region Constructor
		public UnflaggingAnimationCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			//allow the heroes to see what cards are there.
			SpecialStringMaker.ShowListOfCardsAtLocation(TurnTaker.Trash, new LinqCardCriteria(c => c.IsConstruct, "construct"));

		}
		#endregion Constructor

		//=============================================================================
		//		METHODS
		//=============================================================================

		#region AddTriggers
		public override void AddTriggers()
		{
			//"At the end of your turn, {CaptainCosmic} deals himself 1 psychic damage."
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => DealDamage(CharacterCard, CharacterCard, 1, DamageType.Psychic, true), TriggerType.DealDamage);

			//"At the start of your turn, you may play a Construct from your trash, then destroy this card."
			AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, PlayFromTrashResponse, new TriggerType[] { TriggerType.PutIntoPlay, TriggerType.DestroyCard });

		}
		#endregion AddTriggers

		#region Implementation
		private IEnumerator PlayFromTrashResponse(PhaseChangeAction p)
		{
			// Minimum 0, maximum 1: the player may take nothing, and this card is still destroyed
			// afterwards.
			IEnumerator coroutine = SearchForCards(this.DecisionMaker, false, true, 0, 1, new LinqCardCriteria(c => c.IsConstruct, "construct"), true, false, false, false, null, false);

			//"You may play a Construct from your trash."
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}

			// Runs whether or not a Construct was played, so this card lasts one round at most.
			coroutine = DestroyCard(this.Card, true);

			//"Then destroy this card."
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
		#endregion Implementation
	}
}
