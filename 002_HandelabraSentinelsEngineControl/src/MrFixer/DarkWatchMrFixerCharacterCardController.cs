/*
 * Implements a hero character card's power and its three incapacitated abilities as engine
 * coroutines. The power has the player pick a target for 3 melee damage from this card, then, if
 * the hero is still active, destroy one hero ongoing or equipment card. Each step builds its
 * coroutine and then either starts it through the game controller in Unity mode or exhausts it on
 * the spot otherwise, so each step finishes before the next begins. Incapacitated abilities are
 * picked by index 0 to 2; any other index does nothing.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
	public class DarkWatchMrFixerCharacterCardController : HeroCharacterCardController
	{
		public DarkWatchMrFixerCharacterCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// Lists the hero ongoing and equipment cards in play, the same pool the power's
			// destroy step chooses from.
			this.SpecialStringMaker.ShowListOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsHero && (c.IsOngoing || this.IsEquipment(c)), "hero ongoing/equipment", true, false, null, null), null);
		}

		public override IEnumerator UsePower(int index = 0)
		{
            // Building the coroutine does nothing yet; the damage happens only when it is started
            // or exhausted below.
            IEnumerator damageStep = this.SelectTargetAndDealDamage(Card, 3, DamageType.Melee);
			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(damageStep);
			}
			else
			{
				this.GameController.ExhaustCoroutine(damageStep);
				yield return null;
			}
			// Checked after the damage has resolved, so if that step left this hero incapacitated
			// or out of game, no card is destroyed.
			if (!HeroTurnTaker.IsIncapacitatedOrOutOfGame)
			{
                // Destroy an ongoing or equipment
                IEnumerator destroyStep = SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsHero && (c.IsOngoing || this.IsEquipment(c)), "hero ongoing or equipment"));
				if (base.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(destroyStep);
				}
				else
				{
					this.GameController.ExhaustCoroutine(destroyStep);
					yield return null;
				}
			}

			yield break;
		}

		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			switch (index)
			{
				// One hero may use a power now.
				case 0:
                    // The controlling player picks one hero, and that hero then uses a power.
                    IEnumerator selectHeroPower = this.SelectHeroToUsePower(this.HeroTurnTakerController);
					if (base.UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(selectHeroPower);
					}
					else
					{
						GameController.ExhaustCoroutine(selectHeroPower);
						yield return null;
					}
					break;
				// Destroy an environment card.
				case 1:
					// Any environment card in play qualifies, whoever chooses.
					IEnumerator destroyStep = this.SelectAndDestroyCard(this.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment", true, false, null, null));
					if (base.UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(destroyStep);
					}
					else
					{
						this.GameController.ExhaustCoroutine(destroyStep);
						yield return null;
					}
					break;
				// One player may take a card from any trash and put it on the bottom of their deck.
				case 2:
                    // The selection writes its decision here so the move step can read which card
                    // was chosen.
                    List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
                    {
                        // The criterion matches a card in any player's trash, not only this
                        // hero's.
                        IEnumerator selectCardsFromTrash = SelectCard(HeroTurnTakerController, SelectionType.MoveCardOnBottomOfDeck, new LinqCardCriteria((Card c) => c.IsInTrash, "cards in any trash", false), storedResults);
                        if (base.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(selectCardsFromTrash);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(selectCardsFromTrash);
                            yield return null;
                        }
                        // Moves only if the selection completed with a card; a cancelled
                        // selection, or one with no card because every trash is empty, ends the
                        // ability.
                        if (storedResults.Any((SelectCardDecision d) => d.Completed && d.SelectedCard != null))
                        {
                            // Only the first decision is read, since a single card is selected.
                            Card target = storedResults.FirstOrDefault().SelectedCard;
                            // The card goes into its owner's deck, which may differ from the deck
                            // of the player who chose it.
                            IEnumerator move = MoveCard(target, target.Owner.Deck, true);
                            if (base.UseUnityCoroutines)
                            {
                                yield return this.GameController.StartCoroutine(move);
                            }
                            else
                            {
                                this.GameController.ExhaustCoroutine(move);
                                yield return null;
                            }
                        }

						yield break;
					}
			}

			yield break;
		}
	}
}
