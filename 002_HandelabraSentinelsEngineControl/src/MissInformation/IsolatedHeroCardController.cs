/*
 * Isolates one hero from the others. When played, the card is placed next to the hero target with
 * the most cards in play, and the owner of the card it sits next to becomes the isolated hero.
 * While it is there, the engine's action, decision and visibility queries all consult that owner:
 * actions that cross between the isolated hero and other heroes are refused, decisions across that
 * line are removed before they resolve, and hero card sources only see heroes on their own side.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MissInformation
{
    public class IsolatedHeroCardController : CardController
    {
        public IsolatedHeroCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The text is shown only while this card is in play and has game text.
            SpecialStringMaker.ShowSpecialString(() =>
                GetCardThisCardIsNextTo().Title + " is an isolated hero, and cannot affect or be affected by other heroes.", ()=>true).Condition =
                () => Card.IsInPlayAndHasGameText;
        }

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> destination, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            //we want to pick a hero and play this card next to that hero
            List<Card> storedResults = new List<Card>();
            // The chosen hero target is returned in storedResults, and the card is placed in that
            // card's next-to location.
            IEnumerator coroutine = base.FindHeroTargetWithMostCardsInPlay(storedResults, SelectionType.MoveCardNextToCard);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            // If no target was found or no destination list was given, nothing is added.
            if (storedResults.Count() > 0 && destination != null)
            {
                destination.Add(new MoveCardDestination(storedResults.First().NextToLocation));
            }
            yield break;
        }

        public override IEnumerator Play()
        {
             // The message is sent only when the card actually sits next to a card, because
             // GetIsolatedHero needs an owner card to name a hero.
             if(this.Card.Location.IsNextToCard)
             {
                IEnumerator coroutine = SendMessage(Card.Title + " will prevent " + GetIsolatedHero().Name + " from affecting other heroes, and other heroes cannot affect " + GetIsolatedHero().Name + ".");
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }
             }
        }

        public override void AddTriggers()
        {
            // Only decision batches whose card source is owned by a hero are filtered. Decisions
            // from non-hero effects are left untouched.
            Func<MakeDecisionsAction, bool> decisionCriteria = md => md.CardSource != null && md.CardSource.Card.Owner.IsHero;
            this.AddTrigger<MakeDecisionsAction>(decisionCriteria, RemoveDecisionsFromMakeDecisionsResponse, TriggerType.RemoveDecision, TriggerTiming.Before);
        }

        public override bool AskIfActionCanBePerformed(GameAction g)
        {
            TurnTaker isolatedHero = GetIsolatedHero();
            if (isolatedHero != null)
            {
                // Four checks cover both directions, at card level and at turn-taker level. A null
                // result counts as no effect, so it never blocks. Example: a card of the isolated
                // hero affecting another hero's card makes the first check true, and the action is
                // refused.
                bool? otherCardTargetingIsolatedHero = g.DoesFirstCardAffectSecondCard(c => c.Owner == isolatedHero, c => c.Owner != isolatedHero && c.Owner.IsHero);
                bool? cardTargetingOtherCard = g.DoesFirstCardAffectSecondCard(c => c.Owner != isolatedHero && c.Owner.IsHero, c => c.Owner == isolatedHero);
                bool? isolatedHeroActingAgainstOtherHero = g.DoesFirstTurnTakerAffectSecondTurnTaker(tt => tt == isolatedHero, tt => tt != isolatedHero && tt.IsHero);
                bool? otherHeroActingAgainstIsolatedHero = g.DoesFirstTurnTakerAffectSecondTurnTaker(tt => tt != isolatedHero && tt.IsHero, tt => tt == isolatedHero);

                 if ((otherCardTargetingIsolatedHero.HasValue && otherCardTargetingIsolatedHero.Value)
                     || (cardTargetingOtherCard.HasValue && cardTargetingOtherCard.Value)
                     || (isolatedHeroActingAgainstOtherHero.HasValue && isolatedHeroActingAgainstOtherHero.Value)
                     || (otherHeroActingAgainstIsolatedHero.HasValue && otherHeroActingAgainstIsolatedHero.Value))
                 {
                     return false;
                 }
            }
            // Also reached when this card is not next to any card, so nothing is blocked in that
            // case.
            return true;
        }

        /// <summary>
        /// Runs before a hero-sourced batch of decisions resolves. It drops each decision whose
        /// card source and deciding hero are on opposite sides of the isolation.
        /// </summary>
        private IEnumerator RemoveDecisionsFromMakeDecisionsResponse(MakeDecisionsAction md)
        {
            //remove all decisions involving one hero targeting another hero
            md.RemoveDecisions(d => d.CardSource.Card.Owner != GetIsolatedHero() && d.HeroTurnTakerController.TurnTaker == GetIsolatedHero());
            // The mirror case: decisions from the isolated hero's own cards that fall to another
            // hero's controller.
            md.RemoveDecisions(d => d.CardSource.Card.Owner == GetIsolatedHero() && d.HeroTurnTakerController.TurnTaker != GetIsolatedHero());
            yield return DoNothing();
        }

        /// <summary>
        /// Returns the owner of the card this one is next to, or null when its location has no
        /// owner card.
        /// </summary>
        private TurnTaker GetIsolatedHero()
        {
            //get the hero we're next to, if any
            if (Card.Location.OwnerCard != null)
            {
                return Card.Location.OwnerCard.Owner;
            }
            return null;
        }

        //If the given card is the isolated hero or owned by the isolated hero, no one without that card sees the contents of this locaiton
        public override bool AskIfCardIsVisibleToCardSource(Card card, CardSource cardSource)
        {
            // A card's visibility is reduced to the visibility of its owner.
            return AskIfTurnTakerIsVisibleToCardSource(card.Owner, cardSource);
        }

        public override bool AskIfTurnTakerIsVisibleToCardSource(TurnTaker tt, CardSource cardSource)
        {
            // Only hero card sources looking at heroes are restricted. A null source, a non-hero
            // source or a non-hero turn taker is always visible.
            if (cardSource != null && cardSource.Card.IsHero && tt.IsHero)
            {
                // Cards of the isolated hero see only that hero, and every other hero card sees
                // every hero except the isolated one.
                if (cardSource.Card.Owner == GetIsolatedHero())
                {
                    return tt == GetIsolatedHero();
                }
                else
                {
                    return tt != GetIsolatedHero();
                }
            }
            return true;
        }
    }
}
