/*
 * Host-only popup over a player marker offering a kick and a DLC check for a given player. Kicking
 * takes two steps: KickPlayerClicked records the pending action and shows ConfirmArea, then
 * ConfirmButtonClicked performs it and hides the popup. SetPosition compares the marker position's
 * x and y with 0.5 and anchors the window and confirm area on the opposite side, so the popup
 * opens toward the centre.
 */
using System;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIPlayerMarkerMasterPopup : MonoBehaviour 
	{
		public UISprite ConfirmArea;
		public UISprite WindowSprite;
		public int WindowWidth;
		public int WindowHeight;
		public int PlayerMarkerHeight;
		public int ConfirmWidth;
		public int ConfirmHeight;
		public UIMultiplayerExpansionMessagePanel expansionPanel;
						
		private enum ConfirmAction
		{
			Kick
		};
		
		[NonSerialized]
		private ConfirmAction _confirmAction;

		public void Start()
		{
			// Overwrites whatever was assigned in the inspector with the first panel of that type
			// found in the scene.
			expansionPanel = FindObjectOfType<UIMultiplayerExpansionMessagePanel>();
		}

		public void KickPlayerClicked(ExitGames.Client.Photon.LoadBalancing.Player player)
		{
			if (MultiplayerManager.IsRoomMaster)
			{
				Analytics.LogEvent("Multiplayer Kick Player Clicked");

				if (ConfirmArea != null)
				{
					_confirmAction = ConfirmAction.Kick; 
					ConfirmArea.gameObject.SetActive(true);
				}
			}
		}

		public void ConfirmButtonClicked(ExitGames.Client.Photon.LoadBalancing.Player player)
		{
			// The kick runs only for the recorded action, then the popup and confirm area are
			// hidden.
			if (_confirmAction == ConfirmAction.Kick)
			{
				Analytics.LogEvent("Multiplayer Kick Player Confirmed");
				MultiplayerManager.KickPlayerFromRoom(player);
				HidePopup();
			}
		}

		public void CheckDLCClicked(ExitGames.Client.Photon.LoadBalancing.Player player)
		{
			if (MultiplayerManager.IsRoomMaster)
			{
				Analytics.LogEvent("Multiplayer Check DLC Clicked");
				expansionPanel.CheckPlayerDLC(player);
				HidePopup();
			}
		}

		public void HidePopup()
		{
			// Hiding the confirm area first means the next time the popup opens it starts without
			// the confirm step showing.
			if (ConfirmArea != null
				&& ConfirmArea.gameObject.activeSelf)
			{
				ConfirmArea.gameObject.SetActive(false);
			}

			gameObject.SetActive(false);
		}

		public void SetPosition(Vector3 position)
		{
			UISprite window = WindowSprite;
			UISprite area = ConfirmArea;

			if (window != null)
			{
				// Left half: the window extends WindowWidth to the right of its anchor, and the
				// confirm area sits against the window's right edge, ConfirmWidth wide; the else
				// branch mirrors this to the left.
				if (position.x < 0.5)
				{
					window.leftAnchor.absolute = 0;
					window.rightAnchor.absolute = WindowWidth;

					area.leftAnchor.relative = 1;
					area.leftAnchor.absolute = 0;
					area.rightAnchor.relative = 1;
					area.rightAnchor.absolute = ConfirmWidth;
				}
				else
				{
					window.leftAnchor.absolute = -WindowWidth;
					window.rightAnchor.absolute = 0;

					area.leftAnchor.relative = 0;
					area.leftAnchor.absolute = -ConfirmWidth;
					area.rightAnchor.relative = 0;
					area.rightAnchor.absolute = 0;
				}

				// above is positive
				if (position.y > 0.5)
				{
					// Upper half: the window hangs below the marker. Example: PlayerMarkerHeight
					// 80 and WindowHeight 200 give a top of -80 and a bottom of -280, with the
					// confirm area extending ConfirmHeight below the window's bottom.
					window.bottomAnchor.absolute = -(PlayerMarkerHeight + WindowHeight);
					window.topAnchor.absolute = -PlayerMarkerHeight;

					area.bottomAnchor.relative = 0;
					area.bottomAnchor.absolute = -ConfirmHeight;
					area.topAnchor.relative = 1;
					area.topAnchor.absolute = 0;
				}
				else
				{
					// Lower half: the window sits above the marker, bottom at PlayerMarkerHeight
					// and top WindowHeight higher, with the confirm area extending ConfirmHeight
					// above the window's top.
					window.bottomAnchor.absolute = PlayerMarkerHeight;
					window.topAnchor.absolute = PlayerMarkerHeight + WindowHeight;

					area.bottomAnchor.relative = 0;
					area.bottomAnchor.absolute = 0;
					area.topAnchor.relative = 1;
					area.topAnchor.absolute = ConfirmHeight;
				}
			}
		}
	}
}
