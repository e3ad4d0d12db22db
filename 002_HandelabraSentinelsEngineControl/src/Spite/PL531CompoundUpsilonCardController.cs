using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
	/// <summary>
	/// Drug that raises all of Spite's damage and strips hero cards from play.
	/// </summary>
	public class PL531CompoundUpsilonCardController : DrugCardController
	{
		public PL531CompoundUpsilonCardController (Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			yield return null;
		}

        public override void AddTriggers()
        {
            //Each time Spite deals damage, increase that damage by 1.
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard), 1);
            //At the start of Spite's turn, H - 2 hero ongoing or equipment cards are returned from play to their players' hands.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, ReturnCardsToPlayersHandsResponse, TriggerType.MoveCard);
        }

        private IEnumerator ReturnCardsToPlayersHandsResponse(PhaseChangeAction action)
        {
            // Returns H - 2 cards, for example 1 with three heroes and 0 with two.
            IEnumerator routine = SelectAndReturnCardsToPlayersHands(DecisionMaker, H-2, new LinqCardCriteria((Card c) => c.IsHero && (c.IsOngoing || IsEquipment(c)), "hero ongoing or equipment"));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
        }

    }
}
