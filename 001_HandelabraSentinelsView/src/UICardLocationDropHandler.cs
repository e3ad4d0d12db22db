using UnityEngine;


namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Handles drag-and-drop handling for card locations. This encompasses functionality that is required to make sense of
    /// card drag-and-drops that doesn't naturally exist on e.g. card locations, viz. the backgrounds of tables and decks.
    /// </summary>
    public class UICardLocationDropHandler : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {
  
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Highlights only objects that are live decision answers: they must carry an answer, a
        /// card view and an enabled drag-drop item, otherwise nothing happens.
        /// </summary>
        public void OnDragOver(GameObject gameObject)
        {
            var answer = gameObject.GetComponent<UIDecisionAnswer>();
            var cardView = gameObject.GetComponent<UICardView>();
            var dragDropItem = gameObject.GetComponent<UIDragDropItem>();
            
            if(answer != null && cardView != null && dragDropItem != null && dragDropItem.enabled)
            {
                cardView.SetHighlightApproved(true);
                return;
            }

            return;
        }

        /// <summary>
        /// Mirrors OnDragOver with the same checks so that an approval highlight shown on entry is
        /// cleared on exit.
        /// </summary>
        public void OnDragOut(GameObject gameObject)
        {
            var answer = gameObject.GetComponent<UIDecisionAnswer>();
            var cardView = gameObject.GetComponent<UICardView>();
            var dragDropItem = gameObject.GetComponent<UIDragDropItem>();

            if (answer != null && cardView != null && dragDropItem != null && dragDropItem.enabled)
            {
                cardView.SetHighlightApproved(false);
                return;
            }

            return;
        }

        public void OnDrop(GameObject gameObject)
        {
            var answer = gameObject.GetComponent<UIDecisionAnswer>();
            var cardView = gameObject.GetComponent<UICardView>();
            var dragDropItem = gameObject.GetComponent<UIDragDropItem>();

            // A drop that fails these checks is ignored, so disabled or non-answer items never
            // choose anything.
            if (answer != null && cardView != null && dragDropItem != null && dragDropItem.enabled)
            {
                // Find the card location that contains me.
                cardView.Location = this.GetComponentInParent<UICardLocation>();
                // The card's location is set before choosing so that the choice sees the area the
                // card was dropped on.
                answer.Choose(DecisionAnswerInteraction.DragDropped);
                return;
            }
        }
    }
}
