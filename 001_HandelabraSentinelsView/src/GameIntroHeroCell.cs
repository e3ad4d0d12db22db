/*
 * Configures a start-of-game hero cell. It loads the hero texture and then its effects texture
 * through nested coroutines, and after both loads finish it raises both textures' depth by the
 * given offset.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Handelabra;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class GameIntroHeroCell : MonoBehaviour
    {
        public UITexture HeroTexture;
        public UITexture EffectsTexture;
        public UILabel HeroQuoteLabel;

        public IEnumerator Configure(string deckIdentifier, string characterIdentifier, int depthOffset)
        {
            yield return StartCoroutine(ResourceHelper.LoadHeroStartOfGameTextureAsync(this, HeroTexture, deckIdentifier, characterIdentifier,  false));
            yield return StartCoroutine(ResourceHelper.LoadHeroStartOfGameTextureAsync(this, EffectsTexture, deckIdentifier, characterIdentifier, true));

            // These lines run only after both loads finish, because each yield waits on its nested
            // coroutine; an offset of 3 raises both textures three depth levels.
            this.HeroTexture.depth += depthOffset;
            this.EffectsTexture.depth += depthOffset;
        }
    }
}
