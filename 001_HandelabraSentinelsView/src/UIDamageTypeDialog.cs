/*
 * Builds a decision dialog whose answers are buttons, each showing a label and a damage-type
 * sprite named after the presentation's button title. ShowDecision runs the base dialog setup
 * first. That setup calls Clear, which is overridden here, so the previous buttons are destroyed
 * before new ones are made. Each title then gets a button from AddItem and is mapped to an answer
 * index, the restriction and colors are applied, and the dialog fades in. A wired button's
 * UIDecisionAnswer reports its index back to the presentation's decision.
 */
using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIDamageTypeDialog : UIDecisionDialog
    {
        #region Fields

        //Container for answer buttons.
        public UIGrid Grid;

        //Prefab of a damage type button with a sprite.
        public GameObject DamageTypeButtonPrefab;

        //The buttons that are included in this dialog.
        [NonSerialized]
        private List<GameObject> buttons = new List<GameObject>();

        #endregion

        #region Methods

        /// <summary>
        /// Buttons are taken out of the grid before being destroyed, and the list is emptied, so a
        /// later ShowDecision starts from an empty grid.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            foreach (GameObject button in buttons)
            {
                Grid.RemoveChild(button.transform);
                Destroy(button);
            }
            buttons.Clear();
        }

        //Tell this dialog to show the given presentation. Add answers accordingly.
        public override void ShowDecision(UIDecisionPresentation presentation)
        {
            base.ShowDecision(presentation);

            //Remember to fade this dialog in.
            int index = 0;

            // The loop position and the answer index are kept apart. For example, with titles
            // ["Fire","Cold"], ButtonIndexes [3,5] and RestrictedAnswerIndex 5, only Cold is
            // enabled and wired with AnswerIndex 5. Fire stays disabled and keeps its prefab
            // DecisionAnswer values.
            foreach (string title in presentation.ButtonTitles)
            {
                UIDamageTypeButton button = AddItem(title);
                int buttonIndex = index;
                if (presentation.ButtonIndexes != null)
                {
                    // With no ButtonIndexes, the answer index equals the position of the title in
                    // ButtonTitles.
                    buttonIndex = presentation.ButtonIndexes.ElementAt(index);
                }
                // When one answer is restricted, only the matching button stays enabled, and only
                // that button is wired to the presentation.
                if (presentation.RestrictedAnswerIndex.HasValue)
                {
                    button.Button.isEnabled = (buttonIndex == presentation.RestrictedAnswerIndex.Value);
                }
                if (!presentation.RestrictedAnswerIndex.HasValue || buttonIndex == presentation.RestrictedAnswerIndex.Value)
                {
                    UIDecisionAnswer answer = button.DecisionAnswer;
                    answer.DecisionPresentation = presentation;
                    answer.AnswerIndex = buttonIndex;
                }

                if (presentation.ButtonColors != null)
                {
                    // Colors are matched by position, not by answer index. If there are fewer
                    // colors than titles, ElementAtOrDefault yields an all-zero Color for the
                    // extra labels.
                    Color color = presentation.ButtonColors.ElementAtOrDefault(index);
                    button.Label.color = color;
                }

                index++;
            }

            // Fades the whole dialog in over GameConstants.DialogAppearDuration after all buttons
            // exist.
            TweenAlpha.Begin(gameObject, GameConstants.DialogAppearDuration, 1.0f, 0.0f);
        }

        public UIDamageTypeButton AddItem(string buttonText)
        {
            // The button is a child of the grid, so the grid lays it out. Its scale is reset to
            // one after being added.
            GameObject button = NGUITools.AddChild(Grid.gameObject, DamageTypeButtonPrefab);
            button.transform.localScale = Vector3.one;
            UIDamageTypeButton decisionButton = button.GetComponent<UIDamageTypeButton>();

            decisionButton.Label.text = buttonText;

            // The sprite name is the button text itself, so each title must match a sprite name in
            // the button's atlas.
            decisionButton.DamageTypeSprite.spriteName = buttonText;

            // Asks the grid to lay its children out again so the new button takes its place.
            Grid.repositionNow = true;
            buttons.Add(button);
            return decisionButton;
        }

        private void ApplyKeyBinding(UIButton uiButton, int index)
        {
            if (uiButton != null)
            {
                UICustomKeyBinding customKeyBinding = uiButton.gameObject.AddComponent<UICustomKeyBinding>();
                customKeyBinding.Contexts = new KeyboardContext[1] { KeyboardContext.DecisionList };
                customKeyBinding.CustomInputCode = UICustomKeyBinding.GetInputCodeForItem(index);
                customKeyBinding.SearchForKeyboardHint();
                customKeyBinding.ShowHintPolicy = KeyboardHintPolicy.Some;

                string output = UICustomKeyBinding.GetOutputForIndex(index);

                if (output != null)
                {
                    customKeyBinding.SetKeyboardHintText(output);
                }
                else
                {
                    customKeyBinding.HideKeyboardHint();
                }
            }
        }

        #endregion
    }
}
