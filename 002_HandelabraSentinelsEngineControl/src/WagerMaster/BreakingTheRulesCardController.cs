/*
 * Rewrites the order of hero turns by answering the engine's phase-change queries. A hero turn is
 * entered at End, then runs Draw, Power and Play, and closes on Start, which AskForLastPhase
 * reports as a hero's last phase. Registering in the ChangesPhaseOrder list in the constructor is
 * what makes these queries reach this controller. Returning null means this controller proposes no
 * phase of its own.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagerMaster
{
    public class BreakingTheRulesCardController : WagerCardController
    {
        public BreakingTheRulesCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            AddThisCardControllerToList(CardControllerListType.ChangesPhaseOrder);
            SpecialStringMaker.ShowSpecialString(() => "Hero turn order is now: End of Turn, Draw a Card, Use a Power, Play a Card, Start of Turn.");
        }

        /// <summary>
        /// Entering a hero's Start from no phase or from a non-hero turn is redirected to that
        /// hero's End phase.
        /// </summary>
        public override TurnPhase AskIfTurnPhaseShouldBeChanged(TurnPhase fromPhase, TurnPhase toPhase)
        {
            //when a hero turn starts, go to the end phase first
            if ((fromPhase == null || !fromPhase.TurnTaker.IsHero)
                  && (toPhase.TurnTaker.IsHero && toPhase.IsStart))
            {
                return FindTurnPhase(toPhase.TurnTaker, Phase.End);
            }

            // Within a hero turn, each phase maps to its successor: an active hero goes End,
            // DrawCard, UsePower, PlayCard, Start. An incapacitated hero goes End,
            // UseIncapacitatedAbility, Start, and an out-of-game hero goes straight from End to
            // Start.
            if (fromPhase != null && fromPhase.TurnTaker.IsHero)
            {
                Phase? nextPhase = null;

                // Start, now the final hero phase, has no case, so nextPhase stays null and
                // control passes to the next turn taker below.
                switch (fromPhase.Phase)
                {
                    case Phase.End:
                        if (!fromPhase.TurnTaker.ToHero().IsIncapacitatedOrOutOfGame)
                        {
                            nextPhase = Phase.DrawCard;
                        }
                        else if (!fromPhase.TurnTaker.ToHero().IsOutOfGame)
                        {
                            nextPhase = Phase.UseIncapacitatedAbility;
                        }
                        else
                        {
                            nextPhase = Phase.Start;
                        }
                        break;
                    case Phase.DrawCard:
                        nextPhase = Phase.UsePower;
                        break;
                    case Phase.UsePower:
                        nextPhase = Phase.PlayCard;
                        break;
                    case Phase.PlayCard:
                        nextPhase = Phase.Start;
                        break;
                    case Phase.UseIncapacitatedAbility:
                        nextPhase = Phase.Start;
                        break;
                }

                // If the hero has no such phase, FindTurnPhase yields null and the method falls
                // through to return null.
                if (nextPhase != null)
                {
                    TurnPhase result = FindTurnPhase(fromPhase.TurnTaker, nextPhase.Value);
                    if (result != null)
                    {
                        return result;
                    }
                }
                else
                {
                    // Leaving a hero's Start: a following hero is entered at End and anyone else
                    // at Start. This covers hero-to-hero handoffs, which the first check skips
                    // because fromPhase is a hero's.
                    TurnTaker nextTurnTaker = FindNextTurnTaker();
                    nextPhase = Phase.Start;
                    if (nextTurnTaker != null && nextTurnTaker.IsHero)
                    {
                        nextPhase = Phase.End;
                    }
                    if (nextTurnTaker != null)
                    {
                        TurnPhase result = FindTurnPhase(nextTurnTaker, nextPhase.Value);
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Heroes end on Start under the reordered sequence; other turn takers keep End as their
        /// last phase.
        /// </summary>
        public override Phase AskForLastPhase(TurnTaker tt)
        {
            if (tt.IsHero)
            {
                return Phase.Start;
            }
            else
            {
                return Phase.End;
            }
        }
    }
}
