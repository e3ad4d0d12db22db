/*
 * Shows one card enlarged over the rest of the UI, either alone or as one page of a horizontally
 * scrolling grid built from an ordered list of small card views, and builds the buttons that act
 * on it. ShowFullCard with a context records the display options, creates one grid container per
 * context card (two for villain-team character cards) and hands off to ShowFullCard with a card,
 * which places a full card view; UpdateButtonsFromProperties then derives every button from the
 * shared fields FullCardView, SmallCardView, _cardShown and OverrideFlipped. Cleanup and
 * ClearPropertiesAndButtons tear that state down again before another card is shown in the same
 * panel. Panels are kept on a static stack, so each new panel draws above the previous one and
 * only the front-most one answers next, previous and flip. In a grid, card views for nearby pages
 * are created lazily while swiping, and the state is re-pointed at whichever page the scroll view
 * settles on.
 */
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIFullCardPanel : MonoBehaviour
	{
		/// <summary>
		/// Both are hidden whenever a scroll view is assigned, since pages are then reached by
		/// swiping; otherwise each is shown only when a showable neighbour exists in the context.
		/// </summary>
		public UIButton PreviousCardButton;
		public UIButton NextCardButton;

		/// <summary>
		/// Activated every time a card is shown.
		/// </summary>
		public UIButton BlockingButton;

		/// <summary>
		/// Answers the open decision for the shown card; for power decisions it also doubles as the
		/// first power button. ClearPropertiesAndButtons removes its answer component and hides it.
		/// </summary>
		public UIButton PrimaryActionButton;

		public UIButton FlipCardButton;

		public UIComplexityDifficulty ComplexityDifficulty;

		/// <summary>
		/// Copied from ShowFullCard's arguments; the labels still appear only for character and
		/// environment cards.
		/// </summary>
		public bool ShowComplexityDifficulty;

		public UIButton VariantsButton;

		public bool ShowVariantsButtonIfApplicable;

		public bool ShowSpecialStrings;

		public UIEffectListPanel EffectListPanel;

		/// <summary>
		/// Template cloned under ActionButtonPanel for every power button after the first; each
		/// clone is recorded in _extraButtons.
		/// </summary>
		public GameObject ActionButtonPrefab;

		public UIPanel ActionButtonPanel;

		public UIWidget TitleContainer;

		public UILabel TitleNameLabel;

		public UILabel TitleBodyLabel;

		public UIButton NextTitleButton;

		public UIButton PreviousTitleButton;

		/// <summary>
		/// Awake raises each of these by PanelDepthOffset, and ShowNextToCards takes the highest of
		/// their depths to draw above this panel.
		/// </summary>
		public UIPanel[] PanelsForDepthOffset;

		public UIButton ShowAlternateCardButton;

		public UIButton ShowNextToCardsButton;

		public UILabel NextToCardsCountLabel;

		public ExpansionPurchasePanel ExpansionPurchasePanel;

		public UIButton ToggleEffectListButton;

		/// <summary>
		/// When assigned, the panel works in paged mode: one child container per page, with the
		/// scroll view moved in steps of 540 units per page.
		/// </summary>
		public UIGrid CardGrid;

		public UIScrollView CardScrollView;

		public UIButton ToggleFoilButton;

		public UILabel ToggleFoilButtonLabel;

		public GameSetupDifficultyToggle DifficultyToggle;

		public UIButton ShowMembersButton;

		public UIButton ToggleCardTextButton;

		public UILabel ToggleCardTextButtonLabel;

		/// <summary>
		/// Card view currently treated as shown. PlayFlipCardAnimation swaps it for the length of a
		/// flip, and in paged mode it follows the page the scroll view settles on.
		/// </summary>
		[NonSerialized]
		private UICardView FullCardView;

		/// <summary>
		/// Small view the full card was opened from; null when opened without one, as
		/// ShowTitleFullCard and ShowAlternateCard can do.
		/// </summary>
		[NonSerialized]
		private UICardView SmallCardView;

		/// <summary>
		/// Ordered list behind grid pages and next/previous navigation; grid indices are derived
		/// from this order.
		/// </summary>
		[NonSerialized]
		private IEnumerable<UICardView> ContextSmallCardViews;

		/// <summary>
		/// When true, every card view is created turned to its back and the flip button stays
		/// hidden.
		/// </summary>
		[NonSerialized]
		private bool ShowBackSide;

		/// <summary>
		/// Side forced by the flip button: null means the card's own IsFlipped side, a value means
		/// that side instead.
		/// </summary>
		[NonSerialized]
		private bool? OverrideFlipped;

		/// <summary>
		/// Cards the variants button cycles through: the base card at index 0, then one temporary
		/// card per unlocked promo.
		/// </summary>
		[NonSerialized]
		private List<Card> _variants;

		/// <summary>
		/// Position of the shown card in _variants; while null, ShowNextVariant does nothing.
		/// </summary>
		[NonSerialized]
		private int? _variantIndex;

		/// <summary>
		/// Card of FullCardView as last synced; most button updates read this rather than
		/// FullCardView.Card.
		/// </summary>
		[NonSerialized]
		private Card _cardShown;

		/// <summary>
		/// Which card below the shown card supplies the footer title; null while no title is shown.
		/// </summary>
		[NonSerialized]
		private int? _titleIndex;

		/// <summary>
		/// 0 for the first panel, and 10 more than the panel underneath for each panel opened on
		/// top of it.
		/// </summary>
		[NonSerialized]
		protected int PanelDepthOffset;

		/// <summary>
		/// Added to a grid container's name to mark the second page of a villain-team character
		/// card.
		/// </summary>
		private const string Page2Suffix = "PAGE2";

		/// <summary>
		/// User choice from ToggleEffectList; it only takes effect when ToggleEffectListButton is
		/// assigned.
		/// </summary>
		[NonSerialized]
		private bool _showingSpecialStrings = true;

		/// <summary>
		/// Whether body text is drawn. ToggleBodyText flips it, and UpdateToggleCardTextButton
		/// resets it to true for cards that have no text toggle.
		/// </summary>
		[NonSerialized]
		private bool _showText = true;

		/// <summary>
		/// Panels in opening order with the front-most on top. Awake pushes; OnDestroy pops only
		/// when the destroyed panel is on top.
		/// </summary>
		[NonSerialized]
		private static Stack<UIFullCardPanel> _instances = new Stack<UIFullCardPanel>();

		/// <summary>
		/// Top of the stack, or null when no panel exists.
		/// </summary>
		public static UIFullCardPanel FrontMostPanel
		{
			get
			{
				if (_instances.Count() > 0)
				{
					return _instances.Peek();
				}
				return null;
			}
		}

		/// <summary>
		/// Power buttons cloned beyond PrimaryActionButton, destroyed together by
		/// CleanupExtraButtons.
		/// </summary>
		[NonSerialized]
		private List<UIButton> _extraButtons = new List<UIButton>();

		private void OnDestroy()
		{
			if (this == UIFullCardPanel.FrontMostPanel)
			{
				_instances.Pop();
			}
		}

		/// <summary>
		/// Closes every open panel, oldest first: a stack enumerates from its top, so Reverse
		/// yields the bottom panel first. automatic defaults to true so the tutorial check in Close
		/// cannot keep a panel open, and the stack is emptied afterwards in any case.
		/// </summary>
		public static void CloseAll(bool automatic = true)
		{
			foreach (UIFullCardPanel instance in _instances.Reverse())
			{
				instance.Close(automatic);
			}
			_instances.Clear();
		}

		/// <summary>
		/// Runs before this panel pushes itself, so FrontMostPanel here is the panel underneath.
		/// Example: over a panel whose offset is 10, this one takes 20 and every UIPanel in
		/// PanelsForDepthOffset rises by 20.
		/// </summary>
		private void Awake()
		{
			if (UIFullCardPanel.FrontMostPanel != null)
			{
				PanelDepthOffset = UIFullCardPanel.FrontMostPanel.PanelDepthOffset + 10;
				foreach (UIPanel panel in PanelsForDepthOffset)
				{
					panel.depth += PanelDepthOffset;
				}
			}
			_instances.Push(this);
			// A drag clears the current buttons through OnScrollViewDragStarted; they are rebuilt
			// when centering finishes.
			if (CardScrollView != null)
			{
				CardScrollView.onDragStarted += OnScrollViewDragStarted;
			}
		}

		/// <summary>
		/// Registers for the back button that Update polls through MenuController.ShouldGoBack, and
		/// re-registers the panel as a foreground element if a game view exists.
		/// </summary>
		private void Start()
		{
			MenuController.RegisterForBackButton(this);
			UIGameView instance = UIGameView.Instance;
			if (instance != null)
			{
				instance.AddVisibleForegroundElement(this);
			}
		}

		private void Update()
		{
			bool closed = false;
			// The back button only closes the panel while a card is shown; the closed flag stops
			// the setup refresh below from touching a panel being destroyed.
			if (FullCardView != null && MenuController.ShouldGoBack(this))
			{
				closed = true;
				Close();
			}
			else if (CardScrollView != null)
			{
				// Hooks the centering callbacks once. After the first assignment onCenter is no
				// longer null, which is why OnScrollViewCenterStarted exists even though it is
				// empty.
				if (CardScrollView.centerOnChild != null && CardScrollView.centerOnChild.onCenter == null)
				{
					CardScrollView.centerOnChild.onCenter = OnScrollViewCenterStarted;
					CardScrollView.centerOnChild.onFinished = OnScrollViewCenterFinished;
				}
				// Preloads the two pages on either side of the current scroll position once it is
				// more than 10 units off a page boundary. Example: x = -1200 gives a remainder of
				// -120 (C# keeps the dividend's sign), page -round(-2.22) = 2, and because the
				// remainder is negative the next page, 3, is loaded too.
				float x = CardScrollView.transform.localPosition.x;
				float pageOffset = x % 540f;
				if (Mathf.Abs(pageOffset) > 10f)
				{
					int pageIndex = -Mathf.RoundToInt(x / 540f);
					AddFullCardViewIfNeeded(pageIndex);
					int gridIndex = pageIndex + ((!(pageOffset < 0f)) ? (-1) : 1);
					AddFullCardViewIfNeeded(gridIndex);
				}
			}
			// Inside a multiplayer room during setup (no game view), the variant, foil and
			// difficulty buttons are re-evaluated every frame; passing false keeps the current
			// variant list and index.
			if (!closed && MultiplayerManager.IsInRoom && UIGameView.Instance == null)
			{
				UpdateVariantsButton(false);
				UpdateToggleFoilButton();
				UpdateToggleDifficultyButton();
			}
		}
		public event FullCardHiddenHandler OnFullCardHidden;
		public delegate void FullCardHiddenHandler(UICardView smallCard, UICardView fullCard);

		/// <summary>
		/// Entry point for opening a card from a list. It stores the options so ShowNextCard and
		/// ShowPreviousCard can reopen with the same ones, fills the grid, then shows the card.
		/// </summary>
		public void ShowFullCard(UICardView smallCardView, IEnumerable<UICardView> context, bool showBackSide = false, bool showComplexityDifficulty = false, bool showVariantsButtonIfApplicable = false, bool showSpecialStrings = false)
		{
			UIGameView instance = UIGameView.Instance;
			if (instance != null)
			{
				instance.AddVisibleForegroundElement(this);
			}
			ContextSmallCardViews = context;
			ShowBackSide = showBackSide;
			ShowComplexityDifficulty = showComplexityDifficulty;
			ShowVariantsButtonIfApplicable = showVariantsButtonIfApplicable;
			ShowSpecialStrings = showSpecialStrings;
			// When the small card would be drawn as its back, the effect list is switched off.
			if (UICardViewFactory.ShouldShowCardBack(smallCardView.Card, OverrideFlipped))
			{
				ShowSpecialStrings = false;
			}
			Card actualCard = smallCardView.Card;
			// Outside a game, a promo card that is not unlocked is shown as the owner's non-promo
			// card with the same identifier.
			if (actualCard.IsPromoCard && UIGameView.Instance == null && !PromoHelper.IsPromoUnlocked(actualCard, true))
			{
				actualCard = actualCard.Owner.GetAllCards(true).FirstOrDefault((Card c) => c.Identifier == actualCard.Identifier && !c.IsPromoCard);
			}
			// Builds one empty container per context card, in context order, plus a second
			// container marked with Page2Suffix for each villain-team character card;
			// FindGridIndexForCardView and FindSmallCardViewForGridIndex both count slots by this
			// layout. Full card views are created into the containers later, on demand.
			if (CardGrid != null && context != null)
			{
				foreach (UICardView item in context)
				{
					if (item.Card != null)
					{
						UIWidget container = CardGrid.gameObject.AddWidget<UIWidget>(int.MaxValue);
						container.name = item.Card.Identifier + " Container";
						if (item.Card.IsVillainTeam && item.Card.IsVillainCharacterCard)
						{
							container = CardGrid.gameObject.AddWidget<UIWidget>(int.MaxValue);
							container.name = item.Card.Identifier + Page2Suffix;
							// The second page carries its UICardView as a component of the
							// container itself, not as a child, so its childCount stays 0.
							UICardView page2CardView = container.gameObject.AddComponent<UICardView>();
							page2CardView.Card = item.Card;
						}
					}
				}
			}
			ShowFullCard(smallCardView, actualCard);
			// Applied after the view exists: shows its back and turns it 180 degrees around the
			// vertical axis.
			if (showBackSide)
			{
				FullCardView.ShowFrontSide(false);
				FullCardView.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
			}
		}

		/// <summary>
		/// Matches by view when one is given, otherwise by SharedIdentifier, counting two slots for
		/// every villain-team character card passed. Example: context [A, V, B] with V a
		/// villain-team character gives A=0, V=1, V's page two=2, B=3. Null when nothing matches.
		/// </summary>
		private int? FindGridIndexForCardView(UICardView smallCardView, Card card)
		{
			int? result = default(int?);
			int gridIndex = 0;
			foreach (UICardView contextSmallCardView in ContextSmallCardViews)
			{
				if ((smallCardView != null && smallCardView == contextSmallCardView) || (smallCardView == null && card.SharedIdentifier == contextSmallCardView.Card.SharedIdentifier))
				{
					result = gridIndex;
					break;
				}
				gridIndex++;
				if (contextSmallCardView.Card.IsVillainTeam && contextSmallCardView.Card.IsVillainCharacterCard)
				{
					gridIndex++;
				}
			}
			return result;
		}

		/// <summary>
		/// Reverse of FindGridIndexForCardView: each context card uses up one slot, two for
		/// villain-team character cards, and the card reached when the count is used up is
		/// returned. With [A, V, B], index 3 drops to 2 at A and to 0 at V, then returns B. An
		/// index past the end returns null.
		/// </summary>
		private UICardView FindSmallCardViewForGridIndex(int gridIndex)
		{
			UICardView result = null;
			foreach (UICardView contextSmallCardView in ContextSmallCardViews)
			{
				if (gridIndex <= 0)
				{
					result = contextSmallCardView;
					break;
				}
				if (contextSmallCardView.Card.IsVillainTeam && contextSmallCardView.Card.IsVillainCharacterCard)
				{
					gridIndex--;
				}
				gridIndex--;
			}
			return result;
		}

		/// <summary>
		/// Does the work for both ShowFullCard overloads. Cleanup runs only if a card is already
		/// shown. moveScrollView false keeps the scroll position, as ShowAlternateCard and
		/// ShowNextMember use it.
		/// </summary>
		public void ShowFullCard(UICardView smallCardView, Card card, bool moveScrollView = true)
		{
			if (FullCardView != null)
			{
				Cleanup();
			}
			OverrideFlipped = null;
			base.gameObject.SetActive(true);
			BlockingButton.gameObject.SetActive(true);
			// Read before the view is added; it decides below whether the tutorial is told and
			// whether navigation is locked.
			bool isTutorial = UIGameView.Instance != null && UIGameView.Instance.IsTutorialMode;
			GameObject parent = base.gameObject;
			if (CardGrid != null && ContextSmallCardViews != null)
			{
				// In paged mode the full view goes into this card's grid container, and the scroll
				// view shifts by -540 per page, e.g. page 3 moves it by -1620. Without a match the
				// view is parented to the panel itself.
				int? gridIndex = FindGridIndexForCardView(smallCardView, card);
				if (gridIndex.HasValue)
				{
					parent = CardGrid.transform.GetChild(gridIndex.Value).gameObject;
					if (moveScrollView)
					{
						CardScrollView.MoveRelative(new Vector3((float)(-540 * gridIndex.Value), 0f, 0f));
					}
				}
				else
				{
					Debug.LogWarning("Could not find small card view in context: " + card.Identifier, smallCardView);
				}
			}
			UICardView fullCardView = AddFullCardView(smallCardView, card, parent);
			// AddFullCardView returns null when the factory created nothing; the state then stays
			// empty and no buttons are built.
			if (fullCardView != null)
			{
				FullCardView = fullCardView;
				_cardShown = FullCardView.Card;
				if (!BlockingButton.gameObject.activeSelf)
				{
					BlockingButton.gameObject.SetActive(true);
				}
				SmallCardView = smallCardView;
				UpdateButtonsFromProperties();
			}
			if (isTutorial)
			{
				StartCoroutine(UIGameView.Instance.HandleTutorialSpecialActionEvent(TutorialSpecialAction.ShowFullCard, card.Identifier));
				// While the tutorial restricts the panel, the next and previous buttons are hidden
				// after the buttons have been built.
				if (UIGameView.Instance.ShouldRestrictFullCardPanel())
				{
					NextCardButton.gameObject.SetActive(false);
					PreviousCardButton.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Rebuilds every button from FullCardView, SmallCardView, _cardShown and OverrideFlipped,
		/// which ShowFullCard and OnScrollViewCenterFinished set first. Decision and purchase
		/// buttons appear only when the small view holds the very card shown, so a substituted or
		/// variant card gets none of them.
		/// </summary>
		private void UpdateButtonsFromProperties()
		{
			bool isTutorial = UIGameView.Instance != null && UIGameView.Instance.IsTutorialMode;
			if (SmallCardView != null && _cardShown != null && SmallCardView.Card == _cardShown)
			{
				// A UIDecisionAnswer on the small view marks it as an answer to an open decision;
				// the primary button then gives the same answer from here.
				UIDecisionAnswer decisionAnswer = SmallCardView.GetComponent<UIDecisionAnswer>();
				if (decisionAnswer != null)
				{
					UIDecisionPresentation decisionPresentation = decisionAnswer.DecisionPresentation;
					bool canSelect = UIGameView.Instance.CanSelectCardForDecisionPresentation(_cardShown, decisionPresentation);
					if (canSelect)
					{
						PrimaryActionButton.gameObject.SetActive(true);
						UILabel primaryActionLabel = PrimaryActionButton.GetComponentInChildren<UILabel>();
						primaryActionLabel.text = decisionPresentation.FullCardPrimaryAction;
						if (isTutorial)
						{
							UIGameView.Instance.ShowTutorialHintArrow(PrimaryActionButton.gameObject, decisionPresentation, TutorialInteractionHint.SingleClick);
						}
						if (decisionPresentation.Decision is UsePowerDecision)
						{
							UsePowerDecision usePowerDecision = (decisionPresentation.Decision as UsePowerDecision);
							List<Power> allChoices = usePowerDecision.Choices.ToList();
							// Keeps only this card's powers, duplicates removed by PowerComparer;
							// allChoices keeps the full choice list so each button can point at
							// its index there.
							IEnumerable<Power> cardPowers = allChoices.Where((Power p) => p.CardController.Card == _cardShown).Distinct(new PowerComparer());
							bool numberEachPower = false;
							int contributedPowerCount = 0;
							// Hero character cards list innate powers in reverse, then powers
							// contributed from other cards; the body area is redrawn to show the
							// contributed ones. When no innate power is offered, every button is
							// numbered.
							if (_cardShown.IsHeroCharacterCard)
							{
								cardPowers = cardPowers.Where((Power p) => p.IsInnatePower).Reverse().Concat(cardPowers.Where((Power p) => !p.IsInnatePower));
								IEnumerable<Power> contributedPowers = from p in cardPowers
								                            where !p.IsInnatePower
								                            select p;
								contributedPowerCount += contributedPowers.Count();
								UICardViewFactory.UpdateCardBodyArea(FullCardView, SmallCardView.ResolveH, OverrideFlipped, contributedPowers, true);
								if (!cardPowers.Any((Power p) => p.IsInnatePower))
								{
									numberEachPower = true;
								}
							}
							else
							{
								// Other cards list their powers in reverse, so the count-down
								// numbering below gives the last button 1st.
								cardPowers = cardPowers.Reverse();
							}
							int buttonIndex = 0;
							UIWidget previousButtonWidget = PrimaryActionButton.GetComponent<UIWidget>();
							foreach (Power item in cardPowers)
							{
								// The first power reuses PrimaryActionButton; each later one is a
								// prefab clone anchored to the button before it and wired to
								// PerformAction.
								UIButton powerButton = PrimaryActionButton;
								if (buttonIndex > 0)
								{
									GameObject buttonObject = ActionButtonPanel.gameObject.AddChild(ActionButtonPrefab);
									buttonObject.SetActive(true);
									powerButton = buttonObject.GetComponent<UIButton>();
									powerButton.onClick.Add(new EventDelegate(this, "PerformAction"));
									_extraButtons.Add(powerButton);
									UIWidget buttonWidget = buttonObject.GetComponent<UIWidget>();
									// In landscape each clone sits one button height above the
									// previous one (bottom at the previous top, top at twice
									// that). The third restarts above NextCardButton and the sixth
									// above PreviousCardButton; the fourth shares
									// PrimaryActionButton's vertical span and is placed at 1 minus
									// its right-anchor value across ActionButtonPanel.
									if (GameConstants.IsLandscape)
									{
										buttonWidget.SetAnchor(previousButtonWidget.gameObject);
										buttonWidget.bottomAnchor.relative = 1f;
										buttonWidget.bottomAnchor.absolute = 0;
										buttonWidget.topAnchor.relative = 2f;
										buttonWidget.topAnchor.absolute = 0;
										buttonWidget.leftAnchor.relative = 0f;
										buttonWidget.leftAnchor.absolute = 0;
										buttonWidget.rightAnchor.relative = 1f;
										buttonWidget.rightAnchor.absolute = 0;
										if (buttonIndex == 2)
										{
											buttonWidget.bottomAnchor.target = NextCardButton.transform;
											buttonWidget.topAnchor.target = NextCardButton.transform;
											buttonWidget.topAnchor.relative = 1f;
											buttonWidget.topAnchor.absolute = previousButtonWidget.height;
										}
										else if (buttonIndex == 3)
										{
											buttonWidget.bottomAnchor.target = PrimaryActionButton.transform;
											buttonWidget.bottomAnchor.relative = 0f;
											buttonWidget.topAnchor.target = PrimaryActionButton.transform;
											buttonWidget.topAnchor.relative = 1f;
											buttonWidget.leftAnchor.target = ActionButtonPanel.transform;
											buttonWidget.leftAnchor.relative = 1f - PrimaryActionButton.GetComponent<UIWidget>().rightAnchor.relative;
											buttonWidget.leftAnchor.absolute = 0;
											buttonWidget.rightAnchor.target = ActionButtonPanel.transform;
											buttonWidget.rightAnchor.relative = 1f - PrimaryActionButton.GetComponent<UIWidget>().rightAnchor.relative;
											buttonWidget.rightAnchor.absolute = 0;
										}
										else if (buttonIndex == 5)
										{
											buttonWidget.bottomAnchor.target = PreviousCardButton.transform;
											buttonWidget.topAnchor.target = PreviousCardButton.transform;
											buttonWidget.topAnchor.relative = 1f;
											buttonWidget.topAnchor.absolute = previousButtonWidget.height;
										}
									}
									else
									{
										// In portrait each clone sits one button width to the left
										// of the previous one; the fourth starts a second row
										// directly above PrimaryActionButton.
										buttonWidget.SetAnchor(previousButtonWidget.gameObject);
										buttonWidget.leftAnchor.relative = -1f;
										buttonWidget.rightAnchor.relative = 0f;
										buttonWidget.topAnchor.relative = 1f;
										buttonWidget.bottomAnchor.relative = 0f;
										if (buttonIndex == 3)
										{
											buttonWidget.SetAnchor(PrimaryActionButton.transform);
											buttonWidget.leftAnchor.relative = 0f;
											buttonWidget.rightAnchor.relative = 1f;
											buttonWidget.topAnchor.relative = 2f;
											buttonWidget.bottomAnchor.relative = 1f;
										}
									}
									// Applies the new anchor settings now; this button then
									// becomes the anchor for the next clone.
									buttonWidget.ResetAndUpdateAnchors();
									previousButtonWidget = buttonWidget;
								}
								UILabel powerButtonLabel = powerButton.GetComponentInChildren<UILabel>();
								string ordinal = string.Empty;
								// Numbers buttons when there is more than one power. Default is a
								// count-down; innate hero powers use their own index instead.
								// Example: innate indexes 0 and 1 plus one contributed power give
								// buttons in order innate 1 as 1+1+1=3rd, innate 0 as 2nd, and the
								// contributed one as 3-2=1st.
								if (numberEachPower || cardPowers.Count() > 1 || _cardShown.NumberOfPowers > 1)
								{
									int powerNumber = cardPowers.Count() - buttonIndex;
									if (item.IsContributionFromCardSource || _cardShown.NumberOfPowers == 1)
									{
									}
									else
									{
										int innatePowerNumber = item.Index + 1;
										powerNumber = innatePowerNumber + contributedPowerCount;
									}
									ordinal = powerNumber.ToOrdinalString();
								}
								string verb;
								// Outside a room, or when controlling the owner, the power is
								// used; otherwise the player votes when the owning hero's player
								// is AFK and suggests in any other case.
								if (CanUnilaterallyUseCard(_cardShown))
								{
									verb = "Use ";
								}
								else
								{
									HeroTurnTakerController heroTurnTakerController = usePowerDecision.HeroTurnTakerController;
									if (heroTurnTakerController != null && MultiplayerManager.IsInRoom && (!MultiplayerManager.IsControllingHero(heroTurnTakerController.HeroTurnTaker.Identifier) && MultiplayerManager.IsAfk(heroTurnTakerController.HeroTurnTaker)))
									{
										verb = "Vote\n";
									}
									else
									{
										verb = "Suggest\n";
									}
								}
								powerButtonLabel.text = $"{verb}{ordinal} Power";
								// Every power button gets its own answer component pointing at the
								// power's position in the full choice list, with double-click off.
								UIDecisionAnswer powerAnswer = powerButton.gameObject.AddComponent<UIDecisionAnswer>();
								powerAnswer.DecisionPresentation = decisionPresentation;
								powerAnswer.AllowClick = true;
								powerAnswer.AnswerIndex = allChoices.IndexOf(item);
								powerAnswer.SupportDoubleClick = false;
								buttonIndex++;
							}
						}
						else
						{
							// Any other decision reuses the small view's answer index on the
							// primary button.
							UIDecisionAnswer primaryAnswer = PrimaryActionButton.gameObject.AddComponent<UIDecisionAnswer>();
							primaryAnswer.DecisionPresentation = decisionPresentation;
							primaryAnswer.AllowClick = true;
							primaryAnswer.AnswerIndex = decisionAnswer.AnswerIndex;
							primaryAnswer.SupportDoubleClick = false;
						}
					}
				}
				// Cards from a deck that cannot be played get the unavailable overlay, using the
				// small view's art, and the purchase panel, but only when product data has loaded.
				if (!DLCHelper.IsDeckPlayable(_cardShown.Owner.DeckDefinition.Identifier) && DLCHelper.ProductDataModel != null)
				{
					if (FullCardView.GameSetupUnavailableSprite != null)
					{
						FullCardView.GameSetupUnavailableSprite.gameObject.SetActive(true);
						FullCardView.GameSetupUnavailableSprite.atlas = SmallCardView.CardImage.atlas;
						FullCardView.GameSetupUnavailableSprite.spriteName = SmallCardView.CardImage.spriteName;
					}
					ExpansionPurchasePanel.gameObject.SetActive(true);
					ExpansionPurchasePanel.ConfigureWithCard(_cardShown);
				}
			}
			// These run for every card, whether or not it matched the small view.
			UpdateNextPreviousButtons();
			UpdateFlipButton();
			UpdateComplexityDifficultyLabels();
			UpdateVariantsButton(true);
			UpdateSpecialStrings();
			UpdateTitles();
			UpdateShowAlternatesButton();
			UpdateNextToCards();
			UpdateToggleFoilButton();
			UpdateToggleCardTextButton();
			UpdateToggleDifficultyButton();
			UpdateShowMembersButton();
		}

		/// <summary>
		/// Creates the full view for a grid page on demand. Indices outside the grid are ignored, a
		/// page-two container redirects to its first page, and a container that already has a child
		/// is left alone, so calls made every frame cost nothing once loaded. Pages made here get
		/// the back-side turn but no buttons.
		/// </summary>
		private void AddFullCardViewIfNeeded(int gridIndex)
		{
			List<Transform> childList = CardGrid.GetChildList();
			if (gridIndex >= 0 && gridIndex <= childList.Count - 1)
			{
				Transform container = childList.ElementAt(gridIndex);
				if (container.name.Contains(Page2Suffix))
				{
					gridIndex--;
					container = childList.ElementAt(gridIndex);
				}
				if (container.childCount == 0)
				{
					Debug.Log("Loading card at grid index " + gridIndex, container);
					UICardView smallCardView = FindSmallCardViewForGridIndex(gridIndex);
					UICardView fullCardView = AddFullCardView(smallCardView, smallCardView.Card, container.gameObject);
					if (fullCardView != null && ShowBackSide)
					{
						fullCardView.ShowFrontSide(false);
						fullCardView.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
					}
				}
			}
		}

		/// <summary>
		/// Creates a full-size view of card under parent, scales it to the screen and fades it in.
		/// resolveH falls back to the small view's value, then true; overrideFlipped falls back to
		/// the small view's value, then null.
		/// </summary>
		private UICardView AddFullCardView(UICardView smallCardView, Card card, GameObject parent, bool? resolveH = null, bool? overrideFlipped = null)
		{
			if (card == null)
			{
				Debug.LogError("AddFullCardView called with null card!");
			}
			UnityEngine.Object cardObject = null;
			UICardView fullCardView = null;
			bool effectiveResolveH = resolveH ?? ((smallCardView != null) ? smallCardView.ResolveH : true);
			bool? effectiveOverrideFlipped = (!overrideFlipped.HasValue) ? ((smallCardView != null) ? smallCardView.OverrideFlipped : null) : overrideFlipped;
			bool showBodyText = _showText;
			// A flipped GuiseCharacter card always draws its body text, whatever _showText says.
			if (overrideFlipped ?? card.IsFlipped)
			{
				if (card.PromoIdentifierOrIdentifier == "GuiseCharacter")
					showBodyText = true;
			}
			cardObject = UICardViewFactory.CreateCard(card, UICardViewFactory.CardType.FullCard, parent, effectiveResolveH, true, ShowBackSide, false, true, effectiveOverrideFlipped, null, true, true, false, showBodyText, null, null);
			if (cardObject != null)
			{
				UnityEngine.GameObject card_GO = (UnityEngine.GameObject)cardObject;
				fullCardView = card_GO.GetComponent<UICardView>();
				fullCardView.AllowToggleHPDisplay = true;
				UIWidget resizeWidget = fullCardView.resizeWidget;
				float scale = 1f;
				// Landscape fits the card to a share of screen height, portrait to a share of
				// width. Example: a 1000-unit-tall card with pixel adjustment 1 on a
				// 1080-pixel-high landscape screen gets 1080 × 0.95 / 1000 ≈ 1.03. Wide cards and
				// cards with cards below them use smaller shares.
				if (GameConstants.IsLandscape)
				{
					float cardHeight = resizeWidget.height / UIRoot.GetPixelSizeAdjustment(card_GO);
					float screenHeightShare = 0.95f;
					if (fullCardView.IsWideCard)
					{
						screenHeightShare = 0.7f;
					}
					else if (card.BelowLocation != null && !card.BelowLocation.IsEmpty)
					{
						screenHeightShare = 0.85f;
					}
					float targetHeight = (float)Screen.height * screenHeightShare;
					scale = targetHeight / cardHeight;
				}
				else
				{
					float cardWidth = resizeWidget.width / UIRoot.GetPixelSizeAdjustment(card_GO);
					float screenWidthShare = 0.95f;
					if (fullCardView.IsWideCard)
					{
						// In portrait a wide card spans nearly two screen widths and is moved 270
						// units right, half the 540 step between grid pages.
						screenWidthShare = 1.95f;
						card_GO.transform.localPosition += Vector3.right * 270f;
					}
					else if (card.BelowLocation != null && !card.BelowLocation.IsEmpty)
					{
						screenWidthShare = 0.85f;
					}
					float targetWidth = (float)Screen.width * screenWidthShare;
					scale = targetWidth / cardWidth;
				}
				card_GO.transform.localScale = new Vector3(scale, scale, scale);
				// Cards with cards below them are raised 30 units, leaving room for the title
				// strip UpdateTitles anchors under them.
				if (card.BelowLocation != null && !card.BelowLocation.IsEmpty)
				{
					card_GO.transform.localPosition += Vector3.up * 30f;
				}
				// Starts fully transparent and tweens to opaque over ShowFullCardAppearDuration;
				// the card's own collider is turned off so it does not receive touches.
				resizeWidget.alpha = 0f;
				HOTween.To(resizeWidget, GameConstants.ShowFullCardAppearDuration, new TweenParms().Prop("alpha", 1f).Ease(EaseType.EaseInOutCubic));
				resizeWidget.GetComponent<Collider>().enabled = false;
				if (!DLCHelper.IsDeckPlayable(card.Owner.DeckDefinition.Identifier) && fullCardView.GameSetupUnavailableSprite != null)
				{
					fullCardView.GameSetupUnavailableSprite.gameObject.SetActive(true);
					fullCardView.GameSetupUnavailableSprite.atlas = smallCardView.CardImage.atlas;
					fullCardView.GameSetupUnavailableSprite.spriteName = smallCardView.CardImage.spriteName;
				}
			}
			return fullCardView;
		}

		/// <summary>
		/// True outside a multiplayer room, or when the local player controls the card's owner.
		/// </summary>
		private bool CanUnilaterallyUseCard(Card card)
		{
			return !MultiplayerManager.IsInRoom || MultiplayerManager.IsControllingHero(card.Owner.Identifier);
		}

		/// <summary>
		/// automatic true skips the tutorial check; CloseAll and CloseAtEndOfFrame pass it.
		/// OnFullCardHidden fires while both views still exist, and destroying the object lets
		/// OnDestroy pop it from the stack when it is front-most.
		/// </summary>
		public void Close(bool automatic = false)
		{
			if (UIGameView.Instance != null)
			{
				if (!automatic && UIGameView.Instance.ShouldRestrictFullCardPanel())
				{
					Debug.Log("Tutorial prevented Close");
					return;
				}
				UIGameView.Instance.RemoveVisibleForegroundElement(this);
				UIGameView.Instance.RemoveTutorialHintArrow();
			}
			MenuController.UnregisterForBackButton(this);
			if (this.OnFullCardHidden != null)
			{
				this.OnFullCardHidden(SmallCardView, FullCardView);
			}
			UnityEngine.Object.Destroy(base.gameObject);
		}

		/// <summary>
		/// Fires OnFullCardHidden before destroying anything, so handlers still receive live views,
		/// then destroys the shown view and every view in the grid. The grid containers themselves
		/// stay.
		/// </summary>
		public void Cleanup()
		{
			if (OnFullCardHidden != null)
			{
				this.OnFullCardHidden(SmallCardView, FullCardView);
			}
			if (FullCardView != null)
			{
				UICardViewFactory.DestroyCardView(FullCardView);
			}
			if (CardGrid != null)
			{
				UICardView[] gridCardViews = CardGrid.GetComponentsInChildren<UICardView>();
				foreach (UICardView gridCardView in gridCardViews)
				{
					UICardViewFactory.DestroyCardView(gridCardView);
				}
			}
			ClearPropertiesAndButtons();
		}

		/// <summary>
		/// Fields are nulled before the update calls so each of them takes its hidden branch; the
		/// variant list is dropped by UpdateVariantsButton(true) and the title index by
		/// UpdateTitles.
		/// </summary>
		private void ClearPropertiesAndButtons()
		{
			FullCardView = null;
			SmallCardView = null;
			_cardShown = null;
			_variantIndex = null;
			OverrideFlipped = null;
			ExpansionPurchasePanel.gameObject.SetActive(false);
			UpdateNextPreviousButtons();
			UpdateFlipButton();
			UpdateComplexityDifficultyLabels();
			UpdateVariantsButton(true);
			UpdateSpecialStrings();
			UpdateTitles();
			UpdateShowAlternatesButton();
			UpdateNextToCards();
			UpdateToggleFoilButton();
			UpdateToggleCardTextButton();
			UpdateToggleDifficultyButton();
			UpdateShowMembersButton();
			// The answer component is removed so the next card attaches a fresh one with its own
			// decision and index.
			UIDecisionAnswer decisionAnswer = PrimaryActionButton.GetComponent<UIDecisionAnswer>();
			if (decisionAnswer != null)
			{
				UnityEngine.Object.Destroy(decisionAnswer);
			}
			PrimaryActionButton.gameObject.SetActive(false);
			CleanupExtraButtons();
		}

		/// <summary>
		/// Unity's Destroy takes effect only at the end of the frame, so each clone is also
		/// deactivated to vanish at once.
		/// </summary>
		private void CleanupExtraButtons()
		{
			foreach (UIButton extraButton in _extraButtons)
			{
				UnityEngine.Object.Destroy(extraButton.gameObject);
				extraButton.gameObject.SetActive(false);
			}
			_extraButtons.Clear();
		}

		public void UpdateNextPreviousButtons()
		{
			// With a scroll view, swiping replaces these buttons.
			if (FullCardView == null || CardScrollView != null)
			{
				PreviousCardButton.gameObject.SetActive(false);
				NextCardButton.gameObject.SetActive(false);
			}
			else
			{
				IEnumerable<UICardView> contextSmallCardViews = ContextSmallCardViews;
				if (contextSmallCardViews != null)
				{
					UICardView smallCard = FindSmallCardViewForCard(FullCardView.Card);
					if (smallCard != null)
					{
						// IndexOf gives a nullable index; the view came from this same list.
						int currentIndex = contextSmallCardViews.IndexOf(smallCard).Value;
						bool hasPrevious = false;
						if (currentIndex > 0)
						{
							UICardView previousCardView = FindSmallCardViewAtRelativeIndex(-1);
							hasPrevious = (previousCardView != null && previousCardView.Card != null);
						}
						PreviousCardButton.gameObject.SetActive(hasPrevious);
						bool hasNext = false;
						if (currentIndex < contextSmallCardViews.Count() - 1)
						{
							UICardView nextCardView = FindSmallCardViewAtRelativeIndex(1);
							hasNext = (nextCardView != null && nextCardView.Card != null);
						}
						NextCardButton.gameObject.SetActive(hasNext);
					}
				}
				else
				{
					PreviousCardButton.gameObject.SetActive(false);
					NextCardButton.gameObject.SetActive(false);
				}
			}
		}

		public void UpdateFlipButton()
		{
			// The flip button is hidden while back sides are forced. Character cards can always
			// flip; other cards only when not face down and not in a closed hand view.
			bool canFlip = !ShowBackSide && FullCardView != null && (FullCardView.Card.IsCharacter || (!FullCardView.Card.IsFaceDownNonCharacter && !MultiplayerManager.IsClosedHandView(FullCardView.Card)));
			FlipCardButton.gameObject.SetActive(canFlip);
		}

		public void UpdateComplexityDifficultyLabels()
		{
			if (ShowComplexityDifficulty && FullCardView != null && _cardShown != null && (_cardShown.IsCharacter || _cardShown.IsEnvironment))
			{
				ComplexityDifficulty.Show(_cardShown);
			}
			else
			{
				ComplexityDifficulty.gameObject.SetActive(false);
			}
		}

		public void UpdateVariantsButton(bool populateVariantList)
		{
			bool flag = false;
			// Shown only for a shown card whose owner has unlocked promos and whose deck is
			// playable, and never for TheTalisman. In a room, fixed scenarios hide it, and
			// otherwise the small view's setup component decides.
			flag = ((UnityEngine.Object)FullCardView != (UnityEngine.Object)null && ShowVariantsButtonIfApplicable && PromoHelper.HasUnlockedPromos(FullCardView.Card.Owner) && DLCHelper.IsDeckPlayable(FullCardView.Card.Owner.DeckDefinition.Identifier) && FullCardView.Card.Identifier != "TheTalisman");
			if (flag && MultiplayerManager.IsInRoom)
			{
				if (MultiplayerManager.IsFixedScenario)
				{
					flag = false;
				}
				else
				{
					UICardView uICardView = FindSmallCardViewForCard(FullCardView.Card);
					if (uICardView != null)
					{
						GameSetupCardView component = uICardView.GetComponent<GameSetupCardView>();
						flag = component.CanChangeVariantOrFoil();
					}
				}
			}
			VariantsButton.gameObject.SetActive(flag);
			// Only the true path rebuilds the list; false leaves _variants and _variantIndex as
			// they are.
			if (populateVariantList)
			{
				if (flag)
				{
					Card card = FullCardView.Card;
					PopulateVariants(card);
				}
				else
				{
					_variants = null;
					_variantIndex = null;
				}
			}
		}

		/// <summary>
		/// Builds the list ShowNextVariant cycles through: the base card first, then one temporary
		/// card per unlocked promo, with Location copied from the shown card. _variantIndex marks
		/// the shown card. Example: two unlocked promos with the second one shown gives index 2.
		/// </summary>
		private void PopulateVariants(Card card)
		{
			_variants = new List<Card>();
			if (card.Owner.Identifier != "TheSentinels" || card.Identifier == "TheSentinelsInstructions")
			{
				_variants.Add(card.Owner.CharacterCard);
				_variantIndex = 0;
				IEnumerable<CardDefinition> unlockedPromos = PromoHelper.UnlockedPromosForDeck(card.ParentDeck);
				for (int i = 0; i < unlockedPromos.Count(); i++)
				{
					CardDefinition promoCardDefinition = unlockedPromos.ElementAt(i);
					bool useFoil = FoilHelper.ShouldUseFoil(promoCardDefinition.PromoIdentifier);
					Card promoCard = new Card(promoCardDefinition, card.Owner, 0, useFoil);
					promoCard.Location = card.Location;
					_variants.Add(promoCard);
					if (card.IsPromoCard && card.Definition.PromoIdentifier == promoCardDefinition.PromoIdentifier)
					{
						_variantIndex = i + 1;
					}
				}
			}
			else
			{
				// For a TheSentinels member other than TheSentinelsInstructions, the base is the
				// character card with the same identifier, and each added entry is built from the
				// deck's promo definition whose Identifier equals this member's.
				_variants.Add(card.Owner.CharacterCards.FirstOrDefault((Card c) => c.Identifier == card.Identifier));
				_variantIndex = 0;
				IEnumerable<CardDefinition> unlockedPromos = PromoHelper.UnlockedPromosForDeck(card.ParentDeck);
				for (int j = 0; j < unlockedPromos.Count(); j++)
				{
					CardDefinition cardDefinition = card.ParentDeck.PromoCardDefinitions.Where((CardDefinition c) => c.Identifier == card.Identifier).FirstOrDefault();
					bool useFoil = FoilHelper.ShouldUseFoil(cardDefinition.PromoIdentifier);
					Card memberPromoCard = new Card(cardDefinition, card.Owner, 0, useFoil);
					memberPromoCard.Location = card.Location;
					_variants.Add(memberPromoCard);
					if (card.IsPromoCard && card.Definition.PromoIdentifier == cardDefinition.PromoIdentifier)
					{
						_variantIndex = j + 1;
					}
				}
			}
		}

		private void UpdateSpecialStrings()
		{
			if (EffectListPanel != null)
			{
				bool showEffectList = false;
				// The effect list needs a running game; when the toggle button exists, the user's
				// choice also applies, and the toggle itself shows only if the list would have
				// entries.
				bool canShowEffectList = FullCardView != null && ShowSpecialStrings && FullCardView.Card != null && UIGameView.Instance != null && UIGameView.Instance.GameController != null;
				if (ToggleEffectListButton != null)
				{
					showEffectList = (_showingSpecialStrings && canShowEffectList);
					bool showToggleButton = canShowEffectList && EffectListPanel.WillShowEntriesForCard(FullCardView.Card);
					ToggleEffectListButton.gameObject.SetActive(showToggleButton);
				}
				else
				{
					showEffectList = canShowEffectList;
				}
				if (showEffectList)
				{
					EffectListPanel.ShowForCard(FullCardView.Card);
				}
				else
				{
					EffectListPanel.Clear();
					EffectListPanel.gameObject.SetActive(false);
				}
			}
		}

		private void UpdateTitles()
		{
			if (TitleContainer != null)
			{
				// Shown only for a card with cards below it. The container moves under the full
				// view and anchors to its bottom edge, from 100 units below to 25 above.
				if (FullCardView != null && FullCardView.Card.BelowLocation != null && !FullCardView.Card.BelowLocation.IsEmpty)
				{
					TitleContainer.transform.parent = FullCardView.transform;
					TitleContainer.transform.localScale = Vector3.one;
					TitleContainer.SetAnchor(FullCardView.resizeWidget.gameObject);
					TitleContainer.topAnchor.relative = 0f;
					TitleContainer.topAnchor.absolute = 25;
					TitleContainer.bottomAnchor.relative = 0f;
					TitleContainer.bottomAnchor.absolute = -100;
					TitleContainer.gameObject.SetActive(true);
					if (!_titleIndex.HasValue)
					{
						_titleIndex = 0;
					}
					// _titleIndex is not bounded here; ShowNextTitle and ShowPreviousTitle rely on
					// these two buttons being hidden at either end.
					Card card = FullCardView.Card.BelowLocation.Cards.ElementAt(_titleIndex.Value);
					TitleNameLabel.text = card.Definition.FooterTitle;
					TitleBodyLabel.text = card.Definition.FooterBody.ToRecursiveString(System.Environment.NewLine);
					PreviousTitleButton.gameObject.SetActive(_titleIndex > 0);
					NextTitleButton.gameObject.SetActive(_titleIndex < FullCardView.Card.BelowLocation.Cards.Count() - 1);
				}
				else
				{
					// Moves the container back under the panel and forgets the index, so the next
					// card with cards below it starts at the first title.
					TitleContainer.transform.parent = base.transform;
					TitleContainer.gameObject.SetActive(false);
					_titleIndex = null;
				}
			}
		}

		private void UpdateShowAlternatesButton()
		{
			if (ShowAlternateCardButton != null)
			{
				bool showAlternateButton = false;
				// Only for SkyScraper character cards, and only when the context is missing or
				// holds a single view sharing the card's SharedIdentifier.
				if (FullCardView != null && _cardShown.IsCharacter && _cardShown.Identifier.Contains("SkyScraper"))
				{
					if (ContextSmallCardViews == null || ContextSmallCardViews.Count((UICardView v) => v.Card.SharedIdentifier == (_cardShown.SharedIdentifier)) == 1)
					{
						showAlternateButton = true;
					}
				}
				ShowAlternateCardButton.gameObject.SetActive(showAlternateButton);
			}
		}

		private void UpdateToggleFoilButton()
		{
			if (ToggleFoilButton != null)
			{
				bool flag = false;
				// Outside a game only, for hero character cards when DigitalFoilHero is purchased
				// and villain character cards when DigitalFoilVillain is; in a room the small
				// view's setup component has the final say.
				if (UIGameView.Instance == null && (UnityEngine.Object)FullCardView != (UnityEngine.Object)null && ((_cardShown.IsHeroCharacterCard && DLCHelper.IsProductPurchased("DigitalFoilHero")) || (_cardShown.IsVillainCharacterCard && DLCHelper.IsProductPurchased("DigitalFoilVillain"))))
				{
					if (MultiplayerManager.IsInRoom)
					{
						UICardView uICardView = FindSmallCardViewForCard(_cardShown);
						if (uICardView != null)
						{
							GameSetupCardView component = uICardView.GetComponent<GameSetupCardView>();
							flag = component.CanChangeVariantOrFoil();
						}
					}
					else
					{
						flag = true;
					}
				}
				ToggleFoilButton.gameObject.SetActive(flag);
				if (flag)
				{
					// Sprite, colours and label follow the card's current foil state, and the
					// state is reset to Normal so the new colours show at once.
					ToggleFoilButton.normalSprite = (_cardShown.IsFoilVersion ? "FoilToggleButtonAlternate" : "FoilToggleButtonNormal");
					ToggleFoilButton.SetDynamicColors(_cardShown.IsFoilVersion ? HexColor.HexToRGB("5CAFEA") : Color.red, 0.5f, 0.97f);
					ToggleFoilButtonLabel.text = (_cardShown.IsFoilVersion ? "collector" : "original");
					ToggleFoilButtonLabel.color = (_cardShown.IsFoilVersion ? HexColor.HexToRGB("FDFDA7") : Color.yellow);
					ToggleFoilButton.SetState(UIButtonColor.State.Normal, true);
				}
			}
		}

		private void UpdateToggleCardTextButton()
		{
			if (ToggleCardTextButton != null)
			{
				if (_cardShown != null)
				{
					// Offered for character cards except TheTalisman and a GuiseCharacter card
					// showing its flipped side.
					if (_cardShown.IsCharacter && _cardShown.Identifier != "TheTalisman" && !((OverrideFlipped ?? _cardShown.IsFlipped) && _cardShown.PromoIdentifierOrIdentifier == "GuiseCharacter"))
					{
						Color c = HexColor.HexToRGB(_cardShown.BackgroundColor);
						ToggleCardTextButton.SetDynamicColors(c, 0.5f, 0.97f);
						ToggleCardTextButton.UpdateColor(true);
						ToggleCardTextButton.SetState(UIButtonColor.State.Normal, true);
						ToggleCardTextButton.gameObject.SetActive(true);
					}
					else
					{
						// Cards without the toggle always show text, so the hidden setting cannot
						// carry over to the next card.
						_showText = true;
						ToggleCardTextButton.gameObject.SetActive(false);
					}
				}
				else
				{
					ToggleCardTextButton.gameObject.SetActive(false);
				}
			}
		}

		private void UpdateToggleDifficultyButton()
		{
			bool active = false;
			// Shown during setup for a villain-team card whose deck is among the chosen villains,
			// with current advanced and challenge state copied into the toggle.
			if (UIGameView.Instance == null && NewGameDataContainer.Instance != null && _cardShown != null && _cardShown.IsVillainTeam)
			{
				string identifier = _cardShown.ParentDeck.Identifier;
				if (NewGameDataContainer.Instance.VillainIdentifiers.Contains(identifier))
				{
					active = true;
					DifficultyToggle.advanced = NewGameDataContainer.Instance.IsVillainAdvanced(identifier);
					DifficultyToggle.challenge = NewGameDataContainer.Instance.IsVillainChallenge(identifier);
					if (MultiplayerManager.IsInRoom)
					{
						// In a room only the room master can change it, and only before readying
						// up and when no PeriodicalObjectID is set.
						DifficultyToggle.GetComponent<UIButton>().isEnabled = (MultiplayerManager.IsRoomMaster && !MultiplayerManager.IsLocalPlayerReady && string.IsNullOrEmpty(NewGameDataContainer.Instance.PeriodicalObjectID));
					}
				}
			}
			DifficultyToggle.gameObject.SetActive(active);
		}

		private void UpdateNextToCards()
		{
			if (ShowNextToCardsButton != null)
			{
				bool hasNextToCards = false;
				int nextToCardCount = 0;
				// The count label is written even when the button is hidden.
				if (FullCardView != null && !_cardShown.NextToLocation.IsEmpty)
				{
					hasNextToCards = true;
					nextToCardCount = _cardShown.NextToLocation.Cards.Count();
				}
				NextToCardsCountLabel.text = nextToCardCount.ToString();
				ShowNextToCardsButton.gameObject.SetActive(hasNextToCards);
			}
		}

		private void UpdateShowMembersButton()
		{
			if (ShowMembersButton != null)
			{
				bool showMembersButton = false;
				// During setup only, for character cards whose owner has several character cards;
				// the button's hover colour is the owner's background colour and its pressed
				// colour is halfway from that to black.
				if (FullCardView != null && _cardShown.IsCharacter && _cardShown.Owner.HasMultipleCharacterCards && UIGameView.Instance == null && NewGameDataContainer.Instance != null)
				{
					showMembersButton = true;
					Color color = HexColor.HexToRGB(_cardShown.Owner.BackgroundColor);
					ShowMembersButton.hover = color;
					ShowMembersButton.pressed = Color.Lerp(color, Color.black, 0.5f);
				}
				ShowMembersButton.gameObject.SetActive(showMembersButton);
			}
		}

		/// <summary>
		/// Tries three matches in order: the same card object, then the same identifier (a
		/// variant), then the view of the owner's first card that is not IsRealCard (a team
		/// member). Example: a promo copy of a hero card misses the first test and matches the base
		/// card's view on the second.
		/// </summary>
		private UICardView FindSmallCardViewForCard(Card card, bool allowVariantMatch = true, bool allowTeamMemberMatch = true)
		{
			UICardView match = null;
			IEnumerable<UICardView> contextSmallCardViews = ContextSmallCardViews;
			if (contextSmallCardViews != null)
			{
				match = contextSmallCardViews.FirstOrDefault((UICardView v) => v.Card == card);
				if (match == null && allowVariantMatch)
				{
					match = contextSmallCardViews.FirstOrDefault((UICardView v) => v.Card.Identifier == card.Identifier);
				}
				if (match == null && allowTeamMemberMatch)
				{
					Card instructionsCard = card.Owner.GetAllCards(false).Where((Card c) => !(c.IsRealCard)).FirstOrDefault();
					if (instructionsCard != null)
					{
						match = contextSmallCardViews.FirstOrDefault((UICardView v) => v.Card.Identifier == instructionsCard.Identifier);
					}
				}
			}
			return match;
		}

		private UICardView FindSmallCardViewAtRelativeIndex(int relativeIndex)
		{
			UICardView result = null;
			IEnumerable<UICardView> contextSmallCardViews = ContextSmallCardViews;
			if (contextSmallCardViews != null)
			{
				// Positions are taken relative to the small view of the shown card, not
				// SmallCardView, so it also works for cards opened without one.
				UICardView currentSmallCardView = FindSmallCardViewForCard(FullCardView.Card);
				if (currentSmallCardView != null)
				{
					int currentIndex = contextSmallCardViews.IndexOf(currentSmallCardView).Value;
					result = contextSmallCardViews.ElementAtOrDefault(currentIndex + relativeIndex);
					// Steps over cards that may not be shown, one card at a time in the same
					// direction. The loop ends once ElementAtOrDefault returns null for an index
					// past either end, and the search then stops with null.
					int step = relativeIndex;
					while (result != null && !AllowedToShowCardView(result))
					{
						relativeIndex += step;
						result = contextSmallCardViews.ElementAtOrDefault(currentIndex + relativeIndex);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Inside a game every card may be shown; outside one, locked promo cards are skipped.
		/// </summary>
		private bool AllowedToShowCardView(UICardView view)
		{
			bool result = false;
			if (view != null && view.Card != null)
			{
				if (UIGameView.Instance != null)
				{
					result = true;
				}
				else
				{
					result = (!view.Card.IsPromoCard || PromoHelper.IsPromoUnlocked(view.Card, true));
				}
			}
			return result;
		}

		/// <summary>
		/// Only the front-most panel responds. Cleanup runs first, so the inner ShowFullCard finds
		/// no shown view and does not clean up again, and the reopen reuses the stored options.
		/// </summary>
		public void ShowNextCard()
		{
			if (UIFullCardPanel.FrontMostPanel == this)
			{
				UICardView nextCardView = FindSmallCardViewAtRelativeIndex(1);
				if (nextCardView != null && nextCardView.Card != null)
				{
					Cleanup();
					Analytics.LogShowNextFullCard(nextCardView.Card);
					ShowFullCard(nextCardView, ContextSmallCardViews, ShowBackSide, ShowComplexityDifficulty, ShowVariantsButtonIfApplicable, ShowSpecialStrings);
				}
			}
		}

		public void ShowPreviousCard()
		{
			if (UIFullCardPanel.FrontMostPanel == this)
			{
				UICardView previousCardView = FindSmallCardViewAtRelativeIndex(-1);
				if (previousCardView != null && previousCardView.Card != null)
				{
					Cleanup();
					Analytics.LogShowPreviousFullCard(previousCardView.Card);
					ShowFullCard(previousCardView, ContextSmallCardViews, ShowBackSide, ShowComplexityDifficulty, ShowVariantsButtonIfApplicable, ShowSpecialStrings);
				}
			}
		}

		/// <summary>
		/// Toggles which side of the shown card is drawn and animates the turn.
		/// </summary>
		public void FlipCard()
		{
			if (UIFullCardPanel.FrontMostPanel == this)
			{
				UICardView shownCardView = FullCardView;
				UICardView realCardView = FullCardView;
				// In portrait a villain-team character card's second page is turned through its
				// first page's view, whose forced side is adopted first.
				if (GameConstants.IsPortrait && _cardShown.IsVillainTeam && _cardShown.IsVillainCharacterCard && shownCardView.name.Contains(Page2Suffix))
				{
					int siblingIndex = shownCardView.transform.GetSiblingIndex();
					if (siblingIndex > 0)
					{
						Transform child = shownCardView.transform.parent.GetChild(siblingIndex - 1);
						UICardView previousPageCardView = child.GetComponentInChildren<UICardView>();
						if (previousPageCardView != null)
						{
							realCardView = previousPageCardView;
							Debug.Log("The real card view is " + realCardView, realCardView);
							OverrideFlipped = realCardView.OverrideFlipped;
						}
					}
				}
				// A forced side that differs from the card's own returns to the own side;
				// otherwise the other side is forced. Example: IsFlipped false and OverrideFlipped
				// null becomes true, and a second press sets it back to null.
				if (OverrideFlipped.HasValue && OverrideFlipped.Value != _cardShown.IsFlipped)
				{
					Debug.Log("Setting OverrideFlipped to null to show the original side");
					OverrideFlipped = null;
				}
				else
				{
					OverrideFlipped = !_cardShown.IsFlipped;
					Debug.Log("Setting OverrideFlipped to " + OverrideFlipped + " to show the other side");
				}
				shownCardView.OverrideFlipped = OverrideFlipped;
				realCardView.OverrideFlipped = OverrideFlipped;
				StartCoroutine(PlayFlipCardAnimation(realCardView, shownCardView));
				UpdateToggleCardTextButton();
			}
		}
		/// <summary>
		/// FullCardView points at the view being turned for the whole animation, so the updates in
		/// between act on it, and is restored at the end. Each half lasts 0.8 ×
		/// CardDrawFullCardAppearDuration.
		/// </summary>
		private IEnumerator PlayFlipCardAnimation(UICardView fullCardViewToFlip, UICardView fullCardViewToRestore)
		{
			FullCardView = fullCardViewToFlip;
			float rotateHalfDuration = GameConstants.CardDrawFullCardAppearDuration * 0.8f;
			Quaternion halfRotation = Quaternion.AngleAxis(90f, Vector3.up);
			// Turns the card edge-on, 90 degrees around the vertical axis, before its content
			// changes.
			yield return StartCoroutine(HOTween.To(FullCardView.transform, rotateHalfDuration, new TweenParms().Prop("localRotation", halfRotation).Ease(EaseType.EaseInCubic)).WaitForCompletion());
			FullCardView.transform.localRotation = Quaternion.identity;
			// Characters are redrawn for the new side; other cards show the deck back, loading its
			// texture the first time, or their front.
			if (_cardShown.IsCharacter)
			{
				UpdateFullCardView(_cardShown, false, _showText);
			}
			else if (OverrideFlipped == true)
			{
				if (FullCardView.FullCardDeckBackTexture != null && FullCardView.FullCardDeckBackTexture.mainTexture == null)
				{
					UICardViewFactory.LoadFullCardDeckBackTexture(FullCardView);
					FullCardView.FullCardDeckBackTexture.flip = UIBasicSprite.Flip.Nothing;
				}
				FullCardView.ShowFrontSide(false);
			}
			else
			{
				FullCardView.ShowFrontSide(true);
			}
			// Back edge-on, then after the end of the frame and a 0.1 second pause the card turns
			// to face front again.
			FullCardView.transform.localRotation = halfRotation;
			yield return new WaitForEndOfFrame();
			yield return new WaitForSeconds(0.1f);
			yield return StartCoroutine(HOTween.To(FullCardView.transform, rotateHalfDuration, new TweenParms().Prop("localRotation", Quaternion.AngleAxis(0f, Vector3.up)).Ease(EaseType.EaseOutCubic)).WaitForCompletion());
			FullCardView = fullCardViewToRestore;
		}
		/// <summary>
		/// replaceView builds a new view under the same parent with the forced side and destroys
		/// the old one; otherwise the existing view's card, image, body, HP and keywords are
		/// refreshed in place. Either way _cardShown follows the view's card.
		/// </summary>
		private void UpdateFullCardView(Card cardToShow, bool replaceView = false, bool showBodyText = true)
		{
			if (replaceView)
			{
				UICardView newFullCardView = AddFullCardView(null, cardToShow, FullCardView.transform.parent.gameObject, FullCardView.ResolveH, OverrideFlipped);
				UICardViewFactory.DestroyCardView(FullCardView);
				FullCardView = newFullCardView;
			}
			else
			{
				if (cardToShow != null)
				{
					FullCardView.Card = cardToShow;
				}
				UICardViewFactory.UpdateImageForCardView(FullCardView, false, OverrideFlipped, true);
				UICardViewFactory.UpdateCardBodyArea(FullCardView, FullCardView.ResolveH, OverrideFlipped, null, showBodyText);
				FullCardView.UpdateHPView(false, OverrideFlipped);
				UICardViewFactory.UpdateKeywordsForCardView(FullCardView, OverrideFlipped);
			}
			_cardShown = FullCardView.Card;
			UpdateComplexityDifficultyLabels();
			UpdateToggleFoilButton();
		}

		private IEnumerator CloseAtEndOfFrame()
		{
			yield return new WaitForEndOfFrame();
			Close(true);
		}

		/// <summary>
		/// Called by the cloned power buttons; the panel closes at the end of the frame with
		/// automatic set, so the tutorial check does not block it.
		/// </summary>
		public void PerformAction()
		{
			StartCoroutine(CloseAtEndOfFrame());
		}

		public void ShowNextVariant()
		{
			Debug.Log("UIFullCardPanel.ShowNextVariant");
			// Wraps around the list. Example: with three variants, index 2 goes back to 0.
			if (_variantIndex.HasValue)
			{
				_variantIndex = (_variantIndex.Value + 1) % _variants.Count();
				Card card = _variants.ElementAt(_variantIndex.Value);
				Debug.Log("cardToShow: " + card.PromoIdentifierOrIdentifier + " variantIndex: " + _variantIndex);
				// Guise cards get a whole new view instead of an in-place update.
				bool replaceView = card.ParentDeck.Identifier == "Guise";
				Card cardToShow = card;
				// For SkyScraper, the variant's promo or plain state is applied to the form
				// currently shown: a temporary promo card for the shown identifier, or the owner's
				// non-promo character card with that identifier.
				if (card.Identifier.Contains("SkyScraper"))
				{
					if (card.IsPromoCard)
					{
						IEnumerable<CardDefinition> promoCardDefinitions = _cardShown.Owner.DeckDefinition.PromoCardDefinitions;
						CardDefinition cardDefinition = promoCardDefinitions.Where((CardDefinition p) => p.Identifier == _cardShown.Identifier).First();
						cardToShow = new Card(cardDefinition, _cardShown.Owner, 0, _cardShown.IsFoilVersion);
						cardToShow.Location = _cardShown.Location;
						Debug.Log("Created temporary promo card for " + cardToShow.PromoIdentifierOrIdentifier);
					}
					else
					{
						IEnumerable<Card> cards = _cardShown.Owner.GetCardsWhere((Card c) => c.IsCharacter && !c.IsPromoCard);
						cardToShow = cards.Where((Card c) => c.Identifier == _cardShown.Identifier).First();
						Debug.Log("Showing character card " + cardToShow.PromoIdentifierOrIdentifier);
					}
				}
				UpdateFullCardView(cardToShow, replaceView, _showText);
				// The small view is looked up without the team-member fallback first; only for
				// TheSentinels is the fallback tried, and that view is told which member changed.
				UICardView smallCardView = FindSmallCardViewForCard(card, true, false);
				if (smallCardView != null)
				{
					Debug.Log("Found small card view for " + card.PromoIdentifierOrIdentifier);
					GameSetupCardView setupCardView = smallCardView.GetComponent<GameSetupCardView>();
					if (setupCardView != null)
					{
						setupCardView.ShowNextVariant();
					}
				}
				else if (card.Owner.Identifier == "TheSentinels")
				{
					Debug.Log("Sentinels character variant changed");
					smallCardView = FindSmallCardViewForCard(card);
					if (smallCardView != null)
					{
						GameSetupCardView sentinelsSetupCardView = smallCardView.GetComponent<GameSetupCardView>();
						if (sentinelsSetupCardView != null)
						{
							sentinelsSetupCardView.NotifyVariantChanged(card);
						}
					}
				}
				UpdateToggleCardTextButton();
			}
		}

		public void ShowNextTitle()
		{
			if (_titleIndex.HasValue)
			{
				_titleIndex = _titleIndex + 1;
				UpdateTitles();
			}
		}

		public void ShowPreviousTitle()
		{
			if (_titleIndex.HasValue)
			{
				_titleIndex = _titleIndex - 1;
				UpdateTitles();
			}
		}

		/// <summary>
		/// Opens the card behind the current title in a new panel beside this one, built from the
		/// small view's prefab; its Awake stacks it above this panel, and it has no context.
		/// </summary>
		public void ShowTitleFullCard()
		{
			if (_titleIndex.HasValue && FullCardView != null && SmallCardView != null && FullCardView.Card.BelowLocation != null)
			{
				Card card = FullCardView.Card.BelowLocation.Cards.ElementAt(_titleIndex.Value);
				GameObject panelObject = base.transform.parent.gameObject.AddChild(SmallCardView.GetComponent<UIShowFullCard>().FullCardPanelPrefab);
				UIFullCardPanel titlePanel = panelObject.GetComponent<UIFullCardPanel>();
				titlePanel.ShowFullCard(null, card);
			}
		}

		public void ShowAlternateCard()
		{
			IEnumerable<Card> cards = _cardShown.Owner.GetCardsWhere((Card c) => c.IsCharacter);
			int? index = cards.Select((Card c) => c.Identifier).IndexOf(_cardShown.Identifier);
			if (index.HasValue)
			{
				// Steps through the owner's character cards, wrapping to the first. Example: with
				// two cards and the second shown, index 1 is the last, so it becomes 0.
				index = ((!index.HasValue || index.GetValueOrDefault() >= cards.Count() - 1) ? new int?(0) : (index + 1));
				Card nextCard = cards.ElementAt(index.Value);
				// Outside a game, moving from a promo card to a non-promo one builds a temporary
				// promo card from the promo definition at the same position.
				if (UIGameView.Instance == null && _cardShown.IsPromoCard && !nextCard.IsPromoCard)
				{
					IEnumerable<CardDefinition> promoCardDefinitions = _cardShown.Owner.DeckDefinition.PromoCardDefinitions;
					CardDefinition cardDefinition = promoCardDefinitions.ElementAt(index.Value);
					nextCard = new Card(cardDefinition, _cardShown.Owner, 0, _cardShown.IsFoilVersion);
					nextCard.Location = _cardShown.Location;
				}
				UICardView smallCard = null;
				// Only a card in play is looked up among the context views; otherwise the card is
				// shown without a small view.
				if (nextCard.IsInPlay)
				{
					smallCard = ContextSmallCardViews.Where((UICardView c) => c.Card == nextCard).FirstOrDefault();
				}
				ShowFullCard(smallCard, nextCard, false);
				if (UIGameView.Instance == null && nextCard.IsPromoCard)
				{
					_variantIndex = 1;
				}
				// A form not in play shows the HP of the form that is; First fails if no form is
				// in play.
				if (!nextCard.IsInPlay)
				{
					Card inPlayForm = cards.Where((Card c) => c.IsInPlay).First();
					FullCardView.OverrideHP = inPlayForm.HitPoints.Value;
				}
			}
		}

		/// <summary>
		/// During setup, replaces the shown team member with the next one, wrapping to the first,
		/// using the promo chosen for it in NewGameDataContainer when there is one.
		/// </summary>
		public void ShowNextMember()
		{
			if (UIGameView.Instance == null && NewGameDataContainer.Instance != null)
			{
				Analytics.LogSetupGameShowNextMember(_cardShown.Owner.Identifier);
				IEnumerable<Card> cards = _cardShown.Owner.GetAllCards(false).Where((Card c) => c.IsCharacter);
				Card card = cards.Where((Card c) => c.Identifier == _cardShown.Identifier).FirstOrDefault();
				int memberIndex = cards.IndexOf(card).Value;
				if (memberIndex >= cards.Count() - 1)
				{
					memberIndex = 0;
				}
				else
				{
					memberIndex++;
				}
				Card nextMember = cards.ElementAt(memberIndex);
				// Promo choices are keyed by the member's identifier, or by the owner's identifier
				// for a card that is not IsRealCard.
				string key = nextMember.IsRealCard ? nextMember.Identifier : nextMember.Owner.Identifier;
				if (NewGameDataContainer.Instance.PromoIdentifiers.ContainsKey(key))
				{
					string promoIdentifier = NewGameDataContainer.Instance.PromoIdentifiers[key];
					PopulateVariants(nextMember);
					nextMember = _variants.FirstOrDefault((Card c) => c.Definition.PromoIdentifier == promoIdentifier);
				}
				// Members share one small view: the one found for the first member.
				UICardView smallCardView = null;
				Card firstMember = cards.FirstOrDefault();
				if (firstMember != null)
				{
					smallCardView = FindSmallCardViewForCard(firstMember);
				}
				UICardView realCardView = FullCardView;
				// In portrait a second page is replaced through its first page's view, as in
				// FlipCard.
				if (GameConstants.IsPortrait && nextMember.IsVillainTeam && nextMember.IsVillainCharacterCard && realCardView.name.Contains(Page2Suffix))
				{
					int siblingIndex = realCardView.transform.GetSiblingIndex();
					if (siblingIndex > 0)
					{
						Transform child = realCardView.transform.parent.GetChild(siblingIndex - 1);
						UICardView previousPageCardView = child.GetComponentInChildren<UICardView>();
						if (previousPageCardView != null)
						{
							realCardView = previousPageCardView;
							Debug.Log("The real card view is " + realCardView, realCardView);
						}
					}
				}
				// FullCardView is cleared so ShowFullCard skips Cleanup, leaving the rest of the
				// grid and the event untouched; the scroll position is kept as well.
				UICardViewFactory.DestroyCardView(realCardView);
				FullCardView = null;
				ShowFullCard(smallCardView, nextMember, false);
			}
		}

		public void ShowNextToCards()
		{
			// Draws the next-to cards one depth above this panel's highest UIPanel.
			int depth = PanelsForDepthOffset.Select((UIPanel p) => p.depth).Max();
			UIGameView.Instance.ShowCardsForLocation(_cardShown.NextToLocation, depth + 1);
		}

		public void ToggleEffectList()
		{
			_showingSpecialStrings = !_showingSpecialStrings;
			UpdateSpecialStrings();
		}

		public void OnScrollViewDragStarted()
		{
			Debug.Log("OnScrollViewDragStarted");
			// Buttons are removed as soon as a drag starts and rebuilt when centering finishes.
			ClearPropertiesAndButtons();
		}

		/// <summary>
		/// Empty on purpose: assigning it makes onCenter non-null, which stops Update from hooking
		/// the callbacks again.
		/// </summary>
		public void OnScrollViewCenterStarted(GameObject obj)
		{
		}

		/// <summary>
		/// Loads the settled page if needed, points the shared state at it, maps the page back to
		/// its small view, and keeps the view's forced side unless back sides are forced, then
		/// rebuilds the buttons.
		/// </summary>
		public void OnScrollViewCenterFinished()
		{
			Debug.Log("OnScrollViewCenterFinished");
			GameObject centeredObject = CardScrollView.centerOnChild.centeredObject;
			List<Transform> childList = CardGrid.GetChildList();
			int gridIndex = childList.IndexOf(centeredObject.transform);
			AddFullCardViewIfNeeded(gridIndex);
			FullCardView = centeredObject.GetComponentInChildren<UICardView>();
			_cardShown = FullCardView.Card;
			SmallCardView = FindSmallCardViewForGridIndex(gridIndex);
			if (!ShowBackSide)
			{
				OverrideFlipped = FullCardView.OverrideFlipped;
			}
			UpdateButtonsFromProperties();
		}

		/// <summary>
		/// Changes the foil flag on the shown card itself, redraws it, stores the choice and
		/// updates the matching small view; a card without its own small view notifies the owner's
		/// character card view instead.
		/// </summary>
		public void ToggleFoil()
		{
			_cardShown.IsFoilVersion = !_cardShown.IsFoilVersion;
			bool replaceView = _cardShown.ParentDeck.Identifier == "Guise";
			UpdateFullCardView(_cardShown, replaceView, _showText);
			FoilHelper.SetUseFoilForCard(_cardShown);
			UICardView smallCardView = FindSmallCardViewForCard(_cardShown, true, false);
			if (smallCardView != null)
			{
				GameSetupCardView setupCardView = smallCardView.GetComponent<GameSetupCardView>();
				if (setupCardView != null)
				{
					setupCardView.ChooseAtlas();
					setupCardView.NotifyFoilChanged(null);
				}
				else
				{
					UICardViewFactory.UpdateImageForCardView(smallCardView, false, null, true);
				}
			}
			else
			{
				smallCardView = FindSmallCardViewForCard(_cardShown.Owner.CharacterCard);
				if (smallCardView != null)
				{
					GameSetupCardView characterSetupCardView = smallCardView.GetComponent<GameSetupCardView>();
					if (characterSetupCardView != null)
					{
						characterSetupCardView.NotifyFoilChanged(_cardShown);
					}
				}
			}
			UpdateToggleFoilButton();
		}

		public void ToggleBodyText()
		{
			_showText = !_showText;
			UpdateToggleCardTextButton();
			// In paged mode every loaded page has its body redrawn, using the shown view's
			// ResolveH and forced side; otherwise only the shown view is redrawn.
			if (CardGrid != null)
			{
				List<Transform> childList = CardGrid.GetChildList();
				foreach (Transform item in childList)
				{
					if (item.childCount > 0)
					{
						UICardView pageCardView = item.GetChild(0).GetComponent<UICardView>();
						UICardViewFactory.UpdateCardBodyArea(pageCardView, FullCardView.ResolveH, OverrideFlipped, null, _showText);
					}
				}
			}
			else
			{
				UpdateFullCardView(_cardShown, false, _showText);
			}
		}

		/// <summary>
		/// Advances the toggle, then writes the result to NewGameDataContainer and tells the small
		/// view, but only when advanced or challenge actually changed.
		/// </summary>
		public void ToggleDifficulty()
		{
			if (UIGameView.Instance == null && NewGameDataContainer.Instance != null)
			{
				bool difficultyChanged = false;
				string identifier = _cardShown.ParentDeck.Identifier;
				DifficultyToggle.ToggleDifficulty();
				bool advanced = DifficultyToggle.advanced;
				bool challenge = DifficultyToggle.challenge;
				if (advanced != NewGameDataContainer.Instance.IsVillainAdvanced(identifier) || challenge != NewGameDataContainer.Instance.IsVillainChallenge(identifier))
				{
					// Challenge mode is dropped back to normal, with advanced also cleared, for a
					// card that has no challenge text.
					if (challenge){
						if (_cardShown.Definition.ChallengeText == null || _cardShown.Definition.ChallengeText.Count()==0){
							challenge = false;
							advanced = false;
							DifficultyToggle.advanced = false;
							DifficultyToggle.challenge = false;
							DifficultyToggle.UpdateDifficultyButton();
						}
					}
					Analytics.LogSetupGameToggleTeamVillainDifficulty(identifier, advanced, challenge);
					NewGameDataContainer.Instance.SetAdvanced(advanced, identifier);
					NewGameDataContainer.Instance.SetChallenge(challenge, identifier);
					difficultyChanged = true;
				}
				if (difficultyChanged)
				{
					UICardView smallCardView = FindSmallCardViewForCard(_cardShown);
					if (smallCardView != null)
					{
						GameSetupCardView setupCardView = smallCardView.GetComponent<GameSetupCardView>();
						if (setupCardView != null)
						{
							setupCardView.NotifyDifficultyChanged();
						}
					}
				}
			}
		}
	}
}
