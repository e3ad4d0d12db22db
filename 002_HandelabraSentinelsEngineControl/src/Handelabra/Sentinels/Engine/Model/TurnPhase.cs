/*
 * Tracks one phase of a turn for one turn taker, and how many actions that phase still allows. The
 * remaining count is the root, or the number of matching cards in the game if a card criteria is
 * set, plus modifiers, minus actions used; when no base exists, the result is null. SkipPhase
 * clears the counters and marks the phase skipped, while ResetPhaseActionProperties returns the
 * counters and flags to their freshly constructed state. A phase created with a source card is
 * ephemeral. PhaseExtensions supplies the display names that FriendlyPhaseName builds on.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Reflection;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class TurnPhase : ISerializable
    {
        /// <summary>
        /// When this is null and no override criteria is set, GetPhaseActionCount returns null
        /// whatever the modifiers and used values are.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int? PhaseActionCountRoot { get; set; }
        /// <summary>
        /// When set, this replaces the root with a live count of matching cards in the game,
        /// recounted on every GetPhaseActionCount call.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public CardCriteria OverrideBaseCountWithNumberOfMatchingCards { get; set; }
        [Obfuscation(Exclude = true)]
        public int? PhaseActionCountModifiers { get; set; }
        /// <summary>
        /// Actions already taken in this phase, subtracted from the base plus modifiers. A null
        /// value counts as 0.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int? PhaseActionCountUsed { get; set; }

        /// <summary>
        /// Set to true by the constructor and by ResetPhaseActionProperties. Deserialization gives
        /// false when the value is absent.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool CanPerformAction { get; set; }

        [Obfuscation(Exclude = true)]
        public bool WasSkipped { get; set; }
        
        [Obfuscation(Exclude = true)]
        public Phase Phase { get; private set; }
        [Obfuscation(Exclude = true)]
        public TurnTaker TurnTaker { get; private set; }

        [Obfuscation(Exclude = true)]
        public bool IsEphemeral { get { return EphemeralSource != null; } }

        [Obfuscation(Exclude = true)]
        public Card EphemeralSource { get; private set; }

        public string FriendlyPhaseName
        {
            get
            {
                string phaseName = Phase.ToFriendlyString();
                // The name is pluralized only for counts above 1 in the PlayCard, UsePower and
                // DrawCard phases. For example, a root of 2, modifiers of 1 and 1 used gives "Play
                // 2 Cards", while a count of 1, 0 or null keeps "Play a Card".
                int? count = GetPhaseActionCount();
                if (count != null && count > 1)
                {
                    switch (Phase)
                    {
                        case Phase.PlayCard:
                            phaseName = string.Format("Play {0} Cards", count);
                            break;
                        case Phase.UsePower:
                            phaseName = string.Format("Use {0} Powers", count);
                            break;
                        case Phase.DrawCard:
                            phaseName = string.Format("Draw {0} Cards", count);
                            break;
                    }
                }

                return phaseName;
            }
        }

        public bool IsDrawCard { get { return Phase == Phase.DrawCard; } }
        public bool IsEnd { get { return Phase == Phase.End; } }
        public bool IsEnvironment { get { return TurnTaker.IsEnvironment; } }
        public bool IsHero { get { return TurnTaker.IsHero; } }
        public bool IsPlayCard { get { return Phase == Phase.PlayCard; } }
        public bool IsStart { get { return Phase == Phase.Start; } }
        public bool IsUseIncapacitatedAbility { get { return Phase == Phase.UseIncapacitatedAbility; } }
        public bool IsUsePower { get { return Phase == Phase.UsePower; } }
        public bool IsVillain { get { return TurnTaker.IsVillain; } }
        public bool IsVillainTeam { get { return TurnTaker.IsVillainTeam; } }

        /// <summary>
        /// A non-null ephemeralSource makes IsEphemeral true. No action counts are set, so
        /// GetPhaseActionCount returns null until a root or a criteria is assigned.
        /// </summary>
        public TurnPhase(TurnTaker turnTaker, Phase phase, Card ephemeralSource = null)
        {
            TurnTaker = turnTaker;
            Phase = phase;
            CanPerformAction = true;
            EphemeralSource = ephemeralSource;
        }


        #region GetObject Serialization Data

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.SaveProperty(info, "PhaseActionCountRoot", PhaseActionCountRoot);
            SerializationHelper.SaveProperty(info, "OverrideBaseCountWithNumberOfMatchingCards", OverrideBaseCountWithNumberOfMatchingCards);
            SerializationHelper.SaveProperty(info, "PhaseActionCountModifiers", PhaseActionCountModifiers);
            SerializationHelper.SaveProperty(info, "PhaseActionCountUsed", PhaseActionCountUsed);
            SerializationHelper.SaveProperty(info, "CanPerformAction", CanPerformAction);
            SerializationHelper.SaveProperty(info, "WasSkipped", WasSkipped);
            SerializationHelper.SaveProperty(info, "Phase", Phase);
            SerializationHelper.SaveProperty(info, "TurnTaker", TurnTaker);
            SerializationHelper.SaveProperty(info, "EphemeralSource", EphemeralSource);
        }

        public TurnPhase(SerializationInfo info, StreamingContext context)
        {
            // The "AvailableActionCount" key is read first and then passed as the fallback for
            // "PhaseActionCountRoot". Either key fills the root, and "PhaseActionCountRoot" wins
            // when both exist.
            PhaseActionCountRoot = SerializationHelper.TryLoadProperty(info, "AvailableActionCount", true, (int?)null);
            PhaseActionCountRoot = SerializationHelper.TryLoadProperty(info, "PhaseActionCountRoot", true, PhaseActionCountRoot);
            OverrideBaseCountWithNumberOfMatchingCards = SerializationHelper.TryLoadProperty(info, "OverrideBaseCountWithNumberOfMatchingCards", true, (CardCriteria)null);
            PhaseActionCountModifiers = SerializationHelper.TryLoadProperty(info, "PhaseActionCountModifiers", true, (int?)null);
            PhaseActionCountUsed = SerializationHelper.TryLoadProperty(info, "PhaseActionCountUsed", true, (int?)null);
            CanPerformAction = SerializationHelper.TryLoadProperty(info, "CanPerformAction", true, default(bool));
            WasSkipped = SerializationHelper.TryLoadProperty(info, "WasSkipped", true, default(bool));
            // A missing Phase falls back to Start, and a missing TurnTaker to null.
            Phase = SerializationHelper.TryLoadProperty(info, "Phase", false, Phase.Start);
            TurnTaker = SerializationHelper.TryLoadProperty(info, "TurnTaker", false, (TurnTaker)null);
            EphemeralSource = SerializationHelper.TryLoadProperty(info, "EphemeralSource", true, (Card)null);
        }

        #endregion

        public int? GetPhaseActionCount()
        {
            // For example, a root of 1, modifiers of 1 and 1 used gives 1. A criteria matching 3
            // cards with 1 used gives 2, and any root is ignored. The result is not clamped, so a
            // root of 1 with 2 used gives -1.
            int? phaseActions = PhaseActionCountRoot;

            if (OverrideBaseCountWithNumberOfMatchingCards != null)
            {
                phaseActions = TurnTaker.Game.GetAllCards(true).Where(OverrideBaseCountWithNumberOfMatchingCards.GetExpression()).Count();
            }

            if (phaseActions != null)
            {
                return phaseActions + PhaseActionCountModifiers.GetValueOrDefault() - PhaseActionCountUsed.GetValueOrDefault();
            }

            return null;
        }

        public void SkipPhase()
        {
            // With root and criteria both cleared, GetPhaseActionCount returns null afterward.
            // CanPerformAction is left as it was.
            OverrideBaseCountWithNumberOfMatchingCards = null;
            PhaseActionCountRoot = null;
            PhaseActionCountModifiers = null;
            PhaseActionCountUsed = null;

            WasSkipped = true;
        }

        public void ResetPhaseActionProperties()
        {
            // Phase, TurnTaker and EphemeralSource are kept. Only the counters and the two flags
            // go back to their constructor values.
            OverrideBaseCountWithNumberOfMatchingCards = null;
            PhaseActionCountRoot = null;
            PhaseActionCountModifiers = null;
            PhaseActionCountUsed = null;
            WasSkipped = false;
            CanPerformAction = true;
        }

        public override string ToString()
        {
            // This needs a TurnTaker with a DeckDefinition, because it reads the deck identifier.
            return string.Format("[TurnPhase: TurnTaker={0}, Phase={1}, CanPerformAction={2}, PhaseActionCountRoot={3}, OverrideBaseCountWithNumberOfMatchingCards={4}, PhaseActionCountModifiers={5}, PhaseActionCountUsed={6}, WasSkipped={7}, EphemeralSource={8} ]", 
                TurnTaker.DeckDefinition.Identifier, Phase, CanPerformAction, PhaseActionCountRoot, OverrideBaseCountWithNumberOfMatchingCards, PhaseActionCountModifiers, PhaseActionCountUsed, WasSkipped, EphemeralSource);
        }
    }

    public static class PhaseExtensions
    {
        public static string ToFriendlyString(this Phase me)
        {
            // Any Phase value not listed below falls through to "Unknown".
            switch (me)
            {
                case Phase.Start:
                    return "Start of Turn";
                case Phase.DrawCard:
                    return "Draw a Card";
                case Phase.PlayCard:
                    return "Play a Card";
                case Phase.UseIncapacitatedAbility:
                    return "Use an Incapacitated Ability";
                case Phase.UsePower:
                    return "Use a Power";
                case Phase.End:
                    return "End of Turn";
            }
            return "Unknown";

        }
    }
}
