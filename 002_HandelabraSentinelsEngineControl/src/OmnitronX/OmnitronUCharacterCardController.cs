/*
 * Implements a hero character card whose power sets up a lasting fire-damage retaliation and then
 * makes the player either play a card or recover equipment, plus three incapacitated abilities.
 * UsePower registers a status effect that calls DealFireDamageResponse by name whenever a card
 * owned by this turn taker is destroyed. The two methods are linked only by that string and by the
 * hero passed through the effect. Every engine step is a coroutine that is either yielded to Unity
 * or run to completion with ExhaustCoroutine, so the steps finish in the order written.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
    public class OmnitronUCharacterCardController : HeroCharacterCardController
    {
        public OmnitronUCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Uses the same equipment criteria as the power's second option, so the count shown
            // tells whether moving equipment from the trash is possible.
            SpecialStringMaker.ShowNumberOfCardsAtLocation(this.TurnTaker.Trash, new LinqCardCriteria((Card c) => base.IsEquipment(c), "equipment"));
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // hero stays null when the turn taker is not a hero. The status effect then carries
            // null, and DealFireDamageResponse falls back to this card as the damage source.
            HeroTurnTaker hero = null;
            string name;
            // The display name is the turn taker's name for a hero and this card's title
            // otherwise. It fills every message built below.
            if (TurnTaker.IsHero)
            {
                hero = TurnTaker.ToHero();
                name = TurnTaker.Name;
            }
            else
            {
                name = Card.Title;
            }

            // The second argument is the name of the method the effect calls on each matching
            // destruction, so it must match DealFireDamageResponse exactly.
            var status = new WhenCardIsDestroyedStatusEffect(CardWithoutReplacements, "DealFireDamageResponse", $"Whenever one of {name}'s cards is destroyed, {Card.Title} deals 1 target 2 fire damage.", new TriggerType[] { TriggerType.DealDamage }, hero, Card);
            // Only destroyed cards owned by this turn taker match the effect.
            status.CardDestroyedCriteria.OwnedBy = TurnTaker;
            // Lets repeated uses of the power keep separate copies of this effect active together.
            status.CanEffectStack = true;
            // Expires at the end of this turn taker's next turn, so it also covers the rest of the
            // current turn.
            status.UntilEndOfNextTurn(TurnTaker);
            status.DoesDealDamage = true;

            // The effect is added before the choice below, so a card destroyed while the chosen
            // option resolves already triggers it.
            IEnumerator addStatusCoroutine = AddStatusEffect(status);
            // With Unity coroutines the step is yielded to the engine; otherwise it is run to
            // completion on the spot and a single null is yielded.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(addStatusCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(addStatusCoroutine);
                yield return null;
            }

            // Each Function's flag decides whether it can be chosen: the first needs a hero
            // controller that can play from hand, and the second needs equipment in the trash. The
            // text given with each explains the forced case; for example, with no equipment in the
            // trash only "Play a card" remains.
            var functions = new List<Function>
            {
                new Function(this.DecisionMaker, "Play a card", SelectionType.PlayCard, () => this.SelectAndPlayCardFromHand(this.DecisionMaker, false), this.HeroTurnTakerController != null && base.CanPlayCardsFromHand(this.HeroTurnTakerController),
                    $"{name} has no equipment cards in its trash and must play a card."),
                new Function(this.DecisionMaker, "Move 1 equipment card from your trash to your hand", SelectionType.MoveCardToHand, () => this.SelectCardFromLocationAndMoveIt(this.DecisionMaker, this.TurnTaker.Trash, new LinqCardCriteria((Card c) => base.IsEquipment(c), "equipment"), HeroTurnTaker.Hand, allowAutoDecide : true), 
                   this.HeroTurnTakerController != null && this.HasCardsInTrash(this.HeroTurnTakerController, (Card c) => base.IsEquipment(c)), $"{name} cannot play cards and must move an equipment card from its trash to his hand.")
            };
            // The final message covers the case where neither option's flag is true.
            IEnumerator coroutine = this.SelectAndPerformFunction(this.DecisionMaker, functions, false, null, null, $"{name} has no playable cards and has no equipment cards in its trash.");
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// The status effect created in UsePower refers to this method by the string
        /// "DealFireDamageResponse", so its name and parameter list must stay as they are.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public IEnumerator DealFireDamageResponse(DestroyCardAction d, HeroTurnTaker hero, StatusEffect effect)
        {
            // Defaults to this card as the damage source.
            Card toDealDamage = Card;
            // hero.IsHero is checked when the damage happens, so if the turn taker is no longer a
            // hero, the damage comes from this card instead of the character card.
            if (hero != null && hero.IsHero)
            {
                toDealDamage = hero.CharacterCard;
            }
            // The player picks the single target. statusEffectSource ties the damage to the effect
            // that caused it.
            IEnumerator coroutine = this.SelectTargetAndDealDamage(toDealDamage, 2, DamageType.Fire, statusEffectSource: effect);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            // index selects the incapacitated ability; any value other than 0, 1 or 2 does
            // nothing.
            switch (index)
            {
                case 0:
                    // Collects the destroy action so the next step can tell whether a card was
                    // destroyed and whose it was.
                    var storedResults = new List<DestroyCardAction>();
                    //One player destroys one of their equipment cards.
                    IEnumerator discardCoroutine = this.SelectHeroToDestroyTheirCard(this.DecisionMaker, new LinqCardCriteria((Card c) => base.IsEquipment(c), "equipment"), false, false, storedResults);

                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(discardCoroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(discardCoroutine);
                        yield return null;
                    }

                    //That player's hero deals 1 target 2 lightning damage and 2 fire damage.
                    if (DidDestroyCard(storedResults))
                    {
                        // Only reached when DidDestroyCard reports a destruction, so the list has
                        // an entry. The owner of that equipment is the player whose hero deals the
                        // damage.
                        TurnTaker tt = storedResults.First().CardToDestroy.Card.Owner;
                        var storedCharacter = new List<Card>();
                        // The found character card is placed in storedCharacter; if nothing is
                        // stored, no damage is dealt.
                        discardCoroutine = this.FindCharacterCard(tt, SelectionType.HeroToDealDamage, storedCharacter);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(discardCoroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(discardCoroutine);
                            yield return null;
                        }
                        Card selectedTarget = storedCharacter.FirstOrDefault();
                        if(selectedTarget != null)
                        {
                            var dealDMGStoredResults = new List<DealDamageAction>();
                            // Both actions leave the target null and share the same source, so the
                            // one target chosen in the next call takes both the 2 lightning and
                            // the 2 fire damage.
                            dealDMGStoredResults.Add(new DealDamageAction(this.GetCardSource(), new DamageSource(base.GameController, selectedTarget), null, 2, DamageType.Lightning));
                            dealDMGStoredResults.Add(new DealDamageAction(this.GetCardSource(), new DamageSource(base.GameController, selectedTarget), null, 2, DamageType.Fire));
                            discardCoroutine = base.SelectTargetAndDealMultipleInstancesOfDamage(dealDMGStoredResults);
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(discardCoroutine);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(discardCoroutine);
                                yield return null;
                            }
                        }                        
                    }
                    break;
                case 1:
                    //One player moves an equipment card from their trash into their hand.
                    IEnumerator moveCoroutine = this.SelectHeroToMoveCardFromTrash(this.DecisionMaker, (HeroTurnTakerController httc) => httc.HeroTurnTaker.Hand, false, false, false, false, false, true, null, new LinqCardCriteria((Card c) => base.IsEquipment(c), "equipment"));
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(moveCoroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(moveCoroutine);
                        yield return null;
                    }
                    break;
                case 2:
                    //Play a card.
                    IEnumerator playCoroutine = this.SelectHeroToPlayCard(this.DecisionMaker, false, true, false, null, null, null, false, true);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(playCoroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(playCoroutine);
                        yield return null;
                    }
                    break;
            }
            yield break;
        }
    }
}
