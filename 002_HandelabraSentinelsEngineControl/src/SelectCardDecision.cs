/*
 * Holds a choice of one card. Choices filters the stored list by AdditionalCriteria and by
 * visibility each time it is read, so later changes to the criteria take effect at once. The
 * SelectedCard setter logs an error for a card outside the filtered choices but stores it anyway,
 * and it records the card's play index. Index turns the selection back into a position, falling
 * back to the unfiltered snapshot. The decision is complete once selection is finished, a card is
 * chosen or it was decided automatically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// A choice of one card among Choices. Index is a position in the filtered Choices, the
    /// list that ChooseIndex reads.
    /// </summary>
    public class SelectCardDecision : DecisionBase
    {
        /// <summary>
        /// This is the unfiltered list as given, written through the Choices setter.
        /// </summary>
        private IEnumerable<Card> _choices = null;
        private Card _selectedCard = null;

        public SelectCardDecision(GameController gameController, HeroTurnTakerController controller, SelectionType type, IEnumerable<Card> choices, bool isOptional = false, bool allowAutoDecide = false, Func<Card, bool> additionalCriteria = null, GameAction gameAction = null, IEnumerable<DealDamageAction> dealDamageInfo = null, string overrideIdentifier = null, Func<string> extraInfo = null, bool maintainCardOrder = false, bool actionCanBeCancelled = true, CardSource cardSource = null)
            : base(gameController, controller, cardSource, overrideIdentifier, gameAction, null, dealDamageInfo)
        {
            SelectionType = type;
            Choices = choices;
            // This snapshot ignores AdditionalCriteria and visibility. Index falls back to it only
            // when the card is not in the filtered Choices.
            OriginalChoices = choices.ToList();
            IsOptional = isOptional;
            AdditionalCriteria = additionalCriteria;
            AllowAutoDecide = allowAutoDecide;
            SequenceIndex = null;
            ExtraInfo = extraInfo;
            this.MaintainCardOrder = maintainCardOrder;
            this.ActionCanBeCancelled = actionCanBeCancelled;
        }

        public Func<Card, bool> AdditionalCriteria { get; set; }

        public IEnumerable<Card> Choices
        {
            get
            {
                // For example, with three stored cards and criteria that reject one, two cards
                // remain, at positions 0 and 1.
                IEnumerable<Card> choices = _choices;
                if (this.AdditionalCriteria != null)
                {
                    choices = choices.Where(AdditionalCriteria);
                }
                return choices.Where(c => GameController.IsCardVisibleToCardSource(c, CardSource));
            }
            set
            {
                _choices = value;
            }
        }

        public IEnumerable<Card> OriginalChoices { get; private set; }

        public override int? Index
        {
            get
            {
                // A selected card that the criteria now reject gets its position in
                // OriginalChoices, which may differ from its filtered position. A card in neither
                // list logs a warning and gives null.
                if (SelectedCard != null)
                {
                    if (this.Choices.Contains(SelectedCard))
                    {
                        return this.Choices.IndexOf(SelectedCard);
                    }
                    else if (this.OriginalChoices.Contains(SelectedCard))
                    {
                        return this.OriginalChoices.IndexOf(SelectedCard);
                    }
                    else
                    {
                        Log.Warning("Choices do not include: " + SelectedCard.Title);
                    }
                }
                return null;
            }
        }

        public override bool Completed
        {
            get
            {
                // FinishedSelecting lets an optional decision complete without any card.
                return FinishedSelecting || SelectedCard != null || AutoDecided;
            }
        }

        public override Card SelectedCard
        {
            get
            {
                return _selectedCard;
            }
            set
            {
                List<Card> choices = Choices.ToList();

                // An invalid choice is logged but not rejected, and it is still stored below.
                if (value != null && !choices.Contains(value))
                {
                    Log.Error("The player somehow selected the card " + value.Title + " even though it was not one of the choices of a decision!");
                    Log.Error("Valid choices were: " + choices.Select(c => c.Title).ToCommaList() + ".");
                }

                _selectedCard = value;

                // Setting null leaves the previous PlayIndexOfSelectedCard in place.
                if (_selectedCard != null)
                {
                    PlayIndexOfSelectedCard = _selectedCard.PlayIndex;
                }
            }
        }

        public int? PlayIndexOfSelectedCard { get; private set; }

        public SelectionType? SecondarySelectionType { get; set; }

        public bool MaintainCardOrder { get; private set; }

        public bool ActionCanBeCancelled { get; private set; }

        public override void ChooseIndex(int index)
        {
            // An out-of-range index sets a null selection without logging an error.
            SelectedCard = Choices.ElementAtOrDefault(index);
        }

        public override string ToString()
        {
            string controller = this.HeroTurnTakerController != null ? this.HeroTurnTakerController.Name : "GameController";
            return string.Format("[SelectCardDecision, ID={0}, Hero={1}, SelectionType={2}, IsOptional={3}, CardSource={4}]", this.DecisionIdentifier, controller, this.SelectionType, IsOptional, CardSource);
        }
        
    }
}
