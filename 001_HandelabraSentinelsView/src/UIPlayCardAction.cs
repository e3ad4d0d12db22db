namespace Handelabra.Sentinels.View
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Holoville.HOTween;
    using UnityEngine;
    using Engine.Controller;
    using Engine.Model;

    /// <summary>
    /// Shows a played card full size while its play resolves, with its view in play hidden. The
    /// full card stays associated with the play until its show time ends, a decision or damage
    /// hides it, or the play is cancelled.
    /// </summary>
    public class UIPlayCardAction : UIGameAction
    {
        [NonSerialized]
        private List<UICardView> _associatedCardViews = new List<UICardView>();

        public override bool ImplementsDidApplyActionChanges
        {
            get { return true; }
        }

        /// <summary>
        /// Waits only for the card to appear; the game goes on while it is held.
        /// </summary>
        public override IEnumerator DidApplyActionChanges()
        {
            var action = gameAction as PlayCardAction;
            // Cards put into play are not shown, as PlayCardAction.IsPutIntoPlay says.
            if (action.IsSuccessful && action.WasCardPlayed && !action.IsPutIntoPlay)
            {
                this.PlaySoundEffect();
                this.HideCardViewForCard(action.CardToPlay);

                GameObject fullCardParent = UIGameView.Instance.TemporaryFullCardPanel.gameObject;
                GameObject fullCardObject = UICardViewFactory.CreateCard(action.CardToPlay, UICardViewFactory.CardType.FullCard, fullCardParent);
                fullCardParent.GetComponent<UIDepthManagedDragDropContainer>().AddDepthManagedItemToTop(fullCardObject);
                UICardView bigCard = fullCardObject.GetComponent<UICardView>();
                PositionCardView(bigCard);
                _associatedCardViews.Add(bigCard);

                bigCard.resizeWidget.alpha = 0f;
                yield return this.StartCoroutine(HOTween.To(bigCard.resizeWidget, GameConstants.CardPlayFullCardAppearDuration, new TweenParms().Prop("alpha", 1f).Ease(EaseType.EaseInOutCubic)).WaitForCompletion());
                this.StartCoroutine(HoldAssociatedCard(bigCard));
            }
        }

        private IEnumerator HoldAssociatedCard(UICardView view)
        {
            // Stepped here, so a tap or fast-forwarding ends the wait, and so does the view being
            // hidden or dismissed meanwhile.
            IEnumerator wait = view.resizeWidget.GetComponent<ShowForDuration>().Show(GameConstants.CardPlayFullCardShowDuration);
            while (_associatedCardViews.Contains(view) && wait.MoveNext())
            {
                yield return wait.Current;
            }
            yield return this.StartCoroutine(DismissAssociatedCard(view.Card, true));
        }

        /// <summary>
        /// Removes the full views of the card, fading them out first when animated, and shows its
        /// view in play again.
        /// </summary>
        public IEnumerator DismissAssociatedCard(Card card, bool animated)
        {
            List<UICardView> views = _associatedCardViews.Where(v => v.Card == card).ToList();
            _associatedCardViews.RemoveAll(views.Contains);
            foreach (UICardView view in views)
            {
                if (animated)
                {
                    yield return this.StartCoroutine(HOTween.To(view.resizeWidget, GameConstants.CardPlayFullCardDisappearDuration, new TweenParms().Prop("alpha", 0f).Ease(EaseType.EaseInOutCubic)).WaitForCompletion());
                }
                UICardViewFactory.DestroyCardView(view);
            }
            this.ShowCardViewForCard(card);
        }

        /// <summary>
        /// Removes every associated full card at once, with no fade.
        /// </summary>
        public void HideAllAssociatedCards()
        {
            foreach (UICardView view in _associatedCardViews)
            {
                this.ShowCardViewForCard(view.Card);
                UICardViewFactory.DestroyCardView(view);
            }
            _associatedCardViews.Clear();
        }

        public void ShowCardViewForCard(Card card)
        {
            UICardView view = UIGameView.Instance.FindCardViewForCard(card);
            if (view != null)
            {
                view.resizeWidget.alpha = 1f;
            }
        }

        public void HideCardViewForCard(Card card)
        {
            UICardView view = UIGameView.Instance.FindCardViewForCard(card);
            if (view != null)
            {
                view.resizeWidget.alpha = 0f;
            }
        }
    }
}
