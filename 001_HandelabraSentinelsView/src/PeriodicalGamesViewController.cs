/*
 * Screen for browsing periodicals and launching their scenarios. Start shows the latest
 * periodical, if one is known, while an async fetch runs; the fetch callback shows the latest only
 * if nothing is displayed yet. DisplayPeriodical is the hub: it sets the award view, fills the
 * shared NewGameDataContainer and rebuilds the hero and team villain grids. It then calls
 * UpdateButtons and UpdateDetails, which read _displayedPeriodical, the collection panel's state
 * and _showingOnlineAward. A collection panel lists every periodical and returns to the single
 * view when one is clicked.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Holoville.HOTween;

namespace Handelabra.Sentinels.View
{
  public class PeriodicalGamesViewController : MonoBehaviour
  {
    [NonSerialized]
    private Periodical _displayedPeriodical;

    public AudioListener Listener;
    public GameObject HeroCellPrefab;
    public UIGrid HeroGrid;
    public PeriodicalView SelectedPeriodicalView;
    public UIButton NewerButton;
    public UIButton OlderButton;
    public UIButton PlayLocalButton;
    public UIButton PlayOnlineQuickButton;
    public UIButton PlayOnlineCustomButton;
    public UIButton GetExpansionsButton;
    public UIButton ToggleAwardDisplayButton;
    public UIPanel LoadingPanel;
    public UIWidget[] NonFadeWidgets;
    public Transform ComicTransform;

    public UIPanel CollectionPanel;
    public UIGrid CollectionGrid;
    public UIScrollView CollectionScrollView;
    public GameObject SmallPeriodicalPrefab;
    public UIButton CollectionTypeButton;
    public UIButton DescriptionButton;
    public UILabel DescriptionButtonLabel;
    public GameObject PeriodicalDescriptionBox;
    public UIButton InfoButton;

    public GameObject TeamVillainCellPrefab;
    public UIGrid TeamVillainGrid;

    [NonSerialized]
    private bool _showingOnlineAward = false;
    [NonSerialized]
    private bool _populatedCollection = false;
    [NonSerialized]
    private bool _showingDescription = false;

    #region Mono

    void Start()
    {
      SelectedPeriodicalView.gameObject.SetActive(false);

      // Without Parse initialised nothing is fetched or shown, and the periodical view stays
      // hidden.
      if (ParseManager.Initialized)
      {
        LoadingPanel.gameObject.SetActive(true);
        ScenarioManager.FetchAllPeriodicalsAsync(OnPeriodicalQueryResults);
        DisplayLatestPeriodical();
      }
    }

    void Update()
    {
    }

    #endregion

    /// <summary>
    /// Advances the award one step and wraps from Mint back to None. It resets the attempt count
    /// and undo flag, saves, then redraws.
    /// </summary>
    void DebugToggleAward (bool multiplayer)
    {
      ScenarioManager.PeriodicalAward currentAward = ScenarioManager.GetAwardForPeriodical(_displayedPeriodical.ObjectId, multiplayer);
      ScenarioManager.PeriodicalAward nextAward;
      if (currentAward == ScenarioManager.PeriodicalAward.Mint) {
        nextAward = ScenarioManager.PeriodicalAward.None;
      } else {
        nextAward = currentAward + 1;
      }
      ScenarioManager.SetAwardForPeriodical(_displayedPeriodical.ObjectId, nextAward, multiplayer);
      ScenarioManager.SetNumberOfAttemptsForPeriodical(_displayedPeriodical.ObjectId, 0, multiplayer);
      ScenarioManager.SetUsedUndoForPeriodical(_displayedPeriodical.ObjectId, false, multiplayer);
      ScenarioManager.AwardRecords.Save();
      DisplayPeriodical(_displayedPeriodical);
    }

    public void PlayLocal()
    {
      Analytics.LogPeriodicalGamesPlayLocal(_displayedPeriodical);

      // Any multiplayer session is ended before a local game starts.
      MultiplayerManager.DisconnectAndDestroy();

      // The container holding the chosen scenario must outlive the scene change to the game.
      DontDestroyOnLoad(NewGameDataContainer.Instance);

      if (PlayerPrefsX.GetBool(GameConstants.ShowGameIntroKey, GameConstants.ShowGameIntroDefaultValue))
      {
        StartCoroutine(AnimatePlayLocal());
      }
      else
      {
        MenuController.PushViewController("Loading");
      }
    }

    private IEnumerator AnimatePlayLocal()
    {
      PlayLocalButton.isEnabled = false;

      var widgets = FindObjectsOfType<UIWidget>();
      // Every widget in the scene except NonFadeWidgets fades to zero alpha.
      var fadableWidgets = widgets.Except(NonFadeWidgets);
      foreach (var widget in fadableWidgets)
      {
        var tweenParms = new TweenParms().Prop("alpha", 0f).Ease(EaseType.EaseInOutCubic);
        HOTween.To(widget, GameConstants.FadeOutDuration, tweenParms);
      }

      // The intro is pushed only after the fade has had its full duration.
      yield return new WaitForSeconds(GameConstants.FadeOutDuration);

      MenuController.PushViewControllerAdditive("GameIntro");
      // The intro scene is loaded on top of this one, so this scene's listener is turned off.
      Listener.enabled = false;
    }

    public void PlayOnlineQuick()
    {
      Analytics.LogPeriodicalGamesPlayOnlineQuick(_displayedPeriodical);

      // The periodical id is stored under the quick-play key for the multiplayer menu to read; the
      // custom game below uses its own key.
      PlayerPrefsX.SetString(GameConstants.MultiplayerQuickPlayPeriodicalIDKey, _displayedPeriodical.ObjectId);
      MenuController.PushViewController("MultiplayerMenu");
    }

    public void PlayOnlineCustom()
    {
      Analytics.LogPeriodicalGamesPlayOnlineCustom(_displayedPeriodical);

      PlayerPrefsX.SetString(GameConstants.MultiplayerCustomGamePeriodicalIDKey, _displayedPeriodical.ObjectId);
      MenuController.PushViewController("MultiplayerMenu");
    }

    public void ShowNewer()
    {
      // The ordered list puts newer periodicals at lower indices, which matches UpdateButtons
      // hiding NewerButton at index 0.
      ShowAdjacent(-1);
    }

    public void ShowOlder()
    {
      ShowAdjacent(1);
    }

    public void ShowDLCStore()
    {
      MenuController.PushViewController("DLCStore");
    }

    public void ToggleAwardDisplay()
    {
      // The button stays disabled until the flip coroutine finishes, so a second press cannot
      // start an overlapping flip.
      ToggleAwardDisplayButton.isEnabled = false;
      StartCoroutine(AnimateToggleAwardDisplay());
    }

    private IEnumerator AnimateToggleAwardDisplay()
    {
      // Each half turn takes 80% of the card appear duration, so the whole flip takes 1.6 times
      // that duration.
      var rotateHalfDuration = GameConstants.CardDrawFullCardAppearDuration * 0.8f;
      var halfRotation = Quaternion.AngleAxis(90, Vector3.up);

      // The first half turns the comic 90 degrees to edge-on. The award view is swapped and
      // redrawn between the two halves, then the comic turns back to 0.
      yield return StartCoroutine(HOTween.To(ComicTransform, rotateHalfDuration, new TweenParms().Prop("localRotation", halfRotation).Ease(EaseType.EaseInCubic)).WaitForCompletion());
      ComicTransform.localRotation = Quaternion.identity;
      _showingOnlineAward = !_showingOnlineAward;
      DisplayPeriodical(_displayedPeriodical);
      // The comic is put back at the edge-on angle after the redraw so the second half turns from
      // there.
      ComicTransform.localRotation = halfRotation;
      yield return new WaitForEndOfFrame();
      yield return new WaitForSeconds(0.1f);
      yield return StartCoroutine(HOTween.To(ComicTransform, rotateHalfDuration, new TweenParms().Prop("localRotation", Quaternion.AngleAxis(0f, Vector3.up)).Ease(EaseType.EaseOutCubic)).WaitForCompletion());

      ToggleAwardDisplayButton.isEnabled = true;
    }

    private void ShowAdjacent(int offset)
    {
      var index = ScenarioManager.FindIndexOfPeriodical(_displayedPeriodical.ObjectId);
      if (index.HasValue)
      {
        // The neighbour is looked up by the current index plus the offset; the navigation buttons
        // are only shown where a neighbour exists.
        var periodical = ScenarioManager.OrderedPeriodicals.ElementAt(index.Value + offset);
        DisplayPeriodical(periodical);

        UpdateButtons();
      }
    }

    private void UpdateButtons ()
    {
      bool canShowNewer = false;
      bool canShowOlder = false;
      bool canPlayOnline = false;
      bool needsDLC = false;
      // While the collection is open, or before any periodical is shown, every button here is
      // hidden.
      if (!CollectionPanel.gameObject.activeSelf && _displayedPeriodical != null)
      {
        if (ScenarioManager.OrderedPeriodicals != null)
        {
          var index = ScenarioManager.FindIndexOfPeriodical(_displayedPeriodical.ObjectId);
          if (index.HasValue)
          {
            // At index 0 there is nothing newer; at the last index there is nothing older.
            canShowNewer = index <= 0 ? false : true;
            canShowOlder = index >= ScenarioManager.OrderedPeriodicals.Count() - 1 ? false : true;
          }
        }

        // Play buttons show only when the scenario's required DLC is owned; otherwise only the
        // expansions button shows.
        bool hasPlayableScenario = _displayedPeriodical.Scenario.HasRequiredDLC();
        canPlayOnline = hasPlayableScenario;
        needsDLC = !hasPlayableScenario;
      }

      if (NewerButton != null)
      {
        NewerButton.gameObject.SetActive(canShowNewer);
      }

      if (OlderButton != null)
      {
        OlderButton.gameObject.SetActive(canShowOlder);
      }

      PlayLocalButton.gameObject.SetActive(canPlayOnline);
      PlayOnlineQuickButton.gameObject.SetActive(canPlayOnline);
      PlayOnlineCustomButton.gameObject.SetActive(canPlayOnline);
      GetExpansionsButton.gameObject.SetActive(needsDLC);
    }

    private void DisplayLatestPeriodical()
    {
      if (ScenarioManager.LatestPeriodical != null)
      {
        DisplayPeriodical(ScenarioManager.LatestPeriodical);
      }

      UpdateButtons();
    }

    private void DisplayPeriodical(Periodical periodical)
    {
      // Any successful display ends the loading state.
      LoadingPanel.gameObject.SetActive(false);

      _displayedPeriodical = periodical;
      ComicTransform.gameObject.SetActive(true);
      SelectedPeriodicalView.gameObject.SetActive(true);

      // Toggle between self and team award triggers the flip effect
      var fullAward = ScenarioManager.GetAwardForPeriodical(periodical.ObjectId, false);
      var pairedAward = ScenarioManager.GetAwardForPeriodical(periodical.ObjectId, true);
      bool isSelfAwarded = fullAward != ScenarioManager.PeriodicalAward.None;
      bool isPairedAwarded = pairedAward != ScenarioManager.PeriodicalAward.None;
      ToggleAwardDisplayButton.gameObject.SetActive(isSelfAwarded && isPairedAwarded);
      // Chooses the view from the awards held. With only the paired award it shows online; with
      // only the self award it shows single-player. With both it keeps the current choice, which
      // the toggle button then flips. With neither it shows single-player.
      _showingOnlineAward = isPairedAwarded && (_showingOnlineAward || !isSelfAwarded);

      SelectedPeriodicalView.ConfigureWithPeriodical(periodical, _showingOnlineAward);

      var scenario = periodical.Scenario;
      var container = NewGameDataContainer.Instance;
      // The container is created on first use and then reused, so it always reflects the last
      // displayed periodical.
      if (container == null)
      {
        container = NewGameDataContainer.CreateInstance();
      }
      container.ConfigureWithScenario(scenario);
      container.PeriodicalObjectID = periodical.ObjectId;

      // The first child is taken each pass until none remain; this relies on NGUITools.Destroy
      // detaching the child at once, or the loop would never end.
      while (HeroGrid.transform.childCount > 0)
      {
        var child = HeroGrid.transform.GetChild(0);
        NGUITools.Destroy(child);
      }
      while (TeamVillainGrid.transform.childCount > 0)
      {
        var child = TeamVillainGrid.transform.GetChild(0);
        NGUITools.Destroy(child);
      }

      foreach (var identifier in container.HeroIdentifiers)
      {
        string promo = null;
        if (container.PromoIdentifiers.ContainsKey(identifier))
        {
          promo = container.PromoIdentifiers[identifier];
        }

        var heroCell = NGUITools.AddChild(HeroGrid.gameObject, HeroCellPrefab);
        heroCell.SetActive(true);
        var cellController = heroCell.GetComponent<PeriodicalHeroCell>();
        cellController.ConfigureWithHero(identifier, promo);
      }

      // The first villain identifier gets no cell; only the rest appear in the team villain grid.
      foreach (var identifier in container.VillainIdentifiers.Skip(1))
      {
        var cell = NGUITools.AddChild(TeamVillainGrid.gameObject, TeamVillainCellPrefab);
        cell.SetActive(true);
        var cellController = cell.GetComponent<PeriodicalTeamVillainCell>();
        cellController.Configure(identifier);
      }

      // The grids lay out their new children on their next update.
      HeroGrid.repositionNow = true;
      TeamVillainGrid.repositionNow = true;

      UpdateButtons();
      UpdateDetails();
    }

    /// <summary>
    /// The periodicals argument is unused; the list is read back through ScenarioManager in
    /// UpdateButtons and DisplayLatestPeriodical.
    /// </summary>
    private void OnPeriodicalQueryResults(IEnumerable<Periodical> periodicals)
    {
      if (_displayedPeriodical == null)
      {
        DisplayLatestPeriodical();
      }
      UpdateButtons();
    }

    public void ToggleShowCollection()
    {
      bool showCollection = !CollectionPanel.gameObject.activeSelf;

      // Panel visibility is set before UpdateButtons, which checks activeSelf to hide navigation
      // while the collection is open.
      CollectionPanel.gameObject.SetActive(showCollection);
      SelectedPeriodicalView.gameObject.SetActive(!showCollection);
      if (showCollection)
      {
        UpdateCollectionTypeButton();
        PopulateCollection();
      }

      UpdateButtons();
      if (GameConstants.IsPortrait)
      {
        DescriptionButton.gameObject.SetActive(!showCollection);
        InfoButton.gameObject.SetActive(!showCollection);
        UpdateDetails();
        // In portrait mode the description box is closed while the collection is shown.
        if (showCollection) { PeriodicalDescriptionBox.gameObject.SetActive(false); }
      }
    }

    private void PopulateCollection()
    {
      if (!_populatedCollection)
      {
        foreach (var periodical in ScenarioManager.OrderedPeriodicals)
        {
          var cell = NGUITools.AddChild(CollectionGrid.gameObject, SmallPeriodicalPrefab);
          cell.name = "PeriodicalView - " + periodical.Title;

          var view = cell.GetComponent<PeriodicalView>();
          view.ConfigureWithPeriodical(periodical, _showingOnlineAward);

          NGUITools.AddWidgetCollider(cell);
          var button = cell.AddComponent<UIButton>();
          button.tweenTarget = view.SmallEnvironmentSprite.gameObject;
          button.hover = new Color(0.8f, 0.8f, 0.8f);
          button.pressed = new Color(0.6f, 0.6f, 0.6f);

          // The clicked cell's view is passed as CollectionClicked's argument through the
          // delegate's first parameter.
          var eventDelegate = new EventDelegate(this, "CollectionClicked");
          button.onClick.Add(eventDelegate);
          eventDelegate.parameters[0].obj = view;

          var dragScrollView = cell.AddComponent<UIDragScrollView>();
          dragScrollView.scrollView = CollectionScrollView;
        }
        // Reposition is called directly so the grid lays out the new cells now, not on a later
        // frame.
        CollectionGrid.Reposition();

        _populatedCollection = true;
      }
      else
      {
        // Existing cells are only reconfigured so they follow the current award mode.
        foreach (var child in CollectionGrid.GetChildList())
        {
          var view = child.GetComponent<PeriodicalView>();
          view.ConfigureWithPeriodical(view.Periodical, _showingOnlineAward);
        }
      }
    }

    private void UpdateCollectionTypeButton()
    {
      CollectionTypeButton.normalSprite = _showingOnlineAward ? "MultiplayerGame" : "SinglePlayerGame";
    }

    public void CollectionClicked(PeriodicalView view)
    {
      // The collection is open when a cell is clicked, so this closes it before showing the chosen
      // periodical.
      ToggleShowCollection();
      DisplayPeriodical(view.Periodical);
    }

    public void ToggleCollectionType()
    {
      // Unlike the cover flip, this changes only the collection cells and the button icon; the
      // single view picks up the new mode the next time it is drawn.
      _showingOnlineAward = !_showingOnlineAward;
      UpdateCollectionTypeButton();
      PopulateCollection();
    }

    public void ToggleDetails()
    {
      _showingDescription = !_showingDescription;
      UpdateDetails();
    }

    private void UpdateDetails()
    {
      // Screens without a description box skip this; the box hides the comic and disables the
      // award flip while shown.
      if (PeriodicalDescriptionBox != null)
      {
        PeriodicalDescriptionBox.gameObject.SetActive(_showingDescription);
        if (ComicTransform != null) { ComicTransform.gameObject.SetActive(!_showingDescription); }
        ToggleAwardDisplayButton.isEnabled = !_showingDescription;
        if (DescriptionButtonLabel != null) { DescriptionButtonLabel.text = _showingDescription ? "View Cover" : "View Details"; }
      }
    }
  }
}
