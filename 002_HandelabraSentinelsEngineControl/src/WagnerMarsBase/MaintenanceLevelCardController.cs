/*
 * Environment card controller that plays the top environment card at the end of its own turn and,
 * at the start of that turn, asks the active heroes for a unanimous choice to shuffle their
 * trashes into their decks and destroy this card. A before-destroy trigger checks whether the card
 * with identifier "SelfDestructSequence" is in play and not under another card; if so, this card's
 * post-destroy destination becomes the location under that card.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagnerMarsBase
{
	public class MaintenanceLevelCardController : CardController
	{
        /// <summary>
        /// Used both to test whether that card is in play and to look it up; the two uses must stay
        /// identical.
        /// </summary>
        private const string SELF_DESTRUCT_SEQUENCE_IDENTIFIER = "SelfDestructSequence";

        public MaintenanceLevelCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, PlayTheTopCardOfTheEnvironmentDeckResponse, TriggerType.PlayCard);
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, ShuffleToDestroyResponse, TriggerType.MoveCard);
            // Runs before the destruction resolves, so the new destination is set by the time the
            // card is moved.
            this.AddTrigger<DestroyCardAction>(
                (DestroyCardAction destroyCard) => destroyCard.CardToDestroy.Card == Card && GameController.IsCardInPlayAndNotUnderCard(SELF_DESTRUCT_SEQUENCE_IDENTIFIER),
                PutOnSelfDestructSequencePileResponse,
                TriggerType.MoveCard,
                TriggerTiming.Before
            );
        }

        private IEnumerator PutOnSelfDestructSequencePileResponse(DestroyCardAction destroyCard)
        {
            // First() takes the first match; the trigger condition has just confirmed such a card
            // is in play, so a match is expected.
            destroyCard.SetPostDestroyDestination(GameController.FindCardsWhere((Card card) => card.Identifier == SELF_DESTRUCT_SEQUENCE_IDENTIFIER).First().UnderLocation);
            yield return null;
        }

        private IEnumerator ShuffleToDestroyResponse(PhaseChangeAction phaseChange)
        {
            List<bool> storedResults = new List<bool>();
            // Only heroes that are neither incapacitated nor out of the game take part in the
            // vote.
            Func<HeroTurnTakerController, bool> because = (HeroTurnTakerController hero) => !hero.IsIncapacitatedOrOutOfGame;
            IEnumerator yesNoE = MakeUnanimousDecision(because, SelectionType.ShuffleTrashIntoDeck, storedResults: storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(yesNoE);
            }
            else
            {
                GameController.ExhaustCoroutine(yesNoE);
                yield return null;
            }

            // An empty result list or a false first result leaves everything unchanged; only a yes
            // shuffles each active hero's trash into their deck and then destroys this card.
            if (storedResults.Count() > 0 && storedResults.First())
            {
                foreach (var hero in AllHeroControllers.Where(hero => !hero.IsIncapacitatedOrOutOfGame))
                {
                    IEnumerator shuffleE = ShuffleTrashIntoDeck(hero.TurnTaker);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(shuffleE);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(shuffleE);
                        yield return null;
                    }
                }

                // Destruction comes after all shuffles and passes through the destroy trigger
                // above, so with the self-destruct card in play this card ends up under it.
                IEnumerator destroyE = DestroyCard(Card);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(destroyE);
                }
                else
                {
                    GameController.ExhaustCoroutine(destroyE);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
