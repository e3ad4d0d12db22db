/*
 * Base panel for an online-service login area. Subclasses override Authenticate, ShowProfile and
 * the event subscription hooks, while Show and Hide switch the panel and its login button on and
 * off. OnDestroy calls UnsubscribeEvents, so any subclass subscriptions end with the object.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class MultiplayerServicePanel : MonoBehaviour
    {
      public MultiplayerMenuViewController ViewController;

      public UILabel TitleLabel;
      public UILabel DetailsLabel;
      public UIButton LoginButton;
      public UIButton ProfileButton;
      protected bool _subscribed;

      public virtual void Authenticate()
      {
        // The base version only hides the profile button; overrides decide when to show it again.
        ShowProfileButton(false);
      }

      public virtual void ShowProfile()
      {
      }

      public virtual void SubscribeEvents()
      {
        // Override with Steam or GPGS-specific event subscriptions
      }

      public virtual void UnsubscribeEvents()
      {
        // Override with Steam or GPGS-specific event subscriptions
      }

      protected void Show(string details, bool showLoginButton)
      {
          gameObject.SetActive(true);
          DetailsLabel.text = details;
          LoginButton.gameObject.SetActive(showLoginButton);
      }

      protected void Hide ()
      {
          // Unity's overloaded null check treats a destroyed component or object as null, so
          // calling Hide after destruction does nothing.
          if (this != null && gameObject != null) {
              gameObject.SetActive (false);
          }
      }

      public void ShowProfileButton(bool show)
      {
            if (ProfileButton != null)
                    ProfileButton.gameObject.SetActive(show);
      }

      void OnDestroy()
      {
        UnsubscribeEvents();
      }
    }
}
