/*
 * Drives sign-in to Amazon GameCircle for multiplayer, keeping a status message up until the local
 * player is known and the view controller can connect. Authenticate either carries on at once when
 * the client is ready, or starts Init and waits for the ready or not-ready event, so
 * SubscribeEvents must have run first for the flow to continue. The ready handler, the signed-in
 * change handler and the player request handler then take the flow on to storing the player,
 * connecting and hiding the panel.
 */
using System;

namespace Handelabra.Sentinels.View
{
	using UnityEngine;

	/// <summary>
	/// Authenticates with Amazon GameCircle.
	/// </summary>
	public class AmazonGameCircleServicePanel : MultiplayerServicePanel
	{
		/// <summary>
		/// True from the moment the sign-in page is opened until a signed-in change reports
		/// success, so later ready events don't open the page again.
		/// </summary>
		private bool _signingIn = false;

		public AmazonGameCircleServicePanel()
		{
		}

		public override void Authenticate()
		{
			base.Authenticate();
			Show("Signing in to Amazon GameCircle...", false);
			// Each new attempt may open the sign-in page again.
			_signingIn = false;
			if (AGSClient.IsServiceReady())
			{
				Debug.Log("Service is ready");
				HandleAmazonGameCircleServiceReady();
			}
			else
			{
				Debug.Log("Service is not ready, calling Init()");
				AGSClient.SetPopUpLocation(GameCirclePopupLocation.TOP_CENTER);
				// Init reports its result only through ServiceReadyEvent or ServiceNotReadyEvent,
				// so the method returns here and those handlers finish the flow.
				AGSClient.Init(true, true, false);
				return;
			}
		}

		//
		// UI Events
		//

		public override void ShowProfile()
		{
			AGSClient.ShowGameCircleOverlay();
		}

		//
		// Amazon GameCircle Callback Methods
		//

		public override void SubscribeEvents()
		{
			Debug.Log("AmazonGameCircleServicePanel SubscribeEvents: " + _subscribed);
			// Stops the handlers being added twice, which would run every callback twice.
			if (!_subscribed)
			{
				_subscribed = true;
				AGSClient.ServiceReadyEvent += new System.Action(this.HandleAmazonGameCircleServiceReady);
				AGSClient.ServiceNotReadyEvent += new System.Action<string>(this.HandleAmazonGameCircleServiceNotReady);
				AGSPlayerClient.RequestLocalPlayerCompleted += new System.Action<AGSRequestPlayerResponse>(this.HandleAmazonGameCirclePlayerRequestCompleted);
				AGSPlayerClient.OnSignedInStateChangedEvent += new System.Action<bool>(this.HandleAmazonGameCircleSignedInStateChanged);
			}
		}

		public override void UnsubscribeEvents()
		{
			Debug.Log("AmazonGameCircleServicePanel UnsubscribeEvents: " + _subscribed);
			if (_subscribed)
			{
				// Removing a new delegate works because delegates compare equal when their target
				// and method match.
				AGSClient.ServiceReadyEvent -= new System.Action(this.HandleAmazonGameCircleServiceReady);
				AGSClient.ServiceNotReadyEvent -= new System.Action<string>(this.HandleAmazonGameCircleServiceNotReady);
				AGSPlayerClient.RequestLocalPlayerCompleted -= new System.Action<AGSRequestPlayerResponse>(this.HandleAmazonGameCirclePlayerRequestCompleted);
				AGSPlayerClient.OnSignedInStateChangedEvent -= new System.Action<bool>(this.HandleAmazonGameCircleSignedInStateChanged);
				_subscribed = false;
			}
		}

		private void HandleAmazonGameCircleServiceNotReady(string error)
		{
			Debug.LogError("HandleAmazonGameCircleServiceNotReady:" + error);
			Show("Initialization failed, please try again.\nError: " + error, true);
		}

		private void HandleAmazonGameCircleServiceReady()
		{
			Debug.Log("HandleAmazonGameCircleServiceReady");
			if (AGSPlayerClient.IsSignedIn())
			{
				// If the player is signed in with a known name but not connected, connect at once
				// without requesting the player; otherwise fetch the player first.
				if (MultiplayerManager.HasPlayerName && !MultiplayerManager.IsConnected)
				{
					// Logging in from the initial Connect screen
					if (ViewController != null && ViewController.gameObject != null && ViewController.gameObject.activeInHierarchy)
					{
						ViewController.Connect();
					}
                    Hide();
                }
				else
				{
					AGSPlayerClient.RequestLocalPlayer();
				}
			}
			else if (!_signingIn)
			{
				_signingIn = true;
				// Only the first ready event without a signed-in player in each attempt opens the
				// page.
				AGSClient.ShowSignInPage();
			}
		}

		private void HandleAmazonGameCircleSignedInStateChanged(bool isSignedIn)
		{
			Debug.Log("HandleAmazonGameCircleSignedInStateChanged: " + isSignedIn);
			if (isSignedIn)
			{
				_signingIn = false;
				AGSPlayerClient.RequestLocalPlayer();
			}
			else if (gameObject.activeSelf)
			{
				// A sign-out or a declined sign-in shows this message only while the panel itself
				// is active.
				Show("Amazon GameCircle login is required for multiplayer.", true);
			}
		}

		private void HandleAmazonGameCirclePlayerRequestCompleted(AGSRequestPlayerResponse response)
		{
			Debug.Log("HandleAmazonGameCirclePlayerRequestCompleted: " + response);
			if (response.IsError())
			{
				Debug.Log("Player request error: " + response.error);
				Show("Request failed, please try again.\nError: " + response.error, true);
			}
			else
			{
				Debug.Log("Got local player info: " + response.player);
				MultiplayerManager.AmazonGameCircleLocalPlayer = response.player;
				// When already connected, the player is still stored but the panel stays as it is.
				if (!MultiplayerManager.IsConnected)
				{
					// Logging in from the initial Connect screen
					if (ViewController != null && ViewController.gameObject != null && ViewController.gameObject.activeInHierarchy)
					{
						ViewController.Connect();
					}
					Hide();
				}
			}
		}
	}
}
