/*
 * Drives a deck browser screen that shows one deck at a time, stepping through a fixed list of
 * playable deck identifiers built in Awake. Start restores the last viewed deck and calls
 * LoadDeck, which sets the background colour, art textures and music, then shows either the bio
 * text or a card grid. Navigation and variant changes call Cleanup before LoadDeck, which resets
 * the LoadedText and LoadedCards flags so ShowText and ShowCards rebuild their content lazily.
 * Deck links are fetched once from Parse and filtered per deck to drive the "More Info" button and
 * popup. Every coroutine runs on this component, so StopAllCoroutines cancels card loading, fades
 * and the Ennead cutout rotation together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Holoville.HOTween;
using Parse;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class DeckBrowserDetailViewController : MonoBehaviour
	{
		public delegate void DeckBrowserLinksQueryResultsHandler(IEnumerable<DeckBrowserLink> deckLinks);

		public UILabel ToggleButtonLabel;

		public UILabel NextButtonLabel;

		public UILabel PreviousButtonLabel;

		public UITexture ImageTexture;

		public UITexture EffectsTexture;

		public UITexture EnvironmentTexture;

		public UIButton VariantsButton;

		public UIPanel TextPanel;

		public UIScrollView TextScrollView;

		public UILabel NameLabel;

		public UILabel VitalsLabel;

		public UILabel BioLabel;

		public UIPanel CardsPanel;

		public UICardLocation CardLocation;

		public UISprite BackgroundSprite;

		public TweenColor BackgroundTweenColor;

		public UICardPrefabs CardPrefabs;

		public UIButton DeckBrowserLinkButton;

		public UILabel DeckBrowserLinkButtonLabel;

		public DeckBrowserLinkPopupController DeckBrowserLinkPopup;

		[NonSerialized]
		private Dictionary<string, string> _selectedPromoIdentifiers = new Dictionary<string, string>();

		[NonSerialized]
		private bool ShowingCards;

		[NonSerialized]
		private string DeckIdentifier;

		[NonSerialized]
		private bool LoadedText;

		[NonSerialized]
		private bool LoadedCards;

		[NonSerialized]
		private IEnumerable<string> AllDeckIdentifiers;

		[NonSerialized]
		private float _cutoutChangeTimeout;

		[NonSerialized]
		private CardDefinition _multiCharacterCard;

		[NonSerialized]
		private const float MultiCutoutChangeDuration = 5f;

		[NonSerialized]
		private Vector3 _originalCutoutLocation;

		[NonSerialized]
		private IEnumerable<DeckBrowserLink> _allDeckLinks;

		[NonSerialized]
		private IEnumerable<DeckBrowserLink> _currentDeckLinks;

		private void Awake()
		{
			// Card views created later by ShowCards use these prefabs, so this must run before any
			// card is shown.
			UICardViewFactory.CardPrefabs = CardPrefabs;
			List<string> deckIdentifiers = new List<string>();
			// Each group is sorted by SortName on its own, so the list runs heroes, villains,
			// villain teams, then environments, alphabetised within each group.
			deckIdentifiers.AddRange((from d in DLCHelper.AllPlayableHeroIdentifiers.Select((string identifier) => DeckDefinitionCache.GetDeckDefinition(identifier))
				orderby d.SortName
				select d.Identifier).ToList());
			deckIdentifiers.AddRange((from d in DLCHelper.AllPlayableVillainIdentifiers.Select((string identifier) => DeckDefinitionCache.GetDeckDefinition(identifier))
				orderby d.SortName
				select d.Identifier).ToList());
			deckIdentifiers.AddRange((from d in DLCHelper.AllPlayableTeamVillainIdentifiers.Select((string identifier) => DeckDefinitionCache.GetDeckDefinition(identifier))
				orderby d.SortName
				select d.Identifier).ToList());
			deckIdentifiers.AddRange((from d in DLCHelper.AllPlayableEnvironmentIdentifiers.Select((string identifier) => DeckDefinitionCache.GetDeckDefinition(identifier))
				orderby d.SortName
				select d.Identifier).ToList());
			AllDeckIdentifiers = deckIdentifiers;
			BioLabel.UnderlineColor = Color.red;
		}

		private void Start()
		{
			// Taken before Cleanup, which writes this same value back.
			_originalCutoutLocation = ImageTexture.transform.localPosition;
			Cleanup();
			// Falls back to "Legacy" when no deck has been stored yet; LoadDeck stores each deck
			// it shows.
			DeckIdentifier = PlayerPrefsX.GetString(GameConstants.DeckBrowserIdentifierKey, "Legacy");
			// Narrow card areas switch the grid to three columns.
			if (CardLocation.mainWidget.width < 520)
			{
				CardLocation.table.columns = 3;
			}
			// Rect takes x, y, width and height, so with an inset of 0.003 the image samples from
			// 0.003 to 1.0 on each axis, trimming a thin strip at the left and bottom edges.
			float inset = 0.003f;
			ImageTexture.uvRect = new Rect(inset, inset, 1f - inset, 1f - inset);
			EffectsTexture.uvRect = ImageTexture.uvRect;
			// If Parse is not initialized, _allDeckLinks stays null and LoadDeck never updates the
			// link button.
			if (ParseManager.Initialized)
			{
				FetchAllDeckBrowserLinksAsync(OnDeckBrowserLinksQueryResults);
			}
			LoadDeck();
		}

		private void Update()
		{
			// Every 5 seconds of frame time while this deck is shown, a new cutout swap coroutine
			// is started.
			if (DeckIdentifier == "TheEnnead")
			{
				_cutoutChangeTimeout -= Time.deltaTime;
				if (_cutoutChangeTimeout <= 0f)
				{
					_cutoutChangeTimeout = 5f;
					StartCoroutine(LoadNextEnneadCutout());
				}
			}
		}

		public void ToggleShowingCards()
		{
			// Panels switch at once; their content is built only if it has not been loaded for
			// this deck yet.
			ShowingCards = !ShowingCards;
			CardsPanel.gameObject.SetActive(ShowingCards);
			TextPanel.gameObject.SetActive(!ShowingCards);
			if (ToggleButtonLabel != null)
			{
				ToggleButtonLabel.text = (ShowingCards ? "Show Bio" : "Show Cards");
			}
			if (ShowingCards)
			{
				Analytics.LogDeckBrowserShowCards(DeckIdentifier);
				ShowCards();
			}
			else
			{
				Analytics.LogDeckBrowserShowBio(DeckIdentifier);
				// Leaving the card view before AddCards finishes stops it; LoadedCards stays
				// false, so the grid is rebuilt from scratch next time.
				if (!LoadedCards)
				{
					StopAllCoroutines();
				}
				ShowText();
			}
		}

		public void ShowNextDeck()
		{
			// All running coroutines and tweens are stopped before the deck changes, and the load
			// waits one frame through LoadDeckNextFrame.
			StopAllCoroutines();
			Cleanup();
			DeckIdentifier = GetIdentifierAtRelativeIndex(1);
			Analytics.LogDeckBrowserNext(DeckIdentifier);
			StartCoroutine(LoadDeckNextFrame());
		}

		public void ShowPreviousDeck()
		{
			StopAllCoroutines();
			Cleanup();
			DeckIdentifier = GetIdentifierAtRelativeIndex(-1);
			Analytics.LogDeckBrowserPrevious(DeckIdentifier);
			StartCoroutine(LoadDeckNextFrame());
		}

		private void Cleanup()
		{
			// Hidden until MakeTexturesVisible turns it on again, so effects from the previous
			// deck do not show over the new art.
			EffectsTexture.gameObject.SetActive(false);
			LoadedCards = false;
			LoadedText = false;
			TextPanel.alpha = 0f;
			CardsPanel.alpha = 0f;
			CardLocation.RemoveAllCardViews();
			// HOTween.Kill stops every running tween, not only this screen's.
			HOTween.Kill();
			ImageTexture.transform.localPosition = _originalCutoutLocation;
			_cutoutChangeTimeout = 5f;
		}

		private IEnumerator LoadDeckNextFrame()
		{
			yield return new WaitForEndOfFrame();
			LoadDeck();
		}

		/// <summary>
		/// Returns the selected promo card when this deck has one in _selectedPromoIdentifiers,
		/// otherwise the deck's first IsCharacter card, or null if neither matches.
		/// </summary>
		private CardDefinition GetCharacterCard()
		{
			DeckDefinition deckDefinition = DeckDefinitionCache.GetDeckDefinition(DeckIdentifier);
			string promoIdentifier = null;
			if (_selectedPromoIdentifiers.ContainsKey(DeckIdentifier))
			{
				promoIdentifier = _selectedPromoIdentifiers[DeckIdentifier];
			}
			CardDefinition cardDefinition;
			if (promoIdentifier != null)
			{
				cardDefinition = deckDefinition.PromoCardDefinitions.FirstOrDefault((CardDefinition c) => c.PromoIdentifier == promoIdentifier);
			}
			else
			{
				cardDefinition = deckDefinition.CardDefinitions.FirstOrDefault((CardDefinition c) => c.IsCharacter);
			}
			return cardDefinition;
		}

		private void LoadDeck()
		{
			// Saved first, so the next Start reopens this deck.
			PlayerPrefsX.SetString(GameConstants.DeckBrowserIdentifierKey, DeckIdentifier);
			// Tweening from the current colour blends the background from the previous deck's
			// colour to the new one.
			BackgroundTweenColor.from = BackgroundSprite.color;
			BackgroundTweenColor.ResetToBeginning();
			DeckDefinition deckDefinition = DeckDefinitionCache.GetDeckDefinition(DeckIdentifier);
			// Filters only once the links have arrived; if they arrive later,
			// OnDeckBrowserLinksQueryResults does the filtering. The query is lazy and is rerun on
			// each Count.
			if (_allDeckLinks != null && _allDeckLinks.Count() > 0)
			{
				_currentDeckLinks = from dbl in _allDeckLinks
					where dbl.Identifiers.Contains(DeckIdentifier)
					select dbl;
				UpdateLinkButton();
			}
			CardDefinition characterCard = GetCharacterCard();
			if (characterCard != null && !string.IsNullOrEmpty(characterCard.BackgroundColor))
			{
				BackgroundTweenColor.to = HexColor.HexToRGB(characterCard.BackgroundColor);
			}
			else
			{
				BackgroundTweenColor.to = Color.black;
			}
			BackgroundTweenColor.PlayForward();
			ImageTexture.alpha = 0f;
			EnvironmentTexture.alpha = 0f;
			string songIdentifier = GameConstants.MainMenuMusicID;
			bool isVillainTeam = false;
			// Environment decks show only the environment art over a hidden background, and use
			// the deck identifier as their song.
			if (deckDefinition.IsEnvironment)
			{
				BackgroundSprite.alpha = 0f;
				ResourceHelper.LoadEnvironmentEndingTexture(EnvironmentTexture, DeckIdentifier, isEffects: false);
				MemoryHelper.UnloadTexture(ImageTexture);
				MemoryHelper.UnloadTexture(EffectsTexture);
				songIdentifier = deckDefinition.Identifier;
			}
			else
			{
				BackgroundSprite.alpha = 1f;
				MemoryHelper.UnloadTexture(EnvironmentTexture);
				if (deckDefinition.IsHero)
				{
					// The promo identifier, when set, picks the promo's cutout art instead of the
					// base art.
					string cutoutSetIdentifier = characterCard.PromoIdentifierOrIdentifier;
					// For this deck's base card, "Normal" is removed from the identifier before it
					// is used as the art set name.
					if (DeckIdentifier == "SkyScraper" && characterCard.PromoIdentifier == null)
					{
						cutoutSetIdentifier = cutoutSetIdentifier.Replace("Normal", string.Empty);
					}
					// Only this deck's base card uses a fixed browser texture, and it has no
					// effects layer.
					if (DeckIdentifier != "Guise" || characterCard.PromoIdentifier != null)
					{
						ResourceHelper.LoadHeroStartOfGameTexture(ImageTexture, DeckIdentifier, cutoutSetIdentifier);
						ResourceHelper.LoadHeroStartOfGameTexture(EffectsTexture, DeckIdentifier, cutoutSetIdentifier, isEffects: true);
					}
					else
					{
						ResourceHelper.LoadTexture(ImageTexture, "GuiseCharacterDeckBrowser", deckDefinition.ExpansionIdentifier);
						MemoryHelper.UnloadTexture(EffectsTexture);
					}
				}
				else if (deckDefinition.IsVillain)
				{
					// Villain teams keep the main menu song id but get team music below; single
					// villains use the end-game prefix plus the card identifier.
					if (deckDefinition.IsVillainTeam)
					{
						isVillainTeam = true;
					}
					else
					{
						songIdentifier = GameConstants.EndGameMusicPrefix + characterCard.PromoIdentifierOrIdentifier;
					}
					// Picks a random real character card to show first; Update later rotates
					// through the others from this starting card.
					if (DeckIdentifier == "TheEnnead")
					{
						_cutoutChangeTimeout = 5f;
						characterCard = (from c in deckDefinition.CardDefinitions
							where c.IsCharacter && c.IsRealCard
							select c).TakeRandom(1, new System.Random()).First();
						_multiCharacterCard = characterCard;
					}
					DeckDefinition.DeckKind orientation = DeckDefinition.DeckKind.Villain;
					// Portrait art is used only in portrait mode and only for decks that have
					// villain portrait art. The villain turn kind is passed either way: the cutout
					// path gets its portrait suffix from ResourceHelper in portrait mode.
					if (GameConstants.IsPortrait && (characterCard.ParentDeck.Kind == DeckDefinition.DeckKind.VillainTeam || characterCard.ParentDeck.Kind == DeckDefinition.DeckKind.Villain))
					{
						orientation = DeckDefinition.DeckKind.Villain;
					}
					if (DeckIdentifier == "CitizensHammerAndAnvilTeam")
					{
						string cutoutPath = "Cutouts/StartOfGame/Villains/CitizensHammerAndAnvilTeamCharacterStartOfGame";
						ResourceHelper.LoadTexture(ImageTexture, cutoutPath, deckDefinition.ExpansionIdentifier);
						string relativePath = cutoutPath + ResourceHelper.EffectsTextureSuffix;
						ResourceHelper.LoadTexture(EffectsTexture, relativePath, deckDefinition.ExpansionIdentifier);
					}
					else
					{
						ResourceHelper.LoadCutoutTexture(ImageTexture, characterCard, deckDefinition, orientation);
						ResourceHelper.LoadCutoutTexture(EffectsTexture, characterCard, deckDefinition, orientation, isEffects: true);
					}
				}
			}
			// Starts after textures are assigned, since it fades them in from the zero alpha set
			// above.
			StartCoroutine(MakeTexturesVisible());
			if (isVillainTeam)
			{
				// Team music receives this one deck identifier in all three slots.
				MusicHelper.EnsureVillainTeamMusicIsPlaying(new string[3] { DeckIdentifier, DeckIdentifier, DeckIdentifier });
			}
			else
			{
				MusicHelper.EnsureMusicIsPlaying(songIdentifier, deckDefinition.Identifier);
			}
			if (ShowingCards)
			{
				ShowCards();
			}
			else
			{
				ShowText();
			}
			// The Variants button appears only when at least one promo is unlocked for this deck.
			IEnumerable<CardDefinition> unlockedPromos = PromoHelper.UnlockedPromosForDeck(deckDefinition);
			VariantsButton.gameObject.SetActive(unlockedPromos.Count() > 0);
			// The neighbour identifiers come from AllDeckIdentifiers and are null if
			// DeckIdentifier is not in that list.
			string nextIdentifier = GetIdentifierAtRelativeIndex(1);
			if (NextButtonLabel != null)
			{
				NextButtonLabel.text = DeckDefinitionCache.GetDeckDefinition(nextIdentifier).Name;
			}
			string previousIdentifier = GetIdentifierAtRelativeIndex(-1);
			if (PreviousButtonLabel != null)
			{
				PreviousButtonLabel.text = DeckDefinitionCache.GetDeckDefinition(previousIdentifier).Name;
			}
		}

		private IEnumerator LoadNextEnneadCutout()
		{
			// The deck may have changed since Update started this coroutine.
			if (!(DeckIdentifier == "TheEnnead"))
			{
				yield break;
			}
			DeckDefinition definition = DeckDefinitionCache.GetDeckDefinition(DeckIdentifier);
			IEnumerable<CardDefinition> cards = from c in definition.CardDefinitions
				where c.IsCharacter && c.IsRealCard
				select c;
			// Steps to the next card in a loop: with three cards, index 2 goes back to 0. If the
			// current card is not in the list, the first card is used.
			int? index = cards.IndexOf(_multiCharacterCard);
			if (index.HasValue)
			{
				if (index == cards.Count() - 1)
				{
					index = 0;
				}
				else
				{
					index = index + 1;
				}
				_multiCharacterCard = cards.ElementAt(index.Value);
			}
			else
			{
				_multiCharacterCard = cards.First();
			}
			// The cutout slides right by its own width, its textures are swapped, then it slides
			// back to the starting position.
			Vector3 onscreen = ImageTexture.transform.localPosition;
			Vector3 offscreen = onscreen + Vector3.right * ImageTexture.width;
			yield return StartCoroutine(HOTween.To(ImageTexture.transform, GameConstants.FadeOutDuration, "localPosition", offscreen, false, EaseType.EaseInCubic, 0f).WaitForCompletion());
			DeckDefinition.DeckKind orientation = DeckDefinition.DeckKind.Villain;
			if (GameConstants.IsPortrait && _multiCharacterCard.ParentDeck.Kind == DeckDefinition.DeckKind.Villain)
			{
				orientation = DeckDefinition.DeckKind.Villain;
			}
			ResourceHelper.LoadCutoutTexture(ImageTexture, _multiCharacterCard, definition, orientation);
			ResourceHelper.LoadCutoutTexture(EffectsTexture, _multiCharacterCard, definition, orientation, isEffects: true);
			yield return new WaitForSeconds(0.1f);
			yield return StartCoroutine(HOTween.To(ImageTexture.transform, GameConstants.FadeOutDuration, "localPosition", onscreen, false, EaseType.EaseOutCubic, 0f).WaitForCompletion());
		}

		private IEnumerator MakeTexturesVisible()
		{
			// Two end-of-frame waits come before the effects layer is switched on and the fade
			// starts.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			EffectsTexture.gameObject.SetActive(true);
			// Both textures fade in together, but the coroutine waits only for the image fade.
			HOTween.To(EnvironmentTexture, GameConstants.DeckBrowserFadeInDuration, new TweenParms().Prop("alpha", 1f).Ease(EaseType.EaseInOutCubic));
			yield return StartCoroutine(HOTween.To(ImageTexture, GameConstants.DeckBrowserFadeInDuration, new TweenParms().Prop("alpha", 1f).Ease(EaseType.EaseInOutCubic)).WaitForCompletion());
		}

		private string GetIdentifierAtRelativeIndex(int relativeIndex)
		{
			string result = null;
			// Steps wrap at both ends: with 40 decks, -1 from index 0 gives 39 and +1 from 39
			// gives 0. Any step past the end maps to 0 and any step below 0 maps to the last
			// index.
			int? currentIndex = AllDeckIdentifiers.IndexOf(DeckIdentifier);
			if (currentIndex.HasValue)
			{
				int newIndex = currentIndex.Value + relativeIndex;
				if (newIndex < 0)
				{
					newIndex = AllDeckIdentifiers.Count() - 1;
				}
				else if (newIndex >= AllDeckIdentifiers.Count())
				{
					newIndex = 0;
				}
				result = AllDeckIdentifiers.ElementAtOrDefault(newIndex);
			}
			return result;
		}

		private void ShowCards()
		{
			if (!LoadedCards)
			{
				CardLocation.RemoveAllCardViews();
				HashSet<string> preferredFoils = new HashSet<string>(FoilHelper.GetPreferredFoilIdentifiers(DeckIdentifier));
				// Builds a single-deck, non-advanced Game with the selected promos and preferred
				// foils, only to get Card instances for display.
				Game game = new Game(new string[1] { DeckIdentifier }, isAdvanced: false, _selectedPromoIdentifiers, null, isMultiplayer: false, null, preferredFoils);
				// Since true sorts first in descending order, non-real cards come first, then
				// character cards, then the rest by identifier.
				IEnumerable<Card> cards = from c in game.TurnTakers.First().GetAllCards()
					orderby !c.IsRealCard descending, c.IsCharacter descending, c.Identifier
					select c;
				// Both coroutines start together, so the panel fade begins after two frames
				// whether or not every card view has been added.
				StartCoroutine(AddCards(cards));
				StartCoroutine(MakeCardsVisible());
			}
		}

		private IEnumerator AddCards(IEnumerable<Card> cards)
		{
			yield return StartCoroutine(CardLocation.AddCardViewsCoroutine(cards, false));
			LoadedCards = true;
		}

		private IEnumerator MakeCardsVisible()
		{
			yield return new WaitForEndOfFrame();
			if (CardLocation.scrollView != null)
			{
				// Scrollbars are refreshed a frame after the cards are added, once layout has run.
				CardLocation.scrollView.UpdateScrollbars();
			}
			yield return new WaitForEndOfFrame();
			HOTween.To(CardsPanel, GameConstants.DeckBrowserFadeInDuration, new TweenParms().Prop("alpha", 1f).Ease(EaseType.EaseInOutCubic));
		}

		private void ShowText()
		{
			if (LoadedText)
			{
				return;
			}
			LoadedText = true;
			CardDefinition characterCard = GetCharacterCard();
			string identifier;
			string title;
			// With no character card the deck name and identifier are used. A base card uses its
			// own title and identifier, except CitizenHammerTeamCharacter, which shows the deck
			// name. A promo card uses its promo title and promo identifier.
			if (characterCard == null)
			{
				DeckDefinition deckDefinition = DeckDefinitionCache.GetDeckDefinition(DeckIdentifier);
				identifier = DeckIdentifier;
				title = deckDefinition.Name;
			}
			else if (characterCard.PromoIdentifier == null)
			{
				title = characterCard.Title;
				identifier = characterCard.Identifier;
				if (identifier == "CitizenHammerTeamCharacter")
				{
					title = characterCard.ParentDeck.Name;
				}
			}
			else
			{
				title = characterCard.PromoTitle;
				identifier = characterCard.PromoIdentifier;
			}
			NameLabel.text = title;
			// Each label falls back to a re-download message when its text cannot be loaded.
			if (!ResourceHelper.LoadDeckBrowserText(VitalsLabel, DeckIdentifier, identifier, "Vitals"))
			{
				VitalsLabel.text = "Please re-download your expansion packs.";
			}
			if (!ResourceHelper.LoadDeckBrowserText(BioLabel, DeckIdentifier, identifier, "Bio"))
			{
				BioLabel.text = "Please re-download your expansion packs.";
			}
			if (GameConstants.IsPortrait)
			{
				// Adds blank lines after the bio in portrait mode.
				BioLabel.text += "\n\n\n";
			}
			StartCoroutine(MakeTextVisible());
		}

		private IEnumerator MakeTextVisible()
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			// Runs after two frames so the reset and the scrollbar update use the laid-out text
			// size.
			TextScrollView.ResetPosition();
			HOTween.To(TextPanel, GameConstants.DeckBrowserFadeInDuration, new TweenParms().Prop("alpha", 1f).Ease(EaseType.EaseInOutCubic));
			yield return new WaitForSeconds(0.2f);
			TextScrollView.UpdateScrollbars();
		}

		public void VariantsPressed()
		{
			string promoIdentifier;
			Analytics.LogDeckBrowserVariantsTapped(DeckIdentifier);
			// Stops card loading that has not finished, because Cleanup and LoadDeck below rebuild
			// the view.
			if (!LoadedCards)
			{
				StopAllCoroutines();
			}
			DeckDefinition deckDefinition = DeckDefinitionCache.GetDeckDefinition(DeckIdentifier);
			IEnumerable<CardDefinition> unlockedPromos = PromoHelper.UnlockedPromosForDeck(deckDefinition);
			// Cycles through the unlocked promos, then back to none: with promos A and B, presses
			// go none to A, A to B, B to none. A stored promo that is not found also goes back to
			// none.
			if (_selectedPromoIdentifiers.ContainsKey(DeckIdentifier))
			{
				promoIdentifier = _selectedPromoIdentifiers[DeckIdentifier];
				CardDefinition selectedPromo = unlockedPromos.FirstOrDefault((CardDefinition d) => d.PromoIdentifier == promoIdentifier);
				int? index = unlockedPromos.IndexOf(selectedPromo);
				if (index.HasValue && index.Value != unlockedPromos.Count() - 1)
				{
					promoIdentifier = unlockedPromos.ElementAt(index.Value + 1).PromoIdentifier;
				}
				else
				{
					promoIdentifier = null;
				}
			}
			else
			{
				promoIdentifier = unlockedPromos.Select((CardDefinition d) => d.PromoIdentifier).FirstOrDefault();
			}
			Dictionary<string, object> promoIdentifiersDictionary = PromoHelper.GetPromoIdentifiersDictionary(DeckIdentifier, promoIdentifier);
			// Choosing none clears the whole map, including entries for other decks.
			if (promoIdentifier == null)
			{
				_selectedPromoIdentifiers.Clear();
			}
			else
			{
				foreach (KeyValuePair<string, object> item in promoIdentifiersDictionary)
				{
					_selectedPromoIdentifiers[item.Key] = item.Value.ToString();
				}
			}
			// A full reload applies the new character card to the background, art, music, text and
			// cards.
			Cleanup();
			LoadDeck();
		}

		private static ParseQuery<DeckBrowserLink> GetDeckBrowserLinkQuery(string identifier)
		{
			// Without an identifier the query returns every DeckBrowserLinks row; with one it
			// matches rows whose "identifiers" contain it.
			ParseQuery<DeckBrowserLink> query = new ParseQuery<DeckBrowserLink>("DeckBrowserLinks");
			if (identifier != null)
			{
				query = query.WhereContains("identifiers", identifier);
			}
			return query;
		}

		public static void FetchAllDeckBrowserLinksAsync(DeckBrowserLinksQueryResultsHandler resultsHandler)
		{
			UnityEngine.Debug.Log("PARSE: Fetching all DeckBrowserLinks async");
			// Fetches up to 5000 links in one query, with no identifier filter.
			ParseQuery<DeckBrowserLink> query = GetDeckBrowserLinkQuery(null).Limit(5000);
			// The task is wrapped with OnMainThread before the continuation is attached, and the
			// continuation passes the result straight to the handler.
			Task<IEnumerable<DeckBrowserLink>> task = query.FindAsync().OnMainThread();
			task.ContinueWith(delegate(Task<IEnumerable<DeckBrowserLink>> t)
			{
				UnityEngine.Debug.Log("PARSE: FetchAllDeckBrowserLinks found " + t.Result.Count() + " results");
				resultsHandler(t.Result);
			});
		}

		private void OnDeckBrowserLinksQueryResults(IEnumerable<DeckBrowserLink> deckLinks)
		{
			UnityEngine.Debug.Log("OnDeckBrowserLinksQueryResults: " + deckLinks.Count());
			_allDeckLinks = deckLinks;
			// Filters for the deck shown when the results arrive; LoadDeck filters again on each
			// later deck change.
			_currentDeckLinks = from dbl in _allDeckLinks
				where dbl.Identifiers.Contains(DeckIdentifier)
				select dbl;
			UpdateLinkButton();
		}

		public void UpdateLinkButton()
		{
			// The button shows only when its label exists and the current deck has links;
			// otherwise the button and the popup are both hidden.
			if (DeckBrowserLinkButtonLabel != null && _currentDeckLinks != null && _currentDeckLinks.Count() > 0)
			{
				if (_currentDeckLinks.Count() > 0)
				{
					DeckBrowserLinkButtonLabel.text = "More Info";
				}
				DeckBrowserLinkPopup.PopulateLinks(_currentDeckLinks);
				DeckBrowserLinkButton.gameObject.SetActive(value: true);
			}
			else
			{
				DeckBrowserLinkPopup.gameObject.SetActive(value: false);
				DeckBrowserLinkButton.gameObject.SetActive(value: false);
			}
		}

		public void ToggleDeckBrowserLinkPopup()
		{
			// Flips the popup's active state.
			if (DeckBrowserLinkPopup.isActiveAndEnabled)
			{
				DeckBrowserLinkPopup.gameObject.SetActive(value: false);
			}
			else
			{
				DeckBrowserLinkPopup.gameObject.SetActive(value: true);
			}
		}
	}
}
