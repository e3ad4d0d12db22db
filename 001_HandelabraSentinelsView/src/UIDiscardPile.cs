/*
 * Shows a turn taker's discard pile. A click lists the pile's cards, and the pile can be made into
 * a drop target for cards. While it is available for dropping, a separate handler component marks
 * dragged answer cards as approved on hover. On drop, that handler chooses the answer and destroys
 * the dragged card view.
 */
using UnityEngine;

using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class UIDiscardPile : MonoBehaviour
    {
        public UISprite sprite;
        public UILabel label;
        public UISprite highlightSprite;

        [System.NonSerialized]
        private UIDiscardPileDropHandler dropHandler;

        public void OnEnable()
        {
            // Each time it is enabled, it asks the character panel above it to refresh the pile's
            // display.
            var charPanel = NGUITools.FindInParents<UICharacterPanel>(gameObject);
            if(charPanel != null)
            {
                charPanel.UpdateDiscardPileHUD();
            }
        }

        public void OnClick()
        {
            Debug.Log("Discard pile clicked");

            TurnTaker target = null;
            // Finds the turn taker the same way as the deck: the character panel first, then a
            // popup above it, which overrides the panel.
            UICharacterPanel charPanel = GetComponentInParent<UICharacterPanel>();
            if (charPanel != null)
            {
                target = charPanel.turnTaker;
            }

            UIHeroDetailPopup popup = GetComponentInParent<UIHeroDetailPopup>();
            if (popup != null)
            {
                target = popup.heroTurnTaker;
            }

            if (target != null)
            {
                Debug.Log("Showing trash for " + target.Name);
                UIGameView.Instance.ShowCardsForLocation(target.Trash, 60000);
                // In tutorial mode, opening the pile also reports the ShowTrash action for that
                // turn taker.
                if (UIGameView.Instance.IsTutorialMode)
                {
                    StartCoroutine(UIGameView.Instance.HandleTutorialSpecialActionEvent(TutorialSpecialAction.ShowTrash, target.Identifier));
                }
            }
        }

        public void MakeAvailableForDrop(bool available)
        {
            SetHighlighted(available);
            if (available)
            {
                // AddMissingComponent reuses an existing handler, so repeated calls do not stack
                // handlers.
                dropHandler = NGUITools.AddMissingComponent<UIDiscardPileDropHandler>(gameObject);
            }
            else if (dropHandler != null)
            {
                Destroy(dropHandler);
                dropHandler = null;
            }
        }

        public void SetHighlighted(bool highlighted)
        {
            highlightSprite.gameObject.SetActive(highlighted);
        }
    }

    /// <summary>
    /// Added by MakeAvailableForDrop and removed when the pile stops accepting drops.
    /// </summary>
    public class UIDiscardPileDropHandler : MonoBehaviour
    {
        public void OnDragOver(GameObject gameObject)
        {
            UIDecisionAnswer uiDecisionAnswer = gameObject.GetComponent<UIDecisionAnswer>();
            UICardView cardView = gameObject.GetComponent<UICardView>();
            UIDragDropItem dragDropComponent = gameObject.GetComponent<UIDragDropItem>();

            // Marks a hovered card only when it is a decision answer with an enabled drag
            // component. The same test in OnDragOut clears the mark.
            if (uiDecisionAnswer != null && cardView != null && dragDropComponent != null && dragDropComponent.enabled)
            {
                cardView.SetHighlightApproved(true);
            }
        }

        public void OnDragOut(GameObject gameObject)
        {
            UIDecisionAnswer uiDecisionAnswer = gameObject.GetComponent<UIDecisionAnswer>();
            UICardView cardView = gameObject.GetComponent<UICardView>();
            UIDragDropItem dragDropComponent = gameObject.GetComponent<UIDragDropItem>();

            if (uiDecisionAnswer != null && cardView != null && dragDropComponent != null && dragDropComponent.enabled)
            {
                cardView.SetHighlightApproved(false);
            }
        }

        public void OnDrop(GameObject gameObject)
        {
            UIDecisionAnswer uiDecisionAnswer = gameObject.GetComponent<UIDecisionAnswer>();
            UICardView cardView = gameObject.GetComponent<UICardView>();
            Debug.Log("CardView is " + cardView + " and answer is " + uiDecisionAnswer);

            // A drop needs only an answer and a card view; it does not check the drag component.
            // Choosing comes before the view is destroyed.
            if (uiDecisionAnswer != null && cardView != null)
            {
                uiDecisionAnswer.Choose(DecisionAnswerInteraction.DragDropped);
                UICardViewFactory.DestroyCardView(cardView);
            }
        }
    }
}
