/*
 * Fills one row of the multiplayer room list from a Photon RoomInfo, or turns the row into a
 * create-game entry, and JoinRoom then acts on the row by its GameObject name. Room data comes
 * from MultiplayerManager lookups keyed by short codes.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class MultiplayerGameListEntry : MonoBehaviour
	{
		public UILabel NameLabel, ComicNumber;
		public UISprite VillainSprite, EnvironmentSprite;
		public UISprite[] HeroSprites;
		public UIWidget PeriodicalGameIndicator;

		public UIAtlasList EnvironmentAtlasList;
		public UIAtlasList VillainAtlasList;

		public const string CreateGameName = "CreateGameEntry";

		public void UpdateWithRoomInfo(RoomInfo info)
		{
			string[] parts = info.Name.Split(new char[]{ '#' });
			// Exactly one '#' splits the name from the comic number, so "Room # 12" gives "Room"
			// and "12"; with no '#' or more than one, the full name is shown and the number is
			// cleared.
			if (parts.Length == 2)
			{
				NameLabel.text = parts[0].Trim();
				ComicNumber.text = parts[1].Trim();
			}
			else
			{
				NameLabel.text = info.Name;
				ComicNumber.text = null;
			}

			IEnumerable<string> villainList = MultiplayerManager.GetRoomCommaSeparatedProperty("C3", info);
			string firstVillain = villainList.FirstOrDefault();
			// An empty list leaves firstVillain null, so the name becomes just "Character".
			string villainSpriteName = firstVillain + "Character"; // fallback if we can't find the character image name
			if (!string.IsNullOrEmpty(firstVillain))
			{
				Dictionary<string, object> villainCharacterImages = MultiplayerManager.GetRoomSimpleJSONProperty("C5", info);
				if (villainCharacterImages.ContainsKey(firstVillain))
				{
					// A value in the map that is not a string gives a null sprite name.
					villainSpriteName = villainCharacterImages[firstVillain] as string;
				}
			}
			VillainSprite.SetSpriteName(villainSpriteName, VillainAtlasList);
			
			IEnumerable<string> envList = MultiplayerManager.GetRoomCommaSeparatedProperty("C4", info);
			string firstEnv = envList.FirstOrDefault();
			EnvironmentSprite.SetSpriteName(firstEnv + "Environment", EnvironmentAtlasList);

			List<string> heroList = MultiplayerManager.GetRoomCommaSeparatedProperty("C1", info).ToList();
			// HeroSprites needs at least five entries. Slot i is shown only when the room has more
			// than i players, so three players show slots 0 to 2; a shown slot with no listed hero
			// keeps its old sprite.
			for (int i = 0; i < 5; i++)
			{
				UISprite sprite = HeroSprites[i];
				if (info.PlayerCount > i)
				{
					sprite.gameObject.SetActive(true);
					string heroInImageMapFieldStr = heroList.ElementAtOrDefault(i);
					if (heroInImageMapFieldStr != null)
					{
						sprite.spriteName = heroInImageMapFieldStr + "Icon";
					}
				}
				else
				{
					sprite.gameObject.SetActive(false);
				}
			}
			string leaderboardTag = MultiplayerManager.GetRoomProperty<string>("C8", info);
			if (PeriodicalGameIndicator != null)
			{
				// The indicator is shown only when C8 holds a non-empty string.
				PeriodicalGameIndicator.gameObject.SetActive(!string.IsNullOrEmpty(leaderboardTag));
			}
		}

		public void ConfigureAsCreateRoom()
		{
			NameLabel.text = "new game";
			ComicNumber.text = null;
			name = CreateGameName;
			EnvironmentSprite.color = Color.green;
			foreach (var sprite in HeroSprites)
			{
				sprite.gameObject.SetActive(false);
			}
			if (PeriodicalGameIndicator != null)
			{
				PeriodicalGameIndicator.gameObject.SetActive(false);
			}
		}

		public void JoinRoom()
		{
			// The name set by ConfigureAsCreateRoom marks the create entry, and any other name is
			// passed on as the room to join.
			if (name == CreateGameName)
			{
				Analytics.LogEvent("Multiplayer Create Game From Available", false, false);
				MultiplayerManager.CreateRoom();
			}
			else
			{
				Analytics.LogEvent("Multiplayer Join Available Game", false, false);
				MultiplayerManager.JoinRoom(name);
			}
		}
	}
}
