/*
 * Builds the ordered list of phases for one turn: Start comes first and End comes last. A hero
 * that is incapacitated or out of game gets only UseIncapacitatedAbility in between; any other
 * hero gets PlayCard, UsePower and DrawCard in that order. Every non-hero turn taker gets a single
 * PlayCard phase between Start and End. Each call creates new TurnPhase objects with fresh
 * counters.
 */
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Model
{
    public static class TurnPhaseFactory
    {
        public static IEnumerable<TurnPhase> CreateInstances(Game game, TurnTaker turnTaker)
        {
            List<TurnPhase> result = new List<TurnPhase>();
            result.Add(new TurnPhase(turnTaker, Phase.Start));

            if (turnTaker is HeroTurnTaker)
            {
                if (((HeroTurnTaker)turnTaker).IsIncapacitatedOrOutOfGame)
                {
                    result.Add(new TurnPhase(turnTaker, Phase.UseIncapacitatedAbility));
                }
                else
                {
                    result.Add(new TurnPhase(turnTaker, Phase.PlayCard));
                    result.Add(new TurnPhase(turnTaker, Phase.UsePower));
                    result.Add(new TurnPhase(turnTaker, Phase.DrawCard));
                }
            }
            else
            {
                result.Add(new TurnPhase(turnTaker, Phase.PlayCard));
            }

            result.Add(new TurnPhase(turnTaker, Phase.End));


            return result;
        }
    }
}
