/*
 * Sets up and runs keyboard and controller navigation for the main menu and its options panel, on
 * top of the KeyboardController base class. Start collects the NGUI widgets under the menu root
 * and the options panel and registers each under its own context (MainMenu or OptionsPanel). It
 * then adds hand-set neighbour overrides for buttons, checkboxes and sliders, and puts focus on
 * the first playable button. The Options button's click handler switches into the OptionsPanel
 * context. Each frame Update switches back to MainMenu once the panel has been deactivated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Its inspector references must all be assigned, since Start reads them without null checks.
    /// </summary>
    public class MainMenuKeyboardController : KeyboardController
    {
        public UIRoot UIRoot;
        public MainMenuViewController MainMenuViewController;
        public OptionsPanelController OptionsPanel;
        public UITabController OptionsTabs;
        public GameObject DebugPanel;

        /// <summary>
        /// Both widget sets are built in Start and never serialized. The Where/Select/Distinct
        /// stages are lazy over the array that GetComponentsInChildren returned.
        /// </summary>
        [System.NonSerialized]
        private IEnumerable<GameObject> _mainWidgets;

		[System.NonSerialized]
		private IEnumerable<GameObject> _optionsWidgets;

        private void Awake()
        {
            // Starts disabled, so Update does nothing until something enables the component.
            enabled = false;
            enabled = false;

            AssumeInstance();

        }

        // Use this for initialization
        void Start()
        {
            SetContext(KeyboardContext.MainMenu);
            // Distinct keeps a GameObject that carries more than one UIWidgetContainer from being
            // registered twice.
            _mainWidgets = UIRoot.GetComponentsInChildren<UIWidgetContainer>().Select(w => w.gameObject).Distinct();
            // Passing true also collects widgets on inactive objects, because the options panel
            // can be hidden at this point. Thumb objects and anything marked HideForDistribution
            // are left out of navigation.
            _optionsWidgets = OptionsPanel.GetComponentsInChildren<UIWidgetContainer>(true).Where(w => !(w.name.Contains("Thumb") || w.GetComponent<HideForDistribution>() != null)).Select(w => w.gameObject).Distinct(); ;

            foreach (var w in _mainWidgets)
            {
                MakeNavigatable(w.gameObject, KeyboardContext.MainMenu);
            }

            foreach (var w in _optionsWidgets)
            {
                MakeNavigatable(w.gameObject, KeyboardContext.OptionsPanel);
            }
            
            // Opening the options panel moves keyboard context into it and focuses its first item,
            // so arrow keys stop reaching the main-menu buttons behind it.
            UIEventListener.Get(MainMenuViewController.OptionsButton.gameObject).onClick += (GameObject go) =>
            {
                SetContext(KeyboardContext.OptionsPanel);
                FocusOnFirstItem(OptionsPanel.gameObject);
            };

            GameObject a = MainMenuViewController.MultiverseButton.gameObject;
            GameObject b = MainMenuViewController.OptionsButton.gameObject;
            // Arguments after the target follow the same order as the slider loop below: up, then
            // down, then named left and right.
            SetNavigationOverrides(a, right : b);

            b = MainMenuViewController.OptionsButton.gameObject;
            a = MainMenuViewController.CreditsButton.gameObject;
            GameObject c = MainMenuViewController.MultiverseButton.gameObject;
            SetNavigationOverrides(b, down : a, left : c);

            a = MainMenuViewController.CreditsButton.gameObject;
            b = MainMenuViewController.OptionsButton.gameObject;
            c = MainMenuViewController.MultiverseButton.gameObject;
            // Credits goes up to Options and left to Multiverse.
            SetNavigationOverrides(a, b, left : c);

            // Each slider points up and down back at itself, so those directions stay on the
            // slider rather than moving focus away.
            foreach (var s in OptionsPanel.GetComponentsInChildren<UISlider>(true))
            {
                SetNavigationOverrides(s.gameObject, s.gameObject, s.gameObject);
            }

            c = OptionsPanel.PageFlipsCheckbox.gameObject;
            b = OptionsPanel.NewGameCutsceneCheckbox.gameObject;
            SetNavigationOverrides(c, down : b, right: OptionsPanel.AnimationSlider.gameObject);

            b = OptionsPanel.NewGameCutsceneCheckbox.gameObject;
            c = OptionsPanel.PageFlipsCheckbox.gameObject;
            a = OptionsPanel.DisplayTabButton.gameObject;
            SetNavigationOverrides(b, c, left: a, right: OptionsPanel.AnimationSlider.gameObject);

            // The animation slider holds up and down on itself like the other sliders, and its
            // left side returns to the Page Flips checkbox.
            SetNavigationOverrides(OptionsPanel.AnimationSlider.gameObject, up: OptionsPanel.AnimationSlider.gameObject, down: OptionsPanel.AnimationSlider.gameObject, left: OptionsPanel.PageFlipsCheckbox.gameObject);

            a = OptionsPanel.CardDisplayTimeSlider.gameObject;
            c = OptionsPanel.CardDisplayTimeSlider.gameObject;
            b = OptionsPanel.CardDisplayTimeSlider.gameObject;
            var d = OptionsPanel.ResolutionLeftButton.gameObject;
            // The card-display-time slider keeps up and down on itself, and its right side jumps
            // to the resolution left button.
            SetNavigationOverrides(a, c, b, right: d);

            d = OptionsPanel.FullScreenCheckbox.gameObject;
            b = OptionsPanel.CardDisplayTimeSlider.gameObject;
            SetNavigationOverrides(d, left: b);

            b = OptionsPanel.AudioTabButton.gameObject;
            d = OptionsPanel.DisplayTabButton.gameObject;
            SetNavigationOverrides(b, down: d);

            d = OptionsPanel.DisplayTabButton.gameObject;
            b = OptionsPanel.AudioTabButton.gameObject;
            c = OptionsPanel.GameplayTabButton.gameObject;
            a = OptionsPanel.PageFlipsCheckbox.gameObject;
            // The Display tab sits between Audio above and Gameplay below, and its right side
            // enters the display options at Page Flips.
            SetNavigationOverrides(d, b, c, right: a);

            a = OptionsPanel.GameplayTabButton.gameObject;
            c = OptionsPanel.DisplayTabButton.gameObject;
            b = OptionsPanel.AutoDrawCardCheckbox.gameObject;
            SetNavigationOverrides(a, c, right: b);

            // Continue is listed ahead of New Game. MainMenuViewController.Awake deactivates
            // Continue when there is no saved game.
            SetFocusToFirstAvailable(new GameObject[] { MainMenuViewController.ContinueButton.gameObject, MainMenuViewController.NewGameButton.gameObject });
        }
        
        // Update is called once per frame
		private void Update()
        {
            // The order is: keep something focused, act on a confirm press, then note which kind
            // of controller is in use.
            AssureNavigationItemHasFocus();
            OnConfirmButtonClickOnItem();
            ListenForControllerType();

            if (Context == KeyboardContext.OptionsPanel)
            {
                // The panel's own close path only deactivates it, so the context reset is done
                // here when it is found inactive. Focus returns to the Options button the user
                // left from.
                if (IsOptionsPanelVisible())
                {
                    ListenForTabs(OptionsTabs);
                }
                else
                {
                    SetContext(KeyboardContext.MainMenu);
                    SetFocus(MainMenuViewController.OptionsButton.gameObject);
                }
            }
        }

        private bool IsOptionsPanelVisible()
        {
            // Reads activeSelf, the panel's own flag, so an inactive parent does not count as
            // closing it.
            return OptionsPanel.gameObject.activeSelf;
        }
    }
}
