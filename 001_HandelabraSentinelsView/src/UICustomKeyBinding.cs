/*
 * Extends UIKeyBinding so that a key code or a named input button sends press, click and select to
 * this object. These fire only while the shared KeyboardController exists, is enabled, and its
 * context and subcontext match this binding. Each frame, Update asks the controller to add this
 * binding on any key press. On this binding's key down it sends a press and hides the listed
 * objects; on key up it sends a release, and a click if a press was seen. It also finds a child
 * keyboard hint and shows or hides it as the controller decides. Static helpers map item numbers 1
 * to 12 to input codes and key labels.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UICustomKeyBinding : UIKeyBinding
    {
        /// <summary>
        /// Contexts in which this binding reacts; ignored when ActiveInAllContexts is set, and a
        /// null array matches no context.
        /// </summary>
        public KeyboardContext[] Contexts;
        public bool ActiveInAllContexts;
        /// <summary>
        /// Checked alongside keyCode; its enum name is passed to Input as the button name.
        /// </summary>
        public InputCode CustomInputCode;
        /// <summary>
        /// Objects deactivated when this binding's key goes down.
        /// </summary>
        public GameObject[] HideWhenPressed;
        /// <summary>
        /// Null or empty matches any controller subcontext; see IsInSubcontext.
        /// </summary>
        public string Subcontext;
        public UIKeyboardHint KeyboardHint;
        /// <summary>
        /// Forces the hint off even when the controller would show it.
        /// </summary>
        public bool KeepKeyboardHintHidden;
        /// <summary>
        /// When set and below the number of hints found under this object, picks that hint instead
        /// of the first.
        /// </summary>
        public int? KeyboardHintIndex;

        public bool InvertSubcontextMatch;

        public KeyboardHintPolicy ShowHintPolicy = KeyboardHintPolicy.All;
        /// <summary>
        /// When true, UpdateKeyboardHintVisibility leaves the hint untouched.
        /// </summary>
        public bool ManualKeyboardHintUpdating;
        /// <summary>
        /// Shared by every binding: while false, no binding reports a key down or up.
        /// </summary>
        public static bool GlobalEnabled = true;
        public static string[] VillainTrashHints = new string[] { "v", "b", "n", "j", "k" };
        public static string[] VillainDeckHints = new string[] { "w", "r", "y", "u", "o" };
		
		protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Unregisters from the controller, if one still exists.
        /// </summary>
        void OnDestroy()
        {
            if(KeyboardController.Instance != null)
            {
                KeyboardController.Instance.RemoveKeyBinding(this);
            }
        }

        /// <summary>
        /// Looks up a hint lazily on first use. It shows the hint only if the controller exists,
        /// approves this binding and KeepKeyboardHintHidden is off; in every other case it hides
        /// it.
        /// </summary>
        public void UpdateKeyboardHintVisibility()
        {
            if(!ManualKeyboardHintUpdating)
            {		            
                if(KeyboardHint == null)
                {
                    SearchForKeyboardHint();						
                }
                		
                if(KeyboardController.Instance != null && KeyboardController.Instance.ShouldShowKeyboardHint(this) 
	           		&& !KeepKeyboardHintHidden )
                {
                    ShowKeyboardHint();
                }
                else
                {
                    HideKeyboardHint();
                }
            }
        }

        public void ShowKeyboardHintIfPermitted()
        {
        }

        private void ShowKeyboardHint()
        {
            if(KeyboardHint != null)
            {
                KeyboardHint.gameObject.SetActive(true);
            }
        }

        public void HideKeyboardHint()
        {
            if(KeyboardHint != null)
            {
                KeyboardHint.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Example: 5 gives InputCode.Item5, while 0 or 13 fall through to InputCode.None.
        /// </summary>
        public static InputCode GetInputCodeForItem(int index)
        {
            switch(index)
            {
                case 1:
                    return InputCode.Item1;
                case 2:
                    return InputCode.Item2;
                case 3:
                    return InputCode.Item3;
                case 4:
                    return InputCode.Item4;
                case 5:
                    return InputCode.Item5;
                case 6:
                    return InputCode.Item6;
                case 7:
                    return InputCode.Item7;
                case 8:
                    return InputCode.Item8;
                case 9:
                    return InputCode.Item9;
                case 10:
                    return InputCode.Item10;
                case 11:
                    return InputCode.Item11;
                case 12:
                    return InputCode.Item12;
            }
            return InputCode.None;
        }

        protected override void Update()
        {
            // On any key press the enabled controller is asked to add this binding if it lacks it;
            // this happens before this binding's own key is tested below.
            if(Input.anyKeyDown && KeyboardController.Instance != null && KeyboardController.Instance.enabled)
            {
                KeyboardController.Instance.AddKeyBindingIfMissing(this);
            }

            if (IsKeyDown() || IsKeyUp())
            {
                // Both checks must pass. For example, a binding with ActiveInAllContexts and
                // Subcontext "menu" still ignores controller subcontext "board", unless
                // InvertSubcontextMatch is set.
                if(KeyboardController.Instance != null && KeyboardController.Instance.enabled
                    && IsInContext(KeyboardController.Instance.Context) && IsInSubcontext(KeyboardController.Instance.Subcontext))
                {

                    // If we don't have a key, we don't do anything
                    if (IsNoInputAssigned() || !IsModifierActive()) return;

                    if (action == Action.PressAndClick || action == Action.All)
                    {
                        // If we have taken input focus for some reason, we do not proceed
                        if (UICamera.inputHasFocus) return;

                        // Save the previous values
                        UICamera.currentTouch = UICamera.controller;
                        // The key is routed through the controller touch under the mouse scheme,
                        // with this object as its current target, so the press and click handlers
                        // act on this object.
                        UICamera.currentScheme = UICamera.ControlScheme.Mouse;
                        UICamera.currentTouch.current = gameObject;

                        
                        if(IsKeyDown())
                        {
                            mPress = true;
                            OnBindingPress(true);
                            HideOthers();
                        }
                        
					
					if(IsKeyUp())
					{
						OnBindingPress(false);
						// A click needs a key down seen earlier by this binding, because mPress is
						// set only in the key-down branch.
						if(mPress)
						{
							OnBindingClick();
							mPress = false;
						}
					}

                        // Restore touch values
                        UICamera.currentTouch.current = null;
                    }

                    if (action == Action.Select || action == Action.All)
                    {
                        if (IsKeyUp())
                        {
                            // For an input object, selection is skipped while an input has focus
                            // or mIgnoreUp is set, and mIgnoreUp is reset for the next release.
                            if (mIsInput)
                            {						
                                if (!mIgnoreUp && !UICamera.inputHasFocus)
                                {										
                                    UICamera.selectedObject = gameObject;
                                }
                                mIgnoreUp = false;
                            }
                            else
                            {
                                UICamera.selectedObject = gameObject;
                            }
                        }
                    }
                }
            }
        }

        public bool IsInContext(KeyboardContext context)
        {
            if (ActiveInAllContexts == true)
            {
                return true;
            }
            else if (Contexts != null)
            {
                return Contexts.Contains(context);
            }
            else
            {
                return false;
            }
        }

        public bool IsInSubcontext(string subcontext)
        {
            // A null or empty subcontext on either side matches, and the inversion is not applied
            // then. For example, "a" against "b" is false, or true when inverted.
            if (Subcontext == null || subcontext == null || Subcontext == String.Empty || subcontext == String.Empty)
            {
                return true;
            }

            bool matches = Subcontext == subcontext;

            if (InvertSubcontextMatch)
            {
                return !matches;
            }
            else
            {
                return matches;
            }
        }

        private void HideOthers()
        {
            if (HideWhenPressed != null)
            {
                foreach (GameObject go in HideWhenPressed)
                {
                    go.SetActive(false);
                }
            }
        }

        private bool IsNoInputAssigned()
        {
            return keyCode == KeyCode.None && CustomInputCode == InputCode.None;
        }

        private bool IsKeyDown()
        {
            // Input.GetButtonDown receives the enum's name, such as "Item3", as the button name.
            return GlobalEnabled && (Input.GetKeyDown(keyCode) || Input.GetButtonDown(CustomInputCode.ToString()));
        }
		
		private bool IsKeyUp()
        {
            return GlobalEnabled && (Input.GetKeyUp(keyCode) || Input.GetButtonUp(CustomInputCode.ToString()));
        }

        /// <summary>
        /// Gets a reference to the KeyboardHint on this game object itself or a child
        /// </summary>
        public void SearchForKeyboardHint()
        {
            // Unity's overloaded null check makes this false on a destroyed component, so the
            // search is skipped.
            if (this != null)
            {
                // Inactive children are searched too. An index at or past the number of hints
                // falls back to the first hint, and with no hints KeyboardHint becomes null.
                UIKeyboardHint[] hints = gameObject.GetComponentsInChildren<UIKeyboardHint>(true);
                // If there is a KeyboardHintIndex set, use that one
                if(KeyboardHintIndex.HasValue && KeyboardHintIndex < hints.Count())
                {
                    KeyboardHint = hints[KeyboardHintIndex.Value];
                }
                else
                {
                    // Get the first KeyboardHint
                    KeyboardHint = hints.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Gives a key label: values below 10 as their digits, 10 as "0", 11 as "-", 12 as "=", and
        /// null above 12. For example, 11 gives "-".
        /// </summary>
        public static string GetOutputForIndex(int index)
        {
            if(index < 10)
            {
                return String.Empty + index;		
            }
            else if(index == 10)
            {
                return "0";
            }
            else if(index == 11)
            {
                return "-";
            }
            else if(index == 12)
            {
                return "=";
            }
            else
            {
                return null;
            }
        }

        public void SetKeyboardHintText(string text)
        {
            // KeyboardHint must already be set, for example by SearchForKeyboardHint.
            KeyboardHint.SetHintText(text);
        }


    }
}
