/*
 * Shows a decision's extra-info text and tints the background by the source card's kind: hero,
 * environment or villain. When the text is empty it changes nothing, so UIDecisionDialog hides it
 * itself.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIDecisionExtraInfo : MonoBehaviour
	{
		#region Fields
		public UILabel ExtraInfoLabel;
		public UISprite BackgroundSprite;
		#endregion

		#region Methods
		public void ShowForDecision(IDecision decision)
		{
			Func<string> info = decision.ExtraInfo;
			// ExtraInfo is invoked again to set the label. If the source card matches none of the
			// three kinds, the previous background color is kept.
			if (info != null && !string.IsNullOrEmpty(info()))
			{
				ExtraInfoLabel.text = info();
				if (decision.CardSource != null)
				{
					if (decision.CardSource.Card.IsHero)
					{
						BackgroundSprite.color = GameConstants.HeroBackgroundColor;
					}
					else if (decision.CardSource.Card.IsEnvironment)
					{
						BackgroundSprite.color = GameConstants.EnvironmentBackgroundColor;
					}
					else if (decision.CardSource.Card.IsVillain)
					{
						BackgroundSprite.color = GameConstants.VillainBackgroundColor;
					}
				}
				gameObject.SetActive(true);
			}
		}
		#endregion
	}
}
