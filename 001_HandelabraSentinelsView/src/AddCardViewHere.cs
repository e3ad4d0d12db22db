/*
 * Shows one engine card inside this widget when it starts. It builds a game from the single
 * DeckIdentifier deck, finds the card whose identifier matches CardIdentifier, and creates its
 * view as a child using the assigned prefabs. If no card matches, nothing is created.
 */
using System.Linq;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    [RequireComponent(typeof(UIWidget))]
    public class AddCardViewHere : MonoBehaviour
    {
        public string DeckIdentifier;
        public string CardIdentifier;

        public UICardViewFactory.CardType CardType;
        public bool Flipped;

        public UICardPrefabs CardPrefabs;
        public float Scale = 1.0f;

        private void Start()
        {
            // This assignment is static, so the factory uses these prefabs for every later
            // CreateCard call, not just this one.
            UICardViewFactory.CardPrefabs = CardPrefabs;

            Engine.Model.Game game = new Engine.Model.Game(new string[] { DeckIdentifier });

            Engine.Model.Card card = game.GetAllCards().Where(c => c.Identifier == CardIdentifier).FirstOrDefault();
            if (card != null)
            {
                card.SetFlipped(Flipped);

                GameObject newCard = UICardViewFactory.CreateCard(card, CardType, this.gameObject);
                // Only X and Y are scaled, so Z stays at 1.
                newCard.transform.localScale = new Vector3(Scale, Scale, 1f);

                // For this card, it needs to be at a +1 depth so it will be in the proper position relative to the anchoring
                UIDepthManagedDragDropItem newCardDepthManager = newCard.GetComponent<UIDepthManagedDragDropItem>();
                newCardDepthManager.SetDepth(this.GetComponent<UIWidget>().depth + 1);

                // Remove any script that even attempts to show a full card preview
                UIShowFullCard fullCardShower = newCard.GetComponent<UIShowFullCard>();
                // The preview script is disabled, not removed, so the card shows no full-card
                // preview.
                if (fullCardShower != null)
                    fullCardShower.enabled = false;

                if (CardType == UICardViewFactory.CardType.FullCard)
                {
                    UICardView cardView = newCard.GetComponent<UICardView>();
                    // Adding a drag-scroll view to the resize widget lets drags on a full card
                    // scroll an enclosing scroll view.
                    cardView.resizeWidget.gameObject.AddComponent<UIDragScrollView>();
                }
            }

            
        }

        private void Update()
        {

        }
    }
}
