using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Haka
{
	/// <summary>
	/// Card that stores targets destroyed by its owner's cards underneath it. Its power turns the
	/// stored cards into toxic damage.
	/// </summary>
	public class SavageManaCardController : CardController
	{
		public SavageManaCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
		{
            SpecialStringMaker.ShowNumberOfCardsUnderCard(Card);
		}

        public override void AddTriggers()
        {
            //Whenever {Haka} destroys another target,
            this.AddTrigger((DestroyCardAction destroy) => destroy.CardSource != null
            && destroy.CardToDestroy.CanBeDestroyed
            && destroy.WasCardDestroyed && destroy.CardSource.Card.Owner == this.TurnTaker
            && destroy.CardToDestroy.Card.IsTarget
            && destroy.PostDestroyDestinationCanBeChanged,
            //you may put the destroyed card under this card instead of in its owner's trash.
            PutUnderThisCardResponse,
            TriggerType.MoveCard,
            TriggerTiming.After);

            // Cards under this card must be returned before it leaves play; otherwise they would
            // leave with it instead of reaching their owners' trash.
            this.AddBeforeLeavesPlayActions(ReturnCardsToOwnersTrashResponse);
        }

        public override IEnumerator UsePower(int index = 0)
        {
            //Destroy cards under this card. {Haka} deals a target 2 toxic damage for each card destroyed this way.
            IEnumerator destroyCoroutine = this.DestroyCardsAndDoActionBasedOnNumberOfCardsDestroyed(this.DecisionMaker, new LinqCardCriteria((Card c) => c.Location == Card.UnderLocation || c.Location == Card.BelowLocation, "cards below " + Card.Title), (int X) => SelectTargetAndDealDamage(this.CharacterCard, 2 * X, DamageType.Toxic), true);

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

        /// <summary>
        /// Choose to, either move the destroyed card under this card or move it to the Trash.
        /// </summary>
        private IEnumerator PutUnderThisCardResponse(DestroyCardAction destroyCard)
        {
            List<YesNoCardDecision> storedResults = new List<YesNoCardDecision>();
            IEnumerator decisionCoroutine = this.MakeYesNoCardDecision(this.HeroTurnTakerController, SelectionType.MoveCardToUnderCard, destroyCard.CardToDestroy.Card, null, storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(decisionCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(decisionCoroutine);
                yield return null;
            }

            //"you may put the destroyed card under this card instead of in its owner's trash"
            if (this.DidPlayerAnswerYes(storedResults))
            {
                // Only the destination changes; the destruction itself still stands.
                destroyCard.SetPostDestroyDestination(Card.UnderLocation, false, storedResults.CastEnumerable<YesNoCardDecision, IDecision>());
            }
        }

        /// <summary>
        /// When this card leaves play, return all cards under this card to their owner's trash.
        /// </summary>
        private IEnumerator ReturnCardsToOwnersTrashResponse(GameAction gameAction)
        {
            //Move each card under this card into its owner's trash.
            IEnumerator moveCoroutine = ReturnCardsToOwnersTrashResponse();

            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(moveCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(moveCoroutine);
                yield return null;
            }
        }
        /// <summary>
        /// The loop always takes the current top card until the location is empty, so a move that
        /// fails to take the card out would repeat forever.
        /// </summary>
        private IEnumerator ReturnCardsToOwnersTrashResponse()
        {
            while (Card.UnderLocation.Cards.Count() > 0)
            {
                Card c = Card.UnderLocation.TopCard;

                // Each card goes to its owner's trash, not Haka's, because the stored targets may
                // belong to other decks.
                IEnumerator moveCoroutine = MoveCard(c, c.Owner.Trash);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(moveCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(moveCoroutine);
                    yield return null;
                }
            }
        }
	}
}
