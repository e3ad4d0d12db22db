/*
 * Signs in to Google Play through SocialHelper after waiting one frame, then connects the view
 * controller and hides the panel once a player name exists, and ShowProfile opens a help page in
 * the browser.
 */
using System.Collections;

namespace Handelabra.Sentinels.View
{
	using UnityEngine;

	/// <summary>
	/// Authenticates with Google Play services.
	/// </summary>
	public class GooglePlayGameServicePanel : MultiplayerServicePanel
	{
		public GooglePlayGameServicePanel()
		{
		}

		public override void Authenticate()
		{
			base.Authenticate();
			Show("Signing in to Google Play...", false);
			// The coroutine runs on this panel, so its GameObject must be active, and the request
			// starts only at the end of the frame, after the status message above is set.
			StartCoroutine(AuthenticateNextFrame());
		}

		private IEnumerator AuthenticateNextFrame()
		{
			yield return new WaitForEndOfFrame();
			SocialHelper.AuthenticateIfNecessary(HandleSocialAuthentication);
		}

		private void HandleSocialAuthentication(bool success, string error)
		{
			if (success)
			{
				Debug.Log("Authenticated with: " + Social.Active);
				Debug.Log("User ID: " + Social.localUser.id);
				Debug.Log("User name: " + Social.localUser.userName);
				// Destroyed Unity objects compare equal to null, so late callbacks are only
				// logged.
				if (this != null && gameObject != null)
				{
					if (MultiplayerManager.HasPlayerName)
					{
						ViewController.Connect();
						Hide();
					}
					else
					{
						Debug.LogError("Not really authenticated, no player name!");
						Show("Login failed, please try again.", true);
					}
				}
				else
				{
					Debug.Log("Received HandleSocialAuthentication event when not active, ignoring.");
				}
			}
			else
			{
				Debug.LogError("Failed to authenticate with Google Play: " + error);
				Show("Google Play login is required for multiplayer. Please try again.\nError Details: " + error, true);
			}
		}

		public override void ShowProfile()
		{
			Application.OpenURL("https://support.google.com/plus/answer/1355890");
		}
	}
}
