using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.View;
using PlayGame;
using UnityEngine;
using Xunit;

namespace HandelabraSentinels.Tests
{
    /// <summary>
    /// The view's jobs that run without a screen. One class, so the view's static state is not
    /// shared between tests running at the same time.
    /// </summary>
    public class ViewTests
    {
        private static Game StartBoard(NewGameDataContainer setUp)
        {
            // As UIGameView builds the game it starts from the set-up.
            return new Game(setUp.TurnTakerIdentifiers, setUp.IsAdvanced, setUp.PromoIdentifiers, 1, false, null, setUp.FoilIdentifiers, setUp.AdvancedIdentifiers, setUp.IsChallenge, setUp.ChallengeIdentifiers);
        }

        [Fact]
        public void ChosenDecksBecomeTheGameTheBoardStarts()
        {
            var setUp = NewGameDataContainer.CreateInstance();
            setUp.VillainIdentifiers.Add("BaronBlade");
            setUp.HeroIdentifiers.AddRange(new[] { "Legacy", "Ra" });
            setUp.EnvironmentIdentifiers.Add("Megalopolis");
            Assert.Equal("Place three to five heroes in the heroes selection area.", setUp.Validate());

            setUp.HeroIdentifiers.Add("Tachyon");
            setUp.PromoIdentifiers["Legacy"] = "YoungLegacyCharacter";
            Assert.Null(setUp.Validate());
            var game = StartBoard(setUp);

            Assert.Equal(new[] { "BaronBlade", "Legacy", "Ra", "Tachyon", "Megalopolis" }, game.TurnTakers.Select(t => t.Identifier));
            Assert.Equal("YoungLegacyCharacter", game.TurnTakers.First(t => t.Identifier == "Legacy").CharacterCard.PromoIdentifierOrIdentifier);
        }

        [Fact]
        public void StoreAnswersUnpaidSoAnExpansionStaysLocked()
        {
            // The product data the view ships, copied beside the tests by the test project.
            DLCHelper.InitializeProductDataModel(new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Products.json"))));

            Assert.False(DLCHelper.IsDeckPurchased("Guise"));
            Assert.DoesNotContain("Guise", DLCHelper.AllPlayableHeroIdentifiers);
            Assert.DoesNotContain("KaargraWarfang", DLCHelper.AllPlayableVillainIdentifiers);
            Assert.True(DLCHelper.IsDeckPurchased("Legacy"));

            Unibiller.MarkOwnedForTest("MiniPack3");
            Assert.True(DLCHelper.IsDeckPurchased("Guise"));
        }

        [Fact]
        public void SavedGameLoadsBackToTheSameState()
        {
            var consoleGame = new ConsoleGame(new[] { "BaronBlade", "Legacy", "Ra", "Tachyon", "Megalopolis" }, 5, TextWriter.Null);
            for (int i = 0; i < 12; i++)
            {
                consoleGame.PlayNextPhase();
            }
            Game game = consoleGame.GameController.Game;

            Assert.True(GameSerializer.SaveGame(game, "ViewTests"));
            Game loaded = GameSerializer.LoadGame("ViewTests");
            GameSerializer.DeleteSaveFilename("ViewTests");

            Assert.Equal(game.ToStateString(), loaded.ToStateString());
            Assert.Equal(game.ActiveTurnPhase.ToString(), loaded.ActiveTurnPhase.ToString());
            Assert.Null(GameSerializer.LoadGame("ViewTests"));
        }

        [Fact]
        public void WeeklyScenarioBecomesAGameSetUp()
        {
            var scenario = new Scenario();
            scenario[Scenario.VillainsKey] = new List<object> { "Omnitron" };
            scenario[Scenario.HeroesKey] = new List<object> { "Legacy", "Ra", "Haka" };
            scenario[Scenario.EnvironmentsKey] = new List<object> { "RookCity" };
            scenario[Scenario.VariantsKey] = new Dictionary<string, object> { { "Omnitron", "CosmicOmnitronCharacter" } };
            scenario.SaveAsync().Wait();
            var periodical = new Periodical();
            periodical[Periodical.ScenarioKey] = scenario;
            periodical[Periodical.StartDateKey] = DateTime.UtcNow.AddDays(-1);
            periodical.SaveAsync().Wait();

            ScenarioManager.FetchAllPeriodicalsAsync(periodicals => { }).Wait();
            var setUp = NewGameDataContainer.CreateInstance();
            setUp.ConfigureWithScenario(ScenarioManager.GetPeriodicalByID(periodical.ObjectId).Scenario);

            Assert.Null(setUp.Validate());
            var game = StartBoard(setUp);
            Assert.Equal(new[] { "Omnitron", "Legacy", "Ra", "Haka", "RookCity" }, game.TurnTakers.Select(t => t.Identifier));
            Assert.Equal("CosmicOmnitronCharacter", game.TurnTakers.First().CharacterCard.PromoIdentifierOrIdentifier);
        }
    }
}
