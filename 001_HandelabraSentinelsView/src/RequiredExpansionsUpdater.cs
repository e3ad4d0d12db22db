/*
 * Builds one toggle per playable expansion from a prefab inside a grid, and keeps the set of
 * expansions a multiplayer room requires in step with the room property "C0". Start creates the
 * toggles, hooks each toggle's onToggle to UpdateRequiredExpansions, then calls UpdateToggles to
 * show the room's current choice. On the room master, UpdateRequiredExpansions saves the choice to
 * player prefs and publishes it to the room. setExpansionString is shared state: Start fills it
 * with every identifier, the first master update publishes that string and clears it, and later
 * updates rebuild it from the toggles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class RequiredExpansionsUpdater : MonoBehaviour
	{
		public Transform requiredExpansionsPrefab;
		public List<RequiredExpansionsToggle> requiredExpansionToggles;
		public UILabel specialMessage;
		public UIGrid Grid;
		public UISprite ExpansionBox;
		public string setExpansionString;

		private void Start()
		{
			// Replaced at start, so any entries assigned beforehand are dropped.
			requiredExpansionToggles = new List<RequiredExpansionsToggle>();

			if (requiredExpansionsPrefab != null)
			{
                var expansions = DLCHelper.AllPlayableExpansionIdentifiers;
				if (expansions.Count() > 0)
				{
					// Kept so that the first UpdateRequiredExpansions publishes this full list
					// instead of rebuilding it from the toggles.
					setExpansionString = expansions.ToCommaList();
					foreach (string expName in expansions)
					{
						GameObject newChild = NGUITools.AddChild(Grid.gameObject, requiredExpansionsPrefab.gameObject);
						newChild.name = expName;
						var expansionToggle = newChild.GetComponent<RequiredExpansionsToggle>();
						expansionToggle.expansionIdentifier = expName;
						EventDelegate.Add(expansionToggle.onToggle, UpdateRequiredExpansions);
						requiredExpansionToggles.Add(expansionToggle);
						expansionToggle.transform.SetParent(Grid.transform);
						// Tells the NGUI grid to lay out its children again now that a child was
						// added.
						Grid.repositionNow = true;

						var sprite = newChild.GetComponent<UISprite>();
						sprite.spriteName = expName;
						expansionToggle.specialMessage = specialMessage;
					}
					// Sets the new toggles from the room's published list, if already in a room.
					UpdateToggles();
				}
				else
				{
					specialMessage.text = "there are no expansion packs installed.";
				}
			}
		}


		public string GetRequiredExpansionsString()
		{
			// Only toggles whose IsRequired is set contribute, joined with "," as separator.
			var expansionIds = requiredExpansionToggles.Where(t => t.IsRequired).Select(t => t.expansionIdentifier).ToRecursiveString(",");
			return expansionIds;
		}


		public void UpdateToggles()
		{
			if (MultiplayerManager.IsInRoom)
			{
				// We also want to listen to this particular information, and update the toggles appropriately
				var expansionList = MultiplayerManager.GetRoomProperty<string>("C0");
				foreach (RequiredExpansionsToggle toggle in requiredExpansionToggles)
				{
					if (toggle != null
						&& toggle.expansionIdentifier != null
						&& expansionList != null
					)
					{
						// expansionList is a string here, so this is a substring test against the
						// published list.
						toggle.SetToggled(expansionList.Contains(toggle.expansionIdentifier));
					}
				}
			}
		}

		public void UpdateRequiredExpansions()
		{
			if (MultiplayerManager.IsRoomMaster)
			{
				// If someone just clicked it, they may not have had a chance to save the prefs, so do it here anyway
				if(setExpansionString == string.Empty)
				{
					setExpansionString = requiredExpansionToggles.Where(r => r.IsRequired).Select(r => r.expansionIdentifier).ToRecursiveString(",");
				}

				PlayerPrefsX.SetString(GameConstants.RequiredExpansionsKey, setExpansionString);
				// Tell everyone that we checked or unchecked an expansion
				MultiplayerManager.SetRoomProperty("C0", setExpansionString);
				// Cleared so the next call recomputes the string from the toggles' IsRequired
				// states.
				setExpansionString = string.Empty;
			}
		}
	}
}
