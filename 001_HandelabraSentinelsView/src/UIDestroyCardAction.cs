/*
 * After a card is destroyed, it plays either a Guise effect or the plain sound, prints the
 * destruction message, removes the card's view from its location and hides the matching character
 * cutout. A destruction caused by a card whose owner is Guise gets a named effect for Argentium,
 * Cueball or GreenGrosser. A longer chain read from this turn's journal can select a special
 * effect and message, and that choice replaces the earlier one. Failed actions, and actions that
 * destroyed nothing, only hide the prompt.
 */
namespace Handelabra.Sentinels.View
{
    using System.Collections;
    using System.Linq;

    using UnityEngine;
    using Engine.Controller;
    using Engine.Model;
    using Card = Engine.Model.Card;

    public class UIDestroyCardAction : UIGameAction
    {
        public override bool ImplementsDidApplyActionChanges
        {
            get { return true; }
        }

        public override IEnumerator DidApplyActionChanges()
        {
            var action = gameAction as DestroyCardAction;
            string messageFormat = "[i]{0}[/i] was destroyed!";
            if (action.IsSuccessful && action.WasCardDestroyed)
            {
                // The card without replacements is used for the message, the view lookup and the
                // cutout.
                Card card = action.CardToDestroy.CardWithoutReplacements;
                string guiseEffect = null;

                if (action.CardSource != null && action.CardSource.Card.Owner.Identifier == "Guise")
                {
                    switch (card.Identifier)
                    {
                        case "Argentium":
                        case "Cueball":
                        case "GreenGrosser":
                            // For example, Cueball gives GuiseDestroyCueball.
                            guiseEffect = "GuiseDestroy" + card.Identifier;
                            break;
                    }
                }

                // All four links must hold: the destruction came through LookWhatIFound;
                // LookWhatIFound's latest play this turn was caused by SayCheese; SayCheese's
                // first self-caused damage since that play hit this same card; and SayCheese's
                // latest play this turn came from GimmickyCharacter.
                if (action.ActionSource != null && action.ActionSource.CardSource != null && action.ActionSource.CardSource.Card.Identifier == "LookWhatIFound")
                {
                    Card lookWhatIFound = action.ActionSource.CardSource.Card;
                    var playLookWhatIFound = action.GameController.Game.Journal.PlayCardEntriesThisTurn().Where(p => p.CardPlayed == lookWhatIFound).LastOrDefault();
                    if (playLookWhatIFound != null && playLookWhatIFound.CardSource != null && playLookWhatIFound.CardSource.Identifier == "SayCheese")
                    {
                        Card sayCheese = playLookWhatIFound.CardSource;
                        var dealDamageBySayCheese = action.GameController.Game.Journal.DealDamageEntriesThisTurnSinceCardWasPlayed(sayCheese).Where(d => d.CardThatCausedDamageToOccur == sayCheese).FirstOrDefault();
                        if (dealDamageBySayCheese != null && dealDamageBySayCheese.TargetCard == card)
                        {
                            var playSayCheese = action.GameController.Game.Journal.PlayCardEntriesThisTurn().Where(p => p.CardPlayed == sayCheese).LastOrDefault();
                            if (playSayCheese != null && playSayCheese.CardSource != null && playSayCheese.CardSource.Identifier == "GimmickyCharacter")
                            {
                                guiseEffect = "GuiseLethalSelfie";
                                messageFormat = "Looks like [i]{0}[/i] is blasting off again!";
                            }
                        }
                    }
                }

                // Either the effect or the generic sound plays, never both.
                if (guiseEffect != null)
                {
                    StartCoroutine(EffectsHelper.PlayGuiseEffect(guiseEffect, 1f));
                }
                else
                {
                    PlaySoundEffect();
                }

                // A null ShowOutput counts as true, and a non-null OverrideOutput replaces the
                // formatted message.
                if (action.ShowOutput ?? true)
                {
                    string output = string.Format(messageFormat, card.Title);
                    if (action.OverrideOutput != null)
                    {
                        output = action.OverrideOutput;
                    }

                    yield return StartCoroutine(UIGameView.Instance.ShowPromptForDuration(output, GameConstants.PromptDuration));
                }

                // If the card is in play, remove it from the screen
                UICardView view = UIGameView.Instance.FindCardViewForCard(card);
                // Cards with no view, or a view without a location, skip all layout updates.
                if (view != null && view.Location != null)
                {
                    view.Location.RemoveCardViewForCard(card);
                    yield return StartCoroutine(view.Location.RefreshLayout());

                    // Update the under cards
                    Card owner = card.Location.OwnerCard;
                    if (owner != null)
                    {
                        UICardView ownerView = UIGameView.Instance.FindCardViewForCard(owner);
                        if (ownerView != null && ownerView.Location != null)
                        {
                            ownerView.UpdateCardsUnderAndRepositionContainer();
                        }
                    }
                }

                // Update the character panel to show that the card is destroyed (fade the cutout)
                string characterIdentifier = card.Owner.Identifier;
                if (UIGameView.Instance.characterPanels.ContainsKey(characterIdentifier))
                {
                    UICharacterPanel panel = UIGameView.Instance.characterPanels[characterIdentifier];
                    UICharacterCutout cutout = panel.GetCutoutForCard(card);
                    if (cutout != null)
                    {
                        // The cutout is made invisible, not removed.
                        cutout.MakeVisible(false);
                    }
                }
            }
            else
            {
                UIGameView.Instance.HidePrompt();
            }

            yield return null;
        }
    }
}
