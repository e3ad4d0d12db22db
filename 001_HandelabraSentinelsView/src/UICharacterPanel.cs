/*
 * Drives the on-screen panel for one turn taker. ConfigureWithTurnTaker must run first: it stores
 * the turn taker, builds one cutout per qualifying character card, and maps each character's HP
 * widget and label by identifier. UpdatePanelToTarget then records a UICharacterPanelLocation and
 * moves, shows or hides every child widget to match it. The HUD refresh methods and the
 * cutout-switching coroutines read that stored location, so they depend on it having been set.
 * Some turn takers keep a single visible cutout plus a hidden spare, and the coroutines swap the
 * spare in while a shared field serializes overlapping animations.
 */
using Holoville.HOTween;
using System.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using System.Diagnostics;

namespace Handelabra.Sentinels.View
{
    public class UICharacterPanel : MonoBehaviour
    {
        /// <summary>
        /// Assigned only by ConfigureWithTurnTaker. Several HUD methods null-check it, but
        /// ConfigureWithTurnTaker and the animation code read it without checking.
        /// </summary>
        [NonSerialized]
        public TurnTaker turnTaker;

        /// <summary>
        /// Looks up the component on this GameObject the first time and caches it in _binding. If
        /// the component is absent, the result is null and the lookup runs again on each access.
        /// </summary>
        public UICustomKeyBinding KeyBinding
        {
            get
            {
                if (_binding == null)
                {
                    _binding = gameObject.GetComponent<UICustomKeyBinding>();
                }
                return _binding;
            }
        }

        /// <summary>
        /// Cutouts are created as children of this widget's GameObject, and UpdatePanelToTarget
        /// moves it and sets the depth of its UIPanel.
        /// </summary>
        public UIAnimatedWidget animatedWidget;
        public UICardLocation cardLocation;
        public UICharacterPanelHUD characterPanelHud;
        /// <summary>
        /// For multi-character heroes, ConfigureWithTurnTaker swaps the objects held by this field
        /// and CardsInPlayIconWidget, so from then on each name points at the other widget.
        /// </summary>
        public UIAnimatedWidget HPIconWidget;
        public UIAnimatedWidget CardsInPlayIconWidget;
        public UIAnimatedWidget CardsInHandIconWidget;
        public UIRenderTexturePanel renderTexturePanel;

        public UIAnimatedWidget discardPileWidget;
        public UIAnimatedWidget deckWidget;
        public UIDiscardPile discardPile;
        public UIDeck deckPile;
        public UIPanel HighlightPanel;
        public UISprite BackgroundSprite;
        public UILabel TitleLabel;
        public UISprite FocusSprite;
        public UISprite NextTurnIndicatorSprite;
        UICustomKeyBinding _binding;

        public UIFadePanel cardFadePanel;
        public BoxCollider myBoxCollider;

        [NonSerialized]
        private Dictionary<Card, UICharacterCutout> _cutouts = new Dictionary<Card, UICharacterCutout>();
        [NonSerialized]
        private int DepthOffsetAmount = 10;

        public UICharacterPanelLocation CharacterPanelLocation;

        public GameObject cutoutPrefab;

        /// <summary>
        /// A hidden spare cutout, created only for TheEnnead and SkyScraper. Each switch animation
        /// configures it with the incoming card and then trades places with the outgoing cutout, so
        /// the two objects alternate roles.
        /// </summary>
        [NonSerialized]
        private UICharacterCutout _multiTemporaryCutout;
        /// <summary>
        /// The card the multi cutout shows or is about to show. It is set before waiting, so a
        /// repeat request for the same card is ignored even while an earlier animation is still
        /// running.
        /// </summary>
        [NonSerialized]
        private Card _currentMultiCutoutCard = null;
        /// <summary>
        /// Non-null only while a switch animation runs. Waiting coroutines poll it each frame, so
        /// at most one switch animates at a time.
        /// </summary>
        [NonSerialized]
        private Card _animatingMultiCutoutCard = null;

        /// <summary>
        /// Both dictionaries are keyed by SharedIdentifier, falling back to Identifier. They are
        /// filled in ConfigureWithTurnTaker and read by UpdateHP and CheckForFlipped. The Count ==
        /// 0 checks there ensure that extra HP widgets are cloned only once, even when
        /// configuration runs again.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, UIAnimatedWidget> _hpWidgets = new Dictionary<string, UIAnimatedWidget>();
        [NonSerialized]
        private Dictionary<string, UILabel> _hpLabels = new Dictionary<string, UILabel>();

        /// <summary>
        /// Rebuilds cutouts when the cutout preference is on, otherwise shows the name in
        /// TitleLabel. It then sets the initial HUD visibility and wires HP widgets, cloning extra
        /// ones for multi-character heroes and villain teams. Calling it again replaces the
        /// cutouts, but leaves already-built HP widgets in place.
        /// </summary>
        public void ConfigureWithTurnTaker(TurnTaker turnTaker)
        {
            this.turnTaker = turnTaker;

            if (PlayerPrefsX.GetBool(GameConstants.UseCharacterCutoutsKey, GameConstants.UseCharacterCutoutsDefaultValue))
            {
                TitleLabel.text = null;

                // Existing cutouts are destroyed first so that reconfiguring does not stack
                // duplicate cutouts under animatedWidget.
                foreach (UICharacterCutout cutout in _cutouts.Values)
                {
                    NGUITools.Destroy(cutout.gameObject);
                }
                _cutouts.Clear();


                IEnumerable<Card> cards = turnTaker.GetAllCards(false).Where(c => c.IsCharacter && c.IsInPlayAndHasGameText);
                // Only cards that are not real cards are kept, and a hidden spare cutout is
                // prepared for the switch animation.
                if (turnTaker.Identifier == "TheEnnead")
                {
                    cards = cards.Where(c => !c.IsRealCard);
                    _multiTemporaryCutout = CreateCutout();
                    _multiTemporaryCutout.name = "Ennead Temporary Cutout";
                    _multiTemporaryCutout.MakeVisible(false);
                    
                }
                else if (turnTaker.Identifier == "SkyScraper")
                {      
                    // No card filter here, but the spare cutout is created and the depth step is
                    // zeroed, so every cutout built below lands at offset 0.
                    _multiTemporaryCutout = CreateCutout();
                    _multiTemporaryCutout.name = "SkyScraper Temporary Cutout";
                    _multiTemporaryCutout.MakeVisible(false);

                    DepthOffsetAmount = 0;          
                }
                else if (turnTaker.Identifier == "TheSentinels")
                {
                    // The Concat order fixes the depth order: WritheCharacter gets 0,
                    // MainstayCharacter 10, DrMedicoCharacter 20 and TheIdealistCharacter 30.
                    // Character cards with any other identifier are dropped.
                    cards = cards.Where(c => c.Identifier == "WritheCharacter")
                        .Concat(cards.Where(c => c.Identifier == "MainstayCharacter"))
                        .Concat(cards.Where(c => c.Identifier == "DrMedicoCharacter"))
                        .Concat(cards.Where(c => c.Identifier == "TheIdealistCharacter"));
                }

                // Each cutout gets the running offset and is registered under its card, so a later
                // cutout for the same card replaces the earlier entry in the dictionary.
                int depthOffset = 0;
                foreach (Card card in cards)
                {
                    UICharacterCutout cutout = CreateCutout();
                    cutout.name = card.Identifier + " Cutout";
                    cutout.Configure(card, depthOffset);
                    _cutouts[card] = cutout;
                    depthOffset += DepthOffsetAmount;
                }

                // Runs after the loop because both helpers read the first entry in _cutouts and
                // also configure the spare cutout.
                if(turnTaker.Identifier == "TheEnnead")
                {
                    ConfigureInitialEnneadCutout();
                }
                else if (turnTaker.Identifier == "SkyScraper")
                {
                    ConfigureInitialSkyScraperCutout();
                }

                // Builds a new Card from the definition of the turn taker's first card, used only
                // as the key and content for an environment cutout in portrait layout. It takes
                // the next depth offset after the character cutouts.
                if (turnTaker.IsEnvironment && GameConstants.IsPortrait)
                {   
                    UICharacterCutout cutout = CreateCutout();
                    cutout.name = turnTaker.Identifier + " Cutout";
                    Card environmentTempCard = new Card(turnTaker.GetAllCards(true).First().Definition, turnTaker, 0, false);
                    cutout.Configure(environmentTempCard, depthOffset);
                    _cutouts[environmentTempCard] = cutout;
                    depthOffset += DepthOffsetAmount;
                }

                // Applied last so the per-turn-taker depth overrides act on the final set of
                // cutouts.
                UpdateCutoutDepths();
            }
            else
            {
                TitleLabel.text = turnTaker.NameRespectingVariant;
            }

            discardPile.MakeAvailableForDrop(false);

            // Only heroes and villain teams lose their HUD and piles when incapacitated or out of
            // the game; other turn takers keep them.
            if (turnTaker.IsIncapacitatedOrOutOfGame)
            {
                if (turnTaker.IsHero || turnTaker.IsVillainTeam)
                {
                    characterPanelHud.widget.alpha = 0.0f;
                    discardPile.gameObject.SetActive(false);
                    deckPile.gameObject.SetActive(false);
                }
            }
            FocusSprite.gameObject.SetActive(false);

            // The focus tint comes from the turn taker's hex colour only when one is set;
            // otherwise the sprite keeps its existing colour.
            if (!string.IsNullOrEmpty(turnTaker.BackgroundColor))
            {
                FocusSprite.color = HexColor.HexToRGB(turnTaker.BackgroundColor);
            }

            // Order here is TheIdealistCharacter, MainstayCharacter, WritheCharacter,
            // DrMedicoCharacter. The first card reuses the existing HP widget and hudLabel, and
            // each later card gets a clone under the same parent. With four characters, that gives
            // the original plus three clones, and the chain of anchors stacks them.
            if (turnTaker.IsHero && turnTaker.HasMultipleCharacterCards)
            {
                if(_hpWidgets.Count == 0)
                {
                    IEnumerable<Card> heroCharacters = turnTaker.CharacterCards.Where(c => c.Identifier == "TheIdealistCharacter")
                        .Concat(turnTaker.CharacterCards.Where(c => c.Identifier == "MainstayCharacter"))
                        .Concat(turnTaker.CharacterCards.Where(c => c.Identifier == "WritheCharacter"))
                        .Concat(turnTaker.CharacterCards.Where(c => c.Identifier == "DrMedicoCharacter"));

                    Card card1 = heroCharacters.First();
                    string C1HPID = card1.SharedIdentifier ?? card1.Identifier;

                    _hpWidgets[C1HPID] = HPIconWidget;
                    HPIconWidget.name = (C1HPID) + " HP Widget";
                    _hpLabels[C1HPID] = characterPanelHud.hpLabel;

                    GameObject lastChild = CardsInPlayIconWidget.gameObject;

                    foreach (Card card in heroCharacters.Skip(1))
                    {
                        GameObject g = NGUITools.AddChild(HPIconWidget.transform.parent.gameObject, HPIconWidget.gameObject);
                        string CXHPID = card.SharedIdentifier ?? card.Identifier;

                        g.name = (CXHPID) + " HP Widget";
                        _hpWidgets[CXHPID] = g.GetComponent<UIAnimatedWidget>();
                        _hpLabels[CXHPID] = g.GetComponentInChildren<UILabel>();

                        UIWidget widget = g.GetComponent<UIWidget>();
                        // The first clone is anchored to the cards-in-play widget using relative
                        // values 1 (bottom) and 2 (top) with -5 pixel offsets, so it sits one
                        // target-height above it. Each later clone is anchored with small pixel
                        // offsets to the previous clone.
                        if (lastChild == CardsInPlayIconWidget.gameObject)
                        {

                            widget.SetAnchor(lastChild, 0, 0, 1, -5, 1, 0, 2, -5);
                        }
                        else
                        {
                            widget.SetAnchor(lastChild, -1, 0, 0, 1);
                        }
                        
                        lastChild = g;
                    }
                    // After the swap, the field HPIconWidget holds the cards-in-play widget and
                    // CardsInPlayIconWidget holds the first HP widget. UpdatePanelToTarget and
                    // CheckForFlipped then place and toggle each one under the other's name.
                    UIAnimatedWidget temp = CardsInPlayIconWidget;
                    CardsInPlayIconWidget = HPIconWidget;
                    HPIconWidget = temp;

                    // Moves the HUD background's top anchor to relative 2 with offset -5, the same
                    // values used to stack the extra widget, so the background extends to cover
                    // it.
                    characterPanelHud.BackgroundSprite.topAnchor.relative = 2;
                    characterPanelHud.BackgroundSprite.topAnchor.absolute = -5;
                }
            }
            else if (turnTaker.IsVillainTeam && turnTaker.HasMultipleCharacterCards)
            {
                // CitizenAnvilTeamCharacter takes the original widget and label, and
                // CitizenHammerTeamCharacter gets one clone anchored one widget-height above it.
                // Unlike the hero case, no fields are swapped.
                if(_hpWidgets.Count == 0)
                {
                    Card hammerCharacter = turnTaker.CharacterCards.Where(c => c.Identifier == "CitizenHammerTeamCharacter").FirstOrDefault();
                    Card anvilCharacter = turnTaker.CharacterCards.Where(c => c.Identifier == "CitizenAnvilTeamCharacter").FirstOrDefault();

                    _hpWidgets[anvilCharacter.Identifier] = HPIconWidget;
                    _hpLabels[anvilCharacter.Identifier] = characterPanelHud.hpLabel;

                    GameObject g = NGUITools.AddChild(HPIconWidget.transform.parent.gameObject, HPIconWidget.gameObject);
                    g.name = (hammerCharacter.Identifier) + " HP Widget";
                    _hpWidgets[hammerCharacter.Identifier] = g.GetComponent<UIAnimatedWidget>();
                    _hpLabels[hammerCharacter.Identifier] = g.GetComponentInChildren<UILabel>();

                    UIWidget widget = g.GetComponent<UIWidget>();
                    widget.SetAnchor(HPIconWidget.gameObject, 0, 0, 1, -5, 1, 0, 2, -5);

                    characterPanelHud.BackgroundSprite.topAnchor.relative = 2;
                    characterPanelHud.BackgroundSprite.topAnchor.absolute = -5;
                }
            }
            else
            {
                // A single-character turn taker maps its one id to the original widget. With no
                // character card nothing is mapped, and UpdateHP then leaves the label untouched.
                if(turnTaker.CharacterCard != null)
                {
                    string id = turnTaker.CharacterCard.SharedIdentifier ?? turnTaker.CharacterCard.Identifier;
                    _hpWidgets[id] = HPIconWidget;
                    _hpLabels[id] = characterPanelHud.hpLabel;
                }
            }
        }

        /// <summary>
        /// Hides the HUD and both piles but leaves cutouts and the title as they are.
        /// </summary>
        public void ConfigureForCommonVillainArea()
        {
            characterPanelHud.widget.alpha = 0.0f;
            characterPanelHud.gameObject.SetActive(false);
            discardPile.gameObject.SetActive(false);
            deckPile.gameObject.SetActive(false);
        }

        /// <summary>
        /// Instantiates the prefab under animatedWidget and snaps its widget to the panel's current
        /// animated target. Callers still have to name and configure it.
        /// </summary>
        private UICharacterCutout CreateCutout()
        {
            GameObject cutoutGameObject = NGUITools.AddChild(animatedWidget.gameObject, cutoutPrefab);
            UICharacterCutout cutout = cutoutGameObject.GetComponent<UICharacterCutout>();
            cutout.animatedWidget.UpdateToTargetWidget(animatedWidget.animatedWidget);
            return cutout;
        }

        /// <summary>
        /// Returns null when the card has no cutout, for example after a switch animation has
        /// replaced the dictionary contents.
        /// </summary>
        public UICharacterCutout GetCutoutForCard(Card card)
        {
            if (_cutouts.ContainsKey(card))
            {
                return _cutouts[card];
            }
            return null;
        }

        public void UpdateCutoutDepths()
        {
            if (_cutouts.Count > 1) //Only need to do this if there are multiple cutouts
            {
                // When TheOperative is flipped, its cutout is pushed back and the character card's
                // cutout pulled forward, each by DepthOffsetAmount. Both cards must have cutouts,
                // because the dictionary indexer is used without a check.
                if (turnTaker.Identifier == "TheChairman")
                {
                    Card backOfCardInstance = turnTaker.GetCardByIdentifier("TheOperative");
                    //the back is up
                    if (backOfCardInstance.IsFlipped)
                    {
                        UICharacterCutout cutout = _cutouts[backOfCardInstance];
                        cutout.ApplyDepthOffset(-DepthOffsetAmount);

                        Card frontOfCardInstance = turnTaker.CharacterCard;
                        UICharacterCutout frontCutout = _cutouts[frontOfCardInstance];
                        frontCutout.ApplyDepthOffset(DepthOffsetAmount);
                    }
                }
                else if (turnTaker.Identifier == "CitizensHammerAndAnvilTeam")
                {
                    Card anvilCard = turnTaker.GetCardByIdentifier("CitizenAnvilTeamCharacter");
                    UICharacterCutout anvilCutout = _cutouts[anvilCard];

                    Card hammerCard = turnTaker.GetCardByIdentifier("CitizenHammerTeamCharacter");
                    UICharacterCutout hammerCutout = _cutouts[hammerCard];

                    // Fixed depths: 12 puts a cutout in front of one set to 2. If
                    // CitizenAnvilTeamCharacter is flipped, hammer gets 12 and anvil gets 2
                    // whatever the hammer's state. If only hammer is flipped, the values are
                    // reversed.
                    int hammerOffset = 12;
                    int anvilOffset = 2;

                    if (anvilCard.IsFlipped && hammerCard.IsFlipped)
                    {
                        hammerCutout.SetDepth(hammerOffset, true, true);
                        anvilCutout.SetDepth(anvilOffset, true, true);
                    }
                    else if (anvilCard.IsFlipped && !hammerCard.IsFlipped)
                    {
                        hammerCutout.SetDepth(hammerOffset, true, true);
                        anvilCutout.SetDepth(anvilOffset, true, true);
                    }
                    else if (!anvilCard.IsFlipped && hammerCard.IsFlipped)
                    {
                        hammerCutout.SetDepth(anvilOffset, true, true);
                        anvilCutout.SetDepth(hammerOffset, true, true);
                    }
                    else
                    {
                        // With neither card flipped, each cutout gets two SetDepth calls with
                        // opposite flag pairs: hammer gets 12 under (false, true) and 2 under
                        // (true, false), and anvil the reverse.
                        hammerCutout.SetDepth(hammerOffset, false, true);
                        anvilCutout.SetDepth(anvilOffset, false, true);
                        hammerCutout.SetDepth(anvilOffset, true, false);
                        anvilCutout.SetDepth(hammerOffset, true, false);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the location first, since CheckForFlipped and the switch animations read
        /// CharacterPanelLocation later. It then moves or hides each child widget. animated is
        /// passed through to every widget move, and startingTurn only affects the Guise speech
        /// bubble.
        /// </summary>
        public void UpdatePanelToTarget(UICharacterPanelLocation panelLocation, bool animated, bool startingTurn)
        {
            CharacterPanelLocation = panelLocation;

            if (myBoxCollider != null)
            {
                // The collider follows the location. When enabled and a card area exists, a
                // UIDragScrollView is added if missing and pointed at that card area's scroll
                // view.
                myBoxCollider.enabled = panelLocation.enableChildBoxCollider;
                if(myBoxCollider.enabled && panelLocation.cardAreaLocation != null)
                {
                    //Because we don't want scroll effects to be weird
                    UIDragScrollView scrollView = NGUITools.AddMissingComponent<UIDragScrollView>(myBoxCollider.gameObject);
                    scrollView.scrollView = panelLocation.cardAreaLocation.scrollView;
                }
            }
            UIPanel animatedPanel = animatedWidget.GetComponent<UIPanel>();
            if (animatedPanel != null && panelLocation != null)
            {
                animatedPanel.depth = panelLocation.targetDepth;
            }

            if (animatedWidget != null && panelLocation.widget != null)
            {
                animatedWidget.UpdateToTargetWidget(panelLocation.widget, false, animated);
            }

            // The title is hidden here and shown again below only for heroes and villain teams
            // whose location has a HUD spot.
            TitleLabel.gameObject.SetActive(false);
            if (characterPanelHud != null)
            {
                if (panelLocation.HUDlocation != null)
                {
                    if (!turnTaker.IsIncapacitatedOrOutOfGame)
                    {
                        // softContrast is true when the HUD is currently fully transparent; it is
                        // forced false when not animating, because alpha is then set to 1
                        // immediately.
                        bool softContrast = characterPanelHud.widget.alpha <= 0.0f;
                        //If this has been overwritten specifically to avoid animating, make it appear immediately.
                        if (!animated)
                        {
                            softContrast = false;
                            characterPanelHud.widget.alpha = 1.0f;
                        }
                        characterPanelHud.animatedWidget.UpdateToTargetWidget(panelLocation.HUDlocation, false, animated, softContrast);
                    }
                    else
                    {
                        if (characterPanelHud.widget.alpha > 0.0f) { characterPanelHud.widget.alpha = 0.0f; }
                        
                    }

                    // The keyboard hint follows the HUD: it is shown when a HUD location exists,
                    // and kept hidden otherwise.
                    if (KeyBinding != null)
                    {
                        KeyBinding.KeepKeyboardHintHidden = false;
                        KeyBinding.ShowKeyboardHintIfPermitted();
                    }

                    if (this.turnTaker.IsHero || this.turnTaker.IsVillainTeam)
                    {
                        TitleLabel.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (characterPanelHud.widget.alpha > 0.0f) { characterPanelHud.widget.alpha = 0.0f; }


                    if (KeyBinding != null)
                    {
                        KeyBinding.KeepKeyboardHintHidden = true;
                        KeyBinding.HideKeyboardHint();
                    }
                }
            }
            if (discardPileWidget != null)
            {
                //If there is a location then I don't need to do anything more to it. It's in the right place.
                //otherwise, I should just snap it away properly
                if (panelLocation.DiscardPileLocation != null && turnTaker != null)
                {
                    // The pile stays visible unless the owner is an incapacitated hero or villain
                    // team. For example, an environment or single villain keeps its discard pile
                    // even when IsIncapacitatedOrOutOfGame is true. With no location or no turn
                    // taker, it is hidden.
                    if (!turnTaker.IsIncapacitatedOrOutOfGame || (!turnTaker.IsHero && !turnTaker.IsVillainTeam))
                    {
                        bool softContrast = false;
                        discardPileWidget.gameObject.SetActive(true);
                        discardPileWidget.UpdateToTargetWidget(panelLocation.DiscardPileLocation, false, animated, softContrast);
                    }
                    else
                    {
                        discardPileWidget.gameObject.SetActive(false);
                    }
                }
                else
                {
                    discardPileWidget.gameObject.SetActive(false);
                }
            }

            if (deckWidget != null)
            {
                if (panelLocation.DeckLocation != null && turnTaker != null)
                {
                    if (!turnTaker.IsIncapacitatedOrOutOfGame || (!turnTaker.IsHero && !turnTaker.IsVillainTeam))
                    {
                        bool softContrast = false;
                        deckWidget.gameObject.SetActive(true);
                        deckWidget.UpdateToTargetWidget(panelLocation.DeckLocation, false, animated, softContrast);
                    }
                    else
                    {
                        deckWidget.gameObject.SetActive(false);
                    }
                }
                else
                {
                    deckWidget.gameObject.SetActive(false);
                }
            }

            // Each icon is shown and moved only when its location slot exists and the turn taker
            // is still active. For multi-character heroes the first two fields hold swapped
            // widgets (see ConfigureWithTurnTaker).
            if (HPIconWidget != null)
            {
                if (panelLocation.HPIconLocation != null && turnTaker != null && !turnTaker.IsIncapacitatedOrOutOfGame)
                {
                    HPIconWidget.gameObject.SetActive(true);
                    HPIconWidget.UpdateToTargetWidget(panelLocation.HPIconLocation, false, animated);
                }
                else
                {
                    HPIconWidget.gameObject.SetActive(false);
                }
            }
            if (CardsInPlayIconWidget != null)
            {
                if (panelLocation.CardsInPlayIconLocation != null && turnTaker != null && !turnTaker.IsIncapacitatedOrOutOfGame)
                {
                    CardsInPlayIconWidget.gameObject.SetActive(true);
                    CardsInPlayIconWidget.UpdateToTargetWidget(panelLocation.CardsInPlayIconLocation, false, animated);
                }
                else
                {
                    CardsInPlayIconWidget.gameObject.SetActive(false);
                }
            }
            if (CardsInHandIconWidget != null)
            {
                if (panelLocation.CardsInHandIconLocation != null && turnTaker != null && !turnTaker.IsIncapacitatedOrOutOfGame)
                {
                    CardsInHandIconWidget.gameObject.SetActive(true);
                    CardsInHandIconWidget.UpdateToTargetWidget(panelLocation.CardsInHandIconLocation, false, animated);
                }
                else
                {
                    CardsInHandIconWidget.gameObject.SetActive(false);
                }
            }

            if (turnTaker != null && turnTaker.Identifier == "Guise")
            {
                if (_cutouts.ContainsKey(turnTaker.CharacterCard))
                {
                    UICharacterCutout guiseCutout = _cutouts[turnTaker.CharacterCard];
                    // On Guise's turn start it picks a new look index, checks for the rare cutout,
                    // refreshes sprites and anchors the speech bubble to the cutout. Without a
                    // starting turn, only the bubble visibility below is updated.
                    if (startingTurn)
                    {
                        UnityEngine.Debug.Log("It's now Guise's turn!!!");
                        ResourceHelper.GenerateNewGuiseIndex();
                        ResourceHelper.SpecialGuiseCutout = CheckForSpecialGuiseCutout();
                        guiseCutout.UpdateCutoutSprites();

                        guiseCutout.SpeechBubbleSprite.gameObject.SetActive(true);

                        guiseCutout.SpeechBubbleSprite.SetAnchor(guiseCutout.animatedWidget.transform);

                        // Orientation decides the aspect lock. A 400×200 panel is wider than tall,
                        // so the bubble keeps its aspect from height and drops its left and right
                        // anchors. A taller panel keeps it from width and drops top and bottom.
                        if (panelLocation.widget.width > panelLocation.widget.height)
                        {
                            guiseCutout.SpeechBubbleSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
                            guiseCutout.SpeechBubbleSprite.leftAnchor.target = null;
                            guiseCutout.SpeechBubbleSprite.rightAnchor.target = null;
                        }
                        else
                        {
                            guiseCutout.SpeechBubbleSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
                            guiseCutout.SpeechBubbleSprite.topAnchor.target = null;
                            guiseCutout.SpeechBubbleSprite.bottomAnchor.target = null;
                        }

                        // The bubble atlas is loaded once, the first time it is missing, from an
                        // atlas named after the promo identifier or identifier plus "Bubbles".
                        if (guiseCutout.SpeechBubbleSprite.atlas == null)
                        {
                            string guiseLookID = turnTaker.CharacterCard.PromoIdentifierOrIdentifier;
                            ResourceHelper.LoadSpriteAtlas(guiseCutout.SpeechBubbleSprite, guiseLookID + "Bubbles", turnTaker.DeckDefinition.ExpansionIdentifier, false);
                        }

                        guiseCutout.SpeechBubbleSprite.spriteName = ResourceHelper.SpriteNameForSpeechBubble(turnTaker.CharacterCard);


                        if (ResourceHelper.SpecialGuiseCutout != null)
                        {
                            string guiseLookID = turnTaker.CharacterCard.PromoIdentifierOrIdentifier;
                            StartCoroutine(EffectsHelper.PlayGuiseEffect(guiseLookID + "RareCutout", 1.0f));
                        }
                    }
                    // Runs on every call, so the bubble shows only while the panel is at the
                    // active hero location.
                    guiseCutout.SpeechBubbleSprite.gameObject.SetActive(panelLocation.IsActiveHeroLocation);

                }
            }

            foreach (UICharacterCutout cutout in _cutouts.Values)
            {
                bool forceHidden = false;
                // A cutout is forced hidden when the panel is at the active hero location while
                // the multi cutout shows SkyScraperTinyCharacter.
                if (panelLocation.IsActiveHeroLocation && _currentMultiCutoutCard != null)
                {
                    if (_currentMultiCutoutCard.Identifier == "SkyScraperTinyCharacter")
                    {
                        forceHidden = true;
                    }
                }

                cutout.UpdateCutoutVisibility(panelLocation.targetCutout, animated, forceHidden);
                cutout.animatedWidget.UpdateToTargetWidget(panelLocation.cutoutWidget, false, animated);
            }

            if (cardLocation != null)
            {
                // Only hero turn takers with a card-area slot get a card location. Both its widget
                // and mainWidget are stretched to fill the card area (relative 0 to 1 on every
                // side), and card views are then resynced to the hero's play area.
                if (panelLocation.cardAreaLocation != null && turnTaker is HeroTurnTaker)
                {
                    cardLocation.gameObject.SetActive (true);

                    UIWidget widget = cardLocation.GetComponent<UIWidget>();
                    widget.bottomAnchor.target = panelLocation.cardAreaLocation.transform;
                    widget.bottomAnchor.relative = 0;
                    widget.topAnchor.target = panelLocation.cardAreaLocation.transform;
                    widget.topAnchor.relative = 1;
                    widget.leftAnchor.target = panelLocation.cardAreaLocation.transform;
                    widget.leftAnchor.relative = 0;
                    widget.rightAnchor.target = panelLocation.cardAreaLocation.transform;
                    widget.rightAnchor.relative = 1;
                    widget.ResetAnchors();

                    cardLocation.mainWidget.bottomAnchor.target = panelLocation.cardAreaLocation.transform;
                    cardLocation.mainWidget.bottomAnchor.relative = 0;
                    cardLocation.mainWidget.topAnchor.target = panelLocation.cardAreaLocation.transform;
                    cardLocation.mainWidget.topAnchor.relative = 1;
                    cardLocation.mainWidget.leftAnchor.target = panelLocation.cardAreaLocation.transform;
                    cardLocation.mainWidget.leftAnchor.relative = 0;
                    cardLocation.mainWidget.rightAnchor.target = panelLocation.cardAreaLocation.transform;
                    cardLocation.mainWidget.rightAnchor.relative = 1;
                    cardLocation.mainWidget.ResetAnchors();

                    if (turnTaker is HeroTurnTaker)
                    {
                        HeroTurnTaker heroTurnTaker = turnTaker as HeroTurnTaker;
                        Location play = heroTurnTaker.PlayArea;
                        StartCoroutine(cardLocation.SyncCardViewsToLocation(play, false));
                    }
                }
                else
                {
                    cardLocation.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Returns ResourceHelper.GuiseRareCutout when a rare-cutout condition holds, otherwise
        /// null. Both paths require Guise to be the first hero turn taker; a null index from
        /// IndexOf does not equal 0, so it fails.
        /// </summary>
        private string CheckForSpecialGuiseCutout()
        {
            if (!turnTaker.CharacterCard.IsPromoCard)
            {
                int? indexOfTurnTaker = this.turnTaker.Game.HeroTurnTakers.IndexOf(this.turnTaker.ToHero());
                if (indexOfTurnTaker == 0)
                {
                    //Check for Selling Out in play
                    bool sellingOutCheck = turnTaker.GetAllCards(true).Any(c => c.Identifier == "SellingOut" && c.IsInPlayAndHasGameText);
                    if (sellingOutCheck)
                    {
                        //Check for Best Card Ever
                        if (turnTaker.Trash.Cards.Where(c => c.Owner == turnTaker).Select(c => c.Identifier).Distinct().Count() == 16)
                        {
                            if (this.turnTaker.Game.Journal.QueryJournalEntries<PlayCardJournalEntry>(j => j.CardPlayed.Identifier == "BestCardEver" && j.Round >= turnTaker.Game.Round - 1).Count() > 0)
                            {
                                UnityEngine.Debug.LogWarning("Rare Guise activate!");
                                return ResourceHelper.GuiseRareCutout;
                            }
                        }
                    }
                }
            }
            else
            {
                if (turnTaker.CharacterCard.Definition.PromoIdentifier == "SantaGuiseCharacter")
                {
                    int? indexOfTurnTaker = this.turnTaker.Game.HeroTurnTakers.IndexOf(this.turnTaker.ToHero());
                    if (indexOfTurnTaker == 0)
                    {
                        //Check for LemmeSeeThat in play
                        bool lemmeSeeThatCheck = turnTaker.GetAllCards(true).Any(c => c.Identifier == "LemmeSeeThat" && c.IsInPlayAndHasGameText);
                        if (lemmeSeeThatCheck)
                        {
                            //Check for at least two cards underneath each player

                            bool allPlayersHaveTwoCardsUnderheath = this.turnTaker.Game.HeroTurnTakers.Select(t => t.PlayArea).All(p => p.Cards.Where(c => c.IsFaceDownNonCharacter).Count() >= 2);

                            if (allPlayersHaveTwoCardsUnderheath)
                            {
                                UnityEngine.Debug.LogWarning("Rare Santa Guise activate!");
                                return ResourceHelper.GuiseRareCutout;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Refreshes visibility first, then writes each character's HP into the label mapped to its
        /// id. Null hit points show as "0", and characters without a mapped label are skipped.
        /// </summary>
        internal void UpdateHP()
        {
            CheckForFlipped();
            if (turnTaker != null)
            {
                foreach (Card card in turnTaker.CharacterCards)
                {
                    string id = card.SharedIdentifier ?? card.Identifier;
                    if (_hpLabels.ContainsKey(id))
                    {
                        _hpLabels[id].text = card.HitPoints.GetValueOrDefault().ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes discard, hand and in-play counts; the deck count is updated separately by
        /// UpdateDeckHUD.
        /// </summary>
        internal void UpdateCardCounts()
        {
            UpdateDiscardPileHUD();
            UpdateCardsInHandHUD();
            UpdateCardsInPlayHUD();
        }

        internal void UpdateDiscardPileHUD()
        {
            // Each count method starts with CheckForFlipped so widget visibility is re-evaluated
            // whenever a count changes.
            CheckForFlipped();
            if (turnTaker != null)
            {
                if (discardPile != null)
                {
                    int cards = turnTaker.Trash.Cards.Count();
                    discardPile.label.text = (cards).ToString();
                }
            }
        }

        internal void UpdateDeckHUD()
        {
            CheckForFlipped();
            if (turnTaker != null)
            {
                if (deckPile != null)
                {
                    int cards = turnTaker.Deck.Cards.Count();
                    deckPile.label.text = (cards).ToString();
                    deckPile.UpdateSprite();
                }
            }
        }

        internal void UpdateCardsInHandHUD()
        {
            CheckForFlipped();
            // Hand counts exist only for hero turn takers; for others the label is left unchanged.
            if (turnTaker is HeroTurnTaker)
            {
                if (characterPanelHud != null)
                {
                    int cards = turnTaker.ToHero().Hand.Cards.Count();
                    characterPanelHud.cardsInHandLabel.text = (cards).ToString();
                }
            }
        }

        internal void UpdateCardsInPlayHUD()
        {
            CheckForFlipped();
            if (turnTaker != null)
            {
                if (characterPanelHud != null)
                {
                    // Counts every card returned by GetAllCards(true) that is in play, so
                    // character cards in play are included in the total.
                    int cardsInPlay = turnTaker.GetAllCards(true).Where(c => c.IsInPlay).Count();
                    characterPanelHud.cardsInPlayLabel.text = (cardsInPlay).ToString();
                }
            }
        }

        /// <summary>
        /// Despite its name, this only sets HUD visibility. show needs an active turn taker and a
        /// stored location; the HUD alpha is then set to 1 or 0, and written only when it would
        /// change. Turn takers that are neither hero nor villain team are skipped.
        /// </summary>
        public void CheckForFlipped()
        {
            if (turnTaker != null)
            {
                if (turnTaker.IsHero || turnTaker.IsVillainTeam)
                {
                    bool show = (!turnTaker.IsIncapacitatedOrOutOfGame && CharacterPanelLocation != null);
                    if (turnTaker.IsHero)
                    {
                        // Heroes hide these icons while at the active hero location. With several
                        // characters, each HP widget is also hidden for any character that is
                        // itself incapacitated or out of the game.
                        show = show && !CharacterPanelLocation.IsActiveHeroLocation;

                        CardsInHandIconWidget.gameObject.SetActive(show);
                        CardsInPlayIconWidget.gameObject.SetActive(show);

                        if (turnTaker.HasMultipleCharacterCards)
                        {
                            foreach (Card card in turnTaker.CharacterCards)
                            {
                                string id = card.SharedIdentifier ?? card.Identifier;
                                if (_hpWidgets.ContainsKey(id))
                                {
                                    bool showHPWidget = show && !card.IsIncapacitatedOrOutOfGame;
                                    _hpWidgets[id].gameObject.SetActive(showHPWidget);
                                }
                            }
                        }
                        else
                        {
                            HPIconWidget.gameObject.SetActive(show);
                        }
                    }
                    else
                    {
                        // Villain-team widgets each also need their own location slot. The HUD
                        // alpha is additionally zeroed at the main villain location, and in
                        // portrait the deck button is enabled only there.
                        CardsInPlayIconWidget.gameObject.SetActive(show && CharacterPanelLocation.CardsInPlayIconLocation != null);
                        deckWidget.gameObject.SetActive(show && CharacterPanelLocation.DeckLocation != null);
                        discardPileWidget.gameObject.SetActive(show && CharacterPanelLocation.DiscardPileLocation != null);
                        HPIconWidget.gameObject.SetActive(show);

                        show = show && !CharacterPanelLocation.IsMainVillainLocation;

                        if (GameConstants.IsPortrait && deckPile != null && deckPile.button != null && CharacterPanelLocation != null)
                        {
                            deckPile.button.isEnabled = CharacterPanelLocation.IsMainVillainLocation;
                        }
                    }

                    if (show && characterPanelHud.widget.alpha < 1.0)
                    {
                        characterPanelHud.widget.alpha = 1.0f;
                    }
                    else if (!show && characterPanelHud.widget.alpha > 0.0f)
                    {
                        characterPanelHud.widget.alpha = 0.0f;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the card has no cutout.
        /// </summary>
        public void HideCutoutsForCard(Card card, bool animated)
        {
            if (_cutouts.ContainsKey(card))
            {
                UICharacterCutout cutout = _cutouts[card];
                cutout.MakeVisible(false, animated);
            }
        }

        /// <summary>
        /// Forwards to the render texture panel, then turns cutout effects on or off to match.
        /// </summary>
        public void SetRenderTextureEnabled(bool isEnabled, bool animated, bool ephemeral = false)
        {
            renderTexturePanel.SetRenderTextureEnabled(isEnabled, animated, ephemeral);
            foreach (UICharacterCutout cutout in _cutouts.Values)
            {
                cutout.EnableEffects(isEnabled);
            }
        }

        /// <summary>
        /// Picks the side the Ennead cutout slides from. It defaults to left, and with no active
        /// phase it stays left. It switches to right in landscape during a hero phase, or in
        /// portrait during any non-villain phase; for example, portrait during an environment phase
        /// gives right.
        /// </summary>
        private Vector3 DirectionForEnneadCard(Card card)
        {
            Vector3 direction = Vector3.left;
            TurnPhase currentPhase = card.Owner.Game.ActiveTurnPhase;
            if (currentPhase != null)
            {
                if(GameConstants.IsLandscape && currentPhase.IsHero || 
                   GameConstants.IsPortrait && !currentPhase.IsVillain)
                {
                    direction = Vector3.right;
                }
            }
            return direction;
        }

        /// <summary>
        /// A caller yields on this coroutine. It does nothing with no cutouts or when the card is
        /// already current. Requests for different cards each wait for the running animation, then
        /// animate one at a time in whatever order they resume.
        /// </summary>
        public IEnumerator WillPerformEnneadAction(Card card)
        {
            if (_cutouts.Count > 0 && _currentMultiCutoutCard != card)
            {
                // The cutout will switch to this Ennead character
                _currentMultiCutoutCard = card;
                // If we're already animating another cutout, come back here once we're done animating
                while (_animatingMultiCutoutCard != null)
                {
                    yield return null;
                }
                // We're about to animate onscreen
                _animatingMultiCutoutCard = card;
                // Animate
                yield return StartCoroutine(this.AnimateEnneadCutout(card, this.DirectionForEnneadCard(card)));
                // We're no longer animating
                _animatingMultiCutoutCard = null;
            }
        }

        /// <summary>
        /// Needs CharacterPanelLocation to be set and a spare cutout to exist. The spare is placed
        /// at the panel's cutout location, then offset by its width: with direction right and width
        /// 300 it starts 300 units right and tweens back. At the same time, the current cutout
        /// tweens to that same offscreen point.
        /// </summary>
        private IEnumerator AnimateEnneadCutout(Card card, Vector3 direction)
        {
            UnityEngine.Debug.Log("Showing Ennead " + card.Identifier + " on temporary cutout", _multiTemporaryCutout);
            UICharacterCutout currentCutout = _cutouts.Values.First();

            _multiTemporaryCutout.Configure(card, 1);
            _multiTemporaryCutout.UpdateCutoutVisibility(CharacterPanelLocation.targetCutout, false);
            _multiTemporaryCutout.animatedWidget.UpdateToTargetWidget(CharacterPanelLocation.cutoutWidget, false, false);

            Vector3 onscreenPosition = _multiTemporaryCutout.transform.localPosition;
            Vector3 offScreenPosition = onscreenPosition + direction * _multiTemporaryCutout.GetComponent<UIWidget>().width;

            _multiTemporaryCutout.transform.localPosition = offScreenPosition;
            _multiTemporaryCutout.MakeVisible(true);
            _multiTemporaryCutout.GetComponent<UIWidget>().alpha = 1.0f;

            HOTween.To(_multiTemporaryCutout.transform, GameConstants.FadeOutDuration, "localPosition", onscreenPosition, false, EaseType.EaseInOutCubic, 0f);
            HOTween.To(currentCutout.transform, GameConstants.FadeOutDuration, "localPosition", offScreenPosition, false, EaseType.EaseInOutCubic, 0f);

            // After the tween time, the outgoing cutout's textures are unloaded and the dictionary
            // is reset to hold only the new card. The two cutout objects then swap roles, so the
            // outgoing one becomes the next spare.
            yield return new WaitForSeconds(GameConstants.FadeOutDuration);

            currentCutout.UnloadAllTextures();
            _cutouts.Clear();
            _cutouts[card] = _multiTemporaryCutout;
            _multiTemporaryCutout = currentCutout;
        }

        /// <summary>
        /// Walks the journal newest first and takes the first active Ennead character found. It
        /// checks the card played in play entries, the source then the target in damage entries,
        /// and the card in property entries. Needs at least one cutout in _cutouts.
        /// </summary>
        private void ConfigureInitialEnneadCutout()
        {
            UICharacterCutout currentCutout = _cutouts.Values.First();
            Journal game = currentCutout.Card.Owner.Game.Journal;
            Card found = null;
            foreach(JournalEntry entry in game.Entries.Reverse())
            {
                if(entry is PlayCardJournalEntry)
                {
                    var playEntry = entry as PlayCardJournalEntry;
                    if(playEntry.CardPlayed != null && playEntry.CardPlayed.IsActiveEnneadCharacter)
                    {
                        found = playEntry.CardPlayed;
                        break;
                    }
                }
                else if(entry is DealDamageJournalEntry)
                {
                    var damageEntry = entry as DealDamageJournalEntry;
                    if(damageEntry.SourceCard != null && damageEntry.SourceCard.IsActiveEnneadCharacter)
                    {
                        found = damageEntry.SourceCard;
                        break;
                    }
                    else if (damageEntry.TargetCard != null && damageEntry.TargetCard.IsActiveEnneadCharacter)
                    {
                        found = damageEntry.TargetCard;
                        break;
                    }
                }
                else if (entry is CardPropertiesJournalEntry)
                {
                    var cardPropsEntry = entry as CardPropertiesJournalEntry;
                    if (cardPropsEntry.Card != null && cardPropsEntry.Card.IsActiveEnneadCharacter)
                    {
                        found = cardPropsEntry.Card;
                        break;
                    }
                }
            }
            // If nothing matches, the first cutout keeps its configuration and the current card
            // stays null, so the first WillPerformEnneadAction call always animates.
            if(found != null)
            {
                UnityEngine.Debug.Log("Using initial ennead cutout: " + found.Identifier, currentCutout);
                currentCutout.Configure(found, 0);
                _multiTemporaryCutout.Configure(null, 0);
            }
            _currentMultiCutoutCard = found;
        }

        /// <summary>
        /// Shows the owner's current character card on the first cutout and clears the spare.
        /// </summary>
        private void ConfigureInitialSkyScraperCutout()
        {
            UICharacterCutout currentCutout = _cutouts.Values.First();
            Card found = null;

            found = currentCutout.Card.Owner.CharacterCard;
            if(found != null)
            {
                UnityEngine.Debug.Log("Using initial sky scraper cutout: " + found.Identifier, currentCutout);
                currentCutout.Configure(found,0);
                _multiTemporaryCutout.Configure(null, 0);
            }

            _currentMultiCutoutCard = found;

            // When the tiny form belongs to the active turn taker, its hero-turn texture is turned
            // off from the start, matching the forced hiding used at the active hero location.
            if(found.Owner.IsActiveTurnTaker && found.Identifier == "SkyScraperTinyCharacter")
            {
                currentCutout.heroTurnTexture.enabled = false;
            }
        }

        /// <summary>
        /// Uses the same wait-then-lock pattern as WillPerformEnneadAction, driven by the shared
        /// _animatingMultiCutoutCard field.
        /// </summary>
        public IEnumerator SwitchSkyScraperCard(Card card)
        {
            if(_cutouts.Count > 0 && _currentMultiCutoutCard != card)
            {
                // The cutout will switch character cards
                _currentMultiCutoutCard = card;
                // If we're already animating another cutout, come back here once we're done animating
                while(_animatingMultiCutoutCard != null)
                {
                    yield return null;
                }
                // We're about to animate onscreen
                _animatingMultiCutoutCard = card;
                //Animate
                yield return StartCoroutine(this.AnimateSkyScraperCutout(card));
                // We're no longer animating
                _animatingMultiCutoutCard = null;
            }
        } 

        /// <summary>
        /// Cross-fades in place instead of sliding: the spare is shown and the current cutout
        /// hidden, both animated. Unlike the Ennead path, it does not unload textures before the
        /// cutouts swap roles.
        /// </summary>
        private IEnumerator AnimateSkyScraperCutout(Card card)
        {
            UnityEngine.Debug.Log("Showing SkyScraper " + card.Identifier + " on temporary cutout", _multiTemporaryCutout);
            UICharacterCutout currentCutout = _cutouts.Values.First();

            _multiTemporaryCutout.Configure(card, 0);

            bool forceHidden = false;
            // Matches the rule in UpdatePanelToTarget: the tiny form stays hidden at the active
            // hero location.
            if (CharacterPanelLocation.IsActiveHeroLocation && card.Identifier == "SkyScraperTinyCharacter")
            {
                forceHidden = true;
            }

            _multiTemporaryCutout.UpdateCutoutVisibility(CharacterPanelLocation.targetCutout, false, forceHidden);
            _multiTemporaryCutout.animatedWidget.UpdateToTargetWidget(CharacterPanelLocation.cutoutWidget, false, false);

            _multiTemporaryCutout.MakeVisible(true, true);
            currentCutout.MakeVisible(false, true);

            yield return new WaitForSeconds(GameConstants.FadeOutDuration);

            _cutouts.Clear();
            _cutouts[card] = _multiTemporaryCutout;
            _multiTemporaryCutout = currentCutout;
        }

        public void SetHighlighted(bool highlighted)
        {
            HighlightPanel.gameObject.SetActive(highlighted);
        }

        /// <summary>
        /// Turns on the gradient and tints from the turn taker's hex colour, falling back to gray
        /// when there is no turn taker or colour.
        /// </summary>
        public void UseColorBackground()
        {
            BackgroundSprite.applyGradient = true;
            if (this.turnTaker != null && !string.IsNullOrEmpty(this.turnTaker.BackgroundColor))
            {
                BackgroundSprite.color = HexColor.HexToRGB(this.turnTaker.BackgroundColor);
            }
            else
            {
                BackgroundSprite.color = Color.gray;
            }
        }

        public void SetNextTurnIndicator(bool active)
        {
            NextTurnIndicatorSprite.gameObject.SetActive(active);
        }

        /// <summary>
        /// Passes the refresh to every cutout currently registered in _cutouts, but not to the
        /// hidden spare.
        /// </summary>
        public void UpdateAllowedEffects() 
        {
            foreach(var cutout in _cutouts.Values)
            {
                cutout.UpdateAllowedEffects();
            }
        }
    }
}
