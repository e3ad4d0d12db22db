/*
 * Once an engine HP-gain action has succeeded, this refreshes the gaining card's HP display and
 * any hero character cutout, then posts a log message that describes the result. It runs only in
 * the DidApplyActionChanges stage, which it opts into through ImplementsDidApplyActionChanges. The
 * steps run in order inside one coroutine: wait for running HP animations to finish, update the
 * views, then send the message and wait for it.
 */
namespace Handelabra.Sentinels.View
{
    using Holoville.HOTween;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class UIGainHPAction : UIGameAction
    {
        /// <summary>
        /// Returns true so that DidApplyActionChanges is run for this action. The other three
        /// stages keep the base default of false.
        /// </summary>
        public override bool ImplementsDidApplyActionChanges
        {
            get
            {
                return true;
            }
        }

        public override IEnumerator DidApplyActionChanges()
        {
            // A failed action changes no view and sends no message.
            if (this.gameAction.IsSuccessful)
            {
                Handelabra.Sentinels.Engine.Controller.GainHPAction action = this.gameAction as Handelabra.Sentinels.Engine.Controller.GainHPAction;

                UICardView messageCard = UIGameView.Instance.FindCardViewForCard(action.HpGainer);

                if((messageCard != null))
                {
                    // Checks once per frame until both the HP label and slider animations have
                    // ended, so the animated update below starts from a settled view.
                    while(messageCard.AnimatingHPLabel || messageCard.AnimatingHPSlider)
                    {
                        yield return null;
                    }

                    messageCard.UpdateHPView(true);
                }


                // Only hero character cards whose owner has a character panel get their cutout
                // sprites refreshed. The coroutine waits for that refresh before it builds the
                // message.
                if (UIGameView.Instance.characterPanels.ContainsKey(action.HpGainer.Owner.Identifier))
                {
                    if (action.HpGainer.IsHeroCharacterCard)
                    {
                        UICharacterPanel characterPanel = UIGameView.Instance.characterPanels[action.HpGainer.Owner.Identifier];
                        UICharacterCutout cutout = characterPanel.GetCutoutForCard(action.HpGainer);

                        if (cutout != null)
                        {
                            yield return this.StartCoroutine(cutout.UpdateCutoutSpritesAsync());
                        }
                    }
                }

                string message = "[i]" + action.HpGainer.Title + "[/i] ";

                // There are four possible endings. For example, gaining 3 and reaching the maximum
                // gives "[i]Title[/i] regained [b]3[/b] hp and is now at maximum hp." A zero or
                // negative amount plays no sound and reports either "already at maximum" or
                // "regained no hp".
                if (action.AmountActuallyGained <= 0)
                {
                    if (action.HpGainer.HitPoints == action.HpGainer.MaximumHitPoints)
                    {
                        message += "is already at maximum hp.";
                    }
                    else
                    {
                        message += "regained no hp.";
                    }
                }
                else
                {
                    this.PlaySoundEffect();
                    message += "regained [b]" + action.AmountActuallyGained + "[/b] hp";
                    if (action.HpGainer.HitPoints == action.HpGainer.MaximumHitPoints)
                    {
                        message += " and is now at maximum hp.";
                    }
                    else
                    {
                        message += ".";
                    }
                }

                IEnumerable<Handelabra.Sentinels.Engine.Model.Card> showCards = new Handelabra.Sentinels.Engine.Model.Card[] { this.gameAction.CardSource.Card };
                // The source card is shown with the message unless it is a one-shot, or a hero
                // card that is not next to another card. In those cases null is passed instead.
                if (this.gameAction.CardSource.Card.IsOneShot || (this.gameAction.CardSource.Card.IsHero && !this.gameAction.CardSource.Card.Location.IsNextToCard))
                {
                    showCards = null;
                }
                yield return this.StartCoroutine(UIGameView.Instance.GameController.SendMessageAction(message, Handelabra.Sentinels.Engine.Controller.Priority.High, this.gameAction.CardSource, showCards));
            }
        }
    }
}
