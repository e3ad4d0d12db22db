/*
 * Card that stops every non-hero card from dealing damage while it is in play. On play, its owner
 * may discard up to two cards to keep it; otherwise it destroys itself. At the start of its
 * owner's turn it destroys itself anyway, so the lock lasts until then at most.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Haka
{
	public class GroundPoundCardController : CardController
	{
		public GroundPoundCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
		{
		}

        public override void AddTriggers()
        {
            //Non-hero cards cannot deal damage.
            this.AddCannotDealDamageTrigger((Card card) => !card.IsHero);

            //At the start of your turn,
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker,
            //destroy this card.
            DestroyThisCardResponse,
            TriggerType.DestroyCard);
        }

        public override IEnumerator Play()
        {
            //Discard up to 2 cards
            List<DiscardCardAction> discardedRecord = null; // record for whether or not cards were discarded
            // With an empty hand the selection is skipped and discardedRecord stays null, so
            // control goes straight to the destroy check below.
            if (this.HeroTurnTaker.Hand.HasCards)
            {
                discardedRecord = new List<DiscardCardAction>();


                IEnumerator discardCoroutine = this.SelectAndDiscardCards(this.HeroTurnTakerController, 2, true, null, discardedRecord);

                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(discardCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(discardCoroutine);
                    yield return null;
                }
            }

            //or destroy this card.
            if (!this.DidDiscardCards(discardedRecord, 2))
            {
                IEnumerator destroyCoroutine = this.DestroyCard(base.Card);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(destroyCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(destroyCoroutine);
                    yield return null;
                }
            }
        }
	}
}
