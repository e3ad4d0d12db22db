/*
 * Manages undo saves whose keys combine turn-phase index, turn taker and phase. SaveUndoFile
 * writes a save and the continue save unless a multiplayer hash check fails, in which case it
 * requests a resync; then it usually queues older files for removal. GetAvailableUndoFiles walks
 * the journal's phase changes newest first and lists the unbroken run of existing saves. Deletion
 * is deferred through a shared static key set: DeleteNextUndoFileIfNeeded removes one key at a
 * time on a background coroutine, and IsDeletingFile prevents overlapping runs.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	public class UndoManager
	{
		public class UndoFile
		{
			public UndoFile(string key, int turnPhaseIndex, TurnTaker turnTaker, Phase phase)
			{
				Key = key;
				TurnPhaseIndex = turnPhaseIndex;
				TurnTaker = turnTaker;
				Phase = phase;
			}

			public string Key { get; private set; }
			public int TurnPhaseIndex { get; private set; }
			public TurnTaker TurnTaker { get; private set; }
			public Phase Phase { get; private set; }
		}

		
		/// <summary>
		/// Pending deletions. The listing methods treat any key in this set as already gone, and
		/// SaveUndoFile takes a key back out so a fresh save survives.
		/// </summary>
		public static HashSet<string> KeysToBeDeleted = new HashSet<string>();
		public static bool IsDeletingFile { get; private set; }

		public static void DeleteNextUndoFileIfNeeded(MonoBehaviour runner)
		{
			// Only one deletion runs at a time; each call starts at most one.
			if (KeysToBeDeleted.Count > 0 && !IsDeletingFile)
			{
				IsDeletingFile = true;
				// HashSet order is unspecified, so keys are deleted in no particular order.
				string keyNeedingDelete = KeysToBeDeleted.First();
				KeysToBeDeleted.Remove(keyNeedingDelete);
				runner.StartCoroutineAsync(DeleteFileInBackground(keyNeedingDelete));
			}
		}

		private static IEnumerator DeleteFileInBackground(string key)
		{
			if (GameSerializer.DoesSaveFilenameExist(key))
			{
				GameSerializer.DeleteSaveFilename(key);
			}
			// The flag is cleared only after returning to the Unity main thread.
			yield return CielaSpike.Ninja.JumpToUnity;
			IsDeletingFile = false;
		}

		public static bool IsScheduledForDeletion(string key)
		{
			return KeysToBeDeleted.Contains(key);
		}

		public static bool SaveUndoFile(Game game, string key = null, bool removeOld = true, bool useForContinue = true)
		{
			if (key == null)
			{
				// The default key uses the active turn phase, so ActiveTurnPhase must be non-null
				// when no key is passed.
				key = BuildKey(game.TurnPhaseIndex, game.ActiveTurnTaker, game.ActiveTurnPhase.Phase);
			}
			if (KeysToBeDeleted.Contains(key))
			{
				Debug.LogWarning("SaveUndoFile preventing key from being deleted: " + key);
				KeysToBeDeleted.Remove(key);
			}
			
			string hash = null;
			bool success = true;
			// Outside a room, success stays true and hash stays null, so the save always goes
			// ahead.
			if (MultiplayerManager.IsInRoom)
			{
				hash = MultiplayerManager.ComputeUndoHash(game, key);
				success = MultiplayerManager.CheckUndoHash(key, hash);
			}

			bool saved = false;
			if (success)
			{
				saved = GameSerializer.SaveGame(game, key);

				// A failed save leaves the recorded hash and the continue save untouched.
				if (saved && useForContinue)
				{
					if (MultiplayerManager.IsInRoom)
					{
						MultiplayerManager.RecordUndoHash(key, hash);
					}
					GameSerializer.SaveGame(game, GameConstants.ContinueFilename);
				}
			}
			else
			{
				Debug.LogWarning("Resync required!");
				Analytics.LogMultiplayerResyncRequested(game.TurnPhaseIndex, game.ActiveTurnTaker.Identifier, game.ActiveTurnPhase.Phase.ToString(), key);
				MultiplayerManager.RequestSync(key, hash);
			}

			// This runs even when the hash check failed or nothing was written.
			if (removeOld)
			{
				// we're no longer waiting on the last turn taker
				RemoveOldUndoFiles(game);
			}

			return saved;
		}

		public static IEnumerable<UndoFile> GetAvailableUndoFiles(Game game)
		{
			List<UndoFile> undoFiles = new List<UndoFile>();

			var journalEntries = game.Journal.PhaseChangeEntries().Reverse();
			bool isFirst = true;
			
			foreach(var journalEntry in journalEntries)
			{
				TurnPhase toPhase = journalEntry.ToPhase;
				if (toPhase != null)
				{
					string key = BuildKey(journalEntry.TurnPhaseIndex, toPhase.TurnTaker, toPhase.Phase);
					
					var file = new UndoFile(key, journalEntry.TurnPhaseIndex, toPhase.TurnTaker, toPhase.Phase);

					// A missing or pending-deleted file at the newest entry does not end the list.
					// After that, the first such key stops the walk, so only an unbroken run is
					// returned.
					if (!IsScheduledForDeletion(key) && GameSerializer.DoesSaveFilenameExist(key))
					{
						undoFiles.Add(file);
					}
					else if(!isFirst)
					{
						// if there is no undo file for a turn phase, then we're done listing, no use going back further
						break;
					}
					// This is cleared only by entries with a ToPhase, so entries without one don't
					// use up the exemption.
					isFirst = false;
				}
			}

			return undoFiles;
		}

		public static IEnumerable<UndoFile> FindUndoFilesToDelete(Game game, string keyToLoad)
		{
			List<UndoFile> filesToDelete = new List<UndoFile>();
			
			IEnumerable<UndoFile> availableUndoFiles = GetAvailableUndoFiles(game);
			foreach (UndoFile undoFile in availableUndoFiles)
			{
				// The list runs newest first, so every file before the load key is newer than it.
				// If the key is not found, every available file is returned.
				if (undoFile.Key == keyToLoad)
				{
					// can't delete load point or any files beyond it
					break;
				}
				else
				{
					filesToDelete.Add(undoFile);
				}
			}

			return filesToDelete;
		}

		public static void UpdateContinueAndRemoveUndoFiles(Game game, IEnumerable<UndoFile> filesToDelete)
		{
			GameSerializer.SaveGame(game, GameConstants.ContinueFilename);

			RemoveUndoFiles(filesToDelete);
		}

		public static void RemoveUndoFiles(IEnumerable<UndoFile> filesToDelete)
		{
			// Hashes are dropped at once, while the files are only queued;
			// DeleteNextUndoFileIfNeeded removes them from disk later.
			if (MultiplayerManager.IsInRoom)
			{
				MultiplayerManager.RemoveUndoHashes(filesToDelete.Select(u => u.Key));
			}
			
			foreach (UndoFile file in filesToDelete)
			{
				KeysToBeDeleted.Add(file.Key);
			}
		}

		private static void RemoveOldUndoFiles(Game game)
		{
			if (game.ActiveTurnPhase != null)
			{
				var journalEntries = game.Journal.PhaseChangeEntries().Reverse();
			
				TurnTaker stopPhaseForTurnTaker = null;
				var filesToRemove = new List<string>();

				foreach(var journalEntry in journalEntries)
				{
					TurnPhase toPhase = journalEntry.ToPhase;
					if (toPhase != null)
					{
						// Entries stay until the newest hero turn taker other than the active one
						// is found; that hero's entries are skipped wherever they appear. Example:
						// with hero B active after hero A, B's and A's phases are kept and older
						// phases of other turn takers are queued.
						if(stopPhaseForTurnTaker == null)
						{
							if(toPhase.TurnTaker != null && toPhase.TurnTaker.IsHero && toPhase.TurnTaker != game.ActiveTurnTaker)
							{
								stopPhaseForTurnTaker = toPhase.TurnTaker;
							}
						}
						else if (toPhase.TurnTaker != stopPhaseForTurnTaker)
						{
							string key = BuildKey(journalEntry.TurnPhaseIndex, toPhase.TurnTaker, toPhase.Phase);

							if(IsScheduledForDeletion(key))
							{
								// no more undo files available to be deleted
								break;
							}
							else if (GameSerializer.DoesSaveFilenameExist(key))
							{
								filesToRemove.Add(key);
							}
							else
							{
								// if there is no undo file for a turn phase, then we're done listing, no use going back further
								break;
							}
						}
					}
				}

				if(MultiplayerManager.IsInRoom)
				{
					MultiplayerManager.RemoveUndoHashes(filesToRemove);
				}

				foreach(var file in filesToRemove)
				{
					KeysToBeDeleted.Add(file);
				}
			}
		}

		public static string BuildKey(int turnPhaseIndex, TurnTaker turnTaker, Phase phase)
		{
			// Example: index 12, Identifier X and phase End give the prefix followed by 12-X-End.
			return $"{GameConstants.UndoFilenamePrefix}{turnPhaseIndex}-{turnTaker.Identifier}-{phase.ToString()}";
		}

		public static bool SaveBeforeUndoFileIfAppropriate(GameController gameController)
		{
			// Before the active phase is an undo file, do so now
			Phase? savePhase = null;
			TurnTaker saveTurnTaker = null;

			// The key is one index past the current turn phase, matching the next phase.
			int undoPhaseIndex = gameController.Game.TurnPhaseIndex + 1;
			TurnPhase nextPhase = gameController.FindNextTurnPhase(gameController.ActiveTurnPhase);
			// Only a next phase of UseIncapacitatedAbility or End gets saved here; otherwise
			// nothing is written and true is returned.
			if (nextPhase.Phase == Phase.UseIncapacitatedAbility || nextPhase.Phase == Phase.End)
			{
				savePhase = nextPhase.Phase;
				saveTurnTaker = nextPhase.TurnTaker;
			}

			if (savePhase != null && saveTurnTaker != null)
			{
				string undoKey = BuildKey(undoPhaseIndex, saveTurnTaker, savePhase.Value);
				// currently there's no way for this method to cause a resync
				return SaveUndoFile(gameController.Game, undoKey, false, true);
			}

			return true;
		}
	}
}
