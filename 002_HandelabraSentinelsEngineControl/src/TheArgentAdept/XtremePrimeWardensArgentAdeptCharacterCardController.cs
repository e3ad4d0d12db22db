/*
 * Character card with one power and three incapacitated abilities. The power has this card deal 2
 * sonic damage to any target other than itself. When the damaged target is a hero character card
 * that actually took damage, that hero's controller may play a card from hand and then use a
 * filtered power. The incapacitated abilities, chosen by index, are: up to two hero targets each
 * hit a target for 1 sonic, one hero uses a power, or an ongoing card in play is destroyed. Each
 * engine call goes through the same Unity-or-exhaust branch.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class XtremePrimeWardensArgentAdeptCharacterCardController : HeroCharacterCardController
    {
        public XtremePrimeWardensArgentAdeptCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Select a target
            List<DealDamageAction> storedDamage = new List<DealDamageAction>();
            // The extra predicate rules out this card as the target. storedDamage receives the
            // DealDamageAction so the follow-up can see who was hit and whether damage landed.
            IEnumerator coroutine = SelectTargetAndDealDamage(this.Card, 2, DamageType.Sonic, false, false, (Card c) => c != this.Card,
                null, storedDamage);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // FirstOrDefault returns null when no damage action was stored, and the null check
            // below then skips the follow-up.
            DealDamageAction selectedTarget = storedDamage.FirstOrDefault();

            // If selected hero took damage
            if(selectedTarget != null && selectedTarget.Target.IsHeroCharacterCard && selectedTarget.DidDealDamage)
            {
                // The follow-ups need a hero character card that took damage. Damaging a non-hero
                // target, or having the damage reduced to 0, ends the power here.
                Card targetHero = selectedTarget.Target;
                // The controller is found through the damaged card's owner, so the play and the
                // power below belong to that hero, not to this one.
                HeroTurnTakerController hero = FindHeroTurnTakerController(targetHero.Owner.ToHero());
                // The hero may play a card
                coroutine = SelectAndPlayCard(hero, (Card c) => c.Location == hero.HeroTurnTaker.Hand, false, false, "No cards in hand.");
                // Only cards in that hero's own hand are offered. "No cards in hand." is the text
                // passed for when none are available.
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

                // The hero may use a power
                coroutine = SelectAndUsePower(hero, false, 
                    p => 
                        !p.CardController.Card.IsHeroCharacterCard      // Powers from cards other than hero characters are allowed
                        || (p.CardController != null
                            && (p.CardController.Card == targetHero     // The CC for the power is that of the target hero
                                || p.CardSource.Card == targetHero      // OR the source of the power is that of the target hero
                                || (targetHero.SharedIdentifier != null // OR both target hero and power's CC share an identifier
                                    && targetHero.SharedIdentifier == p.CardController.Card.SharedIdentifier))
                            && (p.IsInnatePower                         // AND it's an innate power
                                || p.IsContributionFromCardSource)),    // OR a contribution from the card source
                    null, false, false, false);
                // The power filter above accepts any power on a card that is not a hero character
                // card. A power on a hero character card passes only when it is tied to the
                // damaged hero (same card, same card source, or a shared identifier) and is innate
                // or a contribution from its card source. For example, another hero's character
                // power is rejected.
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
            yield break;
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            // Indices 0 to 2 map to the three abilities. Any other index runs nothing.
            switch (index)
            {
                case 0:
                    {
                        // 1: Up to 2 hero targets each deal a target 1 sonic
                        List<SelectCardsDecision> selectedCards = new List<SelectCardsDecision>();
                        // Picks up to 2 hero targets in play. The single SelectCardsDecision is
                        // stored so each of its individual picks can be walked afterward.
                        IEnumerator coroutine = SelectCards(DecisionMaker, SelectionType.CardToDealDamage, (Card c) => c.IsHero && c.IsTarget && c.IsInPlay, 2, selectedCards, false, 0, true, false, false, null);

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }

                        // The null checks let a missing decision, or an empty pick inside it, be
                        // skipped instead of producing damage.
                        SelectCardsDecision selection = selectedCards.FirstOrDefault();
                        if (selection != null
                            && selection.SelectCardDecisions != null)
                        {
                            foreach (SelectCardDecision decision in selection.SelectCardDecisions)
                            {
                                if (decision != null
                                    && decision.SelectedCard != null)
                                {
                                    // Each selected hero target is the damage source and chooses
                                    // its own target. Picking two heroes gives two separate
                                    // 1-sonic hits, resolved in selection order.
                                    coroutine = SelectTargetAndDealDamage(decision.SelectedCard, 1, DamageType.Sonic);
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
                        }
                        break;
                    }
                case 1:
                    {
                        // 2: One hero may use a power
                        IEnumerator coroutine = SelectHeroToUsePower(DecisionMaker, false, true, false, null, null, true, true);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        break;
                    }
                case 2:
                    {
                        // 3: Destroy an ongoing card
                        IEnumerator coroutine = SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria(c => c.IsOngoing && c.IsInPlay, "ongoing"));
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        break;
                    }
            }
        }
    }
}
