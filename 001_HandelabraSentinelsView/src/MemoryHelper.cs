/*
 * Keeps a reference count per texture name so UI textures and sprite atlases, loaded from
 * Resources or an asset bundle, are unloaded only when their last user lets go. A load method
 * loads the new asset, adds one to its count, then drops one from whatever the widget showed
 * before. Once that count reaches zero it calls Resources.UnloadAsset. The unload methods do the
 * same for a widget's current asset. Foil variants also load a second "plate" texture into a copy
 * of the Foil material and count it separately. All counts live in one static table shared by
 * every caller, so loads and unloads must balance per name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.View
{
	/// <summary>
	/// This helper facilitates memory management of textures and prefabs stored in bundles and resources.
	/// In particular, it keeps track of how many times each resource is referenced, avoiding the memory overhead of loading
	/// multiple copies of any resource.
	/// </summary>
	public class MemoryHelper
    {
		/// <summary>
		/// Maps a texture name to how many widgets hold it; an entry is removed when its count
		/// reaches zero, so absence means zero. Because the key is the name, different assets with
		/// the same name share one count.
		/// </summary>
		private static Dictionary<string, int> ResourceUsageCount = new Dictionary<string, int>();
		/// <summary>
		/// Shader texture slot that holds the foil plate texture in foil materials.
		/// </summary>
		private static string FoilShaderPropertyName = "_MetallicGlossMap";

		/// <summary>
		/// Material name used to recognise a foil material that must be stripped and released when
		/// a widget goes back to plain art.
		/// </summary>
		public static string FoilMaterialName = "Foil";


		/// <summary>
		/// Adds one reference, starting new names at 1; two loads of the same texture leave its
		/// count at 2.
		/// </summary>
		private static void IncrementResourceUsageCount(string name)
		{
			if (ResourceUsageCount.ContainsKey(name))
			{
				++ResourceUsageCount[name];
			}
			else
			{
				ResourceUsageCount[name] = 1;
			}
		}

		/// <summary>
		/// Removes one reference and returns what remains: a count of 2 returns 1 and stays
		/// tracked, and a count of 1 returns 0 and is removed. An untracked name logs a warning and
		/// returns 0, so callers that unload on zero or less still unload that asset.
		/// </summary>
		private static int DecrementResourceUsageCount(string name)
		{
			int count;
			if (ResourceUsageCount.ContainsKey(name))
			{
				count = ResourceUsageCount[name] - 1;
				if (count <= 0)
				{
					ResourceUsageCount.Remove(name);
				}
				else
				{
					ResourceUsageCount[name] = count;
				}
			}
			else
			{
				Debug.LogWarning("DecrementResourceUsageCount called for " + name + " but it is not tracked!");
				count = 0;
			}
			return count;
		}

        /// <summary>
        /// Reset all our resource counts. Call this on new game.
        /// </summary>
        public static void ClearAllResourceUsageCounts()
        {
            // Only forgets the counts and unloads nothing. Later decrements for names loaded
            // before the clear warn and return 0, which makes callers unload those assets.
            ResourceUsageCount.Clear();
        }

		/// <summary>
		/// Returns true only when the new texture loaded. The new count is taken before the old one
		/// is dropped, so reloading the same texture goes from 1 to 2 and back to 1 and is not
		/// unloaded. The previous texture is released even when the load fails, leaving the widget
		/// with no main texture.
		/// </summary>
		public static bool LoadTexture(UITexture texture, string path, ResourceHelper.AssetSource source = ResourceHelper.AssetSource.Resources, AssetBundle bundle = null, bool useFoilEffect = false)
		{
			bool success = false;

			if (texture != null)
			{
				Texture previousTexture = texture.mainTexture;

                Texture2D tex = LoadResource<Texture2D>(path, source, bundle);
                texture.mainTexture = tex;
                if(tex != null)
				{
					IncrementResourceUsageCount(tex.name);
                    success = true;
				}

                // Check to see if the UITexture needs to use the foil shader effect.
				if(success)
				{
					if (useFoilEffect)
					{
						// Replace changes every "Foil" in the path, so "Art/HeroFoil" becomes
						// "Art/HeroFoilPlate". If the plate is missing, the widget keeps its
						// current material and only the main texture is counted.
						string foilPath = path.Replace("Foil", "FoilPlate");
						Texture2D plateTexture = LoadResource<Texture2D>(foilPath, source, bundle);
						if(plateTexture != null)
						{
							// The Foil material asset is copied so each widget gets its own main
							// and plate textures without changing the asset itself.
							Material originalMaterial = Resources.Load<Material>("Materials/Foil");
							Material mat = new Material(originalMaterial);
							mat.mainTexture = tex;
							mat.SetTexture(FoilShaderPropertyName, plateTexture);

							// The plate has its own count, released when the widget is switched to
							// plain art or unloaded.
							IncrementResourceUsageCount(plateTexture.name);

							texture.material = mat;
						}
					}
					else if (texture.material != null && texture.material.name == FoilMaterialName)
					{
						// A successful plain load onto a widget still carrying a foil material
						// strips that material and releases its plate, so the foil look does not
						// stay over the new art.
						Texture foilTex = texture.material.GetTexture(FoilShaderPropertyName);
						texture.material.mainTexture = null; // prevents material from unloading mainTexture so its resource count is properly tracked
						texture.material.SetTexture(FoilShaderPropertyName, null);
						texture.material = null;

						if (foilTex != null)
						{
                            int count = DecrementResourceUsageCount(foilTex.name);
							if (count <= 0)
							{
								Resources.UnloadAsset(foilTex);
							}
						}
					}
				}

                // Do the unload
				if (previousTexture != null)
                {
                    int count = DecrementResourceUsageCount(previousTexture.name);

                    if (count <= 0)
                    {
                        Resources.UnloadAsset(previousTexture);
                    }
                }

                if(success)
				{
					// Signify we're using our MemoryHelper
					texture.MemoryHelperManaged = true;
				}
			}

            return success;
        }

        // Loads a resource either from resources or an asset bundle.
        private static T LoadResource<T>(string path, ResourceHelper.AssetSource source, AssetBundle bundle) where T : UnityEngine.Object
        {
            T resource = null;

            // The Editor source always yields null here, as does AssetBundle without a bundle.
            switch (source)
            {
                case ResourceHelper.AssetSource.Resources:
                    resource = Resources.Load<T>(path);
                    break;
                case ResourceHelper.AssetSource.Editor:
                    break;
                case ResourceHelper.AssetSource.AssetBundle:
                    if (bundle != null)
                    {
                        resource = bundle.LoadAsset<T>(path);
                    }
                    break;
            }

            return resource;
        }

        // Asynchronous version of the above texture loading method. Load this
        // when you don't really care when it goes through.
        public static IEnumerator LoadTextureAsync(UITexture texture, string path, ResourceHelper.AssetSource source = ResourceHelper.AssetSource.Resources, AssetBundle bundle = null)
        {
            // Nothing runs until the returned enumerator is iterated, for example as a Unity
            // coroutine. Counting after the wait matches LoadTexture, with no foil handling and no
            // result returned.
            if (texture != null)
            {
                Texture previousTexture = texture.mainTexture;

                Texture2D tex = null;
                switch (source)
                {
                    case ResourceHelper.AssetSource.Resources:
                        ResourceRequest request = Resources.LoadAsync<Texture2D>(path);

                        yield return request;

                        tex = request.asset as Texture2D;
                        break;
                    case ResourceHelper.AssetSource.Editor:
                        
                        break;
                    case ResourceHelper.AssetSource.AssetBundle:
                        if (bundle != null)
                        {
                            AssetBundleRequest bundleRequest = bundle.LoadAssetAsync<Texture2D>(path);

                            yield return bundleRequest;

                            tex = bundleRequest.asset as Texture2D;
                        }
                        break;
                }

				// The new texture is counted before the old one is released, and a failed load
				// still clears the widget and releases its previous texture.
				texture.mainTexture = tex;
                if (tex != null)
                {
                    IncrementResourceUsageCount(tex.name);
                }

				if (previousTexture != null)
				{
                    int count = DecrementResourceUsageCount(previousTexture.name);

                    if (count <= 0)
                    {
                        Resources.UnloadAsset(previousTexture);
                    }
				}

                if(tex != null)
				{
					// Signify we're using our MemoryHelper, but don't refresh stuff
					texture.MemoryHelperManaged = true;
				}
			}
		}

		/// <summary>
		/// Does nothing when the widget or its main texture is null. The panel is read before the
		/// texture is cleared so it can still be refreshed just before the final unload.
		/// </summary>
		public static void UnloadTexture(UITexture texture)
		{
			if(texture != null && texture.mainTexture != null)
			{
				Texture tex = texture.mainTexture;
				UIPanel panel = texture.panel;
				texture.mainTexture = null;

				if (texture.material != null && texture.material.name == FoilMaterialName)
				{
					Texture foilTex = texture.material.GetTexture(FoilShaderPropertyName);
					texture.material.mainTexture = null;
					texture.material.SetTexture(FoilShaderPropertyName, null);

					if (foilTex != null)
					{
                        int count = DecrementResourceUsageCount(foilTex.name);
						if (count <= 0)
						{
							Resources.UnloadAsset(foilTex);
						}
					}

					texture.material = null;
				}

                {
                    int count = DecrementResourceUsageCount(tex.name);
                    if (count <= 0)
                    {
                        // Gotcha! UnloadAsset does not spawn an update for UITextures, so the object requests it's texture at deactivate of all things!
                        if (panel != null)
                        {
                            panel.Refresh();
                        }

                        Resources.UnloadAsset(tex);
                    }
                }
			}
		}

        // Loads a standalone Texture2D
		public static Texture2D LoadTexture2D(string path)
		{
            // Only Resources is searched; a found texture gets one counted reference under its
            // name, and a null result is returned uncounted.
            Texture2D tex = Resources.Load<Texture2D>(path);
            if (tex != null)
            {
                IncrementResourceUsageCount(tex.name);
            }
			return tex;
		}

        // Loads a standalone Texture2D async
        public static IEnumerator LoadTexture2DAsync(string path, List<Texture2D> storedResults, ResourceHelper.AssetSource source = ResourceHelper.AssetSource.Resources, AssetBundle bundle = null)
        {
            // Results come back through storedResults: each finished call appends exactly one
            // entry, which is null when the load failed or the source is Editor. Read the list
            // only after the enumerator completes.
            Texture2D tex = null;
            switch (source)
            {
                case ResourceHelper.AssetSource.Resources:
                    ResourceRequest request = Resources.LoadAsync<Texture2D>(path);

                    yield return request;

                    tex = request.asset as Texture2D;
                    break;
                case ResourceHelper.AssetSource.Editor:

                    break;
                case ResourceHelper.AssetSource.AssetBundle:
                    if (bundle != null)
                    {
                        AssetBundleRequest bundleRequest = bundle.LoadAssetAsync<Texture2D>(path);

                        yield return bundleRequest;

                        tex = bundleRequest.asset as Texture2D;
                    }
                    break;
            }

            if (tex != null)
            {
                IncrementResourceUsageCount(tex.name);
            }

            storedResults.Add(tex);
        }

		/// <summary>
		/// Loads a prefab carrying an atlas, points the sprite at it and counts the atlas texture
		/// by name; returns true only when such an atlas was found.
		/// </summary>
		public static bool LoadSpriteAtlas(UISprite sprite, string path, ResourceHelper.AssetSource source = ResourceHelper.AssetSource.Resources, AssetBundle bundle = null, bool useFoilEffect = false)
		{
			bool success = false;

			if (sprite != null)
			{
                UIAtlas prevAtlas = sprite.atlas;

				// The atlas is a prefab looked up with ".prefab" appended for bundles (Resources
				// paths take no extension), while the foil plate below is looked up without it.
				GameObject resource = LoadResource<GameObject>(source == ResourceHelper.AssetSource.Resources ? path : path + ".prefab", source, bundle);

                UIAtlas atlas = null;
				if(resource != null)
				{
					// A prefab without a UIAtlas component counts as a failed load, just like a
					// missing prefab.
					atlas = resource.GetComponent<UIAtlas>();
				}

                if (atlas != null)
				{
					sprite.atlas = atlas;
					IncrementResourceUsageCount(atlas.texture.name);
					success = true;
				}

				if (useFoilEffect)
				{
					string foilPath = path.Replace("Foil", "FoilPlate");
                    GameObject foilResource = LoadResource<GameObject>(foilPath, source, bundle);
					// The foil material is set on the atlas rather than on the sprite, and the
					// plate is counted under the foil atlas's name.
					if (foilResource != null && atlas != null)
					{
						UIAtlas foilAtlas = foilResource.GetComponent<UIAtlas>();

						Material originalMaterial = Resources.Load<Material>("Materials/" + FoilMaterialName);
						Material spriteMat = new Material(originalMaterial);
						// Needs a loaded atlas; the foil is skipped when the main atlas failed.
						spriteMat.mainTexture = atlas.texture;
						spriteMat.SetTexture(FoilShaderPropertyName, foilAtlas.texture);

						IncrementResourceUsageCount(foilAtlas.name);

						atlas.spriteMaterial = spriteMat;
					}
				}
				else if (atlas != null && atlas.spriteMaterial != null && atlas.spriteMaterial.name == "Foil")
				{
					// A plain load onto an atlas still holding a foil material strips it. Plate
					// textures whose name contains "SetupGame" are detached but never decremented
					// or unloaded here.
					Texture foilTex = atlas.spriteMaterial.GetTexture(FoilShaderPropertyName);

					atlas.spriteMaterial.mainTexture = null;
					atlas.spriteMaterial.SetTexture(FoilShaderPropertyName, null);

                    atlas.spriteMaterial = null;

					if (foilTex != null)
					{
						if (!foilTex.name.Contains("SetupGame"))
						{
							int count = DecrementResourceUsageCount(foilTex.name);
							if (count <= 0)
							{
								Resources.UnloadAsset(foilTex);
							}
						}
					}
				}

                if (prevAtlas != null && success)
				{
                    // The previous atlas is released only when the new atlas loaded, since the
                    // sprite keeps it otherwise.
                    int count = DecrementResourceUsageCount(prevAtlas.texture.name);

                    if (count <= 0)
                    {
                        Resources.UnloadAsset(prevAtlas.texture);
                    }
				}

                if(success)
				{
					// Signify we're using our MemoryHelper
					sprite.MemoryHelperManaged = true;
				}
			}

            return success;
		}

		/// <summary>
		/// Does nothing when the sprite or its atlas is null. Otherwise it releases any foil plate
		/// on the sprite's own material, then the atlas texture.
		/// </summary>
		public static void UnloadSpriteAtlas(UISprite sprite)
		{
			if(sprite != null && sprite.atlas != null)
			{
				UIAtlas atlas = sprite.atlas;
                UIPanel panel = sprite.panel;
				sprite.atlas = null;

				if (sprite.material != null && sprite.material.name == "Foil")
				{
					Texture foilTex = sprite.material.GetTexture(FoilShaderPropertyName);

					sprite.material.mainTexture = null;
					sprite.material.SetTexture(FoilShaderPropertyName, null);

					if (foilTex != null)
					{
                        int count = DecrementResourceUsageCount(foilTex.name);
						if (count <= 0)
						{
							Resources.UnloadAsset(foilTex);
						}
					}

					sprite.material = null;
				}

				// Atlas textures whose name contains "SetupGame" are never decremented or unloaded
				// by this method.
				if (!atlas.texture.name.Contains("SetupGame"))
				{
                    int count = DecrementResourceUsageCount(atlas.texture.name);

                    if (count <= 0)
                    {
                        // Gotcha! This also tries to refresh all objects.
                        if (panel != null)
                        {
                            panel.Refresh();
                        }
                        
                        Resources.UnloadAsset(atlas.texture);
                    }
				}
			}
		}

		/// <summary>
		/// Logs one line per name still counted, as a warning, so leftover counts stand out; an
		/// empty table logs " Clear!" at normal level.
		/// </summary>
		public static void DebugPrintReport()
		{
			string report = "MemoryHelper Usage Report:";

			if(ResourceUsageCount.Count == 0)
			{
				report += " Clear!";
				Debug.Log(report);
			}
			else
			{
				foreach(var record in ResourceUsageCount)
				{
					report += "\n  Name: " + record.Key + ", Count: " + record.Value ;
				}
				Debug.LogWarning(report);
			}
		}
	}
}
