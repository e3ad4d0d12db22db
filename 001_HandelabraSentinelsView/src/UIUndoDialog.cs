/*
 * Fills the undo dialog's grid with the available undo points, grouped by turn taker. Each group
 * opens a row with a name cell and then lists its files in reversed order, indented under that
 * name. Dummy GameObjects pad rows so that each new group, or the ephemeral-turn marker, starts on
 * a fresh line. Show clears the old cells first, and it shows a warning widget when the periodical
 * has no award yet and Mint is still the best possible one. Disabling the dialog in a multiplayer
 * room sends an undo message with an empty key.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;

namespace Handelabra.Sentinels.View
{
	public class UIUndoDialog : MonoBehaviour
	{
		public UIGrid Grid;
		public GameObject FileItemPrefab;
		public GameObject TurnTakerItemPrefab;
		public UIWidget PeriodicalAwardWarningWidget;
		public GameObject EphemeralTurnPrefab;

		public void Clear()
		{
			PeriodicalAwardWarningWidget.gameObject.SetActive(false);
			// Detaching before Destroy is what makes childCount drop, because Destroy only takes
			// effect at the end of the frame; without it this loop would never end.
			while(Grid.transform.childCount > 0)
			{
				Transform thing = Grid.transform.GetChild(0);
				Grid.RemoveChild(thing);
				thing.parent = null;
				GameObject.Destroy(thing.gameObject);
			}
		}

		public void OnDisable()
		{
			if (MultiplayerManager.IsInRoom)
			{
				MultiplayerManager.SendUndo(string.Empty);
			}
		}
		
		public void Show()
		{
			gameObject.SetActive(true);
			Clear();

			Engine.Model.Game game = UIGameView.Instance.GameController.Game;

			IEnumerable<UndoManager.UndoFile> undoFiles = UndoManager.GetAvailableUndoFiles(game);

			Debug.Log("Found undo files: " + undoFiles.Select(f => f.Key).ToRecursiveString());

			var turnTakerGroups = new List<List<UndoManager.UndoFile>>();
			Engine.Model.TurnTaker curTurnTaker = null;
			// Only consecutive files with the same turn taker share a list, so a turn taker that
			// reappears later starts a new group.
			foreach(var undoFile in undoFiles)
			{
				if(undoFile.TurnTaker != curTurnTaker)
				{
					curTurnTaker = undoFile.TurnTaker;
					turnTakerGroups.Add(new List<UndoManager.UndoFile>());
				}
				turnTakerGroups.Last().Add(undoFile);
			}

			int cellCount = 0;
			foreach(var group in turnTakerGroups)
			{
				// Pads out the rest of the current row. Example: with maxPerLine 4 and cellCount
				// 2, two dummy cells are added and the next name cell opens a new row.
				if(cellCount > 0)
				{
					for(int i = 0; i < Grid.maxPerLine - cellCount; i++)
					{
						GameObject dummyCell = new GameObject("dummy cell " + i);
						dummyCell.transform.parent = Grid.transform;
					}
				}
				GameObject nameItemGO = NGUITools.AddChild(Grid.gameObject, TurnTakerItemPrefab);
				UIUndoTurnTakerItem nameItem = nameItemGO.GetComponent<UIUndoTurnTakerItem>();
				nameItem.NameLabel.text = group.First().TurnTaker.Name;
				cellCount = 1;
				// Reverse works in place on the group. GetAvailableUndoFiles returns files newest
				// first, so within a group they are listed oldest first.
				group.Reverse();
				foreach (var undoFile in group)
				{
					// A cellCount of 0 means a row just filled, and a blank first cell keeps files
					// under their name. Example: maxPerLine 3 lays out name, file, file, then
					// blank, file, file.
					if(cellCount == 0)
					{
						GameObject dummyIndentCell = new GameObject("dummy indent cell");
						dummyIndentCell.transform.parent = Grid.transform;
						cellCount = 1;
					}
					GameObject itemGO = NGUITools.AddChild(Grid.gameObject, FileItemPrefab);
					UIUndoFileItem item = itemGO.GetComponent<UIUndoFileItem>();
					item.ConfigureWithUndoFile(undoFile);
					
					cellCount++;
					if(cellCount == Grid.maxPerLine)
					{
						cellCount = 0;
					}
				}
			}

			Grid.repositionNow = true;



			if(game.PeriodicalObjectID != null)
			{
				bool isMultiplayer = MultiplayerManager.IsInRoom;
				if (ScenarioManager.GetAwardForPeriodical(game.PeriodicalObjectID, isMultiplayer) == ScenarioManager.PeriodicalAward.None)
				{
					ScenarioManager.PeriodicalAward bestPossibleAward = ScenarioManager.GetBestPossibleAwardForPeriodical(game.PeriodicalObjectID, isMultiplayer);
					if (bestPossibleAward == ScenarioManager.PeriodicalAward.Mint)
					{
						PeriodicalAwardWarningWidget.gameObject.SetActive(true);
					}
				}
			}

			if (game.ActiveTurnPhase != null && game.ActiveTurnPhase.IsEphemeral)
			{
				// Same padding as between groups, so the ephemeral-turn marker starts its own row.
				if(cellCount > 0)
				{
					for(int i = 0; i < Grid.maxPerLine - cellCount; i++)
					{
						GameObject dummyCell = new GameObject("dummy cell " + i);
						dummyCell.transform.parent = Grid.transform;
					}
				}
				NGUITools.AddChild(Grid.gameObject, EphemeralTurnPrefab);
			}
		}
	}
}
