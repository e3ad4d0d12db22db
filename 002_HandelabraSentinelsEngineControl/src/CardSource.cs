/*
 * A CardSource records which card controller caused an effect, along with context such as flipped
 * state, power, limitation, associated card sources, triggers, decisions, action sources and a
 * status effect. Associated sources form a tree. CardSourceChain flattens that tree depth-first
 * with this source first, and both AllowReplacements and FindMostRecentDecisionSource walk the
 * flattened chain. Each instance takes its number from a static counter when constructed, so
 * clones get fresh identifiers. The list fields are created in the constructor and afterwards are
 * only added to or filtered through the Add and Remove methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class CardSource : ICloneable
    {
        public enum Limitation
        {
            BeforeDestroyed,
            NoReplacements,
            Play,
            Trigger,
            WhenDestroyed,
            AfterDestroyed
        }

        /// <summary>
        /// Counter shared by every instance. The constructor reads it and then increments it, so if
        /// it holds 5 the new instance gets 5 and the counter becomes 6.
        /// </summary>
        public static int LatestIdentifier { get; set; }
        public int Identifer { get; private set; }
        /// <summary>
        /// Card and the other controller-derived properties return null instead of throwing when no
        /// controller is set.
        /// </summary>
        public Card Card { get { return CardController == null ? null : CardController.CardWithoutReplacements; } }

        public CardController CardController { get; private set; }
        public GameController GameController { get { return CardController == null ? null : CardController.GameController; } }
        public HeroTurnTakerController HeroTurnTakerController { get { return CardController == null ? null : CardController.HeroTurnTakerController; } }
        /// <summary>
        /// Null means no flipped state was supplied.
        /// </summary>
        public bool? IsFlipped { get; private set; }
        public bool IsForStatusEffect { get { return StatusEffectSource != null; } }
        public TurnTakerController TurnTakerController { get { return CardController == null ? null : CardController.TurnTakerController; } }
        public bool CanPerformActionsFromOtherSide { get; private set; }
        public Power PowerSource { get; private set; }

        /// <summary>
        /// Direct children only; deeper sources are reached through each child's own list.
        /// </summary>
        private List<CardSource> _associatedCardSources;
        public IEnumerable<CardSource> AssociatedCardSources { get { return _associatedCardSources; } }

        private List<StatusEffectController> _associatedStatusEffectControllers;
        public IEnumerable<StatusEffectController> AssociatedStatusEffectControllers { get { return _associatedStatusEffectControllers; } }

        private List<ITrigger> _associatedTriggers;
        public IEnumerable<ITrigger> AssociatedTriggers { get { return _associatedTriggers; } }

        /// <summary>
        /// Builds a new list on every read: this source first, then each associated source's chain
        /// in order, recursively. If A has children B and C, and B has child D, the result is A, B,
        /// D, C. A source reachable along two paths appears twice.
        /// </summary>
        public IEnumerable<CardSource> CardSourceChain
        {
            get
            {
                var result = new List<CardSource> { this };
                foreach (var cardSource in AssociatedCardSources)
                    result.AddRange(cardSource.CardSourceChain);
                return result;
            }
        }
        public Limitation? SourceLimitation { get; set; }
        /// <summary>
        /// If the controller's override is true, replacements are always allowed. If it is null or
        /// false, they are allowed unless some source in the chain carries NoReplacements. Unlike
        /// the guarded properties above, this dereferences CardController directly, so a controller
        /// is required.
        /// </summary>
        public bool AllowReplacements { get { return (CardController.OverrideAllowReplacements == null || CardController.OverrideAllowReplacements == false) ? !(CardSourceChain.Any((CardSource cs) => cs.SourceLimitation != null && cs.SourceLimitation == Limitation.NoReplacements)) : true; } }

        private List<IDecision> _decisionSources;
        public IEnumerable<IDecision> DecisionSources { get { return _decisionSources; } }

        public IEnumerable<string> VillainCharacterIdentifiers { get; private set; }

        public IEnumerable<GameAction> ActionSources { get; private set; }
        public StatusEffect StatusEffectSource { get; private set; }

        public GameAction GameAction { get; set; }

        /// <summary>
        /// The trigger, decision and associated-source lists are always created, and ActionSources
        /// defaults to an empty array, so those are never null. VillainCharacterIdentifiers and
        /// StatusEffectSource may stay null.
        /// </summary>
        public CardSource(CardController cardController, bool? isFlipped = null, bool canPerformActionsFromOtherSide = false, IEnumerable<CardSource> associatedCardSources = null, Power powerSource = null, Limitation? reason = null, IEnumerable<ITrigger> associatedTriggers = null, IEnumerable<IDecision> decisionSources = null, IEnumerable<string> villainCharacterIdentifiers = null, IEnumerable<GameAction> actionSources = null, StatusEffect statusEffectSource = null)
        {
            CardController = cardController;
            IsFlipped = isFlipped;
            CanPerformActionsFromOtherSide = canPerformActionsFromOtherSide;
            PowerSource = powerSource;
            _associatedCardSources = new List<CardSource>();
            // Goes through AddAssociatedCardSources so that repeated entries in the argument are
            // stored once.
            if (associatedCardSources != null && associatedCardSources.Count() > 0)
                AddAssociatedCardSources(associatedCardSources);
            _associatedStatusEffectControllers = new List<StatusEffectController>();
            Identifer = LatestIdentifier++;
            SourceLimitation = reason;
            _associatedTriggers = new List<ITrigger>();
            if (associatedTriggers != null)
                _associatedTriggers.AddRange(associatedTriggers);
            _decisionSources = new List<IDecision>();
            if (decisionSources != null)
                _decisionSources.AddRange(decisionSources);
            VillainCharacterIdentifiers = villainCharacterIdentifiers;
            if (actionSources != null)
                ActionSources = actionSources;
            else
                ActionSources = new GameAction[0];
            StatusEffectSource = statusEffectSource;
        }

        public void AddAssociatedCardSource(CardSource associatedCardSource)
        {
            // CardSource does not override Equals, so this is a reference check: the same instance
            // added twice is stored once, but an equal-looking clone is stored alongside it.
            if (!_associatedCardSources.Contains(associatedCardSource))
            {
                _associatedCardSources.Add(associatedCardSource);
            }
        }

        public void AddAssociatedCardSources(IEnumerable<CardSource> associatedCardSources)
        {
            associatedCardSources.ForEach(cs => AddAssociatedCardSource(cs));
        }

        public void RemoveAssociatedCardSourcesWhere(Func<CardSource, bool> criteria)
        {
            // Matches are copied with ToList first, so removing them does not change the list
            // while Where is still enumerating it.
            _associatedCardSources.Where(criteria).ToList().ForEach(m => _associatedCardSources.Remove(m));
        }

        public void AddAssociatedStatusEffectController(StatusEffectController associatedSEC)
        {
            _associatedStatusEffectControllers.Add(associatedSEC);
        }

        public override string ToString()
        {
            string associatedString = "";
            if (AssociatedCardSources.Count() > 0)
            {
                // Associated sources with no controller or card are left out of the text. The
                // primary CardController on the last line is not guarded in the same way, so
                // ToString needs one.
                var verifiedAssociatedCardSources = AssociatedCardSources.Where(cs => cs != null && cs.CardController != null && cs.CardController.CardWithoutReplacements != null);
                associatedString = ", Associated=" + verifiedAssociatedCardSources.Select(cs => cs.CardController.CardWithoutReplacements.Title).ToCommaList();
            }
            if (SourceLimitation.HasValue)
            {
                associatedString += ", Limitation= " + SourceLimitation.Value;
            }
            return string.Format("[CardSource: ID={0}, CardController={1}{2}]", Identifer, CardController.CardWithoutReplacements.Title, associatedString);
        }

        public void AddDecisionSource(IDecision decision)
        {
            _decisionSources.Add(decision);
        }

        /// <summary>
        /// Returns the hero controller of the decision found by FindMostRecentDecisionSource, or
        /// null if no decision exists anywhere in the chain.
        /// </summary>
        public HeroTurnTakerController FindMostRecentDecisionMaker()
        {
            var decisionSource = FindMostRecentDecisionSource();
            if (decisionSource != null)
            {
                return decisionSource.HeroTurnTakerController;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Prefers the last decision added to this source. Otherwise it walks the chain from its
        /// end backward, skipping itself, and returns the first decision found by recursing into
        /// each source. With chain A, B, D, C, the order checked is C, D, then B.
        /// </summary>
        public IDecision FindMostRecentDecisionSource()
        {
            IDecision result = null;
            // LastOrDefault picks the most recently added decision, not the first one.
            var firstDecision = DecisionSources.LastOrDefault();
            if (firstDecision != null)
            {
                result = firstDecision;
            }
            else
            {
                foreach (var associatedCardSource in CardSourceChain.Reverse())
                {
                    // This source is skipped because its own decision list has just been found
                    // empty.
                    if (associatedCardSource != this)
                    {
                        var decisionSource = associatedCardSource.FindMostRecentDecisionSource();
                        if (decisionSource != null)
                        {
                            result = decisionSource;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets a new Identifer. Triggers, villain identifiers, action sources and the status
        /// effect source are not carried over.
        /// </summary>
        public object Clone()
        {
            // The constructor copies the associated sources and decisions into new lists. The
            // clone therefore shares the same CardSource and decision objects, but adding to one
            // list does not change the other.
            return new CardSource(CardController, IsFlipped, CanPerformActionsFromOtherSide, 
                   AssociatedCardSources, PowerSource, SourceLimitation,
                   null /*trigger lists can't be cloned right here */, DecisionSources);
        }

        /// <summary>
        /// Checks only the direct associated sources, not the deeper chain.
        /// </summary>
        public bool DoesAssociatedCardSourcesContain(CardController cardController)
        {
            return AssociatedCardSources.Select(cs => cs.CardController)
                                        .Any(cc => cc == cardController);
        }

        public void SetStatusEffectSource(StatusEffect effect)
        {
            StatusEffectSource = effect;
        }
    }
}
