/*
 * Presents a newly unlocked promo card. Show moves the card out of play, then starts coroutines
 * that run side by side: one spins the full card into view, one slides in a hero or villain
 * cutout, and one plays a sound effect. The Continue and Share buttons stay hidden until the card
 * tween finishes. Share captures the screen once, with the buttons hidden and the effect layers
 * held at half alpha, then caches that image and hands it to the sharing helper. Hide drops the
 * cached image and releases the card view and all four textures. Show sets the _card and
 * _promoIdentifier fields, which the cutout coroutines read later.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;
using Card = Handelabra.Sentinels.Engine.Model.Card;

public class UIPromoUnlockPanel : MonoBehaviour
{
	public GameObject container;

	public UILabel announcementLabel;

	public UIPanel showCardPanel;

	public UITexture heroTexture;

	public UITexture heroEffectsTexture;

	public UITexture villainTexture;

	public UITexture villainEffectsTexture;

	public UIButton ContinueButton;

	public UIButton ShareButton;

	public UILabel ShareButtonLabel;

	public UILabel ShareResultLabel;

	/// <summary>
	/// Set by Show and read by every coroutine below, so it must be assigned before any of them
	/// starts.
	/// </summary>
	[NonSerialized]
	private Card _card;

	[NonSerialized]
	private string _promoIdentifier;

	[NonSerialized]
	private Handelabra.Sentinels.View.UICardView _fullCardView;

	/// <summary>
	/// Cached capture, so a second Share reuses the same image. It stays null until the first Share
	/// and is reset by Hide.
	/// </summary>
	[NonSerialized]
	private Texture2D _shareScreenshot;

	/// <summary>
	/// Used as is only if Show never reaches the branch that rebuilds it from the card title.
	/// </summary>
	[NonSerialized]
	private string _shareMessage = "Variant Unlocked! #SentinelsGame";

	/// <summary>
	/// Does nothing but log a warning when the card or its owner is null. In that case the panel
	/// stays hidden and no coroutine starts.
	/// </summary>
	public void Show(UnlockPromoCardAction action)
	{
		_card = action.PromoCardToUnlock.Card;
		if (_card != null)
		{
			if (_card.Owner != null)
			{
				// The card is placed in its owner's out-of-game location before a card view is
				// built from it.
				_card.Location = _card.Owner.OutOfGame;
				announcementLabel.text = "You've just unlocked a variant card!";
				_shareMessage = string.Format("I unlocked {0} in #SentinelsGame", action.PromoCardToUnlock.Card.Title);
				_promoIdentifier = action.PromoCardToUnlock.PromoIdentifier;
				container.SetActive(true);
				// Both buttons start hidden. ShowUnlockedCard turns them on only after its
				// three-second tween completes.
				ContinueButton.gameObject.SetActive(false);
				ShareButton.gameObject.SetActive(false);
				// These coroutines run at the same time, and Show returns at once without waiting
				// for any of them.
				StartCoroutine(ShowUnlockedCard());
				if (_card.IsHero)
				{
					StartCoroutine(ShowHeroCutout());
				}
				else
				{
					StartCoroutine(ShowVillainCutout());
				}
				string effectName = "UnlockVariantCard";
				string castIndex = null;
				// Only the "SantaGuiseCharacter" promo gets its own effect name and the cast index
				// "Guise". Every other promo plays "UnlockVariantCard" with a null cast index.
				if (_promoIdentifier == "SantaGuiseCharacter")
				{
					effectName = "UnlockVariantCard-SantaGuiseCharacter";
					castIndex = "Guise";
				}
				StartCoroutine(Handelabra.Sentinels.View.EffectsHelper.PlayEffectDuckingMusic(effectName, castIndex));
			}
			else
			{
				Debug.LogWarning("Unlocked card owner is null!");
			}
		}
		else
		{
			Debug.LogWarning("Unlocked card is null!");
		}
	}

	/// <summary>
	/// Clearing the cached screenshot forces the next Share to capture a fresh image. Coroutines
	/// that are still running are not stopped here.
	/// </summary>
	public void Hide()
	{
		_shareScreenshot = null;
		ShareResultLabel.gameObject.SetActive(false);
		Handelabra.Sentinels.View.UICardViewFactory.DestroyCardView(_fullCardView);
		Handelabra.Sentinels.View.MemoryHelper.UnloadTexture(heroTexture);
		Handelabra.Sentinels.View.MemoryHelper.UnloadTexture(heroEffectsTexture);
		Handelabra.Sentinels.View.MemoryHelper.UnloadTexture(villainTexture);
		Handelabra.Sentinels.View.MemoryHelper.UnloadTexture(villainEffectsTexture);
		container.SetActive(false);
	}

	public void Share()
	{
		StartCoroutine(ShareScreenshot());
	}

	/// <summary>
	/// The first end-of-frame wait lets the "Sharing..." state render. When there is no cached
	/// image, a second wait follows after the buttons are hidden, so the capture shows the changed
	/// UI. The buttons and tweens are then restored.
	/// </summary>
	private IEnumerator ShareScreenshot()
	{
		ShareButtonLabel.text = "Sharing...";
		ShareButton.isEnabled = false;
		ShareResultLabel.gameObject.SetActive(false);
		yield return new WaitForEndOfFrame();
		if (_shareScreenshot == null)
		{
			UIButton[] buttons = new UIButton[2] { ContinueButton, ShareButton };
			foreach (UIButton button in buttons)
			{
				// The button components are disabled and their sprites made transparent, so they
				// neither respond nor appear in the capture.
				button.enabled = false;
				UISprite buttonSprite = button.GetComponent<UISprite>();
				if (buttonSprite != null)
				{
					buttonSprite.alpha = 0f;
				}
			}
			// The alpha tweens are stopped so the effect layers hold a fixed 0.5 alpha during the
			// capture. They are re-enabled afterwards.
			heroEffectsTexture.GetComponent<TweenAlpha>().enabled = false;
			heroEffectsTexture.alpha = 0.5f;
			villainEffectsTexture.GetComponent<TweenAlpha>().enabled = false;
			villainEffectsTexture.alpha = 0.5f;
			yield return new WaitForEndOfFrame();
			// The capture comes from the camera found by this exact object name.
			Camera uiCamera = GameObject.Find("UI Camera (2D)").GetComponent<Camera>();
			_shareScreenshot = Handelabra.Sentinels.View.SharingHelper.TakeScreenshot(uiCamera, null);
			foreach (UIButton button in buttons)
			{
				button.enabled = true;
				UISprite buttonSprite = button.GetComponent<UISprite>();
				if (buttonSprite != null)
				{
					buttonSprite.alpha = 1f;
				}
			}
			heroEffectsTexture.GetComponent<TweenAlpha>().enabled = true;
			villainEffectsTexture.GetComponent<TweenAlpha>().enabled = true;
		}
		// The returned flag chooses between the success and retry messages shown below.
		bool success = Handelabra.Sentinels.View.SharingHelper.ShareImage(_shareScreenshot, _shareMessage);
		yield return new WaitForEndOfFrame();
		ShareButton.isEnabled = true;
		ShareButtonLabel.text = "Share";
		string resultText = (success ? "Screenshot shared!" : "Could not share screenshot, please try again.");
		ShareResultLabel.gameObject.SetActive(true);
		ShareResultLabel.text = resultText;
	}

	private IEnumerator ShowUnlockedCard()
	{
		GameObject intoForeground = showCardPanel.gameObject;
		_fullCardView = Handelabra.Sentinels.View.UICardViewFactory.CreateCard(_card, Handelabra.Sentinels.View.UICardViewFactory.CardType.FullCard, intoForeground).GetComponent<Handelabra.Sentinels.View.UICardView>();
		// The card grows from 0.01 to 0.5 scale while turning 720 degrees around z over 3 seconds
		// with a cubic ease-out. Beyond360 keeps the rotation as two full turns rather than
		// reducing it to an equivalent angle.
		float startingScale = 0.01f;
		float endingScale = 0.5f;
		_fullCardView.transform.localScale = new Vector3(startingScale, startingScale);
		Holoville.HOTween.TweenParms tweenParms = new Holoville.HOTween.TweenParms();
		tweenParms.Prop("localScale", new Vector3(endingScale, endingScale));
		tweenParms.Prop("localRotation", new Holoville.HOTween.Plugins.PlugQuaternion(new Vector3(0f, 0f, 720f)).Beyond360());
		tweenParms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
		yield return StartCoroutine(Holoville.HOTween.HOTween.To(_fullCardView.transform, 3f, tweenParms).WaitForCompletion());
		ContinueButton.gameObject.SetActive(true);
		ShareButton.gameObject.SetActive(true);
	}

	private IEnumerator ShowHeroCutout()
	{
		// Screen height is converted to UIRoot units. For example, Screen.height 1080 with an
		// adjustment of 1 gives 1080.
		float pixelSizeAdjustment = UIRoot.GetPixelSizeAdjustment(heroTexture.gameObject);
		float screenHeight = (float)Screen.height * pixelSizeAdjustment;
		// Anchors are reset and a frame is awaited so localPosition holds the anchored target.
		// Switching updates to OnEnable then stops the anchors from pulling the texture back
		// during the slide.
		heroTexture.ResetAndUpdateAnchors();
		yield return new WaitForEndOfFrame();
		heroTexture.updateAnchors = UIRect.AnchorUpdate.OnEnable;
		Vector3 localPosition = heroTexture.transform.localPosition;
		Debug.Log("Target location: " + localPosition);
		// The start point puts the texture fully below the screen. With a screen height of 1080
		// and a texture height of 600, y = -540 - 300 = -840.
		heroTexture.transform.localPosition = new Vector3(localPosition.x, -screenHeight / 2f - (float)heroTexture.height / 2f, localPosition.z);
		Debug.Log("Starting location: " + heroTexture.transform.localPosition);
		// Both textures finish loading before the three-second slide back to the anchored target
		// begins.
		yield return StartCoroutine(Handelabra.Sentinels.View.ResourceHelper.LoadHeroStartOfGameTextureAsync(this, heroTexture, _card.ParentDeck.Identifier, _promoIdentifier));
		yield return StartCoroutine(Handelabra.Sentinels.View.ResourceHelper.LoadHeroStartOfGameTextureAsync(this, heroEffectsTexture, _card.ParentDeck.Identifier, _promoIdentifier, isEffects: true));
		yield return StartCoroutine(Holoville.HOTween.HOTween.To(heroTexture.transform, 3f, new Holoville.HOTween.TweenParms().Prop("localPosition", localPosition).Ease(Holoville.HOTween.EaseType.EaseOutCubic)).WaitForCompletion());
	}

	/// <summary>
	/// Mirrors ShowHeroCutout, but slides in from the left. With a width of 1920 and a texture
	/// width of 800, the start x is target.x - 960 - 400.
	/// </summary>
	private IEnumerator ShowVillainCutout()
	{
		float pixelSizeAdjustment = UIRoot.GetPixelSizeAdjustment(villainTexture.gameObject);
		float screenWidth = (float)Screen.width * pixelSizeAdjustment;
		villainTexture.ResetAndUpdateAnchors();
		yield return new WaitForEndOfFrame();
		villainTexture.updateAnchors = UIRect.AnchorUpdate.OnEnable;
		Vector3 localPosition = villainTexture.transform.localPosition;
		Debug.Log("Target location: " + localPosition);
		villainTexture.transform.localPosition = new Vector3(localPosition.x - screenWidth / 2f - (float)villainTexture.width / 2f, localPosition.y, localPosition.z);
		Debug.Log("Starting location: " + villainTexture.transform.localPosition);
		yield return StartCoroutine(Handelabra.Sentinels.View.ResourceHelper.LoadVillainStartOfGameTextureAsync(this, villainTexture, _card.ParentDeck.Identifier, _promoIdentifier));
		yield return StartCoroutine(Handelabra.Sentinels.View.ResourceHelper.LoadVillainStartOfGameTextureAsync(this, villainEffectsTexture, _card.ParentDeck.Identifier, _promoIdentifier, isEffects: true));
		yield return StartCoroutine(Holoville.HOTween.HOTween.To(villainTexture.transform, 3f, new Holoville.HOTween.TweenParms().Prop("localPosition", localPosition).Ease(Holoville.HOTween.EaseType.EaseOutCubic)).WaitForCompletion());
	}
}
