/*
 * Runs the intro screen shown before a game starts. Start reads the new-game setup, or builds a
 * sample setup if there is none, and starts the environment music. It also takes over textures
 * left by a setup or periodical-games screen still in the scene, then starts AnimateIn. AnimateIn
 * builds the villain and hero cells, tweens them with HOTween in a landscape or portrait sequence,
 * and shows quotes picked by GetQuoteText. On capable hardware StartLoad loads the game scene
 * alongside, and the two completion flags let whichever finishes second show the start button or
 * start a spectated game.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
/// <summary>
/// Widgets are set in the Inspector. Start may swap EnvironmentTexture, VillainTexture and
/// VillainEffectsTexture for widgets taken from the previous screen, so later code tweens whichever
/// widget the field holds by then.
/// </summary>
public class GameIntroViewController : MonoBehaviour
{
    public UIRoot GameIntroRoot;
    public UITexture VillainTexture;
    public UITexture VillainEffectsTexture;
    public UILabel VillainQuoteLabel;
    public UITexture EnvironmentTexture;
    public UIButton StartGameButton;
    public UIGrid HeroGrid;
    /// <summary>
    /// A Transform rather than a GameObject: AnimateIn uses its gameObject with NGUITools.AddChild
    /// for real hero cells, and Instantiates the Transform itself for blank landscape padding
    /// cells.
    /// </summary>
    public Transform HeroCellPrefab;
    public UIWidget HeroContainer;
    public UIWidget Gradient;
    public AudioListener Listener;
    public UIPanel GameIntroPanel;
    public UITutorialPopup TutorialPopup;
    public UIWidget TeamVillainContainer;
    public UIGrid TeamVillainGrid;
    public GameObject TeamVillainCellPrefab;

    [NonSerialized]
    private NewGameDataContainer _newGameDataContainer;
    [NonSerialized]
    private AsyncOperation _loadingOperation;
    [NonSerialized]
    private bool _loadGameInBackground;
    [NonSerialized]
    private bool _animationComplete;
    [NonSerialized]
    private bool _loadComplete;
    [NonSerialized]
    private bool _animateFromPeriodicalGames;
    [NonSerialized]
    private string _heroQuote = "We will stop you!";

    void Start()
    {
        // While devBuild is false, the memory check below alone decides whether the game loads in
        // the background.
        bool devBuild = false;

        // Both limits are strict and are in megabytes, as Unity's SystemInfo reports them. A
        // device with 512 MB graphics and 1024 MB system memory loads in the background. One with
        // exactly 256 MB of graphics memory does not.
        if (devBuild || (SystemInfo.graphicsMemorySize > 256 && SystemInfo.systemMemorySize > 512))
        {
            _loadGameInBackground = true;
        }

        _newGameDataContainer = NewGameDataContainer.Instance;

        // With no setup from the previous screen, a sample challenge game is built: five team
        // villains, five heroes, one environment, and promo characters for Spite and TheVisionary.
        if (_newGameDataContainer == null)
        {
            Debug.LogWarning("New game data container not found, using test setup!");

            _newGameDataContainer = NewGameDataContainer.CreateInstance(false);
            _newGameDataContainer.VillainIdentifiers.Add("PlagueRatTeam");
            _newGameDataContainer.VillainIdentifiers.Add("BaronBladeTeam");
            _newGameDataContainer.VillainIdentifiers.Add("ErmineTeam");
            _newGameDataContainer.VillainIdentifiers.Add("ProletariatTeam");
            _newGameDataContainer.VillainIdentifiers.Add("FrightTrainTeam");

            _newGameDataContainer.HeroIdentifiers = new List<string>
            {
                "TheVisionary",
                "Unity",
                "Bunker",
                "Fanatic",
                "Legacy"
            };

            _newGameDataContainer.EnvironmentIdentifiers.Add("InsulaPrimalis");

            _newGameDataContainer.PromoIdentifiers = new Dictionary<string, string>
            {
                { "Spite", "SpiteAgentOfGloomCharacter" },
                { "TheVisionary", "DarkVisionaryCharacter" }
            };

            _newGameDataContainer.IsChallenge = true;
        }

        // The first environment, or null if the list is empty. It selects both the music track and
        // the background texture.
        string environment = _newGameDataContainer.EnvironmentIdentifiers.FirstOrDefault();

        // If music is already playing, it is stopped and the game-start sound is played.
        // EnsureMusicIsPlaying then starts the environment's track.
        if (MusicHelper.IsMusicPlaying())
        {
            MusicHelper.StopMusic();

            EffectsHelper.PlayEffect(GameConstants.GameStartSoundID, null, true);
        }

        MusicHelper.EnsureMusicIsPlaying(environment, environment);

        // The quote stays invisible until AnimateIn fades it in after the villain has settled.
        VillainQuoteLabel.alpha = 0;

        UITexture environmentBackgroundTexture = null;
        UITexture villainBackgroundTexture = null;

        // The setup screen's large environment texture is reused rather than loaded again.
        // Clearing its field leaves this screen as the only holder of that widget.
        GameObject gameSetupViewController = GameObject.Find("GameSetupViewController");

        if (gameSetupViewController != null)
        {
            var gameSetupVC = gameSetupViewController.GetComponent<GameSetupViewController>();

            environmentBackgroundTexture = gameSetupVC.EnvironmentBackgroundTexture;
            gameSetupVC.EnvironmentBackgroundTexture = null;
        }

        // This check runs after the setup-screen check, so textures from a periodical-games screen
        // win if both screens are present. The villain effects widget is swapped as well, and the
        // scene's own effects widget is hidden.
        GameObject periodicalGamesViewController = GameObject.Find("PeriodicalGamesViewController");

        if (periodicalGamesViewController != null)
        {
            _animateFromPeriodicalGames = true;

            var periodicalGamesVC = periodicalGamesViewController.GetComponent<PeriodicalGamesViewController>();

            environmentBackgroundTexture = periodicalGamesVC.SelectedPeriodicalView.LargeEnvironmentTexture;
            periodicalGamesVC.SelectedPeriodicalView.LargeEnvironmentTexture = null;

            villainBackgroundTexture = periodicalGamesVC.SelectedPeriodicalView.LargeVillainTexture;
            periodicalGamesVC.SelectedPeriodicalView.LargeVillainTexture = null;

            VillainEffectsTexture.gameObject.SetActive(false);
            VillainEffectsTexture = periodicalGamesVC.SelectedPeriodicalView.LargeVillainEffectsTexture;
            periodicalGamesVC.SelectedPeriodicalView.LargeVillainEffectsTexture = null;
        }

        // An adopted texture is moved under GameIntroPanel, and MarkParentAsChanged makes NGUI
        // re-register it with its new panel. The scene's placeholder is then disabled and the
        // field repointed, so every later tween and size change hits the adopted widget.
        if (environmentBackgroundTexture != null)
        {
            Debug.Log("Re-using existing environment texture for " + environment);

            environmentBackgroundTexture.transform.SetParent(GameIntroPanel.transform);
            NGUITools.MarkParentAsChanged(environmentBackgroundTexture.gameObject);

            EnvironmentTexture.gameObject.SetActive(false);
            EnvironmentTexture = environmentBackgroundTexture;
        }
        else
        {
            Debug.Log("Loading environment texture for " + environment);

            ResourceHelper.LoadEnvironmentStartOfGameTexture(EnvironmentTexture, environment);
        }

        // Besides the texture, the quote label and the team-villain container are reparented and
        // re-anchored to the adopted villain texture, so they move with it while it tweens. The
        // container's right anchor is retargeted only if it already had a target, which keeps a
        // free right edge free.
        if (villainBackgroundTexture != null)
        {
            Debug.Log("Re-using existing villain texture");

            villainBackgroundTexture.transform.SetParent(GameIntroPanel.transform);
            NGUITools.MarkParentAsChanged(villainBackgroundTexture.gameObject);

            VillainTexture.gameObject.SetActive(false);
            VillainTexture = villainBackgroundTexture;

            VillainQuoteLabel.transform.SetParent(villainBackgroundTexture.transform);
            NGUITools.MarkParentAsChanged(VillainQuoteLabel.gameObject);
            VillainQuoteLabel.leftAnchor.target = villainBackgroundTexture.transform;
            VillainQuoteLabel.rightAnchor.target = villainBackgroundTexture.transform;
            VillainQuoteLabel.topAnchor.target = villainBackgroundTexture.transform;
            VillainQuoteLabel.ResetAndUpdateAnchors();

            TeamVillainContainer.transform.SetParent(villainBackgroundTexture.transform);
            NGUITools.MarkParentAsChanged(TeamVillainContainer.gameObject);
            TeamVillainContainer.leftAnchor.target = villainBackgroundTexture.transform;
            TeamVillainContainer.bottomAnchor.target = villainBackgroundTexture.transform;
            TeamVillainContainer.topAnchor.target = villainBackgroundTexture.transform;

            if (TeamVillainContainer.rightAnchor.target != null)
            {
                TeamVillainContainer.rightAnchor.target = villainBackgroundTexture.transform;
            }

            TeamVillainContainer.ResetAndUpdateAnchors();
        }

        // Started only after all texture fields are final, because AnimateIn reads their sizes and
        // positions.
        StartCoroutine(AnimateIn());
    }

    private IEnumerator AnimateIn()
    {
        // A short pause before the first layout reads, so the freshly parented and anchored
        // widgets have had frames to update.
        yield return new WaitForSeconds(0.3f);

        // Screen pixels are converted to NGUI units. At 1920x1080 with an adjustment of 1, the
        // villain target x is (1080-1920)/2 = -420, a 1080-wide square whose left edge sits at
        // -960, the screen's left edge. The off-screen x is -960 minus half the villain width,
        // just past that edge.
        float adjustment = UIRoot.GetPixelSizeAdjustment(VillainTexture.gameObject);
        float screenHeight = Screen.height*adjustment;
        float screenWidth = Screen.width*adjustment;

        Vector3 villainTargetLocation = new Vector3((screenHeight - screenWidth)/2, 0);
        Vector3 villainOffScreenLocation = new Vector3(-screenWidth/2 - VillainTexture.width/2f, villainTargetLocation.y, villainTargetLocation.z);

        if (!_animateFromPeriodicalGames)
        {
            // With anchors updated only on enable, NGUI no longer snaps the widget back each
            // frame, so the localPosition tweens below take effect. The same holds for the hero
            // container and, in portrait, the environment.
            VillainTexture.updateAnchors = UIRect.AnchorUpdate.OnEnable;
            VillainTexture.transform.localPosition = villainOffScreenLocation;
        }

        HeroContainer.updateAnchors = UIRect.AnchorUpdate.OnEnable;

        Vector3 heroTargetLocation = HeroContainer.transform.localPosition;

        // In landscape the hero container starts half its height below the bottom edge. It is
        // tweened back to its captured position later in the sequence.
        if (GameConstants.IsLandscape)
        {
            HeroContainer.transform.localPosition = new Vector3(heroTargetLocation.x, -screenHeight/2 - HeroContainer.height/2f, heroTargetLocation.z);
        }

        string villainIdentifier = _newGameDataContainer.VillainIdentifiers.FirstOrDefault();
        string villainCharacter = _newGameDataContainer.VillainCharacter;

        // A Gloom Weaver skin-walker challenge is shown as Spite. The villain list entry is
        // replaced, a promo mapping is added so later lookups find Spite's promo card, and Spite
        // is added to the challenge list, and to the advanced list when the game is advanced.
        if (_newGameDataContainer.IsChallenge && villainCharacter == "GloomWeaverSkinWalkerCharacter")
        {
            villainIdentifier = "Spite";

            _newGameDataContainer.VillainIdentifiers.Replace("GloomWeaver", villainIdentifier);
            
            villainCharacter = "SpiteAgentOfGloomCharacter";
            _newGameDataContainer.PromoIdentifiers[villainIdentifier] = villainCharacter;

            _newGameDataContainer.ChallengeIdentifiers.Add(villainIdentifier);

            if (_newGameDataContainer.IsAdvanced)
            {
                _newGameDataContainer.AdvancedIdentifiers.Add(villainIdentifier);
            }
        }

        UITexture extraVillainTexture = null;

        // For the Spite challenge, a child texture anchored to the villain is added one depth
        // below it, so it draws behind. It stays empty until the Gloom Weaver art is loaded into
        // it later in this coroutine.
        if (_newGameDataContainer.IsChallenge && villainCharacter == "SpiteAgentOfGloomCharacter")
        {
            var extraVillainTextureObject = NGUITools.AddChild(VillainTexture.gameObject);
            extraVillainTexture = extraVillainTextureObject.AddComponent<UITexture>();
            extraVillainTexture.depth = VillainTexture.depth - 1;

            extraVillainTexture.SetAnchor(VillainTexture.gameObject);
        }

        // Only loads art when the villain widget has none, which skips the load for a texture
        // adopted from the periodical screen. The effects layer loads second and is hidden when no
        // effects art exists.
        if (VillainTexture.mainTexture == null)
        {
            Debug.Log("Loading villain texture for " + villainCharacter);

            yield return StartCoroutine(ResourceHelper.LoadVillainStartOfGameTextureAsync(this, VillainTexture, villainIdentifier, villainCharacter, false));
            yield return StartCoroutine(ResourceHelper.LoadVillainStartOfGameTextureAsync(this, VillainEffectsTexture, villainIdentifier, villainCharacter, true));

            if (VillainEffectsTexture.mainTexture == null)
            {
                VillainEffectsTexture.gameObject.SetActive(false);
            }
        }

        // Each cell gets its own band of 100 depths. With four team villains and five heroes, the
        // team cells take 100 to 400 and the hero cells 500 to 900.
        int depthOffset = 100;

        // Pushes the team-villain container one screen width left. It is slid back in after the
        // grow animation below.
        if (_animateFromPeriodicalGames)
        {
            TeamVillainContainer.transform.localPosition += Vector3.left*screenWidth;
        }

        // The first villain is the main one shown in VillainTexture, so only the rest get cells.
        // Portrait reverses their order. Each cell is configured in turn with the identifier plus
        // "Character" as its card.
        if (_newGameDataContainer.VillainIdentifiers.Count > 1)
        {
            var identifiers = _newGameDataContainer.VillainIdentifiers.Skip(1);

            if (GameConstants.IsPortrait)
            {
                identifiers = identifiers.Reverse();
            }

            foreach (string identifier in identifiers)
            {
                var villainCellObject = NGUITools.AddChild(TeamVillainGrid.gameObject, TeamVillainCellPrefab);

                villainCellObject.SetActive(true);

                GameIntroTeamVillainCell cell = villainCellObject.GetComponent<GameIntroTeamVillainCell>();

                yield return StartCoroutine(cell.Configure(identifier, identifier + "Character", depthOffset));

                depthOffset += 100;
            }
        }

        // UIGrid lays out its children on its next update, after all cells exist.
        TeamVillainGrid.repositionNow = true;

        List<string> heroIdentifiers = _newGameDataContainer.HeroIdentifiers;

        foreach (string identifier in heroIdentifiers)
        {
            var heroCellObject = NGUITools.AddChild(HeroGrid.gameObject, HeroCellPrefab.gameObject);

            heroCellObject.SetActive(true);

            // A promo mapping replaces the default character card. TheSentinelsCharacter is shown
            // through its instructions card instead.
            string heroCharacter = identifier + "Character";

            if (_newGameDataContainer.PromoIdentifiers.ContainsKey(identifier))
            {
                heroCharacter = _newGameDataContainer.PromoIdentifiers[identifier];
            }

            if (heroCharacter == "TheSentinelsCharacter")
            {
                heroCharacter = "TheSentinelsInstructions";
            }

            GameIntroHeroCell cell = heroCellObject.GetComponent<GameIntroHeroCell>();

            yield return StartCoroutine(cell.Configure(identifier, heroCharacter, depthOffset));

            depthOffset += 100;
        }

        // Landscape pads the grid to five slots with blank cells: three heroes give two blanks,
        // and five or more give none. Instantiate does not go through AddChild, so scale and NGUI
        // parent state are reset by hand.
        if (GameConstants.IsLandscape)
        {
            for (int i = 0; i < 5 - heroIdentifiers.Count(); i++)
            {
                var cellObject = GameObject.Instantiate(HeroCellPrefab, HeroGrid.transform);

                cellObject.localScale = Vector3.one;

                NGUITools.MarkParentAsChanged(cellObject.gameObject);
            }
        }

        HeroGrid.repositionNow = true;

        // Waits one frame so the grid layouts and anchors are applied before positions are read or
        // tweened.
        yield return new WaitForEndOfFrame();

        // Coming from the periodical screen, the environment grows to full screen and the villain
        // to a screenHeight square over two seconds. The off-screen villain position is then
        // recomputed from the new width. The team container is re-anchored, its resting position
        // captured, shifted 1.5 widths left, and tweened back.
        if (_animateFromPeriodicalGames)
        {
            float duration = 2;

            HOTween.To(EnvironmentTexture.transform, duration, new TweenParms()
                .Prop("localPosition", Vector3.zero)
                .Ease(EaseType.EaseInOutCubic));

            HOTween.To(EnvironmentTexture, duration, new TweenParms()
                .Prop("width", Mathf.CeilToInt(screenWidth))
                .Prop("height", Mathf.CeilToInt(screenHeight))
                .Ease(EaseType.EaseInOutCubic));

            HOTween.To(VillainTexture.transform, duration, new TweenParms()
                .Prop("localPosition", villainTargetLocation)
                .Ease(EaseType.EaseInOutCubic));

            HOTween.To(VillainTexture, duration, new TweenParms()
                .Prop("width", Mathf.CeilToInt(screenHeight))
                .Prop("height", Mathf.CeilToInt(screenHeight))
                .Ease(EaseType.EaseInOutCubic));

            yield return new WaitForSeconds(duration);

            villainOffScreenLocation = new Vector3(-screenWidth/2 - VillainTexture.width/2f, villainTargetLocation.y, villainTargetLocation.z);

            TeamVillainContainer.ResetAndUpdateAnchors();

            Vector3 gridPosition = TeamVillainContainer.transform.localPosition;

            TeamVillainContainer.transform.localPosition += Vector3.left*TeamVillainContainer.width*1.5f;

            yield return new WaitForEndOfFrame();

            HOTween.To(TeamVillainContainer.transform, 1, new TweenParms()
                .Prop("localPosition", gridPosition)
                .Ease(EaseType.EaseOutCubic));
        }

        // Portrait freezes the environment's anchors and makes it square by its height, so it can
        // be panned sideways below.
        if (GameConstants.IsPortrait)
        {
            EnvironmentTexture.updateAnchors = UIRect.AnchorUpdate.OnEnable;
            EnvironmentTexture.width = EnvironmentTexture.height;
        }

        // Quotes use the main villain and the first hero. First() needs at least one hero
        // identifier.
        SetQuoteText(villainIdentifier, heroIdentifiers.First());

        UILabel extraVillainQuote = null;

        // For this villain a second quote label is cloned for the Anvil character card. The
        // relative anchor fractions place both labels per orientation, and in landscape the main
        // label shifts left by 0.2 of its anchor target to make room.
        if (villainIdentifier == "CitizensHammerAndAnvilTeam")
        {
            var labelObject = NGUITools.AddChild(VillainQuoteLabel.transform.parent.gameObject, VillainQuoteLabel.gameObject);
            extraVillainQuote = labelObject.GetComponent<UILabel>();

            extraVillainQuote.text = GetQuoteText(true, villainIdentifier, heroIdentifiers.First(), "CitizenAnvilTeamCharacter");

            if (GameConstants.IsLandscape)
            {
                extraVillainQuote.leftAnchor.relative = 0.95f;
                extraVillainQuote.rightAnchor.relative = 1.15f;
                extraVillainQuote.topAnchor.relative = 0.73f;

                VillainQuoteLabel.leftAnchor.relative -= 0.2f;
                VillainQuoteLabel.rightAnchor.relative -= 0.2f;
            }
            else
            {
                extraVillainQuote.leftAnchor.relative = .25f;
                extraVillainQuote.rightAnchor.relative = .40f;
                extraVillainQuote.topAnchor.relative = .96f;

                VillainQuoteLabel.leftAnchor.relative = .41f;
                VillainQuoteLabel.rightAnchor.relative = .73f;
                VillainQuoteLabel.topAnchor.relative  = .87f;
            }

            extraVillainQuote.ResetAndUpdateAnchors();

            VillainQuoteLabel.ResetAndUpdateAnchors();
        }

        // Background loading starts here, partway through the intro. Without it, non-tutorial
        // games show the start button at once, and tutorial games wait for the end of the
        // animation.
        if (_loadGameInBackground)
        {
            StartCoroutine(StartLoad());
        }
        else if (!_newGameDataContainer.IsTutorial)
        {
            StartGameButton.gameObject.SetActive(true);
        }

        // Not awaited: the gradient fades in while the villain moves.
        HOTween.To(Gradient, 1, new TweenParms().Prop("alpha", 1f).Ease(EaseType.EaseInOutCubic));

        float villainMoveBackDuration = 1.5f;
        int villainCount = _newGameDataContainer.VillainIdentifiers.Count;

        // The villain slides in unless it was already grown into place from the periodical screen.
        // Portrait with team villains is the exception. There the villain overshoots right by
        // (count - 1.2) cells over count seconds, so with 4 villains and 200-wide cells it moves
        // 560 units in 4 s, and the move back later takes 2 s.
        if (!_animateFromPeriodicalGames || (GameConstants.IsPortrait && villainCount > 1))
        {
            if (GameConstants.IsPortrait && villainCount > 1)
            {
                float villainMoveDuration = villainCount*1f;
                villainMoveBackDuration = villainMoveDuration*0.5f;

                Vector3 endVillainLocation = villainTargetLocation + Vector3.right*(villainCount - 1.2f)*TeamVillainGrid.cellWidth;

                yield return StartCoroutine(HOTween.To(VillainTexture.transform, villainMoveDuration, new TweenParms()
                    .Prop("localPosition", endVillainLocation)
                    .Ease(EaseType.EaseOutCubic))
                .WaitForCompletion());
            }
            else
            {
                float moveInDuration = 2.0f;

                yield return StartCoroutine(HOTween.To(VillainTexture.transform, moveInDuration, new TweenParms()
                    .Prop("localPosition", villainTargetLocation)
                    .Ease(EaseType.EaseOutCubic))
                    .WaitForCompletion());
            }
        }

        // Portrait moves the environment to the villain's old spot while the villain returns to
        // the centre, both over the move-back duration.
        if (GameConstants.IsPortrait)
        {
            HOTween.To(EnvironmentTexture.transform, villainMoveBackDuration, new TweenParms()
                .Prop("localPosition", villainTargetLocation)
                .Ease(EaseType.EaseInOutCubic));

            Vector3 moveBackLocation = Vector3.zero;
            TweenParms moveBackParms = new TweenParms().Prop("localPosition", moveBackLocation).Ease(EaseType.EaseInOutCubic);

            yield return StartCoroutine(HOTween.To(VillainTexture.transform, villainMoveBackDuration, moveBackParms).WaitForCompletion());
        }

        // The Gloom Weaver art goes into the hidden child texture, tinted black at zero alpha. It
        // then grows from half scale to 1.5 (landscape) or 1.35 (portrait) and fades to 0.4 alpha
        // behind Spite.
        if (_newGameDataContainer.IsChallenge && villainCharacter == "SpiteAgentOfGloomCharacter")
        {
            extraVillainTexture.enabled = false;

            ResourceHelper.LoadVillainStartOfGameTexture(extraVillainTexture, "GloomWeaver",
                "GloomWeaverSkinWalkerCharacter", false);

            extraVillainTexture.color = Color.black;
            extraVillainTexture.alpha = 0;
            extraVillainTexture.enabled = true;

            extraVillainTexture.transform.localScale = new Vector3(.5f, .5f, 1);

            float duration = 2.0f;
            float scale = GameConstants.IsLandscape ? 1.5f : 1.35f;

            HOTween.To(extraVillainTexture.transform, duration, new TweenParms()
                .Prop("localScale", new Vector3(scale, scale, 1))
                .Ease(EaseType.EaseOutCubic));

            yield return StartCoroutine(HOTween.To(extraVillainTexture, duration, new TweenParms()
                .Prop("alpha", 0.4f)
                .Ease(EaseType.EaseOutCubic))
                .WaitForCompletion());
        }

        // Landscape slides the hero row up to the position captured before it was pushed below the
        // screen.
        if (GameConstants.IsLandscape)
        {
            yield return StartCoroutine(HOTween.To(HeroContainer.transform, 2.0f, new TweenParms()
                .Prop("localPosition", heroTargetLocation)
                .Ease(EaseType.EaseOutCubic))
                .WaitForCompletion());
        }

        // Villain quotes are skipped only for landscape tutorials. The extra Anvil quote fades in
        // first, with a pause after each quote.
        if (!_newGameDataContainer.IsTutorial || GameConstants.IsPortrait)
        {
            if (extraVillainQuote != null)
            {
                yield return StartCoroutine(HOTween.To(extraVillainQuote, GameConstants.FadeInDuration, new TweenParms()
                    .Prop("alpha", 1f)
                    .Ease(EaseType.EaseInOutCubic))
                    .WaitForCompletion());

                yield return new WaitForSeconds(0.5f);
            }

            yield return StartCoroutine(HOTween.To(VillainQuoteLabel, GameConstants.FadeInDuration, new TweenParms()
                .Prop("alpha", 1f)
                .Ease(EaseType.EaseInOutCubic))
                .WaitForCompletion());

            yield return new WaitForSeconds(0.5f);
        }

        // Portrait pans to the heroes. The villain exits left over 1 s while the environment pans
        // to the mirrored x. Half a second later the heroes pan until the last cell is in view,
        // then return in half the time. With five heroes that is a 5 s pan, a 5.5 s environment
        // tween and a 2.5 s return.
        if (GameConstants.IsPortrait)
        {
            yield return new WaitForSeconds(1.5f);

            float villainMoveDuration = 1f;
            float heroMoveDuration = 1f * heroIdentifiers.Count;
            float overlap = 0.5f;

            HOTween.To(VillainTexture.transform, villainMoveDuration, new TweenParms()
                .Prop("localPosition", villainOffScreenLocation)
                .Ease(EaseType.EaseInOutCubic));

            Vector3 envTarget = villainTargetLocation;
            envTarget.x = -envTarget.x;

            HOTween.To(EnvironmentTexture.transform, villainMoveDuration + heroMoveDuration - overlap, new TweenParms()
                .Prop("localPosition", envTarget)
                .Ease(EaseType.EaseInOutCubic));

            yield return new WaitForSeconds(villainMoveDuration - overlap);

            heroTargetLocation.x = -HeroGrid.cellWidth*(heroIdentifiers.Count - 1);
            TweenParms heroMoveParms = new TweenParms().Prop("localPosition", heroTargetLocation);

            yield return StartCoroutine(HOTween.To(HeroContainer.transform, heroMoveDuration, heroMoveParms).WaitForCompletion());

            heroMoveDuration /= 2;
            heroTargetLocation.x = 0;

            HOTween.To(EnvironmentTexture.transform, heroMoveDuration, new TweenParms()
                .Prop("localPosition", Vector3.zero)
                .Ease(EaseType.EaseInOutCubic));

            yield return StartCoroutine(HOTween.To(HeroContainer.transform, heroMoveDuration, new TweenParms()
                .Prop("localPosition", heroTargetLocation))
                .WaitForCompletion());
        }

        // Child 0 is the first hero configured, because AddChild appends cells in list order. In
        // portrait tutorials its label is pushed further down through absolute anchor offsets.
        var firstCell = HeroGrid.GetChild(0).GetComponent<GameIntroHeroCell>();

        firstCell.HeroQuoteLabel.text = _heroQuote;
        firstCell.HeroQuoteLabel.gameObject.SetActive(true);
        firstCell.HeroQuoteLabel.alpha = 0;

        if (_newGameDataContainer.IsTutorial && GameConstants.IsPortrait)
        {
            firstCell.HeroQuoteLabel.topAnchor.absolute = -100;
            firstCell.HeroQuoteLabel.bottomAnchor.absolute = -200;
            firstCell.HeroQuoteLabel.ResetAndUpdateAnchors();
        }

        yield return StartCoroutine(HOTween.To(firstCell.HeroQuoteLabel, GameConstants.FadeInDuration, new TweenParms()
            .Prop("alpha", 1f)
            .Ease(EaseType.EaseInOutCubic))
            .WaitForCompletion());

        yield return new WaitForSeconds(0.5f);

        // Tutorial games show the button here only if loading has finished or never ran in the
        // background. Otherwise StartLoad shows it when the load ends.
        _animationComplete = true;

        if (_newGameDataContainer.IsTutorial)
        {
            if (_loadComplete || !_loadGameInBackground)
            {
                ShowStartGameButton();
            }
        }

        // For spectators, the game starts automatically when the load finished first. StartLoad
        // covers the opposite order, and because neither coroutine yields between setting its flag
        // and checking it, only the second finisher triggers.
        if (MultiplayerManager.IsSpectating && _animationComplete && _loadComplete)
        {
            yield return new WaitForSeconds(2.0f);

            StartGame();
        }
    }

    /// <summary>
    /// In tutorials the pregame popup comes from the game view when it exists, and from this
    /// screen's own popup when it does not.
    /// </summary>
    private void ShowStartGameButton()
    {
        StartGameButton.gameObject.SetActive(true);

        if (_newGameDataContainer.IsTutorial)
        {
            if (UIGameView.Instance != null)
            {
                StartCoroutine(UIGameView.Instance.ShowPregameTutorialPopup());
            }
            else
            {
                TutorialPopup.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Loads the game scene additively at low background priority, which Unity uses to limit the
    /// per-frame cost of async loading during the intro. The original priority is restored
    /// afterwards.
    /// </summary>
    private IEnumerator StartLoad()
    {
        var originalPriority = Application.backgroundLoadingPriority;
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        _loadingOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(MenuController.GetActualLevelName("GameView"), UnityEngine.SceneManagement.LoadSceneMode.Additive);

        yield return _loadingOperation;

        // This screen's AudioListener is turned off once the game scene is in, since Unity expects
        // only one active listener.
        Listener.enabled = false;

        Application.backgroundLoadingPriority = originalPriority;

        // Background-loaded non-tutorial games show their button here because Start's animation
        // branch skipped it. Tutorial games also need the animation to have finished.
        if (!MultiplayerManager.IsSpectating)
        {
            if (_animationComplete || !_newGameDataContainer.IsTutorial)
            {
                ShowStartGameButton();
            }
        }

        _loadComplete = true;

        if (MultiplayerManager.IsSpectating && _animationComplete && _loadComplete)
        {
            yield return new WaitForSeconds(2.0f);

            StartGame();
        }
    }

    /// <summary>
    /// Returns the first object found, trying names in order, or null if none exist. Argument order
    /// therefore sets priority when several previous screens are present.
    /// </summary>
    private GameObject FindFirstObject(params string[] names)
    {
        foreach (string name in names)
        {
            var go = GameObject.Find(name);

            if (go != null)
            {
                return go;
            }
        }

        return null;
    }

    private IEnumerator AnimateStartGame()
    {
        // Both the previous screen's root and its controller object are located so they can be
        // destroyed once the game view has taken over.
        var previousRoot = FindFirstObject(
            "GameSetupRoot",
            "LearnToPlayMenuRoot",
            "PeriodicalGamesRoot");

        var previousVC = FindFirstObject(
            "GameSetupViewController",
            "LearnToPlayMenuViewController",
            "PeriodicalGamesViewController");

        // In page-flip mode the intro is rendered onto the book's start pages and the old screens
        // are hidden. The game view is then rendered onto the end pages and the page is turned.
        // Otherwise the environment and the whole panel fade out together.
        if (PlayerPrefsX.GetBool(GameConstants.UsePageFlipTransitionKey, GameConstants.UsePageFlipDefaultValue))
        {
            var bookController = UIGameView.Instance.BookController;

            bookController.book.SetPage(1, true);
            yield return new WaitForEndOfFrame();

            yield return StartCoroutine(bookController.RenderToBookStartPages());

            bookController.BookCamera.enabled = true;

            if (previousRoot != null)
            {
                previousRoot.gameObject.SetActive(false);
            }

            GameIntroRoot.gameObject.SetActive(false);

            UIGameView.Instance.TutorialPanel.ClearPopupsImmediate();

            yield return new WaitForEndOfFrame();

            yield return StartCoroutine(bookController.RenderToBookEndPages());
            yield return StartCoroutine(bookController.NextPage());

            bookController.BookCamera.enabled = false;
            bookController.CleanUp();
        }
        else
        {
            UIGameView.Instance.TutorialPanel.ClearPopupsImmediate();

            HOTween.To(EnvironmentTexture, GameConstants.FadeOutDuration, new TweenParms()
                .Prop("alpha", 0f)
                .Ease(EaseType.EaseInOutCubic));

            yield return StartCoroutine(HOTween.To(GameIntroPanel, GameConstants.FadeOutDuration, new TweenParms()
                .Prop("alpha", 0f)
                .Ease(EaseType.EaseInOutCubic))
                .WaitForCompletion());
        }

        Destroy(GameIntroRoot.gameObject);

        // The game view's StartGame runs as a coroutine on UIGameView itself, so it keeps running
        // after this object and the intro root are destroyed.
        UIGameView.Instance.StartCoroutine(UIGameView.Instance.StartGame(false));

        if (previousVC != null)
        {
            Destroy(previousVC);
        }

        if (previousRoot != null)
        {
            Destroy(previousRoot);
        }

        Destroy(this.gameObject);
    }

    /// <summary>
    /// In background mode this does nothing until UIGameView exists. It then stops this
    /// controller's running intro coroutines so the intro is cut short, and starts the transition.
    /// Without background loading it pushes the "Loading" view.
    /// </summary>
    public void StartGame()
    {
        if (_loadGameInBackground)
        {
            if (UIGameView.Instance != null)
            {
                StopAllCoroutines();

                Analytics.LogScreen(MenuController.GetActualLevelName("GameView"));

                StartCoroutine(AnimateStartGame());
            }
        }
        else
        {
            MenuController.PushViewController("Loading");
        }
    }

    /// <summary>
    /// The villain label is hidden when no quote exists. The hero quote is stored for the first
    /// hero cell even when null.
    /// </summary>
    private void SetQuoteText(string villainTurnTakerIdentifier, string heroTurnTakerIdentifier)
    {
        string quote = GetQuoteText(true, villainTurnTakerIdentifier, heroTurnTakerIdentifier);

        if (quote != null)
        {
            VillainQuoteLabel.text = quote;
        }
        else
        {
            VillainQuoteLabel.gameObject.SetActive(false);
        }

        _heroQuote = GetQuoteText(false, villainTurnTakerIdentifier, heroTurnTakerIdentifier);
    }

    /// <summary>
    /// Each side's character card defaults to the first initial card in its deck, or to the given
    /// villain card, and a promo mapping replaces it with the matching promo card. A villain line
    /// is keyed by the hero's character card identifier and a hero line by the villain's, falling
    /// back to the card's default line. The result is null when the card or both lines are missing.
    /// </summary>
    private string GetQuoteText(bool getVillainText, string villainTurnTakerIdentifier, string heroTurnTakerIdentifier, string villainCharacterCardIdentifier = null)
    {
        var villainDeckDefinition = DeckDefinitionCache.GetDeckDefinition(villainTurnTakerIdentifier);

        if (villainCharacterCardIdentifier == null)
        {
            villainCharacterCardIdentifier = villainDeckDefinition.InitialCardIdentifiers.FirstOrDefault();
        }

        CardDefinition villainCardDefinition = villainDeckDefinition.CardDefinitions
            .Where(c => c.Identifier == villainCharacterCardIdentifier)
            .FirstOrDefault();

        var heroDeckDefinition = DeckDefinitionCache.GetDeckDefinition(heroTurnTakerIdentifier);

        string heroCharacterCardIdentifier = heroDeckDefinition.InitialCardIdentifiers.FirstOrDefault();

        CardDefinition heroCardDefinition = heroDeckDefinition.CardDefinitions
            .Where(c => c.Identifier == heroCharacterCardIdentifier)
            .FirstOrDefault();

        if (_newGameDataContainer.PromoIdentifiers.ContainsKey(villainTurnTakerIdentifier))
        {
            villainCharacterCardIdentifier = _newGameDataContainer.PromoIdentifiers[villainTurnTakerIdentifier];

            villainCardDefinition = villainDeckDefinition.PromoCardDefinitions
                .Where(c => c.PromoIdentifier == villainCharacterCardIdentifier)
                .FirstOrDefault();
        }

        if (_newGameDataContainer.PromoIdentifiers.ContainsKey(heroTurnTakerIdentifier))
        {
            heroCharacterCardIdentifier = _newGameDataContainer.PromoIdentifiers[heroTurnTakerIdentifier];

            heroCardDefinition = heroDeckDefinition.PromoCardDefinitions
                .Where(c => c.PromoIdentifier == heroCharacterCardIdentifier)
                .FirstOrDefault();
        }

        string quote = null;

        if (getVillainText && villainCardDefinition != null)
        {
            if (villainCardDefinition.OpeningLines != null && villainCardDefinition.OpeningLines.ContainsKey(heroCharacterCardIdentifier))
            {
                quote = villainCardDefinition.OpeningLines[heroCharacterCardIdentifier];
            }
            else if (villainCardDefinition.DefaultOpeningLine != null)
            {
                quote = villainCardDefinition.DefaultOpeningLine;
            }
        }
        else if (!getVillainText && heroCardDefinition != null)
        {
            if (heroCardDefinition.OpeningLines != null && heroCardDefinition.OpeningLines.ContainsKey(villainCharacterCardIdentifier))
            {
                quote = heroCardDefinition.OpeningLines[villainCharacterCardIdentifier];
            }
            else if (heroCardDefinition.DefaultOpeningLine != null)
            {
                quote = heroCardDefinition.DefaultOpeningLine;
            }
        }

        return quote;
    }

}
}
