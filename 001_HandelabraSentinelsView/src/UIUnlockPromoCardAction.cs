/*
 * When the promo card can be unlocked now, logs the variant unlock and shows the unlock panel if
 * one is assigned. It then stores the unlocked flag in player prefs under the action's property
 * key and awards the variant achievement. Otherwise it does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	public class UIUnlockPromoCardAction : UIGameAction
	{
		/// <summary>
		/// Optional panel object; when it is null the unlock is still recorded, just not shown.
		/// </summary>
		public GameObject PromoUnlockPanel;

		public override bool ImplementsDidPerformAction
		{
			get
			{
				return true;
			}
		}

		public override IEnumerator DidPerformAction()
		{
			UnlockPromoCardAction unlockAction = gameAction as UnlockPromoCardAction;

			bool isUnlocked = PromoHelper.CanUnlockPromoCardNow(unlockAction.PromoCardToUnlock.Card);
			if (isUnlocked)
			{
				string promoIdentifier = unlockAction.PromoCardToUnlock.PromoIdentifier;
				Analytics.LogVariantUnlocked(promoIdentifier);
				if (PromoUnlockPanel != null)
				{
					UIPromoUnlockPanel panel = PromoUnlockPanel.GetComponent<UIPromoUnlockPanel>();
					panel.Show(unlockAction);
				}

				// Set Persistent Property.
				UIGameView.Instance.SetPersistentValueInPlayerPrefs(unlockAction.PromoCardUnlockedPropertyKey, true);

				// Award variant achievement.
				AchievementHelper.AwardVariantAchievement(promoIdentifier);
			}
			yield return null;
		}
	}
}
