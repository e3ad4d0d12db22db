using System;
using System.Linq;
using ExitGames.Client.Photon;
using Parse;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// One issue of the weekly one-shot, kept in the cloud class "Periodical": a title, a
    /// description, the UTC dates it runs between and the scenario it is played with.
    /// </summary>
    [ParseClassName("Periodical")]
    public class Periodical : BaseParseObject
    {
        public const string TitleKey = "title";
        public const string DescriptionKey = "description";
        public const string StartDateKey = "startDate";
        public const string EndDateKey = "endDate";
        public const string ScenarioKey = "scenario";

        public Periodical() : base()
        {
        }

        public string Title
        {
            get { return this.GetValue<string>(TitleKey); }
        }

        public string Description
        {
            get { return this.GetValue<string>(DescriptionKey); }
        }

        public DateTime? StartDate
        {
            get { return this.GetValue<DateTime?>(StartDateKey); }
        }

        public DateTime? EndDate
        {
            get { return this.GetValue<DateTime?>(EndDateKey); }
        }

        public Scenario Scenario
        {
            get { return this.GetValue<Scenario>(ScenarioKey); }
        }

        /// <summary>
        /// The room properties of an online game of this issue: its ID and the scenario's set-up.
        /// Heroes are left out, as players add them when they take control of one; a scenario
        /// with no seed leaves the seed to the room.
        /// </summary>
        public Hashtable GetMultiplayerRoomProperties()
        {
            Scenario scenario = this.Scenario;
            Hashtable properties = new Hashtable();
            properties[SentinelsClient.RoomPeriodicalIDKey] = this.ObjectId;
            properties[SentinelsClient.RoomVillainIdentifiersKey] = string.Join(",", scenario.Villains);
            properties[SentinelsClient.RoomEnvironmentIdentifiersKey] = string.Join(",", scenario.Environments);
            properties[SentinelsClient.RoomPromoIdentifiersKey] = Unibill.Impl.MiniJsonExtensions.toJson(scenario.Variants);
            properties[SentinelsClient.RoomIsAdvancedKey] = scenario.Advanced;
            properties[SentinelsClient.RoomIsChallengeKey] = scenario.Challenge;
            properties[SentinelsClient.RoomAdvancedIdentifiersKey] = string.Join(",", scenario.AdvancedIdentifiers);
            properties[SentinelsClient.RoomChallengeIdentifiersKey] = string.Join(",", scenario.ChallengeIdentifiers);
            properties[SentinelsClient.RoomGameModeKey] = (scenario.Villains.Count() > 1 ? GameSetupViewController.GameMode.TeamVillain : GameSetupViewController.GameMode.Normal).ToString();
            if (scenario.RandomSeed.HasValue)
            {
                properties[SentinelsClient.RoomRandomSeedKey] = scenario.RandomSeed.Value;
            }
            return properties;
        }
    }
}
