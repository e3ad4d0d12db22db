/*
 * Shows a villain card image in an intro cell. In landscape it only sets a sprite name; otherwise
 * it loads two textures in turn and then raises their draw depth. Configure is a coroutine, so it
 * must be run through StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Handelabra.Sentinels.View
{
	//like GameIntroTeamCell, but for Starting Deck scenes, where the main image is a villain card
	public class GameIntroTeamVillainCell : MonoBehaviour
	{
		public UISprite VillainSprite;
		public UITexture VillainTexture;
		public UITexture EffectsTexture;

		public IEnumerator Configure(string deckIdentifier, string characterIdentifier, int depthOffset)
		{
			if (GameConstants.IsLandscape)
			{
				VillainSprite.spriteName = characterIdentifier;
			}
			else
			{
				yield return StartCoroutine(ResourceHelper.LoadVillainStartOfGameTextureAsync(this, VillainTexture, deckIdentifier, characterIdentifier, false));
				// This is the same load as above, but with the final flag set to true and this
				// result going into the effects texture.
				yield return StartCoroutine(ResourceHelper.LoadVillainStartOfGameTextureAsync(this, EffectsTexture, deckIdentifier, characterIdentifier, true));

				// The offset is added to the current depth, so depth 5 with offset 10 gives 15,
				// and calling this again adds it again.
				VillainTexture.depth += depthOffset;
				EffectsTexture.depth += depthOffset;
			}
		}
	}
}
