/*
 * Shows votes on a UI element, either as a number or, when PlayerMarkerPrefab is set, as a grid
 * with one marker per voting player. ShowVotesForPlayers creates the grid on first use and
 * afterwards updates it by difference. Markers for players no longer voting are destroyed, and
 * markers are added only for new voters, with a sound when voting sounds are enabled. Each new
 * marker's depths are shifted by a counter, so later markers draw above earlier ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;

namespace Handelabra.Sentinels.View
{
	public class UIVoteMarker : MonoBehaviour
	{
		public UILabel Label;
		public UISprite BackgroundSprite;

		public GameObject PlayerMarkerPrefab;
		public UIGrid.Arrangement GridArrangement;
		public UIWidget.Pivot GridPivot = UIWidget.Pivot.Center;


		[NonSerialized] private UIGrid _playerGrid;
		[NonSerialized] private List<UIPlayerMarker> _playerMarkers;
		/// <summary>
		/// Grows by 2 for each marker added and is not reduced when markers are removed. For
		/// example, the third marker ever added gets an offset of 4.
		/// </summary>
		[NonSerialized] private int _depthModifier;

		public void ShowVotesForCount(int count)
		{
			gameObject.SetActive(count > 0);
			Label.text = count.ToString();
		}

		public void ShowVotesForPlayers(IEnumerable<Player> players, bool isSuggestion = false)
		{
			int playerCount = players.Count();
			if (playerCount > 0)
			{
				gameObject.SetActive(true);
				if (PlayerMarkerPrefab == null)
				{
					Label.text = playerCount.ToString();
				}
				else
				{
					// Markers replace both the count text and the background sprite.
					Label.text = null;
					BackgroundSprite.gameObject.SetActive(false);

					if (_playerMarkers == null)
					{
						_playerMarkers = new List<UIPlayerMarker>();
						_playerGrid = NGUITools.AddChild<UIGrid>(gameObject);
						_playerGrid.cellHeight = 15;
						_playerGrid.cellWidth = 15;
						_playerGrid.pivot = GridPivot;
						_playerGrid.arrangement = GridArrangement;
					}

					var toRemove = _playerMarkers.Where(m => !players.Contains(m.Player)).ToList();
					RemovePlayerMarkers(toRemove);

					// This is a lazy query, evaluated again by Count and again by the foreach.
					// Each player is checked against _playerMarkers as it stands at that moment.
					var toAdd = players.Where(p => !_playerMarkers.Any(m => m.Player == p));

					// Play vote sound effect for each new vote
					if (toAdd.Count() > 0 && PlayerPrefsX.GetBool(GameConstants.VotingSoundEffectsKey, GameConstants.VotingSoundEffectsDefaultValue))
					{
						EffectsHelper.PlayEffect(isSuggestion ? GameConstants.SuggestSoundID : GameConstants.VoteSoundID);
					}

					foreach (var player in toAdd)
					{
						var marker = NGUITools.AddChild(_playerGrid.gameObject, PlayerMarkerPrefab);
						var markerController = marker.GetComponent<UIPlayerMarker>();
						markerController.ConfigureWithPlayer(player);

						// When this object has a relative-depth unit, each marker's units follow
						// the same depth item with a shifted offset. Otherwise the raw widget
						// depths are shifted directly.
						UIWidgetRelativeDepthUnit relativeDepth = this.GetComponent<UIWidgetRelativeDepthUnit>();
						if(relativeDepth != null)
						{
							UIWidgetRelativeDepthUnit[] newRelativeDepths = markerController.GetComponentsInChildren<UIWidgetRelativeDepthUnit>(true);
							foreach (UIWidgetRelativeDepthUnit item in newRelativeDepths)
							{
								item.depthItem = relativeDepth.depthItem;
								item.depthOffset += _depthModifier;
								item.SetRelativeDepth(item.depthOffset);
							}
						}
						else
						{
							UIWidget[] newWidgets = markerController.GetComponentsInChildren<UIWidget>(true);
							foreach (UIWidget widget in newWidgets)
							{
								widget.depth += _depthModifier;
							}
						}

						_depthModifier += 2;

						_playerMarkers.Add(markerController);
						_playerGrid.repositionNow = true;
					}
				}
			}
			else
			{
				// Hiding also destroys all markers, so the next non-empty call adds every player
				// again and may play the sound again.
				gameObject.SetActive(false);
				if (_playerMarkers != null)
				{
					RemovePlayerMarkers(_playerMarkers);
				}
			}
		}

		private void RemovePlayerMarkers(IEnumerable<UIPlayerMarker> markers)
		{
			// Copies the input first because callers may pass _playerMarkers itself, which this
			// loop removes from. Enumerating that list directly while removing from it would
			// throw.
			var markerArray = markers.ToList();
			foreach (var marker in markerArray)
			{
				_playerGrid.RemoveChild(marker.transform);
				_playerGrid.repositionNow = true;
				_playerMarkers.Remove(marker);
				Destroy(marker.gameObject);
			}
		}
	}
}
