/*
 * Lets players assign multiplayer heroes to players through one UIReassignHeroEntry row per hero,
 * each row named after its hero identifier. ShowForPlayerLeft opens it after a disconnect leaves
 * heroes without a controller and sets _autoClose, so Update hides it once no heroes are orphaned.
 * ShowForAllHeroes lists every hero from the room's "C1" property and turns auto-close off. Update
 * shows the reassign button only to the room master and enables it once every row has a player;
 * ReassignHeroesClicked then applies only the changed assignments. A player joining refreshes
 * every row's player list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Protocol = ExitGames.Client.Photon.LoadBalancing;

namespace Handelabra.Sentinels.View
{
	public class UIReassignHeroesPanel : MonoBehaviour 
	{
		public UILabel TitleLabel;
		public UILabel SubtitleLabel;
		public UIGrid HeroGrid;
		public GameObject HeroCardPrefab;
		public UIButton ReassignButton;
		public UIButton AbandonButton;
		public UIButton CancelButton;
		
		[System.NonSerialized]
		private bool _autoClose;
		
		private void Start()
		{
			if (MultiplayerManager.Initialized 
				&& MultiplayerManager.Instance.Client != null)
			{
				MultiplayerManager.Instance.Client.OnPlayerJoined +=  HandleOnPlayerJoined;
			}
		}
		
		private void OnDestroy()
		{
			if (MultiplayerManager.Initialized 
				&& MultiplayerManager.Instance.Client != null)
			{
				MultiplayerManager.Instance.Client.OnPlayerJoined -= HandleOnPlayerJoined;
			}
		}
		
		private void Update()
		{
			bool showReassignButton = false;
			bool enableReassignButton = false;
			
			if (MultiplayerManager.IsRoomMaster)
			{
				showReassignButton = true;
			
				var entries = HeroGrid.GetComponentsInChildren<UIReassignHeroEntry>();
				// All returns true for an empty set, so with no rows the button is enabled.
				if (entries.All(e => e.GetSelectedPlayer() != null))
				{
					enableReassignButton = true;
				}				
			}
			
			ReassignButton.gameObject.SetActive(showReassignButton);
			ReassignButton.isEnabled = enableReassignButton;
			
			if (_autoClose)
			{
				var orphanedHeroes = MultiplayerManager.GetOrphanedHeroes();
				// While auto-close is on, the orphaned heroes are re-fetched every frame.
				if (orphanedHeroes.Count() == 0)
				{
					gameObject.SetActive(false);
				}
			}
		}
		
		public void ShowForPlayerLeft(int playerID, bool isInactive)
		{
			var orphanedHeroes = MultiplayerManager.GetOrphanedHeroes();
			// Only opens when at least one hero has lost its controller; otherwise it just logs.
			if (orphanedHeroes != null && orphanedHeroes.Count() > 0)
			{
				// first log that we're showing the window, then set the text and
				// show the window. if we populate the text first, the window may
				// flicker the previous text before switching to the new.
				
				if (!gameObject.activeSelf)
				{
					Analytics.LogEvent("Multiplayer Show Reassign Heroes");
					gameObject.SetActive(true);
				}
				
				// Rows are cleared only when coming from all-heroes mode or on first use; in
				// disconnect mode existing rows stay and only unlisted heroes are added.
				if (!_autoClose)
				{
					ClearEntries();
				}

				_autoClose = true;
				
				if (MultiplayerManager.IsRoomMaster)
				{
					SubtitleLabel.text = "Please reassign players to the heroes below, or wait for them to re-join.";
				}
				else
				{
					SubtitleLabel.text = 
						MultiplayerManager.GetPlayerDisplayName(MultiplayerManager.RoomMaster.NickName)
						+ " is reassigning players to the heroes below if they do not re-join.";
				}
				
				string playerName = "A player";
				// Falls back to the generic "A player" when the lookup returns null.
				Protocol.Player player = MultiplayerManager.GetPlayerById(playerID, true);
				if (player != null)
				{
					playerName = MultiplayerManager.GetPlayerDisplayName(player.NickName);
				}
				
				TitleLabel.text = string.Format("{0} disconnected", playerName);
					
				AddEntriesForHeroIdentifiers(orphanedHeroes);
				
				AbandonButton.gameObject.SetActive(true);
				CancelButton.gameObject.SetActive(false);
			}
			else
			{
				Debug.Log("Not showing reassign heroes panel, as no heroes are orphaned.");
			}
		}
		
		public void ShowForAllHeroes()
		{
			// first log that we're showing the window, then set the text and
			// show the window. if we populate the text first, the window may
			// flicker the previous text before switching to the new.
			
			if (!gameObject.activeSelf)
			{
				Analytics.LogEvent("Multiplayer Show Reassign All Heroes");

				gameObject.SetActive(true);
			}
			
			ClearEntries();
			
			_autoClose = false;
			
			TitleLabel.text = "Reassign Heroes";
			SubtitleLabel.text = "Select the players that should control the heroes.";
			
			var heroplayers = MultiplayerManager.GetRoomCommaSeparatedProperty("C1", null);
			AddEntriesForHeroIdentifiers(heroplayers);
			
			AbandonButton.gameObject.SetActive(false);
			CancelButton.gameObject.SetActive(true);
		}
		
		private void AddEntriesForHeroIdentifiers(IEnumerable<string> heroes)
		{
			// Rows are matched to heroes by GameObject name, so a hero already listed gets no
			// second row.
			var entries = HeroGrid.GetComponentsInChildren<UIReassignHeroEntry>().ToList();
			
			if (heroes != null)
			{
				foreach (string hero in heroes.Where(h => !entries.Any(e => e.name == h)))
				{
					var go = NGUITools.AddChild(HeroGrid.gameObject, HeroCardPrefab);
					go.name = hero;
					entries.Add(go.GetComponent<UIReassignHeroEntry>());
					// Flags the grid to lay out its children again after the row is added.
					HeroGrid.repositionNow = true;
				}
			}
			
			// Every row, old or new, is reconfigured so its player list reflects who is in the
			// room now.
			foreach (UIReassignHeroEntry entry in entries)
			{
				entry.ConfigureWithHero(entry.name);
			}
		}
		
		private void ClearEntries()
		{
			List<Transform> entries = HeroGrid.GetChildList();
			foreach (Transform t in entries)
			{
				// Destroy is deferred to the end of the frame, so detaching first keeps the grid
				// and GetComponentsInChildren from seeing the old rows during this frame.
				t.transform.parent = null;
				Destroy(t.gameObject);
			}
			entries.Clear();
			
			HeroGrid.repositionNow = true;
		}
		
		public void ReassignHeroesClicked()
		{
			var entries = HeroGrid.GetComponentsInChildren<UIReassignHeroEntry>();
			// Repeats the check Update uses for enabling the button, so nothing is applied while
			// any row lacks a player.
			if (entries.All(e => e.GetSelectedPlayer() != null))
			{
				Analytics.LogEvent("Multiplayer Reassign Heroes Clicked");

				foreach (UIReassignHeroEntry entry in entries)
				{
					string heroIdentifier = entry.name;
					Protocol.Player entryPlayer = entry.GetSelectedPlayer();
					
					// Only heroes whose chosen player differs from the current controller are
					// reassigned.
					if (MultiplayerManager.PlayerControllingHero(heroIdentifier) != entryPlayer)
					{
						MultiplayerManager.StartControllingHero(heroIdentifier, null, entryPlayer);
					}
				}
				
				// The game view is notified once, after all assignments have been made.
				UIGameView.Instance.MultiplayerPropertiesChanged();
				
				gameObject.SetActive(false);
			}
		}
		
		private void HandleOnPlayerJoined(int playerID)
		{
			// Events are ignored while the panel is hidden.
			if (gameObject.activeSelf)
			{	
				Debug.Log("ReassignHeroesPanel HandleOnPlayerJoined: " + playerID);
				// update the player choices in all of the rows
				var entries = HeroGrid.GetComponentsInChildren<UIReassignHeroEntry>();
				foreach (UIReassignHeroEntry entry in entries)
				{
					entry.ConfigureWithHero(entry.name);
				}
				
				// re-fetch the orphaned heroes to see if the player that joined
				// did in fact reconnect and they've been orphaned.
				var orphanedHeroes = MultiplayerManager.GetOrphanedHeroes();
				// With no orphaned heroes left, the disconnect titles are replaced by the general
				// reassign text.
				if (orphanedHeroes.Count() == 0)
				{
					// clear the error text
					TitleLabel.text = "Reassign Heroes";
					SubtitleLabel.text = "Select the players that should control the heroes.";
				}
			}
		}
	}
}
