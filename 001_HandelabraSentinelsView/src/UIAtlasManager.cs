/*
 * Finds which configured atlas holds a sprite by name. It searches atlasList in order and returns
 * the first atlas whose GetSprite finds it, or logs an error and returns null when none does.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Handelabra.Sentinels.View
{
public class UIAtlasManager : MonoBehaviour 
{
	public List<UIAtlas> atlasList;

	//===========================================================
	// METHODS
	//===========================================================

	public UIAtlas GetAtlasContainingSprite(string spriteName)
	{
		foreach(UIAtlas atlas in atlasList)
		{
			if(atlas.GetSprite(spriteName) != null)
			{
				UnityEngine.Debug.Log ("Sprite (" + spriteName + ") found in " + atlas.name + "atlas.");
				return atlas;
			}
		}

		UnityEngine.Debug.LogError ("No atlas contains sprite: " + spriteName);
		return null;
	}
}
}
