/*
 * Presents power use in two stages. Before the power runs, it starts hero-specific audio effects
 * chosen by the card and by which turn taker uses it. Before its changes are applied, it shows a
 * prompt naming the user and the power. The effect coroutines are started without being awaited,
 * so the action carries on while they play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	public class UIUsePowerAction : UIGameAction
	{
		public override bool ImplementsWillPerformAction
		{
			get { return true; }
		}

		public override IEnumerator WillPerformAction()
		{
			UsePowerAction action = gameAction as UsePowerAction;

			// Powers contributed from a card source play no effect; only a card's own powers reach
			// the checks below.
			if (!action.Power.IsContributionFromCardSource)
			{
                Card card = action.Power.CardController.CardWithoutReplacements;
                string perspectiveTurnTakerIdentifier = action.Power.TurnTakerController.TurnTaker.Identifier;

                if(card.Owner.Identifier == "TheArgentAdept")
                {
                    if(perspectiveTurnTakerIdentifier == "TheArgentAdept")
                    {
                        // The effect name uses the promo identifier when present, else the plain
                        // identifier, so promo variants map to their own effects.
                        string effectIdentifier = "Power-" + card.PromoIdentifierOrIdentifier;
                        StartCoroutine(EffectsHelper.PlayEffectDuckingMusic(effectIdentifier, perspectiveTurnTakerIdentifier));
                    }
                    else if(perspectiveTurnTakerIdentifier == "Guise")
                    {
                        string effectIdentifier = "GuisePower-" + card.PromoIdentifierOrIdentifier;
                        StartCoroutine(EffectsHelper.PlayGuiseEffect(effectIdentifier, 1f));
                    }
                }
                else if(card.Identifier == "MrFixerCharacter" && !card.IsPromoCard && perspectiveTurnTakerIdentifier == "Guise")
                {
                    StartCoroutine(EffectsHelper.PlayGuiseEffect("GuiseCanDoStrike", 0.333f));
                }
                else if(card.Definition.PromoIdentifier == "SantaGuiseCharacter" && action.Power.Index == 1)
                {
                    StartCoroutine(EffectsHelper.PlayGuiseEffect("SantaGuiseOpenGifts", 1f));
                }
            }

			yield return null;
		}

		public override bool ImplementsWillApplyActionChanges
		{
			get { return true; }
		}

		public override IEnumerator WillApplyActionChanges()
		{
			UsePowerAction action = gameAction as UsePowerAction;

			if (action.IsSuccessful)
			{
				// The title defaults to the power's card. A copied power names the card it was
				// copied from, and a hero character card's power names its card source when
				// contributed, or otherwise its body text joined with commas.
				string powerName = action.Power.CardController.Card.Title;

				if (action.Power.CopiedFromCardController != null)
				{
					powerName = action.Power.CopiedFromCardController.Card.Title;
				}
				else if (action.Power.CardController.Card.IsHeroCharacterCard)
				{
					if (action.Power.IsContributionFromCardSource)
					{
						powerName = action.Power.CardSource.Card.Title;
					}
					else if (action.Power.CardController.Card.IsHero)
					{
						powerName = action.Power.CardController.CardWithoutReplacements.Definition.Body.ToRecursiveString(", ");
					}
				}

				// The turn taker's name is wrapped in italic markup within the prompt text.
				yield return StartCoroutine(UIGameView.Instance.ShowPromptForDuration("[i]" + action.Power.TurnTakerController.Name + "[/i] uses " + powerName + "!", GameConstants.PromptDuration));
			}
		}
	}
}
