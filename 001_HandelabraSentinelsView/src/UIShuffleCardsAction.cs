/*
 * After a shuffle is applied, plays the shuffle sound only if the shuffled location or its owner's
 * trash holds cards, so shuffling nothing stays silent.
 */
using System.Collections.Generic;
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	public class UIShuffleCardsAction : UIGameAction
	{
		public override bool ImplementsDidApplyActionChanges
		{
			get
			{
				return true;
			}
		}

		public override System.Collections.IEnumerator DidApplyActionChanges()
		{
			ShuffleCardsAction action = this.gameAction as ShuffleCardsAction;
			if ((!action.Location.IsEmpty) || (!action.Location.OwnerTurnTaker.Trash.IsEmpty))
			{
				PlaySoundEffect();
			}
			yield return null;
		}
	}
}
