/*
 * Extends NGUI key navigation so arrow moves stay within one keyboard context and go to a
 * subscribed handler instead of being applied directly. Button presses map to arrow keys, and the
 * neighbour in that direction is looked up. A request is raised only when that neighbour has this
 * component with the same context. Each frame it also tracks whether it is the camera's selected
 * object.
 */
using UnityEngine;


namespace Handelabra.Sentinels.View
{
    public class UICustomKeyNavigation : UIKeyNavigation
    {
        public KeyboardContext Context;

        public bool HasCameraFocus
        {
            get;
            private set;
        }
        public bool CenterIfNeeded;

        public delegate void NavigatorFocusRequestHandler(GameObject go, MonoBehaviour caller, KeyCode direction);

        public event NavigatorFocusRequestHandler OnNavigatorFocusRequest;        

        protected override void OnEnable()
        {
            // Adds itself to the shared navigation list without calling the base OnEnable.
            list.Add(this);
        }

        public void OnKey()
        {
            // The checks run in order, so only the first pressed direction (left, then right, up,
            // down) is used in a frame.
            if(Input.GetButtonDown(InputCode.Left.ToString()))
            {
                OnKey(KeyCode.LeftArrow);
            }
            else if (Input.GetButtonDown(InputCode.Right.ToString()))
            {
                OnKey(KeyCode.RightArrow);
            }
            else if (Input.GetButtonDown(InputCode.Up.ToString()))
            {
                OnKey(KeyCode.UpArrow);
            }
            else if (Input.GetButtonDown(InputCode.Down.ToString()))
            {
                OnKey(KeyCode.DownArrow);
            }
        }

        public override void OnKey(KeyCode key)
        {
            if (!NGUITools.GetActive(this)) return;
            GameObject go = null;

            switch (key)
            {
                case KeyCode.LeftArrow:
                    go = GetLeft();
                    break;
                case KeyCode.RightArrow:
                    go = GetRight();                    
                    break;
                case KeyCode.UpArrow:
                    go = GetUp();
                    break;
                case KeyCode.DownArrow:
                    go = GetDown();
                    break;
                default:
                    break;
            } 

            if (OnNavigatorFocusRequest != null && go != null && go.GetComponent<UICustomKeyNavigation>() != null && go.GetComponent<UICustomKeyNavigation>().Context == Context)
            {
                // The handler gets the target, this component as caller and the key;
                // KeyboardController.SetFocus needs this caller type before it centers a scroll
                // view.
                OnNavigatorFocusRequest(go, this, key);  
            }
        }

        private void Update()
        {
            if(HasCameraFocus && UICamera.selectedObject != gameObject)
            {
                HasCameraFocus = false;
            }

            if (!HasCameraFocus && UICamera.selectedObject == gameObject)
            {
                HasCameraFocus = true;
            }
        }
    }
}
