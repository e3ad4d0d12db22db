/*
 * Keeps a single persistent instance that tracks a stack of scene names as navigation history.
 * Pushing loads a scene and records it; popping removes entries and reloads whichever scene is
 * left on top; each move is reported to Analytics. The static wrappers forward to the instance and
 * log a warning when there is none. A second stack holds back-button handlers in registration
 * order, and ShouldGoBack lets one handler per frame claim a back press, with LateUpdate re-arming
 * it afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace Handelabra.Sentinels.View
{
    public class MenuController : MonoBehaviour
    {
        /// <summary>
        /// The bottom entry is the root scene set by _SetRootViewController, and the top is the
        /// most recently pushed scene.
        /// </summary>
        [System.NonSerialized]
        private Stack<string> ViewControllerStack = new Stack<string>(); // string representation of Scene names

        private static MenuController _instance = null;

        // Returns the current instance
        public static MenuController Instance
        {
            get
            {
                return _instance;
            }
        }

        public string RootViewControllerName { get; private set; }

        public static string TopViewController
        {
            get
            {
                if (_instance != null && _instance.ViewControllerStack.Count > 0)
                {
                    return _instance.ViewControllerStack.Peek();
                }

                return null;
            }
        }

        [System.NonSerialized]
        private Stack<MonoBehaviour> _backButtonStack = new Stack<MonoBehaviour>();
        [System.NonSerialized]
        private bool _allowBackButton = true;

        /// <summary>
        /// Keeps only the first instance: any later MenuController destroys its own GameObject, and
        /// the survivor is kept across scene loads.
        /// </summary>
        void Awake()
        {
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }
            
            _instance = this;
            DontDestroyOnLoad(this);
        }

        void OnEnable()
        {
            if (_instance == null)
            {  
                _instance = this;
            }

            SetRootViewController();
        }

        void OnDestroy()
        {
            if (_instance != this)
            {
                return;
            }
            
            _instance = null;
        }

        void LateUpdate()
        {
            // Re-arms back handling after every Update call in the frame has run, so at most one
            // handler per frame gets true from ShouldGoBack.
            _allowBackButton = true;
        }

        /// Note: These methods called statically for convenience

        public static void SetRootViewController()
        {
            // Uses the active scene's name exactly as given, with no portrait suffix step. It
            // resets the stack and logs the screen only when that name differs from the recorded
            // root.
            var rootLevelName = SceneManager.GetActiveScene().name;
            if (Instance != null)
            {
                if (rootLevelName != Instance.RootViewControllerName)
                {
                    Instance._SetRootViewController(rootLevelName);
                    Analytics.LogScreen(rootLevelName);
                }
            }
            else
            {
                Debug.LogWarning("SetRootViewController called with no MenuController.Instance");
            }
        }

        public static void PushViewController(string levelName)
        {
            if (Instance != null)
            {
                Instance._PushViewController(levelName);
            }
            else
            {
                Debug.LogWarning("PushViewController called with no MenuController.Instance");
            }
        }
        
        public static void PushViewControllerAdditive(string levelName)
        {
            if (Instance != null)
            {
                Instance._PushViewControllerAdditive(levelName);
            }
            else
            {
                Debug.LogWarning("PushViewControllerAdditive called with no MenuController.Instance");
            }
        }

        public static void PopViewController()
        {
            if (Instance != null)
            {
                Instance._PopViewController();
            }
            else
            {
                Debug.LogWarning("PopViewController called with no MenuController.Instance");
            }
        }

        public static void PopToViewController(string levelName)
        {
            if (Instance != null)
            {
                Instance._PopToViewController(levelName);
            }
            else
            {
                Debug.LogWarning("PopToViewController called with no MenuController.Instance");
            }
        }

        public static void PopToRootViewController()
        {
            if (Instance != null)
            {
                Instance._PopToRootViewController();
            }
            else
            {
                Debug.LogWarning("PopToRootViewController called with no MenuController.Instance");
            }
        }

        /// Private methods

        void _SetRootViewController(string levelName)
        {
            RootViewControllerName = levelName;
            ViewControllerStack.Clear();
            ViewControllerStack.Push(levelName);
        }

        /// <summary>
        /// In portrait mode, appends "-Portrait"; for example, "Options" becomes
        /// "Options-Portrait". Callers therefore pass the base scene name, and both push and pop-to
        /// apply this step.
        /// </summary>
        public static string GetActualLevelName(string levelName)
        {
            if (GameConstants.IsPortrait)
            {
                levelName += "-Portrait";
            }

            return levelName;
        }

        void _PushViewController(string levelName)
        {
            levelName = GetActualLevelName(levelName);

            Analytics.LogEvent(levelName + " Pushed");
            Analytics.LogScreen(levelName);
            ViewControllerStack.Push(levelName);
            SceneManager.LoadScene(levelName);
        }

        void _PushViewControllerAdditive(string levelName)
        {
            levelName = GetActualLevelName(levelName);

            Analytics.LogEvent(levelName + " Pushed");
            Analytics.LogScreen(levelName);
            // The additive scene is recorded like any other entry. A later pop loads the scene
            // below it with LoadScene's single mode, which replaces all loaded scenes.
            ViewControllerStack.Push(levelName);
            SceneManager.LoadScene(levelName, LoadSceneMode.Additive);
        }

        void _PopViewController()
        {
            // Pop top view controller
            ViewControllerStack.Pop();

            // Loads the scene now on top, which is the one that sat beneath the popped entry.
            string levelName = ViewControllerStack.Peek();
            Analytics.LogEvent(levelName + " Popped To");
            Analytics.LogScreen(levelName);
            SceneManager.LoadScene(levelName);
        }

        void _PopToViewController(string levelName)
        {
            levelName = GetActualLevelName(levelName);;

            // The Contains check makes the loop stop at the target. Example: with the stack Root,
            // A, B (B on top), popping to "A" removes B, leaves A on top and loads A. The compared
            // name already carries any portrait suffix.
            if (ViewControllerStack.Contains(levelName))
            {
                // Pop to the view controller
                for (string top = ViewControllerStack.Peek(); top != levelName && ViewControllerStack.Count > 0; top = ViewControllerStack.Peek())
                {
                    ViewControllerStack.Pop();
                }

                Analytics.LogEvent(levelName + " Popped To");
                Analytics.LogScreen(levelName);
                SceneManager.LoadScene(levelName);
            }
            else
            {
                Debug.LogWarning("Cannot pop to view controller " + levelName + " because it is not in the stack.");
            }
        }

        void _PopToRootViewController()
        {
            // Leaves only the bottom entry, the root, and reloads it even when it was already on
            // top.
            while (ViewControllerStack.Count > 1)
            {
                ViewControllerStack.Pop();
            }

            string levelName = ViewControllerStack.Peek();
            Analytics.LogEvent(levelName + " Popped To");
            Analytics.LogScreen(levelName);
            SceneManager.LoadScene(levelName);
        }

        public static void RegisterForBackButton(MonoBehaviour obj)
        {
            if (Instance != null)
            {
                Instance._RegisterForBackButton(obj);
            }
        }

        public static void UnregisterForBackButton(MonoBehaviour obj)
        {
            if (Instance != null)
            {
                Instance._UnregisterForBackButton(obj);
            }
        }

        public static bool ShouldGoBack(MonoBehaviour obj)
        {
            if (Instance != null)
            {
                return Instance._ShouldGoBack(obj);
            }
            
            return false;
        }

        private void _RegisterForBackButton(MonoBehaviour obj)
        {
            // The most recently enabled handler ends up on top.
            _backButtonStack.Push(obj);
        }

        private void _UnregisterForBackButton(MonoBehaviour obj)
        {
            // Only the top handler can be removed. Unregistering any other object just logs a
            // warning and leaves the stack unchanged, so handlers have to disable in the reverse
            // order of enabling.
            if (_backButtonStack.Count > 0)
            {
                if (obj == _backButtonStack.Peek())
                {
                    _backButtonStack.Pop();
                }
                else
                {
                    Debug.LogWarning("UnregisterForBackButton called with object not on top: " + obj.name, obj);
                }
            }
            else
            {
                Debug.LogWarning("UnregisterForBackButton called with an empty stack: " + obj.name, obj);
            }
        }

        private bool _ShouldGoBack(MonoBehaviour obj)
        {
            // Only returns true while the back button is pressed, and to at most one caller per
            // frame.
            if (_allowBackButton && AndroidHelper.IsBackButtonPressed())
            {
                // prioritize TextChatWindows' back button if they are open
                var textChatHandler = _backButtonStack.Where(o =>
                {
                    // Null entries, such as components that were destroyed while still on the
                    // stack, are skipped.
                    return o != null && o.gameObject.GetComponent<TextChatWindow>() != null;
                }).FirstOrDefault();

                // An active TextChatWindow handler wins even when it is not on top; otherwise only
                // the top handler may go back. A Stack enumerates from the top, so the chosen chat
                // handler is the most recently registered one.
                if ( (textChatHandler != null && textChatHandler.gameObject.activeSelf && obj == textChatHandler )
                || ( ( textChatHandler == null || !textChatHandler.gameObject.activeSelf ) && obj == _backButtonStack.Peek() )
                )
                {
                    // Clearing the flag stops any handler that polls later in this frame from also
                    // acting on the same press.
                    _allowBackButton = false;
                    return true;
                }
            }

            return false;
        }
    }
}
