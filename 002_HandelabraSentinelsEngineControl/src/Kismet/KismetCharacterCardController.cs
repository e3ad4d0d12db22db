using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Kismet
{
	/// <summary>
	/// Villain character whose active side depends on where the Talisman sits: unflipped while the
	/// villain holds it, flipped while a hero holds it.
	/// </summary>
	public class KismetCharacterCardController : VillainCharacterCardController
	{
		public KismetCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// Show the location of the Talisman card.
			LinqCardCriteria talismanCriteria = new LinqCardCriteria((Card c) => c.Identifier == "TheTalisman", "The Talisman", false);
			SpecialStringMaker.ShowLocationOfCards(talismanCriteria);

			// In advanced mode, shows the jinxed heroes while not flipped; while flipped, shows the number of lucky cards.
			SpecialStringMaker.ShowListOfCards(new LinqCardCriteria((Card c) => c.IsHeroCharacterCard && c.IsJinxed, "Jinxed Heroes", false)).Condition = () => !Card.IsFlipped && IsGameAdvanced && FindCardsWhere((Card c) => c.IsHeroCharacterCard && c.IsJinxed).Count() > 0;
			SpecialStringMaker.ShowIfElseSpecialString(() => Journal.WasCardFlippedThisTurn(this.CharacterCard), ()=> this.CharacterCard.Title + " has flipped this turn.", () => this.CharacterCard.Title + " has not yet flipped this turn.");
			SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsLucky, "lucky")).Condition = () => Card.IsFlipped;
			SpecialStringMaker.ShowHeroTargetWithHighestHP().Condition = () => this.Card.IsFlipped;
			SpecialStringMaker.ShowSpecialString(() => this.Talisman.Card.Title + "'s current HP is " + this.Talisman.Card.HitPoints.Value + ".").Condition = () => this.Card.IsFlipped;
		}

		public override void AddTriggers()
		{
			base.AddTriggers();
			// At the start of each hero turn, if the Talisman is in that hero's play area and the challenge mode is set, the Talisman deals that hero H Fire damage.
			if (this.IsGameChallenge)
			{
				// Registered once in AddTriggers rather than per side, so the challenge damage
				// applies on both sides of this card.
				AddStartOfTurnTrigger((TurnTaker tt) => tt.IsHero && this.Talisman.Card.IsInLocation(tt.PlayArea), this.ChallengeModeResponse, TriggerType.DealDamage);
			}
		}
		 
		public override void AddSideTriggers()
		{
			// At the start of the villain turn, if this card is not flipped, if the Talisman is in a hero play area, flip this card. If the Talisman is in the villain play area, this card deals a hero target 1 psychic damage.
			// If this card is not flipped, at the start of the villain turn it either flips or deals damage.
			if (!Card.IsFlipped)
			{
				AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, this.FlipOrDamageResponse, new TriggerType[]
				{
					TriggerType.FlipCard,
					TriggerType.DealDamage
				}));
                //If a hero card deals 4 or more damage to another hero target, destroy a Jinx.
                Func<DealDamageAction, bool> critDamage = (dd) => dd.DidDealDamage &&
                                                                  dd.DamageSource.IsHero &&
                                                                  dd.Target.IsHero &&
                                                                  dd.DamageSource.IsCard &&
                                                                  dd.DamageSource.Card != dd.Target &&
                                                                  dd.Amount >= 4;
                AddSideTrigger(AddTrigger(critDamage, dd => this.SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsJinx, "jinx")), TriggerType.DestroyCard, TriggerTiming.After));
				// At the end of the villain turn, if this card is not flipped, reveal the top card of the villain deck.
				AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, this.RevealCardResponse, TriggerType.RevealCard));
                // Advanced - At the start of the villain turn, if this card is not flipped, this card deals each jinxed hero character 2 psychic damage.
                if (IsGameAdvanced)
                {
                    AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageToJinxedHeroes, TriggerType.DealDamage));
                }
			}
			else
			{
				AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, this.FlipOrDamageResponse, new TriggerType[]
				{
					TriggerType.FlipCard,
					TriggerType.DealDamage
				}));
				AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, GainHPAndDealDamageResponse, new TriggerType[]
				{
					TriggerType.GainHP,
					TriggerType.DealDamage
				}));
                // Advanced - All damage dealt by Kismet is increased by H - 2.
                if (IsGameAdvanced)
                {
                    // Only damage whose source is this character card is increased; with H of 5
                    // that adds 3.
                    AddSideTrigger(AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard), this.H - 2));
                }
			}
			// Added after the side triggers on both sides, so destruction defeats the villain
			// whichever side is up.
			AddDefeatedIfDestroyedTriggers(false);
		}

		//At the start of the villain turn, if this card is not flipped, if the Talisman is in a hero play area, flip this card. If the Talisman is in the villain play area, this card deals a hero target 1 psychic damage.
        private IEnumerator FlipOrDamageResponse(PhaseChangeAction a)
        {
            IEnumerator coroutine = null;
            // Whether a hero holds the Talisman is decided by the owner of the location the
            // Talisman card is in.
            var heroOwned = Talisman.Card.Location.OwnerTurnTaker.IsHero;
            // Damage is skipped when this card already flipped this turn, so a flip earlier in the
            // turn suppresses the damage.
            var flipped = Journal.WasCardFlippedThisTurn(CharacterCard);
            // If not flipped, flip when a hero holds the Talisman, otherwise deal damage.
            if (!Card.IsFlipped)
            {
                if (heroOwned)
                {
                    coroutine = this.FlipCard(this);
                }
                else if (!flipped)
                {
                    coroutine = GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(GameController, CharacterCard), 1, DamageType.Psychic, 1, false, 1, additionalCriteria: (Card c) => c.IsHero, cardSource: GetCardSource());
                }
            }
            // If flipped, flip back when no hero holds the Talisman, otherwise deal damage to the Talisman.
            else
            {
                if (!heroOwned)
                {
                    coroutine = this.FlipCard(this);
                }
                else if (!flipped)
                {
                    // On the flipped side the damage goes to the Talisman itself, which can drive
                    // it to 0 HP and flip it back.
                    coroutine = this.DealDamage(CharacterCard, Talisman.Card, 2, DamageType.Psychic, true);
                }
            }
            // Stays null when the side already matches the Talisman's location and a flip has
            // happened this turn; then nothing runs.
            if (coroutine != null)
            {
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
		}

		//At the end of the villain turn, if this card is not flipped, reveal the top card of the villain deck.
		private IEnumerator RevealCardResponse(PhaseChangeAction a)
		{
			List<Card> revealedCards = new List<Card>();
			IEnumerator coroutine = RevealCards(this.TurnTaker.Deck, 1, revealedCards, false, RevealedCardDisplay.Message, null);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
            // Null when the deck was empty and nothing could be revealed; the cleanup below still
            // runs.
            Card revealed = revealedCards.FirstOrDefault();
			if (revealed != null)
			{
				if (revealed.IsLucky)
				{
					coroutine = this.PlayCard(revealed, true, null, false, null, false, null);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(coroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
				else
				{
					coroutine = base.MoveCard(revealed, this.TurnTaker.Deck, false, false, false, true, false, null, null, null, false, false, false);
					IEnumerator shuffleCoroutine = base.ShuffleDeck(DecisionMaker, TurnTaker);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(coroutine);
						yield return GameController.StartCoroutine(shuffleCoroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
						GameController.ExhaustCoroutine(shuffleCoroutine);
						yield return null;
					}
				}
			}
			List<Location> revealedLocations = new List<Location>();
			revealedLocations.Add(this.TurnTaker.Revealed);
			// Returns anything still left in the revealed area to the deck so no card stays
			// stranded there.
			coroutine = base.CleanupCardsAtLocations(revealedLocations, this.TurnTaker.Deck, false, true, false, false, false, true);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
				yield break;
			}
			GameController.ExhaustCoroutine(coroutine);
			yield break;
		}

        private IEnumerator DealDamageToJinxedHeroes(PhaseChangeAction a)
        {
            IEnumerator coroutine = this.DealDamage(CharacterCard, (Card c) => c.IsHeroCharacterCard && c.IsJinxed, 2, DamageType.Psychic);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
		//At the end of the villain turn, if this card is flipped, this card regains 1 HP for each lucky card in play, and deals the hero target with highest HP 9 minus X psychic damage, where X is [[HP of Talisman]].
		private IEnumerator GainHPAndDealDamageResponse(PhaseChangeAction a)
		{
            // The lucky count is passed as a function, so it is taken when the HP gain resolves,
            // not when the coroutine is built.
            IEnumerator coroutine = base.GainHP(CharacterCard, () => FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsLucky).Count());
            // X is read per target when the damage resolves; with the Talisman at 3 HP this deals
            // 9 - 3 = 6.
            IEnumerator damageCoroutine = base.DealDamageToHighestHP(CharacterCard, 1, (Card c) => c.IsHero, (Card c) => 9 - this.Talisman.Card.HitPoints.Value, DamageType.Psychic);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
				yield return GameController.StartCoroutine(damageCoroutine);
				yield break;
			}
			GameController.ExhaustCoroutine(coroutine);
			GameController.ExhaustCoroutine(damageCoroutine);
			yield break;
		}

		/// <summary>
		/// Looked up by identifier on every access, so no reference is kept across moves or flips.
		/// </summary>
		private CardController Talisman
		{
			get
			{
				return this.GameController.FindCardController("TheTalisman");
			}
		}

		private IEnumerator ChallengeModeResponse(PhaseChangeAction phaseChange)
		{
			// The check runs before choosing a character card, so nothing is asked of the hero
			// when the Talisman cannot deal damage.
			if (AskIfCardCanDealDamage(Talisman.Card))
			{
				List<Card> storedCharacter = new List<Card>();
				// The hero whose turn it is chooses which of their character cards takes the
				// damage; the list stays empty if none is found.
				IEnumerator coroutine = FindCharacterCardToTakeDamage(phaseChange.ToPhase.TurnTaker, storedCharacter, Talisman.Card, H, DamageType.Fire);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
                Card characterToDamage = storedCharacter.FirstOrDefault();
				if (characterToDamage != null)
				{
					coroutine = DealDamage(Talisman.Card, characterToDamage, H, DamageType.Fire);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(coroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}
			yield break;
		}
	}
}
