/*
 * At the end of its owner's turn, this card plays one nemesis card from its owner's trash. Then,
 * if the MrFixerCharacter hero is active, it sets its own HP to 8. The constructor also shows how
 * many nemesis cards sit in that trash.
 */
using System.Collections.Generic;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class ZhuLongCardController : CardController
    {

        public ZhuLongCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsNemesis, "nemesis"));
        }

        public override void AddTriggers()
        {
            // The turn check makes the trigger fire only at the end of this card's owner's turn,
            // not at the end of other turns.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction pca) => PlayNemesisCardAndGainHPResponse(pca), TriggerType.PlayCard);
        }

        private IEnumerator PlayNemesisCardAndGainHPResponse(PhaseChangeAction pca)
        {
            // The count of 1 is passed for the nemesis cards played from the trash.
            IEnumerator coroutine = PlayCardsFromLocation(TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsNemesis, "nemesis"), true, true, new int?(1));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            if (IsHeroActiveInThisGame("MrFixerCharacter"))
            {
                // This sets HP to exactly 8 rather than adding to it, so a card at 3 HP or at 12
                // HP ends at 8.
                coroutine = SetHP(this.Card, 8);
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
