/*
 * Builds asset paths for card art, cutouts, ending art, banners, atlases, deck-browser text and
 * audio from deck and card data, then loads each one from Unity Resources or from an expansion's
 * asset bundle. A loader composes a path with a PathFor helper and passes it through
 * GetFinalAssetPath with the deck's expansion identifier, falling back to "Core". LoadAssetBundle
 * then supplies a bundle cached per expansion in a shared static dictionary, and MemoryHelper
 * performs the texture or atlas load. Guise cutout selection reads shared static state, so
 * InitializeResourceNameRandomizer must run before GenerateNewGuiseIndex.
 */
using System;
using UnityEngine;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Handelabra.Sentinels.View
{
	/// <summary>
	/// Every member is static, so the bundle cache and the Guise selection state are shared across
	/// all callers.
	/// </summary>
	public class ResourceHelper
	{
		/// <summary>
		/// GetFinalAssetPath only ever reports Resources or AssetBundle; the text and audio loaders
		/// load nothing when given Editor.
		/// </summary>
		public enum AssetSource
		{
			Resources,
			Editor,
			AssetBundle
		}

        /// <summary>
        /// Used as the expansion identifier whenever a deck's ExpansionIdentifier is null. Because
        /// this value is non-null, those loads go through the asset-bundle branch and not through
        /// Resources. LoadAssetBundle also skips the file-exists check for this identifier.
        /// </summary>
        public static string CoreAssetBundleIdentifier = "Core";
        /// <summary>
        /// Appended to a path to select the effects-layer variant of a texture.
        /// </summary>
        public static string EffectsTextureSuffix = "Effects";
        /// <summary>
        /// Maps an expansion identifier to its opened bundle. LoadAssetBundle adds an entry only
        /// after a load succeeds, and UnloadAllAssetBundles empties it.
        /// </summary>
        private static Dictionary<string, AssetBundle> AssetBundles = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// Stays null until InitializeResourceNameRandomizer runs, and GenerateNewGuiseIndex
        /// dereferences it.
        /// </summary>
        private static System.Random ResourceNameRandomizer;
        /// <summary>
        /// Starts at 0. It becomes the Guise cutout suffix when neither Guise override string is
        /// set.
        /// </summary>
        private static int CurrentGuiseIndex;
        /// <summary>
        /// When the chosen Guise suffix equals this value, the damaged suffix is dropped from the
        /// cutout path.
        /// </summary>
        public static string GuiseRareCutout = "Rare";
        /// <summary>
        /// Takes precedence over CurrentGuiseIndex, but DeveloperOverrideGuiseCutout takes
        /// precedence over both.
        /// </summary>
        public static string SpecialGuiseCutout;
        public static string DeveloperOverrideGuiseCutout;

        public static void InitializeResourceNameRandomizer(int seed)
        {
            // The same seed reproduces the same sequence of Guise indices.
            ResourceNameRandomizer = new System.Random(seed);
        }

        public static void GenerateNewGuiseIndex()
        {
            // The upper bound is exclusive, so the index is in the range 0 to 5.
            CurrentGuiseIndex = ResourceNameRandomizer.Next(0, 6);
        }

        #region Card/cutout textures
        /// <summary>
        /// The foil suffix comes before the back suffix. For deck D and card C, a flipped foil card
        /// gives "LargeCardTextures/D/CFoilBack". overrideFlipped, when set, chooses the face
        /// regardless of the card's state. The foil effect is requested only when the card is foil
        /// and ShouldUseFoilEffect returns true.
        /// </summary>
        public static bool LoadFullCardTexture(UITexture texture, Card card, bool? overrideFlipped)
		{
			string cardName = card.Definition.PromoIdentifierOrIdentifier;
			string suffix = card.IsFoilVersion ? "Foil" : string.Empty;
			bool isFlipped = card.IsFlipped;
			if(overrideFlipped.HasValue)
			{
				isFlipped = overrideFlipped.Value;
			}
			string flippedSuffix = isFlipped ? "Back" : string.Empty;
			string deckIdentifier = card.ParentDeck.Identifier;
			string path = string.Format("LargeCardTextures/{0}/{1}{2}{3}", deckIdentifier, cardName, suffix, flippedSuffix);
			return LoadTexture(texture, path, card.ParentDeck.ExpansionIdentifier ?? CoreAssetBundleIdentifier, card.IsFoilVersion && GameConstants.ShouldUseFoilEffect());
		}

		public static bool LoadFullCardDeckBackTexture(UITexture texture, Card card)
		{
			string deckIdentifier = card.ParentDeck.Identifier;
			// The deck identifier fills both slots, so deck D gives
			// "LargeCardTextures/D/DDeckBack".
			string path = string.Format ("LargeCardTextures/{0}/{0}DeckBack", deckIdentifier);
			return LoadTexture (texture, path, card.ParentDeck.ExpansionIdentifier ?? CoreAssetBundleIdentifier, false);
		}

		/// <summary>
		/// This live-card overload lets the card's flipped state and damage level choose the cutout
		/// variant.
		/// </summary>
		public static bool LoadCutoutTexture(UITexture texture, Card characterCard, DeckDefinition.DeckKind turnKind, bool isEffects=false, string effectsText=null)
		{
			string path = PathForCutoutTexture(characterCard, turnKind, isEffects, effectsText);
            bool didLoad = LoadTexture(texture, path, characterCard.ParentDeck.ExpansionIdentifier ?? CoreAssetBundleIdentifier, false);
            return didLoad;
		}

        public static bool LoadCutoutTexture(UITexture texture, CardDefinition cardDefinition, DeckDefinition deckDefinition, DeckDefinition.DeckKind turnKind, bool isEffects = false)
        {
            // Flipped and damaged are both passed as false and there is no effects text, so this
            // overload resolves the face-up, undamaged art for the definition.
            string path = PathForCutoutTexture(cardDefinition, deckDefinition, turnKind, false, false, isEffects, null);
            bool didLoad = LoadTexture(texture, path, deckDefinition.ExpansionIdentifier ?? CoreAssetBundleIdentifier, false);
            return didLoad;
        }

        /// <summary>
        /// Must be run as a coroutine. It yields until the nested load finishes and reports no
        /// success value.
        /// </summary>
        public static IEnumerator LoadCutoutTextureAsync (MonoBehaviour runner, UITexture texture, Card characterCard, DeckDefinition.DeckKind turnKind, bool isEffects=false, string effectsText=null)
		{
			string path = PathForCutoutTexture(characterCard, turnKind, isEffects, effectsText);
			yield return runner.StartCoroutine(LoadTextureAsync(runner, texture, path, characterCard.ParentDeck.ExpansionIdentifier ?? CoreAssetBundleIdentifier));
		}

		#endregion

		public static bool LoadYesNoDialogTexture (UITexture texture, Card characterCard)
		{
			// The file name is "YesNoDialog" followed by the card's promo identifier or
			// identifier, placed under Cutouts/YesNoDialog/.
			string path = "Cutouts/YesNoDialog/" + GetYesNoCharacterCutoutFilename(characterCard);
            return LoadTexture(texture, path, characterCard.ParentDeck.ExpansionIdentifier ?? CoreAssetBundleIdentifier, false);
		}

		public static string GetYesNoCharacterCutoutFilename (Card characterCard)
		{
			return string.Format("YesNoDialog{0}", characterCard.PromoIdentifierOrIdentifier);
		}

		#region Special environment ending textures
		public static bool LoadSpecialEnvironmentEndingTexture(UITexture texture, GameOverAction action, bool isEffects=false)
		{
			// The environment comes from the game controller, and the bundle comes from the
			// environment deck's expansion.
			TurnTaker environment = action.GameController.FindEnvironmentTurnTakerController().TurnTaker;
			string path = PathForSpecialEnvironmentEndingTexture(environment.Identifier, action.EndingResult, isEffects);
            return LoadTexture(texture, path, environment.DeckDefinition.ExpansionIdentifier ?? CoreAssetBundleIdentifier, false);
		}
		#endregion Special environment ending textures

		#region Environment ending textures
		public static bool LoadEnvironmentEndingTexture(UITexture texture, GameOverAction action, bool isEffects=false)
		{
			TurnTaker environment = action.GameController.FindEnvironmentTurnTakerController().TurnTaker;
			string path = PathForEnvironmentEndingTexture(environment.Identifier, isEffects);
            return LoadTexture(texture, path, environment.DeckDefinition.ExpansionIdentifier ?? CoreAssetBundleIdentifier, false);
		}
		
		public static bool LoadEnvironmentEndingTexture(UITexture texture, string environmentIdentifier, bool isEffects=false)
		{
			DeckDefinition deckDefinition = DeckDefinitionCache.GetDeckDefinition(environmentIdentifier);
			string path = PathForEnvironmentEndingTexture(environmentIdentifier, isEffects);
            return LoadTexture(texture, path, deckDefinition.ExpansionIdentifier ?? CoreAssetBundleIdentifier, false);
		}
		#endregion Environment ending textures

		#region Villain ending textures
		public static bool LoadVillainEndingTexture(UITexture texture, GameOverAction action, bool isEffects=false)
		{
			// Only the first villain turn taker's art is considered.
			TurnTaker villain = action.GameController.Game.VillainTurnTakers.First();

			// Goal should be to find a readable ending fully. If that fails, don't give up right away
			bool didLoad = LoadVillainEndingTexture(texture, villain, action.EndingResult, isEffects, GameConstants.IsPortrait);
			
			// Check other orientation
			if(!didLoad && GameConstants.IsPortrait)
			{
				didLoad = LoadVillainEndingTexture(texture, villain, action.EndingResult, isEffects, false);
			}
			
			// Check GameOverAction.ResultIsVictory as a proxy for win/lose
			if(!didLoad)
			{
				// Collapses any ending into one of two generic results, chosen by whether the game
				// counted as a victory.
				EndingResult result = action.ResultIsVictory ? EndingResult.VillainDestroyedVictory : EndingResult.HeroesDestroyedDefeat;
				didLoad = LoadVillainEndingTexture(texture, villain, result, isEffects, GameConstants.IsPortrait);
				
				if(!didLoad && GameConstants.IsPortrait)
				{
					didLoad = LoadVillainEndingTexture(texture, villain, result, isEffects, false);
				}
			}
			
			return didLoad;
		}
		
		/// <summary>
		/// Tries a single path variant and returns false when nothing loads, so the caller above
		/// can move on to the next fallback.
		/// </summary>
		public static bool LoadVillainEndingTexture(UITexture texture, TurnTaker villain, EndingResult endingResult, bool isEffects = false, bool isPortrait = false)
		{			
			string path = PathForVillainEndingTexture(villain, endingResult, isEffects, isPortrait);
			return LoadTexture(texture, path, villain.DeckDefinition.ExpansionIdentifier ?? CoreAssetBundleIdentifier, false);
		}
		#endregion

		#region Environment Texture
		public static IEnumerator LoadEnvironmentPanelTextureAsync(MonoBehaviour runner, UITexture texture, TurnTaker environment, int index)
		{
			// The panel index selects the image, so environment E with index 2 resolves to
			// "Environments/E/E-2".
			string path = PathForEnvironmentPanelTexture(environment, index);
			yield return runner.StartCoroutine (LoadTextureAsync (runner, texture, path, environment.DeckDefinition.ExpansionIdentifier ?? CoreAssetBundleIdentifier));
		}
		#endregion
		
		#region Start of game loading banner textures
		public static bool LoadEnvironmentStartOfGameTexture(UITexture texture, string environmentIdentifier)
		{
			string path = PathForEnvironmentStartOfGameTexture(environmentIdentifier);
			// The deck definition is dereferenced without a null check, so the identifier must be
			// present in DeckDefinitionCache.
			DeckDefinition definition = DeckDefinitionCache.GetDeckDefinition(environmentIdentifier);
			return LoadTexture(texture, path, definition.ExpansionIdentifier ?? CoreAssetBundleIdentifier, false);
		}
			
		public static IEnumerator LoadEnvironmentStartOfGameTextureAsync (MonoBehaviour runner, UITexture texture, string environmentIdentifier)
		{
			string path = PathForEnvironmentStartOfGameTexture(environmentIdentifier);
            DeckDefinition definition = DeckDefinitionCache.GetDeckDefinition(environmentIdentifier);
            yield return runner.StartCoroutine(LoadTextureAsync(runner, texture, path, definition.ExpansionIdentifier ?? CoreAssetBundleIdentifier));
		}

		public static bool LoadHeroStartOfGameTexture (UITexture texture, string deckIdentifier, string characterIdentifier, bool isEffects = false)
		{
			// The path comes from the character identifier, while the bundle comes from the deck
			// identifier's expansion, so both identifiers are needed.
			string path = PathForHeroStartOfGameCutoutTexture (characterIdentifier, isEffects);
            DeckDefinition definition = DeckDefinitionCache.GetDeckDefinition(deckIdentifier);
            return LoadTexture (texture, path, definition.ExpansionIdentifier ?? CoreAssetBundleIdentifier, false);
		}

        public static IEnumerator LoadHeroStartOfGameTextureAsync(MonoBehaviour runner, UITexture texture, string deckIdentifier, string characterIdentifier, bool isEffects = false)
        {
            string path = PathForHeroStartOfGameCutoutTexture(characterIdentifier, isEffects);
            DeckDefinition definition = DeckDefinitionCache.GetDeckDefinition(deckIdentifier);
            yield return runner.StartCoroutine(LoadTextureAsync(runner, texture, path, definition.ExpansionIdentifier ?? CoreAssetBundleIdentifier));
        }

        public static bool LoadVillainStartOfGameTexture (UITexture texture, string deckIdentifier, string characterIdentifier, bool isEffects = false)
		{
			// The path can depend on orientation and on whether the deck is a villain team; see
			// PathForVillainStartOfGameCutoutTexture.
			string path = PathForVillainStartOfGameCutoutTexture (characterIdentifier, deckIdentifier, isEffects);
            DeckDefinition definition = DeckDefinitionCache.GetDeckDefinition(deckIdentifier);
            return LoadTexture (texture, path, definition.ExpansionIdentifier ?? CoreAssetBundleIdentifier, false);
		}

        public static IEnumerator LoadVillainStartOfGameTextureAsync(MonoBehaviour runner, UITexture texture, string deckIdentifier, string characterIdentifier, bool isEffects = false)
        {
            string path = PathForVillainStartOfGameCutoutTexture(characterIdentifier, deckIdentifier, isEffects);
            DeckDefinition definition = DeckDefinitionCache.GetDeckDefinition(deckIdentifier);
            yield return runner.StartCoroutine(LoadTextureAsync(runner, texture, path, definition.ExpansionIdentifier ?? CoreAssetBundleIdentifier));
        }
        #endregion

        #region DLC Store background texture
        public static bool LoadDLCStoreBackgroundTexture(UITexture texture, string productIdentifier, bool? forcePortrait=null, bool useFoilEffect=false)
        {
            // forcePortrait, when set, replaces the current orientation. Product P in portrait
            // resolves to "DLCStore/StoreBackground_PPortrait".
            string suffix = (forcePortrait ?? GameConstants.IsPortrait) ? "Portrait" : string.Empty;
            string path = string.Format("DLCStore/StoreBackground_{0}{1}", productIdentifier, suffix);
            // A null expansion identifier keeps this load in Resources, with the full path.
            return LoadTexture(texture, path, null, useFoilEffect);
        }
        #endregion DLC Store background texture

        #region Multiplayer avatar texture
        public static bool LoadMultiplayerAvatarTexture(UITexture texture, string identifier)
        {
            string path = PathForMultiplayerAvatarTexture(identifier);
            // Loaded from Resources, because the expansion identifier is null.
            return LoadTexture(texture, path, null, false);
        }
        #endregion

        #region Texture memory management

        public static bool LoadTexture(UITexture texture, string path, string expansionIdentifier, bool useFoilEffect = false)
		{
			// Run the path through the loading pipeline agnostically
			// Should work for both Unity Editor and DLC
			ResourceHelper.AssetSource source;
			path = GetFinalAssetPath(path, expansionIdentifier, out source);

			// The bundle is opened only for bundle-sourced assets. It can still be null if
			// LoadAssetBundle failed, and that null is passed on to MemoryHelper.
			AssetBundle bundle = null;
			if(source == ResourceHelper.AssetSource.AssetBundle)
			{
				bundle = LoadAssetBundle(expansionIdentifier);
			}

			bool didLoad = MemoryHelper.LoadTexture(texture, path, source, bundle, useFoilEffect);
			return didLoad;
		}

		/// <summary>
		/// This coroutine form takes no foil-effect parameter.
		/// </summary>
		public static IEnumerator LoadTextureAsync(MonoBehaviour runner, UITexture texture, string path, string expansionIdentifier)
		{
			// Run the path through the loading pipeline agnostically
			// Should work for both Unity Editor and DLC
			ResourceHelper.AssetSource source;
			path = GetFinalAssetPath(path, expansionIdentifier, out source);

			AssetBundle bundle = null;
			if(source == ResourceHelper.AssetSource.AssetBundle)
			{
				bundle = LoadAssetBundle(expansionIdentifier);
			}
		
			yield return runner.StartCoroutine(MemoryHelper.LoadTextureAsync(texture, path, source, bundle));
		}
		
		/// <summary>
		/// A coroutine cannot return a value, so loaded textures are handed back through the
		/// caller-supplied storedResults list.
		/// </summary>
		public static IEnumerator LoadTexture2DAsync(MonoBehaviour runner, string path, List<Texture2D> storedResults, string expansionIdentifier)
		{
			// Run the path through the loading pipeline agnostically
			// Should work for both Unity Editor and DLC
			ResourceHelper.AssetSource source;
			path = GetFinalAssetPath(path, expansionIdentifier, out source);

			AssetBundle bundle = null;
			if(source == ResourceHelper.AssetSource.AssetBundle)
			{
				bundle = LoadAssetBundle(expansionIdentifier);
			}
			
			yield return runner.StartCoroutine(MemoryHelper.LoadTexture2DAsync(path, storedResults, source, bundle));
		}

        #endregion

        #region Sprite atlases
        public static bool LoadSpriteAtlas(UISprite sprite, Card card, bool useFoil = false)
        {
            string path = PathForSpriteAtlas(card, useFoil);
            // The bundle follows the card's parent deck expansion, or Core, even when a foil atlas
            // path names a different deck.
            return LoadSpriteAtlas(sprite, path, card.ParentDeck.ExpansionIdentifier ?? CoreAssetBundleIdentifier, useFoil);
        }

        public static bool LoadSpriteAtlas(UISprite sprite, string path, string expansionIdentifier, bool useFoilEffect = false)
        {
            // Run the path through the loading pipeline agnostically
            // Should work for both Unity Editor and DLC
            ResourceHelper.AssetSource source;
            // After this call, an asset from a bundle is looked up by its bare name, such as
            // "DAtlas0".
            path = GetFinalAssetPath(path, expansionIdentifier, out source, "prefab");

            AssetBundle bundle = null;
            if (source == ResourceHelper.AssetSource.AssetBundle)
            {
                bundle = LoadAssetBundle(expansionIdentifier);
            }

            bool didLoad = MemoryHelper.LoadSpriteAtlas(sprite, path, source, bundle, useFoilEffect);
            return didLoad;
        }
        #endregion

        #region Deck browser
        public static bool LoadDeckBrowserText(UILabel label, string deckIdentifier, string characterIdentifier, string fileName)
		{			
			// The character identifier and the file name are joined with no separator, so
			// "DeckBrowser/C" + fileName names the asset.
			string path = string.Format("DeckBrowser/{0}{1}", characterIdentifier, fileName);
			DeckDefinition deckDefinition = DeckDefinitionCache.GetDeckDefinition(deckIdentifier);
			AssetSource source;
			// The ?? fallback means GetFinalAssetPath receives a non-null identifier here, so it
			// reports AssetBundle and strips the path to a bare file name.
			path = GetFinalAssetPath(path, deckDefinition.ExpansionIdentifier ?? CoreAssetBundleIdentifier, out source, "txt");
			
			TextAsset asset = null;
			switch(source)
			{
			case AssetSource.Resources:
				asset = Resources.Load<TextAsset>(path);
				break;
			case AssetSource.Editor:
				break;
			case AssetSource.AssetBundle:
				AssetBundle bundle = LoadAssetBundle(deckDefinition.ExpansionIdentifier ?? CoreAssetBundleIdentifier);
				if(bundle != null)
				{
					asset = bundle.LoadAsset<TextAsset>(path);
				}
				break;
			}
			
			if(asset != null)
			{
				// The text is copied into the label before the asset is unloaded, so the label
				// keeps the string after the asset is released.
				label.text = asset.text;

				Resources.UnloadAsset(asset);
				
				return true;
			}
			
			return false;
		}
        #endregion

        #region Music and sounds
        /// <summary>
        /// Music is registered in the music category and set to loop.
        /// </summary>
        public static bool LoadMusic(string musicID, string deckIdentifier)
        {
            return LoadAudio(musicID, deckIdentifier, true);
        }
        public static bool LoadEffect(string effectID, string deckIdentifier)
        {
            return LoadAudio(effectID, deckIdentifier, false);
        }

        /// <summary>
        /// Returns false, and loads nothing, when no AudioController instance exists.
        /// </summary>
        private static bool LoadAudio(string audioID, string deckIdentifier, bool isMusic)
        {
            if (AudioController.DoesInstanceExist())
            {
                // Remove any existing AudioItems with the same ID
                AudioController.RemoveAudioItem(audioID);

                // Determine whether this is a music or sound
                string folder = isMusic ? "Music" : "Effects";

                // Construct the resource path
                string path = string.Format("{0}/{1}", folder, audioID);
                // "Music/ID" or "Effects/ID" is reduced to just "ID" for the bundle lookup.
                DeckDefinition deckDefinition = DeckDefinitionCache.GetDeckDefinition(deckIdentifier);
                AssetSource source;
                path = GetFinalAssetPath(path, deckDefinition.ExpansionIdentifier ?? CoreAssetBundleIdentifier, out source, "wav");

                AudioClip clip = null;
                switch (source)
                {
                case AssetSource.Resources:
                    clip = Resources.Load<AudioClip>(path);
                    break;
                case AssetSource.Editor:
                    break;
                case AssetSource.AssetBundle:
                    AssetBundle bundle = LoadAssetBundle(deckDefinition.ExpansionIdentifier ?? CoreAssetBundleIdentifier);
                    if(bundle != null)
                    {
                        clip = bundle.LoadAsset<AudioClip>(path);
                    }
                    break;
                }

                if (clip != null)
                {
                    // Wrap the AudioClip in an AudioItem for the AudioController to manage
                    string categoryName = isMusic ? GameConstants.MusicCategory : GameConstants.EffectsCategory;
                    // The clip is registered under audioID, so later lookups and RemoveAudioItem
                    // use that same ID.
                    AudioItem item = AudioController.AddToCategory(AudioController.GetCategory(categoryName), clip, audioID);

                    if (isMusic)
                    {
                        // Music settings
                        item.Loop = AudioItem.LoopMode.LoopSubitem;
                        item.DestroyOnLoad = false;
                    }

                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Asset bundle resources

        /// <summary>
        /// A null expansion identifier selects Resources and returns the path unchanged. A non-null
        /// one selects AssetBundle and removes both directory and extension, so
        /// "Cutouts/Heroes/D/CHeroTurn" becomes "CHeroTurn". Paths that differ only by folder
        /// therefore resolve to the same bundle asset name.
        /// </summary>
        private static string GetFinalAssetPath(string path, string expansionIdentifier, out ResourceHelper.AssetSource source, string extension = "jpg")
		{
			source = ResourceHelper.AssetSource.Resources;
			if(expansionIdentifier != null)
			{
				source = ResourceHelper.AssetSource.AssetBundle;

				// Extensions are not included in Bundle manifests
				path = Path.GetFileNameWithoutExtension(path);
			}
			return path;
		}

		/// <summary>
		/// A null identifier returns null. A cached bundle is returned as is unless forceReload is
		/// set. A failed load logs a warning, returns null and caches nothing, so the next call
		/// tries again.
		/// </summary>
		public static AssetBundle LoadAssetBundle(string expansionIdentifier, bool forceReload=false)
		{
			AssetBundle assetBundle = null;

			if(expansionIdentifier != null)
			{
				// Special case for already-loaded bundles
				if(AssetBundles.ContainsKey(expansionIdentifier))
				{
					assetBundle = AssetBundles[expansionIdentifier];
					if(forceReload)
					{					
						// Unload(false) frees the bundle but leaves objects already loaded from it
						// in memory; the bundle is then reopened from disk below.
						assetBundle.Unload(false);
						assetBundle = null;
					}
				}

				// May need to load the bundle from disk
				if(assetBundle == null)
				{
					string fullPath = DLCHelper.AssetBundlePathForExpansionIdentifier(expansionIdentifier);
					if(fullPath != null)
					{
                        bool needsFileToExist = true;
                        // The core bundle is opened without checking File.Exists, while any other
                        // expansion must have its file on disk.
                        needsFileToExist = expansionIdentifier != CoreAssetBundleIdentifier;
                        if (!needsFileToExist || System.IO.File.Exists(fullPath))
                        {
						    assetBundle = AssetBundle.LoadFromFile(fullPath);
						    if(assetBundle != null)
						    {
							    // Caching here lets later calls for the same expansion reuse the
							    // open bundle instead of reading the file again.
							    AssetBundles[expansionIdentifier] = assetBundle;
						    }
						    else
						    {
                                UnityEngine.Debug.LogWarning("Unable to load asset bundle: " + fullPath);
						    }
                        }
                        else
                        {
                            UnityEngine.Debug.LogWarning("File not found for asset bundle: " + fullPath);
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.LogWarning("Path not available for asset bundle: " + expansionIdentifier);
                    }
                }
            }

			return assetBundle;
		}

		/// <summary>
		/// Each cached bundle is unloaded and the cache is emptied. When unloadAllLoadedObjects is
		/// true, assets loaded from the bundles are also destroyed and MemoryHelper's usage counts
		/// are reset.
		/// </summary>
		public static void UnloadAllAssetBundles(bool unloadAllLoadedObjects)
		{
			foreach(KeyValuePair<string, AssetBundle> pair in AssetBundles)
			{
				UnityEngine.Debug.Log("Unloading asset bundle: " + pair.Key);
				if(pair.Value != null)
				{
					pair.Value.Unload(unloadAllLoadedObjects);
				}
			}
			AssetBundles.Clear();

			if(unloadAllLoadedObjects)
			{
				MemoryHelper.ClearAllResourceUsageCounts();
			}
		}

		#endregion

		#region Texture paths
		public static string PathForEnvironmentStartOfGameTexture(string environmentIdentifier)
		{
			// Environment E resolves to "Environments/E/E-Start".
			return string.Format("Environments/{0}/{0}-Start", environmentIdentifier);
		}
		
		public static string PathForEnvironmentEndingTexture(string environmentIdentifier, bool isEffects=false)
		{
			string suffix = (isEffects ? EffectsTextureSuffix : string.Empty);
			// Environment E resolves to "Endings/Environments/Ending-E", or to "Ending-EEffects"
			// for the effects layer.
			return string.Format("Endings/Environments/Ending-{0}{1}", environmentIdentifier, suffix);
		}
		
		public static string PathForSpecialEnvironmentEndingTexture(string environmentIdentifier, EndingResult result, bool isEffects)
		{
			string suffix = (isEffects ? EffectsTextureSuffix : string.Empty);
			// The EndingResult enum name goes between the identifier and the effects suffix.
			return string.Format("Endings/Environments/Ending-{0}{1}{2}", environmentIdentifier, result.ToString(), suffix);
		}
		
		public static string PathForHeroStartOfGameCutoutTexture(string characterCardIdentifier, bool isEffects=false)
		{
			string suffix = (isEffects ? EffectsTextureSuffix : string.Empty);
			// Character C resolves to "Cutouts/StartOfGame/Heroes/CStartOfGame", with "Effects"
			// appended when isEffects is set.
			return string.Format("Cutouts/StartOfGame/Heroes/{0}StartOfGame{1}", characterCardIdentifier, suffix);
		}
		
		public static string PathForVillainStartOfGameCutoutTexture(string characterCardIdentifier, string deckIdentifier, bool isEffects=false)
		{
            string path;
            // The definition must be in the cache, and for villain teams in landscape it must have
            // at least one card definition.
            DeckDefinition definition = DeckDefinitionCache.GetDeckDefinition(deckIdentifier);
            // Villain-team decks in landscape take a special path, except PlagueRatTeam.
            // CitizensHammerAndAnvilTeam uses a landscape start image. Other teams reuse the
            // hero-turn cutout of the deck's first card definition. Every other case uses the
            // standard villain start image.
            if (definition.IsVillainTeam && GameConstants.IsLandscape && deckIdentifier != "PlagueRatTeam")
            {
                if (deckIdentifier == "CitizensHammerAndAnvilTeam")
                {
                    string suffix = (isEffects ? EffectsTextureSuffix : string.Empty);
                    path = string.Format("Cutouts/StartOfGame/Villains/{0}StartOfGameLandscape{1}", characterCardIdentifier, suffix);
                }
                else
                {
                    // The main character should be the first card defined in the DeckDefinition
                    path = PathForCutoutTexture(definition.CardDefinitions.First(), definition, DeckDefinition.DeckKind.Hero, isEffects: isEffects);
                }
            }
            else
            {
                string suffix = (isEffects ? EffectsTextureSuffix : string.Empty);
                path = string.Format("Cutouts/StartOfGame/Villains/{0}StartOfGame{1}", characterCardIdentifier, suffix);
            }
            return path;
        }

		public static string PathForVillainEndingTexture(TurnTaker villainTurnTaker, EndingResult result, bool isEffects=false, bool isPortrait=false)
		{
			string cardIdentifier = villainTurnTaker.CharacterCard.PromoIdentifierOrIdentifier;
			string suffix = (isEffects ? EffectsTextureSuffix : string.Empty);
			string portraitSuffix = (isPortrait ? "Portrait" : string.Empty);
			// The portrait suffix comes before the effects suffix, so villain V with card C,
			// result R, portrait and effects resolves to "Endings/Villains/V/CRPortraitEffects".
			return string.Format("Endings/Villains/{0}/{1}{2}{3}{4}", villainTurnTaker.Identifier, cardIdentifier, result.ToString(), portraitSuffix, suffix);
		}
		
		public static string PathForCutoutTexture(Card characterCard, DeckDefinition.DeckKind turnKind, bool isEffects=false, string effectsText=null)
		{
			// Only face-up hero character cards can count as damaged, and only with fewer than 10
			// HP and a maximum above 15. A card at 9 of 30 HP counts as damaged; a card at 9 of 12
			// does not.
			bool isDamaged = characterCard.IsHeroCharacterCard && !characterCard.IsFlipped && characterCard.HitPoints < 10 && characterCard.MaximumHitPoints > 15;
			// The deck definition comes from the card's owner, not its parent deck.
			string path = PathForCutoutTexture(characterCard.Definition, characterCard.Owner.DeckDefinition, turnKind, characterCard.IsFlipped, isDamaged, isEffects, effectsText);
			return path;
		}

		/// <summary>
		/// The path is built as Cutouts/team/deck/card + turn kind + flipped + damaged + effects +
		/// portrait. For example, a damaged hero card C in deck D during a hero turn resolves to
		/// "Cutouts/Heroes/D/CHeroTurnDamaged".
		/// </summary>
		public static string PathForCutoutTexture(CardDefinition characterCardDefinition, DeckDefinition deckDefinition, DeckDefinition.DeckKind turnKind, bool isFlipped=false, bool isDamaged=false, bool isEffects=false, string effectsText=null)
        {
            string characterCardIdentifier = characterCardDefinition.PromoIdentifierOrIdentifier;
			string teamString = (deckDefinition.IsHero ? "Heroes" : "Villains");
			string flipSuffix = (isFlipped ? "Flipped" : string.Empty);
			string damageSuffix = (isDamaged ? "Damaged" : string.Empty);
			string effectsSuffix = string.Empty;
			if(isEffects)
			{
				// Custom effects text replaces the default "Effects" suffix, and it also clears
				// the damaged suffix.
				effectsSuffix = effectsText ?? EffectsTextureSuffix;
				if(effectsText != null)
				{
					// We don't have any damaged effects cutouts
					damageSuffix = string.Empty;
				}
			}
			
			// Randomize which version of Guise we show
			string portraitSuffix = string.Empty;
			string turnKindString = turnKind.ToString() + "Turn";
			// Flipped TheEnnead cards lose the turn segment, which leaves card C as "CFlipped"
			// plus any further suffixes.
			if (deckDefinition.Identifier == "TheEnnead" && isFlipped)
			{
				turnKindString = string.Empty; // Ennead doesn't have specific facedown art
			}
			// Face-up Guise in a villain turn with no custom effects text gets a variant suffix:
			// the developer override, else the special cutout, else the current index. For
			// example, index 3 gives "VillainTurn3".
			if (deckDefinition.Identifier == "Guise" && turnKind == DeckDefinition.DeckKind.Villain && !isFlipped && effectsText == null)
			{
				string suffix = DeveloperOverrideGuiseCutout ?? SpecialGuiseCutout ?? CurrentGuiseIndex.ToString();

				// Special: the rare version of Guise is only undamaged
				if(suffix == GuiseRareCutout)
				{
					damageSuffix = string.Empty;
				}
				
				turnKindString += suffix;
			}

			// Villain decks in portrait get the portrait suffix unless the turn kind is Hero, and
			// it is appended last.
			if(GameConstants.IsPortrait && deckDefinition.IsVillain && turnKind != DeckDefinition.DeckKind.Hero)
			{								
				// We only have special villain cutouts for portrait mode (erg)
				portraitSuffix = "Portrait";
			}

			// Environment decks ignore every suffix computed above and resolve to one portrait
			// cutout.
			if (deckDefinition.IsEnvironment)
			{
				return PathForEnvironmentCutoutTexture(deckDefinition);
			}

			// Format the path
			string path = string.Format("Cutouts/{0}/{1}/{2}{3}{4}{5}{6}{7}", teamString, deckDefinition.Identifier, characterCardIdentifier, turnKindString, flipSuffix, damageSuffix, effectsSuffix, portraitSuffix);
			return path;
		}
		
		public static string PathForEnvironmentCutoutTexture(DeckDefinition deckDefinition)
		{
			// Environment E resolves to "Cutouts/Environments/EPortrait".
			string path = string.Format("Cutouts/Environments/{0}Portrait",
			                            deckDefinition.Identifier);
            return path;
		}

        public static string SpriteNameForSpeechBubble(Card characterCard)
        {
            // Uses the villain-turn, non-effects cutout of the card. Appending "Bubble" and then
            // taking the file name gives a bare sprite name, such as "CVillainTurnBubble". In
            // portrait, villain decks also carry "Portrait" before "Bubble".
            string cutoutPath = PathForCutoutTexture(characterCard, DeckDefinition.DeckKind.Villain, false);
            return Path.GetFileName(cutoutPath + "Bubble");
        }

        /// <summary>
        /// A non-foil card uses its parent deck, so deck D gives "Atlas/DAtlas0". A foil card from
        /// an expansion uses "Atlas/XFoilAtlas0" for expansion X. A foil core card is split by a
        /// culture-sensitive string comparison with "Legacy": identifiers sorting at or before it
        /// use "Atlas/CoreFoilAtlas0", and later ones use "Atlas/CoreFoilAtlas1".
        /// </summary>
        public static string PathForSpriteAtlas(Card card, bool useFoilEffect=false)
        {
            string deckIdentifier = card.ParentDeck.Identifier;
            int index = 0;
            if (useFoilEffect)
            {
                if (card.Owner.DeckDefinition.ExpansionIdentifier != null)
                {
                    deckIdentifier = card.Owner.DeckDefinition.ExpansionIdentifier;
                }
                else
                {
                    index = deckIdentifier.CompareTo("Legacy") <= 0 ? 0 : 1;
                    deckIdentifier = CoreAssetBundleIdentifier;
                }
                deckIdentifier += "Foil";
            }
            return PathForSpriteAtlas(deckIdentifier, index);
        }

        public static string PathForSpriteAtlas(string deckIdentifier, int index=0)
        {
            string path = string.Format("Atlas/{0}Atlas{1}", deckIdentifier, index);
            return path;
        }

        public static string PathForEnvironmentPanelTexture(TurnTaker environment, int index)
		{
			// The identifier fills both slots, so environment E with index 1 resolves to
			// "Environments/E/E-1".
			return string.Format("Environments/{0}/{0}-{1}", environment.Identifier, index);
		}

        public static string PathForMultiplayerAvatarTexture(string identifier)
        {
            // Identifier A resolves to "MultiplayerAvatars/A".
            return string.Format("MultiplayerAvatars/{0}", identifier);
        }

		#endregion
	}
}
