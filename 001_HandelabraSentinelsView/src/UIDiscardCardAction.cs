/*
 * After a discard, it plays the sound. Only when the discarding hero is the active turn taker does
 * it remove the card's view from the hand area and lay the hand out again. Other discards leave
 * the hand display alone.
 */
namespace Handelabra.Sentinels.View
{

    using System.Collections;
    using UnityEngine;
    using Engine.Controller;

    public class UIDiscardCardAction : UIGameAction
    {
        public override bool ImplementsDidApplyActionChanges
        {
            get { return true; }
        }

        public override IEnumerator DidApplyActionChanges()
        {
            // The sound plays for every discard, before the action's fields are read.
            PlaySoundEffect();

            var action = gameAction as DiscardCardAction;
            TurnTakerController activeTurnTaker = UIGameView.Instance.GameController.ActiveTurnTakerController;

            // Only refresh the layout of the hand display if the player was the one who discarded the card.
            if (action.HeroTurnTakerController == activeTurnTaker)
            {
                UIGameView.Instance.heroLayout.handArea.RemoveCardViewForCard(action.CardToDiscard);
                yield return StartCoroutine(UIGameView.Instance.heroLayout.handArea.RefreshLayout());
            }

            yield return null;
        }
    }
}
