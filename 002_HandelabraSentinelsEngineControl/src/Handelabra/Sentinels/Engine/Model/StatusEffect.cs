/*
 * Abstract base for game effects that last until some condition ends them. The constructor and
 * OnDeserialization make sure every expiry criteria object is non-null, and the Until helpers fill
 * those criteria to set when the effect ends. Subclasses override IsSameAs, IsRedundant,
 * CombineWithExistingInstance and CombineWithStatusEffect, so that an effect can be compared with,
 * dropped in favour of, or merged into one already present. ReplaceReferences swaps card
 * references in the expiry criteria when one card stands in for another.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public abstract class StatusEffect : IDeserializationCallback
    {
        public StatusEffect()
        {
            this.ToTurnPhaseExpiryCriteria = new TurnPhaseCriteria();
            this.FromTurnPhaseExpiryCriteria = new TurnPhaseCriteria();
            this.CardDestroyedExpiryCriteria = new CardDestroyedExpiryCriteria();
            this.TargetRemovedExpiryCriteria = new TargetRemovedExpiryCriteria();
            this.CardMovedExpiryCriteria = new CardMovedExpiryCriteria();
            this.CardFlippedExpiryCriteria = new CardFlippedExpiryCriteria();
            this.TargetLeavesPlayExpiryCriteria = new TargetLeavesPlayExpiryCriteria();
            this.StatusEffectEndsExpiryCriteria = new StatusEffectEndsExpiryCriteria();
            this.UsePowerExpiryCriteria = new UsePowerCriteria();
            this.DoesDealDamage = false;
        }

        /// <summary>
        /// A public field rather than a property, left at its default enum value unless something
        /// sets it.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public BeforeOrAfter BeforeOrAfter;

        public virtual bool PerformsImmediateAction
        {
            get
            {
                return false;
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string Identifier
        {
            get;
            set;
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        [Obsolete("Not to be used. This was in a release build of the game, so it needs to remain forever for compatibility with old save games.", true)]
        public bool CombineWithSameIdentifier { get; set; }

        /// <summary>
        /// False by default, so effects of the same kind are kept separately. Subclasses that can
        /// merge return true and implement CombineWithStatusEffect.
        /// </summary>
        public virtual bool CombineWithExistingInstance
        {
            get
            {
                return false;
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public CardDestroyedExpiryCriteria CardDestroyedExpiryCriteria { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public CardMovedExpiryCriteria CardMovedExpiryCriteria { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public TargetLeavesPlayExpiryCriteria TargetLeavesPlayExpiryCriteria { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public StatusEffectEndsExpiryCriteria StatusEffectEndsExpiryCriteria { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public CardFlippedExpiryCriteria CardFlippedExpiryCriteria { get; set; }


        [System.Reflection.Obfuscation(Exclude = true)]
        public UsePowerCriteria UsePowerExpiryCriteria { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public Card CardSource { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public TurnPhaseCriteria FromTurnPhaseExpiryCriteria { get; set; }

        /// <summary>
        /// Null means there is no use limit. A value of exactly 1 makes TheNextString produce 'the
        /// next ', and any value makes a reduction combinable.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public int? NumberOfUses { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public TargetRemovedExpiryCriteria TargetRemovedExpiryCriteria { get; set; }
        
        [System.Reflection.Obfuscation(Exclude = true)]
        public TurnPhaseCriteria ToTurnPhaseExpiryCriteria { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public StatusEffectPriority? Priority { get; set; }

        public virtual bool GeneratesTriggers
        {
            get
            {
                return true;
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public virtual bool DoesDealDamage { get; set; }

        /// <summary>
        /// ANDs together the comparisons of the turn-phase, destroyed, moved, removed, leaves-play,
        /// effect-ends and use-power criteria. CardFlippedExpiryCriteria is not part of this
        /// comparison.
        /// </summary>
        public virtual bool IsSameAs(StatusEffect other)
        {
            bool isSameAs = true;
            isSameAs &= this.ToTurnPhaseExpiryCriteria.IsSameAs(other.ToTurnPhaseExpiryCriteria);
            isSameAs &= this.FromTurnPhaseExpiryCriteria.IsSameAs(other.FromTurnPhaseExpiryCriteria);
            isSameAs &= this.CardDestroyedExpiryCriteria.IsSameAs(other.CardDestroyedExpiryCriteria);
            isSameAs &= this.CardMovedExpiryCriteria.IsSameAs(other.CardMovedExpiryCriteria);
            isSameAs &= this.TargetRemovedExpiryCriteria.IsSameAs(other.TargetRemovedExpiryCriteria);
            isSameAs &= this.TargetLeavesPlayExpiryCriteria.IsSameAs(other.TargetLeavesPlayExpiryCriteria);
            isSameAs &= this.StatusEffectEndsExpiryCriteria.IsSameAs(other.StatusEffectEndsExpiryCriteria);
            isSameAs &= this.UsePowerExpiryCriteria.IsSameAs(other.UsePowerExpiryCriteria);
            return isSameAs;
        }

        /// <summary>
        /// By default an effect is never redundant; subclasses can return true when an existing
        /// effect already covers this one.
        /// </summary>
        public virtual bool IsRedundant(IEnumerable<StatusEffect> otherStatusEffects)
        {
            return false;
        }

        /// <summary>
        /// Restores any expiry criteria that deserialized as null, e.g. when the serialized data
        /// lacked the field, so each criteria object is non-null just as after the constructor.
        /// </summary>
        void IDeserializationCallback.OnDeserialization(object sender)
        {
            if (this.ToTurnPhaseExpiryCriteria == null)
            {
                this.ToTurnPhaseExpiryCriteria = new TurnPhaseCriteria();
            }

            if (this.FromTurnPhaseExpiryCriteria == null)
            {
                this.FromTurnPhaseExpiryCriteria = new TurnPhaseCriteria();
            }

            if (this.CardDestroyedExpiryCriteria == null)
            {
                this.CardDestroyedExpiryCriteria = new CardDestroyedExpiryCriteria();
            }

            if (this.TargetRemovedExpiryCriteria == null)
            {
                this.TargetRemovedExpiryCriteria = new TargetRemovedExpiryCriteria();
            }

            if (this.CardMovedExpiryCriteria == null)
            {
                this.CardMovedExpiryCriteria = new CardMovedExpiryCriteria();
            }

            if (this.CardFlippedExpiryCriteria == null)
            {
                this.CardFlippedExpiryCriteria = new CardFlippedExpiryCriteria();
            }

            if (this.TargetLeavesPlayExpiryCriteria == null)
            {
                this.TargetLeavesPlayExpiryCriteria = new TargetLeavesPlayExpiryCriteria();
            }

            if (this.StatusEffectEndsExpiryCriteria == null)
            {
                this.StatusEffectEndsExpiryCriteria = new StatusEffectEndsExpiryCriteria();
            }

            if (this.UsePowerExpiryCriteria == null)
            {
                this.UsePowerExpiryCriteria = new UsePowerCriteria();
            }
        }

        /// <summary>
        /// The default only logs a warning; types that report CombineWithExistingInstance as true
        /// override this to do the merge.
        /// </summary>
        public virtual void CombineWithStatusEffect(StatusEffect se)
        {
            Log.Warning("Empty implementation of CombineWithStatusEffect was called between '" + this.ToString() + "' and '" + se.ToString() + "'.");
        }

        /// <summary>
        /// Returns 'the next ' only when NumberOfUses is exactly 1. Null or any other count, e.g.
        /// 2, gives an empty string.
        /// </summary>
        public string TheNextString()
        {
            if (this.NumberOfUses.HasValue)
            {
                if (this.NumberOfUses.Value == 1)
                {
                    return "the next ";
                }
            }

            return "";
        }

        /// <summary>
        /// Sets the effect to end at the start phase of the given turn taker's turn. If that turn
        /// taker is active right now, the current round is stored as excluded, so the turn already
        /// under way does not count as the next one.
        /// </summary>
        public void UntilStartOfNextTurn(TurnTaker turnTaker)
        {
            this.ToTurnPhaseExpiryCriteria.Phase = Phase.Start;
            this.ToTurnPhaseExpiryCriteria.TurnTaker = turnTaker;
            if (turnTaker.Game.ActiveTurnTaker == turnTaker)
            {
                this.ToTurnPhaseExpiryCriteria.ExcludeRoundNumber = turnTaker.Game.Round;
            }
        }

        /// <summary>
        /// Same as above but for the end phase. Without the excluded round, an effect created
        /// during the turn taker's own turn would match the end of that same turn.
        /// </summary>
        public void UntilEndOfNextTurn(TurnTaker turnTaker)
        {
            this.ToTurnPhaseExpiryCriteria.Phase = Phase.End;
            this.ToTurnPhaseExpiryCriteria.TurnTaker = turnTaker;
            if (turnTaker.Game.ActiveTurnTaker == turnTaker)
            {
                this.ToTurnPhaseExpiryCriteria.ExcludeRoundNumber = turnTaker.Game.Round;
            }
        }

        /// <summary>
        /// Sets the separate From criteria, leaving in place any To expiry set by the methods
        /// above.
        /// </summary>
        public void UntilEndOfPhase(TurnTaker turnTaker, Phase phase)
        {
            this.FromTurnPhaseExpiryCriteria.Phase = phase;
            this.FromTurnPhaseExpiryCriteria.TurnTaker = turnTaker;
        }

        /// <summary>
        /// Sets only NotTurnTaker, to whoever is active when this is called; game must be non-null.
        /// </summary>
        public void UntilThisTurnIsOver(Game game)
        {
            this.ToTurnPhaseExpiryCriteria.NotTurnTaker = game.ActiveTurnTaker;
        }

        /// <summary>
        /// Overwrites any card set earlier, so only the last card passed is tracked. Both flags
        /// require the move to go from in play to out of play.
        /// </summary>
        public void UntilCardLeavesPlay(Card card)
        {
            this.CardMovedExpiryCriteria.Card = card;
            this.CardMovedExpiryCriteria.FromInPlay = true;
            this.CardMovedExpiryCriteria.ToOutOfPlay = true;
        }

        /// <summary>
        /// Appends rather than overwrites, creating the list on first use, so several cards can
        /// each end the effect. The same card can be added more than once.
        /// </summary>
        public void UntilTargetLeavesPlay(Card card)
        {
            if (this.TargetLeavesPlayExpiryCriteria.IsOneOfTheseCards == null)
            {
                this.TargetLeavesPlayExpiryCriteria.IsOneOfTheseCards = new List<Card>();
            }
            this.TargetLeavesPlayExpiryCriteria.IsOneOfTheseCards.Add(card);
        }

        /// <summary>
        /// Replaces any previously linked effect.
        /// </summary>
        public void UntilEffectExpires(StatusEffect se)
        {
            this.StatusEffectEndsExpiryCriteria.Effect = se;
        }

        /// <summary>
        /// Updates the destroyed, moved, removed and leaves-play criteria; the other expiry
        /// criteria are not touched here.
        /// </summary>
        public virtual void ReplaceReferences(Card fromCard, Card toCard)
        {
            this.CardDestroyedExpiryCriteria.ReplaceReferences(fromCard, toCard);
            this.CardMovedExpiryCriteria.ReplaceReferences(fromCard, toCard);
            this.TargetRemovedExpiryCriteria.ReplaceReferences(fromCard, toCard);
            this.TargetLeavesPlayExpiryCriteria.ReplaceReferences(fromCard, toCard);
        }

        /// <summary>
        /// Does nothing by default; DealDamageStatusEffect overrides it to add the expiries implied
        /// by its criteria.
        /// </summary>
        public virtual void CreateImplicitExpiryConditions()
        {
        }
    }
}
