/*
 * At the start of this card's own turn, this card deals 2 psychic and then 1 melee damage to a
 * target. It then shuffles its owner's trash into the deck and plays the top card, and it destroys
 * itself if that card is an Attraction. The three coroutines are created first and then run in
 * order. The Attraction check reads botMostPlayed, which PlayTopCardOfDeck fills, so the check
 * must follow the play.
 */
using System.Linq;
using Handelabra;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MMFFCC
{
    public class UnstableMidwayCardController : CardController
    {
        public UnstableMidwayCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            base.AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage);
        }

        IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // At the start of this turn, this card deals 2 psychic damage and 1 melee damage to a target.
            List<DealDamageAction> damageActions = new List<DealDamageAction>();

            // Psychic damage
            damageActions.Add(
                new DealDamageAction(
                    GetCardSource(),
                    new DamageSource(GameController, Card),
                    null,
                    2,
                    DamageType.Psychic
                )    
            );
            // Melee damage
            damageActions.Add(
                new DealDamageAction(
                    GetCardSource(),
                    new DamageSource(GameController, Card),
                    null,
                    1,
                    DamageType.Melee
                )
            );

            // Both damage actions leave the target null, and the target is supplied through
            // targetCriteria here. Creating these iterators runs nothing yet, so damage resolves
            // before the shuffle and the shuffle before the play.
            IEnumerator cDeal = DealMultipleInstancesOfDamage(
                damageInfo: damageActions,
                targetCriteria: (Card c) => c.IsTarget
            );
            // Shuffle the trash into the deck.
            IEnumerator cShuffle = ShuffleTrashIntoDeck(TurnTaker);

            // Play the top card of the deck. If it is an Attraction, destroy Unstable Midway.
            List<Card> botMostPlayed = new List<Card>();
            // botMostPlayed receives the card this play puts out. It is read only after all three
            // steps have run.
            IEnumerator cPlayMidAttraction = PlayTopCardOfDeck(TurnTakerController, 
                playedCards: botMostPlayed);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(cDeal);
                yield return GameController.StartCoroutine(cShuffle);
                yield return GameController.StartCoroutine(cPlayMidAttraction);
            }
            else
            {
                GameController.ExhaustCoroutine(cDeal);
                GameController.ExhaustCoroutine(cShuffle);
                GameController.ExhaustCoroutine(cPlayMidAttraction);
                // Off Unity, all three steps run to completion in order before the single yield.
                yield return null;
            }

            // If we put an attraction into play this way...
            if (botMostPlayed.FirstOrDefault()?.IsAttraction == true)
            {
                // ...Unstable Midway is destroyed.
                cPlayMidAttraction = DestroyCard(
                    Card
                );
                // Reached only when a played card is an Attraction. If nothing was played,
                // FirstOrDefault gives null, ?. gives null and null == true is false, so the card
                // stays.
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(cPlayMidAttraction);
                }
                else
                {
                    GameController.ExhaustCoroutine(cPlayMidAttraction);
                    yield return null;
                }
            }
            
            yield break;
        }
    }
}
