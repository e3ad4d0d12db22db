/*
 * Runs ConsoleGame.Run with command-line arguments and captures its text in a StringWriter. Seeded
 * games against a villain and against a villain team must reach a result, and the same seed must
 * give the same text twice. Invalid set-ups must give exit code 1 and one line of message.
 */
using System.IO;
using PlayGame;
using Xunit;

namespace HandelabraSentinels.Tests
{
    public class ExampleTests
    {
        /// <summary>
        /// The exit code is asserted before the text is returned, so a wrong code fails the test
        /// here.
        /// </summary>
        private static string Play(int expectedExitCode, params string[] args)
        {
            var output = new StringWriter();
            Assert.Equal(expectedExitCode, ConsoleGame.Run(args, output));
            return output.ToString();
        }

        [Fact]
        public void SeededGameAgainstAVillainRunsToGameOver()
        {
            string text = Play(0, "BaronBlade", "Legacy", "Ra", "Tachyon", "Megalopolis", "--seed", "7");

            Assert.Contains("Legacy, PlayCard phase", text);
            Assert.Contains("Ra uses a power of", text);
            Assert.Contains("Tachyon draws a card", text);
            Assert.Contains("Game over: ", text);
            // Any one of the listed results is accepted, since the test does not fix which side
            // wins.
            Assert.Matches("Result: (VillainDestroyedVictory|AlternateVictory|PrematureVictory|HeroesDestroyedDefeat|AlternateDefeat|EnvironmentDefeat)", text);
            // A second run with seed 7 must print exactly the same text.
            Assert.Equal(text, Play(0, "BaronBlade", "Legacy", "Ra", "Tachyon", "Megalopolis", "--seed", "7"));
        }

        [Fact]
        public void VillainTeamGameRunsToGameOver()
        {
            string text = Play(0, "BaronBladeTeam", "Legacy", "FrictionTeam", "Ra", "ErmineTeam", "Tachyon", "Megalopolis", "--seed", "3");

            Assert.Contains("Friction, PlayCard phase", text);
            Assert.Contains("Result: ", text);
        }

        [Theory]
        [InlineData("BaronBlade Nobody Ra Tachyon Megalopolis", "Unknown deck identifier: Nobody")]
        [InlineData("BaronBlade Legacy Ra Megalopolis", "Choose three to five heroes.")]
        [InlineData("BaronBladeTeam Legacy FrictionTeam Ra ErmineTeam Tachyon Haka Megalopolis", "There must be an equal number of heroes and villains.")]
        [InlineData("BaronBlade Omnitron Legacy Ra Tachyon Megalopolis", "Choose one villain, or three to five villain-team members.")]
        public void InvalidSetUpIsRefusedWithOneLine(string identifiers, string message)
        {
            // The message must be the whole output; for example, "BaronBlade Legacy Ra
            // Megalopolis" seats two heroes and gets the three-to-five message.
            Assert.Equal(message + System.Environment.NewLine, Play(1, identifiers.Split(' ')));
        }
    }
}
