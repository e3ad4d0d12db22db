/*
 * Runs a whole game in the console with no view. Run reads the deck identifiers and an optional
 * seed, checks them, builds a ConsoleGame and calls PlayNextPhase until the controller reports
 * game over. The constructor points the controller's hooks at this class: coroutines are drained
 * on the spot, actions and messages are printed, decisions are answered from the Random, and
 * persistent values go into a dictionary. The hooks must be set before StartGame is drained,
 * because the start-up's actions and decisions already go through them. The one seed is passed
 * both to the Game and to the Random that answers decisions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace PlayGame
{
    /// <summary>
    /// Plays one game in the console, doing the caller's part as the view does it: builds the Game
    /// and GameController, runs the coroutines, answers each decision with a seeded random choice
    /// and drives the turn phases until the game is over.
    /// </summary>
    public class ConsoleGame
    {
        private readonly TextWriter output;
        /// <summary>
        /// Seeded with the same seed as the Game. It is the only source of the choices this host
        /// makes.
        /// </summary>
        private readonly Random random;
        /// <summary>
        /// Backs the controller's persistent-value requests. It lives only as long as this object,
        /// so nothing is kept between runs.
        /// </summary>
        private readonly Dictionary<string, object> persistentValues = new Dictionary<string, object>();
        private readonly GameController gameController;

        public static int Main(string[] args)
        {
            return Run(args, Console.Out);
        }

        /// <summary>
        /// Arguments: deck identifiers in turn order (villain or villain-team members, heroes,
        /// environment), then an optional --seed N. Returns the exit code.
        /// </summary>
        public static int Run(string[] args, TextWriter output)
        {
            var identifiers = new List<string>();
            int seed = Environment.TickCount;
            for (int i = 0; i < args.Length; i++)
            {
                // A "--seed" that is last, or that is followed by text that is not a number, falls
                // through and is added as an identifier, so Validate rejects it as unknown. A
                // failed TryParse also sets seed to 0, but that run then stops with an error
                // anyway. If --seed appears twice, the later value wins.
                if (args[i] == "--seed" && i + 1 < args.Length && int.TryParse(args[i + 1], out seed))
                {
                    i++;
                }
                else
                {
                    identifiers.Add(args[i]);
                }
            }
            string error = Validate(identifiers);
            if (error != null)
            {
                output.WriteLine(error);
                return 1;
            }
            output.WriteLine("Seed " + seed + ": " + string.Join(", ", identifiers));
            var consoleGame = new ConsoleGame(identifiers, seed, output);
            // This loop has no round limit; it ends only when the controller reports the game as
            // over.
            while (!consoleGame.GameController.IsGameOver)
            {
                consoleGame.PlayNextPhase();
            }
            output.WriteLine("Result: " + consoleGame.GameController.GameOverEndingResult);
            return 0;
        }

        /// <summary>
        /// The rules of the view's NewGameDataContainer.Validate: one villain or three to five
        /// villain-team members, three to five distinct heroes (as many as the team members), one
        /// environment.
        /// </summary>
        private static string Validate(List<string> identifiers)
        {
            // An identifier is unknown if it is in none of the four lists. Its check comes first,
            // so a typo is reported before any count rule.
            var unknown = identifiers.FirstOrDefault(i => !DeckDefinition.AvailableVillains.Concat(DeckDefinition.AvailableVillainTeamMembers).Concat(DeckDefinition.AvailableHeroes).Concat(DeckDefinition.AvailableEnvironments).Contains(i));
            var villains = identifiers.Where(i => DeckDefinition.AvailableVillains.Contains(i)).ToList();
            var team = identifiers.Where(i => DeckDefinition.AvailableVillainTeamMembers.Contains(i)).ToList();
            var heroes = identifiers.Where(i => DeckDefinition.AvailableHeroes.Contains(i)).ToList();
            if (unknown != null)
            {
                return "Unknown deck identifier: " + unknown;
            }
            // Examples: no villain and no team member gives this error; one villain alone passes;
            // one villain plus any team member, or two villains, gives this error; zero villains
            // with four team members goes on to the next check.
            if (villains.Count + team.Count == 0 || (villains.Count > 0 && villains.Count + team.Count > 1))
            {
                return "Choose one villain, or three to five villain-team members.";
            }
            // Only a team game gets here. For example, two team members give this error.
            if (team.Count > 0 && (team.Count < 3 || team.Count > 5))
            {
                return "Choose three to five villain-team members.";
            }
            // Exactly one environment is allowed. A repeated environment also fails here, with
            // this message rather than the one about duplicates.
            if (identifiers.Count(i => DeckDefinition.AvailableEnvironments.Contains(i)) != 1)
            {
                return "Choose one environment.";
            }
            // Duplicates count at this point. For example, the same hero listed three times passes
            // here and is rejected at the distinctness check.
            if (heroes.Count < 3 || heroes.Count > 5)
            {
                return "Choose three to five heroes.";
            }
            // In a team game, four members with three heroes give this error.
            if (team.Count > 0 && team.Count != heroes.Count)
            {
                return "There must be an equal number of heroes and villains.";
            }
            // Only heroes and team members need this check; two villains or two environments have
            // already failed the count rules.
            if (heroes.Distinct().Count() != heroes.Count || team.Distinct().Count() != team.Count)
            {
                return "A deck can be chosen only once.";
            }
            return null;
        }

        /// <summary>
        /// Builds the game and its controller, hooks up this host, and starts the game.
        /// </summary>
        public ConsoleGame(IEnumerable<string> identifiers, int seed, TextWriter output)
        {
            this.output = output;
            this.random = new Random(seed);
            // The seed reaches the game here as well as the Random above.
            var game = new Game(identifiers, false, null, seed, false, null, null, null, false, null);
            gameController = new GameController(game);
            // Every coroutine the controller starts is run to its end before this call returns.
            // The returned value is always null.
            gameController.StartCoroutine = e => { Drain(e); return null; };
            gameController.ExhaustCoroutine = Drain;
            gameController.OnDidPerformAction += DidPerformAction;
            gameController.OnMakeDecisions += MakeDecision;
            // The handler has to return a coroutine, so it prints the message and hands back an
            // empty one.
            gameController.OnSendMessage += m => { output.WriteLine("  » " + m.Message); return Done(); };
            // An unknown key gives null, and the requested type is ignored.
            gameController.OnGetPersistentValueFromView += (key, type) => persistentValues.ContainsKey(key) ? persistentValues[key] : null;
            gameController.OnSetPersistentValueInView += (key, value) => persistentValues[key] = value;
            // Drained last, after every hook above is in place.
            Drain(gameController.StartGame(true));
        }

        public GameController GameController
        {
            get { return gameController; }
        }

        /// <summary>
        /// Enters the next turn phase and performs its actions.
        /// </summary>
        public void PlayNextPhase()
        {
            // Entering the phase is drained first, so ActiveTurnPhase below is the new phase.
            // Ephemeral phases, or a game that ended on entry, get no phase actions.
            Drain(gameController.EnterNextTurnPhase());
            var phase = gameController.ActiveTurnPhase;
            if (phase != null && !phase.IsEphemeral && !gameController.IsGameOver)
            {
                RunTurnPhase(phase);
            }
        }

        /// <summary>
        /// The phase's own actions, as the view's RunTurnPhase performs them.
        /// </summary>
        private void RunTurnPhase(TurnPhase phase)
        {
            var turnTakerController = gameController.ActiveTurnTakerController;
            // Null on villain and environment turns. Only the play-card branch checks whose turn
            // it is; the others pass hero as it stands.
            var hero = turnTakerController.IsHero ? turnTakerController.ToHero() : null;
            // This loop ends only through game over or CanPerformPhaseAction turning false. A pass
            // therefore has to be recorded on the phase, which SkipPhaseIfPassed does.
            while (!gameController.IsGameOver && gameController.CanPerformPhaseAction(phase))
            {
                if (phase.IsPlayCard)
                {
                    // A hero chooses a card from hand. Any other turn taker plays the top card of
                    // its deck.
                    Drain(phase.TurnTaker.IsHero
                        ? gameController.SelectAndPlayCardFromHand(hero, true, null, null, false, false, true, null)
                        : gameController.PlayTopCard(null, turnTakerController, false, 1, false, null, null, null, false, null, false, false, false, null));
                }
                else if (phase.IsUsePower)
                {
                    Drain(gameController.SelectAndUsePower(hero, true, null, 1, true, null, false, false, true, true, null));
                }
                else if (phase.IsDrawCard)
                {
                    Drain(gameController.DrawCard(hero.HeroTurnTaker, true, null, true, null, null));
                }
                else if (phase.IsUseIncapacitatedAbility)
                {
                    Drain(gameController.SelectAndUseIncapacitatedAbility(hero));
                }
            }
        }

        /// <summary>
        /// Prints only the action types listed here; any other action prints nothing. It always
        /// hands back an empty coroutine.
        /// </summary>
        private IEnumerator DidPerformAction(GameAction action)
        {
            var phase = gameController.ActiveTurnPhase;
            if (action is PhaseChangeAction && phase != null)
            {
                // ActiveTurnPhase is read after the change, so the header names the phase just
                // entered.
                output.WriteLine("== Round " + gameController.Game.Round + ": " + phase.TurnTaker.Name + ", " + phase.Phase + " phase");
            }
            else if (action is PlayCardAction)
            {
                output.WriteLine("  plays " + ((PlayCardAction)action).CardToPlay.Title);
            }
            else if (action is UsePowerAction)
            {
                var power = ((UsePowerAction)action).Power;
                output.WriteLine("  " + power.TurnTakerController.Name + " uses a power of " + power.Title + ": " + power.Description);
            }
            else if (action is DealDamageAction)
            {
                var damage = (DealDamageAction)action;
                // The HP part is left out when the target has no hit points.
                output.WriteLine("  " + damage.DamageSource.TitleOrName + " deals " + damage.Amount + " " + damage.DamageType + " damage to " + damage.Target.Title + (damage.Target.HitPoints.HasValue ? " (" + damage.Target.HitPoints + " HP left)" : ""));
            }
            else if (action is DrawCardAction && ((DrawCardAction)action).DidDrawCard)
            {
                // A draw that did not happen, as DidDrawCard reports it, is not printed.
                output.WriteLine("  " + ((DrawCardAction)action).HeroTurnTaker.Name + " draws a card");
            }
            else if (action is DestroyCardAction)
            {
                output.WriteLine("  " + ((DestroyCardAction)action).CardToDestroy.Card.Title + " is destroyed");
            }
            else if (action is FlipCardAction)
            {
                output.WriteLine("  " + ((FlipCardAction)action).CardToFlip.Card.Title + " flips");
            }
            else if (action is GameOverAction)
            {
                output.WriteLine("Game over: " + ((GameOverAction)action).EndingText);
            }
            return Done();
        }

        /// <summary>
        /// Answers a decision with a random choice; an optional one is declined one time in ten.
        /// A pass by the active hero skips the rest of the phase, as the view does.
        /// </summary>
        private IEnumerator MakeDecision(IDecision decision)
        {
            // Random.Next is called only for optional decisions, because && short-circuits there.
            // Next(10) returns 0 to 9, so declining happens one time in ten.
            bool decline = decision.IsOptional && random.Next(10) == 0;
            if (decision is SelectCardsDecision)
            {
                var select = (SelectCardsDecision)decision;
                // For an all-at-once selection, one sub-decision is answered for each card, up to
                // NumberOfCards; when that is null the loop runs zero times. Each sub-decision
                // goes through this same method and is printed.
                for (int i = 0; !decline && select.AllAtOnce && i < select.NumberOfCards.GetValueOrDefault(); i++)
                {
                    Drain(MakeDecision(select.GetNextSelectCardDecision()));
                }
                select.ReadyForNext = !decline;
                select.FinishedSelecting = decline;
            }
            else if (decision is SelectFromBoxDecision)
            {
                ((SelectFromBoxDecision)decision).FinishedSelecting = true;
            }
            else if (decision is YesNoDecision)
            {
                ((YesNoDecision)decision).Answer = random.Next(2) == 1;
            }
            else
            {
                // The options are found by reflection: Choices first, then PossibleDestinations.
                // When neither property exists, the list is empty and the decision is skipped. For
                // example, with three choices ChooseIndex gets 0, 1 or 2.
                var property = decision.GetType().GetProperty("Choices") ?? decision.GetType().GetProperty("PossibleDestinations");
                var choices = property == null ? new List<object>() : ((IEnumerable)property.GetValue(decision)).Cast<object>().ToList();
                output.WriteLine("  ? " + Describe(decision) + ": " + string.Join(" | ", choices.Select(Name)));
                if (choices.Count > 0 && !decline)
                {
                    decision.ChooseIndex(random.Next(choices.Count));
                }
                else
                {
                    decision.Skip();
                }
            }
            output.WriteLine("    -> " + Answer(decision));
            SkipPhaseIfPassed(decision);
            // Because this is an iterator, none of its body runs until the coroutine is first
            // moved on by the controller or by Drain. That is why the recursive call above is
            // drained.
            yield break;
        }

        private void SkipPhaseIfPassed(IDecision decision)
        {
            // Only decisions made by the active hero, in a phase that can still act, count as a
            // pass.
            var phase = gameController.Game.ActiveTurnPhase;
            if (phase == null || decision.HeroTurnTakerController == null || !decision.HeroTurnTakerController.IsActiveTurnTakerController || !phase.CanPerformAction)
            {
                return;
            }
            var selectCard = decision as SelectCardDecision;
            var usePower = decision as UsePowerDecision;
            var yesNo = decision as YesNoDecision;
            var useAbility = decision as UseIncapacitatedAbilityDecision;
            // The four cases: no card picked at a play-card selection while the phase has an
            // action count, no power picked, "no" to a draw, and no incapacitated ability picked.
            // An unanswered (null) yes/no is not a pass.
            if ((selectCard != null && phase.IsPlayCard && selectCard.SelectionType == SelectionType.PlayCard && selectCard.SelectedCard == null && phase.GetPhaseActionCount().HasValue)
                || (usePower != null && phase.IsUsePower && usePower.SelectedPower == null)
                || (yesNo != null && phase.IsDrawCard && yesNo.SelectionType == SelectionType.DrawCard && yesNo.Answer == false)
                || (useAbility != null && phase.IsUseIncapacitatedAbility && useAbility.SelectedAbility == null))
            {
                output.WriteLine("    (passes)");
                phase.SkipPhase();
            }
        }

        private static string Describe(IDecision decision)
        {
            // A decision without a decision maker is labelled "Game".
            return (decision.DecisionMaker != null ? decision.DecisionMaker.Name : "Game") + " - " + decision.SelectionType;
        }

        private static string Answer(IDecision decision)
        {
            var yesNo = decision as YesNoDecision;
            if (yesNo != null)
            {
                return Describe(decision) + ": " + (yesNo.Answer == true ? "yes" : "no");
            }
            // Takes the first non-null property named Selected… or Destination. GetProperties does
            // not promise an order, so which of several set values is shown is not fixed. With
            // none set, the answer is "none".
            var answer = decision.GetType().GetProperties().Where(p => p.Name.StartsWith("Selected") || p.Name == "Destination").Select(p => p.GetValue(decision)).FirstOrDefault(v => v != null);
            return answer == null ? "none" : Name(answer);
        }

        /// <summary>
        /// Known model types are shown by their title, name or description. Anything else falls
        /// back to ToString.
        /// </summary>
        private static string Name(object choice)
        {
            if (choice is Card)
            {
                return ((Card)choice).Title;
            }
            if (choice is TurnTaker)
            {
                return ((TurnTaker)choice).Name;
            }
            if (choice is IChoosableText)
            {
                return ((IChoosableText)choice).Description;
            }
            if (choice is IncapacitatedAbility)
            {
                return ((IncapacitatedAbility)choice).Description;
            }
            return choice.ToString();
        }

        /// <summary>
        /// Runs a coroutine to the end at once, including the coroutines it yields.
        /// </summary>
        private static void Drain(IEnumerator coroutine)
        {
            // Uses an explicit stack instead of recursion, so deep nesting uses no call stack.
            // When a coroutine yields a coroutine, the child is pushed and runs to its end before
            // the parent resumes. For example, A yields B: the stack becomes A and B, B finishes
            // and is popped, then A continues. Any other yielded value is ignored.
            var stack = new Stack<IEnumerator>();
            stack.Push(coroutine);
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                }
                else if (top.Current is IEnumerator)
                {
                    stack.Push((IEnumerator)top.Current);
                }
            }
        }

        /// <summary>
        /// An empty coroutine for handlers that must return one.
        /// </summary>
        private static IEnumerator Done()
        {
            yield break;
        }
    }
}
