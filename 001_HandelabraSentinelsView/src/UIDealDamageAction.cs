/*
 * Presents damage actions on screen in three stages. Before damage is dealt, it prepares either a
 * panel or an "initiates" header line. Other actions add modifier lines through AddModifier. After
 * the damage resolves, it shows the result and drops the action's record. Records live in a
 * dictionary keyed by each action's InstanceIdentifier, and each record holds a panel, the header
 * and the gathered modifiers. GameConstants.AnimatedDealDamage decides throughout whether panels
 * animate or timed text prompts are shown instead.
 */
namespace Handelabra.Sentinels.View
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using UnityEngine;

    using Card = Engine.Model.Card;
    using DealDamageAction = Engine.Controller.DealDamageAction;
    using GameAction = Engine.Controller.GameAction;
    using JournalEntry = Engine.Model.JournalEntry;
    using PlayCardAction = Engine.Controller.PlayCardAction;
    using PlayCardJournalEntry = Engine.Model.PlayCardJournalEntry;
    using DealDamageJournalEntry = Engine.Model.DealDamageJournalEntry;
    using TurnTakerController = Engine.Controller.TurnTakerController;

    public class UIDealDamageAction : UIGameAction
    {
        /// <summary>
        /// Parent object under which new panels are created from DealDamagePanelPrefab.
        /// </summary>
        public GameObject DealDamagePanelParent;
        public GameObject DealDamagePanelPrefab;

        /// <summary>
        /// The first panel created while none was stored. It is handed to a new record whenever the
        /// dictionary is empty, and when its record is cleared it is only hidden, not destroyed.
        /// </summary>
        [NonSerialized]
        private UIDealDamagePanel _reuseDealDamagePanel;
        /// <summary>
        /// Open records, keyed by action InstanceIdentifier. A record is created on its first
        /// lookup and removed by ClearInfoForAction.
        /// </summary>
        [NonSerialized]
        private Dictionary<Guid, UIDealDamageInfo> DealDamageInfos = new Dictionary<Guid, UIDealDamageInfo>();

        /// <summary>
        /// Appends a modifier line to the damage action's record, creating the record if needed. If
        /// no header exists yet, one is built from the original source, amount, type and target, so
        /// a modifier that arrives first still gets a header. With a null modifierAction, the text
        /// is only stored for later printing. Otherwise: animated mode shows the modifier on the
        /// panel; a CancelAction prints the header plus all modifiers at once and then clears the
        /// record; any other action shows the pretend prompt.
        /// </summary>
        public IEnumerator AddModifier(DealDamageAction dealDamageAction, GameAction modifierAction, string text)
        {
            var info = GetInfoForAction(dealDamageAction);

            if (string.IsNullOrEmpty(info.InitiatesText) && dealDamageAction.DamageSource != null && dealDamageAction.OriginalTarget != null)
            {
                info.InitiatesText = string.Format("[000000][i]{0}[/i] initiates [b]{1}[/b] {2} damage to [i]{3}[/i].",
                    dealDamageAction.DamageSource.TitleOrName,
                    dealDamageAction.OriginalAmount,
                    dealDamageAction.OriginalDamageType,
                    dealDamageAction.OriginalTarget.Title);
            }

            info.ModifierStrings.Add(text);
            if (modifierAction != null)
            {
                info.ModifierActions.Add(modifierAction);

                if (GameConstants.AnimatedDealDamage)
                {
                    info.DealDamagePanel.Show();
                    yield return StartCoroutine(info.DealDamagePanel.DisplayModifier(modifierAction));
                }
                else if (modifierAction is Engine.Controller.CancelAction)
                {
                    string modifiers = string.Empty;
                    if (!string.IsNullOrEmpty(info.InitiatesText))
                    {
                        modifiers = info.InitiatesText + Environment.NewLine;
                    }

                    if (info.ModifierStrings.Count > 0)
                    {
                        // Each modifier is wrapped in braces, with the separator between items.
                        // For example, strings A and B become {A}, a newline, then {B}.
                        modifiers += "{" + info.ModifierStrings.ToArray()
                            .ToRecursiveString<string>(@"}" + Environment.NewLine + "{") + "}";
                    }

                    if (UIGameView.Instance != null)
                    {
                        // Prompt time scales with the number of modifiers: three modifiers stay up
                        // for three times PromptDuration.
                        yield return StartCoroutine(UIGameView.Instance.ShowPromptForDuration(modifiers, GameConstants.PromptDuration * info.ModifierStrings.Count));
                    }
                    // The record is dropped even when there is no game view to show the prompt.
                    ClearInfoForAction(dealDamageAction);

                }
                else
                {
                    UIGameView.Instance.ShowPrompt(GameConstants.PretendPromptText);
                }
            }
        }

        public void ClearModifiers()
        {
            this.DealDamageInfos.Clear();
        }

        /// <summary>
        /// Plays a sound named after the damage type. Damage whose card source is LookWhatIFound or
        /// SayCheese instead uses its own Damage- effect under the Guise path; in every other case
        /// the path stays null.
        /// </summary>
        public static void PlayDamageTypeSoundEffect(DealDamageAction action)
        {
            string identifier = action.DamageType.ToString();
            string path = null;

            if (action.CardSource != null && action.CardSource.Card != null)
            {
                if (action.CardSource.Card.Identifier == "LookWhatIFound")
                {
                    identifier = "Damage-LookWhatIFound";
                    path = "Guise";
                }
                else if (action.CardSource.Card.Identifier == "SayCheese")
                {
                    identifier = "Damage-SayCheese";
                    path = "Guise";
                }
            }

            EffectsHelper.PlayEffect(identifier, path);
        }

        public override bool ImplementsWillPerformAction
        {
            get { return true; }
        }

        /// <summary>
        /// Runs before the damage is dealt. It first hides the cards shown by the play-card view,
        /// then either configures the animated panel or stores the header text. The header is set
        /// to null when the source or the original target is missing, so later prompts leave it
        /// out.
        /// </summary>
        public override IEnumerator WillPerformAction()
        {
            var action = gameAction as DealDamageAction;
            var info = GetInfoForCurrentAction();

            UIPlayCardAction play = this.GetComponent<UIPlayCardAction>();
            play.HideAllAssociatedCards();

            if (GameConstants.AnimatedDealDamage)
            {
                info.DealDamagePanel.Show();
                yield return StartCoroutine(info.DealDamagePanel.ConfigureWithDealDamageAction(action));
            }
            // No longer animated
            else
            {
                // If the damage has a source and a target, show text.
                if (action.DamageSource != null && action.OriginalTarget != null)
                {
                    info.InitiatesText = string.Format("[000000][i]{0}[/i] initiates [b]{1}[/b] {2} damage to [i]{3}[/i].",
                        action.DamageSource.TitleOrName,
                        action.OriginalAmount,
                        action.OriginalDamageType,
                        action.OriginalTarget.Title);
                }
                else
                {
                    info.InitiatesText = null;
                }
            }

            yield return null;
        }

        public override bool ImplementsDidApplyActionChanges
        {
            get { return true; }
        }

        /// <summary>
        /// Runs after the damage resolves. When damage landed, it updates the HP view and the hero
        /// cutout, then plays the panel animation and any Guise effects. In text mode it then shows
        /// the outcome prompt. The record is cleared only when the action succeeded.
        /// </summary>
        public override IEnumerator DidApplyActionChanges()
        {
            var action = gameAction as DealDamageAction;
            var info = GetInfoForCurrentAction();

            // Hides any prompt left over from modifiers before the result is shown.
            UIGameView.Instance.HidePrompt();

            if (action.IsSuccessful)
            {
                if (action.DidDealDamage)
                {
                    // Update the card's HP view.
                    UICardView view = UIGameView.Instance.FindCardViewForCard(action.Target);
                    if (view != null)
                    {
                        view.UpdateHPView(true);
                    }

                    // Are we dealing with a hero character card?
                    if (UIGameView.Instance.characterPanels.ContainsKey(action.Target.Owner.Identifier) && action.Target.IsHeroCharacterCard)
                    {
                        UICharacterPanel characterPanel = UIGameView.Instance.characterPanels[action.Target.Owner.Identifier];
                        UICharacterCutout cutout = characterPanel.GetCutoutForCard(action.Target);
                        if (cutout != null)
                        {
                            yield return StartCoroutine(cutout.UpdateCutoutSpritesAsync());
                        }
                    }

                    // The panel animates only while it is still bound to this action and its
                    // target card was not destroyed in the meantime.
                    if (GameConstants.AnimatedDealDamage && action == info.DealDamagePanel.DealDamageAction && !info.DealDamagePanel.TargetCardWasDestroyed)
                    {
                        info.DealDamagePanel.Show();
                        yield return StartCoroutine(info.DealDamagePanel.ShowDamageAnimation());
                    }

                    // When GuiseCharacter is the source, at most one effect plays, checked in this
                    // order: target WagerMasterCharacter, then an amount of 9 or more, then a hit
                    // on a villain during its owner's turn. For example, 10 damage to a villain
                    // gives GuiseLargeDamage even if it is that card's first hit.
                    if (action.DamageSource != null && action.DamageSource.IsHeroCharacterCard && action.DamageSource.Card.Identifier == "GuiseCharacter")
                    {
                        string effect = null;
                        float duration = 1;

                        if (action.Target.Identifier == "WagerMasterCharacter")
                        {
                            effect = "GuiseWagerMasterDamage";
                            duration = 0.1f;
                        }
                        else if (action.Amount >= 9)
                        {
                            effect = "GuiseLargeDamage";
                            duration = 0.2f;
                        }
                        else if (action.Target.IsVillain && action.GameController.ActiveTurnTaker == action.DamageSource.Card.Owner)
                        {
                            IEnumerable<Engine.Model.DealDamageJournalEntry> damageEntries = action.GameController.Game.Journal.DealDamageEntriesThisTurn().Where(d => d.SourceCard == action.DamageSource.Card && d.TargetCard.IsVillain);
                            // The effect is chosen only if this turn's journal holds exactly one
                            // entry from this card to a villain; two or more entries select
                            // nothing.
                            if (damageEntries.Count() == 1)
                            {
                                effect = "GuiseDamage";
                                duration = 0.1f;
                            }
                        }

                        if (effect != null)
                        {
                            // The effect is started without waiting, so the result prompt below
                            // does not wait for it.
                            StartCoroutine(EffectsHelper.PlayGuiseEffect(effect, duration));
                        }
                    }
                }

                if (!GameConstants.AnimatedDealDamage)
                {
                    // There are three text outcomes. If damage landed and there is a source, the
                    // dealt line is printed. If there is a source and target but no damage landed,
                    // the header and modifiers are printed, plus a no-damage line when damage was
                    // allowed. Otherwise the prompt is hidden.
                    if (action.Amount > 0 && action.DamageSource != null)
                    {
                        string modifiers = string.Empty;
                        // The header is printed only when modifiers exist, so a plain hit prints
                        // just the dealt line.
                        if (info.ModifierStrings.Count > 0)
                        {
                            if (info.InitiatesText != null)
                            {
                                modifiers = info.InitiatesText + Environment.NewLine;
                            }

                            modifiers += "{" + info.ModifierStrings.ToArray()
                                .ToRecursiveString<string>(@"}" + Environment.NewLine + "{") + "}" + Environment.NewLine;
                        }
                        string output = string.Format("{0}[000000][i]{1}[/i] dealt [b]{2}[/b] {3} damage to [i]{4}[/i].[-]", modifiers, action.DamageSource.TitleOrName, action.Amount, action.DamageType, action.Target.Title);
                        PlayDamageTypeSoundEffect(action);
                        // The duration also counts the result line: two modifiers give three times
                        // PromptDuration.
                        yield return StartCoroutine(UIGameView.Instance.ShowPromptForDuration(output, GameConstants.PromptDuration * (info.ModifierStrings.Count + 1)));
                    }
                    else if (action.DamageSource != null && action.Target != null)
                    {
                        string modifiers = string.Empty;
                        if (!string.IsNullOrEmpty(info.InitiatesText))
                        {
                            modifiers = info.InitiatesText + Environment.NewLine;
                        }

                        if (info.ModifierStrings.Count > 0)
                        {
                            modifiers += "{" + info.ModifierStrings.ToArray()
                                        .ToRecursiveString<string>(@"}" + Environment.NewLine + "{") + "}";
                        }

                        string output = modifiers;
                        // Show the failure message only if damage is allowed
                        if (action.CanDealDamage)
                        {
                            output += Environment.NewLine + string.Format("[000000][i]{0}[/i] did not deal any damage to [i]{1}[/i].[-]", action.DamageSource.TitleOrName, action.Target.Title);
                        }
                        else
                        {
                            output += "[-]";
                        }
                        yield return StartCoroutine(UIGameView.Instance.ShowPromptForDuration(output, GameConstants.PromptDuration * (info.ModifierStrings.Count + 1)));
                    }
                    else
                    {
                        UIGameView.Instance.HidePrompt();
                    }
                }

                // The reusable panel is only hidden here; any other panel is also destroyed.
                ClearInfoForCurrentAction();
            }
        }

        /// <summary>
        /// Hides every open panel immediately and forgets all records.
        /// </summary>
        public void RemoveAllPanels()
        {
            foreach (var info in this.DealDamageInfos.Values)
            {
                info.DealDamagePanel.Hide(true);
            }

            this.ClearModifiers();
        }

        /// <summary>
        /// Only panels that are currently active are hidden temporarily.
        /// </summary>
        public void TemporarilyHideAllPanels()
        {
            foreach (var info in this.DealDamageInfos.Values)
            {
                if (info.DealDamagePanel.gameObject.activeSelf)
                {
                    info.DealDamagePanel.TemporarilyHide();
                }
            }
        }

        public void SkipAllPanels()
        {
            foreach (var info in this.DealDamageInfos.Values)
            {
                info.DealDamagePanel.Skip();
            }
        }

        /// <summary>
        /// Immediately hides only the panels that have requested to be hidden.
        /// </summary>
        public void HideAllPanelsIfRequested()
        {
            foreach (var info in this.DealDamageInfos.Values)
            {
                if (info.DealDamagePanel.HideRequested)
                {
                    info.DealDamagePanel.Hide(true);
                }
            }
        }

        private void ClearInfoForCurrentAction()
        {
            ClearInfoForAction(gameAction);
        }

        /// <summary>
        /// Relies on GetInfoForAction, so clearing an action with no record first creates a record
        /// and a panel, then removes them. The reusable panel is hidden with hideImmediately false
        /// and kept; any other panel is hidden immediately and then destroyed.
        /// </summary>
        private void ClearInfoForAction(GameAction action)
        {
            UIDealDamageInfo info = this.GetInfoForAction(action);

            bool hideImmediately = info.DealDamagePanel != this._reuseDealDamagePanel;
            info.DealDamagePanel.Hide(hideImmediately);
            this.DealDamageInfos.Remove(action.InstanceIdentifier);

            if (hideImmediately)
            {
                UnityEngine.Object.Destroy(info.DealDamagePanel.gameObject);
                info.DealDamagePanel = null;
            }
        }

        /// <summary>
        /// Returns the action's record, creating it on first use. A fresh panel is made whenever
        /// other records are open or no reusable panel exists yet. Each fresh panel gets a depth
        /// offset of 10 per open record, so the third concurrent record gets offset 20. Otherwise
        /// the reusable panel is handed out.
        /// </summary>
        private UIDealDamageInfo GetInfoForAction(GameAction action)
        {
            UIDealDamageInfo info;

            Guid key = action.InstanceIdentifier;
            if (DealDamageInfos.ContainsKey(key))
            {
                info = DealDamageInfos[key];
            }
            else
            {
                info = new UIDealDamageInfo();

                if (this.DealDamageInfos.Count > 0 || this._reuseDealDamagePanel == null)
                {
                    GameObject panel = NGUITools.AddChild(this.DealDamagePanelParent, DealDamagePanelPrefab);
                    info.DealDamagePanel = panel.GetComponent<UIDealDamagePanel>();
                    info.DealDamagePanel.ApplyDepthOffset(this.DealDamageInfos.Count * 10);

                    // The first panel made while none is stored becomes the reusable one.
                    if (this._reuseDealDamagePanel == null)
                    {
                        this._reuseDealDamagePanel = info.DealDamagePanel;
                    }
                }
                else
                {
                    info.DealDamagePanel = this._reuseDealDamagePanel;
                }

                DealDamageInfos[key] = info;
            }

            return info;
        }

        private UIDealDamageInfo GetInfoForCurrentAction()
        {
            UIDealDamageInfo info = GetInfoForAction(gameAction);
            return info;
        }
        /// <summary>
        /// Per-damage state: the panel, the header line, modifier texts in arrival order, and the
        /// non-null actions that supplied them.
        /// </summary>
        class UIDealDamageInfo
        {
            public UIDealDamagePanel DealDamagePanel;
            public string InitiatesText;
            public List<string> ModifierStrings = new List<string>();
            public List<GameAction> ModifierActions = new List<GameAction>();
        }
    }
}
