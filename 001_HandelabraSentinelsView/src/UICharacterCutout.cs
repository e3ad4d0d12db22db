/*
 * Shows a character card's cutout artwork, with one main texture and a list of overlay effects
 * textures for each of the hero turn and the villain turn. Awake gathers the inspector textures
 * into shared lists, and Configure must then run with the card: for the Naturalist, or for Guise
 * in a game that has the Naturalist, it first clones crocodile, gazelle and rhinoceros effects
 * textures into those lists. Textures load synchronously through UpdateCutoutSprites, by coroutine
 * through UpdateCutoutSpritesAsync, or in two steps with PreloadCutouts and then
 * ApplyPreloadedCutouts, and each route records the loaded paths so unchanged art is not reloaded.
 * UpdateCutoutVisibility picks which turn's set is enabled, and CutoutConfiguration supplies
 * per-texture flip offsets and fade-out flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Holoville.HOTween;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Inspector-filled table of per-texture settings, looked up by the name of a cutout's loaded
    /// main texture.
    /// </summary>
    public class CutoutConfiguration : MonoBehaviour
    {
        public CutoutConfigEntry[] ConfigEntries;

        /// <summary>
        /// Returns null when no entry matches, so callers can tell "no offset configured" apart
        /// from an offset of zero.
        /// </summary>
        public float? FlipXOffsetForTextureName(string textureName)
        {
            var entry = EntryForTextureName(textureName);
            return entry?.FlipXOffset;
        }

        /// <summary>
        /// Linear search that returns the first entry whose TextureName equals the argument, or
        /// null when none matches; the result is a nullable value, so callers test HasValue.
        /// </summary>
        public CutoutConfigEntry? EntryForTextureName(string textureName)
        {
            foreach (var entry in ConfigEntries)
            {
                if (entry.TextureName == textureName)
                {
                    return entry;
                }
            }
            return null;
        }
    }
    
    public class UICharacterCutout : MonoBehaviour
    {
        public UITexture heroTurnTexture;                                                                    // Cutout seen during the card's activity during the hero turn.
        public UITexture heroTurnEffectsTexture;                                                             // Cutout picture effects seen during the card's activity during the hero turn.
        public UITexture villainTurnTexture;                                                                 // Cutout seen during the card's activity during the villain turn.
        public UITexture villainTurnEffectsTexture;                                                          // Cutout picture effects seen during the card's activity during the villain turn.
        public UIAnimatedWidget animatedWidget;                                                              // Component which handles animated widget textures.
        public CutoutConfiguration cutoutConfiguration;                                                      // Configuration data for cutout images.
        public UISprite SpeechBubbleSprite;                                                                  // Widget containing the speech bubble, if the character has one.

        [NonSerialized] private bool _targetVisibility = true;                                               // What the target visibility of the cutout was last time it was made [in]visible.
        [NonSerialized] private Card _card;                                                                  // Card that this cutout holds artwork for.
        [NonSerialized] private List<UITexture> _heroTurnEffectsTextures = new List<UITexture>();            // Texture for effects associated with hero turn texture (used for special states).
        [NonSerialized] private List<UITexture> _villainTurnEffectsTextures = new List<UITexture>();         // Texture for effects associated with villain turn texture (used for special states).
        [NonSerialized] private List<UITexture> _allTextures = new List<UITexture>();                        // All UITextures.
        [NonSerialized] private string _loadedHeroTurnTexturePath;                                           // Texture path for the cutout position of the hero turn (e.g. base, evolved)
        [NonSerialized] private string _loadedVillainTurnTexturePath;                                        // Texture path for the cutout position of the villain turn (e.g. base, evolved)
        [NonSerialized] private List<KeyValuePair<string, Texture2D>> _preloadedCutouts;                     // Preloaded cutouts. The key is the path of the cutout and the value the texture.
        [NonSerialized] private bool _aspectFit;                                                             // Whether to keep the textures' fixed aspect instead of aspect-filling them.

        [NonSerialized] public bool _hasNaturalistEffects;                                                   // Whether the card has Naturalist effects.

        public const float GazelleDurationFactor = 0.8f;                                                    // Makes the gazelle image appear faster.
        public const float RhinocerosDurationFactor = 1.2f;                                                 // Makes the rhinoceros image appear more slowly.

        public const string CrocodileTextureName = "CrocodileEffects";                                      // Texture name for the crocodile effect texture.
        public const string GazelleTextureName = "GazelleEffects";                                          // Texture name for the gazelle effect texture.
        public const string RhinocerosTextureName = "RhinocerosEffects";                                    // Texture name for the rhinoceros effect texture.

        public Card Card { get { return _card; } }                                                          // Getter for the card.
        public bool TargetVisibility { get { return _targetVisibility; } }                                   // Getter for target visibility.
        /// <summary>
        /// Concat is lazy, so each enumeration sees whatever clones Configure has added to either
        /// list by then.
        /// </summary>
        private IEnumerable<UITexture> _allEffectsTextures { get { return _heroTurnEffectsTextures.Concat(_villainTurnEffectsTextures); } } // Getter for all effects texture components.

        /// <summary>
        /// Collect constituent textures.
        /// </summary>
        void Awake()
        {
            // Only the inspector-assigned textures go in here; Configure appends any cloned
            // effects textures later, so it must run after Awake.
            _heroTurnEffectsTextures.Add(heroTurnEffectsTexture);
            _villainTurnEffectsTextures.Add(villainTurnEffectsTexture);

            // This order (hero, hero effects, villain, villain effects) puts the base textures
            // first, and clones are appended after them.
            _allTextures.Add(heroTurnTexture);
            _allTextures.Add(heroTurnEffectsTexture);
            _allTextures.Add(villainTurnTexture);
            _allTextures.Add(villainTurnEffectsTexture);
        }

        /// <summary>
        /// Set to use managed memory.
        /// </summary>
        void Start()
        {
            foreach (var texture in _allTextures)
            {
                texture.MemoryHelperManaged = true;
            }
        }

        /// <summary>
        /// Aspect-fills the cutouts and keeps their effects aligned, unless aspect fit is used.
        /// </summary>
        void Update ()
        {
            // With aspect fill, the main texture's uvRect changes to crop the art, and each
            // effects overlay copies that rect so it crops identically and stays lined up; with
            // aspect fit the rects stay at the full 0,0,1,1 set in UpdateAspectFitSettings.
            if (!_aspectFit)
            {
                heroTurnTexture.AspectFill();
                foreach (var tex in _heroTurnEffectsTextures)
                {
                    tex.uvRect = heroTurnTexture.uvRect;
                }
                villainTurnTexture.AspectFill();
                foreach (var tex in _villainTurnEffectsTextures)
                {
                    tex.uvRect = villainTurnTexture.uvRect;
                }
            }
        }

        /// <summary>
        /// Configuration step. Loads appropriate textures and sets aspect settings and depth.
        /// </summary>
        public void Configure(Card card, int depthOffset)
        {
            // Stored before anything else, because the helpers called below read _card rather than
            // the argument.
            _card = card;

            if (card != null)
            {
                // Naturalist effects apply to the Naturalist's own character card, or to Guise
                // when any turn taker in the game is the Naturalist.
                if (card.Identifier == "TheNaturalistCharacter" || (card.Identifier == "GuiseCharacter"
                    && card.Owner.Game.TurnTakers.Any(tt => tt.Identifier == "TheNaturalist")))
                {
                    _hasNaturalistEffects = true;
                    // Guise keeps its normal effects texture and gains a separate crocodile clone,
                    // while the Naturalist turns its existing effects texture into the crocodile
                    // one, so both end with crocodile, gazelle and rhinoceros overlays per turn.
                    if (card.Identifier == "GuiseCharacter")
                    {
                        AddExtraEffectTexture(heroTurnEffectsTexture, _heroTurnEffectsTextures, CrocodileTextureName, 1f);
                        AddExtraEffectTexture(villainTurnEffectsTexture, _villainTurnEffectsTextures, CrocodileTextureName, 1f);
                    }
                    else
                    {
                        heroTurnEffectsTexture.name = CrocodileTextureName;
                        // Starting disabled keeps the renamed texture hidden until
                        // UpdateCutoutVisibility or UpdateAllowedEffects decides whether the
                        // crocodile effect may show.
                        heroTurnEffectsTexture.enabled = false;
                        villainTurnEffectsTexture.name = CrocodileTextureName;
                        villainTurnEffectsTexture.enabled = false;
                    }
                    AddExtraEffectTexture(heroTurnEffectsTexture, _heroTurnEffectsTextures, GazelleTextureName, GazelleDurationFactor);
                    AddExtraEffectTexture(heroTurnEffectsTexture, _heroTurnEffectsTextures, RhinocerosTextureName, RhinocerosDurationFactor);
                    AddExtraEffectTexture(villainTurnEffectsTexture, _villainTurnEffectsTextures, GazelleTextureName, GazelleDurationFactor);
                    AddExtraEffectTexture(villainTurnEffectsTexture, _villainTurnEffectsTextures, RhinocerosTextureName, RhinocerosDurationFactor);
                }
            }

            // Runs after the clones exist, so they also start at their tween midpoint alpha.
            InitializeEffectsAlpha();

            UpdateAspectFitSettings();

            ApplyDepthOffset(depthOffset);

            // Loading comes last, so it picks up the final effects lists and their names.
            UpdateCutoutSprites();
        }

        public void UnloadAllTextures()
        {
            foreach (var texture in _allTextures)
            {
                MemoryHelper.UnloadTexture(texture);
            }
            // Clearing the recorded paths makes the next UpdateCutoutSprites reload both sides
            // even if the card's paths have not changed.
            _loadedVillainTurnTexturePath = null;
            _loadedHeroTurnTexturePath = null;
            _preloadedCutouts = null;
        }

        private UITexture AddExtraEffectTexture(UITexture original,
                                                List<UITexture> list,
                                                string name,
                                                float durationFactor)
        {
            // Clones the original effects object under the same parent, so the copy inherits its
            // widget setup and TweenAlpha.
            GameObject childGameObject = NGUITools.AddChild(original.transform.parent.gameObject, original.gameObject);
            // The name matters: LoadTextures and ShouldAllowEffectsTexture read it as the effects
            // type.
            childGameObject.name = name;
            var childTexture = childGameObject.GetComponent<UITexture>();
            childTexture.enabled = false;
            list.Add(childTexture);
            _allTextures.Add(childTexture);
            var tweenAlpha = childGameObject.GetComponent<TweenAlpha>();
            // Scales the cloned tween's duration once by the factor, e.g. a duration of 2 with the
            // gazelle factor 0.8 becomes 1.6 and the rhinoceros factor 1.2 makes it 2.4.
            tweenAlpha.duration = tweenAlpha.duration *= durationFactor;
            return childTexture;
        }

        /// <summary>
        /// Chooses between a fixed-aspect layout and the per-frame aspect fill done in Update; with
        /// no card the settings are left as they were.
        /// </summary>
        private void UpdateAspectFitSettings()
        {
            if (_card != null)
            {
                _aspectFit = _card.IsActiveEnneadCharacter;
                foreach (var texture in _allTextures)
                {
                    texture.fixedAspect = _aspectFit;
                    if (_aspectFit)
                    {
                        // Resets any crop that an earlier aspect fill left behind, so the whole
                        // image shows.
                        texture.uvRect = new Rect(0, 0, 1, 1);
                    }
                }
                if (_aspectFit)
                {
                    // Each side is anchored to its own bottom corner, and the effects overlays
                    // take the same pivot so they stay on top of the art.
                    heroTurnTexture.pivot = UIWidget.Pivot.BottomRight;
                    foreach (var heroTurnEffectsTexture in _heroTurnEffectsTextures)
                    {
                        heroTurnEffectsTexture.pivot = heroTurnTexture.pivot;
                    }
                    villainTurnTexture.pivot = UIWidget.Pivot.BottomLeft;
                    foreach (var villainTurnEffectsTexture in _villainTurnEffectsTextures)
                    {
                        villainTurnEffectsTexture.pivot = villainTurnTexture.pivot;
                    }
                }
            }
        }

        /// <summary>
        /// The offset is added to each texture's current depth, so calling this twice shifts it
        /// twice.
        /// </summary>
        public void ApplyDepthOffset(int depthOffset)
        {
            foreach (var texture in _allTextures)
            {
                texture.depth += depthOffset;
            }
        }

        /// <summary>
        /// Sets an absolute depth for the chosen turns; only the inspector-assigned effects
        /// textures are placed one above the main texture, and cloned effects textures are not
        /// changed here.
        /// </summary>
        public void SetDepth(int depth, bool heroTurn, bool villainTurn)
        {
            if (heroTurn)
            {
                heroTurnTexture.depth = depth;
                heroTurnEffectsTexture.depth = depth + 1;
            }
            if (villainTurn)
            {
                villainTurnTexture.depth = depth;
                villainTurnEffectsTexture.depth = depth + 1;
            }
        }

        /// <summary>
        /// Only the two main textures fade; effects alpha is left to the tweens and load results.
        /// The target is recorded at once, even while an animated fade is still running.
        /// </summary>
        public void MakeVisible(bool visible, bool animated = false)
        {
            _targetVisibility = visible;
            float to = visible ? 1.0f : 0.0f;
            if (animated)
            {
                float time = GameConstants.FadeOutDuration;
                // One parameter set is shared by both tweens, so they fade the "alpha" property in
                // step over the same time.
                TweenParms tweenParms = new TweenParms().Prop("alpha", to).Ease(EaseType.EaseInOutCubic);
                HOTween.To(heroTurnTexture, time, tweenParms);
                HOTween.To(villainTurnTexture, time, tweenParms);
            }
            else
            {
                heroTurnTexture.alpha = to;
                villainTurnTexture.alpha = to;
            }
        }

        /// <summary>
        /// Reloads a side only when the path now worked out for it differs from the one recorded; a
        /// null card unloads everything instead.
        /// </summary>
        public void UpdateCutoutSprites()
        {
            if (_card != null)
            {
                string heroTurnTexturePath = GetTexturePath(DeckDefinition.DeckKind.Hero);
                string villainTurnTexturePath = GetTexturePath(DeckDefinition.DeckKind.Villain);
                if (heroTurnTexturePath != _loadedHeroTurnTexturePath)
                {
                    _loadedHeroTurnTexturePath = heroTurnTexturePath;
                    LoadTextures(heroTurnTexture, _heroTurnEffectsTextures, DeckDefinition.DeckKind.Hero);

                    // The speech bubble sprite is only renamed when its atlas is set, and only
                    // when the hero side reloads.
                    if (SpeechBubbleSprite.atlas != null)
                    {
                        SpeechBubbleSprite.spriteName = ResourceHelper.SpriteNameForSpeechBubble(_card);
                    }
                }
                if (villainTurnTexturePath != _loadedVillainTurnTexturePath)
                {
                    _loadedVillainTurnTexturePath = villainTurnTexturePath;
                    LoadTextures(villainTurnTexture, _villainTurnEffectsTextures, DeckDefinition.DeckKind.Villain);
                }
            }
            else
            {
                UnloadAllTextures();
            }
        }

        
        // Returns the path of the texture to be loaded based on the context.
        private string GetTexturePath(DeckDefinition.DeckKind turnKind, 
            bool isEffects = false, string effectsText = null)
        {
            // Environment cards use one cutout per deck, so the turn kind and effects arguments
            // are ignored for them.
            if (_card.IsEnvironment)
            {
                return ResourceHelper.PathForEnvironmentCutoutTexture(_card.ParentDeck);
            }

            return ResourceHelper.PathForCutoutTexture(_card, turnKind, isEffects, effectsText);
        }

        // Loads textures and also hides textures which are marked as needing to fade out after appearing.
        private void LoadTextures(UITexture texture, IEnumerable<UITexture> effectsTextures, DeckDefinition.DeckKind turnKind)
        {
            // Loads the main texture first; the effects loop below then reuses the same flag for
            // each overlay.
            bool loaded = ResourceHelper.LoadCutoutTexture(texture, _card, turnKind);

            foreach (var effects in effectsTextures)
            {
                // A texture still named ResourceHelper.EffectsTextureSuffix loads the default
                // effects art with no type, while a renamed one (crocodile, gazelle, rhinoceros)
                // passes its name as the effects type.
                string effectsType = effects.name.Equals(ResourceHelper.EffectsTextureSuffix) ? null : effects.name;
                loaded = ResourceHelper.LoadCutoutTexture(effects, _card, turnKind, true, effectsType);

                if (!loaded)
                {
                    // Art that did not load is made fully transparent rather than disabled, so
                    // UpdateCutoutVisibility can still enable its object.
                    effects.alpha = 0f;
                }
            }

            // For either side, the fade-out decision is keyed on the name of the hero-turn
            // texture, and it is skipped while either main texture has nothing loaded.
            if (texture.mainTexture != null && heroTurnTexture.mainTexture != null)
            {
                var configEntry = cutoutConfiguration.EntryForTextureName(heroTurnTexture.mainTexture.name);
                if (configEntry.HasValue)
                {
                    if (configEntry.Value.FadeOutAfterDisplay)
                    {
                        texture.alpha = 0f;
                    }
                }
            }
        }

        /// <summary>
        /// Coroutine form of UpdateCutoutSprites: each texture finishes loading before the next
        /// starts, and the recorded path is set before loading begins, so a second call during the
        /// load will not start it again.
        /// </summary>
        public IEnumerator UpdateCutoutSpritesAsync()
        {
            if (_card != null)
            {
                string heroTurnTexturePath = GetTexturePath(DeckDefinition.DeckKind.Hero);
                string villainTurnTexturePath = GetTexturePath(DeckDefinition.DeckKind.Villain);
                if (heroTurnTexturePath != _loadedHeroTurnTexturePath)
                {
                    _loadedHeroTurnTexturePath = heroTurnTexturePath;
                    yield return StartCoroutine(ResourceHelper.LoadCutoutTextureAsync(this, heroTurnTexture, _card, DeckDefinition.DeckKind.Hero));
                    foreach (var tex in _heroTurnEffectsTextures)
                    {
                        // Here every effects texture passes its own name as the effects type,
                        // including the base one.
                        yield return StartCoroutine(ResourceHelper.LoadCutoutTextureAsync(this, tex, _card, DeckDefinition.DeckKind.Hero, true, tex.name));
                    }
                    if (SpeechBubbleSprite.atlas != null)
                    {
                        SpeechBubbleSprite.spriteName = ResourceHelper.SpriteNameForSpeechBubble(_card);
                    }
                }
                if (villainTurnTexturePath != _loadedVillainTurnTexturePath)
                {
                    _loadedVillainTurnTexturePath = villainTurnTexturePath;
                    yield return StartCoroutine(ResourceHelper.LoadCutoutTextureAsync(this, villainTurnTexture, _card, DeckDefinition.DeckKind.Villain));
                    foreach (var tex in _villainTurnEffectsTextures)
                    {
                        yield return StartCoroutine(ResourceHelper.LoadCutoutTextureAsync(this, tex, _card, DeckDefinition.DeckKind.Villain, true, tex.name));
                    }
                }
            }
        }

        /// <summary>
        /// Loads every cutout texture without touching the widgets, for ApplyPreloadedCutouts to
        /// put in place later.
        /// </summary>
        public IEnumerator PreloadCutouts()
        {
            if (_card != null)
            {
                List<KeyValuePair<string, Texture2D>> cutoutTextures = new List<KeyValuePair<string, Texture2D>>();
                // The list is stored in the field before any load finishes and then grows as each
                // path completes, so ApplyPreloadedCutouts sees a shorter list until all loads are
                // done.
                _preloadedCutouts = cutoutTextures;

                string heroTurnTexturePath = GetTexturePath(DeckDefinition.DeckKind.Hero);
                var heroTurnEffectsTexturePaths = _heroTurnEffectsTextures.Select(tex => GetTexturePath(DeckDefinition.DeckKind.Hero, true, tex.name));
                string villainTurnTexturePath = GetTexturePath(DeckDefinition.DeckKind.Villain);
                var villainTurnEffectsTexturePaths = _villainTurnEffectsTextures.Select(tex => GetTexturePath(DeckDefinition.DeckKind.Villain, true, tex.name));
                // The order must match ApplyPreloadedCutouts: hero main, hero effects, villain
                // main, villain effects.
                List<string> paths = new List<string>();
                paths.Add(heroTurnTexturePath);
                paths.AddRange(heroTurnEffectsTexturePaths);
                paths.Add(villainTurnTexturePath);
                paths.AddRange(villainTurnEffectsTexturePaths);

                foreach (var path in paths)
                {
                    var textureResult = new List<Texture2D>();
                    // Loads from the card's expansion bundle, or from the core bundle when the
                    // deck has no expansion identifier.
                    yield return StartCoroutine(ResourceHelper.LoadTexture2DAsync(this, path, textureResult, _card.ParentDeck.ExpansionIdentifier ?? ResourceHelper.CoreAssetBundleIdentifier));
                    // FirstOrDefault stores a null texture when nothing loaded, and
                    // ApplyPreloadedCutouts then makes that overlay transparent.
                    var tex = new KeyValuePair<string, Texture2D>(path, textureResult.FirstOrDefault());
                    cutoutTextures.Add(tex);
                }
            }
        }

        public void ApplyPreloadedCutouts()
        {
            // The count check rejects a missing or unfinished preload. For example, the Naturalist
            // has 3 effects per side, so 1 + 3 + 1 + 3 = 8 textures need 8 entries; Guise has 4
            // per side, so it needs 10.
            if (_preloadedCutouts != null && _preloadedCutouts.Count == _allTextures.Count)
            {
                int i = 0;

                // Recording the preloaded path keeps a later UpdateCutoutSprites from reloading
                // the same art.
                _loadedHeroTurnTexturePath = _preloadedCutouts.ElementAt(i).Key;
                // Each widget's current texture is unloaded before the preloaded one is assigned.
                MemoryHelper.UnloadTexture(heroTurnTexture);
                heroTurnTexture.mainTexture = _preloadedCutouts.ElementAt(i).Value;
                foreach (var tex in _heroTurnEffectsTextures)
                {
                    i++;
                    MemoryHelper.UnloadTexture(tex);
                    tex.mainTexture = _preloadedCutouts.ElementAt(i).Value;
                    if (tex.mainTexture == null)
                    {
                        tex.alpha = 0f;
                    }
                }
                if (SpeechBubbleSprite.atlas != null)
                {
                    SpeechBubbleSprite.spriteName = ResourceHelper.SpriteNameForSpeechBubble(_card);
                }
                // Steps past the last hero effects entry to the villain main texture.
                i++;

                _loadedVillainTurnTexturePath = _preloadedCutouts.ElementAt(i).Key;
                MemoryHelper.UnloadTexture(villainTurnTexture);
                villainTurnTexture.mainTexture = _preloadedCutouts.ElementAt(i).Value;
                foreach (var tex in _villainTurnEffectsTextures)
                {
                    i++;
                    MemoryHelper.UnloadTexture(tex);
                    tex.mainTexture = _preloadedCutouts.ElementAt(i).Value;
                    if (tex.mainTexture == null)
                    {
                        tex.alpha = 0f;
                    }
                }

                UpdateAspectFitSettings();
            }
            // The preload is dropped whether or not it was applied, so each PreloadCutouts result
            // is used at most once.
            _preloadedCutouts = null;
        }

        public void UpdateCutoutVisibility(UICharacterPanelLocation.TargetCutout target, bool animated, bool forceHidden = false)
        {
            foreach (var texture in _allTextures)
            {
                // Every object is activated first, and only the enabled flags below decide what
                // draws.
                texture.gameObject.SetActive(true);
            }
            
            if (target == UICharacterPanelLocation.TargetCutout.HeroCutout)
            {
                villainTurnTexture.enabled = false;
                foreach (var tex in _villainTurnEffectsTextures)
                {
                    tex.enabled = false;
                }
                // A side shows only when its texture path has been recorded and it is not forced
                // hidden; its effects also need the main texture enabled and
                // ShouldAllowEffectsTexture to pass.
                heroTurnTexture.enabled = !forceHidden && (_loadedHeroTurnTexturePath != null);
                foreach (var tex in _heroTurnEffectsTextures)
                {
                    tex.enabled = heroTurnTexture.enabled && ShouldAllowEffectsTexture(tex);
                }
            }
            else if (target == UICharacterPanelLocation.TargetCutout.VillainCutout)
            {
                heroTurnTexture.enabled = false;
                foreach (var tex in _heroTurnEffectsTextures)
                {
                    tex.enabled = false;
                }
                villainTurnTexture.enabled = !forceHidden && (_loadedVillainTurnTexturePath != null);
                foreach (var tex in _villainTurnEffectsTextures)
                {
                    tex.enabled = villainTurnTexture.enabled && ShouldAllowEffectsTexture(tex);
                }
            }
            else
            {
                // Any target other than the hero or villain cutout hides every texture.
                foreach (var tex in _allTextures)
                {
                    tex.enabled = false;
                }
            }
        }

        /// <summary>
        /// Re-checks effect permissions without changing the main textures, so an effect can switch
        /// on or off while its turn's art stays visible.
        /// </summary>
        public void UpdateAllowedEffects()
        {
            foreach (var tex in _heroTurnEffectsTextures)
            {
                tex.enabled = heroTurnTexture.enabled && ShouldAllowEffectsTexture(tex);
            }
            foreach (var tex in _villainTurnEffectsTextures)
            {
                tex.enabled = villainTurnTexture.enabled && ShouldAllowEffectsTexture(tex);
            }
        }

        public void EnableEffects(bool isEnabled)
        {
            foreach (var tex in _allEffectsTextures)
            {
                var tweenAlpha = tex.GetComponent<TweenAlpha>();
                tweenAlpha.enabled = isEnabled;
                if (!isEnabled)
                {
                    // A stopped tween leaves its overlay at the midpoint of its range, e.g. from
                    // 0.2 to 0.8 gives 0.5.
                    tex.alpha = (tweenAlpha.from + tweenAlpha.to) / 2;
                }
            }
        }

        private void InitializeEffectsAlpha()
        {
            foreach (var tex in _allEffectsTextures)
            {
                var tweenAlpha = tex.GetComponent<TweenAlpha>();
                tex.alpha = (tweenAlpha.from + tweenAlpha.to) / 2;
            }
        }

        // Used to determine whether certain textures are appropriate given the status of the cards they are being used for.
        private bool ShouldAllowEffectsTexture(UITexture tex)
        {
            // Textures are allowed by default; only Naturalist cards are checked, and only for the
            // three animal texture names.
            bool allow = true;
            if (_hasNaturalistEffects)
            {
                var controller = UIGameView.Instance.GameController;
                // The controller is looked up by the card's parent deck identifier, and that
                // deck's ability to activate the matching effect token decides whether the overlay
                // may show.
                var naturalist = controller.FindTurnTakerController(Card.ParentDeck.Identifier);
                string effect = null;
                switch (tex.name)
                {
                    case CrocodileTextureName:
                        effect = "{crocodile}";
                        break;
                    case GazelleTextureName:
                        effect = "{gazelle}";
                        break;
                    case RhinocerosTextureName:
                        effect = "{rhinoceros}";
                        break;
                }
                if (effect != null)
                {
                    allow = controller.CanActivateEffect(naturalist, effect);
                }
            }
            return allow;
        }

        /// <summary>
        /// The hero texture wins when both sides are enabled; with neither loaded, the lookup runs
        /// with a null name.
        /// </summary>
        public CutoutConfigEntry? GetActiveConfigEntry()
        {
            string textureName = null;
            if (heroTurnTexture.enabled && heroTurnTexture.mainTexture != null)
            {
                textureName = heroTurnTexture.mainTexture.name;
            }
            else if (villainTurnTexture.enabled && villainTurnTexture.mainTexture != null)
            {
                textureName = villainTurnTexture.mainTexture.name;
            }
            return cutoutConfiguration.EntryForTextureName(textureName);
        }

        /// <summary>
        /// The configured offset is a factor of the visible texture's width, e.g. an offset of 0.1
        /// on a 400-wide texture returns 40; with no matching entry the result is 0.
        /// </summary>
        public float GetFlipXOffset()
        {
            string textureName = null;
            int width = 0;
            if (heroTurnTexture.enabled && heroTurnTexture.mainTexture != null)
            {
                textureName = heroTurnTexture.mainTexture.name;
                width = heroTurnTexture.width;
            }
            else if (villainTurnTexture.enabled && villainTurnTexture.mainTexture != null)
            {
                textureName = villainTurnTexture.mainTexture.name;
                width = villainTurnTexture.width;
            }

            var flipXOffset = cutoutConfiguration.FlipXOffsetForTextureName(textureName);
            if (flipXOffset.HasValue)
            {
                return flipXOffset.Value * width;
            }
            return 0.0f;
        }
    }
}
