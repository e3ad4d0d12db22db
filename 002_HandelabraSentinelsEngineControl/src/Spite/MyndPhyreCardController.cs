using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
	/// <summary>
	/// Drug that clears the environment and turns the number of destroyed cards into damage.
	/// </summary>
	public class MyndPhyreCardController : DrugCardController
	{
		public MyndPhyreCardController (Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
            //Show special string for number of environment cards in play
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsEnvironment, "environment"));
		}

        public override void AddTriggers()
        {
            //At the end of Spite's turn, environment cards are destroyed.
            //Spite deals each hero target 1 psychic damage for each card destroyed this way.
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyEnvironmentCardsAndDealDamageResponse, new TriggerType[] { TriggerType.DestroyCard, TriggerType.DealDamage });
        }

        private IEnumerator DestroyEnvironmentCardsAndDealDamageResponse(PhaseChangeAction phaseChange)
        {
            // X is the number of environment cards actually destroyed, so 2 destroyed means 2
            // psychic damage to each hero target, and none destroyed means 0.
            IEnumerator routine = DestroyCardsAndDoActionBasedOnNumberOfCardsDestroyed(DecisionMaker, new LinqCardCriteria((Card c) => c.IsEnvironment), (int X) => DealDamage(CharacterCard, (Card c) => c.IsHero, X, DamageType.Psychic));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
            yield break;
        }
    }
}
