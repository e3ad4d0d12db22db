/*
 * Holds public UIWidget references, which Unity serializes, for the game setup screen's
 * selected-card areas, its status, info and error labels, and its difficulty, random and category
 * buttons; the class contains no logic and only exposes these widgets.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View {
public class GameSetupLayout: MonoBehaviour {

        public UIWidget SelectedVillainArea;
        public UIWidget SelectedHeroesArea;
        public UIWidget SelectedEnvironmentArea;
        public UIWidget SelectedAreaBackground;
        public UIWidget StatusLabel;
        public UIWidget MoreInfoLabel;
        public UIWidget ErrorLabel;
        public UIWidget ErrorLabelMultiplayer;

        public UIWidget DifficultyToggle;
        public UIWidget RandomButton;
        public UIWidget VillainsButton;
        public UIWidget HeroesButton;
        public UIWidget EnvironmentsButton;
        public UIWidget FixedScenarioTitleLabel;
    }
}
