/*
 * Parses a small hero deck list from JSON text into a DeckDefinition and checks that its values
 * reach the card definitions. The values checked are the hero flag, the starting cards, the
 * character's hit points, powers and incapacitated abilities, and a plain card's count, keywords
 * and absent hit points.
 */
using System.Linq;
using Boomlagoon.JSON;
using Handelabra.Sentinels.Engine.Model;
using Xunit;

// The engine and the view keep static state (the deck definition cache, the Unity stand-in), as code
// written for Unity's single thread does, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HandelabraSentinels.Tests
{
    public class DeckDefinitionTests
    {
        [Fact]
        public void DeckListTextLoadsIntoCardDefinitions()
        {
            string text = @"{ ""name"": ""Test Hero"", ""kind"": ""Hero"", ""initialCardIdentifiers"": [""TestCharacter""],
                ""cards"": [
                  { ""identifier"": ""TestCharacter"", ""title"": ""Test"", ""count"": 1, ""hitpoints"": 28, ""character"": true,
                    ""powers"": [""Deal 2 damage.""], ""incapacitatedAbilities"": [""Draw."", { ""text"": ""Play."", ""buttonText"": ""Go"" }] },
                  { ""identifier"": ""Strike"", ""title"": ""Strike"", ""count"": 3, ""keywords"": ""one-shot"" } ] }";

            var deck = new DeckDefinition(JSONObject.Parse(text));

            Assert.True(deck.IsHero);
            Assert.Equal(new[] { "TestCharacter" }, deck.InitialCardIdentifiers);
            // First and Last rely on CardDefinitions keeping the order of the cards array: the
            // character, then Strike.
            var character = deck.CardDefinitions.First();
            Assert.Equal(28, character.HitPoints);
            Assert.True(character.IsCharacter);
            Assert.Single(character.Powers);
            // One incapacitated ability is a plain string and one is an object with text and
            // buttonText, and both are counted, giving 2.
            Assert.Equal(2, character.IncapacitatedAbilities.Count());
            var strike = deck.CardDefinitions.Last();
            Assert.Equal(3, strike.Count);
            Assert.Equal(new[] { "one-shot" }, strike.Keywords);
            // Strike sets no hitpoints, so HitPoints must be null.
            Assert.Null(strike.HitPoints);
        }
    }
}
