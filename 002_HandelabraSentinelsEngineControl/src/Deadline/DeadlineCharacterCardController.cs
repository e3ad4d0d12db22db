/*
 * Drives the villain character card through two sides. On the front, each end of turn either flips
 * the card, if at least 3 catastrophes are in play, or plays the top villain card. On the back,
 * the card flips back at the start of the villain turn if no catastrophes are in play. At the end
 * of that turn it clears the environment and catastrophes, deals fire damage and removes
 * environment cards from the game. If that empties the environment deck, the game is lost.
 * Advanced mode adds a damage trigger on each side, and challenge mode makes villain devices
 * indestructible.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Deadline
{
    public class DeadlineCharacterCardController : VillainCharacterCardController
    {
        public DeadlineCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            //Special String
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((c) => c.IsCatastrophe, "catastrophe"), () => true);
            SpecialStringMaker.ShowNumberOfCardsInGame(new LinqCardCriteria((c) => c.IsEnvironment, "environment"), () => true);
            // The out-of-game list appears only once at least one environment card is out of the
            // game, which happens through the removals in
            // DestroyEnvironmentDealDamageGameOverResponse.
            SpecialStringMaker.ShowListOfCardsOutOfGame(new LinqCardCriteria((c) => c.IsEnvironment, "environment"), () => true).Condition = () => FindCardsWhere((c) => c.IsEnvironment && c.Location.IsOutOfGame).Count() > 0;

            // In challenge mode this controller joins the MakesIndestructible list, which pairs
            // with AskIfCardIsIndestructible below.
            if (IsGameChallenge) {
                AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
            }
        }

        public override void AddSideTriggers()
        {
            // Triggers depend on the side currently showing. Each is wrapped in AddSideTrigger so
            // that it belongs to that side.
            if (!Card.IsFlipped)
            {
                AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, FlipOrPlayResponse, new[] { TriggerType.FlipCard, TriggerType.PlayCard }));
                //When a catastrophe is destroyed, she deals each hero target 3 infernal damage
                if (IsGameAdvanced)
                {
                    // WasCardDestroyed keeps destroy attempts that did not actually destroy the
                    // card from dealing the 3 infernal damage.
                    System.Func<DestroyCardAction, bool> criteria = (DestroyCardAction d) => d.WasCardDestroyed && d.CardToDestroy.Card.IsCatastrophe;
                    AddSideTrigger(AddTrigger((DestroyCardAction d) => criteria(d), (DestroyCardAction d) => DealDamage(CharacterCard, (Card c) => c.IsHero, 3, DamageType.Infernal), TriggerType.DealDamage, TriggerTiming.After));
                }
            }
            else
            {
                //Flip back to front at the start of her turn if there are no Catastrophes in play
                AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => FlipCard(this) , new[] { TriggerType.FlipCard }, (PhaseChangeAction p) => FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsCatastrophe).Count() == 0));
                // This runs at the end of every flipped villain turn. It can only be reached when
                // the start-of-turn flip back did not happen, which means a catastrophe was in
                // play.
                AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyEnvironmentDealDamageGameOverResponse, new[] { TriggerType.DestroyCard, TriggerType.ShuffleTrashIntoDeck, TriggerType.DealDamage, TriggerType.GameOver }));
                //When an environment card is destroyed, each hero character deals itself 1 psychic damage
                if (IsGameAdvanced)
                {
                    System.Func<DestroyCardAction, bool> criteria = (DestroyCardAction d) => d.WasCardDestroyed && d.CardToDestroy.Card.IsEnvironment;
                    AddSideTrigger(AddTrigger((DestroyCardAction d) => criteria(d), (DestroyCardAction d) => DealDamageToSelf((c) => c.IsHeroCharacterCard, 1, DamageType.Psychic), TriggerType.DealDamage, TriggerTiming.After));
                }                
            }            
            // Registered on both sides, after the side-specific triggers.
            AddDefeatedIfDestroyedTriggers(false);
         }

        private IEnumerator FlipOrPlayResponse(PhaseChangeAction p)
        {
            IEnumerator coroutine;
            // With 2 catastrophes in play, the top villain card is played. With 3 or more, the
            // card flips instead and plays nothing.
            if (FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsCatastrophe).Count() >= 3)
            {
                coroutine = FlipCard(this);
            }
            else
            {
                coroutine = PlayTheTopCardOfTheVillainDeckWithMessageResponse(p);
            }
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

        //Destroy the environment and catastrophes, deal damage, remove environment cards and check for the end of the game
        private IEnumerator DestroyEnvironmentDealDamageGameOverResponse(PhaseChangeAction p)
        {
            //Destroy all environment cards
            IEnumerator destroy = DestroyCards(DecisionMaker, (Card c) => c.IsEnvironment, false, null, true);

            //Shuffle the environment trash into its deck
            IEnumerator shuffle = base.ShuffleTrashIntoDeck(FindEnvironment().TurnTaker);
            
            //Destroy catastrophes
            List<DestroyCardAction> storedDestroy = new List<DestroyCardAction>();
            // All three coroutines are built first and then run in a fixed order: environment
            // cards are destroyed, the environment trash is shuffled into its deck, and only then
            // are catastrophes destroyed.
            IEnumerator destroyCat = DestroyCards(DecisionMaker, (Card c) => c.IsCatastrophe, false, storedDestroy, true);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroy);
                yield return GameController.StartCoroutine(shuffle);
                yield return GameController.StartCoroutine(destroyCat);
            }
            else
            {
                GameController.ExhaustCoroutine(destroy);
                GameController.ExhaustCoroutine(shuffle);
                GameController.ExhaustCoroutine(destroyCat);
                yield return null;
            }

            //Deal each non-villain target fire damage equal to the number of catastrophes destroyed this turn
            int numberDestroyed = Journal.DestroyCardEntriesThisTurn().Where((DestroyCardJournalEntry e) => e.Card.IsCatastrophe).Count();
            // The count comes from the journal, so it includes catastrophes destroyed earlier in
            // the turn as well as the ones destroyed here. For example, 1 destroyed earlier plus 2
            // here gives 3 fire damage to each non-villain target and 3 environment cards removed.
            IEnumerator damage = DealDamage(CharacterCard, (Card c) => !c.IsVillain, numberDestroyed, DamageType.Fire, true);

            //Remove that many cards from the top of the environment deck from the game
            List<Card> cardsRemoved = new List<Card>();
            // The top numberDestroyed cards of the environment deck move out of the game, and
            // cardsRemoved collects the cards actually moved for the message below.
            IEnumerator remove = BulkMoveCards(FindEnvironment().TurnTaker.Deck.GetTopCards(numberDestroyed), FindEnvironment().TurnTaker.OutOfGame, false, cardsRemoved, false, true, null, false);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damage);
                yield return GameController.StartCoroutine(remove);
            }
            else
            {
                GameController.ExhaustCoroutine(damage);
                GameController.ExhaustCoroutine(remove);
                yield return null;
            }

            // The message is sent only when at least one card was removed.
            if (cardsRemoved.Count() > 0)
            {
                IEnumerator message = SendMessage(TurnTaker.Name + " removed " + cardsRemoved.Select((Card c) => c.Title).ToCommaList(true) + " from the game.", Priority.Medium, null, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                    yield return null;
                }
            }

            //The game is lost when the environment deck is empty
            if (FindEnvironment().TurnTaker.Deck.Cards.Count() == 0)
            {
                // The defeat check comes after the removal, so the removal itself can end the game
                // with AlternateDefeat.
                IEnumerator message = SendMessage(TurnTaker.Name + " has completely decimated the environment...", Priority.Critical, null, true);
                IEnumerator gameOver = GameOver(EndingResult.AlternateDefeat, "There are no cards remaining in the environment deck...", false, null);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                    yield return GameController.StartCoroutine(gameOver);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                    GameController.ExhaustCoroutine(gameOver);
                    yield return null;
                }
            }
        }

        public override bool AskIfCardIsIndestructible(Card card)
        {
            // Only villain devices, and only in challenge mode. Every other card gets false.
            if (IsGameChallenge && card.IsVillain && card.IsDevice)
            {
                return true;
            }
            return false;
        }
    }
}
