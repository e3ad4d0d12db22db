/*
 * Rebuilds a card's text area from its definition. CreateCardBody clears the area, picks which
 * face to show, then adds items by card kind: ability lines for plain cards, a power box for a
 * hero character's front, incapacitated and body boxes for its back, power items for others, and
 * challenge, advanced, gameplay, setup and keyword boxes for villain characters. SetupBox and
 * SetupCardBodyItem create each item from a prefab, fill its label and register it with the area,
 * so items stack in call order. Afterwards every depth tracker under the area takes the area's
 * depth item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UICardBodyFactory : MonoBehaviour
	{
		/// <summary>
		/// overrideFlipped replaces card.IsFlipped when choosing the face. resolveH goes to
		/// template replacement, is inverted for nemesis icons, and affects whether challenge and
		/// advanced boxes show. overrideShowChallenge and overrideShowAdvanced win over those
		/// rules.
		/// </summary>
		public static void CreateCardBody(UICardBodyArea cardBodyArea, Card card, bool resolveH, bool? overrideFlipped = null, IEnumerable<Power> additionalPowers = null, bool useFoilEffect = false, bool isWideCard = false, bool forceNormalCardShape = false, bool showBodyText = true, bool? overrideShowAdvanced = null, bool? overrideShowChallenge = null)
		{
			cardBodyArea.DespawnCardBodyItems();

			bool displayingFlippedFace = overrideFlipped ?? card.IsFlipped;
			IEnumerable<string> bodyTexts = displayingFlippedFace ? card.Definition.FlippedBody : card.Definition.Body;
			IEnumerable<string> powerTexts = displayingFlippedFace ? card.Definition.FlippedPowers : card.Definition.Powers;

			// Character cards count as characters here unless their identifier is "TheTalisman",
			// which takes the plain-card path.
			bool characterNotTalismanCard = card.IsCharacter && card.Identifier != "TheTalisman";


			if(!characterNotTalismanCard)
			{
				// Ability text
				foreach (string text in bodyTexts)
				{
					// One ability item per body string.
					SetupCardBodyItem<UIAbilityCardBodyItem>(cardBodyArea, card, UICardViewFactory.CardPrefabs.AbilityCardBodyItemPrefab, text, resolveH: resolveH);
				}
			}

			// Skipped only for character cards when showBodyText is false.
			if (!(!showBodyText && card.IsCharacter))
			{
				if (card.IsHero && card.Owner.IsHero && characterNotTalismanCard)
				{
					if (!displayingFlippedFace)
					{
						// All powers go into one box joined by blank lines. Example: ["A", "B"]
						// becomes "A\n\nB".
						string powerText = powerTexts.FirstOrDefault();
						if (powerText != null)
						{
							if (powerTexts.Count() > 1)
							{
								foreach (string text in powerTexts.Skip(1))
								{
									powerText = powerText + "\n\n" + text;
								}
							}
							UICardBodyBox box = SetupCardBodyItem<UICardBodyBox>(cardBodyArea, card, UICardViewFactory.CardPrefabs.HeroCardBodyBoxPrefab, powerText, resolveH: resolveH);

							// The header is the first body text, so at least one body text is
							// required; First throws otherwise.
							box.HeaderLabel.text = bodyTexts.First();
							box.BackgroundSprite.color = HexColor.HexToRGB(card.BackgroundColor);
							if (box.KeywordLabel != null && box.KeywordSprite != null)
							{
								box.KeywordSprite.gameObject.SetActive(card.Definition.Keywords.Count() > 0);
								box.KeywordLabel.text = card.Definition.Keywords.ToRecursiveString(", ");
							}

							UISprite[] iconSprites = useFoilEffect ? box.FoilNemesisIconSprites : box.NemesisIconSprites;
							UICardViewFactory.UpdateNemesisIcons(card, iconSprites, !resolveH, 1, overrideFlipped: overrideFlipped);

							box.UseFoilSprites(useFoilEffect);

							if (powerTexts.Count() > 1)
							{
								foreach (string text in powerTexts.Skip(1))
								{
									// For each power after the first, a copy of PowerLabel is
									// added as its own child, with its top anchor at -62.
									GameObject newPowerText = NGUITools.AddChild(box.PowerLabel.gameObject, box.PowerLabel.gameObject);
									UILabel newLabel = newPowerText.GetComponent<UILabel>();

									newLabel.topAnchor.absolute = -62;
								}
							}



							// Each extra power gets its own box below the main one. Its header is
							// the source card's title, and its color comes from the source's turn
							// taker when there is one, otherwise from this card. The label moves
							// down 20 at both edges.
							if (additionalPowers != null)
							{
								foreach (Power power in additionalPowers)
								{
									box = SetupCardBodyItem<UICardBodyBox>(cardBodyArea, card, UICardViewFactory.CardPrefabs.HeroCardBodyBoxPrefab, power.Description, resolveH: resolveH);
									box.HeaderLabel.text = power.CardSource.Card.Title;
									if (box.KeywordSprite != null)
									{
										box.KeywordSprite.gameObject.SetActive(false);
									}
											
									string backgroundColor = card.BackgroundColor;
									TurnTakerController ttc = power.CardSource.TurnTakerController;
									if(ttc != null)
									{
										backgroundColor = ttc.TurnTaker.BackgroundColor;
									}

									box.BackgroundSprite.color = HexColor.HexToRGB(backgroundColor);
									box.label.topAnchor.absolute += 20;
									box.label.bottomAnchor.absolute += 20;
									box.label.ResetAndUpdateAnchors();
								}
							}
						}
						else
						{
							// The 15-pixel spacing stays on the area for later additions. Gameplay
							// is added before setup.
							cardBodyArea.AnchorSpacing = 15;
							SetupBox(cardBodyArea, card, card.Definition.Gameplay, "game play", resolveH);
							SetupBox(cardBodyArea, card, card.Definition.Setup, "setup", resolveH);
						}
					}
					else
					{
						if (card.IncapacitatedAbilities.Count() > 0)
						{
							// Templates are replaced here with the marker color, so the box is
							// created with replaceTemplates false.
							var incapacitatedAbilitiesText = card.IncapacitatedAbilities.Select(a => "[000000]{[-] " + UICardViewFactory.ReplaceTemplates(card, a.Text, resolveH, true, "000000")).ToRecursiveString("\n\n");

							bool isGuise = card.Identifier == "GuiseCharacter" && !card.IsPromoCard;
							if(isGuise)
							{
								// Only this item is anchored top-down. The area is left bottom-up
								// afterward, whatever its earlier setting.
								cardBodyArea.AnchorToTop = true;
							}

							UICardBodyBox box = SetupCardBodyItem<UICardBodyBox>(cardBodyArea, card, UICardViewFactory.CardPrefabs.CardBodyBoxPrefab, incapacitatedAbilitiesText, replaceTemplates:false, resolveH:resolveH);

							if(isGuise)
							{
								cardBodyArea.AnchorToTop = false;

								// This is special handling for guises, which unfortunately need to allocate quite a lot of vertical space to match the design of art we got.
								UIWidget bg = box.GetComponent<UIWidget>();
								bg.SetAnchor(cardBodyArea.transform);

								if(!card.IsFoilVersion)
								{
                                    // Non-foil guises hide the box's background and border, shift
                                    // it 10 left, tilt it 9 degrees and use a top-pivoted 33-point
                                    // label.
                                    box.BackgroundSprite.gameObject.SetActive(false);
                                    box.BackgroundBorderSprite.gameObject.SetActive(false);

                                    bg.leftAnchor.absolute = 10;
									box.label.topAnchor.absolute = -15;
									bg.ResetAndUpdateAnchors();

									box.transform.localRotation = Quaternion.Euler(0, 0, 9);

									box.label.pivot = UIWidget.Pivot.Top;
									box.label.fontSize = 33;
								}
								else
								{
									// Foil guises stretch the area and box to the full width and
									// clamp the label text. The background bottom is set to +17,
									// the negation of the label's -17.
									cardBodyArea.widget.leftAnchor.relative = 0f;
									cardBodyArea.widget.rightAnchor.relative = 1f;

									cardBodyArea.widget.ResetAndUpdateAnchors();

									bg.leftAnchor.absolute = 0;
									bg.rightAnchor.absolute = 0;
									bg.ResetAndUpdateAnchors();

									box.label.topAnchor.absolute = -15;
									box.label.bottomAnchor.absolute = -17;
									box.label.fontSize = 32;
									box.label.overflowMethod = UILabel.Overflow.ClampContent;

									box.BackgroundSprite.color = HexColor.HexToRGB(card.BackgroundColor);

                                    box.BackgroundSprite.bottomAnchor.absolute = -box.label.bottomAnchor.absolute;
								}

								box.label.ResetAndUpdateAnchors();
							}
							else
							{
								box.label.fontSize = 28;
								box.BackgroundSprite.color = HexColor.HexToRGB(card.BackgroundColor);

								box.UseFoilSprites(useFoilEffect);
							}

							box.HeaderLabel.gameObject.SetActive(false);
						}

						// For an owner with identifier "TheSentinels", the body box is centered
						// and narrowed to the middle 60% (0.2 to 0.8).
						if (bodyTexts != null && bodyTexts.Count() > 0)
						{
							UICardBodyBox box = SetupBox(cardBodyArea, card, bodyTexts, null, resolveH);
							if (box != null && card.Owner.Identifier == "TheSentinels")
							{
								box.label.alignment = NGUIText.Alignment.Center;

								box.widget.leftAnchor.relative = 0.2f;
								box.widget.rightAnchor.relative = 0.8f;

								box.widget.ResetAndUpdateAnchors();
							}
						}
					}
				}
				else
				{
					foreach (string text in powerTexts)
					{
						SetupCardBodyItem<UIPowerCardBodyItem>(cardBodyArea, card, UICardViewFactory.CardPrefabs.PowerCardBodyItemPrefab, text, resolveH: resolveH);
					}

					foreach (var ability in card.Definition.ActivatableAbilities)
					{
						// Each activatable ability shows its underlined name followed by a colon
						// as the header.
						SetupCardBodyItem<UIPowerCardBodyItem>(cardBodyArea, card, UICardViewFactory.CardPrefabs.PowerCardBodyItemPrefab, ability.Text, resolveH: resolveH, overrideHeaderLabel: "[u]"+ability.Name+"[/u]:");
					}
				}

				if (card.IsVillain || card.Owner.IsVillain)
				{
					if (characterNotTalismanCard)
					{
						// For a villain team pair, the challenge, advanced, gameplay and setup
						// boxes appear only on the right side. The keyword box is shown on the
						// wide-card side (the left side, or a team card forced to the normal shape).
						if (!card.IsVillainTeam || !isWideCard)
						{
							// A non-team villain passes both this test and the keyword test below;
							// a team card passes exactly one, depending on isWideCard.
							string challengeTitle = "Challenge - " + card.Definition.ChallengeTitle;
							string frontChallengeText = card.Definition.ChallengeText.ToRecursiveString("\n\n");
							// The flipped face falls back to the front challenge text when no
							// flipped text exists.
							string backChallengeText = card.Definition.FlippedChallengeText.Count() > 0 ? card.Definition.FlippedChallengeText.ToRecursiveString("\n\n") : frontChallengeText;
							string challengeText = displayingFlippedFace ? backChallengeText : frontChallengeText;
							// Shown outside a game, in challenge mode, or when resolveH is false.
							// It is hidden when empty, and on the flipped face of a villain team
							// character.
							bool showChallengeText = (challengeText != null &&
												(card.Owner.Game == null || card.Owner.IsChallenge || !resolveH) &&
												(!card.IsVillainTeamCharacter || !displayingFlippedFace) &&
												challengeText.Length > 0);
							if(overrideShowChallenge != null)
							{
								showChallengeText = (bool) overrideShowChallenge;
							}
							if (showChallengeText)
							{
								SetupBox(cardBodyArea, card, new string[] { challengeText }, challengeTitle, resolveH);
							}

							string advancedText = displayingFlippedFace ? card.Definition.FlippedAdvanced : card.Definition.Advanced;
							bool showAdvancedText = (advancedText != null && (card.Owner.Game == null || card.Owner.IsAdvanced || !resolveH));
							if(overrideShowAdvanced != null)
							{
								showAdvancedText = (bool) overrideShowAdvanced;
							}
							if (showAdvancedText)
							{
								SetupBox(cardBodyArea, card, new string[] { advancedText }, "advanced", resolveH);
							}

							IEnumerable<string> gameplayText = displayingFlippedFace ? card.Definition.FlippedGameplay : card.Definition.Gameplay;
							// This only decides whether the gameplay box gets a title; the box is
							// still added, headerless when the title is null.
							bool showGameplay = true;
							if(overrideFlipped == null)
							{
								showGameplay = !card.IsIncapacitatedOrOutOfGame;
							}
							else if(overrideFlipped == true)
							{
								showGameplay = !card.IsEnneadCharacter && !card.IsVillainTeam;
							}
							string gameplayTitle = showGameplay ? "game play" : null;
							SetupBox(cardBodyArea, card, gameplayText, gameplayTitle, resolveH);
							
							if (!displayingFlippedFace)
							{
								SetupBox(cardBodyArea, card, card.Definition.Setup, "setup", resolveH);
							}
						}

						if (!card.IsVillainTeam || isWideCard)
						{
							if(card.IsVillainTeam && forceNormalCardShape && displayingFlippedFace)
							{
								// A team card forced to the normal shape shows its flipped
								// gameplay, untitled, before the keyword box.
								SetupBox(cardBodyArea, card, card.Definition.FlippedGameplay, null, resolveH);
							}
							IEnumerable<string> keywords = displayingFlippedFace ? card.Definition.FlippedKeywords : card.Definition.Keywords;
							string headerText = keywords.ToCommaList();
							// The keywords become the header, and the body text is italic,
							// centered and narrowed to the middle 60%.
							UICardBodyBox box = SetupBox(cardBodyArea, card, bodyTexts, headerText, resolveH);
							if (box != null)
							{
								box.label.alignment = NGUIText.Alignment.Center;
								box.label.text = "[i]" + box.label.text + "[/i]";

								box.widget.leftAnchor.relative = 0.2f;
								box.widget.rightAnchor.relative = 0.8f;
								box.widget.ResetAndUpdateAnchors();

								box.HeaderLabel.ResetAndUpdateAnchors();

								UICardViewFactory.UpdateNemesisIcons(card, box.NemesisIconSprites, !resolveH, 2, overrideFlipped: overrideFlipped);
							}
						}
					}
				}

				UIWidgetRelativeDepthUnit relativeDepthTracker = cardBodyArea.GetComponent<UIWidgetRelativeDepthUnit>();
				// Inactive children are included, so trackers on hidden items also take the area's
				// depth item.
				UIWidgetRelativeDepthUnit[] descendantRelativeDepthTrackers = cardBodyArea.GetComponentsInChildren<UIWidgetRelativeDepthUnit>(true);

				foreach (var descendantTracker in descendantRelativeDepthTrackers)
				{
					descendantTracker.depthItem = relativeDepthTracker.depthItem;
				}
			}
		}

		/// <summary>
		/// Returns null when texts is null or empty, so callers check the result. Texts are joined
		/// with "{BR}{BR}" before template replacement.
		/// </summary>
		private static UICardBodyBox SetupBox(UICardBodyArea cardBodyArea, Card card, IEnumerable<string> texts, string heading, bool resolveH)
		{
			if (texts != null && texts.Count() > 0)
			{
				var combinedText = texts.ToRecursiveString("{BR}{BR}");
				UICardBodyBox cardBodyBox = SetupCardBodyItem<UICardBodyBox>(cardBodyArea, card, UICardViewFactory.CardPrefabs.CardBodyBoxPrefab, combinedText, resolveH: resolveH);
				if (heading != null && heading != string.Empty)
				{
					cardBodyBox.HeaderLabel.gameObject.SetActive(true);
					cardBodyBox.HeaderLabel.text = heading;


					// The label's size is refreshed first so that width is current. The right
					// anchor is then pinned to the left anchor's target at left offset plus width,
					// so the header is as wide as its text.
					cardBodyBox.HeaderLabel.UpdateNGUIText();
					cardBodyBox.HeaderLabel.rightAnchor.target = cardBodyBox.HeaderLabel.leftAnchor.target;
					cardBodyBox.HeaderLabel.rightAnchor.relative = 0;
					cardBodyBox.HeaderLabel.rightAnchor.absolute = cardBodyBox.HeaderLabel.leftAnchor.absolute + cardBodyBox.HeaderLabel.width;

					cardBodyBox.HeaderLabel.ResetAndUpdateAnchors();

					cardBodyBox.name = heading;
				}
				else
				{
					cardBodyBox.HeaderLabel.gameObject.SetActive(false);

					// Without a header, the top edges of the background and border move down 8
					// pixels.
					int headerHeight = 8;
					cardBodyBox.BackgroundSprite.topAnchor.absolute -= headerHeight;
					cardBodyBox.BackgroundBorderSprite.topAnchor.absolute -= headerHeight;
				}
                cardBodyBox.BackgroundSprite.color = HexColor.HexToRGB(card.BackgroundColor);

                return cardBodyBox;
			}
			return null;
		}

		/// <summary>
		/// Instantiates the prefab under the area and activates it, then reads the T component. The
		/// header override applies only when T is exactly UIPowerCardBodyItem. Villain team
		/// character cards get text 8 points larger, and every label is white before the item is
		/// stacked.
		/// </summary>
		private static T SetupCardBodyItem<T>(UICardBodyArea cardBodyArea, Card card, Transform prefab, string text, bool replaceTemplates = true, bool resolveH = true, string overrideHeaderLabel = null) where T : UICardBodyItem
		{
			GameObject cardBodyItemGO = NGUITools.AddChild(cardBodyArea.gameObject, prefab.gameObject);
			NGUITools.SetActive(cardBodyItemGO, true);
			T cardBodyItem = cardBodyItemGO.GetComponent<T>();

			if(overrideHeaderLabel != null && typeof(T) == typeof(UIPowerCardBodyItem))
			{
				UIPowerCardBodyItem powerItem = cardBodyItem as UIPowerCardBodyItem;
				powerItem.HeaderLabel.text = overrideHeaderLabel;
			}

            if (replaceTemplates)
            {
                cardBodyItem.label.text = UICardViewFactory.ReplaceTemplates(card, text, resolveH);
            }
            else
            {
                cardBodyItem.label.text = text;
            }

            if(card.IsVillainCharacterCard && card.IsVillainTeam)
            {
                cardBodyItem.label.fontSize += 8;
            }

            cardBodyItem.label.color = Color.white;

			if(cardBodyArea != null)
			{
				cardBodyArea.AddItem(cardBodyItem);
			}

			return cardBodyItem;
		}
	}
}
