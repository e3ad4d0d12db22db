/*
 * Defines the power and incapacitated abilities of a hero character card. The power's psychic
 * damage grows with the number of ongoing cards this hero owns in play, and the constructor also
 * shows that count on the card. The incapacitated abilities make one target hurt itself, or let
 * each player trade a discard for two draws. The third adds a +1 damage boost of a chosen type
 * until this hero's next turn begins. Every engine step is awaited, through Unity or inline,
 * before its stored results are read.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
	public class TheVisionaryUnleashedCharacterCardController : HeroCharacterCardController
	{
		public TheVisionaryUnleashedCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
            // Counts only in-play ongoing cards owned by this turn taker, the same cards the power
            // counts.
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria(c => c.IsInPlay && c.IsOngoing && c.Owner==base.TurnTaker, "ongoing", useCardsSuffix: true), owners: new List<TurnTaker>() { base.TurnTaker });
		}

		public override IEnumerator UsePower(int index = 0)
		{
            IEnumerable<Card> ongoingsInPlay = base.FindCardsWhere((Card c) => c.IsOngoing && c.IsInPlay && c.Owner == base.TurnTaker);
            // Damage is the count plus 1 and comes from this card. For example, two owned ongoings
            // in play give 3 psychic damage, and none gives 1.
            IEnumerator e = this.SelectTargetAndDealDamage(base.Card, ongoingsInPlay.Count() + 1, DamageType.Psychic);

            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
                yield return null;
            }
		}

		public override IEnumerator UseIncapacitatedAbility(int index)
		{			
			// There is no default case, so an index outside 0 to 2 does nothing.
			switch(index)
			{
                // 1 target deals itself 1 psychic damage.
                case 0:
                    {
                        var storedResult = new List<SelectCardDecision>();
                        // Any target in play may be chosen, hero or not.
                        IEnumerator e = base.SelectCard(DecisionMaker, SelectionType.DealDamageSelf, new LinqCardCriteria(c => c.IsTarget && c.IsInPlay, "target"), storedResult);

                        if (UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(e);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(e);
                            yield return null;
                        }

                        SelectCardDecision selectCardDecision = storedResult.FirstOrDefault();
                        // Both the decision and its selected card are checked, so a skipped choice
                        // deals no damage.
                        if (selectCardDecision != null && selectCardDecision.SelectedCard != null)
                        {
                            Card hero = selectCardDecision.SelectedCard;

                            // The same card is passed as source and as target, so the chosen
                            // target deals the damage to itself.
                            e = base.DealDamage(hero, hero, 1, DamageType.Psychic);

                            if (UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(e);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(e);
                                yield return null;
                            }
                        }


                        break;
                    }

                // Each player may discard a card. 
                // Each player who discards a card draws 2 cards.
                case 1:
                    {
                        var results = new List<DiscardCardAction>();                        

                        // Each player discards between 0 and 1 cards, and every resulting discard
                        // action is collected in results.
                        IEnumerator e = base.EachPlayerDiscardsCards(0, 1, results);
                        
                        if (UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(e);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(e);
                            yield return null;
                        }

                        foreach (DiscardCardAction result in results)
                        {
                            // Only players whose discard actually happened draw 2. For example, if
                            // two of three players discard, those two draw 2 each and the third
                            // draws none.
                            if (result.WasCardDiscarded)
                            {
                                e = base.DrawCards(result.HeroTurnTakerController, 2);

                                if (UseUnityCoroutines)
                                {
                                    yield return base.GameController.StartCoroutine(e);
                                }
                                else
                                {
                                    base.GameController.ExhaustCoroutine(e);
                                    yield return null;
                                }
                            }
                        }

                        break;
                    }

                // Until the start of your next turn, your damage dealt increases by 1 of a chosen type.
                case 2:
                    {
                        var storedResult = new List<SelectDamageTypeDecision>();
                        IEnumerator e = base.SelectDamageType(DecisionMaker, storedResult);

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(e);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(e);
                            yield return null;
                        }

                        SelectDamageTypeDecision selectedDamageTypeDecision = storedResult.FirstOrDefault();
                        if (selectedDamageTypeDecision != null)
                        {
                            // If the decision exists but holds no type, no status effect is added.
                            if (selectedDamageTypeDecision.SelectedDamageType.HasValue)
                            {
                                var statusEffect = new IncreaseDamageStatusEffect(1);
                                statusEffect.DamageTypeCriteria.AddType(selectedDamageTypeDecision.SelectedDamageType.Value);
                                // The type criteria are set before the effect is added, so
                                // AddStatusEffect registers a +1 already limited to that one
                                // damage type.
                                statusEffect.UntilStartOfNextTurn(TurnTaker);

                                e = AddStatusEffect(statusEffect, showMessage: true);

                                if (UseUnityCoroutines)
                                {
                                    yield return GameController.StartCoroutine(e);
                                }
                                else
                                {
                                    GameController.ExhaustCoroutine(e);
                                    yield return null;
                                }
                            }
                        }

                        break;
                    }
            }
		}
	}
}
