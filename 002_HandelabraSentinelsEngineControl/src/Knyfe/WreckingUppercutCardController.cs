/*
 * A one-shot card: Knyfe deals 3 melee damage to a chosen target. Then the hero picks an active
 * villain turn taker and the top card of that villain's deck is discarded. The discard still
 * happens whatever the damage step did.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.Knyfe
{
    public class WreckingUppercutCardController : CardController
    {
        public WreckingUppercutCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            IEnumerator selectTargetAndDealDamage = SelectTargetAndDealDamage(CharacterCard, 3, DamageType.Melee);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectTargetAndDealDamage);
            }
            else
            {
                GameController.ExhaustCoroutine(selectTargetAndDealDamage);
            }

            List<TurnTakerController> turnTakerResult = new List<TurnTakerController>();
            // Only villains that are not incapacitated or out of the game can be picked. The
            // result is returned through turnTakerResult.
            IEnumerator findVillain = FindVillainTurnTakerController(HeroTurnTakerController, SelectionType.DiscardFromDeck, turnTakerResult, tt => !tt.IsIncapacitatedOrOutOfGame);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(findVillain);
            }
            else
            {
                GameController.ExhaustCoroutine(findVillain);
            }

            TurnTaker villainTurnTaker = GetSelectedTurnTaker(turnTakerResult);
            // If no villain was selected, no card is discarded.
            if (villainTurnTaker != null)
            {
                IEnumerator discardTopCard = DiscardTopCard(villainTurnTaker.Deck);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(discardTopCard);
                }
                else
                {
                    GameController.ExhaustCoroutine(discardTopCard);
                }
            }
        }
    }
}
