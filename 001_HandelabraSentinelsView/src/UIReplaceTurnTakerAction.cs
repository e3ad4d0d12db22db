using System.Collections;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
	/// <summary>
	/// Plays the replacement cinematic of UIReplaceTurnTakerPanel and hands the old turn taker's
	/// character panel over to the new turn taker.
	/// </summary>
	public class UIReplaceTurnTakerAction : UIGameAction
	{
		/// <summary>
		/// Set once a turn taker has been replaced; UIGameView.RunTurnPhase then saves an undo file
		/// at the next start phase and clears it.
		/// </summary>
		public static bool ShouldSaveVillainStartOfTurn;

		public UIReplaceTurnTakerPanel ReplaceTurnTakerPanel;

		public override bool ImplementsWillPerformAction
		{
			get { return true; }
		}

		/// <summary>
		/// The panel blocks the game until the screen is black, so the replacement happens behind it.
		/// </summary>
		public override IEnumerator WillPerformAction()
		{
			ReplaceTurnTakerPanel.Show(gameAction as ReplaceTurnTakerAction);
			yield return null;
		}

		public override bool ImplementsDidApplyActionChanges
		{
			get { return true; }
		}

		/// <summary>
		/// Panels are keyed by turn taker identifier, so the old turn taker's panel is keyed again
		/// under the new identifier.
		/// </summary>
		public override IEnumerator DidApplyActionChanges()
		{
			var action = gameAction as ReplaceTurnTakerAction;
			UICharacterPanel panel;
			ShouldSaveVillainStartOfTurn |= action.NewTurnTaker != null;
			if (action.NewTurnTaker != null && UIGameView.Instance.characterPanels.TryGetValue(action.OldTurnTaker.Identifier, out panel))
			{
				UIGameView.Instance.characterPanels.Remove(action.OldTurnTaker.Identifier);
				UIGameView.Instance.characterPanels[action.NewTurnTaker.Identifier] = panel;
				if (UIGameView.Instance.villainPanels.Remove(action.OldTurnTaker.Identifier))
				{
					UIGameView.Instance.villainPanels[action.NewTurnTaker.Identifier] = panel;
				}
				panel.ConfigureWithTurnTaker(action.NewTurnTaker);
			}
			yield return null;
		}
	}
}
