/*
 * One row of the hero reassignment panel: it shows a hero's character card and a popup list of the
 * active players in the room, visible only to the room master. ConfigureWithHero rebuilds the list
 * and keeps the previous choice if it is still listed, otherwise preselecting the hero's current
 * controller. GetSelectedPlayer maps the label text back to the player stored as that item's data.
 */
using UnityEngine;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Protocol = ExitGames.Client.Photon.LoadBalancing;

namespace Handelabra.Sentinels.View
{
	public class UIReassignHeroEntry : MonoBehaviour 
	{
		public UISprite CardSprite;
		public UIAtlasList AtlasList;
		public UIPopupList PlayerPopupList;
		public UILabel PlayerPopupLabel;
		
		/// <summary>
		/// Placeholder added at index 0 without player data, which GetSelectedPlayer treats as no
		/// selection.
		/// </summary>
		const string DefaultOption = "{select a player}";
		
		private void Update()
		{
			PlayerPopupList.gameObject.SetActive(MultiplayerManager.IsRoomMaster);
		}
		
		public void ConfigureWithHero(string hero)
		{
            Debug.Log("UIReassignHeroEntry.ConfigureWithHero: " + hero);

			HeroTurnTaker heroTurnTaker = UIGameView.Instance.GameController.Game.FindTurnTaker(hero).ToHero();
			Card characterCard = heroTurnTaker.CharacterCard;
			
			var cardFrontImage = characterCard.PromoIdentifierOrIdentifier;
			// Foil cards use the same sprite name with "Foil" appended.
			if (characterCard.IsFoilVersion)
			{
				cardFrontImage += "Foil";
			}
			CardSprite.SetSpriteName(cardFrontImage, AtlasList);
			
			// Read before Clear so a choice made earlier can be restored after the rebuild.
			string oldValue = PlayerPopupList.value;
			
			PlayerPopupList.Clear();
			
			PlayerPopupList.AddItem(DefaultOption);
			
			var playersInRoom = MultiplayerManager.PlayersInCurrentRoom.Values.Where(p => !p.IsInactive);
			foreach (var p in playersInRoom)
			{
				PlayerPopupList.AddItem(MultiplayerManager.GetPlayerDisplayName(p.NickName), p);
			}

			// Matching is by display name, and the placeholder is always listed, so a previous
			// placeholder value is kept as well.
			string newValue = DefaultOption;
			
			// if they had a value previously, and that player is still in the room, preserve it
			if (PlayerPopupList.items.Contains(oldValue))
			{
				newValue = oldValue;
			}
			else
			{
				// otherwise, set the value to the player who is currently controlling the hero
				Protocol.Player p = MultiplayerManager.PlayerControllingHero(hero);
				if (p != null)
				{
					newValue = MultiplayerManager.GetPlayerDisplayName(p.NickName);
				}
			}
			
			PlayerPopupLabel.text = newValue;
			PlayerPopupList.value = newValue;
		}
		
		public void PlayerPopupChanged()
		{
			PlayerPopupLabel.text = PlayerPopupList.value;
		}
		
		public Protocol.Player GetSelectedPlayer()
		{
			Protocol.Player p = null;

			string value = PlayerPopupLabel.text;
			if (!string.IsNullOrEmpty(value))
			{
				int index = PlayerPopupList.items.IndexOf(value);
				// Index 0 is the placeholder and -1 means not found; both return null. If two
				// players share a display name, the first one listed is returned.
				if (index > 0)
				{
					p = PlayerPopupList.itemData[index] as Protocol.Player;
				}
			}
			
			return p;
		}
	}
}
