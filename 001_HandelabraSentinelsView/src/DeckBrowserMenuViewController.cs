/*
 * Builds the deck browser menu as one scrolling grid of sections. Each section is a header row
 * followed by its decks sorted by SortName. It also makes sure the main menu music is playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ScrollView = UIScrollView;

using System.Linq;

namespace Handelabra.Sentinels.View
{
    public class DeckBrowserMenuViewController : MonoBehaviour
	{
		public ScrollView ScrollView;
		public UIGrid Grid;
		public GameObject HeaderPrefab;
		public GameObject DeckPrefab;

		private void Start()
		{
			AddSection("Heroes", DLCHelper.AllPlayableHeroIdentifiers);
			AddSection("Villains", DLCHelper.AllPlayableVillainIdentifiers);

			// Team Villains is the only section skipped when empty, so the other three headers
			// appear even with no decks.
			if(DLCHelper.AllPlayableTeamVillainIdentifiers.Count() > 0)
			{
				AddSection("Team Villains", DLCHelper.AllPlayableTeamVillainIdentifiers);
			}

			AddSection("Environments", DLCHelper.AllPlayableEnvironmentIdentifiers);
			MusicHelper.EnsureMusicIsPlaying(GameConstants.MainMenuMusicID);
		}

		private void AddSection(string name, IEnumerable<string> deckIdentifiers)
		{
			GameObject headerObj = Grid.gameObject.AddChild(HeaderPrefab);
			headerObj.name = name;

			UILabel label = headerObj.GetComponent<UILabel>();
			label.text = name;

			// Identifiers become deck definitions through DeckDefinitionCache. Each row is given
			// the shared scroll view, so dragging a row scrolls the whole list.
			var decks = from identifier in deckIdentifiers
				select Engine.Model.DeckDefinitionCache.GetDeckDefinition(identifier);
			var sortedDecks = from d in decks orderby d.SortName select d;

			foreach(Engine.Model.DeckDefinition deck in sortedDecks)
			{
				GameObject deckObj = Grid.gameObject.AddChild(DeckPrefab);
				DeckBrowserMenuCell deckRow = deckObj.GetComponent<DeckBrowserMenuCell>();
				deckRow.ConfigureWithDeckDefinition(deck);

				UIDragScrollView dsv = deckObj.GetComponent<UIDragScrollView>();
				dsv.scrollView = ScrollView;
			}
		}

		private void Update()
		{

		}
	}
}
