/*
 * Signs in to Game Center through SocialHelper while showing a status message, then connects the
 * view controller and hides the panel once a player name is available.
 */
namespace Handelabra.Sentinels.View
{
	using UnityEngine;

	/// <summary>
	/// Authenticates with Game Center.
	/// </summary>
	public class GameCenterServicePanel : MultiplayerServicePanel
	{
		public GameCenterServicePanel()
		{
		}

		public override void Authenticate()
		{
			base.Authenticate();
			Show("Signing in to Game Center...", false);
			SocialHelper.AuthenticateIfNecessary(HandleSocialAuthentication);
		}

		private void HandleSocialAuthentication(bool success, string error)
		{
			if (success)
			{
				Debug.Log("Authenticated with: " + Social.Active);
				Debug.Log("User ID: " + Social.localUser.id);
				Debug.Log("User name: " + Social.localUser.userName);
				// A destroyed Unity object compares equal to null, so a callback that arrives
				// after the panel is gone is only logged.
				if (this != null && gameObject != null)
				{
					// A success without a player name is treated as a failed login.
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
				Debug.LogError("Failed to authenticate with Game Center: " + error);
				Show("Game Center login is required for multiplayer. If the login screen does not appear, please go to the Game Center app and sign in.\nError Details: " + error, true);
			}
		}
	}
}
