/*
 * Shows one multiplayer player's marker: name, avatar, background colour, and in a room the ready,
 * host crown, away and missing-expansion indicators. A marker is bound either directly to a player
 * through ConfigureWithPlayer, or to a hero identifier through ConfigureWithHeroIdentifier, in
 * which case UpdatePlayer looks up whoever currently controls that hero. Both routes subscribe to
 * the client's property-changed and player-left events, and OnDestroy removes those handlers. The
 * handlers re-resolve the player when a hero identifier is set and otherwise just redraw the fixed
 * player. The away indicator is also polled every frame.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIPlayerMarker : MonoBehaviour
	{
		public UISprite BackgroundSprite;
		public UILabel NameLabel;
		public UITexture AvatarTexture;
		public UISprite AvatarBackgroundSprite;
		public UISprite Crown;
		public UISprite ReadyIndicator;
		public UIPlayerMarkerMasterPopup PlayerMarkerMasterPopup;
		public UISprite AFKIndicator;
		public UISprite MissingExpansionIndicator;
		
		[NonSerialized]
		private ExitGames.Client.Photon.LoadBalancing.Player _player;
		[NonSerialized]
		private string _heroIdentifier;
		[NonSerialized]
		private string _loadedAvatarIdentifier;
		
		public ExitGames.Client.Photon.LoadBalancing.Player Player
		{
			get { return _player; }
		}
		
		private void OnDestroy()
		{
			if (MultiplayerManager.Initialized &&
				MultiplayerManager.Instance.Client != null)
			{
				// Removal only happens while the manager and client still exist, matching the
				// guard used when subscribing.
				MultiplayerManager.Instance.Client.OnPropertiesChanged -= HandleOnPropertiesChanged;
				MultiplayerManager.Instance.Client.OnPlayerLeft -= HandleOnPlayerLeft;
			}

			// The avatar texture is passed to MemoryHelper for unloading once the marker is
			// destroyed.
			MemoryHelper.UnloadTexture(AvatarTexture);
		}
		
		private void SubscribeToEvents()
		{
			if (MultiplayerManager.Initialized &&
				   MultiplayerManager.Instance.Client != null)
			{
				MultiplayerManager.Instance.Client.OnPropertiesChanged += HandleOnPropertiesChanged;
				MultiplayerManager.Instance.Client.OnPlayerLeft += HandleOnPlayerLeft;
			}
		}

		public void ConfigureWithPlayer(ExitGames.Client.Photon.LoadBalancing.Player player)
		{
			_player = player;

			SubscribeToEvents();

			UpdateDisplayFromPlayer();

			// Only the room master checks expansions: any entry in the room's "C0" list missing
			// from the player's "e" list turns the indicator on. Example: room lists A,B and the
			// player lists A, so B is left over and the indicator shows. This method only shows
			// it; it does not hide it again.
			if (MultiplayerManager.IsRoomMaster)
			{

				IEnumerable<string> localUserExpansions = MultiplayerManager.GetPlayerCommaSeparatedProperty("e", player);
				IEnumerable<string> roomExpansions = MultiplayerManager.GetRoomCommaSeparatedProperty("C0", null);

				if (roomExpansions.Except(localUserExpansions).Count() > 0)
				{
					MissingExpansionIndicator.gameObject.SetActive(true);
				}
			}
		}
		
		public void ConfigureWithHeroIdentifier(string heroIdentifier)
		{
			_heroIdentifier = heroIdentifier;

			// Events are only wanted for a hero bound inside a room; UpdatePlayer still runs, so a
			// null hero or being outside a room clears the player and hides the marker.
			if (heroIdentifier != null
				&& MultiplayerManager.IsInRoom)
			{
				SubscribeToEvents();
			}

			UpdatePlayer();
		}
		
		/// <summary>
		/// A hero-bound marker re-resolves the controller because the player who left may have
		/// controlled that hero.
		/// </summary>
		private void HandleOnPlayerLeft(int playerID, bool isInactive)
		{
			if (_heroIdentifier != null)
			{
				UpdatePlayer();
			}
			else
			{
				UpdateDisplayFromPlayer();
			}
		}
		
		/// <summary>
		/// Any property change may reassign the hero's controller, so hero-bound markers look the
		/// player up again before redrawing.
		/// </summary>
		private void HandleOnPropertiesChanged()
		{
			if (_heroIdentifier != null)
			{
				UpdatePlayer();
			}
			else
			{
				UpdateDisplayFromPlayer();
			}
		}
		
		public void UpdateDisplayFromPlayer()
		{
			// Unity's overloaded equality makes a destroyed component compare equal to null, so a
			// late event callback after destruction does nothing.
			if (this != null &&
				gameObject != null)
			{
				gameObject.SetActive(_player != null);
			
				if (_player != null)
				{
					UpdateNameLabel();

					if (MultiplayerManager.IsInRoom)
					{
						bool hasGameStarted = MultiplayerManager.HasGameStarted;
						// The ready indicator is only updated before the game starts; afterwards
						// it keeps its last state.
						if (!hasGameStarted && ReadyIndicator != null)
						{
							bool isReady = MultiplayerManager.GetPlayerProperty<bool>("r", _player);
							bool wasShowing = ReadyIndicator.gameObject.activeSelf;
							ReadyIndicator.gameObject.SetActive(isReady);

							// only play the sound when it was off and is now on
							if (isReady && !wasShowing)
							{
								EffectsHelper.PlayEffect(GameConstants.ReadySoundID);
							}

						}
						
						if (Crown != null)
						{
							Crown.gameObject.SetActive(_player.IsMasterClient);
						}

						UpdateAFKIndicator();
					}
					
					string hexColor, profileImageID;
					
					// For the local user the colour and image come from saved preferences rather
					// than from player properties.
					if (_player.IsLocal)
					{
						// If this player is the local user, use the saved profile image key and color values
						hexColor = PlayerPrefsX.GetString(GameConstants.MultiplayerProfileColorKey);
						profileImageID = PlayerPrefsX.GetString(GameConstants.MultiplayerProfileImageKey);
					}
					else
					{
						hexColor = _player.GetHexColor();
						profileImageID = MultiplayerManager.GetPlayerProperty<string>("i", _player);
					}
					
					SetColor(hexColor);
					// LoadAvatarIdentifier ignores empty or unchanged identifiers, so calling this
					// on every refresh does not reload the texture.
					LoadAvatarIdentifier(profileImageID);
				}
			}
		}

		/// <summary>
		/// Polled each frame so the away state updates even when no property-change event arrives.
		/// </summary>
		private void Update()
		{
			UpdateAFKIndicator();
		}

		private void UpdateAFKIndicator()
		{
			if (MultiplayerManager.IsInRoom &&
				_player != null &&
				AFKIndicator != null)
			{
				AFKIndicator.gameObject.SetActive(MultiplayerManager.IsAfk(_player));
			}
		}

		public void UpdateNameLabel()
		{
			if (_player != null && NameLabel != null)
			{
				string playerName = MultiplayerManager.GetPlayerDisplayName(_player.NickName);
				NameLabel.text = playerName;
			}
		}
		
		public void LoadAvatarIdentifier(string avatarIdentifier)
		{
			// An empty identifier leaves the current texture in place; a repeat of the loaded
			// identifier skips the load.
			if (!string.IsNullOrEmpty(avatarIdentifier) && avatarIdentifier != _loadedAvatarIdentifier)
			{
				ResourceHelper.LoadMultiplayerAvatarTexture(AvatarTexture, avatarIdentifier);
				_loadedAvatarIdentifier = avatarIdentifier;
			}
		}
		
		public void SetColor(string hexColor)
		{
			// A null or empty colour leaves both sprites unchanged.
			if (!string.IsNullOrEmpty(hexColor))
			{
				Color color = HexColor.HexToRGB(hexColor);

				if (AvatarBackgroundSprite != null)
				{
					AvatarBackgroundSprite.color = color;
				}

				if (BackgroundSprite != null)
				{
					BackgroundSprite.color = color;
				}
			}
		}
		
		public void UpdatePlayer()
		{
			if (_heroIdentifier != null
				&& MultiplayerManager.IsInRoom)
			{
				// Can yield null when nobody controls the hero, which hides the marker.
				_player = MultiplayerManager.PlayerControllingHero(_heroIdentifier);
			}
			else
			{
				_player = null;
			}
			
			UpdateDisplayFromPlayer();
		}

		public void ShowPlayerMarkerMasterPopup()
		{
			// The popup opens only for the room master, never on the master's own marker, and only
			// before the game starts.
			if (PlayerMarkerMasterPopup != null &&
			    MultiplayerManager.IsRoomMaster &&
			    MultiplayerManager.LocalPlayerID != _player.ID &&
			    !MultiplayerManager.HasGameStarted)
			{
				Analytics.LogEvent("Multiplayer Show Player Marker Popup");
				PlayerMarkerMasterPopup.gameObject.SetActive(true);
			}
		}
	}
}
