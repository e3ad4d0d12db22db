using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    /// <summary>
    /// Leader character with two sides: front side blocks hero victory, flip side buffs The
    /// Chairman.
    /// </summary>
    public class TheOperativeCardController : VillainCharacterCardController
    {
        public TheOperativeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			SpecialStringMaker.ShowHeroCharacterCardWithHighestHP().Condition = () => !Card.IsFlipped || IsGameAdvanced;
			SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Deck,
				new LinqCardCriteria((Card c) => c.IsUnderboss, "underboss"), () => true).Condition = () => !Card.IsFlipped;
		}

        /// <summary>
        /// Destruction is turned into a flip in DestroyAttempted instead of removal.
        /// </summary>
        public override bool CanBeDestroyed => false;

		public override void AddTriggers()
		{
			base.AddTriggers();
			if(IsGameChallenge)
			{
				// Challenge mode adds start-of-turn healing; the response checks the target state
				// itself.
				AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, ChallengeModeResponse, TriggerType.GainHP);
			}
		}

		public override void AddSideTriggers()
		{
			if(!Card.IsFlipped)
			{
				//The heroes cannot win while The Operative is active.
				AddSideTrigger(AddTrigger<GameOverAction>((GameOverAction go) => go.ResultIsVictory, (GameOverAction go) => CancelAction(go, true, true), TriggerType.CancelAction, TriggerTiming.Before));
				//When a villain card is destroyed, The Operative deals the hero with the highest HP H - 2 melee damage.
				AddSideTrigger(AddTrigger<DestroyCardAction>((DestroyCardAction d) => d.CardToDestroy.Card.IsVillain && d.WasCardDestroyed,
					(DestroyCardAction d) => DealDamageToHighestHP(Card, 1, (Card c) => c.IsHeroCharacterCard,
						H - 2, DamageType.Melee), TriggerType.DealDamage, TriggerTiming.After));
				//At the end of The Operative's turn, reveal cards from the deck until an underboss is revealed and put it into play
				AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(TurnTaker.Deck,
				new LinqCardCriteria((Card c) => c.IsUnderboss, "underboss"), 1), TriggerType.PlayCard));
				//Advanced
				//Reduce damage dealt to The Chairman and The Operative by 1.
				if (GameController.Game.IsAdvanced)
                {
					// Reduces damage to both the character card and this card by 1, only while the
					// front side is active.
					AddSideTrigger(AddReduceDamageTrigger((Card c) => c == CharacterCard || c == Card, 1));
                }
			}
            else
            {
				//Increase damage dealt by The Chairman by 1.
				AddSideTrigger(AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard), 1));
				//Advanced
				//At the end of this turn, The Chairman deals the hero with the highest HP H - 2 melee damage.
				if (GameController.Game.IsAdvanced)
                {
					// Added without AddSideTrigger, so this trigger is not removed by later flips.
					AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => DealDamageToHighestHP(CharacterCard, 1,
						(Card c) => c.IsHeroCharacterCard, H - 2, DamageType.Melee), TriggerType.DealDamage);
                }
            }
		}

		/// <summary>
		/// Flips the card and removes it as a target, then ends the game if The Chairman is already
		/// gone.
		/// </summary>
		public override IEnumerator DestroyAttempted(DestroyCardAction destroyCard)
        {
			if(!Card.IsFlipped)
            {
				IEnumerator flip = FlipCard(this);
				IEnumerator remove = RemoveTarget(Card);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(flip);
					yield return GameController.StartCoroutine(remove);
				}
                else
                {
					GameController.ExhaustCoroutine(flip);
					GameController.ExhaustCoroutine(remove);
					yield return null;
				}
                //If The Chairman has already been defeated...
                if (!CharacterCard.IsInPlayAndHasGameText)
				{
					// Flip and removal happen first so the game-over check sees The Operative as
					// defeated.
					IEnumerator coroutine = GameOver(EndingResult.AlternateVictory, "The Chairman and The Operative have both been defeated!");
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(coroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}
		}

		private IEnumerator ChallengeModeResponse(GameAction action)
		{
			if (Card.IsInPlayAndHasGameText && Card.IsTarget)
			{
				// Regains H HP each turn. For example, with 4 heroes it regains 4 HP.
				IEnumerator coroutine = GainHP(Card, H);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
			yield break;
		}
	}
}
