/*
 * Decisions are handled in two stages. Before the decision runs, cards associated with the
 * play-card view are hidden. After the changes are applied, other players may see a prompt about
 * what a hero chose. The only choice reported is a hero answering no to a draw-card yes/no
 * question, and only when MultiplayerManager says non-controlling heroes should see it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Holoville.HOTween;

namespace Handelabra.Sentinels.View
{
    public class UIMakeDecisionAction : UIGameAction
    {
        public override bool ImplementsWillPerformAction
        {
            get
            {
                return true;
            }
        }
        public override IEnumerator WillPerformAction()
        {
            // UIPlayCardAction is read from this same GameObject, so both components have to be on
            // it together.
            UIPlayCardAction play = GetComponent<UIPlayCardAction>();
            play.HideAllAssociatedCards();
            yield return null;
        }

        public override bool ImplementsDidApplyActionChanges
        {
            get
            {
                return true;
            }
        }
        public override IEnumerator DidApplyActionChanges()
        {
            MakeDecisionAction action = gameAction as MakeDecisionAction;
            IDecision decision = action.Decision;
            HeroTurnTakerController hero = decision.HeroTurnTakerController;
            // Decisions that have no hero controller show no message.
            if(hero != null && MultiplayerManager.ShouldShowMessageToNonControllingHeroes(hero.HeroTurnTaker)) {
                string output = null;
                Card card = null;
                if(decision is YesNoDecision)
                {
                    YesNoDecision yesNoDecision = decision as YesNoDecision;
                    // An unanswered question, or one about anything other than drawing a card,
                    // leaves output null, and answering yes shows nothing either.
                    if(yesNoDecision.Answer.HasValue && yesNoDecision.SelectionType == SelectionType.DrawCard)
                    {
                        if(!yesNoDecision.Answer.Value)
                        {
                            output = hero.TurnTaker.Name + " chose not to draw a card.";
                        }
                    }

                }
                if(output != null)
                {
                    if(card != null)
                    {
                        UIGameView.Instance.ShowRelatedCard(card);
                    }
                    yield return StartCoroutine(UIGameView.Instance.ShowPromptForDuration(output, GameConstants.PromptDuration));
                    // The related-card display is cleared after the prompt's full duration.
                    UIGameView.Instance.ClearRelatedCard();
                }
            }

        }
    }
}
