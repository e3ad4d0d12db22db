/*
 * Card that destroys one victim when played. While its triggers are active, it destroys another
 * victim after any damage of 4 or more that Spite's character card actually deals. Both paths
 * build the same SelectAndDestroyCard request for cards with IsVictim and run it through the
 * shared Unity-or-exhaust pattern.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
    //Destroy a victim. Whenever Spite deals 4 or more damage, destroy a victim.
	public class CollateralDamageCardController : CardController
	{
		public CollateralDamageCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

        public override IEnumerator Play()
        {
            // Creating the coroutine does nothing yet; the selection only happens once it is
            // started or exhausted below.
            IEnumerator coroutine =SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsVictim, "victim"));
            // UseUnityCoroutines chooses between yielding to Unity's scheduler and running the
            // coroutine to completion at once, so both branches must run the same routine.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
        }

        public override void AddTriggers()
        {
            // Runs after the damage, and DidDealDamage keeps it silent when the damage was
            // prevented. An Amount of 3 does nothing, while an Amount of 4 destroys one victim.
            AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard) && dd.Amount >= 4 && dd.DidDealDamage, (DealDamageAction damage) => this.DestroyAVictimCardResponse(damage), TriggerType.DestroyCard, TriggerTiming.After);

        }

        private IEnumerator DestroyAVictimCardResponse(DealDamageAction damage)
        {
            IEnumerator coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsVictim, "victim"));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
        }
    }
}
