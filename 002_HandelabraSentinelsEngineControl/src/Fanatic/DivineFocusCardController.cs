/*
 * Card with two start-of-turn triggers. At the start of every turn the hero may discard a card,
 * and if a discard happened the character card deals 2 radiant damage to the villain target with
 * the highest HP. At the start of its owner's turn the character card deals itself 4 fire damage,
 * or else the card is destroyed. The constructor adds a display line for the villain target that
 * the discard response would hit.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class DivineFocusCardController : CardController
    {
        public DivineFocusCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The shown target matches the one DealDamageToHighestHP picks in
            // DiscardToDealDamageResponse.
            SpecialStringMaker.ShowVillainTargetWithHighestHPIfNotVillain(1, 1);
        }

        public override void AddTriggers()
        {
            // "At the start of each turn, you may discard a card."
            // "If you do, Fanatic deals the villain target with the highest HP 2 radiant damage."
            AddStartOfTurnTrigger((TurnTaker tt) => true, DiscardToDealDamageResponse,
                new TriggerType[]
                {
                    TriggerType.DiscardCard,
                    TriggerType.DealDamage
                });
            // "At the start of your turn, Fanatic deals himself 4 fire damage or this card is destroyed."
            AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => base.DealDamageOrDestroyThisCardResponse(p, base.CharacterCard, base.CharacterCard, 4, DamageType.Fire, false), new TriggerType[]
            {
                TriggerType.DealDamage,
                TriggerType.DestroyCard
            });
        }

        /// <summary>
        /// The discard and the damage are linked through storedResults: damage follows only if the
        /// list shows a discard took place.
        /// </summary>
        private IEnumerator DiscardToDealDamageResponse(PhaseChangeAction phaseChange)
        {
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            IEnumerator discardE = base.SelectAndDiscardCard(HeroTurnTakerController, true, null, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(discardE);
            }
            else
            {
                GameController.ExhaustCoroutine(discardE);
                yield return null;
            }
            // If the hero declines, DidDiscardCards is false and the response ends without dealing
            // damage.
            if (DidDiscardCards(storedResults))
            {
                // Hits the top-ranked card by HP among those IsVillain accepts, for 2 radiant
                // damage from the character card.
                IEnumerator damageE = DealDamageToHighestHP(CharacterCard, 1, (Card card) => IsVillain(card), 2, DamageType.Radiant);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(damageE);
                }
                else
                {
                    GameController.ExhaustCoroutine(damageE);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
