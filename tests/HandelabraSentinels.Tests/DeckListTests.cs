/*
 * Runs one theory case per deck identifier. Each case loads the deck's definition and checks that
 * every leaf card controller class in the deck's namespace has a matching card identifier. It then
 * seats the deck in a game fitting its kind and plays phases until round 2 or game over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using PlayGame;
using Xunit;

namespace HandelabraSentinels.Tests
{
    public class DeckListTests
    {
        /// <summary>
        /// Joins the four definition lists with one extra identifier, and wraps each as a
        /// one-element argument array for MemberData.
        /// </summary>
        public static IEnumerable<object[]> AllDecks()
        {
            return DeckDefinition.AvailableHeroes.Concat(DeckDefinition.AvailableVillains).Concat(DeckDefinition.AvailableVillainTeamMembers)
                .Concat(DeckDefinition.AvailableEnvironments).Concat(new[] { "TheCelestialTribunal" }).Select(id => new object[] { id });
        }

        /// <summary>
        /// A game in which the deck plays beside plain partners, in the view's turn order.
        /// </summary>
        private static string[] GameWith(string deck)
        {
            // Drops the deck itself so a hero is never seated twice; for "Ra" this gives Legacy,
            // Tachyon, Haka.
            var heroes = new[] { "Legacy", "Ra", "Tachyon", "Haka" }.Where(h => h != deck).Take(3).ToArray();
            if (DeckDefinition.AvailableHeroes.Contains(deck))
            {
                return new[] { "BaronBlade", deck, heroes[0], heroes[1], "Megalopolis" };
            }
            if (DeckDefinition.AvailableVillainTeamMembers.Contains(deck))
            {
                // The deck goes first, then two other team members; "FrictionTeam" gives
                // FrictionTeam, BaronBladeTeam, ErmineTeam.
                var team = new[] { deck }.Concat(new[] { "BaronBladeTeam", "FrictionTeam", "ErmineTeam" }.Where(t => t != deck).Take(2)).ToArray();
                // Villain-team seats alternate with hero seats, three of each, then the
                // environment.
                return new[] { team[0], heroes[0], team[1], heroes[1], team[2], heroes[2], "Megalopolis" };
            }
            if (DeckDefinition.AvailableVillains.Contains(deck))
            {
                return new[] { deck, heroes[0], heroes[1], heroes[2], "Megalopolis" };
            }
            // A deck in none of the checked lists is seated last, in the environment's place.
            return new[] { "BaronBlade", heroes[0], heroes[1], heroes[2], deck };
        }

        [Theory]
        [MemberData(nameof(AllDecks))]
        public void EachDeckLoadsAndPlaysItsFirstRound(string deck)
        {
            var definition = new DeckDefinition(deck);
            Assert.NotNull(definition.Name);

            // Every card class of the deck's folder is a card or a variant of its list.
            var identifiers = definition.CardDefinitions.Concat(definition.PromoCardDefinitions)
                .Concat(definition.SubDecks == null ? new CardDefinition[0] : definition.SubDecks.SelectMany(d => d.CardDefinitions))
                .Select(c => c.PromoIdentifier ?? c.Identifier).ToList();
            var types = typeof(CardController).Assembly.GetTypes().Where(t => t.Namespace == "Handelabra.Sentinels.Engine.Controller." + deck).ToList();
            // A class that some other type derives from is a base class, not a card, so only leaf,
            // non-abstract classes are checked.
            var cardClasses = types.Where(t => t.Name.EndsWith("CardController") && !t.IsAbstract && !types.Any(o => o.BaseType == t));
            // Except leaves any class name with no identifier; variants match through
            // PromoIdentifier, used in place of Identifier above.
            Assert.Empty(cardClasses.Select(t => t.Name.Replace("CardController", "")).Except(identifiers));

            var game = new ConsoleGame(GameWith(deck), 1, TextWriter.Null);
            Assert.Contains(game.GameController.Game.TurnTakers, t => t.Identifier == deck);
            // Game over also ends the loop, since a game may finish before round 2.
            while (!game.GameController.IsGameOver && game.GameController.Game.Round < 2)
            {
                game.PlayNextPhase();
            }
        }
    }
}
