/*
 * Builds the setup screen's expansion filter buttons and manages the deck sorting choice stored in
 * player preferences. Start adds a button for the core set and one for each expansion in the
 * product model's order, each wired to the view controller's filter callback, then shows the
 * current sorting. ToggleDeckSorting saves the next sorting, relabels the button and asks every
 * available deck area to re-sort and reposition.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class GameSetupFilterPanel : MonoBehaviour
    {
        public UIGrid Grid;
        public GameObject ButtonPrefab;
        public GameSetupViewController GameSetupViewController;
        public UILabel DeckSortingButtonLabel;

        #region Public Methods
        
        private void Start()
        {
            // Without a product model no filter buttons are created, but the sorting label is
            // still set.
            if (DLCHelper.ProductDataModel != null)
            {
                AddButton(ResourceHelper.CoreAssetBundleIdentifier);
                foreach (string expansion in DLCHelper.ProductDataModel.OrderedExpansionIdentifiers)
                {
                    AddButton(expansion);
                }
                Grid.Reposition();
            }

            UpdateDeckSortingLabel();            
        }
        
        private void AddButton(string expansion)
        {
            GameObject go = NGUITools.AddChild(Grid.gameObject, ButtonPrefab);
            go.SetActive(true);
            GameSetupFilterExpansionButton button = go.GetComponent<GameSetupFilterExpansionButton>();
            button.ConfigureWithExpansion(expansion);
            // Every toggle reports its expansion identifier to the view controller.
            button.OnToggle += this.GameSetupViewController.ExpansionFilterChanged;
        }

        private void UpdateDeckSortingLabel()
        {
            // A missing preference falls back to the default; a stored value outside the three
            // cases leaves the label empty.
            GameConstants.DeckSorting sorting = (GameConstants.DeckSorting)PlayerPrefsX.GetInt(GameConstants.DeckSortingKey, (int)GameConstants.DeckSortingDefaultValue);
            string deckSortingText = string.Empty;
            switch (sorting)
            {
                case GameConstants.DeckSorting.Alphabetical:
                    deckSortingText = "alphabetical";
                    break;
                case GameConstants.DeckSorting.ByComplexityDifficulty:
                    deckSortingText = "by difficulty";
                    break;
                case GameConstants.DeckSorting.ByExpansion:
                    deckSortingText = "by expansion";
                    break;
            }
            DeckSortingButtonLabel.text = deckSortingText;
        }

        public void ToggleDeckSorting()
        {
            GameConstants.DeckSorting sorting = (GameConstants.DeckSorting)PlayerPrefsX.GetInt(GameConstants.DeckSortingKey, (int)GameConstants.DeckSortingDefaultValue);
            // Sorting cycles from alphabetical to by expansion to by difficulty and back to
            // alphabetical; an unknown value is saved unchanged.
            switch (sorting)
            {
                case GameConstants.DeckSorting.Alphabetical:
                    sorting = GameConstants.DeckSorting.ByExpansion;
                    break;
                case GameConstants.DeckSorting.ByComplexityDifficulty:
                    sorting = GameConstants.DeckSorting.Alphabetical;
                    break;
                case GameConstants.DeckSorting.ByExpansion:
                    sorting = GameConstants.DeckSorting.ByComplexityDifficulty;
                    break;

            }
            PlayerPrefsX.SetInt(GameConstants.DeckSortingKey, (int)sorting);
            UpdateDeckSortingLabel();

            //Update all available deck areas with the new sorting.
            foreach (AvailableDecksArea availableArea in GameSetupViewController.AllAvailableAreas)
            {
                availableArea.UpdateSorting();
                // Marking the area lets it lay out its cards again in the new order.
                availableArea.NeedReposition = true;
            }
        }

        #endregion
    }
}
