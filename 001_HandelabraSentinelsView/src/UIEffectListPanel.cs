/*
 * Fills a scrolling table with one entry per active effect, either for the whole game or for a
 * single card. Show and ShowForCard both start with Clear, which empties the table and creates the
 * entry list that AddEntry appends to. Effects come from two sources on the game controller:
 * status effect controllers and generated special strings. Both feed AddEntry, which builds one
 * prefab instance per line and may add a card title. When the table is filled, it is repositioned
 * and the scroll view is reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Controller;
using Holoville.HOTween;
using System.Collections;

namespace Handelabra.Sentinels.View
{
    public class UIEffectListPanel : MonoBehaviour
    {
        public GameObject EffectListContainer;
        public UITable Table;
        public Transform EffectEntryPrefab;
        public UIScrollView scrollView;

        [NonSerialized]
        private List<UIEffectEntry> _currentEntries;

        public void Clear()
        {
            // Each child is detached before Destroy because Destroy only takes effect at the end
            // of the frame. Without detaching, childCount would not drop, and GetChild(0) would
            // keep returning the same child forever.
            while (Table.transform.childCount > 0)
            {
                Transform child = Table.transform.GetChild(0);
                child.parent = null;
                Destroy(child.gameObject);
            }
            _currentEntries = new List<UIEffectEntry>();
            this.Table.Reposition();
        }
       
        public void Show()
        {
            // The position is reset here and again after Reposition, so the list opens at the top
            // once its new size is known.
            scrollView.ResetPosition();
            Clear();
            gameObject.SetActive(true);

            var gameController = UIGameView.Instance.GameController;

            var statusEffects = gameController.StatusEffectControllers.Select(sec => sec.StatusEffect);
            // In the game-wide list, status effects are shown without card titles and stay
            // clickable, since AddStatusEffectEntries defaults allowClick to true.
            AddStatusEffectEntries(statusEffects, includeTitles: false);

            var specialStrings = gameController.GetSpecialStringsForEffectsList();
            foreach (SpecialString ss in specialStrings)
            {
                // CardSource may be null here, so the visibility check below only applies when
                // it is set.
                Card card = ss.CardSource != null ? ss.CardSource.CardController.Card : null;
                // A string with no card source is always shown. A string with a card source is
                // hidden when MultiplayerManager reports that card as a closed-hand view.
                if (ss.CardSource == null || !MultiplayerManager.IsClosedHandView(ss.CardSource.Card, null))
                {
                    AddEntry(card, ss.GeneratedString(), true);
                }
            }

            // If nothing was added, a single non-clickable placeholder entry is shown so the panel
            // is never blank.
            if (_currentEntries.Count() == 0)
            {
                AddEntry(null, "No effects in play", false);
            }

            this.Table.Reposition();
            scrollView.ResetPosition();
        }

        public void ShowForCard(Card card)
        {
            scrollView.ResetPosition();
            Clear();
            gameObject.SetActive(true);

            // Only effects related to this card are listed. Each gets a title prefix, and entries
            // are not clickable in the per-card view.
            AddStatusEffectEntries(GetStatusEffects(card), includeTitles: true, cardContext: card, allowClick: false);

            var specialStrings = GetSpecialStrings(card);
            foreach (SpecialString ss in specialStrings)
            {
                Card hoverCard = ss.CardSource != null ? ss.CardSource.CardController.Card : null;
                // The title is omitted when the string comes from the card being shown or has no
                // card source.
                bool includeTitles = ss.CardSource != null && card != ss.CardSource.Card;
                AddEntry(hoverCard, ss.GeneratedString(), false, includeTitles);
            }

            this.Table.Reposition();
            scrollView.ResetPosition();
        }

        public bool WillShowEntriesForCard(Card card)
        {
            // Checks the same two sources that ShowForCard lists.
            return GetStatusEffects(card).Count() > 0 || GetSpecialStrings(card).Count() > 0;
        }

        private IEnumerable<StatusEffect> GetStatusEffects(Card card)
        {
            var gameController = UIGameView.Instance.GameController;
            return gameController.StatusEffectControllers.Where(GetStatusEffectsRelatedToCardCriteria(card)).Select(sec => sec.StatusEffect);
        }

        private IEnumerable<SpecialString> GetSpecialStrings(Card card)
        {
            var gameController = UIGameView.Instance.GameController;
            var cardController = gameController.FindCardController(card);
            // A card with no controller gets an empty list rather than a query to the game
            // controller.
            if (cardController != null)
            {
                return gameController.GetSpecialStringsForCard(card);
            }
            return new List<SpecialString>();
        }

        private Func<StatusEffectController, bool> GetStatusEffectsRelatedToCardCriteria(Card card)
        {
            // A status effect matches the card in any of these cases: the card is its source; it
            // is a damage effect whose source or target criteria accept the card; or it is a
            // redirect whose redirect target is the card.
            return sec =>
            {
                var se = sec.StatusEffect;
                if (se is PreventPhaseActionStatusEffect)
                {
                    //view code doesn't have access to this information
                    return false;
                }

                if (se.CardSource == card)
                {
                    return true;
                }

                if (se is DealDamageStatusEffect)
                {
                    var dd = se as DealDamageStatusEffect;
                    // Each criteria expression is evaluated only when HasCriteria is set, so an
                    // empty criteria never matches.
                    if (dd.SourceCriteria.HasCriteria && dd.SourceCriteria.GetExpression()(card))
                    {
                        return true;
                    }
                    if (dd.TargetCriteria.HasCriteria && dd.TargetCriteria.GetExpression()(card))
                    {
                        return true;
                    }
                    if (dd is RedirectDamageStatusEffect && (dd as RedirectDamageStatusEffect).RedirectTarget == card)
                    {
                        return true;
                    }
                }

                return false;
            };
        }

        private void AddStatusEffectEntries(IEnumerable<StatusEffect> statusEffects, bool includeTitles, Card cardContext = null, bool allowClick = true)
        {
            foreach (StatusEffect se in statusEffects)
            {
                bool shouldAdd = true;
                // Phase-action prevention effects are always skipped. An effect is also skipped
                // when it has a use count below 1, for example 0. A null use count does not skip
                // it.
                if (se is PreventPhaseActionStatusEffect || (se.NumberOfUses != null && se.NumberOfUses < 1))
                {
                    shouldAdd = false;
                }
                if (shouldAdd)
                {
                    string description = se.ToString();
                    AddEntry(se.CardSource, description, allowClick, includeTitles);
                }
            }
        }
        
        private UIEffectEntry AddEntry(Card card, string description, bool allowClick = true, bool includeTitles = false)
        {
            //Create the effect entry
            GameObject entryObj = NGUITools.AddChild(Table.gameObject, EffectEntryPrefab.gameObject);
            UIWidget entryWidget = entryObj.GetComponent<UIWidget>();
            // The entry is anchored 15 units inside each side of the container. With a container
            // 300 wide, the entry spans 270.
            entryWidget.leftAnchor.target = EffectListContainer.transform;
            entryWidget.leftAnchor.relative = 0f;
            entryWidget.leftAnchor.absolute = 15;
            entryWidget.rightAnchor.target = EffectListContainer.transform;
            entryWidget.rightAnchor.relative = 1f;
            entryWidget.rightAnchor.absolute = -15;
            entryWidget.ResetAndUpdateAnchors();
            
            //Detail what the effect is
            UIEffectEntry uiEffectEntry = entryObj.GetComponent<UIEffectEntry>();
            uiEffectEntry.AssociatedCard = card;

            //Add card name and asterisk to description if needed
            if (includeTitles)
            {
                // GetTitle reads the card directly, so a title is added only when the caller
                // supplies one.
                description = GetTitle(card) + description;
            }

            //Replace templates such as names and H
            description = UICardViewFactory.ReplaceTemplates(card, description, true);

            //Update text area with new description
            uiEffectEntry.DescriptionLabel.text = description;
            uiEffectEntry.DescriptionLabel.UpdateNGUIText();
            // The anchors are applied again once the label holds its final text.
            entryWidget.ResetAndUpdateAnchors();

            _currentEntries.Add(uiEffectEntry);
            
            //Turn on button functions if needed
            uiEffectEntry.Button.enabled = allowClick;
            // The button component and the collider are both switched, so a disabled entry also
            // stops receiving input.
            uiEffectEntry.GetComponent<Collider>().enabled = allowClick;
            uiEffectEntry.Show();
            return uiEffectEntry;
        }

        private string GetTitle(Card card)
        {
            var title = card.Title;
            // A hero character card with a first body line gets that line appended. For example,
            // title "Hero" and body "Form" give "Hero's Form: ". An empty title with body "Form"
            // gives "Form: ". An empty title on any other card returns an empty string with no
            // colon.
            if (card.IsHeroCharacterCard && card.Definition.Body.FirstOrDefault() != null)
            {
                if (title != String.Empty)
                {
                    title += "'s ";
                }
                title += card.Definition.Body.FirstOrDefault();
            }
            if (title != String.Empty)
            {
                title += ": ";
            }
            return title;
        }
    }
}
