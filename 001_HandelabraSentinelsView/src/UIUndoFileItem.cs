/*
 * Shows one undo point as its phase name and loads it through the game view when LoadUndo is
 * called. In a multiplayer room it refreshes, every frame, which players are voting for this
 * point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon.LoadBalancing;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	public class UIUndoFileItem : MonoBehaviour
	{
		public UILabel NameLabel;
		public UIVoteMarker VoteMarker;

		
		[NonSerialized]
		private UndoManager.UndoFile UndoFile;

		public void ConfigureWithUndoFile(UndoManager.UndoFile file)
		{
			UndoFile = file;
			NameLabel.text = UndoFile.Phase.ToFriendlyString();
		}

		public void LoadUndo()
		{
			UIGameView.Instance.Undo(UndoFile);
		}

		private void Update()
		{
			if (VoteMarker != null && MultiplayerManager.IsInRoom)
			{
				IEnumerable<Player> votingPlayers = UIGameView.Instance.GetPlayersVotingForUndoFileItem(UndoFile);
				VoteMarker.ShowVotesForPlayers(votingPlayers);
			}
		}
	}
}
