/*
 * After a successful draw, it may play a Guise effect, then runs the draw animation, and then adds
 * the drawn card to the hand display for the active hero. The effect plays when WhereDidILeaveThat
 * draws BestCardEver and the journal shows a different BestCardEver drawn from that same card in
 * the current round and phase.
 */
namespace Handelabra.Sentinels.View
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Engine.Controller;
    using Engine.Model;

    public class UIDrawCardAction : UIGameAction
    {
        public override bool ImplementsDidApplyActionChanges
        {
            get { return true; }
        }

        public override IEnumerator DidApplyActionChanges()
        {
            var action = gameAction as DrawCardAction;
            if (action.IsSuccessful && action.DrawnCard != null)
            {
                if (action.CardSource != null && action.CardSource.Card.Identifier == "WhereDidILeaveThat" && action.DrawnCard.Identifier == "BestCardEver")
                {
                    IEnumerable<DrawCardJournalEntry> drawCardEntries = action.GameController.Game.Journal.DrawCardEntries();
                    if (drawCardEntries.Any(d => d.Round == action.GameController.Game.Round && d.TurnPhase == action.GameController.ActiveTurnPhase && d.Card != action.DrawnCard && d.Card.Identifier == "BestCardEver" && (d.CardSource == action.CardSource.Card)))
                    {
                        // The effect is not awaited, so the draw animation starts alongside it.
                        StartCoroutine(EffectsHelper.PlayGuiseEffect("GuiseFoundBestCardsEver", 1f));
                    }
                }

                yield return StartCoroutine(PerformDrawCardAnimation(action.DrawnCard));
                TurnTaker activeTurnTaker = UIGameView.Instance.GameController.ActiveTurnTaker;

                // Only refresh the layout of the hand display if the player drew the card.
                // Don't display drawn cards if the card viewer is visible
                if (action.HeroTurnTaker == activeTurnTaker && UIGameView.Instance.temporaryView == null)
                {
                    // The card is added at the top and placed at the area's origin; the layout
                    // pass that follows moves it into place.
                    UICardView cardView = UIGameView.Instance.heroLayout.handArea.AddCardViewForCard(action.DrawnCard, UICardLocation.DepthLocation.TOP, true, false, true, null, true);
                    cardView.transform.localPosition = Vector3.zero;
                    yield return StartCoroutine(UIGameView.Instance.heroLayout.handArea.RefreshLayout());
                }
            }

            yield return null;
        }
    }
}
