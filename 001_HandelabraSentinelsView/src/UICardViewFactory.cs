/*
 * Builds NGUI card views for engine Card objects at three sizes (small, full and micro) and
 * refreshes parts of them later. CreateCard picks a prefab from the card's kind and identifier and
 * instantiates it under a parent, which defaults to the scene's UIRoot. It then fills in the
 * title, keywords, icons, magic number, flavor text, body areas, image, HP view and cards
 * underneath, mostly through the public helpers below, which callers can also run again on an
 * existing view. ShouldShowCardBack is the shared face-down test behind prefab choice, sprite
 * naming and back-texture loading. ReplaceTemplates turns "{...}" tokens in card text into names,
 * evaluated H expressions or icon glyphs, using Evaluate for the arithmetic.
 */
using System;
using System.IO;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
	/// <summary>
	/// Derives from MonoBehaviour, but every member is static, so callers use the type directly and
	/// no per-instance state is involved.
	/// </summary>
	public class UICardViewFactory : MonoBehaviour
	{
        /// <summary>
        /// NGUI color tag put in front of H glyphs and evaluated H values by ReplaceTemplates when
        /// changeColors is true; "[-]" closes it.
        /// </summary>
        public const string HColorCode = "[041163]";
        /// <summary>
        /// Color tag put in front of the glyphs from TemplateSpecialCharacters; ReplaceTemplates
        /// adds it whatever changeColors is.
        /// </summary>
        public const string WhiteColorCode = "[FFFFFF]";
        /// <summary>
        /// Code points turned into single-glyph strings with char.ConvertFromUtf32 and placed in
        /// label text in place of template keys.
        /// </summary>
        public const int MagicNumberIconSpecialCharacter = 194;
        public const int HSpecialCharacter = 211;
        public const int SunIconSpecialCharacter = 205;
        public const int ElementsIconSpecialCharacter = 180;
        public const int AnkhIconSpecialCharacter = 206;
        public const int CrocodileIconSpecialCharacter = 223;
        public const int GazelleIconSpecialCharacter = 8721;
        public const int RhinocerosIconSpecialCharacter = 937;
        public const int FilterIconSpecialCharacter = 165;

        /// <summary>
        /// Keys are the text between the braces of a template, compared case-sensitively, so
        /// "{Sun}" does not hit the "sun" entry. ReplaceTemplates checks this table only after name
        /// lookups and the H rules, so a key that is also a turn taker or card identifier becomes
        /// that name instead.
        /// </summary>
        public static Dictionary<string, int> TemplateSpecialCharacters = new Dictionary<string, int>()
        {
            { "magic", MagicNumberIconSpecialCharacter },
            { "sun", SunIconSpecialCharacter },
            { "elements", ElementsIconSpecialCharacter },
            { "ankh", AnkhIconSpecialCharacter },
            { "crocodile", CrocodileIconSpecialCharacter },
            { "gazelle", GazelleIconSpecialCharacter },
            { "rhinoceros", RhinocerosIconSpecialCharacter },
            { "filter", FilterIconSpecialCharacter },
        };

        // Some cards use a bespoke prefab (named prefab/FullCard_{identifier}) when they are displayed at full size.
        // These are typically sprites that need to differ from other cards the the same shape,
        // for example ad villain/hero character cards in cases like Kismet, Otesia, and Skyscraper
        //  (which all need a separate HP sprite), or cards with an unusual card body text.
        private static HashSet<string> SpecialFullCardPrefabs = new HashSet<string>()
        {
            "Anubis",
            "LostInThePast",
            "SafeHouse",
            "SelfDestructSequence",
            "TheShrineOfTheEnnead",
            "TheTalisman",
            "BloodswornColosseum",
            "CrowdsFavor",
            "LookWhatIFound",
            "GuiseCharacter",
        };

        /// <summary>
        /// CreateCard checks this set before SpecialFullCardPrefabs. A foil copy whose identifier
        /// is in both sets therefore loads "Prefabs/FullCard_{id}_Foil" and never the plain bespoke
        /// full prefab.
        /// </summary>
        private static HashSet<string> SpecialFoilFullCardPrefabs = new HashSet<string>()
        {
            "GuiseCharacter",
        };

        // Some cards use a bespoke prefab (named prefab/SmallCard_{identifier}) when they are displayed at icon size.
        private static HashSet<string> SpecialSmallCardPrefabs = new HashSet<string>()
        {
            "BloodswornColosseum",
            "CrowdsFavor",
            "SkyScraperTinyCharacter",
            "ExtremistSkyScraperTinyCharacter",
        };

        /// <summary>
        /// Bespoke prefabs loaded as "Prefabs/MicroCard_{id}" for micro-size views; every other
        /// micro card uses CardPrefabs.MicroCardPrefab.
        /// </summary>
        private static HashSet<string> SpecialMicroCardPrefabs = new HashSet<string>()
        {
            "CrowdsFavor",
        };

        /// <summary>
        /// Typographic opening and closing double quotes that PopulateFlavorText puts around quoted
        /// flavor lines.
        /// </summary>
        private static string LeftQuote = char.ConvertFromUtf32(0x201C);
        private static string RightQuote = char.ConvertFromUtf32(0x201D);

        /// <summary>
        /// Stored on UICardView.CardType. It steers prefab choice, the magic number sprite base
        /// name, deck atlas loading, the "Micro" sprite suffix and micro background tinting.
        /// </summary>
        public enum CardType
		{
			SmallCard,
			FullCard,
            MicroCard
        };
		
		/// <summary>
		/// Set of shared prefabs that CreateCard reads without a null check, so it must be assigned
		/// before the first card is created. A null prefab field in it leads to the "Could not
		/// select a transform" error and a null return.
		/// </summary>
		public static UICardPrefabs CardPrefabs;

        // Keeps the UI card view object from being used and cleans up things referring to it
        public static void DestroyCardView(UICardView cardView)
        {
            // A null view does nothing, so callers may pass views that were never created.
            if (cardView != null)
            {
                // Signal that this card is no longer in use
                cardView.IsBeingDestroyed = true;

                // Clear it from being displayed visually
                cardView.transform.parent = null;
                // Object.Destroy only takes effect at the end of the frame. Detaching the view and
                // moving it far away keeps it from being seen or laid out with its old siblings
                // until then.
                cardView.transform.localPosition = new Vector3(10000, 10000, 0);

                // Get rid of the GameObject
                UnityEngine.Object.Destroy(cardView.gameObject);
            }
        }

		/// <summary>
		/// Returns the new card GameObject, or null when the card is null or no prefab fits its
		/// kind and size. overrideFlipped forces the front (false) or back (true) in place of the
		/// card's own state. resolveH controls whether H templates are computed.
		/// forceNormalCardShape makes villain team character cards use the normal-width layout. The
		/// other flags limit which related cards and body text get populated.
		/// </summary>
		public static GameObject CreateCard(Handelabra.Sentinels.Engine.Model.Card card,
		                                    CardType cardType,
		                                    GameObject parent = null,
		                                    bool resolveH = true,
                                            bool useDeckAtlas = true,
                                            bool loadBackTexture = false,
                                            bool showParent = false,
                                            bool showNextToCards = true,
                                            bool? overrideFlipped = null,
                                            UICardLocation cardLocation = null,
                                            bool repositionContainer = true,
                                            bool showCardsUnder = true,
                                            bool forceNormalCardShape = false,
                                            bool showCardBody = true,
                                            bool? overrideShowAdvanced = null,
                                            bool? overrideShowChallenge = null)
		{
            // Checked before anything else, because every later step reads card.Definition,
            // card.ParentDeck and the card's type flags.
            if(card == null)
            {
                Debug.LogError("CreateCard called with null card!");
                return null;
            }

            // The definition identifier names the GameObject, while the promo-or-plain identifier
            // picks bespoke prefabs and sprites.
            string cardIdentifier = card.Definition.Identifier;
            string deckIdentifier = card.ParentDeck.Identifier;
            string promoIdentifier = card.PromoIdentifierOrIdentifier;

            // Foil rendering needs both a foil copy and the global setting. The parent's panel
            // must then generate normals before the card is added under it.
            bool useFoil = card.IsFoilVersion && GameConstants.ShouldUseFoilEffect();
            if(useFoil)
            {
                UpdatePanelNormalSetting(parent);
            }

            GameObject cardObject = null;
            Transform prefabToUse = null;

            // Some cards, like Extremist, create a second back side that should always be shown face down
            // For cards that are face down need to have the back texture loaded
            if(!card.IsCharacter && ShouldShowCardBack(card, overrideFlipped))
            { 
                // Forcing loadBackTexture here makes UpdateImageForCardView load the deck back
                // texture for face-down non-character cards. Character cards are left out and keep
                // their own image for the flipped side.
                loadBackTexture = true;
            }

            // The Talisman is laid out like a regular card even though it is a character card
            bool isCharacter = card.IsCharacter && cardIdentifier != "TheTalisman";

            // The order of the checks decides ties. For example, a face-down hero card with hit
            // points gets SmallCardFlippedPrefab (when one is assigned), not
            // SmallHeroHPCardPrefab. A non-character villain card with HitPoints 5 gets
            // SmallVillainHPCardPrefab, and the same card without hit points gets
            // SmallVillainCardPrefab. A card that fits none of the branches leaves prefabToUse
            // null.
            if(cardType == CardType.SmallCard)
            {
                // ShouldUseSmallCardFlippedPrefab also returns true for non-target character
                // cards, so these take this branch even when face up.
                if(CardPrefabs.SmallCardFlippedPrefab != null && ShouldUseSmallCardFlippedPrefab(card, overrideFlipped))
                {
                    prefabToUse = CardPrefabs.SmallCardFlippedPrefab;
                }
                else if(SpecialSmallCardPrefabs.Contains(card.PromoIdentifierOrIdentifier))
                {
                    // Resources.Load returns null when no prefab of that name exists, which ends
                    // in the error-and-null path below.
                    string prefabName = string.Format("Prefabs/SmallCard_{0}",
                                                          card.PromoIdentifierOrIdentifier);
                    prefabToUse = Resources.Load<Transform>(prefabName);
                }
                else if(isCharacter)
                {
                    // Uses the isCharacter flag worked out above, so the card excluded there falls
                    // through to the hero, villain or environment checks.
                    prefabToUse = CardPrefabs.SmallCharacterHPCardPrefab;
                }
                else if(card.IsHero)
                {
                    // The HP and non-HP variants differ by whether the definition gives the card
                    // hit points.
                    prefabToUse = card.HitPoints.HasValue ? CardPrefabs.SmallHeroHPCardPrefab : CardPrefabs.SmallHeroCardPrefab;
                }
                else if(card.IsVillain)
                {
                    prefabToUse = card.HitPoints.HasValue ? CardPrefabs.SmallVillainHPCardPrefab : CardPrefabs.SmallVillainCardPrefab;
                }
                else if(card.IsEnvironment)
                {
                    prefabToUse = card.HitPoints.HasValue ? CardPrefabs.SmallEnvironmentHPCardPrefab : CardPrefabs.SmallEnvironmentCardPrefab;
                }
                else if(card.IsTitle)
                {
                    prefabToUse = CardPrefabs.SmallTitleCardPrefab;
                }
            }
            else if(cardType == CardType.FullCard)
            {
                // Unlike the small branch, the full branch checks title before hero and villain.
                // The hero check needs both the card and its owner to be heroes, while the villain
                // check accepts either one. A non-villain card owned by a villain turn taker
                // therefore gets the villain frame. Both checks read card.Owner, so a card with no
                // owner can't reach them.
                if(card.IsFoilVersion && SpecialFoilFullCardPrefabs.Contains(card.PromoIdentifierOrIdentifier))
                {
                    string prefabName = string.Format("Prefabs/FullCard_{0}_Foil",
                                                          card.PromoIdentifierOrIdentifier);
                    prefabToUse = Resources.Load<Transform>(prefabName);
                }
                else if(SpecialFullCardPrefabs.Contains(card.PromoIdentifierOrIdentifier))
                {
                    string prefabName = string.Format("Prefabs/FullCard_{0}",
                                                          card.PromoIdentifierOrIdentifier);
                    prefabToUse = Resources.Load<Transform>(prefabName);
                }
                else if(card.IsTitle)
                {
                    prefabToUse = CardPrefabs.FullTitleCardPrefab;
                }
                else if(card.IsHero && card.Owner.IsHero)
                {
                    prefabToUse = isCharacter ? CardPrefabs.FullHeroCharacterCardPrefab : CardPrefabs.FullHeroCardPrefab;
                }
                else if(card.IsVillain || card.Owner.IsVillain)
                {
                    if (isCharacter)
                    {
                        // A villain team character card gets the wide team prefab unless
                        // forceNormalCardShape asks for the normal character frame.
                        prefabToUse = (card.IsVillainTeam && !forceNormalCardShape) ? CardPrefabs.FullVillainTeamCharacterCardPrefab : CardPrefabs.FullVillainCharacterCardPrefab;
                    }
                    else
                    {
                        prefabToUse = CardPrefabs.FullVillainCardPrefab;
                    }
                }
                else if(card.IsEnvironment)
                {
                    prefabToUse = CardPrefabs.FullEnvironmentCardPrefab;
                }
            }
            else if(cardType == CardType.MicroCard)
            {
                // Every micro card gets a prefab, so this size never ends in the "Could not
                // select" error unless a bespoke prefab fails to load.
                if(SpecialMicroCardPrefabs.Contains(card.PromoIdentifierOrIdentifier))
                {
                    string prefabName = string.Format("Prefabs/MicroCard_{0}",
                                                          card.PromoIdentifierOrIdentifier);
                    prefabToUse = Resources.Load<Transform>(prefabName);
                }
                else
                {
                    prefabToUse = CardPrefabs.MicroCardPrefab;
                }
            }

            if(parent == null)
            {
                // FindObjectOfType scans the loaded scene and takes the first UIRoot it finds.
                parent = GameObject.FindObjectOfType<global::UIRoot>().gameObject;
            }

            if(prefabToUse != null)
            {
                // AddChild instantiates the prefab under the parent, and SetActive makes sure the
                // copy is active even if the prefab asset was saved inactive.
                cardObject = NGUITools.AddChild(parent, prefabToUse.gameObject);
                NGUITools.SetActive(cardObject, true);
            }
            else
            {
			    Debug.LogError("Could not select a transform for the card: " + card.Identifier);
                return null;
            }

            // Named after the definition identifier, not the promo identifier, so promo copies
            // share a name with their base card.
            cardObject.name = "Card" + cardIdentifier;

            // Every prefab chosen above must carry a UICardView component; the rest of this method
            // uses it without a null check.
            UICardView cardView = cardObject.GetComponent<UICardView>();
            cardView.Location = cardLocation;
            cardView.CardType = cardType;
            cardView.ResolveH = resolveH;
            cardView.ShowFrontSide(true);
            cardView.Card = card;
            cardView.OverrideFlipped = overrideFlipped;
            // Only villain team cards that are also villain character cards are marked wide.
            cardView.IsWideCard = card.IsVillainTeam && card.IsVillainCharacterCard;

            if(cardView.TitleLabel != null)
            {
                // All titles are stored in lower case to be consistent with tags
                cardView.TitleLabel.text = card.Definition.Title.ToLower();

                // The italic markup only renders when the label has encoding support turned on, so
                // that is switched on first.
                if(card.Definition.ItalicizeTitle)
                {
                    cardView.TitleLabel.supportEncoding = true;
                    cardView.TitleLabel.text = "[i]" + cardView.TitleLabel.text + "[/i]";
                }
            }

            // Each relative depth unit in the new hierarchy is initialized once here, before the
            // remaining widgets are filled in.
            UIWidgetRelativeDepthUnit[] relativeDepthUnits = cardView.GetComponentsInChildren<UIWidgetRelativeDepthUnit>();
		    foreach(UIWidgetRelativeDepthUnit relativeDepthUnit in relativeDepthUnits)
		    {
			    relativeDepthUnit.Initialize();
		    }

            // Runs before the body areas are built. When a card has no keywords, this call raises
            // CardBodyArea's top anchor, and the body created later fills that area.
            UpdateKeywordsForCardView(cardView, overrideFlipped);

            if(cardView.CardIconArea != null)
            {
                cardView.CardIconArea.UpdateIcons(card, overrideFlipped);
            }

            if (cardView.NemesisIconSprites != null)
            {
                // forceShow is true when H is not being resolved, which skips the check that a
                // nemesis is actually in the game.
                UpdateNemesisIcons(card, cardView.NemesisIconSprites, !resolveH, cardView:cardView, overrideFlipped:overrideFlipped);
            }

            if (cardView.TitleIconSprites != null)
            {
                UpdateTitleIcons(card, cardView.TitleIconSprites);
            }

            if(cardView.Card.MagicNumber.HasValue && cardView.MagicNumber != null)
            {
                // For example, magic number 3 gives sprite "SmallMagicNumber3" on a small card and
                // "MagicNumber3" on full and micro cards.
                string baseName = cardType == CardType.SmallCard ? "SmallMagicNumber" : "MagicNumber";

                cardView.MagicNumber.spriteName = baseName + cardView.Card.MagicNumber.Value;

                cardView.MagicNumber.gameObject.SetActive(true);
            }

            if(cardView.FlavorTextLabel != null)
            {
                // The card definition is of some sort (.cs, JSON, etc)
                // The UI card view has flavor text labels
                PopulateFlavorText(card, cardView, resolveH);
            }

            // Here the sprite name only feeds the atlas warning below. UpdateImageForCardView
            // works it out again when it sets the image.
            string spriteName = GetSpriteName(cardView.Card, overrideFlipped);

            if(cardType == CardType.SmallCard
               || cardType == CardType.MicroCard)
            {
                if(useDeckAtlas)
                {
                    // Only small and micro cards draw from the per-deck sprite atlas. A failed
                    // load is logged and creation continues, and UpdateImageForCardView later
                    // shows the title and redownload notice when the sprite is missing.
                    bool loadedFromAtlas = ResourceHelper.LoadSpriteAtlas(cardView.CardImage, card, useFoil);

                    if(!loadedFromAtlas)
                    {
                        Debug.LogWarning("Could not load atlas for deck " + deckIdentifier + " and card " + spriteName);
                    }
                }
            }

            // Marks the view as not using deck atlas sprites, so that state stays recorded on the
            // view for later updates.
            if(!useDeckAtlas)
            {
                cardView.SpritesLoadedFromResources = false;
            }

            // "HitPointsColor" field overrides background color for HP gradient for card - needed to get SKY SCRAPER to look proper
            // Smaller cards don't have HP labels since the background itself represents the HP
            if(card.IsHero && isCharacter && cardType == CardType.FullCard && card.BackgroundColor != null)
            {
                // The definition's HitPointsColor wins over the card's background color. The hex
                // string is turned into a color for the bottom of the HP label gradient.
                var gradientColor = (card.Definition.HitPointsColor != null) ? card.Definition.HitPointsColor : card.BackgroundColor;
				cardView.HPLabel.gradientBottom = HexColor.HexToRGB(gradientColor);
            }

            // Move "HP" label anchor for "smaller" background hero cards like Sky Scraper to make it match the top left grid corner of the card - needed because it messes up some rendering with the "hitpoints" color and overlaps with the "H5" non card end text
            if (!isCharacter && cardType == CardType.FullCard && card.HitPoints.HasValue)
            {
                // Requires full prefabs for cards with hit points to have a TitleLabel. Setting
                // the relative value to 0.8 ends the title at 80% of its anchor target's width.
                cardView.TitleLabel.rightAnchor.relative = 0.8f;
            }

            if (cardView.CardBodyArea != null)
            {
                // A villain team card forced into the normal shape gets the wide body layout in
                // its main body area.
                var isTallFromCustomLogicWideTeamCharacterCard = card.IsVillainTeam && forceNormalCardShape;

                UICardBodyFactory.CreateCardBody(cardView.CardBodyArea,
                                                card,
                                                resolveH,
                                                overrideFlipped,
                                                null,
                                                useFoil,
                                                isWideCard: isTallFromCustomLogicWideTeamCharacterCard,
                                                forceNormalCardShape: forceNormalCardShape,
                                                showBodyText: showCardBody,
                                                overrideShowAdvanced: overrideShowAdvanced,
                                                overrideShowChallenge: overrideShowChallenge);
            }

            if(cardView.LeftSideCardBodyArea != null)
            {
                // The left-side body area, present only on some prefabs, is always laid out as
                // wide.
                UICardBodyFactory.CreateCardBody(cardView.LeftSideCardBodyArea,
                                                 card,
                                                 resolveH,
                                                 overrideFlipped,
                                                 null,
                                                 useFoil,
                                                 isWideCard: true,
                                                 showBodyText: showCardBody,
                                                 overrideShowAdvanced: overrideShowAdvanced,
                                                 overrideShowChallenge: overrideShowChallenge);
            }

            // The text box takes the card's background color only when the card defines one;
            // otherwise the prefab's color stays.
            if(cardView.TextBoxBackground != null && card.BackgroundColor != null)
            {
                cardView.TextBoxBackground.color = HexColor.HexToRGB(card.BackgroundColor);
            }

            if(cardView.FooterTitleLabel != null)
            {
                cardView.FooterTitleLabel.text = card.Definition.FooterTitle;
            }

            if(cardView.FooterBodyLabel != null)
            {
                // FooterBody is flattened into one string with a newline between entries.
                cardView.FooterBodyLabel.text = card.Definition.FooterBody.ToRecursiveString(Environment.NewLine);
            }

            // The image is loaded after the body areas and labels exist. Its success or failure
            // then decides whether TitleLabel and the redownload notice are shown.
            UpdateImageForCardView(cardView, loadBackTexture, overrideFlipped, useDeckAtlas);

            // Get the card view to show the card back side
            // from when it was created
            if(cardType == CardType.FullCard 
                    && !card.IsCharacter 
                    && ShouldShowCardBack(card, overrideFlipped)
                    && cardView != null)
            {
                // Rotate the card so the back side shows properly
                cardView.FullCardDeckBackTexture.flip = UIBasicSprite.Flip.Nothing;

                // Uses the same face-down condition that forced loadBackTexture above, so the deck
                // back texture is already loaded when the back side is shown. Full non-character
                // prefabs that reach this point need a FullCardDeckBackTexture.
                cardView.ShowFrontSide(false);
            }
		
            // Populate any "next to" cards if specified to
            if(cardView.NextToCardLocation != null
               && cardView.Card != null)
            {
                // The two branches are exclusive. When next-to cards exist and are requested, the
                // parent is never shown. When next-to cards are requested but there is no scroll
                // view, neither branch adds anything.
                if(showNextToCards && cardView.Card.NextToLocation.Cards.Count() > 0)
                {
                    if(cardView.Location != null && cardView.Location.scrollView != null)
                    {
                        // Recursive, so cards next to the next-to cards are added too.
                        IEnumerable<Handelabra.Sentinels.Engine.Model.Card> cardsNextTo = cardView.Card.GetAllNextToCards(recursive: true);
                        cardView.NextToCardLocation.AddCardViews(cardsNextTo, false, resolveH:resolveH);
                    }
                }

                // Populate the parent card if specified to and this card is actually next to another card
                else if(showParent && cardView.Card.Location.OwnerCard != null)
                {
                    // showNextToCards is false for the parent so it does not add this card, and
                    // its siblings, back next to itself. Cards under the parent are turned off
                    // before it refreshes.
                    UICardView parentView = cardView.NextToCardLocation.AddCardViewForCard(cardView.Card.Location.OwnerCard, UICardLocation.DepthLocation.BOTTOM, showNextToCards: false);
                    parentView.AllowShowCardsUnder = false;
                    parentView.UpdateCardsUnder();
                    parentView.ApplyRotation();
                }
            }

            // Micro cards have no art frame, so their front sprite is tinted by kind: black for
            // character cards, the hero, villain or environment color otherwise, and the villain
            // color for anything else.
            if(cardType == CardType.MicroCard)
            {
                // Requires a UISprite on CardFrontSide for micro prefabs.
                UISprite spriteForColor = cardView.CardFrontSide.GetComponent<global::UISprite>();

                if(isCharacter)
                {
                    spriteForColor.color = Color.black;
                }
                else if(card.IsHero)
                {
                    spriteForColor.color = GameConstants.HeroBackgroundColor;
                }
                else if(card.IsVillain)
                {
                    spriteForColor.color = GameConstants.VillainBackgroundColor;
                }
                else if(card.IsEnvironment)
                {
                    spriteForColor.color = GameConstants.EnvironmentBackgroundColor;
                }
                else
                {
                    // Non playable cards like decks
                    spriteForColor.color = GameConstants.VillainBackgroundColor;
                }
            }

            if (card.IsVillainTeam && !forceNormalCardShape && cardView.TeamVillainRightSideTexture != null)
            {
                // Load villain team character textures where the image and gradient are stamped on one texture
                string textureName = string.Format("VillainTeamBackground_{0}", card.Definition.ParentDeck.ExpansionIdentifier);
                // For example, expansion identifier "X" gives texture "VillainTeamBackground_X"
                // loaded from bundle "X". A null expansion identifier gives
                // "VillainTeamBackground_" loaded from the core bundle.
                ResourceHelper.LoadTexture(cardView.TeamVillainRightSideTexture, textureName, card.Definition.ParentDeck.ExpansionIdentifier ?? ResourceHelper.CoreAssetBundleIdentifier);
            }

            // HP and cards-under updates come last, after the view's prefab, card and flip
            // override are final.
            cardView.UpdateHPView(false, overrideFlipped);
            cardView.AllowShowCardsUnder = showCardsUnder;
            // repositionContainer lets callers that add many cards skip laying out the container
            // for each one.
            if (repositionContainer)
            {
                cardView.UpdateCardsUnderAndRepositionContainer();
            }
            else
            {
                cardView.UpdateCardsUnder();
            }
            // Tells the NGUI widgets under the new object that their parent hierarchy changed, so
            // they recompute.
            NGUITools.MarkParentAsChanged(cardObject);

            return cardObject;
        }

        /// <summary>
        /// Fills sprites in order with the identifiers of the cards under this card, or under the
        /// owner's "TitleDeck" sub play area for BloodswornColosseum. For example, 2 cards under
        /// and 4 sprites leave sprites 0 and 1 active and 2 and 3 hidden. Cards beyond the sprite
        /// count are skipped. With nothing underneath, a title card shows its own identifier on
        /// sprite 0 and leaves the other sprites unchanged. Any other card hides every sprite.
        /// </summary>
        public static void UpdateTitleIcons(Card card, UISprite[] sprites)
        {
            Location subTitleLabel = card.BelowLocation;
            if(card.Identifier == "BloodswornColosseum")
            {
                subTitleLabel = card.Owner.FindSubPlayArea("TitleDeck");
            }
            // If this card is a title card and has more cards underneath it
            if(subTitleLabel != null && !subTitleLabel.IsEmpty)
            {
                int spriteCounter = 0;
                // Set the relevant sprites to the appropriate identifier
                foreach(Card subtitle in subTitleLabel.Cards)
                {
                    // The loop keeps going past the last sprite without effect, so extra cards are
                    // skipped, not reported.
                    if(spriteCounter < sprites.Length)
                    {
                        UISprite sprite = sprites[spriteCounter];
                        sprite.gameObject.SetActive(true);
                        sprite.spriteName = subtitle.Identifier;
                        spriteCounter++;
                    }
                }

                // Deactivate any sprites remaining  
                for(;spriteCounter < sprites.Length; spriteCounter++)
                {
                    // The counter continues from where the fill stopped, so only unused sprites
                    // are hidden.
                    UISprite sprite = sprites[spriteCounter];
                    sprite.gameObject.SetActive(false);
                }
            }
            else if(card.IsTitle && sprites.Length >= 1)
            {
                // Update the visible title icon to the character title icon
                sprites[0].gameObject.SetActive(true);
                // Needs at least one sprite, checked in the condition above.
                sprites[0].spriteName = card.Identifier;
            }
            else
            {
                foreach(UISprite sprite in sprites)
                {
                    sprite.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Shows one icon per nemesis identifier, hides identifiers with no matching nemesis in the
        /// game, and shrinks the icons when there are many. maxFullSize defaults to 4 for full-size
        /// views or no view, and to 4 for characters and 5 for other cards at smaller sizes.
        /// shrinkFactor defaults to 0.75.
        /// </summary>
        public static void UpdateNemesisIcons(Card card, UISprite[] sprites, bool forceShow, int? maxFullSize = null, float? shrinkFactor = null, UICardView cardView = null, bool? overrideFlipped = null)
        {
            if(maxFullSize == null)
            {
                if(cardView == null || cardView.CardType == UICardViewFactory.CardType.FullCard)
                {
                    maxFullSize = 4;
                }
                else
                {
                    maxFullSize = (card.IsCharacter) ? 4 : 5;
                }
            }

            if(shrinkFactor == null)
            {
                shrinkFactor = 0.75f;
            }

            // Face-down non-character cards never show icons. With no override, incapacitated or
            // out-of-game cards hide them too. An override of false keeps the first result.
            bool showNemesis = card.HasNemesisIcons && !card.IsFaceDownNonCharacter;
            if (showNemesis)
            {
                if (overrideFlipped == null)
                {
                    showNemesis = !card.IsIncapacitatedOrOutOfGame;
                }
                else if (overrideFlipped.Value)
                {
                    // When showing the back side, only villain character cards keep their nemesis icons
                    showNemesis = card.IsVillainCharacterCard && !card.IsEnneadCharacter && !card.IsVillainTeam;
                }
            }

            if (showNemesis)
            {
                int iconCounter = 0;

                // Show the nemesis icons for all copies of this card's NemesisIdentifiers present in the game
                foreach (string nemesisIdentifier in card.NemesisIdentifiers.Reverse())
                {
                    // Defaults to shown when forced, or when the card has no owner or game to
                    // check against.
                    bool show = true;

                    // If card has no owner, then it is in a deck that has not yet been representated by a deck view
                    // But this happens if updating views based on the Game Controller object to show them, so just show it in that case
                    if (!forceShow && card.Owner != null && card.Owner.Game != null)
                    {
                        // Scans every real card in the game once per identifier and keeps the ones
                        // the game counts as nemeses of this card. The identifier is shown only if
                        // one of them lists it too.
                        IEnumerable<Card> otherNemesisForms = (card.Owner.Game.GetAllCards(realCardsOnly: true).Where(c => card.Owner.Game.AreNemeses(c, card)));
                        bool otherFormIsInNemesisList = otherNemesisForms.Any(n => n.NemesisIdentifiers.Contains(nemesisIdentifier));

                        if(!otherFormIsInNemesisList)
                        {
                            show = false;
                        }
                    }

                    // iconCounter only moves on for a shown icon. A hidden identifier's sprite is
                    // therefore deactivated and its slot reused by the next identifier, so visible
                    // icons stay packed at the front.
                    if (iconCounter < sprites.Length)
                    {
                        UISprite sprite = sprites[iconCounter];
                        sprite.gameObject.SetActive(show);
                        // Sprite names are the nemesis identifier with "Icon" appended, looked up
                        // in the sprite's atlas.
                        sprite.spriteName = nemesisIdentifier + "Icon";

                        if (show)
                        {
                            iconCounter++;

                            // When the keywords box is hidden, the icon's bottom edge is anchored
                            // to the top of CardIconArea (relative 1, offset 0) so it doesn't
                            // float where the box would have been.
                            if (cardView != null && cardView.CardIconArea != null && cardView.keywordsBox != null && !cardView.keywordsBox.gameObject.activeSelf)
                            {
                                sprite.bottomAnchor.target = cardView.CardIconArea.transform;
                                sprite.bottomAnchor.relative = 1;
                                sprite.bottomAnchor.absolute = 0;
                                sprite.ResetAndUpdateAnchors();
                            }
                        }
                    }
                    else if (sprites.Length > 0)
                    {
                        // Logged only when at least one sprite exists; a view with an empty array
                        // skips this warning.
                        Debug.LogWarning("Not enough nemesis icon sprites to show " + nemesisIdentifier);
                    }
                }

                if (iconCounter > 1 && !card.IsCharacter && cardView != null && cardView.CardType == UICardViewFactory.CardType.FullCard && cardView.keywordsBox != null)
                {
                    // For example, 3 icons add 132 to the keywords box's right anchor offset on
                    // full non-character cards.
                    cardView.keywordsBox.rightAnchor.absolute += iconCounter * 44;
                    cardView.keywordsBox.ResetAndUpdateAnchors();
                }

                // For example, with maxFullSize 4 and 5 shown icons, a sprite with left offset 40
                // moves to 30, rounded to the nearest integer. Only the shown icons, at indexes
                // below iconCounter, are scaled.
                if (iconCounter > maxFullSize)
                {
                    for (int i = 0; i < iconCounter; i++)
                    {
                        var sprite = sprites[i];
                        sprite.leftAnchor.absolute = Mathf.RoundToInt(sprite.leftAnchor.absolute * shrinkFactor.Value);
                        sprite.rightAnchor.absolute = Mathf.RoundToInt(sprite.rightAnchor.absolute * shrinkFactor.Value);
                        sprite.ResetAndUpdateAnchors();
                    }
                }

                // Disable any other icons that are not in use
                for (; iconCounter < sprites.Length; iconCounter++)
                {
                    // Clears any slots left from an earlier call with more icons.
                    var sprite = sprites[iconCounter];
                    sprite.gameObject.SetActive(false);
                }
            }
            else
            {
                // If this card has nemeses, disable all the associated icons
                foreach (UISprite sprite in sprites)
                {
                    // Null entries are allowed here, unlike on the show path, which reads them
                    // directly.
                    if (sprite != null)
                    {
                        sprite.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the effective flip state (the override if given, else card.IsFlipped)
        /// is true, or when MultiplayerManager.IsClosedHandView reports the card should be hidden.
        /// An override of false therefore doesn't force the front when that check holds.
        /// </summary>
        public static bool ShouldShowCardBack(Handelabra.Sentinels.Engine.Model.Card card, bool? overrideFlipped = null)
        {
            bool isFlipped = card.IsFlipped;
            if (overrideFlipped != null)
            {
                isFlipped = overrideFlipped.Value;
            }

            bool result = isFlipped || MultiplayerManager.IsClosedHandView(card, overrideFlipped);

            return result;
        }

        public static bool ShouldUseSmallCardFlippedPrefab(Handelabra.Sentinels.Engine.Model.Card card, bool? overrideFlipped = null)
        {
            // Cards that show the back side at smaller sizes need to use the smaller card prefab for that
            // to ensure things are positioned and sized properly since the NGUI anchoring does not
            // replicate things exactly
            bool shouldShowCardBack = ShouldShowCardBack(card, overrideFlipped);
            // Face-down cards use the flipped prefab except the two cases below, which keep the
            // normal prefab because they show hit points while flipped.
            if(shouldShowCardBack)
            {
                // Villain character cards should not use the alternate prefab since they show hit points
                if(card.Identifier == "TheTalisman")
                {
                    return false;
                }

                // Applies only to the villain owner's main character card, when it is a target and
                // its definition sets FlippedShowHitPoints.
                if(card.Owner != null && card.Owner.IsVillain && card.Owner.CharacterCard == card && card.IsTarget && card.Definition.FlippedShowHitPoints)
                {
                    return false;
                }


                return true;
            }

            // Face-up character cards that are not targets also use the flipped prefab. Targets
            // fall through to false.
            if(card.IsCharacter && !card.IsTarget)
            {
                // Never show hero or villain character non-target cards at small sizes
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the body areas of an existing view, for example with extra powers. The
        /// wide/normal-shape flag comes from whether the prefab has a LeftSideCardBodyArea, where
        /// CreateCard uses its forceNormalCardShape argument.
        /// </summary>
        public static void UpdateCardBodyArea(UICardView cardView, bool resolveH = true, bool? overrideFlipped = null, IEnumerable<Power> additionalPowers = null, bool showBodyText = true)
        {
            // Foil is worked out again from the card and global setting, not read from the view.
            bool useFoil = cardView.Card.IsFoilVersion && GameConstants.ShouldUseFoilEffect();
            if (cardView.CardBodyArea != null)
            {
                // A villain team card built without a left-side body area is taken to be one drawn
                // in the normal tall shape.
                var isTallFromCustomLogicWideTeamCharacterCard = cardView.Card.IsVillainTeam && cardView.LeftSideCardBodyArea == null;

                UICardBodyFactory.CreateCardBody(cardView.CardBodyArea, cardView.Card, resolveH, overrideFlipped, additionalPowers, useFoil, showBodyText:showBodyText, isWideCard: isTallFromCustomLogicWideTeamCharacterCard, forceNormalCardShape: isTallFromCustomLogicWideTeamCharacterCard);
            }
            if (cardView.LeftSideCardBodyArea != null)
            {
                UICardBodyFactory.CreateCardBody(cardView.LeftSideCardBodyArea, cardView.Card, resolveH, overrideFlipped, additionalPowers, useFoil, isWideCard: true, showBodyText: showBodyText);
            }
        }

        #region Helper Methods

        // Stretches the texture to the appropriate aspect ratio
        private static void AdjustUVRect(UITexture texture)
		{
			// Crops the texture's UV rect to match the widget's aspect ratio, keeping the top part
			// of a wide widget or the left part of a tall one. For example, a 400x300 widget gets
			// UV (0, 0.25, 1, 0.75), the upper 75% of the image, and a 300x400 widget gets (0, 0,
			// 0.75, 1), the left 75%. A square widget takes the vertical branch with ratio 1,
			// which shows the whole image.
			Rect newUV;
			
			if(texture.width > texture.height)
			{
				// Horizontal card (environment, etc)
				float targetHeightRatio = (float)texture.height / (float)texture.width;
				
				// UV y starts at the bottom, so starting at 1 - ratio keeps the top strip.
				newUV = new Rect(0, 1 - targetHeightRatio, 1, targetHeightRatio);
			}
			else
			{
				// Vertical card
				float toScaleTo = (float)texture.width / (float)texture.height;
				
				newUV = new Rect(0, 0, toScaleTo, 1);
			}
			
			texture.uvRect = newUV;
		}

        /// <summary>
        /// Looks for a UIPanel on the object itself and then among its ancestors; a null object or
        /// no panel found does nothing.
        /// </summary>
        private static void UpdatePanelNormalSetting(GameObject obj)
        {
            UIPanel panel = null;
            if(obj != null)
            {
                panel = obj.GetComponent<UIPanel>();
                
                if(panel == null)
                {
                    panel = obj.GetComponentInParent<UIPanel>();
                }
            }

            // We need the panel to generate normals in order to display foil cards correctly
            // But the panel needs to be on an object to parent the card (ie. the hand game object) does not have one, so let's go and find it and set it if necessary
            if (panel != null)
            {
                // Turning normal generation on only touches the panel the card renders under, so
                // panels without foil cards are left alone.
                panel.generateNormals = true;
            }
        }

        /// <summary>
        /// Returns false when the view has no back texture widget or the load fails; the UV is
        /// adjusted only after a successful load.
        /// </summary>
        public static bool LoadFullCardDeckBackTexture(UICardView cardView)
        {
            bool loadedTexture = false;
            if(cardView.FullCardDeckBackTexture != null)
            {
                loadedTexture = ResourceHelper.LoadFullCardDeckBackTexture(cardView.FullCardDeckBackTexture, cardView.Card);
                if(loadedTexture)
                {
                    AdjustUVRect(cardView.FullCardDeckBackTexture);
                }
            }

            return loadedTexture;
        }

        /// <summary>
        /// Loads the card image into whichever widget the prefab has: FullCardTexture for full
        /// cards, otherwise the atlas sprite in CardImage. The result then drives TitleLabel and
        /// the redownload notice. loadedImage stays null when nothing was attempted, and then both
        /// are left as they are. allowChangeAtlas lets callers keep the current atlas material.
        /// </summary>
        public static void UpdateImageForCardView(UICardView cardView, bool loadBackTexture = false, bool? overrideFlipped = null, bool allowChangeAtlas = true)
        {
            if(cardView.Card != null)
            {
                bool? loadedImage = null;

                // Panel must allow normals to be generated for foil effect to render properly
                bool useFoil = cardView.Card.IsFoilVersion && GameConstants.ShouldUseFoilEffect();
                if (useFoil)
                {
                    UpdatePanelNormalSetting(cardView.gameObject);
                }

                // When a full texture is also present, its result below overwrites this one, so
                // only the front image decides the label state.
                if(loadBackTexture)
                {
                    loadedImage = LoadFullCardDeckBackTexture(cardView);
                }

                // Full cards have a texture defined every time
                if(cardView.FullCardTexture != null)
                {
                    // If the deck has been loaded from the atlas or that failed, load the textures
                    loadedImage = ResourceHelper.LoadFullCardTexture(cardView.FullCardTexture, cardView.Card, overrideFlipped: overrideFlipped);
					
                    if(loadedImage.Value)
                    {
                        AdjustUVRect(cardView.FullCardTexture);
                    }
                }

                else if(cardView.CardImage != null)
                {
                    string spriteName = GetSpriteName(cardView.Card, overrideFlipped);

                    if (allowChangeAtlas)
                    {
                        // The atlas is swapped only when the loaded material disagrees with what
                        // is wanted. A foil copy with foil enabled and a non-foil material loads
                        // the foil atlas. A foil copy with foil disabled, or a non-foil copy, on
                        // the foil material goes back to the normal atlas. Otherwise the atlas is
                        // left as is.
                        var isFoilAtlasAlreadyLoaded = cardView.CardImage.material != null && cardView.CardImage.material.name == MemoryHelper.FoilMaterialName;
                        if (cardView.Card.IsFoilVersion)
                        {
                            var wantToUseFoil = GameConstants.ShouldUseFoilEffect();
                            if (wantToUseFoil && !isFoilAtlasAlreadyLoaded)
                            {
                                ResourceHelper.LoadSpriteAtlas(cardView.CardImage, cardView.Card, useFoil: true);
                            }
                            else if (!wantToUseFoil && isFoilAtlasAlreadyLoaded)
                            {
                                ResourceHelper.LoadSpriteAtlas(cardView.CardImage, cardView.Card, useFoil: false);
                            }
                        }
                        else if (isFoilAtlasAlreadyLoaded)
                        {
                            ResourceHelper.LoadSpriteAtlas(cardView.CardImage, cardView.Card, useFoil: false);
                        }
                    }

                    if(cardView.CardType == UICardViewFactory.CardType.MicroCard)
                    {
                        // Micro views use a separate sprite whose name ends in "Micro", for
                        // example "FooMicro" or "FooDeckBackMicro".
                        spriteName += "Micro";
                    }

                    // Small cards, micro cards, and HP badges use atlases defined for every deck, so just
                    // load from the atlas
                    cardView.CardImage.spriteName = spriteName;
                    cardView.CardImage.MarkAsChanged();

                    // Success means the current atlas actually holds a sprite with that name.
                    loadedImage = cardView.CardImage.GetAtlasSprite() != null;
                }
                else
                {
                    Debug.LogWarning("CardView has neither a FullCardTexture or a CardImage available: " + cardView.name, cardView);
                }

                if (cardView.IncapOverlayTexture != null)
                {
                    // The incapacitated overlay follows the effective flip state (the override if
                    // given), whatever the card type.
                    var isFlipped = (overrideFlipped != null) ? overrideFlipped.Value : cardView.Card.IsFlipped;
                    cardView.IncapOverlayTexture.gameObject.SetActive(isFlipped);
                }

                // If the textures actually happen to be loaded, then hide the label referencing the card title and
                // the missing texture warning
                if(loadedImage != null)
                {
                    // TitleLabel is hidden only for hero character cards and villain character
                    // cards other than TheTalisman. The art for these already carries the title.
                    if(loadedImage.Value)
                    {
                        // If the title label is not found, it means that this is not a card that should show a title anyway
                        // since it is known to have an image regardless of if the image is the correct organization
                        if(cardView.TitleLabel != null
                            && (cardView.Card.IsHeroCharacterCard
                                || (cardView.Card.IsVillainCharacterCard && cardView.Card.Identifier != "TheTalisman")))
                        {
                            // Disable this label so it doesn't look goofy with the full prefab characters
                            cardView.TitleLabel.gameObject.SetActive(false);
                        }

                        // Hide the redownload notice if it exists
                        if(cardView.RedownloadNoticeLabel != null)
                        {
                            cardView.RedownloadNoticeLabel.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        if(cardView.TitleLabel != null)
                        {
                            // With no image, the title label is turned back on so the card can
                            // still be identified.
                            cardView.TitleLabel.gameObject.SetActive(true);
                        }

                        // Show the redownload notice if it exists
                        if(cardView.RedownloadNoticeLabel != null)
                        {
                            cardView.RedownloadNoticeLabel.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the card's keywords (flipped or front list, plus any extra keywords from the game
        /// controller) as a comma list, or hides the keyword box when there are none. Requires both
        /// KeywordsLabel and keywordsBox on the prefab. On full cards the label is sized to fit.
        /// </summary>
        public static void UpdateKeywordsForCardView(UICardView cardView, bool? overrideFlipped = null)
        {
            if (cardView.KeywordsLabel != null && cardView.keywordsBox != null)
            {
                var cardIsFlipped = cardView.Card.IsFlipped;
                if (overrideFlipped != null)
                {
                    cardIsFlipped = overrideFlipped.Value;
                }

                // The effective flip state picks which keyword list is read.
                IEnumerable<string> keywords = cardIsFlipped ? cardView.Card.Definition.FlippedKeywords : cardView.Card.Definition.Keywords;

                if (UIGameView.Instance != null && UIGameView.Instance.GameController != null)
                {
                    keywords = keywords.Concat(UIGameView.Instance.GameController.GetAdditionalKeywords(cardView.Card));
                }

                if(keywords == null || keywords.Count() == 0)
                {
                    // Hide the little keywords box
                    NGUITools.SetActive(cardView.keywordsBox.gameObject, false);
                    NGUITools.SetActive(cardView.KeywordsLabel.gameObject, false);

                    // Adjust the description area upwards
                    if(cardView.CardBodyArea != null)
                    {
                        // With the box hidden, the body area's top anchor moves up by 0.015 of its
                        // target so the body text takes the freed space.
                        cardView.CardBodyArea.GetComponent<UIWidget>().topAnchor.relative += 0.015f;
                    }
                }
                else
                {
                    // LookWhatIFound hides the keyword box even when it has keywords, and returns
                    // before any layout changes.
                    if (cardView.Card.Identifier == "LookWhatIFound")
                    {
                        NGUITools.SetActive(cardView.keywordsBox.gameObject, false);
                        NGUITools.SetActive(cardView.KeywordsLabel.gameObject, false);
                        return;
                    }

                    // Display the keyword area
                    NGUITools.SetActive(cardView.keywordsBox.gameObject, true);
                    NGUITools.SetActive(cardView.KeywordsLabel.gameObject, true);

                    // For example, keywords "ongoing" and "limited" become "ongoing, limited",
                    // with no "and".
                    string keywordsAsText = keywords.ToCommaList(useWordAnd: false, useSerialComma: false); // Default black shows fine on all cards. Hard to tell with environment cards due to the pop art colors
                    // Templates in keywords are resolved with H on, and the text is wrapped in the
                    // default color tag.
                    keywordsAsText = ReplaceTemplates(cardView.Card, keywordsAsText, true, true, "000000");
                    
                    if(cardView.CardType == CardType.FullCard)
                    {
                        // ResizeFreely lets the label grow to its natural width, so the check
                        // below can measure it.
                        cardView.KeywordsLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
                    }

                    cardView.KeywordsLabel.text = keywordsAsText;
                    cardView.keywordsBox.ResetAndUpdateAnchors();

                    if(cardView.CardType == CardType.FullCard)
                    {
                        // Figure out if the text shrank - have to convert into pixels
                        int maxWidth = 530;
                        // For example, text that measures 600 wide is set to 530 and switched to
                        // ShrinkContent, which scales the font down to fit. Text at or under 530
                        // keeps its natural width.
                        if(cardView.KeywordsLabel.width > maxWidth)
                        {
                            // Resize the text to fit in the available space
                            cardView.KeywordsLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
                            cardView.KeywordsLabel.width = maxWidth;
                            cardView.keywordsBox.ResetAndUpdateAnchors();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Small card views can need a different prefab after the card changes. If the
        /// flipped-prefab test or the presence of hit points no longer matches the view, a new view
        /// is made under the same parent and the old one is destroyed. Callers must use the
        /// returned view. Other sizes, and a view with no parent, come back unchanged.
        /// </summary>
        public static UICardView ReplaceCardViewPrefabIfNecessary(UICardView cardView)
        {
            // Make sure to replace cardViews if necessary
            UICardView returnedCardView = cardView;
            if(cardView.CardType == CardType.SmallCard)
            {
                bool usingSmallFlippedCardPrefab = cardView.IsSmallCardFlippedPrefab;
                // Called without an override, so the card's own flip state decides.
                bool shouldUseSmallFlippedCardPrefab = ShouldUseSmallCardFlippedPrefab(cardView.Card);

                bool hasHPLabel = cardView.HPLabel != null;
                bool shouldHaveHPLabel = cardView.Card.HitPoints.HasValue;

                // Make sure to replace the prefab used if any of these types of things don't match
                bool replacePrefab = usingSmallFlippedCardPrefab != shouldUseSmallFlippedCardPrefab;
                // For example, a view built with an HPLabel for a card whose HitPoints is now null
                // gives true != false, and it is replaced.
                replacePrefab |= hasHPLabel != shouldHaveHPLabel;

                if(replacePrefab)
                {
                    // We need to replace this card view
                    Transform parent = cardView.transform.parent;

                    Debug.Log("Replacing card view prefab for " + cardView.Card.Identifier, parent);
                    if(parent != null)
                    {
                        returnedCardView = UICardViewFactory.CreateCard(card: cardView.Card,
                                                                        cardType: CardType.SmallCard,
                                                                        parent: parent.gameObject,
                                                                        resolveH: true,
                                                                        useDeckAtlas: true,
                                                                        loadBackTexture: true,
                                                                        showParent: false,
                                                                        showNextToCards: true,
                                                                        cardLocation: cardView.Location).GetComponent<UICardView>();

                        // The new view takes the old one's local position before the old one is
                        // destroyed, so it appears in the same place.
                        returnedCardView.transform.localPosition = cardView.transform.localPosition;

                        UICardViewFactory.DestroyCardView(cardView);
                        // Cards lying next to another card get their rotation applied again on the
                        // new view.
                        if(returnedCardView.Card.Location.IsNextToCard)
                        {
                            returnedCardView.ApplyRotation();
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Card view's parent is null!", parent);
                    }
                }
            }

            return returnedCardView;
        }

        /// <summary>
        /// Builds the atlas sprite name from the promo-or-plain identifier. For example, "Foo"
        /// gives "Foo", and a foil copy gives "FooFoil". Face down, a non-character card owned by
        /// "Bar" gives "BarDeckBack", with the foil suffix dropped. A face-down character card
        /// gives "FooBack" or "FooFoilBack". A non-character card with no owner keeps its own name
        /// and gets "Back".
        /// </summary>
        private static string GetSpriteName(Card card, bool? overrideFlipped)
        {
            string spriteName = card.PromoIdentifierOrIdentifier;
            if(card.IsFoilVersion)
            {
                spriteName += "Foil";
            }

            if(ShouldShowCardBack(card, overrideFlipped))
            {
                if(!card.IsCharacter)
                {
                    if(card.Owner != null)
                    {
                        spriteName = card.Owner.Identifier + "Deck";
                    }
                }

                spriteName += "Back";
            }

            return spriteName;
        }

        /// <summary>
        /// Fills the flavor area using one source, in this order: a flavor sprite, plain flavor
        /// text, or flavor quotes. It then adds a reference line and nudges anchors based on the
        /// line counts. The lines are counted as 1 plus the number of '\n' in the label text after
        /// template replacement, so "a\nb" counts as 2.
        /// </summary>
        public static void PopulateFlavorText(Handelabra.Sentinels.Engine.Model.Card card, UICardView cardView, bool resolveH)
        {
            // All three labels and the sprite are cleared first, so a view refilled for a
            // different card keeps nothing from before.
            cardView.FlavorTextLabel.text = null;
            cardView.FlavorTextReferenceLabel.text = null;
            cardView.FlavorTextWithoutReferenceLabel.text = null;
            cardView.FlavorSprite.gameObject.SetActive(false);

            int numberOfFlavorTextLines = 0;

            // The atlas contains all the necessary sprites, so just need to
            // select the correct one
            if(card.Definition.FlavorSprite)
            {
                // The sprite name is "Flavor-" plus the card identifier, taken from the view's
                // atlas.
                cardView.FlavorSprite.gameObject.SetActive(true);
                cardView.FlavorSprite.spriteName = "Flavor-" + card.Identifier;
            }
            else if(card.Definition.FlavorText != null)
            {
                cardView.FlavorTextWithoutReferenceLabel.text = ReplaceTemplates(card, card.Definition.FlavorText, resolveH);
                // Counted after ReplaceTemplates, so {BR} line breaks are included; maxLineCount
                // is then set to exactly that many lines.
                numberOfFlavorTextLines = 1 + cardView.FlavorTextWithoutReferenceLabel.text.Count(c => c == '\n');
                cardView.FlavorTextWithoutReferenceLabel.maxLineCount = numberOfFlavorTextLines;

                // Hacks to fix up longer flavor text to fit on the card
                if(card.Identifier == "Phrentat")
                {
                    cardView.FlavorTextWithoutReferenceLabel.fontSize -= 1;
                }
            }
            else if(card.Definition.FlavorQuotes != null)
            {
                // Reads card.Owner directly, so quote flavor needs an owned card.
                Game game = card.Owner.Game;
                if(card.Definition.FlavorQuotes.Count() == 1)
                {
                    CardDefinition.FlavorQuote quote = card.Definition.FlavorQuotes.First();
                    string replaced = ReplaceTemplates(card, quote.Text, resolveH);

                    // OmitQuotationMarks drops both quote marks and keeps the italics.
                    cardView.FlavorTextLabel.text = string.Format("{0}[i]{1}[/i]{2}", quote.OmitQuotationMarks ? string.Empty : LeftQuote, replaced, quote.OmitQuotationMarks ? string.Empty : RightQuote);
                }
                else
                {
                    List<string> parts = new List<string>();
                    foreach(CardDefinition.FlavorQuote quote in card.Definition.FlavorQuotes)
                    {
                        // The speaker is the quote's own Name if set, else the game's name for the
                        // identifier as a turn taker, else the raw identifier.
                        string name = quote.Name ?? (game.NameForTurnTakerIdentifier(quote.CardOrDeckIdentifier) ?? quote.CardOrDeckIdentifier);

                        // For example, speaker "Foo" with text "Hi" gives "[b]Foo:[/b]" followed
                        // by the quoted, italic "Hi".
                        parts.Add("[b]" + name + ":[/b] " + LeftQuote + "[i]" + ReplaceTemplates(card, quote.Text, resolveH) + "[/i]" + RightQuote);
                    }

                    cardView.FlavorTextLabel.text = string.Join(Environment.NewLine, parts.ToArray());
                    cardView.FlavorTextLabel.maxLineCount = numberOfFlavorTextLines;
                }

                // Counted for both the single-quote and multi-quote cases, and used by the
                // reference layout below.
                numberOfFlavorTextLines = 1 + cardView.FlavorTextLabel.text.Count(c => c == '\n');
            }

            if(!card.Definition.FlavorSprite)
            {
                // Update the reference text if necessary
                if(!string.IsNullOrEmpty(card.Definition.FlavorReference))
                {
                    // The reference gets a leading "- ", so it reads as a citation under the
                    // flavor text.
                    cardView.FlavorTextReferenceLabel.text = "- " + ReplaceTemplates(card, card.Definition.FlavorReference, resolveH);

                    if(!card.IsEnvironment) // Environment cards don't have room for the citation
                    {
                        // Reference lines are counted the same way, and the label is capped at
                        // that many lines.
                        int numberOfRefTextLines = 1 + cardView.FlavorTextReferenceLabel.text.Count(c => c == '\n');
                        cardView.FlavorTextReferenceLabel.maxLineCount = numberOfRefTextLines;

                        // The branches below move the flavor and reference labels by fixed
                        // fractions of their anchor targets. The amounts depend on how many flavor
                        // lines (1, 2, 3, or 4 and more) and reference lines there are.
                        if(numberOfFlavorTextLines == 1)
                        {
                            cardView.FlavorTextLabel.topAnchor.relative += 0.01f;
                            cardView.FlavorTextLabel.bottomAnchor.relative += 0.01f;
                            cardView.FlavorTextLabel.ResetAndUpdateAnchors();

                            cardView.FlavorTextReferenceLabel.topAnchor.relative += 0.02f;
                            cardView.FlavorTextReferenceLabel.bottomAnchor.relative += 0.02f;
                            cardView.FlavorTextReferenceLabel.rightAnchor.relative += 0.04f;
                            cardView.FlavorTextReferenceLabel.rightAnchor.relative -= 0.02f;
                            cardView.FlavorTextReferenceLabel.ResetAndUpdateAnchors();

                        }
                        else if(numberOfFlavorTextLines == 2)
                        {
                            // With two flavor lines, a one-line reference is shifted, and a
                            // two-line reference is centered and shifted less.
                            if(numberOfRefTextLines == 1)
                            {
                                cardView.FlavorTextReferenceLabel.topAnchor.relative += 0.05f;
                                cardView.FlavorTextReferenceLabel.bottomAnchor.relative += 0.01f;
                                cardView.FlavorTextReferenceLabel.leftAnchor.relative += 0.01f;
                                cardView.FlavorTextReferenceLabel.rightAnchor.relative += 0.01f;
                                cardView.FlavorTextReferenceLabel.ResetAndUpdateAnchors();
                            }
                            else if(numberOfRefTextLines == 2)
                            {
                                cardView.FlavorTextReferenceLabel.alignment = NGUIText.Alignment.Center;
                                cardView.FlavorTextReferenceLabel.topAnchor.relative += 0.04f;
                                cardView.FlavorTextReferenceLabel.bottomAnchor.relative += 0.01f;
                                cardView.FlavorTextReferenceLabel.ResetAndUpdateAnchors();
                            }
                        }
                        else if(numberOfFlavorTextLines == 3)
                        {
                            cardView.FlavorTextLabel.topAnchor.relative += 0.005f;
                            cardView.FlavorTextLabel.bottomAnchor.relative -= 0.02f;
                            cardView.FlavorTextLabel.ResetAndUpdateAnchors();

                            cardView.FlavorTextReferenceLabel.topAnchor.relative += 0.04f;
                            cardView.FlavorTextReferenceLabel.bottomAnchor.relative += 0.01f;
                            cardView.FlavorTextReferenceLabel.leftAnchor.relative += 0.05f;
                            cardView.FlavorTextReferenceLabel.rightAnchor.relative -= 0.05f;
                            cardView.FlavorTextReferenceLabel.ResetAndUpdateAnchors();
                        }
                        else if(numberOfFlavorTextLines >= 4)
                        {
                            cardView.FlavorTextLabel.rightAnchor.relative += 0.01f;
                            cardView.FlavorTextLabel.topAnchor.relative += 0.02f;
                            cardView.FlavorTextLabel.bottomAnchor.relative -= 0.02f;
                            cardView.FlavorTextLabel.ResetAndUpdateAnchors();

                            cardView.FlavorTextReferenceLabel.rightAnchor.relative -= 0.1f;
                            cardView.FlavorTextReferenceLabel.topAnchor.relative += 0.03f;
                            cardView.FlavorTextReferenceLabel.ResetAndUpdateAnchors();

                            // Bit of extra fluffing to look right for certain cards
                            if(card.Identifier == "ConstantPrattle")
                            {
                                cardView.FlavorTextLabel.bottomAnchor.relative += 0.015f;
                                cardView.FlavorTextLabel.ResetAndUpdateAnchors();

                                cardView.FlavorTextReferenceLabel.rightAnchor.relative += 0.05f;
                                cardView.FlavorTextReferenceLabel.topAnchor.relative -= 0.03f;
                                cardView.FlavorTextReferenceLabel.ResetAndUpdateAnchors();
                            }

                            // Five or more flavor lines also shrink both fonts by 2 points, on top
                            // of the four-line anchor changes.
                            if(numberOfFlavorTextLines >= 5)
                            {
                                cardView.FlavorTextLabel.fontSize -= 2;
                                cardView.FlavorTextReferenceLabel.fontSize -= 2;
                            }
                        }
                    }
                }
                else
                {
                    // Shrink the font size when there's 4 lines of text
                    if(!card.IsEnvironment && numberOfFlavorTextLines >= 4)
                    {
                        // Without a reference, only non-environment cards with 4 or more lines are
                        // changed: the font drops by 2 and the label grows by 0.02 at top and
                        // bottom.
                        cardView.FlavorTextWithoutReferenceLabel.fontSize -= 2;
                        cardView.FlavorTextWithoutReferenceLabel.topAnchor.relative += 0.02f;
                        cardView.FlavorTextWithoutReferenceLabel.bottomAnchor.relative -= 0.02f;
                        cardView.FlavorTextWithoutReferenceLabel.ResetAndUpdateAnchors();
                    }
                }
            }
        }

        #endregion Helper Methods

        // Removes "H" templates and substitutes instead symbols
        public static string Evaluate(Game game, string expression)
        {
            // Replaces every "H" with the game's H value and evaluates the result as an XPath
            // number. For example, with H = 3, "H-1" becomes "3 - 1", then "number(3 - 1)", giving
            // "2". "H/2" becomes "3 div 2", giving "1.5".
            expression = expression.Replace("H", game.H.ToString());

            DebugLogger.Log("expression is " + expression);

            // The regex pads each +, - and * with spaces, and / and % become XPath's "div" and
            // "mod". XPath needs this because "/" is a path step and "-" can be part of a name.
            string math = String.Format("number({0})",
                                        new Regex(@"([\+\-\*])")
                                                    .Replace(expression, " ${1} ")
                                                      .Replace("/", " div ")
                                                      .Replace("%", " mod ")
                                        );

            // An empty one-element document gives a navigator to evaluate the standalone
            // expression against; no node in it is referenced.
            XPathDocument doc = new XPathDocument(new StringReader("<r/>"));
            XPathNavigator nav = doc.CreateNavigator();
            object ret = nav.Evaluate(math);

            DebugLogger.Log("result is " + ret);


            if(ret == null)
            {
                return null;
            }

            // The number comes back as a double, so non-integer results keep their decimals.
            return ret.ToString();
        }

        /// <summary>
        /// Rewrites "{...}" tokens in card text into NGUI markup. Turn taker or card identifiers
        /// become italic names, "iconh" becomes the H glyph, and keys starting with "H" are
        /// evaluated or spelled out. Keys in TemplateSpecialCharacters become white glyphs, and
        /// anything else is left as written. It then applies a hero/villain word swap, optionally
        /// wraps the result in a default color, and lowercases bold and italic tags. Null text
        /// gives an empty string.
        /// </summary>
        public static string ReplaceTemplates(Card card, string text, bool resolveH, bool changeColors = true, string defaultColorCode = "000000")
        {
            if(text == null)
            {
                return string.Empty;
            }

            // changeColors false removes the H color and its closing tag, but special-character
            // glyphs still get their white tag.
            string hColor = changeColors ? HColorCode : string.Empty;
            string clearColor = changeColors ? "[-]" : string.Empty;

            // The game comes from the card's owner first, then from the current game view's
            // controller. Without either, name lookups, H evaluation and the hero/villain swap are
            // skipped.
            Game Game = null;
            if(card != null && card.Owner != null)
            {
                Game = card.Owner.Game;
            }
            
            if(Game == null && UIGameView.Instance != null && UIGameView.Instance.GameController != null)
            {
                Game = UIGameView.Instance.GameController.Game;
            }

            // Only the exact uppercase "{BR}" is replaced here; the evaluator below catches other
            // cases such as "{br}".
            text = text.Replace("{BR}", Environment.NewLine);

            MatchEvaluator match = delegate (Match m) { 

                // The key is the token without its braces, for example "H-1" from "{H-1}".
                string key = m.Value.Trim('{', '}');
                if(key.ToLower() == "br")
                {
                    return Environment.NewLine;
                }

                string value = null;

                // Check for hero name of Legacy
                if(Game != null)
                {
                    // Name lookups run before every other rule, so an identifier that matches a
                    // turn taker or card always becomes a name.
                    value = Game.NameForTurnTakerIdentifier(key);
                }

                // Check for card name of Legacy
                if (value == null && Game != null)
                {
                    value = Game.TitleForCardIdentifier(key);
                }
                
                // if value != null then it's a legacy name tag
                if(value != null)
                {
                    return "[i]" + value + "[/i]";
                }

                // Compared case-insensitively, unlike the "H" prefix check below.
                if(key.ToLower() == "iconh")
                {
                    return hColor + Char.ConvertFromUtf32(HSpecialCharacter) + clearColor;
                }
                
                // Case-sensitive, so "{h}" is not treated as an H expression.
                if(key.StartsWith("H"))
                {
                    // Try to correctly resolve it
                    // Also, resolveH flag disables resolving H from due to Projected Vulnerability being in play
                    if (resolveH && Game != null)
                    {
                        // If evaluation gives null, the method returns the original token, because
                        // the later branches are part of the same if/else chain.
                        value = Evaluate(Game, key);
                        if (value != null)
                        {
                            return "[b]" + hColor + "*" + value + "*" + clearColor + "[/b]";
                        }
                    }
                    else
                    {
                        // For example, "{H-1}" with resolveH false becomes the colored H glyph
                        // followed by "minus1". The words are substituted before "H", and none of
                        // them contain "H", so only the real H is turned into the glyph.
                        return key.Replace("-", "minus")
                                    .Replace("+", "plus")
                                      .Replace("*", "times")
                                        .Replace("H", hColor + Char.ConvertFromUtf32(HSpecialCharacter) + clearColor);
                    }
                }
                else if(TemplateSpecialCharacters.ContainsKey(key))
                {
                    return WhiteColorCode + Char.ConvertFromUtf32(TemplateSpecialCharacters[key]) + "[-]";
                }

                // Unknown tokens stay in the text with their braces.
                return m.Value;

            };

            // 1. Replace legacy name tags
            // 2. Replace "H" in templates
            string pattern = @"{.*?}";
            // The lazy pattern matches each brace pair on its own, so "{A}{B}" gives two matches.
            // "." does not match a newline, so a token broken across lines is left alone.
            string evaluatedText = Regex.Replace(text, pattern, match);

            // 3. Replace "Villain" with "Hero" and "villain" with "hero" in strings associated with hero cards in the maze
            if (Game != null && card != null)
            {
                // The word swap below only applies when an environment turn taker with this
                // identifier is in the game.
                TurnTaker maze = Game.EnvironmentTurnTakers.Where(tt => tt.Identifier == "MMFFCC").FirstOrDefault();

                if (maze != null)
                {
                    if (card.IsHero)
                    {
                        if (card.Owner == null || card.Owner.IsHero)
                        {
                            // The swap needs the "MazeOfMirrors" card in play with its game text
                            // active, and applies only to hero cards that are unowned or owned by
                            // a hero.
                            bool mazeInPlay = maze.GetAllCards(true).Any(c => c.IsInPlayAndHasGameText && c.Identifier == "MazeOfMirrors");
                            if (mazeInPlay)
                            {
                                // Runs on the fully substituted text, so names already inserted
                                // are affected too. Only "villain" and "Villain" match exactly;
                                // other capitalizations stay.
                                evaluatedText = evaluatedText.Replace("villain", "[b]*hero*[/b]").Replace("Villain", "[b]*Hero*[/b]");
                            }
                        }
                    }
                }
            }

            // defaultColorCode is six hex digits without brackets; it is wrapped in brackets here
            // and closed with "[-]".
            if(changeColors)
            {
                evaluatedText = "[" + defaultColorCode + "]" + evaluatedText + "[-]";
            }

            // NGUI only understands lowercase bold and italic tags, so uppercase ones from card
            // text are lowercased.
            evaluatedText = evaluatedText
                                .Replace("[I]", "[i]")
                                .Replace("[/I]", "[/i]")
                                .Replace("[B]", "[b]")
                                .Replace("[/B]", "[/b]");

            return evaluatedText;
        }
	}
}
