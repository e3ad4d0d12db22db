using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Magmaria
{
    /// <summary>
    /// Villain that damages everyone on entry, punishes each power use, and goes to a hero's hand
    /// when destroyed.
    /// </summary>
    public class CrystalloidBehemothCardController : CardController
    {
        public CrystalloidBehemothCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

		/// <summary>
		/// Blocks play from hand, so after destruction sends it to a hero's hand it stays there.
		/// </summary>
		public override bool CanBePlayedFromLocation()
		{
			return !Card.Location.IsHand;
		}

		/// <summary>
		/// Every target takes 4 Melee, Crystalloid Behemoth included.
		/// </summary>
		public override IEnumerator Play()
        {
            //when cb enters play, he lashes out as melee 4 damage
            IEnumerator coroutine = DealDamage(Card, (Card c) => c.IsTarget, 4, DamageType.Melee);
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
            //Whenever a power is used, Crystalloid Behemoth lashes out with 2 Heat damage to the hero that used it.

            //search for a base 'power damage' reaction
            this.AddTrigger((UsePowerAction p) => true, PowerDamageResponse, TriggerType.DealDamage, TriggerTiming.After, requireActionSuccess: true);
            
            //find him when he is destroyed
            AddWhenDestroyedTrigger(BehemothDestructionResponse, TriggerType.MoveCard);
        }

        /// <summary>
        /// Redirecting the post-destroy destination, rather than moving the card, lets destruction
        /// finish before the card lands in the chosen hand.
        /// </summary>
        private IEnumerator BehemothDestructionResponse(DestroyCardAction dc)
        {
            //create a list of card decisions
            List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();

            //select a hero to receive the card
            IEnumerator coroutine = SelectHeroTurnTaker(DecisionMaker, SelectionType.MoveCardToHand, storedResults, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }

            //get the turn taker
            TurnTaker tt = storedResults.FirstOrDefault().SelectedTurnTaker;

            //if this tt exists and is a hero
            if (tt != null && tt.IsHero)
            {
                //move it to their hand on destruction
                dc.SetPostDestroyDestination(tt.ToHero().Hand);
            }

            yield break;
        }

        /// <summary>
        /// With multiple character cards, the card whose power was used is hit directly; otherwise
        /// the owner picks which character card takes the hit.
        /// </summary>
        private IEnumerator PowerDamageResponse(UsePowerAction usePower)
        {
            Card hero = null;

            //if a hero with multiple character cards is using a power from one of their own character cards...
            if (usePower.Power.TurnTakerController.HasMultipleCharacterCards && usePower.Power.CardController.Card.IsHeroCharacterCard && usePower.Power.TurnTakerController.TurnTaker == usePower.Power.CardController.Card.Owner)
            {
                hero = usePower.Power.CardController.Card;
            }

            //if we didn't find a hero, ask the players for who we should damage
            if (hero == null)
            {
                //create a list of result cards
                List<Card> results = new List<Card>();

                //ask the owners of a character card to be damaged
                IEnumerator coroutine = this.FindCharacterCardToTakeDamage(usePower.Power.TurnTakerController.TurnTaker, results, this.Card, 2, DamageType.Fire);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }

                //the card they selected
                hero = results.FirstOrDefault();
            }

            //if we found their results
            if (hero != null)
            {
                //deal 2 heat damage to the hero that just used a power
                IEnumerator coroutine = base.DealDamage(this.Card, hero, 2, DamageType.Fire);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }

            yield break;
        }
    }
}
