/*
 * Fills a periodical's summary panel from a Periodical model: title, description, villain and
 * environment art, award badges, difficulty, and the wording of the new-game and online buttons.
 * ConfigureWithPeriodical does the one-time setup and stores the periodical, which Update then
 * reads every frame to refresh the countdown label. Colours for the title gradient come from card
 * definitions in the deck cache. Award state comes from ScenarioManager for both the current mode
 * and the other one. Most UI references are null-checked, so a prefab can leave out widgets it
 * does not show.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class PeriodicalView : MonoBehaviour
    {
        public UILabel TitleLabel;
        public UILabel DescriptionLabel;
        public UILabel TimeLabel;
        public UISprite AwardOverlaySprite;
        public UISprite AwardColorSprite;
        public UILabel AwardLabel;
        public PeriodicalDifficultyIndicator DifficultyIndicator;
        public UISprite AwardTypeSprite;

        public UITexture LargeEnvironmentTexture;
        public UISprite SmallEnvironmentSprite;
        public UITexture LargeVillainTexture;
        public UITexture LargeVillainEffectsTexture;
        public UISprite SmallVillainSprite;
        public UISprite DescriptionSprite;

        public UILabel NewGameLabel;
        public UILabel OnlineQuickPlayLabel;
        public UILabel OnlineCustomGameLabel;

        public UISprite CompletedBox;

        public UIAtlasList EnvironmentAtlasList;
        public UIAtlasList VillainAtlasList;

        /// <summary>
        /// Day without leading zero, abbreviated month name and four-digit year; the month name
        /// follows the current culture because ToString is called without a format provider.
        /// </summary>
        private const string DateFormat = "d MMM yyyy";

        /// <summary>
        /// Set by ConfigureWithPeriodical, including to null, and read by Update each frame.
        /// </summary>
        public Periodical Periodical { get; private set; }

        private void Start()
        {
        }

        /// <summary>
        /// Rebuilds the time label each frame from the current UTC time; the label is blanked when
        /// there is no periodical or either date is missing.
        /// </summary>
        void Update()
        {
            if (TimeLabel != null)
            {
                string labelString = string.Empty;
                if (Periodical != null)
                {
                    var startDate = Periodical.StartDate;
                    var endDate = Periodical.EndDate;
                    if (startDate.HasValue && endDate.HasValue)
                    {
                        var utcNow = DateTime.UtcNow;
                        // Before the start date the issue is upcoming, after the end date it is
                        // past, and anywhere between, including exactly at either bound, the
                        // countdown runs.
                        if (startDate.HasValue && utcNow < startDate.Value)
                        {
                            labelString = string.Format("Future Issue\nAvailable {0}", startDate.Value.ToString(DateFormat));
                        }
                        else if (endDate.HasValue && utcNow > endDate.Value)
                        {
                            labelString = string.Format("Back Issue\nEnded {0}", endDate.Value.ToString(DateFormat));
                        }
                        else
                        {
                            // Only the day, hour, minute and second parts are shown, each padded
                            // to two digits, e.g. 1 day 2 h 3 min 4 s left gives 01:02:03:04; 100
                            // or more days print three digits, since 00 only sets a minimum width.
                            var remainingTimeSpan = endDate.Value.Subtract(utcNow);
                            labelString = string.Format("Current Issue\n{0:00}:{1:00}:{2:00}:{3:00} left", remainingTimeSpan.Days, remainingTimeSpan.Hours, remainingTimeSpan.Minutes, remainingTimeSpan.Seconds);
                        }
                    }
                }
                TimeLabel.text = labelString;
            }
        }

        /// <summary>
        /// The multiplayer flag picks which award record counts as this mode's; multiplayerMenu
        /// only drops the word "Online " from the two online button labels. A null periodical
        /// clears the stored periodical and leaves every widget as it was.
        /// </summary>
        public void ConfigureWithPeriodical(Periodical periodical, bool multiplayer = false, bool multiplayerMenu = false)
        {
            Periodical = periodical;

            if (periodical != null)
            {
                // Only the first villain, the first hero and the first environment of the scenario
                // are used by this view.
                var villain = periodical.Scenario.Villains.FirstOrDefault();
                var heroes = periodical.Scenario.Heroes;
                var environments = periodical.Scenario.Environments;

                if (TitleLabel != null)
                {
                    TitleLabel.text = periodical.Title;

                    if (villain != null)
                    {
                        var deckDefinition = DeckDefinitionCache.GetDeckDefinition(villain);

                        if (deckDefinition != null)
                        {
                            // Defaults to the deck's first card definition; a variant listed for
                            // this villain in the scenario replaces it with the matching promo
                            // card, and an unknown promo logs a warning and keeps the default.
                            CardDefinition cardDefinition = deckDefinition.CardDefinitions.First();

                            if (periodical.Scenario.Variants.ContainsKey(villain))
                            {
                                string promoIdentifier = periodical.Scenario.Variants[villain];
                                var promo = deckDefinition.PromoCardDefinitions.Where(d => d.PromoIdentifier == promoIdentifier).FirstOrDefault();
                                if (promo != null)
                                {
                                    cardDefinition = promo;
                                }
                                else
                                {
                                    Debug.LogWarning("Promo card not found: " + promoIdentifier);
                                }
                            }

                            var backgroundColorHex = cardDefinition.BackgroundColor;
                            // The villain's colour fills the bottom of the title gradient and the
                            // first hero's colour fills the top.
                            TitleLabel.gradientBottom = HexColor.HexToRGB(backgroundColorHex);

                            if (DescriptionSprite != null)
                            {
                            }
                        }
                        else
                        {
                            Debug.LogWarning("Could not load deck: " + villain);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Villain is null!");
                    }

                    var firstHero = heroes.FirstOrDefault();
                    if (firstHero != null)
                    {
                        var deckDefinition = DeckDefinitionCache.GetDeckDefinition(firstHero);

                        if (deckDefinition != null)
                        {
                            // Same variant rule as for the villain above, applied to the first
                            // hero's deck.
                            CardDefinition cardDefinition = deckDefinition.CardDefinitions.First();

                            if (periodical.Scenario.Variants.ContainsKey(firstHero))
                            {
                                string promoIdentifier = periodical.Scenario.Variants[firstHero];
                                var promo = deckDefinition.PromoCardDefinitions.Where(d => d.PromoIdentifier == promoIdentifier).FirstOrDefault();
                                if (promo != null)
                                {
                                    cardDefinition = promo;
                                }
                                else
                                {
                                    Debug.LogWarning("Promo card not found: " + promoIdentifier);
                                }
                            }

                            var backgroundColorHex = cardDefinition.BackgroundColor;
                            TitleLabel.gradientTop = HexColor.HexToRGB(backgroundColorHex);
                        }
                        else
                        {
                            Debug.LogWarning("Could not load deck: " + firstHero);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("First hero is null!");
                    }
                }

                if (DescriptionLabel != null)
                {
                    DescriptionLabel.text = periodical.Description;
                }

                // When the villain is null this concatenates to just "Character", and the variant
                // lookup and the large art are skipped, since a dictionary throws for a null key.
                var villainPromoIdentifier = villain + "Character";
                if (villain != null && periodical.Scenario.Variants.ContainsKey(villain))
                {
                    villainPromoIdentifier = periodical.Scenario.Variants[villain];
                }
                
                if (LargeVillainTexture != null && villain != null)
                {
                    // Both textures load with the variant identifier when one exists; the effects
                    // layer is shown only when its load reports success.
                    ResourceHelper.LoadVillainStartOfGameTexture(LargeVillainTexture, villain, villainPromoIdentifier);
                    var effectsFound = ResourceHelper.LoadVillainStartOfGameTexture(LargeVillainEffectsTexture, villain, villainPromoIdentifier, true);
                    LargeVillainEffectsTexture.gameObject.SetActive(effectsFound);

                    if (SmallVillainSprite != null)
                    {
                        // The small sprite serves as a fallback, visible only when no large
                        // villain texture was loaded.
                        SmallVillainSprite.gameObject.SetActive(LargeVillainTexture.mainTexture == null);
                    }
                }

                if (SmallVillainSprite != null)
                {
                    // The name is set whether or not the sprite is active, using the variant
                    // identifier or the identifier plus "Character".
                    SmallVillainSprite.SetSpriteName(villainPromoIdentifier, VillainAtlasList);
                }

                var environment = environments.FirstOrDefault();
                if (environment != null)
                {
                    if (LargeEnvironmentTexture != null)
                    {
                        ResourceHelper.LoadEnvironmentStartOfGameTexture(LargeEnvironmentTexture, environment);

                        if (SmallEnvironmentSprite != null)
                        {
                            // As with the villain, the small environment sprite shows only when
                            // the large texture stayed empty.
                            SmallEnvironmentSprite.gameObject.SetActive(LargeEnvironmentTexture.mainTexture == null);
                        }
                    }

                    if (SmallEnvironmentSprite != null)
                    {
                        // Environment sprites are named with an "Environment" suffix, e.g. "X"
                        // gives "XEnvironment".
                        SmallEnvironmentSprite.SetSpriteName(environment + "Environment", EnvironmentAtlasList);
                    }
                }

                // The award earned in the mode given by multiplayer; None hides each award widget
                // below while still assigning its sprite, colour or text.
                var award = ScenarioManager.GetAwardForPeriodical(periodical.ObjectId, multiplayer);
                if (AwardOverlaySprite != null)
                {
                    AwardOverlaySprite.gameObject.SetActive(award != ScenarioManager.PeriodicalAward.None);
                    AwardOverlaySprite.spriteName = award.ToString();
                }
                if (AwardColorSprite != null)
                {
                    AwardColorSprite.gameObject.SetActive(award != ScenarioManager.PeriodicalAward.None);
                    AwardColorSprite.color = ScenarioManager.GetColorForAward(award);
                }
                if (AwardLabel != null)
                {
                    AwardLabel.gameObject.SetActive(award != ScenarioManager.PeriodicalAward.None);
                    AwardLabel.text = ScenarioManager.GetTitleForAward(award);
                }
                if (AwardTypeSprite != null)
                {
                    AwardTypeSprite.gameObject.SetActive(award != ScenarioManager.PeriodicalAward.None);
                    // Shows which mode the award belongs to.
                    AwardTypeSprite.spriteName = multiplayer ? "MultiplayerGame" : "SinglePlayerGame";
                }
                if (DifficultyIndicator != null)
                {
                    DifficultyIndicator.UpdateDifficultyIndicator(periodical.Scenario.Advanced, periodical.Scenario.Challenge);
                }

                // Figure out the behaviour for the buttons in the menu.
                var otherAward = ScenarioManager.GetAwardForPeriodical(periodical.ObjectId, !multiplayer);

                // Since award is for the current mode and otherAward for the other, showReplay
                // ends up true exactly when the single-player award is not None, and
                // showReplayOnline when the multiplayer award is not None, whichever mode this
                // view is in. For example, with multiplayer true, a single-player award and no
                // multiplayer award give "Replay Game" and "Online Quick Play".
                bool showReplay = (!multiplayer && award != ScenarioManager.PeriodicalAward.None) || (multiplayer && otherAward != ScenarioManager.PeriodicalAward.None);
                bool showReplayOnline = (multiplayer && award != ScenarioManager.PeriodicalAward.None) || (!multiplayer && otherAward != ScenarioManager.PeriodicalAward.None);

                if (NewGameLabel != null)
                {
                    var newOrReplay = showReplay ? "Replay" : "New";
                    NewGameLabel.text = newOrReplay + " Game";
                }

                // Inside the multiplayer menu the labels read e.g. "Replay Quick Play" instead of
                // "Replay Online Quick Play".
                var onlineLabel = multiplayerMenu ? string.Empty : "Online ";
                if (OnlineQuickPlayLabel != null)
                {
                    var replay = showReplayOnline ? "Replay " : string.Empty;
                    OnlineQuickPlayLabel.text = replay + onlineLabel + "Quick Play";
                }
                if (OnlineCustomGameLabel != null)
                {
                    var replay = showReplayOnline ? "Replay " : string.Empty;
                    OnlineCustomGameLabel.text = replay + onlineLabel + "Custom Game";
                }
                
                if (CompletedBox != null)
                {
                    // Marks the issue completed only for the current mode's award, not the other
                    // mode's.
                    CompletedBox.gameObject.SetActive(award != ScenarioManager.PeriodicalAward.None);
                }
            }
        }
    }
}
