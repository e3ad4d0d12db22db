/*
 * Character card for one member of a villain team, whose triggers depend on which side is face up
 * when AddSideTriggers runs. Face up, at the end of its turn it deals 2 energy damage to the hero
 * character cards in the play area that holds LivingPaycheck. On Advanced it also makes a hero
 * choose a penalty each time this character damages a hero character card. Flipped, at the end of
 * its turn the villain team character with the lowest HP plays the top card of its own deck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.GreazerTeam
{
    public class GreazerTeamCharacterCardController : VillainTeamCharacterCardController
    {
        public GreazerTeamCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The card lookup can return null, for example when no LivingPaycheck is in the game;
            // in that case no target list is shown.
            Card paycheck = FindCard("LivingPaycheck");
            if(paycheck != null)
            {
                base.SpecialStringMaker.ShowListOfCardsAtLocationOfCard(paycheck, new LinqCardCriteria((Card c) => c.IsTarget, "target", false, false, null, null), null);
            }
        }

        public override void AddSideTriggers()
        {
            // Only one set of triggers is added, chosen by IsFlipped.
            if(!this.Card.IsFlipped)
            {
                this.AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, EndTurnContractDamageResponse, TriggerType.DealDamage));
                if(this.TurnTaker.IsAdvanced)
                {
                    // The trigger fires after the damage is dealt and only if some damage was
                    // actually dealt, so a hit reduced to 0 does not cause a penalty.
                    this.AddSideTrigger(this.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.DamageSource.Card == this.CharacterCard && dd.DidDealDamage && dd.Target.IsHeroCharacterCard, AdvancedGreazerHandlerResponse, new TriggerType[]
                    {
                        TriggerType.DealDamage,
                        TriggerType.DiscardCard,
                        TriggerType.DestroyCard
                    }, TriggerTiming.After));
                }
            } else
            {
                this.AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, EndTurnIncapResponse, TriggerType.PlayCard));
            }
        }

        private IEnumerator EndTurnContractDamageResponse(PhaseChangeAction p)
        {
            // The hero play area is found from the owner of the play area holding LivingPaycheck.
            // If it sits with hero A, each of A's hero character cards takes 2, and other heroes
            // take none.
            IEnumerator coroutine = DealDamage(CharacterCard, (Card c) => c.IsHeroCharacterCard && c.Location.IsPlayAreaOf(FindCard("LivingPaycheck").Location.OwnerTurnTaker), 2, DamageType.Energy);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        private IEnumerator EndTurnIncapResponse(PhaseChangeAction p)
        {
            List<Card> storedResults = new List<Card>();
            // Looks for one target among the villain team character cards; the result comes back
            // in storedResults.
            IEnumerator coroutine = FindTargetWithLowestHitPoints(1, (Card c) => c.IsVillainTeamCharacter, storedResults);
            if(UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            Card lowestTeamCharacter = storedResults.FirstOrDefault();

            if(lowestTeamCharacter != null)
            {
                // The deck played from belongs to the owner of the weakest teammate, not to this
                // character. If a teammate is at 3 HP and this one at 10, the teammate's deck
                // plays its top card.
                coroutine = PlayTopCardOfDeck(FindTurnTakerController(lowestTeamCharacter.Owner), false, 1);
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

        private IEnumerator AdvancedGreazerHandlerResponse(DealDamageAction dd)
        {
            // Damage goes to the owner of the hit card; only hero owners get a choice.
            TurnTaker victim = dd.Target.Owner;
            if(victim.IsHero)
            {
                HeroTurnTakerController hero = FindHeroTurnTakerController(victim.ToHero());
                List<Function> functions = new List<Function>();
                // The last argument of each Function is whether that option is available.
                // Discarding needs cards in hand, and destroying needs an ongoing or equipment
                // card in play that this hero owns.
                Function discard = new Function(hero, "Discard a card", SelectionType.DiscardCard, () => SelectAndDiscardCard(hero), hero.HasCardsInHand);
                functions.Add(discard);
                Function destroy = new Function(hero, "Destroy one of your ongoing or equipment cards", SelectionType.DestroyCard, () => SelectAndDestroyCard(hero, new LinqCardCriteria((Card c) => c.Owner == hero.TurnTaker && (c.IsOngoing || IsEquipment(c)), "ongoing or equipment cards owned by " + hero.TurnTaker.Name, false, false, null, null)), FindCardsWhere((Card c) => c.IsInPlay && c.Owner == hero.TurnTaker && (c.IsOngoing || IsEquipment(c))).Count() > 0);
                functions.Add(destroy);
                // Self-damage is available only while the hero is neither incapacitated nor out of
                // the game.
                Function damage = new Function(hero, string.Format("Deal yourself 1 psychic damage"), SelectionType.DealDamage, () => DealDamage(hero.CharacterCard, hero.CharacterCard, 1, DamageType.Psychic), !hero.IsIncapacitatedOrOutOfGame);
                functions.Add(damage);
                if(functions.Count() > 0)
                {
                    // The hero picks one of the options that are available, and that option's
                    // coroutine then runs.
                    IEnumerator coroutine = SelectAndPerformFunction(hero, functions);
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
