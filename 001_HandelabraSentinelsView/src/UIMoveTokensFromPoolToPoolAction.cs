/*
 * Plays a sound once a token move between pools has been applied, choosing the effect by the
 * identifier of the pool that receives the tokens.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIMoveTokensFromPoolToPoolAction : UIGameAction
    {
		public override bool ImplementsDidApplyActionChanges => true;

		public override IEnumerator DidApplyActionChanges()
		{
			MoveTokensFromPoolToPoolAction action = gameAction as MoveTokensFromPoolToPoolAction;
			String effectID = null;
			if (action.ToTokenPool.Identifier == "BloodswornFavorPool")
			{
				effectID = GameConstants.BloodswornFickleFansBloodswornSoundID;
			}
			else if (action.ToTokenPool.Identifier == "HeroFavorPool")
			{
				effectID = GameConstants.BloodswornFickleFansHeroSoundID;
			}

			// Any pool other than the two matched above leaves effectID null, so no effect plays
			// for it.
			if (effectID != null)
			{
				EffectsHelper.PlayEffect(effectID);
			}

			yield return null;
		}
	}
}
