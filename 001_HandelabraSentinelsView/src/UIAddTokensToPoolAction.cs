/*
 * After tokens reach a pool, plays a sound chosen by the pool identifier: one effect for
 * "BloodswornFavorPool", another for "HeroFavorPool", and none for any other pool.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIAddTokensToPoolAction : UIGameAction
    {
        public UIAddTokensToPoolAction()
        {
        }

        public override bool ImplementsDidApplyActionChanges { get { return true; } }
        public override IEnumerator DidApplyActionChanges()
        {
            AddTokensToPoolAction action = gameAction as AddTokensToPoolAction;

            string effectID = null;
            if (action.TokenPool.Identifier == "BloodswornFavorPool")
            {
		        effectID = GameConstants.BloodswornFavorBloodswornSoundID;
            } 
            else if (action.TokenPool.Identifier == "HeroFavorPool")
            {
                effectID = GameConstants.BloodswornFavorHeroSoundID;
            }

            if (effectID != null)
            {
                EffectsHelper.PlayEffect(effectID);
            }
            
            // Yields a single frame; the method has no other yield.
            yield return null;
        }
    }
}
