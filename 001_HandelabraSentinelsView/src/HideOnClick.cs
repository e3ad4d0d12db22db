using System;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Deactivates the target on click, and also on the back key when SupportBackButton is set (the
    /// owner registers it for the back button). Listeners of OnObjectHidden get the hidden target.
    /// </summary>
    public class HideOnClick : MonoBehaviour
    {
        public Transform objectToHide;

        public bool SupportBackButton;

        public event Action<Transform> OnObjectHidden;

        void Update()
        {
            if (SupportBackButton && MenuController.ShouldGoBack(this))
            {
                OnClick();
            }
        }

        void OnClick()
        {
            if (objectToHide != null)
            {
                objectToHide.gameObject.SetActive(false);
                if (OnObjectHidden != null)
                {
                    OnObjectHidden(objectToHide);
                }
            }
        }
    }
}
