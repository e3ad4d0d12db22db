#define DEBUG_CODE

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// This is an abstract class for dealing with the keyboard and/or game controller.
    /// Every input listner you want to use will have to inherit from this class and implement the methods.
    /// Only the highest level input controller can have its enabled set to true, lower level ones must have it set to false.
    /// </summary>
    public abstract class KeyboardController : MonoBehaviour
    {
        /// <summary>
        /// Set by SetFocus and cleared by SetToNoFocus. It can differ from UICamera.selectedObject
        /// when NGUI selection changes some other way, which AssureNavigationItemHasFocus checks
        /// for.
        /// </summary>
        public GameObject GameObjectWithKeyboardFocus
        {
            get;
            protected set;
        }

        /// <summary>
        /// Set by ListenForControllerType. StealFocusOnHover only moves focus while this is Mouse.
        /// </summary>
        public ControllerType MostRecentlyUsedControllerType
        {
            get;
            protected set;
        }

        /// <summary>
        /// Update works out Context and Subcontext again on every key press. The deepest active
        /// switcher decides them, and without one they fall back to DefaultContext with an empty
        /// Subcontext.
        /// </summary>
        public KeyboardContext DefaultContext;
        public KeyboardContext Context;
        public string Subcontext;

        /// <summary>
        /// Gets one entry on every accepted SetFocus, including null when nothing had focus before.
        /// Nothing here removes entries.
        /// </summary>
        public List<GameObject> NavigationHistory = new List<GameObject>();
        /// <summary>
        /// Update skips context switching when this is null, but AddKeyboardContextSwitcher and
        /// RemoveKeyboardContextSwitcher need it assigned.
        /// </summary>
        public List<KeyboardContextSwitcher> KeyboardContextSwitchers;
        /// <summary>
        /// Add and remove do nothing while this is null, but UpdateKeyboardHints needs it to be
        /// non-null.
        /// </summary>
        public List<UICustomKeyBinding> CustomKeyBindings;

        public InputCode ToggleKeyboardHintPolicyOverrideButton = InputCode.ToggleKeyboardHintPolicyOverride;
        /// <summary>
        /// When set, this replaces the game-wide policy in ShouldShowKeyboardHint. The override
        /// button switches it between null and ShowAlways.
        /// </summary>
        public int? OverrideKeyboardHintPolicy;

        /// <summary>
        /// Remembers, for each tab view root, the last item focused inside that tab.
        /// </summary>
        [NonSerialized]
        private Dictionary<GameObject, GameObject> PreviouslySelectedItemForTab = new Dictionary<GameObject, GameObject>();

        private static KeyboardController _instance;
        
        public static KeyboardController Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Only clears the static reference when it points at this object, so destroying some other
        /// controller keeps the live one.
        /// </summary>
        private void OnDestroy() {
            if(_instance == this) {
                _instance = null;
            }
        }

        /// <summary>
        /// Only the highest level input controller can have its enabled set to true, lower level ones must have it set to false.
        /// </summary>
        protected void AssumeInstance() {
            // The controller that assumes the instance is the highest-level one: it is enabled and
            // the one before it disabled.
            if(_instance != null) {
                _instance.enabled = false;
            }
            _instance = this;
            enabled = true;
        }

        private void Awake() {
            AssumeInstance();
        }
        private void Update()
        {
            // Context switching and the hint toggle only react in frames with a new key press, and
            // never while custom key bindings are globally disabled.
            if (Input.anyKeyDown && UICustomKeyBinding.GlobalEnabled)
            {
                //This loop checks whether the context needs to be switched
                if (KeyboardContextSwitchers != null)
                {
                    bool contextSelected = false;
                    // The deepest switcher wins: switchers are tried in descending Depth, and the
                    // first active one decides the context.
                    var switchers = KeyboardContextSwitchers.OrderByDescending(s => s.Depth);


                    for (int i = 0; i < switchers.Count() && !contextSelected; i++)
                    {
                        var switcher = switchers.ElementAt(i);

                        if (switcher.IsActiveContext())
                        {
                            if (switcher.Context != Context || switcher.Subcontext != Subcontext)
                            {
                                SetContext(switcher.Context, switcher.Subcontext);
                            }
                            contextSelected = true;
                        }
                    }

                    if (!contextSelected)
                    {
                        // With no active switcher, the controller goes back to DefaultContext and
                        // an empty Subcontext.
                        if (Context != DefaultContext || Subcontext != String.Empty)
                        {
                            SetContext(DefaultContext, String.Empty);
                        }
                    }
                }

                if (Input.GetButtonDown(ToggleKeyboardHintPolicyOverrideButton.ToString()))
                {
                    // The button switches between the normal policy (null) and forcing ShowAlways,
                    // then refreshes every registered hint.
                    if (OverrideKeyboardHintPolicy.HasValue)
                    {
                        OverrideKeyboardHintPolicy = null;
                    }
                    else
                    {
                        OverrideKeyboardHintPolicy = (int)KeyboardHintPolicy.ShowAlways;
                    }

                    UpdateKeyboardHints();
                }
            }
        }

        /// <summary>
        /// Sets which game object should receive the input from the keyboard. It notifies the event that the focus has moved from the currently focused
        /// game object to the target one. Normally, the controller tries to keep the object visible, so it checks whether the object is visible and whether
        /// it has a UICustomKeyNavigation component attached. An object only needs to have a UICustomKeyNavigation component in order to receive input
        /// from the keyboard (depending on the implementation of the subclass, of course).
        /// </summary>
        /// <param name="gameObject">The game object to set focus to.</param>
        /// <param name="caller">Whichever object called SetFocus.</param>
        /// <param name="direction">The way the focus should be propagated in.</param>
        public virtual void SetFocus(GameObject gameObject, MonoBehaviour caller, KeyCode direction = KeyCode.None)
        {
            if (gameObject != null)
            {
                var nav = gameObject.GetComponent<UICustomKeyNavigation>();
                // Only items in the active context take focus; for others, the focus and history
                // stay as they are.
                if (nav != null && nav.Context == Context)
                {                   
                    // The previous focus is recorded, even when it is null, before its hover and
                    // select state are cleared.
                    NavigationHistory.Add(GameObjectWithKeyboardFocus);
                    RemoveFocusFromCurrentItem();                   

                    //set key focus to the camera
                    UICamera.currentScheme = UICamera.ControlScheme.Controller;
                    UICamera.selectedObject = gameObject;

                    //Here we notify the mouse events of selection and hovering being true. Otherwise the object's hover color
                    //would never change
                    UICamera.Notify(gameObject, "OnSelect", true);
                    UICamera.Notify(gameObject, "OnHover", true);
                    GameObjectWithKeyboardFocus = gameObject;
                }

                // Centering only runs when an item moved focus by direction. Direct calls such as
                // SetFocus(go) pass the controller as caller and never center.
                if(nav != null && nav.CenterIfNeeded && caller is UICustomKeyNavigation)
                {
                    UIScrollView scroller = gameObject.GetComponentInParent<UIScrollView>();
                    if (scroller != null)
                    {
                        UITable table = scroller.gameObject.GetComponentInChildren<UITable>();
                        UIGrid grid = scroller.gameObject.GetComponentInChildren<UIGrid>();
                        if (grid != null || table != null)
                        {
                            // This reads GameObjectWithKeyboardFocus rather than gameObject, so it
                            // acts on whatever focus the block above left.
                            CenterOnFocusedItemIfNeeded(scroller, grid, table, direction);
                        }
                    }
                }
            }
            
        }

        private void RemoveFocusFromCurrentItem()
        {
            //UnNotify here to remove the glowing effect when changing game objects             
            UICamera.Notify(GameObjectWithKeyboardFocus, "OnHover", false);
            UICamera.Notify(GameObjectWithKeyboardFocus, "OnSelect", false);
            // Also puts the sprite back to the button's default color directly, on top of the
            // hover and select events.
            MakeCorrectColor(GameObjectWithKeyboardFocus, true, false);
        }

        /// <summary>
        /// Sets the first child sprite of the given object to the button's default or hover
        /// color, with hover winning when both flags are set. Disabled buttons, and objects without
        /// both a sprite and a button, are left alone.
        /// </summary>
        private void MakeCorrectColor(GameObject go, bool defaultColor, bool hoverColor)
        {
            if (go != null)
            {
                UISprite sprite = go.GetComponentInChildren<UISprite>();
                UIButton button = go.GetComponentInChildren<UIButton>();

                if (sprite != null && button != null && button.state != UIButtonColor.State.Disabled)
                {
                    if (defaultColor || hoverColor)
                    {
                        var toColor = button.defaultColor;

                        if (hoverColor)
                        {
                            toColor = button.hover;
                        }

                        TweenColor tweenColor = go.GetComponentInChildren<TweenColor>();
                        // A running color tween toward another color would overwrite the direct
                        // assignment below, so it is stopped first.
                        if (tweenColor != null && tweenColor.enabled && tweenColor.to != toColor)
                        {
                            tweenColor.enabled = false;
                        }

                        sprite.color = toColor;
                    }
                }
            }
        }

        private void StealFocusOnHover(GameObject go, bool hover)
        {
            // Hover only moves focus while the mouse was the last input used, so a pointer resting
            // over an item does not take focus from the keyboard.
            if(MostRecentlyUsedControllerType == ControllerType.Mouse && hover)
            {
                SetFocus(go);
            }
        }

        /// <summary>
        /// If the standard traversal method between game objects is not enough then you can set special cases here.
        /// For example, if when you hit right in object A the focus should instead go to object B instead of C, then you would
        /// bring up the UICustomKeyNavigation component for A and here use SetNavigationOverrides(A, right: B).
        /// </summary>
        /// <param name="go">The object whose navigation you want to override.</param>
        /// <param name="up">Optional, if the focus should go somewhere else when pressing up.</param>
        /// <param name="down">Optional, if the focus should go somewhere else when pressing down.</param>
        /// <param name="left">Optional, if the focus should go somewhere else when pressing left.</param>
        /// <param name="right">Optional, if the focus should go somewhere else when pressing right.</param>
        public void SetNavigationOverrides(GameObject go, GameObject up = null, GameObject down = null, GameObject left = null, GameObject right = null)
        {
            // All four directions are overwritten, so any direction left out is reset to null
            // rather than kept.
            var nav = go.GetComponent<UICustomKeyNavigation>();
            if (nav != null)
            {
                nav.onLeft = left;
                nav.onRight = right;
                nav.onUp = up;
                nav.onDown = down;
            }
        }

        /// <summary>
        /// Duplicated method from SetFocus. This one does not notify the navigation object about a caller.
        /// </summary>
        protected void SetFocus(GameObject go) {
            // Passing this as caller means the item is never centered, because centering needs a
            // UICustomKeyNavigation caller.
            SetFocus(go,this);
        }

        /// <summary>
        /// Receives an array of game objects. The focus will be set to the first one that's active, if any active is available.
        /// </summary>
        /// <returns>The game object that got the 
        /// focus set to, if any, otherwise returns null.</returns>
        public GameObject SetFocusToFirstAvailable(GameObject[] gameObjects) {
            // activeSelf ignores inactive parents, so an item under a hidden parent can still be
            // chosen.
            foreach (var go in gameObjects) {
                if (go.activeSelf) {
                    SetFocus(go);
                    return go;
                }
            }

            return null;
        }

        /// <summary>
        /// Leaving out subcontext stores null. Update treats null as different from String.Empty
        /// and resets it on the next key press when no switcher is active.
        /// </summary>
        public void SetContext(KeyboardContext context, string subcontext = null)
        {
            Context = context;
            Subcontext = subcontext;
        }
        public void FocusOnFirstItem(GameObject go)
        {
            // Inactive children are included, so the first component found may be on an inactive
            // object. SetFocus still rejects it if its Context differs.
            var nav = go.GetComponentsInChildren<UICustomKeyNavigation>(true).FirstOrDefault();
            if (nav != null)
            {
                SetFocus(nav.gameObject);
            }
        }

        /// <summary>
        /// Unlike SetFocus, this sends no OnHover or OnSelect false to the old item and adds
        /// nothing to NavigationHistory.
        /// </summary>
        public void SetToNoFocus()
        {
            UICamera.selectedObject = null;
            GameObjectWithKeyboardFocus = null;
        }

        protected void AssureNavigationItemHasFocus()
        {
            if(Input.anyKeyDown)
            {
                // When NGUI selection moved to something that is not navigable, the key press is
                // passed to the last focused item and keyboard focus is applied again.
                if(GameObjectWithKeyboardFocus != UICamera.selectedObject)
                {
                    var newNav = UICamera.selectedObject != null ? UICamera.selectedObject.GetComponent<UICustomKeyNavigation>() : null;
                    var oldNav = GameObjectWithKeyboardFocus != null ? GameObjectWithKeyboardFocus.GetComponent<UICustomKeyNavigation>(): null;

                    if(newNav == null && oldNav != null)
                    {
                        oldNav.OnKey();
                        SetFocus(GameObjectWithKeyboardFocus);
                    }
                }
            }
        }

        protected void AssureNotSelected(IEnumerable<GameObject> gos)
        {
            foreach (var go in gos)
            {
                MakeCorrectColor(go, true, false);
            }
        }

        protected void AssureFocusedItemIsCorrectColor()
        {
            MakeCorrectColor(GameObjectWithKeyboardFocus, false, true);            
        }

        protected void OnConfirmButtonClickOnItem()
        {
            // Only a UIButton on the focused object itself, not on a child, gets the synthetic
            // OnClick.
            if(Input.GetButtonDown(InputCode.Confirm.ToString()) && GameObjectWithKeyboardFocus != null)
            {
                UIButton collider = GameObjectWithKeyboardFocus.GetComponent<UIButton>();
                if (collider != null)
                {
                    UICamera.Notify(GameObjectWithKeyboardFocus, "OnClick", null);
                }
            }
        }

        protected void CenterOnFocusedItemIfNeeded(UIScrollView scroller, UIGrid grid, UITable table, KeyCode direction)
        {
            // Needs a UICenterOnChild on the focused item, which MakeNavigatable adds when
            // centerIfNeeded is set.
            UICenterOnChild center = GameObjectWithKeyboardFocus.GetComponent<UICenterOnChild>();
            if (scroller != null && center != null)
            {
                if (grid != null || table != null)
                {
                    List<Transform> cardTransforms = null;

                    // When both a grid and a table are present, the grid's children are used.
                    if (grid != null)
                    {
                        cardTransforms = grid.GetChildList();
                    }
                    else if (table != null)
                    {
                        cardTransforms = table.GetChildList();
                    }

                    if (cardTransforms != null)
                    {
                        var first = cardTransforms.FirstOrDefault();
                        var last = cardTransforms.LastOrDefault();

                        if (first != null && last != null)
                        {
                            // Positions are in world space. Off screen means y outside -1..1
                            // vertically, or outside plus or minus width/height horizontally
                            // (about 1.78 at 1920x1080).
                            float focusX = GameObjectWithKeyboardFocus.transform.position.x;
                            float focusY = GameObjectWithKeyboardFocus.transform.position.y;

                            //Checks to see if the object is offscreen in the four cardinal directions
                            var bottomRightCondition = GameObjectWithKeyboardFocus != last && focusX > 0 && IsOffscreenHorizontally(last.gameObject) && direction == KeyCode.RightArrow;
                            var bottomLeftCondition = GameObjectWithKeyboardFocus != first && focusX < 0 && IsOffscreenHorizontally(first.gameObject) && direction == KeyCode.LeftArrow;
                            var topRightCondition = GameObjectWithKeyboardFocus != last && focusY < 0 && IsOffscreenVertically(last.gameObject) && direction == KeyCode.DownArrow;
                            var topLeftCondition = GameObjectWithKeyboardFocus != first && focusY > 0 && IsOffscreenVertically(first.gameObject) && direction == KeyCode.UpArrow;

                            // Centering only triggers when the key points toward an edge, focus is
                            // past centre on that side, and the end item on that side is off
                            // screen.
                            if (bottomRightCondition || bottomLeftCondition || topLeftCondition || topRightCondition)
                            {
                                // The handler is attached once and disables the component after
                                // each centering, so centering only happens again when it is
                                // re-enabled here.
                                if(center.onCenter == null)
                                {
                                    center.onCenter += delegate (GameObject item)
                                    {
                                        center.enabled = false;
                                    };
                                }                                

                                center.enabled = true;
                            }

                        }
                    }
                }
            }
        }

        protected void MakeNavigatable(GameObject go, KeyboardContext context, bool centerIfNeeded = false, bool stealFocusOnHover = false, UICustomKeyNavigation.NavigatorFocusRequestHandler overrideHandler = null, UIEventListener.BoolDelegate onFocus = null)
        {
            // Each call adds a new component, so calling this twice on one object gives it two
            // navigation components.
            var nav = go.AddComponent<UICustomKeyNavigation>();
            if(overrideHandler != null)
            {
                nav.OnNavigatorFocusRequest += overrideHandler;
            }
            else
            {
                // Without an override handler, navigation requests go straight to SetFocus.
                nav.OnNavigatorFocusRequest += SetFocus;
            }

            if(onFocus != null)
            {
                UIEventListener.Get(go).onSelect += onFocus;
            }
            if(stealFocusOnHover)
            {
                UIEventListener.Get(go).onHover += StealFocusOnHover;
            }

            nav.Context = context;

            // The centering component starts disabled. CenterOnFocusedItemIfNeeded only enables it
            // when focus nears an edge.
            if(centerIfNeeded)
            {
                nav.CenterIfNeeded = centerIfNeeded;
                UICenterOnChild center = nav.gameObject.AddComponent<UICenterOnChild>();
                center.enabled = false;
            }
        }

        /// <summary>
        /// Checks the first navigation component and the first key binding in the hierarchy; either
        /// one matching the context is enough.
        /// </summary>
        protected bool IsInContext(GameObject go, KeyboardContext context)
        {
            var nav = go.GetComponentInChildren<UICustomKeyNavigation>();
            if(nav != null && nav.Context == context)
            {
                return true;
            }

            var kb = go.GetComponentInChildren<UICustomKeyBinding>();
            if(kb != null && kb.IsInContext(context))
            {
                return true;
            }

            return false;
        }

        public void ListenForTabs(UITabController tabController)
        {
            // Focus is stored before the tab changes and restored afterwards, so each tab comes
            // back to the item last focused in it.
            if (Input.GetButtonDown(InputCode.NextTab.ToString()))
            {
                StoreTabSelectedItem(tabController);
                tabController.SelectNextTab();
                LoadTabSelectedItem(tabController);
            }
            if (Input.GetButtonDown(InputCode.PreviousTab.ToString()))
            {
                StoreTabSelectedItem(tabController);
                tabController.SelectPreviousTab();
                LoadTabSelectedItem(tabController);
            }
        }

        public void StoreTabSelectedItem(UITabController tabController)
        {
            if (tabController != null)
            {
                // SelectedTabIndex must be a valid index into TabViews. Only focus lying inside
                // the current tab view is remembered.
                var go = tabController.TabViews[tabController.SelectedTabIndex];
                if(go != null && GameObjectWithKeyboardFocus != null && GameObjectWithKeyboardFocus.transform.IsChildOf(go.transform))
                {
                    if(!PreviouslySelectedItemForTab.ContainsKey(go))
                    {
                        PreviouslySelectedItemForTab.Add(go, null);
                    }

                    PreviouslySelectedItemForTab[go] = GameObjectWithKeyboardFocus;
                }                
            }
        }

        public void LoadTabSelectedItem(UITabController tabController)
        {
            if (tabController)
            {
                var go = tabController.TabViews[tabController.SelectedTabIndex];

                if (go != null)
                {
                    // A remembered item takes priority over the tab's first navigable child.
                    // SetFocus rejects a remembered item from another context.
                    if (PreviouslySelectedItemForTab.ContainsKey(go))
                    {              
                        SetFocus(PreviouslySelectedItemForTab[go]);         
                    }
                    else
                    {
                        var child = go.GetComponentInChildren<UICustomKeyNavigation>();
                        if (child != null)
                        {
                            SetFocus(child.gameObject);
                        }
                    }
                }
            }
        }

        private bool IsOffscreenVertically(GameObject go)
        {
            UIWidget widget = go.GetComponent<UIWidget>();
            if (widget != null)
            {
                float half = 1;
                float y = go.transform.position.y;
                return y < -half || y > half;
            }

            return false;
        }

        private bool IsOffscreenHorizontally(GameObject go)
        {
            UIWidget widget = go.GetComponent<UIWidget>();
            if (widget != null)
            {
                float half = (float)Screen.width / (float)Screen.height;
                float x = go.transform.position.x;
                // The widget's pixel width as a fraction of screen width is added to x; a 192 px
                // widget on a 1920 px screen adds 0.1.
                float halfWidth = (float)widget.width / (float)Screen.width;
                float right = go.transform.position.x + halfWidth;
                return x < -half || right > half;
            }

            return false;
        }
        protected void ListenForControllerType()
        {
            // Mouse movement, scrolling or a button press marks the mouse as last used, even in a
            // frame that also has key presses.
            if(Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0 || Input.GetAxis("Mouse ScrollWheel") != 0
				|| Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2) || Input.GetMouseButtonDown(3))
            {
                MostRecentlyUsedControllerType = ControllerType.Mouse;
            }
            else if (Input.anyKeyDown)
            {
                MostRecentlyUsedControllerType = ControllerType.Keyboard;
            }
        }

        public void AddKeyboardContextSwitcher(KeyboardContextSwitcher switcher)
        {
            KeyboardContextSwitchers.Add(switcher);
        }

        public void RemoveKeyboardContextSwitcher(KeyboardContextSwitcher switcher)
        {
            if (KeyboardContextSwitchers.Contains(switcher))
            {
                KeyboardContextSwitchers.Remove(switcher);
            }
        }

        public void AddKeyBindingIfMissing(UICustomKeyBinding keybinding)
        {
            if (CustomKeyBindings != null && !CustomKeyBindings.Contains(keybinding))
            {
                CustomKeyBindings.Add(keybinding);
            }
        }

        public void RemoveKeyBinding(UICustomKeyBinding keybinding)
        {
            if (CustomKeyBindings != null && CustomKeyBindings.Contains(keybinding))
            {
                CustomKeyBindings.Remove(keybinding);
            }
        }

        public void UpdateKeyboardHints()
        {
            foreach (var binding in CustomKeyBindings)
            {
                binding.UpdateKeyboardHintVisibility();
            }
        }

        /// <summary>
        /// Policies are compared as ints: a hint shows when the active policy is at least the
        /// binding's ShowHintPolicy. When set, the override replaces the game-wide policy instead
        /// of combining with it.
        /// </summary>
        public bool ShouldShowKeyboardHint(UICustomKeyBinding binding)
        {
            if (OverrideKeyboardHintPolicy != null)
            {
                if (OverrideKeyboardHintPolicy.Value >= (int)binding.ShowHintPolicy)
                {
                    return true;
                }
            }
            else if ((int)GameConstants.GetKeyboardHintPolicy() >= (int)binding.ShowHintPolicy)
            {
                return true;
            }

            return false;
        }
    }
}
