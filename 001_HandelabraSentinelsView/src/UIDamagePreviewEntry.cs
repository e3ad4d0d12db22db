/*
 * Shows one row of the damage preview list. Each Configure method sets AssociatedCard, sets the
 * lowercased caption, and shows one of three visuals: the signed amount label, the damage-type
 * sprite or an icon sprite. Setting AssociatedCard also recolors the row by the card's side.
 * Clicking a row that has a card opens a full-card panel for it. The Configure methods only switch
 * their own visual on and never hide the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIDamagePreviewEntry : MonoBehaviour
    {
        public UILabel CardTitleLabel;
        public UILabel AmountLabel;
        
        public UISprite DamageTypeSprite;
        public UISprite IconSprite;

        public UISprite BackgroundSprite;

        public Color DefaultBackgroundColor;
        
        public UIButton Button;

        public GameObject FullCardPanelPrefab;

        /// <summary>
        /// Kept out of Unity serialization, so the card link exists only at runtime.
        /// </summary>
        [NonSerialized]
        private Card _associatedCard;

        public Card AssociatedCard
        {
            get => _associatedCard;
            set
            {
                // Every assignment recolors the row at once, so Configure calls need no separate
                // color step.
                _associatedCard = value;
                UpdateBackgroundColor();
            }
        }

        // Use this for initialization
        void Start()
        {
            // Also runs for rows never given a card, so they still get the default colors.
            UpdateBackgroundColor();
        }

        public void UpdateBackgroundColor()
        {
            Color color = DefaultBackgroundColor;
            
            // Cards with no owner keep the default color. Otherwise environment wins over hero,
            // and hero wins over villain or title.
            if (AssociatedCard != null && AssociatedCard.Owner != null)
            {
                if (AssociatedCard.IsEnvironment)
                {
                    color = GameConstants.EnvironmentBackgroundColor;
                }
                else if (AssociatedCard.IsHero)
                {
                    color = GameConstants.HeroBackgroundColor;
                }
                else if (AssociatedCard.IsVillain || AssociatedCard.IsTitle)
                {
                    color = GameConstants.VillainBackgroundColor;
                }
            }
            
            Button.SetDynamicColors(color, 0.5f, 0.97f);
            
        }

        public void SetText(string text)
        {
            // Null and empty text go to the label unchanged; anything else is lowercased, so "Fire
            // Blast" shows as "fire blast".
            if (!string.IsNullOrEmpty(text))
            {
                text = text.ToLower();
            }

            CardTitleLabel.text = text;
        }

        public void ConfigureWithIncrease(IncreaseDamageAction action)
        {
            AssociatedCard = action.CardSource.Card;
            string sourceString = action.SourceString;
            if (action.IsNemesisEffect)
            {
                // The nemesis token is added before SetText lowercases the caption, so it stays in
                // lowercase form.
                sourceString += " {nemesis}";
            }
            SetText(sourceString);
            
            AmountLabel.gameObject.SetActive(true);
            AmountLabel.gradientTop = GameConstants.DamageIncreaseTopColor;
            AmountLabel.gradientBottom = GameConstants.DamageIncreaseBottomColor;
            // An increase of 2 shows "+2" in the increase gradient; reductions below show as "-1"
            // and multipliers as "x3".
            AmountLabel.text = "+" + action.AmountToIncrease;
            
        }

        public void ConfigureWithMultiplier(Card associatedCard, int amount)
        {
            AssociatedCard = associatedCard;
            SetText(associatedCard.Title);
            AmountLabel.gameObject.SetActive(true);
            AmountLabel.gradientTop = GameConstants.DamageIncreaseTopColor;
            AmountLabel.gradientBottom = GameConstants.DamageIncreaseBottomColor;
            AmountLabel.text = "x" + amount;
        }

        public void ConfigureWithReduce(ReduceDamageAction action)
        {
            AssociatedCard = action.CardSource.Card;
            SetText(action.SourceString);
            AmountLabel.gameObject.SetActive(true);
            AmountLabel.gradientTop = GameConstants.DamageReduceTopColor;
            AmountLabel.gradientBottom = GameConstants.DamageReduceBottomColor;
            AmountLabel.text = "-" + action.AmountToReduce;
        }
        
        public void ConfigureWithChangeType(ChangeDamageTypeAction action)
        {
            AssociatedCard = action.CardSource.Card;
            SetText(action.SourceString);
            DamageTypeSprite.gameObject.SetActive(true);
            // The sprite is chosen by the enum member's name, so the atlas needs one sprite per
            // damage type name.
            DamageTypeSprite.spriteName = action.DamageType.ToString();
        }

        public void ConfigureWithImmune(ImmuneToDamageAction action)
        {
            AssociatedCard = action.CardSource.Card;
            SetText(action.SourceString);
            IconSprite.gameObject.SetActive(true);
            IconSprite.spriteName = "ImmuneToDamage";
        }

        public void ConfigureMakeDamageIrreducible(MakeDamageIrreducibleAction action)
        {
            AssociatedCard = action.CardSource.Card;
            SetText(action.SourceString);
            IconSprite.gameObject.SetActive(true);
            IconSprite.spriteName = "MakeDamageIrreducible";
        }

        public void ConfigureMakeDamageNotRedirectable(MakeDamageNotRedirectableAction action)
        {
            AssociatedCard = action.CardSource.Card;
            SetText(action.SourceString);
            IconSprite.gameObject.SetActive(true);
            IconSprite.spriteName = "MakeDamageUnredirectable";
        }

        public void ConfigureMakeDamageUnincreasable(MakeDamageUnincreasableAction action)
        {
            AssociatedCard = action.CardSource.Card;
            SetText(action.SourceString);
            IconSprite.gameObject.SetActive(true);
            IconSprite.spriteName = "MakeDamageUnincreasable";
        }

        public void ConfigureWithRedirectAction(RedirectDamageAction action)
        {
            AssociatedCard = action.CardSource.Card;
            SetText(action.SourceString);
            ConfigureWithRedirect();
        }
        
        public void ConfigureWithRedirectDecision(MakeDecisionAction makeDecision)
        {
            AssociatedCard = makeDecision.Decision.CardSource.Card;
            SetText(makeDecision.SourceString);
            ConfigureWithRedirect();
        }

        private void ConfigureWithRedirect()
        {
            IconSprite.gameObject.SetActive(true);
            IconSprite.spriteName = "RedirectDamage";
        }

        /// <summary>
        /// Stretches the caption to 7 units from the row's right edge and hides the background,
        /// giving a plain text line such as the "New Target" row.
        /// </summary>
        public void ConfigureWithText(string text, NGUIText.Alignment alignment = NGUIText.Alignment.Left)
        {
            CardTitleLabel.rightAnchor.relative = 1;
            CardTitleLabel.rightAnchor.absolute = -7;
            
            SetText(text);
            CardTitleLabel.alignment = alignment;
            BackgroundSprite.gameObject.SetActive(false);
        }
        
        public void ConfigureWithCard(Card card, int? amount = null)
        {
            AssociatedCard = card;
            SetText(card.Title);
            
            // The amount is shown only when one is passed, in the unchanged-damage colors;
            // otherwise the row shows only the card title.
            if (amount != null)
            {
                AmountLabel.gameObject.SetActive(true);
                
                if (amount != null)
                {
                    AmountLabel.text = amount.Value.ToString();
                }
                
                AmountLabel.gradientTop = GameConstants.DamageUnchangedTopColor;
                AmountLabel.gradientBottom = GameConstants.DamageUnchangedBottomColor;
            }
        }

        /// <summary>
        /// These decision kinds have no layout of their own and share the generic decision icon
        /// row.
        /// </summary>
        public void ConfigureWithYesNoDecision(MakeDecisionAction makeDecision)
        {
            ConfigureWithUnknownDecision(makeDecision);
        }

        public void ConfigureWithSelectDamageTypeDecision(MakeDecisionAction makeDecision)
        {
            ConfigureWithUnknownDecision(makeDecision);
        }

        public void ConfigureWithMoveCardDecision(MakeDecisionAction makeDecision)
        {
            ConfigureWithUnknownDecision(makeDecision);
        }
        
        public void ConfigureWithSelectNumberDecision(MakeDecisionAction makeDecision)
        {
            ConfigureWithUnknownDecision(makeDecision);
        }

        public void ConfigureWithSelectTurnTakerDecision(MakeDecisionAction makeDecision)
        {
            ConfigureWithUnknownDecision(makeDecision);
        }

        public void ConfigureWithSelectTurnTakersDecision(MakeDecisionAction makeDecision)
        {
            ConfigureWithUnknownDecision(makeDecision);
        }

        public void ConfigureWithSelectWordDecision(MakeDecisionAction makeDecision)
        {
            ConfigureWithUnknownDecision(makeDecision);
        }

        public void ConfigureWithCancelDamage(CancelAction cancel)
        {
            AssociatedCard = cancel.CardSource.Card;
            // The caption is the cancelling card's title, not the action's source string.
            SetText(cancel.CardSource.Card.Title);
            IconSprite.gameObject.SetActive(true);

            // Green when the cancelled damage would have hit a hero, red for any other target.
            if ((cancel.ActionToCancel as DealDamageAction).Target.IsHero)
            {
                IconSprite.spriteName = "CancelledDamageGreen";
            }
            else
            {
                IconSprite.spriteName = "CancelledDamageRed";
            }
        }
        
        public void ConfigureWithCancelRedirect(CancelAction cancel)
        {
            AssociatedCard = cancel.CardSource.Card;
            SetText(cancel.CardSource.Card.Title);
            IconSprite.gameObject.SetActive(true);

            GameAction action = cancel.ActionToCancel;
            
            // Every cancelled redirect uses the unredirectable icon, whatever was cancelled.
            IconSprite.spriteName = "MakeDamageUnredirectable";
        }

        public void ConfigureWithUnknownDecision(MakeDecisionAction makeDecision)
        {
            // Without a decision or card source a warning is logged and AssociatedCard is left as
            // it was, so the row keeps any earlier card and color.
            if (makeDecision.Decision != null && makeDecision.Decision.CardSource != null)
            {
                AssociatedCard = makeDecision.Decision.CardSource.Card;
            }
            else
            {
                Debug.LogWarning("Missing card source on MakeDecisionAction: " + makeDecision);
            }

            SetText(makeDecision.SourceString);
            IconSprite.gameObject.SetActive(true);
            IconSprite.spriteName = "MakeDecision";
        }

        public void ConfigureWithSelectFunctionDecision(MakeDecisionAction makeDecision)
        {
            SelectFunctionDecision functionDecision = makeDecision.Decision as SelectFunctionDecision;
            AssociatedCard = functionDecision.CardSource.Card;
            SetText(makeDecision.SourceString);
            AmountLabel.gameObject.SetActive(true);
            AmountLabel.gradientTop = GameConstants.DamageUnchangedTopColor;
            AmountLabel.gradientBottom = GameConstants.DamageUnchangedBottomColor;

            // Builds one symbol per choice joined by "/": increase and reduce-taken choices give
            // "+/-", and a third choice of any other kind makes "+/-/?". No choices leaves the
            // label empty.
            string text = string.Empty;
            List<Function> choices = functionDecision.Choices.ToList();
            for (int i = 0; i < choices.Count; i++)
            {
                Function function = choices.ElementAt(i);
                if (function.SelectionType == SelectionType.IncreaseDamage)
                {
                    text += "+";
                }
                else if (function.SelectionType == SelectionType.ReduceDamageTaken)
                {
                    text += "-";
                }
                else
                {
                    text += "?";
                }

                if (i < choices.Count - 1)
                {
                    text += "/";
                }
            }
            
            AmountLabel.text = text;
        }

        public void ConfigureWithDestroyCardAction(DestroyCardAction destroyCard)
        {
            AssociatedCard = destroyCard.CardSource.Card;
            SetText(destroyCard.SourceString);
            IconSprite.gameObject.SetActive(true);
            IconSprite.spriteName = "Destroy";
        }

        /// <summary>
        /// A row with no card ignores the click. Otherwise the click is logged to analytics and a
        /// full-card panel is added under the UI root for the row's card.
        /// </summary>
        public void OnClick()
        {
            if (AssociatedCard != null)
            {
                Analytics.LogShowDamagePreviewFullCard(AssociatedCard);
                
                // Show full card panel
                GameObject fullCardPanelContainer = NGUITools.AddChild(GetComponent<UIWidget>().root.gameObject, FullCardPanelPrefab);
                
                UIFullCardPanel fullCardPanel = fullCardPanelContainer.GetComponent<UIFullCardPanel>();
                fullCardPanel.ShowFullCard(null, AssociatedCard, true);
            }
        }
    }
}
