/*
 * Accepts cards dropped on a setup area and, when the move rules allow it, reports the move with
 * this area to the view controller. Nothing happens when there is no controller or the dropped
 * object has no UICardView.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class GameSetupDropHandler : UICardLocationDropHandler
    {
        public GameSetupViewController ViewController;

        public AvailableDecksArea AvailableArea;

        /// <summary>
        /// Set per instance; OnDrop passes its inverse to the view controller.
        /// </summary>
        public bool IsInAvailableArea;

        private void Start()
        {
           
        }

        void Update()
        {

        }

        public void OnDrop(GameObject gameObject)
        {
            bool canMoveGameSetupCardView = GameSetupCardView.CanMoveGameSetupCardView(gameObject);
            if (canMoveGameSetupCardView)
            {
                if (ViewController != null)
                {
                    UICardView cardView = gameObject.GetComponent<UICardView>();
                    if (cardView != null)
                    {
                        ViewController.CardViewWasMoved(AvailableArea, cardView, !this.IsInAvailableArea, null, true);
                    }
                }
            }
        }
    }
}
