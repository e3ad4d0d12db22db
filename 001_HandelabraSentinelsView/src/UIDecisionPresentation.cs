/*
 * Turns one engine decision into everything a screen needs to show it: the question, button labels
 * and colors, selectable cards or powers, hint texts, and how the player is expected to interact.
 * The constructor branches first on the decision's concrete type and then on its SelectionType,
 * and ends by turning a Window style into Natural when ShouldShowDecisionWindow says so.
 * Multiplayer state read through MultiplayerManager decides the action labels and whether drag or
 * tap interactions are offered. The restriction methods narrow the choices afterwards.
 * UpdatePresentationText rebuilds the texts by constructing a fresh instance from the same
 * decision.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// How a decision will be presented.
    public enum DecisionPresentationStyle
    {
        /// The decision will show in a modal dialog.
        Window,
        /// The decision will show in the list of current decisions on the right side of the screen.
        List,
        /// The decision will show in the stance selection dialog.
        Stance,
        /// The decision may be handled by interacting with the UI in natural ways.
        /// For example, SelectCardsDecisions like discard have a drag/drop interface, SelectCardDecisions require clicking on the card, etc.
        /// Unnatural ways of presenting a decision might include the damage types, number, phases dialogs.
        Natural,
        /// The decision will show in a picture dialog for selecting a high five partner.
        GiveHighFiveDialog,
        /// The decision will show in a picture dialog for selecting damage type.
        DamageTypeDialog,
        /// The decision will show in a yes/no dialog.
        YesNoDialog,
        /// The decision will show in a hands up, yell woo dialog.
        HandsUpYellWooDialog
    }

    /// Describes the types of user interaction with the decision.
    public enum DecisionPresentationInteraction
    {
        /// Single tap on a card to make the decision.
        SingleTapCard,
        /// Single tap on the action button to make the decision.
        SingleTapButton,
        /// Double tap on a card to make the decision.
        DoubleTapCard,
        /// Select a card and then confirm the decision.
        SelectAndConfirm,
        /// Drag a card and drop it in the correct place or somewhere unique.
        DragDrop
    }

    /// <summary>
    /// Holds the presentation of one decision. Almost all state is computed once in the constructor
    /// and exposed through properties with private setters. The exceptions are PresentationStyle,
    /// which has a public setter, and the tutorial restrictions, which the restrict methods change
    /// later.
    /// </summary>
    public class UIDecisionPresentation
    {
        /// <summary>
        /// Builds the presentation for decision; decisionGroup is only stored. The decision must
        /// not be null, since its HeroTurnTakerController is read at once. Fields are set in a
        /// fixed order: defaults first, then one type branch overrides them, then the final Window
        /// check. A branch therefore only assigns what differs from the defaults.
        /// </summary>
        public UIDecisionPresentation(IDecision decision, IEnumerable<IDecision> decisionGroup)
        {
            // Decision must be assigned before the first GetActionString or CanUseNaturalDecision
            // call, because both read this.Decision.HeroTurnTakerController. If this line moved
            // below them, those helpers would see a null Decision and throw.
            Decision = decision;
            DecisionGroup = decisionGroup;

            // Created before any branch runs, because the natural-interaction hints below all pass
            // through this localizer's Translate.
            _actionHintLocalizer = new LocalizerHelper("ActionHint");

            // Null when the decision does not belong to a single hero. Every hero-specific text
            // below checks for null before it puts pn into a sentence as a real name.
            HeroTurnTakerController heroController = decision.HeroTurnTakerController;
            // Stays null unless a hero controller exists. Branches compare it with heroController
            // or decision.HeroTurnTakerController to tell whether the deciding hero is the one
            // whose turn it is.
            TurnTakerController activeTurnTakerController = null;

            // Title puts Address in front of Question. With a hero named N it becomes "N, ", so
            // Title reads "N, Select a Card". Branches that want the question to stand alone reset
            // it to empty.
            Address = string.Empty;
            // Fallback subject when no hero owns the decision, so voting strings such as "Vote for
            // what {0} should do" still read as a sentence.
            string pn = "a hero";
            // The verb forms are kept apart from pn so that a plural hero deck can switch every
            // later sentence to "are" and "do" in one place.
            string isOrAre = "is";
            string doOrDoes = "does";
            if(heroController != null)
            {
                pn = heroController.Name;
                Address = pn + ", ";
                activeTurnTakerController = heroController.GameController.ActiveTurnTakerController;
                // Generic waiting message for other players. The type branches below replace it
                // with a more specific one when they know what the hero is choosing.
                TextForOtherPlayers = string.Format("{0} {1} making a decision...", pn, isOrAre);
                // A deck definition marked plural switches the verbs, so later texts read "N are
                // selecting..." instead of "N is selecting...". The not-enough-cards and
                // not-enough-tokens yes/no cases read "N do not have..." instead of "does".
                if (heroController.TurnTaker.DeckDefinition.IsPlural)
                {
                    isOrAre = "are";
                    doOrDoes = "do";
                }
            }

            // Skipping is offered exactly when the engine marks the decision optional. The natural
            // discard path reads AllowSkip to choose between its hint texts.
            AllowSkip = decision.IsOptional;
            // Default label. The SelectTarget case and the repeated-discard path replace it with
            // their own wording.
            SkipText = "Skip";

            AllowAutoDecide = decision.AllowAutoDecide;
            // Default label for the automatic choice. It is only stored; nothing below changes it.
            AutoDecideText = "Choose for me";

            // The newline splits the label onto two lines. In a multiplayer room GetActionString
            // may replace the whole label with "Suggest" or "Vote". Several card selection types
            // overwrite it with their own verb, through the same helper.
            FullCardPrimaryAction = GetActionString("Select\nCard");

            // Stays null unless a branch writes a voting prompt for this decision type.
            TextForVotingPlayers = null;

            // First associated card, if any. The MoveCardDecision branch overwrites it
            // unconditionally, while the location and yes/no branches only fill it when it is
            // still null.
            if (decision.AssociatedCards != null)
                this.RelatedCard = decision.AssociatedCards.FirstOrDefault();

            // The branches form one if/else chain. The first type test that matches decides the
            // whole presentation, and any later branch that would also match is never reached.
            if (decision is MoveCardDecision)
            {
                var moveDecision = decision as MoveCardDecision;
                // Destinations appear as a list of buttons beside the question rather than as a
                // card dialog.
                this.PresentationStyle = DecisionPresentationStyle.List;
                this.Question = "Where do you want to move " + moveDecision.CardToMove.Title + "?";
                // Titles keep the order of PossibleDestinations, so button i stands for
                // destination i. FriendlyLocationName turns a deck destination into "Top of Deck"
                // or "Bottom of Deck" according to ToBottom.
                this.ButtonTitles = moveDecision.PossibleDestinations.Select(d => FriendlyLocationName(d.Location, d.ToBottom)).ToList().AsReadOnly();
                // The card being moved is the one to highlight, whatever the associated cards
                // were.
                this.RelatedCard = moveDecision.CardToMove;
                if (heroController != null)
                {
                    // Example: hero N moving card C gives "N is deciding where to move C..."; a
                    // plural deck reads "are".
                    this.TextForOtherPlayers = string.Format("{0} {1} deciding where to move {2}...", pn, isOrAre, moveDecision.CardToMove.Title);
                    this.TextForVotingPlayers = string.Format("Vote for where to move {0}", moveDecision.CardToMove.Title);
                }
            }
            else if (decision is SelectLocationDecision)
            {
                var selectLocationDecision = decision as SelectLocationDecision;
                this.PresentationStyle = DecisionPresentationStyle.List;
                // Falls back to the card behind the decision when no associated card was given, so
                // the list still has a card to point at.
                if(this.RelatedCard == null)
                    this.RelatedCard = selectLocationDecision.CardSource.Card;
                // Noun used in every question and message of this branch. It becomes "deck" only
                // when all choices are decks or sub-decks.
                string locationTerm = "location";
                // Materialized once, so the All test and both Select calls see the same sequence
                // in the same order.
                List<LocationChoice> choices = selectLocationDecision.Choices.ToList();
                // All returns true on an empty list. With no choices the branch therefore still
                // takes the deck wording and produces empty title and color lists.
                if(choices.All(d => d.Location.IsDeck || d.Location.IsSubDeck))
                {
                    locationTerm = "deck";
                    // A sub-deck is labeled by its own sub-deck name; a whole deck is labeled by
                    // its owner's name.
                    this.ButtonTitles = choices.Select(d =>
                            d.Location.IsSubDeck ? d.Location.SubDeckName :
                                d.Location.OwnerName
                            ).ToList().AsReadOnly();
                    // Each button takes the owning turn taker's background color, parsed from hex,
                    // or the shared default when no color is set. ButtonColors is only filled in
                    // the deck case; for mixed locations it stays null.
                    this.ButtonColors = choices.Select(d => d.Location.OwnerTurnTaker.BackgroundColor != null ? HexColor.HexToRGB(d.Location.OwnerTurnTaker.BackgroundColor) : GameConstants.DecisionListDefaultButtonColor).ToList().AsReadOnly();
                }
                else
                {
                    // Mixed locations use the same readable names as move destinations, and
                    // ToBottom feeds the Top or Bottom of Deck wording.
                    this.ButtonTitles = choices.Select(d =>
                                FriendlyLocationName(d.Location, d.ToBottom)
                            ).ToList().AsReadOnly();
                }
                // The generic question comes first. The switch only replaces it for the selection
                // types it knows; the default case keeps it and logs a warning.
                this.Question = string.Format("Select a {0}", locationTerm);
                switch (decision.SelectionType)
                {
                    case SelectionType.DiscardFromDeck:
                        // Each known type swaps in a question that says what happens to the chosen
                        // location, using the same noun.
                        this.Question = string.Format("Select a {0} whose top card will be discarded", locationTerm);
                        break;
                    case SelectionType.RevealCardsFromDeck:
                        this.Question = string.Format("Select a {0} from which to reveal cards", locationTerm);
                        break;
                    case SelectionType.SearchLocation:
                        this.Question = string.Format("Select a {0} to search", locationTerm);
                        break;
                    default:
                        // Unknown selection types still produce a usable question, so this is
                        // logged as a warning rather than an error.
                        UnityEngine.Debug.LogWarning("Unhandled SelectLocationDecision selection type: " + decision.SelectionType);
                        break;
                }
                // The texts for other and voting players name the hero, so they are only written
                // when a hero owns the decision.
                if(heroController != null)
                {
                    // Example: hero N choosing among decks gives "N is selecting a deck..." and
                    // "vote for which deck" before the switch narrows them.
                    this.TextForOtherPlayers = string.Format("{0} {1} selecting a {2}...", pn, isOrAre, locationTerm);
                    this.TextForVotingPlayers = string.Format("vote for which {0}", locationTerm);
                    switch (decision.SelectionType)
                    {
                        case SelectionType.DiscardFromDeck:
                            this.TextForOtherPlayers = string.Format("{0} {1} selecting a {2} whose top card will be discarded...", pn, isOrAre, locationTerm);
                            this.TextForVotingPlayers = string.Format("vote for which {0} whose top card will be discarded", locationTerm);
                            break;
                        case SelectionType.RevealCardsFromDeck:
                            this.TextForOtherPlayers = string.Format("{0} {1} selecting a {2} from which to reveal cards...", pn, isOrAre, locationTerm);
                            this.TextForVotingPlayers = string.Format("vote for which {0} from which to reveal cards", locationTerm);
                            break;
                        case SelectionType.SearchLocation:
                            this.TextForOtherPlayers = string.Format("{0} {1} selecting a {2} to search...", pn, isOrAre, locationTerm);
                            this.TextForVotingPlayers = string.Format("vote for which {0} to search", locationTerm);
                            break;
                        default:
                            break;
                    }
                }
            }
            //This decision is asking for a Card that will be used in a subsequent action.
            else if (decision is SelectCardDecision)
            {
                // Cast once; the is test above guarantees that the as cast is not null.
                var selectCardDecision = decision as SelectCardDecision;
                // Choices is materialized once, so the count test, the titles and CardChoices all
                // come from the same snapshot.
                List<Card> selectableCards = selectCardDecision.Choices.ToList();
                // With no selectable cards the branch only logs an error. Question and CardChoices
                // stay null, and PresentationStyle keeps its default, Window.
                if (selectableCards.Count() > 0)
                {
                    this.Question = "Select a Card";
                    // Defaults for every card selection type: select, then confirm in a window,
                    // with one button title per card and the same cards in CardChoices. Cases only
                    // override what differs, such as the natural drag cases.
                    this.Interaction = DecisionPresentationInteraction.SelectAndConfirm;
                    this.PresentationStyle = DecisionPresentationStyle.Window;
                    this.ButtonTitles = selectableCards.Select(c => c.Title).ToList().AsReadOnly();
                    // CardChoices is the list that ShouldShowDecisionWindow and RestrictChoices
                    // read later.
                    this.CardChoices = selectableCards.AsReadOnly();
                    // a/first card to select, second card to select, third card to select...
                    string countSuffix = "a";
                    // With a sequence index the article becomes "the " plus the index's ordinal
                    // form. "Select a card" then turns into "Select the <ordinal> card" for the
                    // later picks of a sequence.
                    if (selectCardDecision.SequenceIndex.HasValue)
                    {
                        countSuffix = "the " + selectCardDecision.SequenceIndex.Value.ToOrdinalString();
                    }
                    // Only the highest-hp and lowest-hp cases fill this. It stays empty for rank
                    // 1, so the question reads "the highest hp" rather than naming a first rank.
                    string filter = string.Empty;
                    // Both descriptions stay null unless a case sets them. After the switch, a
                    // non-null value replaces TextForOtherPlayers or TextForVotingPlayers, so null
                    // means keep whatever was already there.
                    string theirDecisionOtherDescription = null;
                    string itsDecisionVotingDescription = null;
                    switch (selectCardDecision.SelectionType)
                    {
                        // An AmbiguousDecision orders several simultaneous effects. The
                        // secondary type says what kind of effect is being ordered.
                        case SelectionType.AmbiguousDecision:
                            // Each known secondary type gets its own wording. Any other secondary
                            // type falls through to the generic "take effect first" question.
                            if (selectCardDecision.SecondarySelectionType == SelectionType.DestroyCard)
                            {
                                this.Question = "Which card should be destroyed first?";
                                theirDecisionOtherDescription = "deciding which card should be destroyed first";
                                itsDecisionVotingDescription = "which card should be destroyed first";
                            }
                            else if (selectCardDecision.SecondarySelectionType == SelectionType.RedirectDamage)
                            {
                                this.Question = "Which should redirect damage first?";
                                theirDecisionOtherDescription = "deciding which card should redirect damage first";
                                itsDecisionVotingDescription = "which card should redirect damage first";
                            }
                            else if (selectCardDecision.SecondarySelectionType == SelectionType.ModifyDamageAmount)
                            {
                                this.Question = "Which should modify damage amount first?";
                                theirDecisionOtherDescription = "deciding which card should modify damage amount first";
                                itsDecisionVotingDescription = "which should modify damage amount first";
                            }
                            else if (selectCardDecision.SecondarySelectionType == SelectionType.DamageType)
                            {
                                this.Question = "Which should change damage type first?";
                                theirDecisionOtherDescription = "deciding which card should change damage type first";
                                itsDecisionVotingDescription = "which should change damage type first";
                            }
                            else if (selectCardDecision.SecondarySelectionType == SelectionType.EnneadAnkhEffect ||
                                selectCardDecision.SecondarySelectionType == SelectionType.EnneadElementsEffect ||
                                selectCardDecision.SecondarySelectionType == SelectionType.EnneadSunEffect)
                            {
                                // The icon glyph is wrapped in a color tag and its closing tag, so
                                // it renders in that color inside the question.
                                string effectIcon = "[FFFFFF]";
                                // Three icon effects share one template and differ only in the
                                // special character appended from UICardViewFactory.
                                if (selectCardDecision.SecondarySelectionType == SelectionType.EnneadAnkhEffect)
                                {
                                    effectIcon += char.ConvertFromUtf32(UICardViewFactory.AnkhIconSpecialCharacter);
                                }
                                else if (selectCardDecision.SecondarySelectionType == SelectionType.EnneadElementsEffect)
                                {
                                    effectIcon += char.ConvertFromUtf32(UICardViewFactory.ElementsIconSpecialCharacter);
                                }
                                else
                                {
                                    effectIcon += char.ConvertFromUtf32(UICardViewFactory.SunIconSpecialCharacter);
                                }
                                effectIcon += "[-]";
                                this.Question = "Which " + effectIcon + " effect should go first?";
                                theirDecisionOtherDescription = "deciding which card should take effect first";
                                itsDecisionVotingDescription = "which " + effectIcon + " effect should go first";
                            }
                            else
                            {
                                this.Question = "Which card should take effect first?";
                                theirDecisionOtherDescription = "deciding which card should take effect first";
                                itsDecisionVotingDescription = "which card should take effect first";
                            }
                            break;
                        case SelectionType.ActivateAbility:
                            // Same tag-wrapped glyph pattern as the icon effects, with the glyph
                            // taken from a fixed code point.
                            string activatesGraphic = "[FFFFFF]" + char.ConvertFromUtf32(165) + "[-]";
                            this.Question = string.Format("Select {0} card with a {1} ability to activate", countSuffix, activatesGraphic);
                            theirDecisionOtherDescription = string.Format("selecting {0} card with a {1} ability to activate", countSuffix, activatesGraphic);
                            // Arguments are placed by index: {2} inserts the glyph and {1} the
                            // hero name, even though they appear in the opposite order in the
                            // argument list.
                            itsDecisionVotingDescription = string.Format("{0} card with a {2} ability for {1} to activate", countSuffix, pn, activatesGraphic);
                            break;
                        case SelectionType.CardToDealDamage:
                            this.Question = string.Format("Select {0} card to deal damage", countSuffix);
                            theirDecisionOtherDescription = string.Format("selecting {0} card to deal damage", countSuffix);
                            // The voting wording names the hero through pn. Once the prefix is
                            // added after the switch it reads, for instance, "Vote for a card for
                            // N to select to deal damage".
                            itsDecisionVotingDescription = string.Format("{0} card for {1} to select to deal damage", countSuffix, pn);
                            break;
                        case SelectionType.CharacterCard:
                            this.Question = string.Format("Select {0} hero", countSuffix);
                            theirDecisionOtherDescription = string.Format("selecting {0} hero", countSuffix);
                            itsDecisionVotingDescription = string.Format("{0} hero for {1} to select", countSuffix, pn);
                            break;
                        case SelectionType.DealDamage:
                            this.Question = string.Format("Select {0} card to deal damage", countSuffix);
                            theirDecisionOtherDescription = string.Format("selecting {0} card to deal damage", countSuffix);
                            itsDecisionVotingDescription = string.Format("{0} card to deal damage", countSuffix);
                            break;
                        case SelectionType.DealDamageAllMagicNumber:
                            // The damage value's icon is shown inline, using the same
                            // colored-glyph pattern.
                            string damageGraphic = "[FFFFFF]"+char.ConvertFromUtf32(UICardViewFactory.MagicNumberIconSpecialCharacter)+"[-]";
                            this.Question = "select the card whose "+damageGraphic+" damage will be dealt to each target";
                            theirDecisionOtherDescription = "selecting the card whose "+damageGraphic+" damage will be dealt to each target";
                            itsDecisionVotingDescription = "which card's "+damageGraphic+" damage will be dealt to each target";
                            break;
                        case SelectionType.DealDamageSelf:
                            this.Question = "Select " + countSuffix + " target to deal itself damage";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " target to deal itself damage";
                            itsDecisionVotingDescription = string.Format("{0} target to deal itself damage", countSuffix);
                            break;
                        case SelectionType.DestroyCard:
                            // Destroy uses its own verb for both the question and the full-card
                            // button. The button is still subject to the multiplayer override in
                            // GetActionString.
                            this.Question = "Destroy " + countSuffix + " Card";
                            this.FullCardPrimaryAction = GetActionString("Destroy\nCard");
                            theirDecisionOtherDescription = "destroying " + countSuffix + " card";
                            itsDecisionVotingDescription = string.Format("{0} card for {1} to destroy", countSuffix, pn);
                            break;
                        // Four discard types share one case; only the trailing note differs
                        // between them.
                        case SelectionType.DiscardCard:
                        case SelectionType.DiscardCardsToNoEffect:
                        case SelectionType.DiscardCardsNoRedirect:
                        case SelectionType.DiscardCardToRedirectToCardSource:
                            // Stays empty for plain DiscardCard, so the texts read "Discard a
                            // card" with nothing after it.
                            string discardEffectNote = string.Empty;
                            if(decision.SelectionType == SelectionType.DiscardCardsNoRedirect || decision.SelectionType == SelectionType.DiscardCardsToNoEffect)
                            {
                                discardEffectNote = " to no effect";
                            }
                            else if(decision.SelectionType == SelectionType.DiscardCardToRedirectToCardSource)
                            {
                                // Names the card that would receive the redirected damage, e.g.
                                // "Discard a card to redirect damage to C". This type reads
                                // CardSource.Card.
                                discardEffectNote = " to redirect damage to " + selectCardDecision.CardSource.Card.Title;
                            }
                            this.Question = string.Format("Discard {0} card{1}", countSuffix, discardEffectNote);
                            this.FullCardPrimaryAction = GetActionString("Discard\nCard");
                            theirDecisionOtherDescription = string.Format("discarding {0} card{1}", countSuffix, discardEffectNote);
                            itsDecisionVotingDescription = string.Format("{0} card for {1} to discard{2}", countSuffix, pn, discardEffectNote);
                            // Drag-to-trash is only considered when natural interaction is allowed
                            // and the deciding hero is the active turn taker. When no hero owns
                            // the decision, both sides of the comparison are null and compare
                            // equal, so the inner check decides.
                            if(this.CanUseNaturalDecision() && heroController == activeTurnTakerController)
                            {
                                // Every choice must be in a hand, and the effect must come from
                                // this hero's own card. Otherwise the window fallback below runs.
                                if(selectableCards.All(c => c.Location.Name == LocationName.Hand) && selectCardDecision.CardSource != null && selectCardDecision.CardSource.TurnTakerController == heroController)
                                {
                                    this.PresentationStyle = DecisionPresentationStyle.Natural;
                                    this.Interaction = DecisionPresentationInteraction.DragDrop;
                                    this.ActionHintText = _actionHintLocalizer.Translate("Drag a card to the trash to discard it.");
                                    // An optional discard needs a hint that tells the player how
                                    // to stop without discarding.
                                    if(this.AllowSkip)
                                    {
                                        // A sequence index means a run of repeated discards: the
                                        // hint shows progress and Skip is relabeled "stop".
                                        // Example: SequenceIndex 3 shows "Discarded so far: 2",
                                        // because the picks before the current one are already
                                        // done.
                                        if(selectCardDecision.SequenceIndex.HasValue)
                                        {
                                            this.ActionHintText = _actionHintLocalizer.Translate("Drag cards to the trash to discard.");
                                            // The pieces are translated separately and joined with
                                            // spaces, so each fragment is its own localizer entry.
                                            this.ActionHintText += " " + _actionHintLocalizer.Translate("Press stop when done.");
                                            this.ActionHintText += " " + _actionHintLocalizer.Translate("Discarded so far:");
                                            this.ActionHintText += " " + (selectCardDecision.SequenceIndex.Value - 1);
                                            this.SkipText = "stop";
                                        }
                                        else
                                        {
                                            this.ActionHintText = _actionHintLocalizer.Translate("Drag a card to the trash to discard it or press Skip above.");
                                        }
                                    }

                                    // Leaving the case here keeps the Natural style; otherwise
                                    // execution would reach the Window assignment below.
                                    break;
                                }
                            }
                            // Reached when natural dragging does not apply, so the discard is
                            // chosen in a window instead.
                            this.PresentationStyle = DecisionPresentationStyle.Window;
                            break;
                        case SelectionType.FlipCardFaceDown:
                            this.Question = "Select " + countSuffix + " card to flip face-down";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " card to flip face-down";
                            itsDecisionVotingDescription = string.Format("{0} card for {1} to flip face-down", countSuffix, pn);
                            break;
                        case SelectionType.FlipCardFaceUp:
                            this.Question = "Select " + countSuffix + " card to flip face-up";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " card to flip face-up";
                            itsDecisionVotingDescription = string.Format("{0} card for {1} to flip face-up", countSuffix, pn);
                            break;
                        case SelectionType.GainHP:
                            this.Question = "Select " + countSuffix + " target to gain hp";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " target to gain hp";
                            itsDecisionVotingDescription = string.Format("{0} target to gain hp", countSuffix);
                            break;
                        case SelectionType.GainHPAndUsePower:
                            this.Question = string.Format("Select {0} hero to regain hp and use a power", countSuffix);
                            theirDecisionOtherDescription = string.Format("selecting {0} hero to regain hp and use a power", countSuffix);
                            itsDecisionVotingDescription = string.Format("{0} hero to regain hp and use a power", countSuffix);
                            break;
                        case SelectionType.HeroToDealDamage:
                            this.Question = string.Format("Select {0} hero to deal damage", countSuffix);
                            theirDecisionOtherDescription = string.Format("selecting {0} hero to deal damage", countSuffix);
                            itsDecisionVotingDescription = string.Format("{0} hero for {1} to select to deal damage", countSuffix, pn);
                            break;
                        // The rank only affects the wording when it is above 1. A missing or first
                        // rank leaves the filter empty.
                        case SelectionType.HighestHP:
                            if (selectCardDecision.SelectionTypeOrdinal.HasValue)
                            {
                                if (selectCardDecision.SelectionTypeOrdinal.Value > 1)
                                {
                                    // Example: SelectionTypeOrdinal 2 sets the filter to the
                                    // ordinal form of 2 plus a space, so the question reads "the
                                    // <ordinal of 2> highest hp".
                                    filter = selectCardDecision.SelectionTypeOrdinal.Value.ToOrdinalString() + " ";
                                }
                            }
                            this.Question = "Which target is considered to have the " + filter + "highest hp?";
                            theirDecisionOtherDescription = "deciding which target is considered to have the " + filter + "highest hp";
                            itsDecisionVotingDescription = "which target is considered to have the " + filter + "highest hp";
                            break;
                        case SelectionType.IncreaseDamage:
                            this.Question = string.Format("Select {0} hero to increase their next damage", countSuffix);
                            theirDecisionOtherDescription = string.Format("selecting {0} hero to increase their next damage", countSuffix);
                            itsDecisionVotingDescription = string.Format("{0} hero for {1} to select to increase their next damage", countSuffix, pn);
                            break;
                        case SelectionType.LowestHP:
                            if (selectCardDecision.SelectionTypeOrdinal.HasValue)
                            {
                                if (selectCardDecision.SelectionTypeOrdinal.Value > 1)
                                {
                                    filter = selectCardDecision.SelectionTypeOrdinal.Value.ToOrdinalString() + " ";
                                }
                            }
                            this.Question = "Which target is considered to have the " + filter + "lowest hp?";
                            theirDecisionOtherDescription = "deciding which target is considered to have the " + filter + " lowest hp";
                            itsDecisionVotingDescription = "which target is considered to have the " + filter + "lowest hp";
                            break;
                        case SelectionType.MoveCardToPlayArea:
                            this.Question = "Select " + countSuffix + " target to enter play";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " target to enter play";
                            itsDecisionVotingDescription = string.Format("{0} target to enter play", countSuffix);
                            break;
                        case SelectionType.MoveCard:
                            this.Question = "Select " + countSuffix + " card to move";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " card to move";
                            itsDecisionVotingDescription = string.Format("{0} card for {1} to move", countSuffix, pn);
                            break;
                        case SelectionType.MoveCardAboveCard:
                            this.Question = "Select " + countSuffix + " card to move above";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " card to move above";
                            itsDecisionVotingDescription = string.Format("{0} card to move above", countSuffix);
                            break;
                        case SelectionType.MoveCardBelowCard:
                            this.Question = "Select " + countSuffix + " card to move below";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " card to move below";
                            itsDecisionVotingDescription = string.Format("{0} card to move below", countSuffix);
                            break;
                        case SelectionType.MoveCardNextToCard:
                            this.Question = "Select " + countSuffix + " card to move next to";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " card to move next to";
                            itsDecisionVotingDescription = string.Format("{0} card to move next to", countSuffix);
                            break;
                        case SelectionType.MoveCardToUnderCard:
                            this.Question = "Select " + countSuffix + " card to move under";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " card to move under";
                            itsDecisionVotingDescription = string.Format("{0} card to move under", countSuffix);
                            break;
                        case SelectionType.MoveCardOnDeck:
                            // Without an ordinal, the plain "on top of the deck" wording is used
                            // with the count article.
                            if (selectCardDecision.SelectionTypeOrdinal.HasValue)
                            {
                                // The ordinal is counted from zero here, so adding 1 gives a
                                // position from the top. An ordinal of 0 becomes 1, the very top;
                                // an ordinal of 2 becomes 3, worded with the ordinal form of 3
                                // from the top.
                                int cardPosition = selectCardDecision.SelectionTypeOrdinal.Value + 1;
                                if(cardPosition == 1)
                                {
                                    this.Question = "Select card to put on the very top of the deck";
                                    theirDecisionOtherDescription = "selecting the card to put on the very top of the deck";
                                    itsDecisionVotingDescription = "which card to put on the very top of the deck";
                                }
                                else
                                {
                                    this.Question = "Select card to put " + cardPosition.ToOrdinalString() + " from the top of the deck";
                                    theirDecisionOtherDescription = "selecting the card to put " + cardPosition.ToOrdinalString() + " from the top of the deck";
                                    itsDecisionVotingDescription = "which card to put " + cardPosition.ToOrdinalString() + " from the top of the deck";
                                }
                            }
                            else
                            {
                                this.Question = "Select " + countSuffix + " card to put on top of the deck";
                                theirDecisionOtherDescription = "selecting " + countSuffix + " card to put on top of the deck";
                                itsDecisionVotingDescription = string.Format("{0} card to put on top of the deck", countSuffix);
                            }
                            break;
                        case SelectionType.MoveCardOnBottomOfDeck:
                            this.Question = "Select " + countSuffix + " card to put on the very bottom of the deck";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " card to put on the very bottom of the deck";
                            itsDecisionVotingDescription = string.Format("{0} card to put on on the very bottom of the deck", countSuffix);
                            break;
                        case SelectionType.MoveCardToHand:
                        case SelectionType.MoveCardToHandFromTrash:
                            this.Question = "Select " + countSuffix + " card to put in hand";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " card to put in hand";
                            itsDecisionVotingDescription = string.Format("{0} card for {1} to put in hand", countSuffix, pn);
                            // Copies are only combined when every choice sits in this hero's deck;
                            // cards from other places stay separate.
                            if (heroController != null && selectableCards.All(c => c.Location == heroController.TurnTaker.Deck))
                            {
                                // Requests that identical copies be shown together. The grouping
                                // itself is done by whatever reads this flag.
                                CombineMultipleCardCopies = true;
                            }
                            break;
                        case SelectionType.MoveCardToTrash:
                            this.Question = "Select " + countSuffix + " card to move";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " card to move";
                            itsDecisionVotingDescription = string.Format("{0} card for {1} to move", countSuffix, pn);
                            break;
                        case SelectionType.MoveCardToTrashFromPlay:
                            this.Question = "Select " + countSuffix + " card to put in the trash";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " card to put in the trash";
                            itsDecisionVotingDescription = string.Format("{0} card for {1} to put in the trash", countSuffix, pn);
                            break;
                        case SelectionType.PlayDrawOrDiscard:
                            this.Question = "Select " + countSuffix + " card to play, draw, or discard";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " card to play, draw, or discard";
                            itsDecisionVotingDescription = string.Format("{0} card for {1} to play, draw, or discard", countSuffix, pn);
                            break;
                        case SelectionType.PutIntoPlay:
                            this.Question = "Put " + countSuffix + " card into play";
                            this.FullCardPrimaryAction = GetActionString("Put into\nplay");
                            theirDecisionOtherDescription = "selecting " + countSuffix + " card to put into play";
                            itsDecisionVotingDescription = string.Format("{0} card for {1} to put into play", countSuffix, pn);
                            // Drag-up-to-put-into-play needs every choice in this hero's hand and
                            // this hero as the active turn taker. The active check sits inside the
                            // lambda but gives the same result for every card.
                            if(this.CanUseNaturalDecision() && heroController != null && selectableCards.All(c => c.Location == heroController.HeroTurnTaker.Hand && activeTurnTakerController == heroController))
                            { 
                                this.ActionHintText = _actionHintLocalizer.Translate("Drag a card up to put it into play.");
                                this.PresentationStyle = DecisionPresentationStyle.Natural;
                                this.Interaction = DecisionPresentationInteraction.DragDrop;
                            } 
                            else 
                            {
                                // Outside the hand-drag case, the choice goes to a window with
                                // identical copies combined.
                                this.PresentationStyle = DecisionPresentationStyle.Window;
                                this.CombineMultipleCardCopies = true;
                            }

                            break;
                        case SelectionType.PlayCard:
                            this.Question = "Play " + countSuffix + " card";
                            this.FullCardPrimaryAction = GetActionString("Play\ncard");
                            theirDecisionOtherDescription = "choosing " + countSuffix + " card to play";
                            itsDecisionVotingDescription = string.Format("{0} card for {1} to play", countSuffix, pn);
                            if(this.CanUseNaturalDecision() && heroController != null && selectableCards.All(c => c.Location == heroController.HeroTurnTaker.Hand && activeTurnTakerController == heroController))
                            {
                                this.ActionHintText = _actionHintLocalizer.Translate("Drag a card up to play it.");
                                this.PresentationStyle = DecisionPresentationStyle.Natural;
                                this.Interaction = DecisionPresentationInteraction.DragDrop;
                                // In tutorial mode, during round 1 and with one specific
                                // identifier as the active turn taker, the hint is replaced by a
                                // scripted instruction for that tutorial step.
                                if (UIGameView.Instance.IsTutorialMode && UIGameView.Instance.GameController.Game.Round == 1 && UIGameView.Instance.GameController.ActiveTurnTaker.Identifier == "Legacy") {
                                    this.ActionHintText = _actionHintLocalizer.Translate("Double tap on Back-Fist Strike.");
                                }
                            } 
                            else 
                            {
                                this.PresentationStyle = DecisionPresentationStyle.Window;
                                this.CombineMultipleCardCopies = true;
                            }

                            break;
                        case SelectionType.RedirectDamage:
                            this.Question = "Select " + countSuffix + " target to redirect damage to";
                            this.FullCardPrimaryAction = GetActionString("Select\nTarget");
                            theirDecisionOtherDescription = "selecting " + countSuffix + " target to redirect damage to";
                            itsDecisionVotingDescription = string.Format("{0} target to redirect damage to", countSuffix);
                            break;
                        case SelectionType.RedirectNextDamage:
                            this.Question = "Select " + countSuffix + " target and redirect the next damage they deal";
                            this.FullCardPrimaryAction = GetActionString("Select\nTarget");
                            theirDecisionOtherDescription = "selecting " + countSuffix + " target and redirect the next damage they deal";
                            itsDecisionVotingDescription = string.Format("{0} target and redirect the next damage they deal", countSuffix);
                            break;
                        case SelectionType.RedirectDamageDirectedAtTarget:
                            // Damage is redirected to the card behind the decision, so CardSource
                            // must be set for this type.
                            Card redirectTo = decision.CardSource.Card;
                            // A hero character card is named by its owner, so the text uses the
                            // hero's name rather than the character card's title.
                            string shortened = redirectTo.IsHeroCharacterCard ? redirectTo.Owner.Name : redirectTo.Title;
                            this.Question = string.Format("Select {0} target to redirect damage that will be dealt to them to {1} instead", countSuffix, shortened);
                            this.FullCardPrimaryAction = GetActionString("Select\nTarget");
                            theirDecisionOtherDescription = string.Format("selecting {0} target to redirect damage that will be dealt to them to {1} instead", countSuffix, shortened);
                            itsDecisionVotingDescription = string.Format("{0} target to redirect damage that will be dealt to them to {1} instead", countSuffix, shortened);
                            break;
                        case SelectionType.ReduceDamageTaken:
                            string targetType = "target";
                            // "hero" is used only when every choice is a hero character card; a
                            // mixed set says "target".
                            if(selectCardDecision.Choices.All(c => c.IsHeroCharacterCard))
                            {
                                targetType = "hero";
                            }
                            this.Question = string.Format("Select {0} {1} to reduce the next damage they take", countSuffix, targetType);
                            theirDecisionOtherDescription = string.Format("selecting {0} {1} to reduce the next damage they take", countSuffix, targetType);
                            itsDecisionVotingDescription = string.Format("{0} {2} for {1} to select to reduce the next damage they take", countSuffix, pn, targetType);
                            break;
                        case SelectionType.ReturnToDeck:
                            this.Question = string.Format("Select {0} card to move to the top of its deck", countSuffix);
                            this.FullCardPrimaryAction = GetActionString("Move\nCard");
                            theirDecisionOtherDescription = string.Format("selecting {0} card to move to the top of its deck", countSuffix);
                            itsDecisionVotingDescription = string.Format("{0} card for {1} to move to the top of its deck", countSuffix, pn);
                            break;
                        case SelectionType.ReturnToHand:
                            this.Question = "Select " + countSuffix + " card to return to hand";
                            this.FullCardPrimaryAction = GetActionString("Return\nCard");
                            theirDecisionOtherDescription = "selecting " + countSuffix + " card to return to hand";
                            itsDecisionVotingDescription = string.Format("{0} card for {1} to return to hand", countSuffix, pn);
                            break;
                        case SelectionType.SearchDeck:
                            this.Question = "Select " + countSuffix + " card from the deck";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " card from the deck";
                            itsDecisionVotingDescription = string.Format("{0} card from deck", countSuffix);
                            // A deck search may list several copies of the same card, so copies
                            // are combined.
                            CombineMultipleCardCopies = true;
                            break;
                        case SelectionType.SelectFunction:
                            this.Question = string.Format("Select {0} hero to choose what to do", countSuffix);
                            theirDecisionOtherDescription = string.Format("selecting {0} hero to choose what to do", countSuffix);
                            itsDecisionVotingDescription = string.Format("{0} hero to choose what to do", countSuffix);
                            break;
                        case SelectionType.SearchTrash:
                            this.Question = "Select " + countSuffix + " card from the trash";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " card from the trash";
                            itsDecisionVotingDescription = string.Format("{0} card from the trash", countSuffix);
                            break;
                        case SelectionType.SelectTarget:
                            this.Question = "Select " + countSuffix + " target to be dealt damage";
                            this.FullCardPrimaryAction = GetActionString("Select\nTarget");
                            // Skip ends the damage sequence here, so its label says so instead of
                            // "Skip".
                            SkipText = "Stop Dealing Damage";
                            theirDecisionOtherDescription = "selecting " + countSuffix + " target to be dealt damage";
                            itsDecisionVotingDescription = string.Format("{0} target to be dealt damage", countSuffix);
                            // A card source with one specific identifier replaces every text of
                            // this decision with its own themed lines.
                            if(decision.CardSource != null && decision.CardSource.Card != null && decision.CardSource.Card.Identifier == "GuiseCharacter") 
                            {
                                // The address is dropped so that the themed question stands alone
                                // in Title.
                                this.Address = string.Empty;
                                this.Question = "[i]But who?![/i]";
                                this.FullCardPrimaryAction = GetActionString("That\nOne!");
                                this.SkipText = "Nobody!";
                                // Both descriptions are set to null so that the generic "{pn} is
                                // ..." and "Vote for ..." lines after the switch do not overwrite
                                // the themed texts set directly here.
                                theirDecisionOtherDescription = null;
                                this.TextForOtherPlayers = "[i]Eeeny, meeny, miny, moe...[/i]";
                                itsDecisionVotingDescription = null;
                                this.TextForVotingPlayers = "[i]Catch a tiger by the toe![/i]";
                            }
                            break;
                        case SelectionType.SelectTargetNoDamage:
                        case SelectionType.SelectTargetFriendly:
                            this.Question = "Select " + countSuffix + " target";
                            this.FullCardPrimaryAction = GetActionString("Select\nTarget");
                            theirDecisionOtherDescription = "selecting " + countSuffix + " target";
                            itsDecisionVotingDescription = string.Format("{0} target", countSuffix);
                            break;
                        case SelectionType.SwitchSize:
                            this.Question = string.Format("Select {0} size to switch to", countSuffix);
                            theirDecisionOtherDescription = string.Format("selecting {0} size to switch to", countSuffix);
                            itsDecisionVotingDescription = string.Format("{0} size to switch to", countSuffix);
                            break;
                        case SelectionType.UnincapacitateHero:
                            this.Question = string.Format("Select {0} hero to revive", countSuffix);
                            theirDecisionOtherDescription = string.Format("selecting {0} hero to revive", countSuffix);
                            itsDecisionVotingDescription = string.Format("{0} hero to revive", countSuffix);
                            break;
                        default:
                            // Unhandled types keep "Select a Card" and leave both descriptions
                            // null, so the earlier waiting text stays in place.
                            UnityEngine.Debug.LogWarning("Unhandled SelectCardDecision selection type: " + decision.SelectionType);
                            break;
                    }
                    // Other players see the hero's name and verb, e.g. "N is destroying a
                    // card...". Without a hero, the generic waiting text is kept.
                    if(theirDecisionOtherDescription != null && heroController != null)
                    {
                        this.TextForOtherPlayers = string.Format("{0} {1} {2}...", pn, isOrAre, theirDecisionOtherDescription);
                    }
                    // The voting text is written even without a hero; pn then reads "a hero".
                    if(itsDecisionVotingDescription != null)
                    {
                        this.TextForVotingPlayers = string.Format("Vote for {0}", itsDecisionVotingDescription);
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError("SelectCardDecision had no cards to select from!: " + decision);
                }
            }
            else if (decision is SelectCardsDecision)
            {
                // Multi-card selection only sets a question. No buttons, card choices or style are
                // assigned, so PresentationStyle stays at its default, Window.
                this.Question = "Select Cards";
                switch (decision.SelectionType)
                {
                    case SelectionType.DiscardCard:
                        this.Question = "Discard Cards";
                        break;
                    case SelectionType.DestroyCard:
                        this.Question = "Destroy Cards";
                        break;
                    default:
                        UnityEngine.Debug.LogWarning("Unhandled SelectCardsDecision selection type: " + decision.SelectionType);
                        break;
                }
            }
            else if (decision is SelectDamageTypeDecision)
            {
                var damageTypeDecision = decision as SelectDamageTypeDecision;
                // Damage types get a picture dialog instead of a plain list.
                this.PresentationStyle = DecisionPresentationStyle.DamageTypeDialog;
                // FinalDamageType means several effects change the damage type and the player
                // picks the result.
                if (decision.SelectionType == SelectionType.FinalDamageType)
                    this.Question = "Multiple cards change the damage type. Choose the final damage type.";
                else
                    this.Question = "Choose a damage type.";
                List<DamageType> possibleDamageTypes = damageTypeDecision.Choices.ToList();
                // The buttons show the damage types' enum names and are colored from
                // GameConstants.DamageTypeColors in the same order.
                this.ButtonTitles = possibleDamageTypes.Select(t => t.ToString()).ToList().AsReadOnly();
                this.ButtonColors = possibleDamageTypes.Select(t => GameConstants.DamageTypeColors[t]).ToList().AsReadOnly();
                if(heroController != null)
                {
                    TextForOtherPlayers = string.Format("{0} {1} selecting a damage type...", pn, isOrAre);
                    if (decision.SelectionType == SelectionType.FinalDamageType)
                        TextForVotingPlayers = "Multiple cards change the damage type. Vote for the final damage type.";
                    else
                        TextForVotingPlayers = "Vote for a damage type.";
                }
            }
            else if (decision is SelectFunctionDecision)
            {
                var selectFunctionDecision = decision as SelectFunctionDecision;
                this.PresentationStyle = DecisionPresentationStyle.List;
                this.Question = "What would you like to do?";
                if(this.RelatedCard != null)
                    this.Question = string.Format("What would you like to do with {0}?", this.RelatedCard.Title);
                // One button per function, in the order of Choices, showing each function's
                // display text.
                this.ButtonTitles = selectFunctionDecision.Choices.Select(f => f.DisplayText).ToList().AsReadOnly();
                if(heroController != null)
                {
                    TextForOtherPlayers = string.Format("{0} {1} deciding what to do...", pn, isOrAre);
                    TextForVotingPlayers = string.Format("Vote for what {0} should do", pn);
                    // The same specific identifier as in the target case replaces the question and
                    // both player texts. Address is cleared so only the themed question shows.
                    if (decision.CardSource.Card.Identifier == "GuiseCharacter") {
                        this.Address = string.Empty;
                        this.Question = "[i]How to choose?![/i]";
                        TextForOtherPlayers = "[i]What will I do? The suspense is killing me![/i]";
                        TextForVotingPlayers = "[i]I can't decide! Help me out here![/i]";
                    }
                }
            }
            else if (decision is SelectNumberDecision)
            {
                var selectNumberDecision = decision as SelectNumberDecision;
                this.PresentationStyle = DecisionPresentationStyle.List;
                // Every switch path assigns this, including default, because it is read after the
                // switch for the hero's waiting text.
                string otherDescription;
                switch (selectNumberDecision.SelectionType)
                {
                    case SelectionType.DealDamage:
                        this.Question = "How much damage would you like to deal?";
                        otherDescription = "deciding how much damage to deal";
                        TextForVotingPlayers = string.Format("Vote for how much damage {0} should deal", pn);
                        break;
                    case SelectionType.RemoveTokens:
                        this.Question = "How many tokens would you like to remove?";
                        otherDescription = "deciding how many tokens to remove";
                        TextForVotingPlayers = string.Format("Vote for how many tokens {0} should remove", pn);
                        break;
                    default:
                        // Unknown number types still get neutral wording rather than an empty
                        // question.
                        UnityEngine.Debug.LogWarning("Unhandled SelectNumberDecision selection type: " + selectNumberDecision.SelectionType);
                        this.Question = "Pick a number";
                        otherDescription = "picking a number";
                        TextForVotingPlayers = string.Format("Vote for which number {0} should pick", pn);
                        break;
                }
                // Each number's string form becomes a button, in the order of Choices.
                this.ButtonTitles = selectNumberDecision.Choices.Select(n => n.ToString()).ToList().AsReadOnly();
                if(heroController != null)
                {
                    TextForOtherPlayers = string.Format("{0} {1} {2}...", pn, isOrAre, otherDescription);
                }
            }
            else if (decision is SelectTurnTakerDecision)
            {
                var selectTurnTakerDecision = decision as SelectTurnTakerDecision;
                this.PresentationStyle = DecisionPresentationStyle.List;
                // "a" for a single pick, or "the " plus the ordinal form of SequenceIndex for one
                // step in a sequence.
                string aOrThe = "a";
                if(selectTurnTakerDecision.SequenceIndex.HasValue)
                {
                    aOrThe = "the " + selectTurnTakerDecision.SequenceIndex.Value.ToOrdinalString();
                }
                // NumberOfCards above 1 gives wording such as "3 cards"; 1 or no value reads "a
                // card".
                string cardDescription = "a card";
                if (selectTurnTakerDecision.NumberOfCards.HasValue)
                {
                    int numCards = selectTurnTakerDecision.NumberOfCards.Value;
                    if(numCards > 1)
                    {
                        cardDescription = numCards + " cards";
                    }
                }
                // Label for the choices: "player" if all are heroes, "villain" if all are
                // villains, otherwise "deck". An empty Choices makes the first All test true, so
                // it reads "player".
                string deckDescription = "deck";
                if (selectTurnTakerDecision.Choices.All(tt => tt.IsHero))
                {
                    deckDescription = "player";
                }
                else if (selectTurnTakerDecision.Choices.All(tt => tt.IsVillain))
                {
                    deckDescription = "villain";
                }
                // A count above 1 wins over the selection ordinal. Example: NumberOfCards 2 gives
                // the ordinal form of 2 plus a space. NumberOfCards 1 with SelectionTypeOrdinal 3
                // uses the ordinal form of 3 instead.
                string countFilter = string.Empty;
                if(selectTurnTakerDecision.NumberOfCards.HasValue && selectTurnTakerDecision.NumberOfCards.Value > 1)
                {
                    countFilter = selectTurnTakerDecision.NumberOfCards.Value.ToOrdinalString() + " ";
                }
                else if(selectTurnTakerDecision.SelectionTypeOrdinal.HasValue)
                {
                    if (selectTurnTakerDecision.SelectionTypeOrdinal.Value > 1)
                        countFilter = selectTurnTakerDecision.SelectionTypeOrdinal.Value.ToOrdinalString() + " ";
                }
                string theirDecisionOtherDescription = null;
                string itsDecisionVotingDescription = null;
                switch (selectTurnTakerDecision.SelectionType)
                {
                    case SelectionType.CannotPlayCards:
                        this.Question = "Select which deck cannot play cards";
                        theirDecisionOtherDescription = "selecting which deck cannot play cards";
                        // Fixed wording about decks, which ignores both the article and the card
                        // count.
                        itsDecisionVotingDescription = "which deck cannot play cards";
                        break;
                    case SelectionType.DealDamageAfterUsePower:
                        this.Question = "Select " + aOrThe + " player to deal damage after using a power";
                        theirDecisionOtherDescription = "selecting " + aOrThe + " player to deal damage after using a power";
                        itsDecisionVotingDescription = aOrThe + " player to deal damage after using a power";
                        break;
                    case SelectionType.DealDamageSelf:
                        this.Question = "Select " + aOrThe + " hero to deal themself damage";
                        theirDecisionOtherDescription = "selecting " + aOrThe + " hero to deal themself damage";
                        itsDecisionVotingDescription = aOrThe + " hero to deal themself damage";
                        break;
                    case SelectionType.DestroyCard:
                        this.Question = "Select " + aOrThe + " hero to destroy a card";
                        theirDecisionOtherDescription = "selecting " + aOrThe + " hero to destroy a card";
                        itsDecisionVotingDescription = aOrThe + " hero to destroy a card";
                        break;
                    case SelectionType.DiscardCard:
                        this.Question = string.Format("Select {0} player to discard {1}", aOrThe, cardDescription);
                        theirDecisionOtherDescription = string.Format("selecting {0} player to discard {1}", aOrThe, cardDescription);
                        itsDecisionVotingDescription = string.Format("{0} player to discard {1}", aOrThe, cardDescription);
                        break;
                    case SelectionType.DiscardAndDrawCard:
                        this.Question = string.Format("Select {0} player to discard and draw {1}", aOrThe, cardDescription);
                        theirDecisionOtherDescription = string.Format("selecting {0} player to discard and draw {1}", aOrThe, cardDescription);
                        itsDecisionVotingDescription = string.Format("{0} player to discard and draw {1}", aOrThe, cardDescription);
                        break;
                    case SelectionType.DiscardCardToRedirectToCardSource:
                        this.Question = string.Format("Select {0} player to discard {1} to redirect damage to {2}", aOrThe, cardDescription, selectTurnTakerDecision.CardSource.Card.Title);
                        theirDecisionOtherDescription = string.Format("selecting {0} player to discard {1} to redirect damage to {2}", aOrThe, cardDescription, selectTurnTakerDecision.CardSource.Card.Title);
                        itsDecisionVotingDescription = string.Format("{0} player to discard {1} to redirect damage to {2}", aOrThe, cardDescription, selectTurnTakerDecision.CardSource.Card.Title);
                        break;
                    case SelectionType.DiscardCardsNoRedirect:
                        this.Question = string.Format("The damage cannot be redirected. If desired, select {0} player to discard {1} to no effect", aOrThe, cardDescription);
                        theirDecisionOtherDescription = string.Format("selecting {0} player to discard {1} to no effect (the damage cannot be redirected)", aOrThe, cardDescription);
                        itsDecisionVotingDescription = string.Format("{0} player to discard {1} to no effect (the damage cannot be redirected)", aOrThe, cardDescription);
                        break;
                    case SelectionType.DiscardFromDeck:
                        // Choices that all belong to heroes are worded as heroes discarding from
                        // their own deck; any other mix speaks of a deck.
                        if(selectTurnTakerDecision.Choices.All(t => t.IsHero))
                        {
                            this.Question = string.Format("Select {0} hero to discard {1} from their deck", aOrThe, cardDescription);
                            theirDecisionOtherDescription = string.Format("selecting {0} hero to discard {1} from their deck", aOrThe, cardDescription);
                            itsDecisionVotingDescription = string.Format("{0} hero to discard {1} from their deck", aOrThe, cardDescription);
                        }
                        else
                        {
                            this.Question = string.Format("Select {0} deck from which to discard {1}", aOrThe, cardDescription);
                            theirDecisionOtherDescription = string.Format("selecting {0} deck from which to discard {1}", aOrThe, cardDescription);
                            itsDecisionVotingDescription = string.Format("{0} deck from which to discard {1}", aOrThe, cardDescription);
                        }
                        break;
                    case SelectionType.DiscardHand:
                        this.Question = "Select " + aOrThe + " player to discard their hand";
                        theirDecisionOtherDescription = "selecting " + aOrThe + " player to discard their hand";
                        itsDecisionVotingDescription = aOrThe + " player to discard their hand";
                        break;
                    case SelectionType.DrawCard:
                        this.Question = "Select " + aOrThe + " player to draw " + cardDescription;
                        theirDecisionOtherDescription = "selecting " + aOrThe + " player to draw " + cardDescription;
                        itsDecisionVotingDescription = aOrThe + " player to draw " + cardDescription;
                        break;
                    case SelectionType.DrawExtraCard:
                        this.Question = "Select " + aOrThe + " player to draw an extra card during their draw phase";
                        theirDecisionOtherDescription = "selecting " + aOrThe + " player to draw an extra card during their draw phase";
                        itsDecisionVotingDescription = aOrThe + " player to draw an extra card during their draw phase";
                        break;
                    case SelectionType.FewestCardsInPlay:
                        // countFilter puts a rank before "fewest", e.g. "the <ordinal of 2> fewest
                        // cards in play". When it is empty the text reads plain "fewest".
                        this.Question = "Which player is considered to have the " + countFilter + "fewest cards in play?";
                        theirDecisionOtherDescription = "choosing which player is considered to have the " + countFilter + "fewest cards in play";
                        itsDecisionVotingDescription = "which player is considered to have the " + countFilter + "fewest cards in play";
                        break;
                    case SelectionType.FewestCardsInPlayArea:
                        this.Question = "Which player is considered to have the " + countFilter + "fewest cards in their play area?";
                        theirDecisionOtherDescription = "choosing which player is considered to have the " + countFilter + "fewest cards in their play area";
                        itsDecisionVotingDescription = "which player is considered to have the " + countFilter + "fewest cards in their play area";
                        break;
                    case SelectionType.FlipCardFaceUp:
                        this.Question = string.Format("Select {0} hero to flip {1} face-up", aOrThe, cardDescription);
                        theirDecisionOtherDescription = string.Format("selecting {0} hero to flip {1} face-up", aOrThe, cardDescription);
                        itsDecisionVotingDescription = string.Format("{0} hero to flip {1} face-up", aOrThe, cardDescription);
                        break;
                    case SelectionType.GiveHighFive:
                        // The dialog shows its own pictures, so only the two player texts are set.
                        // The descriptions stay null and nothing is applied over these texts after
                        // the switch.
                        this.PresentationStyle = DecisionPresentationStyle.GiveHighFiveDialog;
                        this.TextForVotingPlayers = string.Format("{0} can't seem to decide who is high-five worthy. Don't leave him hanging!", pn);
                        this.TextForOtherPlayers = string.Format("{0} is activating the Hand-Targeting Computer. Remember to watch the elbow!", pn);
                        break;
                    case SelectionType.IncreaseDamage:
                        this.Question = string.Format("Select {0} hero to increase their next damage", aOrThe);
                        theirDecisionOtherDescription = string.Format("selecting {0} hero to increase their next damage", aOrThe);
                        itsDecisionVotingDescription = string.Format("{0} hero to increase their next damage", aOrThe);
                        break;
                    case SelectionType.MostCardsInHand:
                        this.Question = "Which player is considered to have the " + countFilter + "most cards in hand?";
                        theirDecisionOtherDescription = "choosing which player is considered to have the " + countFilter + "most cards in hand";
                        itsDecisionVotingDescription = "Which player is considered to have the " + countFilter + "most cards in hand";
                        break;
                    case SelectionType.MostCardsInPlay:
                        this.Question = "Which player is considered to have the " + countFilter + "most cards in play?";
                        theirDecisionOtherDescription = "choosing which player is considered to have the " + countFilter + "most cards in play";
                        itsDecisionVotingDescription = "which player is considered to have the " + countFilter + "most cards in play";
                        break;
                    case SelectionType.MostCardsInTrash:
                        this.Question = string.Format("Which player is considered to have the {0}most cards in their trash?", countFilter);
                        theirDecisionOtherDescription = string.Format("choosing which player is considered to have the {0}most cards in their trash", countFilter);
                        itsDecisionVotingDescription = string.Format("which player is considered to have the {0}most cards in their trash", countFilter);
                        break;
                    case SelectionType.MostOngoingCardsInPlay:
                        this.Question = "Which player is considered to have the " + countFilter + "most ongoing cards in play?";
                        theirDecisionOtherDescription = "choosing which player is considered to have the " + countFilter + "most ongoing cards in play";
                        itsDecisionVotingDescription = "which player is considered to have the " + countFilter + "most ongoing cards in play";
                        break;
                    case SelectionType.MoveCardFaceDownToVillainPlayArea:
                        this.Question = string.Format("Select {0} hero to put {1} face-down in the villain play area", aOrThe, cardDescription);
                        theirDecisionOtherDescription = string.Format("selecting {0} hero to put {1} face-down in the villain play area", aOrThe, cardDescription);
                        itsDecisionVotingDescription = string.Format("{0} hero to put {1} face-down in the villain play area", aOrThe, cardDescription);
                        break;
                    case SelectionType.MoveCardFaceDownToYourPlayArea:
                        this.Question = string.Format("Select {0} hero to put {1} face-down in their play area", aOrThe, cardDescription);
                        theirDecisionOtherDescription = string.Format("selecting {0} hero to put {1} face-down in their play area", aOrThe, cardDescription);
                        itsDecisionVotingDescription = string.Format("{0} hero to put {1} face-down in their play area", aOrThe, cardDescription);
                        break;
                    case SelectionType.MoveCardOnDeck:
                        // Format arguments are placed by index: {0} is the article, {2} the deck
                        // label and {1} the card wording.
                        this.Question = string.Format("Select {0} {2} to move {1} on their deck", aOrThe, cardDescription, deckDescription);
                        theirDecisionOtherDescription = string.Format("selecting {0} {2} to move {1} on their deck", aOrThe, cardDescription, deckDescription);
                        itsDecisionVotingDescription = string.Format("{0} {2} to move {1} on their deck", aOrThe, cardDescription, deckDescription);
                        break;
                    case SelectionType.MoveCardToHandFromBottomOfDeck:
                        this.Question = string.Format("Select {0} {2} to move {1} to their hand from the bottom of their deck", aOrThe, cardDescription, deckDescription);
                        theirDecisionOtherDescription = string.Format("selecting {0} {2} to move {1} to their hand from the bottom of their deck", aOrThe, cardDescription, deckDescription);
                        itsDecisionVotingDescription = string.Format("{0} {2} to move {1} to their hand from the bottom of their deck", aOrThe, cardDescription, deckDescription);
                        break;
                    case SelectionType.MoveCardToTrash:
                        this.Question = "Move this card to whose play area?";
                        theirDecisionOtherDescription = "selecting whose play area to move this card to";
                        itsDecisionVotingDescription = "whose play area to move this card to";
                        break;
                    case SelectionType.MoveCardToUnderCard:
                        this.Question = "Select " + aOrThe + " hero to move " + cardDescription;
                        theirDecisionOtherDescription = "selecting " + aOrThe + " hero to move " + cardDescription;
                        itsDecisionVotingDescription = aOrThe + " hero to move " + cardDescription;
                        break;
                    case SelectionType.MoveDeckToTrash:
                        this.Question = string.Format("Select {0} deck to move to its trash", aOrThe);
                        theirDecisionOtherDescription = string.Format("selecting {0} deck to move to its trash", aOrThe);
                        itsDecisionVotingDescription = string.Format("{0} deck to move to its trash", aOrThe);
                        break;
                    case SelectionType.MoveTrashToDeck:
                        this.Question = string.Format("Select {0} villain to move their trash to the bottom of their deck", aOrThe);
                        theirDecisionOtherDescription = string.Format("selecting {0} villain to move their trash to the bottom of their deck", aOrThe);
                        itsDecisionVotingDescription = string.Format("{0} villain to move their trash to the bottom of their deck", aOrThe);
                        break;
                    case SelectionType.PlayCard:
                        this.Question = "Select " + aOrThe + " player to play " + cardDescription;
                        theirDecisionOtherDescription = "selecting " + aOrThe + " player to play " + cardDescription;
                        itsDecisionVotingDescription = aOrThe + " player to player " + cardDescription;
                        break;
                    case SelectionType.PlayExtraCard:
                        this.Question = "Select " + aOrThe + " player to play an extra card during their play phase";
                        theirDecisionOtherDescription = "selecting " + aOrThe + " player to play an extra card during their play phase";
                        itsDecisionVotingDescription = aOrThe + " player to play an extra card during their play phase";
                        break;
                    case SelectionType.PlayBottomCard:
                        this.Question = string.Format("Select {0} player to play the bottom card of their deck", aOrThe);
                        theirDecisionOtherDescription = string.Format("selecting {0} player to play the bottom card of their deck", aOrThe);
                        itsDecisionVotingDescription = string.Format("{0} player to play the bottom card of their deck", aOrThe);
                        break;
                    case SelectionType.PlayTopCard:
                        this.Question = string.Format("Select {0} player to put the top card of their deck into play", aOrThe);
                        theirDecisionOtherDescription = string.Format("selecting {0} player to put the top card of their deck into play", aOrThe);
                        itsDecisionVotingDescription = string.Format("{0} player to put the top card of their deck into play", aOrThe);
                        break;
                    case SelectionType.PlayTopCardOfVillainDeck:
                        this.Question = string.Format("Select {0} villain to play the top card of their deck", aOrThe);
                        theirDecisionOtherDescription = string.Format("selecting {0} villain to play the top card of their deck", aOrThe);
                        itsDecisionVotingDescription = string.Format("{0} villain to play the top card of their deck", aOrThe);
                        break;
                    case SelectionType.PutIntoPlay:
                        // Also uses the deck label, so all-villain choices read "Select a villain
                        // to put a card into play".
                        this.Question = string.Format("Select {0} {1} to put {2} into play", aOrThe, deckDescription, cardDescription);
                        theirDecisionOtherDescription = string.Format("selecting {0} {1} to put {2} into play", aOrThe, deckDescription, cardDescription);
                        itsDecisionVotingDescription = string.Format("{0} {1} to put {2} into play", aOrThe, deckDescription, cardDescription);
                        break;
                    case SelectionType.ReduceDamageTaken:
                        this.Question = string.Format("Select {0} hero to reduce the next damage they take", aOrThe);
                        theirDecisionOtherDescription = string.Format("selecting {0} hero to reduce the next damage they take", aOrThe);
                        itsDecisionVotingDescription = string.Format("{0} hero to reduce the next damage they take", aOrThe);
                        break;
                    case SelectionType.RevealCardsFromDeck:
                        this.Question = "Select " + aOrThe + " deck to reveal cards from";
                        theirDecisionOtherDescription = "selecting " + aOrThe + " deck to reveal cards from";
                        itsDecisionVotingDescription = aOrThe + " deck to reveal cards from";
                        break;
                    case SelectionType.SelectFunction:
                        this.Question = string.Format("Select {0} player to choose what to do", aOrThe);
                        theirDecisionOtherDescription = string.Format("selecting {0} player to choose what to do", aOrThe);
                        itsDecisionVotingDescription = string.Format("{0} player to choose what to do", aOrThe);
                        break;
                    case SelectionType.ShuffleTopCardOfDeckIntoVillainDeck:
                        this.Question = string.Format("Select {0} hero to shuffle the top card of their deck into the villain deck", aOrThe);
                        theirDecisionOtherDescription = string.Format("selecting {0} hero to shuffle the top card of their deck into the villain deck", aOrThe);
                        itsDecisionVotingDescription = string.Format("{0} hero to shuffle the top card of their deck into the villain deck", aOrThe);
                        break;
                    case SelectionType.ShuffleTrashIntoDeck:
                        this.Question = string.Format("Select {0} hero to shuffle their trash into their deck", aOrThe);
                        theirDecisionOtherDescription = string.Format("selecting {0} hero to shuffle their trash into their deck", aOrThe);
                        itsDecisionVotingDescription = string.Format("{0} hero to shuffle their trash into their deck", aOrThe);
                        break;
                    case SelectionType.UnincapacitateHero:
                        this.Question = string.Format("Select {0} hero to revive", aOrThe);
                        theirDecisionOtherDescription = string.Format("selecting {0} hero to revive", aOrThe);
                        itsDecisionVotingDescription = string.Format("{0} hero to revive", aOrThe);
                        break;
                    case SelectionType.UsePower:
                        this.Question = "Select " + aOrThe + " player to use a power";
                        theirDecisionOtherDescription = "selecting " + aOrThe + " player to use a power";
                        itsDecisionVotingDescription = aOrThe + " player to use a power";
                        break;
                    default:
                        UnityEngine.Debug.LogWarning("Unhandled SelectTurnTakerDecision selection type: " + selectTurnTakerDecision.SelectionType);
                        // Unknown types fall back to the article plus the deck label, e.g. "Select
                        // a villain".
                        this.Question = string.Format("Select {0} {1}", aOrThe, deckDescription);
                        theirDecisionOtherDescription = string.Format("selecting {0} {1}", aOrThe, deckDescription);
                        itsDecisionVotingDescription = string.Format("{0} {1}", aOrThe, deckDescription);
                        break;
                }
                var turnTakerChoices = selectTurnTakerDecision.Choices.ToList();
                // The buttons list the turn takers by name, in Choices order.
                this.ButtonTitles = turnTakerChoices.Select(t => t.Name).ToList().AsReadOnly();
                // Each button takes the turn taker's background color parsed from hex, or the
                // default list color when none is set.
                this.ButtonColors = turnTakerChoices.Select(t => t.BackgroundColor != null ? HexColor.HexToRGB(t.BackgroundColor) : GameConstants.DecisionListDefaultButtonColor).ToList().AsReadOnly();
                // The hero-named waiting text is only built when a hero owns the decision and the
                // case produced a description.
                if (heroController != null && theirDecisionOtherDescription != null)
                {
                    this.TextForOtherPlayers = string.Format("{0} {1} {2}...", pn, isOrAre, theirDecisionOtherDescription);
                }
                if (itsDecisionVotingDescription != null)
                {
                    this.TextForVotingPlayers = string.Format("Vote for {0}", itsDecisionVotingDescription);
                }
            }
            else if (decision is SelectWordDecision)
            {
                var selectWordDecision = decision as SelectWordDecision;
                this.PresentationStyle = DecisionPresentationStyle.List;
                this.Question = "Pick a word";
                string otherCText = "picking a word";
                // The voting prompt is set before the switch and may be replaced by a case. It is
                // written even without a hero.
                this.TextForVotingPlayers = string.Format("Vote for which word {0} should pick", pn);
                switch (selectWordDecision.SelectionType)
                {
                    case SelectionType.SelectKeyword:
                        this.Question = "Pick a keyword";
                        otherCText = "picking a keyword";
                        this.TextForVotingPlayers = string.Format("Vote for which keyword {0} should pick", pn);
                        break;
                    case SelectionType.NaturalistForm:
                        this.Question = "Pick an icon";
                        otherCText = "picking an icon";
                        this.TextForVotingPlayers = string.Format("Vote for which icon {0} should pick", pn);
                        break;
                    default:
                        UnityEngine.Debug.LogWarning("Unhandled SelectWordDecision selection type: " + selectWordDecision.SelectionType);
                        break;
                }
                // The words themselves become the button titles, in Choices order.
                this.ButtonTitles = selectWordDecision.Choices.ToList().AsReadOnly();
                if (heroController != null)
                {
                    TextForOtherPlayers = string.Format("{0} {1} {2}...", pn, isOrAre, otherCText);
                }
            }
            else if (decision is UseIncapacitatedAbilityDecision)
            {
                var abilityDecision = decision as UseIncapacitatedAbilityDecision;
                this.PresentationStyle = DecisionPresentationStyle.List;
                this.Question = "Choose an Ability";
                // The hero's character card is passed to ReplaceTemplates along with each ability
                // text.
                Card card = abilityDecision.HeroTurnTakerController.HeroTurnTaker.CharacterCard;
                // Each ability's button text is run through UICardViewFactory.ReplaceTemplates
                // with that character card, so the buttons show the processed text rather than the
                // raw template.
                this.ButtonTitles = abilityDecision.Choices.Select(a => UICardViewFactory.ReplaceTemplates(card, a.ButtonText, true, false, "000000")).ToList().AsReadOnly();
                if (heroController != null)
                {
                    this.TextForOtherPlayers = string.Format("{0} {1} choosing an incapacitated ability...", pn, isOrAre);
                    this.TextForVotingPlayers = string.Format("Vote for which incapacitated ability {0} should use", pn);
                }
            }
            else if (decision is UsePowerDecision)
            {
                var usePowerDecision = decision as UsePowerDecision;
                // Materialized once so that CardChoices, PowerChoices and ButtonTitles stay
                // index-aligned: entry i of each refers to the same power.
                List<Power> usableCardPowers = usePowerDecision.Choices.ToList();
                // This is for card copying mostly.
                this.CardChoices = usableCardPowers.Select(p => p.CardController.CardWithoutReplacements ?? p.CardController.Card).ToList().AsReadOnly();
                this.PowerChoices = usableCardPowers.AsReadOnly();
                this.FullCardPrimaryAction = GetActionString("Use\nPower");
                // The choice is confirmed in two steps, even when the style later becomes Natural.
                this.Interaction = DecisionPresentationInteraction.SelectAndConfirm;
                // The titles use each controller's current Card, while CardChoices prefers
                // CardWithoutReplacements. The two lists can therefore name different cards when
                // that property is set.
                this.ButtonTitles = usableCardPowers.Select(p => p.CardController.Card.Title).ToList().AsReadOnly();
                this.Question = "Select which power to use";
                if (heroController != null)
                {
                    this.TextForOtherPlayers = string.Format("{0} {1} choosing a power to use...", pn, isOrAre);
                    this.TextForVotingPlayers = string.Format("Vote which power {0} should use", pn);
                }
                // Natural tapping is allowed unless CanUseNaturalDecision refuses or a power sits
                // on a card owned by a hero other than the deciding one.
                if(this.CanUseNaturalDecision() && !this.CardChoices.Select(c => c.Owner).Any(tt => tt.IsHero && tt != usePowerDecision.HeroTurnTakerController.TurnTaker))
                {
                    // Natural here means the player picks by tapping cards directly rather than
                    // through a window.
                    this.PresentationStyle = DecisionPresentationStyle.Natural;
                    // The active hero just taps a card. For another hero's decision, the hint says
                    // to open that hero first.
                    if(activeTurnTakerController == decision.HeroTurnTakerController)
                    {
                        this.ActionHintText = _actionHintLocalizer.Translate("Tap a card to use its power.");
                        if (UIGameView.Instance.IsTutorialMode && UIGameView.Instance.GameController.Game.Round == 1 && UIGameView.Instance.GameController.ActiveTurnTaker.Identifier == "Legacy") {
                            this.ActionHintText = _actionHintLocalizer.Translate("Double tap on your character card to use its power.");
                        }
                    }
                    else
                    {
                        // The hint names the hero itself, so the address prefix is dropped to
                        // avoid saying it twice.
                        this.Address = string.Empty;
                        // The {Hero} placeholder is filled with the hero's name. The detail-view
                        // hint below leaves out that step, since it is shown where the hero is
                        // already open.
                        this.ActionHintText = _actionHintLocalizer.Translate("Tap on {Hero}, then tap a card to use its power.", "Hero", decision.HeroTurnTakerController.Name);
                        this.HeroDetailActionHintText = _actionHintLocalizer.Translate("Tap a card to use its power.");
                    }
                }
                else
                {
                    // Powers on another hero's cards, or a refusal from CanUseNaturalDecision,
                    // move the choice into a window.
                    this.PresentationStyle = DecisionPresentationStyle.Window;
                }
            }
            else if (decision is ActivateAbilityDecision)
            {
                var activateDecision = decision as ActivateAbilityDecision;
                this.Interaction = DecisionPresentationInteraction.SelectAndConfirm;
                // Cards are listed in the order of the ability choices.
                this.CardChoices = activateDecision.Choices.Select(p => p.CardController.Card).ToList().AsReadOnly();
                // The ability key doubles as the button label, still subject to the multiplayer
                // "Suggest" or "Vote" replacement.
                this.FullCardPrimaryAction = GetActionString(activateDecision.AbilityKey);
                this.Question = "Select which " + activateDecision.AbilityKey + " text to activate";
                if (heroController != null)
                {
                    this.TextForOtherPlayers = string.Format("{0} {1} choosing which " + activateDecision.AbilityKey + " text to activate...", pn, isOrAre);
                    this.TextForVotingPlayers = string.Format("Vote which " + activateDecision.AbilityKey + " text {0} should activate", pn);
                }
                // Natural tapping requires every card to be in the hero's own play area.
                if(this.CanUseNaturalDecision() && this.CardChoices.All(c => c.Location == heroController.TurnTaker.PlayArea))
                {
                    this.PresentationStyle = DecisionPresentationStyle.Natural;
                    if(activeTurnTakerController == decision.HeroTurnTakerController)
                    {
                        this.ActionHintText = _actionHintLocalizer.Translate("Tap an applicable card to activate its {Ability} text.", new Dictionary<string, string>() { { "Ability", activateDecision.AbilityKey } });
                    }
                    else if(activeTurnTakerController != decision.HeroTurnTakerController)
                    {
                        this.Address = string.Empty;
                        this.ActionHintText = _actionHintLocalizer.Translate("Tap on {Hero}, then tap an applicable card to activate its {Ability} text.", new Dictionary<string, string>() { { "Hero", decision.HeroTurnTakerController.Name }, { "Ability", activateDecision.AbilityKey } });
                        this.HeroDetailActionHintText = _actionHintLocalizer.Translate("Tap an applicable card to activate its {Ability} text.", new Dictionary<string, string>() { { "Ability", activateDecision.AbilityKey } });
                    }
                }
                else
                {
                    this.PresentationStyle = DecisionPresentationStyle.Window;
                    // In the window, the question is replaced by a localized form with the ability
                    // key filled in.
                    this.Question = _actionHintLocalizer.Translate("Select which card's {Ability} to use", new Dictionary<string, string>() { { "Ability", activateDecision.AbilityKey } });
                }
            }
            else if(decision is YesNoDecision)
            {
                var yesNoDecision = decision as YesNoDecision;
                // Without a hero the question joins the decision list; a hero's yes/no question
                // gets a dedicated dialog.
                if(heroController == null)
                {
                    this.PresentationStyle = DecisionPresentationStyle.List;
                }
                else
                {
                    this.PresentationStyle = DecisionPresentationStyle.YesNoDialog;
                }
                this.Question = "Yes or No?";
                // "unknown" only appears in cases that name a card when the decision is not
                // card-based.
                string cName = "unknown";
                if(yesNoDecision is YesNoCardDecision)
                {
                    var cardYesNoDecision = yesNoDecision as YesNoCardDecision;
                    cName = cardYesNoDecision.Card.Title;
                    // An associated card is kept if one was given; otherwise the card being asked
                    // about becomes the related card.
                    if(this.RelatedCard == null)
                        this.RelatedCard = cardYesNoDecision.Card;
                }
                // Title of the card behind the decision, or "unknown" when it has none.
                string srcName = "unknown";
                if (yesNoDecision.CardSource != null && yesNoDecision.CardSource.Card != null)
                    srcName = yesNoDecision.CardSource.Card.Title;
                switch (decision.SelectionType)
                {
                    case SelectionType.ActivateCrocodileEffect:
                        string activatesGraphic = "[FFFFFF]" + char.ConvertFromUtf32(UICardViewFactory.CrocodileIconSpecialCharacter) + "[-]";
                        this.Question = string.Format("Do you want to activate the {0} effect on {1}?", activatesGraphic, srcName);
                        this.TextForVotingPlayers = string.Format("Should {0} activate the {1} effect on {2}?", pn, activatesGraphic, srcName);
                        break;
                    case SelectionType.ActivateGazelleEffect:
                        string delayedEffectGraphic = "[FFFFFF]" + char.ConvertFromUtf32(UICardViewFactory.GazelleIconSpecialCharacter) + "[-]";
                        this.Question = string.Format("Do you want to activate the {0} effect on {1}?", delayedEffectGraphic, srcName);
                        this.TextForVotingPlayers = string.Format("Should {0} activate the {1} effect on {2}?", pn, delayedEffectGraphic, srcName);
                        break;
                    case SelectionType.ActivateRhinocerosEffect:
                        string passiveEffectGraphic = "[FFFFFF]" + char.ConvertFromUtf32(UICardViewFactory.RhinocerosIconSpecialCharacter) + "[-]";
                        this.Question = string.Format("Do you want to activate the {0} effect on {1}?", passiveEffectGraphic, srcName);
                        this.TextForVotingPlayers = string.Format("Should {0} activate the {1} effect on {2}?", pn, passiveEffectGraphic, srcName);
                        break;
                    case SelectionType.DealDamage:
                        // With the actual damage action available, the question spells out source,
                        // target, amount and type, e.g. "Do you want S to deal T 2 <type>
                        // damage?". A missing target reads "a target".
                        if (yesNoDecision.GameAction != null && yesNoDecision.GameAction is DealDamageAction)
                        {
                            DealDamageAction damageAction = yesNoDecision.GameAction as DealDamageAction;
                            string damageSourceName = damageAction.DamageSource.TitleOrName;
                            string targetName = damageAction.Target == null ? "a target" : damageAction.Target.Title;
                            this.Question = string.Format("Do you want {0} to deal {1} {2} {3} damage?", damageSourceName, targetName, damageAction.Amount, damageAction.DamageType);
                            this.TextForVotingPlayers = string.Format("Should {0} deal {1} {2} {3} damage?", damageSourceName, targetName, damageAction.Amount, damageAction.DamageType);
                        }
                        else
                        {
                            this.Question = "Do you want to deal damage?";
                            this.TextForVotingPlayers = string.Format("Should {0} deal damage?", pn);
                        }
                        break;
                    case SelectionType.DestroyCard:
                        if (yesNoDecision is YesNoCardDecision)
                        {
                            this.Question = "Do you want to destroy " + cName + "?";
                            this.TextForVotingPlayers = string.Format("Should {0} destroy {1}?", pn, cName);
                        }
                        else
                        {
                            // Only a known amount above 1 gets the plural count wording; otherwise
                            // the single-card question is used.
                            if(yesNoDecision is YesNoAmountDecision && (yesNoDecision as YesNoAmountDecision).Amount.HasValue && (yesNoDecision as YesNoAmountDecision).Amount.Value > 1)
                            {
                                YesNoAmountDecision cardsDecision = (yesNoDecision as YesNoAmountDecision);
                                this.Question = "Do you want to destroy " + cardsDecision.Amount.Value + " cards?";
                                this.TextForVotingPlayers = string.Format("Should {0} destroy {1} cards?", pn, cardsDecision.Amount.Value);
                            }
                            else
                            {
                                this.Question = "Do you want to destroy a card?";
                                this.TextForVotingPlayers = string.Format("Should {0} destroy a card?", pn);
                            }
                        }
                        break;
                    case SelectionType.DiscardCard:
                        if(yesNoDecision is YesNoAmountDecision)
                        {
                            var amountDecision = yesNoDecision as YesNoAmountDecision;
                            // A decision without a hero that needs unanimous agreement asks all
                            // players and sets no voting text.
                            if(amountDecision.HeroTurnTakerController == null && amountDecision.RequireUnanimous)
                            {
                                // An amount of 1 reads "a card"; any other amount is printed in
                                // the question.
                                if (amountDecision.Amount.Value == 1)
                                {
                                    this.Question = "Do [b]all[/b] players agree to discard a card?";
                                }
                                else
                                {
                                    this.Question = "Do [b]all[/b] players agree to discard " + amountDecision.Amount + " cards?";
                                }
                            }
                            else if (amountDecision.Amount == 1)
                            {
                                this.Question = "Do you want to discard a card?";
                                this.TextForVotingPlayers = string.Format("Should {0} discard a card?", pn);
                            }
                            else
                            {
                                this.Question = "Do you want to discard " + amountDecision.Amount + " cards?";
                                this.TextForVotingPlayers = string.Format("Should {0} discard cards?", pn);
                            }
                        }
                        else if(yesNoDecision is YesNoCardDecision)
                        {
                            this.Question = "Do you want to discard " + cName + "?";
                            this.TextForVotingPlayers = string.Format("Should {0} discard {1}?", pn, cName);
                        }
                        break;
                    case SelectionType.DiscardFromDeck:
                        if (yesNoDecision is YesNoAmountDecision)
                        {
                            YesNoAmountDecision amountDecision = yesNoDecision as YesNoAmountDecision;
                            // Chooses singular or plural from the amount: 1 gives "card", 2 gives
                            // "cards".
                            string cardsWord = amountDecision.Amount.Value == 1 ? "card" : "cards";
                            if (amountDecision.HeroTurnTakerController == null && amountDecision.RequireUnanimous)
                            {
                                // The unanimous group form asks all players and leaves the voting
                                // text unset.
                                this.Question = string.Format("Do all players agree to discard {0} {1} from their deck?", amountDecision.Amount, cardsWord);
                            }
                            else
                            {
                                this.Question = string.Format("Do you want to discard {0} {1} from your deck?", amountDecision.Amount, cardsWord);
                                this.TextForVotingPlayers = string.Format("Should {0} discard {1} {2} from their deck?", pn, amountDecision.Amount, cardsWord);
                            }
                        }
                        else if (yesNoDecision is YesNoCardDecision)
                        {
                            this.Question = "Do you want to discard " + cName + "?";
                            this.TextForVotingPlayers = string.Format("Should {0} discard {1}?", pn, cName);
                        }

                        break;
                    case SelectionType.DiscardCardsNoRedirect:
                        if (yesNoDecision is YesNoAmountDecision)
                        {
                            YesNoAmountDecision amountDecision = yesNoDecision as YesNoAmountDecision;
                            // With a known amount, e.g. 2, the question reads "Discard 2 cards
                            // anyway to no effect?"; without one, the count is left out.
                            if(amountDecision.Amount.HasValue)
                            {
                                this.Question = string.Format("The damage cannot be redirected. Discard {0} cards anyway to no effect?", amountDecision.Amount.Value);
                                this.TextForVotingPlayers = string.Format("The damage cannot be redirected. Should {0} discard {1} cards anyway to no effect?", pn, amountDecision.Amount.Value);
                            }
                            else
                            {
                                this.Question = "The damage cannot be redirected. Discard anyway to no effect?";
                                this.TextForVotingPlayers = string.Format("The damage cannot be redirected. Should {0} discard anyway to no effect?", pn);
                            }
                        }
                        break;
                    case SelectionType.DiscardCardsToNoEffect:
                        if (yesNoDecision is YesNoAmountDecision)
                        {
                            YesNoAmountDecision amountDecision = yesNoDecision as YesNoAmountDecision;
                            if (amountDecision.Amount.HasValue)
                            {
                                this.Question = string.Format("You do not have enough cards to discard {0} cards. Discard anyway to no effect?", amountDecision.Amount.Value);
                                // doOrDoes keeps the verb in agreement with plural hero decks.
                                this.TextForVotingPlayers = string.Format("{0} {1} not have enough cards to discard {2} cards. Should they discard anyway to no effect?", pn, doOrDoes, amountDecision.Amount.Value);
                            }
                            else
                            {
                                this.Question = "You do not have enough cards to discard. Discard anyway to no effect?";
                                this.TextForVotingPlayers = string.Format("{0} {1} not have enough cards to discard. Should they discard anyway to no effect?", pn, doOrDoes);
                            }
                        }
                        break;
                    case SelectionType.DrawCard:
                        if (yesNoDecision is YesNoAmountDecision)
                        {
                            YesNoAmountDecision amountDecision = (YesNoAmountDecision)yesNoDecision;
                            // A draw of more than one card asks whether it would reshuffle the
                            // trash and, if so, adds that warning to the question.
                            if (amountDecision.Amount.HasValue && amountDecision.Amount.Value > 1)
                            {
                                // The reshuffle check goes to the game controller with this hero
                                // and the requested amount.
                                if (UIGameView.Instance.GameController.WillDrawCauseReshuffle(yesNoDecision.HeroTurnTakerController.HeroTurnTaker, amountDecision.Amount.Value))
                                {
                                    this.Question = "Do you want to draw " + amountDecision.Amount.Value + " cards? (This will cause the trash to be reshuffled into the deck)";
                                    this.TextForVotingPlayers = string.Format("Should {0} draw {1} cards, causing their trash to be reshuffled into their deck?", pn, amountDecision.Amount);
                                }
                                else
                                {
                                    this.Question = "Do you want to draw " + amountDecision.Amount.Value + " cards?";
                                    this.TextForVotingPlayers = string.Format("Should {0} draw {1} cards?", pn, amountDecision.Amount.Value);
                                }
                            }
                            else
                            {
                                if (UIGameView.Instance.GameController.WillDrawCauseReshuffle(yesNoDecision.HeroTurnTakerController.HeroTurnTaker, 1))
                                {
                                    this.Question = "Do you want to draw a card? (This will cause the trash to be reshuffled into the deck)";
                                    this.TextForVotingPlayers = string.Format("Should {0} draw a card, causing their trash to be reshuffled into their deck?", pn);
                                }
                                else
                                {
                                    this.Question = "Do you want to draw a card?";
                                    this.TextForVotingPlayers = string.Format("Should {0} draw a card?", pn);
                                }
                            }
                        }
                        else
                        {
                            // Draw decisions without an amount are treated as a single-card draw
                            // for the reshuffle check.
                            if (UIGameView.Instance.GameController.WillDrawCauseReshuffle(yesNoDecision.HeroTurnTakerController.HeroTurnTaker, 1))
                            {
                                this.Question = "Do you want to draw a card? (This will cause the trash to be reshuffled into the deck)";
                                this.TextForVotingPlayers = string.Format("Should {0} draw a card, causing their trash to be reshuffled into their deck?", pn);
                            }
                            else
                            {
                                this.Question = "Do you want to draw a card?";
                                this.TextForVotingPlayers = string.Format("Should {0} draw a card?", pn);
                            }
                        }

                        break;
                    case SelectionType.GainHP:
                        if(yesNoDecision is YesNoAmountDecision)
                        {
                            YesNoAmountDecision amountDecision = (YesNoAmountDecision)yesNoDecision;
                            // UpTo adds "up to ": Amount 3 with UpTo gives "Do you want to regain
                            // up to 3 HP?".
                            string upToText = amountDecision.UpTo ? "up to " : string.Empty;
                            this.Question = "Do you want to regain " + upToText + amountDecision.Amount + " HP?";
                            this.TextForVotingPlayers = string.Format("Should {0} regain {1}{2} HP?", pn, upToText, amountDecision.Amount);
                        }
                        else
                        {
                            this.Question = "Do you want to regain HP?";
                            this.TextForVotingPlayers = string.Format("Should {0} regain HP?", pn);
                        }
                        break;
                    case SelectionType.GetWhatYouWereLookingFor:
                        this.Question = "Did you get what you were looking for?";
                        this.TextForVotingPlayers = string.Format("Did {0} get what they were looking for?", pn);
                        break;
                    case SelectionType.HandsUpYellWoo:
                        // This type uses its own dialog and only sets the two player texts, so
                        // Question stays "Yes or No?".
                        this.PresentationStyle = DecisionPresentationStyle.HandsUpYellWooDialog;
                        this.TextForVotingPlayers = string.Format("{0} appears to be asleep at the wheel. What say you?", pn);
                        this.TextForOtherPlayers = string.Format("{0} is considering the weighty question: To woo or not to woo?", pn);
                        break;
                    case SelectionType.HighestHP:
                        if (yesNoDecision is YesNoCardDecision)
                        {
                            this.Question = "Is " + cName + " considered to have the highest hp?";
                            // The voting text names the card rather than the hero, because it asks
                            // how the card is ranked.
                            this.TextForVotingPlayers = string.Format("Should {0} be considered to have the highest hp?", cName);
                        }
                        break;
                    case SelectionType.LowestHP:
                        if (yesNoDecision is YesNoCardDecision)
                        {
                            this.Question = "Is " + cName + " considered to have the lowest hp?";
                            this.TextForVotingPlayers = string.Format("Should {0} be considered to have the lowest hp?", cName);
                        }
                        break;
                    case SelectionType.MoveCard:
                        if(yesNoDecision is YesNoAmountDecision)
                        {
                            YesNoAmountDecision amountDecision = yesNoDecision as YesNoAmountDecision;
                            string upToText = amountDecision.UpTo ? "up to " : string.Empty;
                            // With UpTo and Amount 2, the question reads "Do you want to move up
                            // to 2 cards?".
                            this.Question = "Do you want to move " + upToText + amountDecision.Amount + " cards?";
                            this.TextForVotingPlayers = string.Format("Should {0} move {1}{2} cards?", pn, upToText, amountDecision.Amount);
                        }
                        else
                        {
                            this.Question = "Do you want to move a card?";
                            this.TextForVotingPlayers = string.Format("Should {0} move a card?", pn);
                        }
                        break;
                    case SelectionType.MoveCardOnBottomOfDeck:
                        if(yesNoDecision is YesNoCardDecision)
                        {
                            this.Question = string.Format("Do you want to move {0} to the bottom of its deck?", cName);
                            this.TextForVotingPlayers = string.Format("Should {0} move {1} to the bottom of its deck?", pn, cName);
                        }
                        break;
                    case SelectionType.MoveCardToHand:
                        if(yesNoDecision is YesNoCardDecision)
                        {
                            this.Question = string.Format("Do you want to move {0} to your hand?", cName);
                            this.TextForVotingPlayers = string.Format("Should {0} move {1} to their hand?", pn, cName);
                        }
                        break;
                    case SelectionType.MoveCardToHandFromTrash:
                        if(yesNoDecision is YesNoAmountDecision)
                        {
                            YesNoAmountDecision amountDecision = (YesNoAmountDecision)yesNoDecision;
                            this.Question = string.Format("Do you want to move {0} cards from your trash to your hand?", amountDecision.Amount);
                            this.TextForVotingPlayers = string.Format("Should {0} move {1} cards from their trash to their hand?", pn, amountDecision.Amount);
                        }
                        break;
                    case SelectionType.MoveCardToUnderCard:
                        if(yesNoDecision is YesNoCardDecision)
                        {
                            this.Question = string.Format("Do you want to put {0} beneath {1}?", cName, srcName);
                            this.TextForVotingPlayers = string.Format("Should {0} put {1} beneath {2}?", pn, cName, srcName);
                        }
                        break;
                    case SelectionType.MoveUnderThisCard:
                        if (yesNoDecision is YesNoAmountDecision)
                        {
                            YesNoAmountDecision amountDecision = yesNoDecision as YesNoAmountDecision;
                            // Same up-to prefix as above. The card to move under is named from
                            // CardSource, or "this card" when there is none.
                            string upToText = amountDecision.UpTo ? "up to " : string.Empty;
                            string sourceCard = "this card";
                            if (yesNoDecision.CardSource != null && yesNoDecision.CardSource.Card != null)
                                sourceCard = yesNoDecision.CardSource.Card.Title;
                            this.Question = string.Format("Do you want to move {0}{1} cards under {2}?", upToText, amountDecision.Amount, sourceCard);
                            this.TextForVotingPlayers = string.Format("Should {0} move {1}{2} cards under {3}?", pn, upToText, amountDecision.Amount, sourceCard);
                        }
                        else
                        {
                            this.Question = "Do you want to move a card?";
                            this.TextForVotingPlayers = string.Format("Should {0} move a card?", pn);
                        }
                        break;
                    case SelectionType.PutIntoPlay:
                        this.Question = "Do you want to put a card into play?";
                        this.TextForVotingPlayers = string.Format("Should {0} put a card into play?", pn);
                        break;
                    case SelectionType.PutUnderCardIntoPlay:
                        if(yesNoDecision is YesNoCardDecision)
                        {
                            this.Question = "Do you want to put a card under " + cName + " into play?";
                            this.TextForVotingPlayers = string.Format("Should {0} put a card under {1} into play?", pn, cName);
                        }
                        else
                        {
                            this.Question = "Do you want to put a card into play?";
                            this.TextForVotingPlayers = string.Format("Should {0} put a card into play?", pn);
                        }
                        break;
                    case SelectionType.PlayCard:
                        if(yesNoDecision is YesNoCardDecision)
                        {
                            this.Question = "Do you want to play " + cName + "?";
                            this.TextForVotingPlayers = string.Format("Should {0} play {1}?", pn, cName);
                        }
                        else
                        {
                            this.Question = "Do you want to play a card?";
                            this.TextForVotingPlayers = string.Format("Should {0} play a card?", pn);
                        }
                        break;
                    case SelectionType.PlayBottomCard:
                        this.Question = "Do you want to play the bottom card of your deck?";
                        this.TextForVotingPlayers = string.Format("Should {0} play the bottom card of their deck?", pn);
                        break;
                    case SelectionType.PlayTopCard:
                        this.Question = "Do you want to play the top card?";
                        this.TextForVotingPlayers = string.Format("Should {0} play the top card?", pn);
                        break;
                    case SelectionType.PlayTopCardOfVillainDeck:
                        this.Question = "Do you want to play the top card of the villain deck?";
                        this.TextForVotingPlayers = string.Format("Should {0} play the top card of the villain deck?", pn);
                        break;
                    case SelectionType.PlayTopCardOfEnvironmentDeck:
                        this.Question = "Do you want to play the top card of the environment deck?";
                        this.TextForVotingPlayers = string.Format("Should {0} play the top card of the environment deck?", pn);
                        break;
                    case SelectionType.PlayTopCardOfVillainDeckAndEnvironmentDeck:
                        this.Question = "Do you want to play the top card of the villain and environment decks?";
                        this.TextForVotingPlayers = string.Format("Should {0} play the top card of the villain and environment decks?", pn);
                        break;
                    case SelectionType.RedirectDamage:
                        if(yesNoDecision is YesNoCardDecision && yesNoDecision.GameAction != null && yesNoDecision.GameAction is DealDamageAction)
                        {
                            var newCard = (yesNoDecision as YesNoCardDecision).Card;
                            var damage = yesNoDecision.GameAction as DealDamageAction;
                            // Spells out the damage being redirected and its new target, e.g. "Do
                            // you want to redirect 2 <type> damage aimed at T to C?".
                            this.Question = "Do you want to redirect " + damage.Amount + " " + damage.DamageType + " damage aimed at " + damage.Target.Title + " to " + newCard.Title + "?";
                            this.TextForVotingPlayers = string.Format("Should {0} redirect {1} {2} damage aimed at {3} to {4}?", pn, damage.Amount, damage.DamageType, damage.Target.Title, newCard.Title);
                        }
                        else
                        {
                            this.Question = "Do you want to redirect the damage?";
                            this.TextForVotingPlayers = string.Format("Should {0} redirect the damage?", pn);
                        }
                        break;
                    case SelectionType.RemoveCardFromGame:
                        if(yesNoDecision is YesNoCardDecision)
                        {
                            this.Question = "Do you want to remove " + cName + " from the game?";
                            this.TextForVotingPlayers = string.Format("Should {0} be removed from the game?", cName);
                        }
                        break;
                    case SelectionType.RemoveTokens:
                        if(yesNoDecision is YesNoAmountDecision)
                        {
                            YesNoAmountDecision amountDecision = yesNoDecision as YesNoAmountDecision;
                            string upToText = amountDecision.UpTo ? "up to " : string.Empty;
                            this.Question = string.Format("Do you want to remove {0}{1} tokens?", upToText, amountDecision.Amount);
                            this.TextForVotingPlayers = string.Format("Should {0} remove {1}{2} tokens?", pn, upToText, amountDecision.Amount);
                        }
                        else
                        {
                            this.Question = "Do you want to remove tokens?";
                            this.TextForVotingPlayers = string.Format("Should {0} remove tokens?", pn);
                        }

                        break;
                    case SelectionType.RemoveTokensAndRedirectDamage:
                        if(yesNoDecision is YesNoAmountDecision)
                        {
                            YesNoAmountDecision amountDecision = yesNoDecision as YesNoAmountDecision;
                            string upToText = amountDecision.UpTo ? "up to " : string.Empty;
                            this.Question = string.Format("Do you want to remove {0}{1} tokens to redirect the damage?", upToText, amountDecision.Amount);
                            this.TextForVotingPlayers = string.Format("Should {0} remove {1}{2} tokens to redirect the damage?", pn, upToText, amountDecision.Amount);
                        }
                        else
                        {
                            this.Question = "Do you want to remove tokens to redirect the damage?";
                            this.TextForVotingPlayers = string.Format("Should {0} remove tokens to redirect the damage?", pn);
                        }
                        break;
                    case SelectionType.RemoveTokensNoRedirect:
                        if (yesNoDecision is YesNoAmountDecision)
                        {
                            YesNoAmountDecision amountDecision = yesNoDecision as YesNoAmountDecision;
                            string upToText = amountDecision.UpTo ? "up to " : string.Empty;
                            this.Question = string.Format("The damage cannot be redirected. Do you want to remove {0}{1} tokens anyway to no effect?", upToText, amountDecision.Amount);
                            this.TextForVotingPlayers = string.Format("The damage cannot be redirected. Should {0} remove {1}{2} tokens anyway to no effect?", pn, upToText, amountDecision.Amount);
                        }
                        else
                        {
                            this.Question = "The damage cannot be redirected. Remove tokens anyway to no effect?";
                            this.TextForVotingPlayers = string.Format("The damage cannot be redirected. Should {0} remove tokens anyway to no effect?", pn);
                        }
                        break;
                    case SelectionType.RemoveTokensToNoEffect:
                        if (yesNoDecision is YesNoAmountDecision)
                        {
                            YesNoAmountDecision amountDecision = yesNoDecision as YesNoAmountDecision;
                            // The amount printed is the number requested, e.g. "You do not have 3
                            // tokens.".
                            this.Question = string.Format("You do not have {0} tokens. Remove them all anyway to no effect?", amountDecision.Amount);
                            this.TextForVotingPlayers = string.Format("{0} {1} not have {2} tokens. Should they remove them all anyway to no effect?", pn, doOrDoes, amountDecision.Amount);
                        }
                        else
                        {
                            this.Question = "You do not have enough tokens to remove. Remove them all anyway to no effect?";
                            this.TextForVotingPlayers = string.Format("{0} {1} not have enough tokens to remove. Should they remove them all anyway to no effect?", pn, doOrDoes);
                        }
                        break;
                    case SelectionType.SelectTarget:
                        this.Question = "Do you want to select a target?";
                        this.TextForVotingPlayers = string.Format("Should {0} select a target?", pn);
                        break;
                    case SelectionType.ShuffleCardIntoDeck:
                        if(yesNoDecision is YesNoCardDecision)
                        {
                            this.Question = string.Format("Do you want to shuffle {0} into your deck?", cName);
                            this.TextForVotingPlayers = string.Format("Should {0} shuffle {1} into their deck?", pn, cName);
                        }
                        break;
                    case SelectionType.ShuffleDeck:
                        this.Question = "Do you want to shuffle this deck?";
                        this.TextForVotingPlayers = string.Format("Should {0} shuffle this deck?", pn);
                        break;
                    case SelectionType.ShuffleTrashIntoDeck:
                        // A group decision with unanimity asks every player about their own trash
                        // and writes no voting text.
                        if(yesNoDecision.HeroTurnTakerController == null && yesNoDecision.RequireUnanimous)
                        {
                            this.Question = "Do all players want to shuffle their trash into their deck?";
                        }
                        else
                        {
                            this.Question = "Do you want to shuffle your trash into your deck?";
                            this.TextForVotingPlayers = string.Format("Should {0} shuffle their trash into their deck?", pn);
                        }
                        break;
                    case SelectionType.ShuffleVillainDeck:
                        this.Question = "Do you want to shuffle the villain deck?";
                        this.TextForVotingPlayers = string.Format("Should {0} shuffle the villain deck?", pn);
                        break;
                    case SelectionType.SkipTurn:
                        this.Question = "Do you want to skip the rest of your turn?";
                        this.TextForVotingPlayers = string.Format("Should {0} skip the rest of their turn?", pn);
                        break;
                    case SelectionType.UsePower:
                        if (yesNoDecision is YesNoCardDecision)
                        {
                            this.Question = "Do you want to use the power on " + cName + "?";
                            this.TextForVotingPlayers = string.Format("Should {0} use the power on {1}?", pn, cName);
                        }
                        else
                        {
                            this.Question = "Do you want to use a power now?";
                            this.TextForVotingPlayers = string.Format("Should {0} use a power now?", pn);
                        }
                        break;
                    case SelectionType.UsePowerTwice:
                        this.Question = "Do you want to use a power twice?";
                        this.TextForVotingPlayers = string.Format("Should {0} use a power twice?", pn);
                        if (yesNoDecision is YesNoCardDecision)
                        {
                            YesNoCardDecision c = yesNoDecision as YesNoCardDecision;
                            // For hero character cards with body text, the first body entry is
                            // quoted as the power to repeat.
                            if(c.Card.IsHeroCharacterCard && c.Card.Definition.Body.FirstOrDefault() != null)
                            {
                                string title = c.Card.Title;
                                string body = c.Card.Definition.Body.FirstOrDefault();
                                // Example: title T with body text B gives: Do you want to use T's
                                // "B" power twice?
                                this.Question = "Do you want to use " + title + "'s \"" + body + "\" power twice?";
                                this.TextForVotingPlayers = string.Format("Should {0} use {1}'s {2} power twice?", pn, title, body);
                            }
                        }
                        break;
                    case SelectionType.UsePowerAgain:
                        this.Question = "Do you want to use a power again?";
                        this.TextForVotingPlayers = string.Format("Should {0} use a power again?", pn);
                        if (yesNoDecision is YesNoCardDecision)
                        {
                            YesNoCardDecision c = yesNoDecision as YesNoCardDecision;
                            if(c.Card.IsHeroCharacterCard && c.Card.Definition.Body.FirstOrDefault() != null)
                            {
                                string title = c.Card.Title;
                                string body = c.Card.Definition.Body.FirstOrDefault();
                                // Same wording pattern as the twice case, ending in "again".
                                this.Question = "Do you want to use " + title + "'s \"" + body + "\" power again?";
                                this.TextForVotingPlayers = string.Format("Should {0} use {1}'s {2} power again?", pn, title, body);
                            }
                        }
                        break;
                    default:
                        // Unknown yes/no types keep "Yes or No?", and no voting text is set.
                        UnityEngine.Debug.LogWarning("Unhandled YesNoDecision selection type: " + yesNoDecision.SelectionType);
                        break;
                }
                // Every yes/no decision shows Yes first, then No.
                this.ButtonTitles = new string[] { "Yes", "No" }.ToList().AsReadOnly();
                // Parallel to ButtonTitles: the Yes button carries value 1 and the No button 0. A
                // reader maps a pressed button to its answer through this list.
                this.ButtonIndexes = new int[] { 1, 0 }.ToList().AsReadOnly();
            }
            else if(decision is SelectTurnPhaseDecision)
            {
                SelectTurnPhaseDecision selectTurnPhaseDecision = decision as SelectTurnPhaseDecision;
                this.PresentationStyle = DecisionPresentationStyle.List;
                this.Question = "Which phase would you like to take?";
                // Phase buttons use each phase's friendly name, in Choices order.
                this.ButtonTitles = selectTurnPhaseDecision.Choices.Select(p => p.FriendlyPhaseName).ToList().AsReadOnly();
                if(heroController != null)
                {
                    TextForOtherPlayers = string.Format("{0} {1} deciding which phase to take...", pn, isOrAre);
                    TextForVotingPlayers = string.Format("Which phase should {0} take?", pn);
                }
            }
            else
            {
                // Unknown decision types leave every field at its default from above, with
                // PresentationStyle at Window.
                UnityEngine.Debug.LogWarning("Unhandled decision: " + decision);
            }

            // Runs after every branch. A window that ShouldShowDecisionWindow rejects becomes
            // Natural, so the choice is made by interacting with the cards instead.
            if(this.PresentationStyle == DecisionPresentationStyle.Window && !this.ShouldShowDecisionWindow())
            {
                this.PresentationStyle = DecisionPresentationStyle.Natural;
            }
        }

        /// <summary>
        /// The decision this presentation describes. It is set once in the constructor and read by
        /// the multiplayer helpers and by UpdatePresentationText.
        /// </summary>
        public IDecision Decision { get; private set; }

        /// <summary>
        /// Stored so UpdatePresentationText can pass it on; nothing else in this class reads it.
        /// </summary>
        public IEnumerable<IDecision> DecisionGroup { get; private set; }

        /// <summary>
        /// Unlike the other properties it has a public setter, so the style chosen in the
        /// constructor can be changed from outside.
        /// </summary>
        public DecisionPresentationStyle PresentationStyle { get; set; }

        /// <summary>
        /// Null when no branch chose an interaction. It is set by card selection, power and ability
        /// decisions and by the natural drag cases.
        /// </summary>
        public DecisionPresentationInteraction? Interaction { get; private set; }

        /// <summary>
        /// Prefix for Question: either the hero name followed by ", ", or empty.
        /// </summary>
        public string Address { get; private set; }

        public string Question { get; private set; }

        /// <summary>
        /// Computed on each read from Address and Question, so a change to either shows up
        /// immediately.
        /// </summary>
        public string Title { get { return this.Address + this.Question; } }

        /// <summary>
        /// Only set for natural interactions; null otherwise.
        /// </summary>
        public string ActionHintText { get; private set; }

        /// <summary>
        /// Hint for the hero's detail view, set only when the deciding hero is not the active one;
        /// null in other cases.
        /// </summary>
        public string HeroDetailActionHintText { get; private set; }

        public string FullCardPrimaryAction { get; private set; }

        public bool AllowSkip { get; private set; }

        public string SkipText { get; private set; }

        public bool AllowAutoDecide { get; private set; }

        public string AutoDecideText { get; private set; }

        /// <summary>
        /// One title per choice, in choice order. Null for decision types that show no buttons,
        /// such as multi-card and ability selections.
        /// </summary>
        public ReadOnlyCollection<string> ButtonTitles { get; private set; }

        /// <summary>
        /// Only set for yes/no decisions, where it gives the answer value of each button.
        /// </summary>
        public ReadOnlyCollection<int> ButtonIndexes { get; private set; }

        /// <summary>
        /// Set for deck locations, damage types and turn takers; null for other decisions.
        /// </summary>
        public ReadOnlyCollection<Color> ButtonColors { get; private set; }

        /// <summary>
        /// The cards the player can pick. ShouldShowDecisionWindow reads this list and
        /// RestrictChoices filters it.
        /// </summary>
        public ReadOnlyCollection<Card> CardChoices { get; private set; }

        /// <summary>
        /// Set only for power decisions, in the same order as CardChoices.
        /// </summary>
        public IEnumerable<Power> PowerChoices { get; private set; }

        public Card RelatedCard { get; private set; }

        /// <summary>
        /// The subset of CardChoices allowed by the latest RestrictChoices call; null when no card
        /// restriction is active.
        /// </summary>
        public ReadOnlyCollection<Card> RestrictedCardChoices { get; private set; }

        /// <summary>
        /// Answer index set by RestrictAnswerIndex; null when answers are not restricted.
        /// </summary>
        public int? RestrictedAnswerIndex { get; private set; }

        /// <summary>
        /// True once RestrictToSkip has been called, until RemoveRestrictions clears it.
        /// </summary>
        public bool RestrictedToSkip { get; private set; }

        public string TextForOtherPlayers { get; private set; }

        public string TextForVotingPlayers { get; private set; }

        /// <summary>
        /// Marked NonSerialized so serializers that honor the attribute skip the localizer; the
        /// constructor creates it.
        /// </summary>
        [NonSerialized]
        private LocalizerHelper _actionHintLocalizer;

        /// <summary>
        /// Set by deck search and by some window fallbacks to request that identical copies be
        /// shown together.
        /// </summary>
        public bool CombineMultipleCardCopies { get; private set; }

        /// <summary>
        /// Hint set by the restrict methods and reset to None by RemoveRestrictions.
        /// </summary>
        public TutorialInteractionHint TutorialInteractionHint { get; private set; }

        /// <summary>
        /// Whether the hint's interaction is enforced; stored by the restrict methods and cleared
        /// by RemoveRestrictions.
        /// </summary>
        public bool EnforceTutorialInteraction { get; private set; }

        /// <summary>
        /// Shortcut for RestrictChoices that keeps only the cards with exactly this identifier.
        /// </summary>
        public void RestrictChoicesToIdentifier(string identifier, TutorialInteractionHint hint, bool enforceInteraction)
        {
            this.RestrictChoices(c => c.Identifier == identifier, hint, enforceInteraction);
        }

        /// <summary>
        /// Filters CardChoices into RestrictedCardChoices and stores the hint. CardChoices must be
        /// set, since Where throws ArgumentNullException on a null source. The result may be empty
        /// when nothing matches. Earlier answer-index or skip restrictions are left as they were.
        /// </summary>
        public void RestrictChoices(Func<Card, bool> predicate, TutorialInteractionHint hint, bool enforceInteraction)
        {
            this.RestrictedCardChoices = this.CardChoices.Where(predicate).ToList().AsReadOnly();
            this.TutorialInteractionHint = hint;
            this.EnforceTutorialInteraction = enforceInteraction;
        }

        /// <summary>
        /// Stores one answer index with its hint without checking it against ButtonTitles. Card and
        /// skip restrictions are left unchanged.
        /// </summary>
        public void RestrictAnswerIndex(int index, TutorialInteractionHint hint, bool enforceInteraction)
        {
            this.RestrictedAnswerIndex = index;
            this.TutorialInteractionHint = hint;
            this.EnforceTutorialInteraction = enforceInteraction;
        }

        /// <summary>
        /// Marks the decision as restricted to skipping and stores the hint. Only
        /// RemoveRestrictions turns this off again.
        /// </summary>
        public void RestrictToSkip(TutorialInteractionHint hint, bool enforceInteraction)
        {
            this.RestrictedToSkip = true;
            this.TutorialInteractionHint = hint;
            this.EnforceTutorialInteraction = enforceInteraction;
        }

        /// <summary>
        /// Clears all three kinds of restriction and the hint at once, returning the presentation
        /// to its unrestricted state.
        /// </summary>
        public void RemoveRestrictions()
        {
            this.RestrictedCardChoices = null;
            this.RestrictedAnswerIndex = null;
            this.RestrictedToSkip = false;
            this.TutorialInteractionHint = TutorialInteractionHint.None;
            this.EnforceTutorialInteraction = false;
        }

        /// <summary>
        /// Readable name for a location. A location owned by a card is named by its owner; other
        /// locations are named by kind. For decks, toBottom picks the end: true gives "Bottom of
        /// Deck", false "Top of Deck" and null just "Deck". Unlisted kinds use the enum name.
        /// </summary>
        public static string FriendlyLocationName(Location location, bool? toBottom)
        {
            if(location.OwnerCard == null)
            {
                switch(location.Name)
                {
                    case LocationName.NextToCard:
                        return "Next to";
                    case LocationName.OutOfGame:
                        return "Out of Game";
                    case LocationName.PlayArea:
                        return "In Play";
                    case LocationName.Deck:
                    case LocationName.SubDeck:
                        if (toBottom.HasValue)
                        {
                            if (toBottom.Value)
                            {
                                return "Bottom of Deck";
                            }
                            return "Top of Deck";
                        }
                        return "Deck";
                    default:
                        return location.Name.ToString();
                }
            }

            return location.OwnerName;
        }

        /// <summary>
        /// True outside a multiplayer room. Inside a room it is true only when the decision has a
        /// hero and this client controls that hero, so group decisions without a hero are never
        /// made alone.
        /// </summary>
        public bool AllowedToMakeDecisionUnilaterally
        {
            get
            {
                bool allowed = true;
                if(MultiplayerManager.IsInRoom)
                {
                    var heroController = this.Decision.HeroTurnTakerController;
                    if(heroController == null || !MultiplayerManager.IsControllingHero(heroController.TurnTaker.Identifier))
                    {
                        allowed = false;
                    }
                }
                return allowed;
            }
        }

        /// <summary>
        /// True only in a room, for a hero decision whose hero this client does not control and
        /// whose player is not AFK. That is the case where another present player decides.
        /// </summary>
        public bool IsUnilateralDecisionForAnotherPlayer
        {
            get
            {
                bool differentPlayerInCharge = false;
                if(MultiplayerManager.IsInRoom)
                {
                    var heroController = this.Decision.HeroTurnTakerController;
                    if(heroController != null && !MultiplayerManager.IsControllingHero(heroController.TurnTaker.Identifier) && !MultiplayerManager.IsAfk(heroController.HeroTurnTaker))
                    {
                        differentPlayerInCharge = true;
                    }
                }
                return differentPlayerInCharge;
            }
        }

        /// <summary>
        /// Returns basic unless this client is in a room and does not control the hero. Then it
        /// returns "Suggest" when another present player decides, or "Vote" when there is no hero
        /// or the hero's player is AFK. For example, another player's hero gives "Suggest" instead
        /// of "Select\nCard".
        /// </summary>
        private string GetActionString(string basic)
        {
            var heroController = this.Decision.HeroTurnTakerController;
            if(MultiplayerManager.IsInRoom)
            {
                if(heroController == null || !MultiplayerManager.IsControllingHero(heroController.HeroTurnTaker.Identifier))
                {
                    // This controller is not controlling this hero.
                    if(this.IsUnilateralDecisionForAnotherPlayer)
                    {
                        return "Suggest";
                    }
                    if(heroController == null || MultiplayerManager.IsAfk(heroController.HeroTurnTaker))
                    {
                        return "Vote";
                    }
                }
            }
            return basic;
        }

        /// <summary>
        /// Returns false only for a card selection whose choices all pass IsClosedHandView and
        /// whose hero is not AFK; the constructor then switches a Window style to Natural. Every
        /// other decision keeps its window.
        /// </summary>
        private bool ShouldShowDecisionWindow()
        {
            if (this.Decision is SelectCardDecision && this.CardChoices != null && this.CardChoices.All(c => MultiplayerManager.IsClosedHandView(c)) &&  this.Decision.HeroTurnTakerController != null && !MultiplayerManager.IsAfk(this.Decision.HeroTurnTakerController.HeroTurnTaker))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Natural interaction is refused only in a room when the deciding hero's player is AFK.
        /// Outside rooms, or without a hero, it is allowed.
        /// </summary>
        private bool CanUseNaturalDecision()
        {
            bool natural = true;
            if(MultiplayerManager.IsInRoom && this.Decision.HeroTurnTakerController != null && MultiplayerManager.IsAfk(this.Decision.HeroTurnTakerController.HeroTurnTaker))
            {
                natural = false;
            }

            return natural;
        }

        /// <summary>
        /// Rebuilds a fresh presentation from the same decision so the texts reflect the current
        /// multiplayer and game state, then copies only the texts, labels and button titles. Style,
        /// interaction, card and power choices, colors, button indexes and any restrictions keep
        /// their current values.
        /// </summary>
        public void UpdatePresentationText()
        {
            // The temporary instance runs the whole constructor again, including its log warnings
            // for unhandled types.
            UIDecisionPresentation newPresentation = new UIDecisionPresentation(this.Decision, this.DecisionGroup);
            this.Question = newPresentation.Question;
            this.ActionHintText = newPresentation.ActionHintText;
            this.Address = newPresentation.Address;
            this.HeroDetailActionHintText = newPresentation.HeroDetailActionHintText;
            this.FullCardPrimaryAction = newPresentation.FullCardPrimaryAction;
            this.SkipText = newPresentation.SkipText;
            this.AutoDecideText = newPresentation.AutoDecideText;
            this.ButtonTitles = newPresentation.ButtonTitles;
            this.TextForOtherPlayers = newPresentation.TextForOtherPlayers;
            this.TextForVotingPlayers = newPresentation.TextForVotingPlayers;
        }
    }
}
