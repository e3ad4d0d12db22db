/*
 * Controls Ra's base character card, providing its power and the three abilities offered once Ra
 * is incapacitated. The power deals 2 fire damage from this card to a chosen target. Incapacitated
 * ability 0 lets a hero use a power, 1 moves an environment card from the environment play area to
 * the environment deck, and 2 destroys an ongoing card. Abilities 1 and 2 first count matching
 * cards in play, and when there are none they send a message and write a debug log instead of
 * opening a selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class RaCharacterCardController : HeroCharacterCardController
    {
        public RaCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Playing the character card does no work beyond yielding once.
        /// </summary>
        public override IEnumerator Play()
        {
            yield return null;
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            // The index selects the incapacitated ability; a value other than 0, 1 or 2 matches no
            // case and the method ends without acting.
            switch (index)
            {
                case 0:
                    // Hands the choice of hero to Ra's player and runs whichever power that hero
                    // uses.
                    IEnumerator powerE = SelectHeroToUsePower(this.HeroTurnTakerController, false, true, false, null, null, true, true);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(powerE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(powerE);
                        yield return null;
                    }
                    break;
                case 1:
                    // Count returns an int, which is stored as a nullable int here; the later
                    // comparison with zero is true only when at least one environment card is in
                    // play.
                    int? environmentCount = (from card in base.GameController.FindCardsWhere((Card card) => card.IsInPlay && card.IsEnvironment, true)
                                             select card).Count();
                    if (environmentCount > 0)
                    {
                        TurnTaker environment = base.GameController.FindEnvironmentTurnTakerController().TurnTaker;
                        // The choices come only from the environment turn taker's play area, and
                        // the single destination is the environment deck.
                        IEnumerator moveE = base.SelectCardFromLocationAndMoveIt(this.HeroTurnTakerController, environment.PlayArea, new LinqCardCriteria((Card card) => card.IsEnvironment, "environment", true, false, null, null), new MoveCardDestination[]
                        {
                    new MoveCardDestination(environment.Deck, true, false, false)
                        }, false, true, false, false, false, null, false, false, null, false, false, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(moveE);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(moveE);
                            yield return null;
                        }
                    }
                    else
                    {
                        // With no environment card in play, the player gets a message instead of
                        // an empty selection, and the same text goes to the debug log.
                        IEnumerator message = base.GameController.SendMessageAction("There are no environment cards in play to move.", Priority.High, base.GetCardSource(null), null, false);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(message);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(message);
                            yield return null;
                        }
                        Log.Debug("There are no environment cards in play to move.");
                    }
                    break;
                case 2:
                    // The same guard as ability 1: only ongoing cards that are in play are counted
                    // before a destroy is offered.
                    int? ongoingCount = (from card in base.GameController.FindCardsWhere((Card card) => card.IsInPlay && card.IsOngoing, true)
                                         select card).Count();
                    if (ongoingCount > 0)
                    {
                        // Any ongoing card matching the criteria may be chosen, whichever player's
                        // card it is.
                        IEnumerator destroyE = base.SelectAndDestroyCard(base.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing", true, false, null, null), false, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(destroyE);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(destroyE);
                            yield return null;
                        }
                    }
                    else
                    {
                        IEnumerator message = base.GameController.SendMessageAction("There are no ongoing cards in play to destroy.", Priority.High, base.GetCardSource(null), null, false);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(message);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(message);
                            yield return null;
                        }
                        Log.Debug("There are no ongoing cards in play to destroy.");
                    }
                    break;
            }
            yield break;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // The damage source is this character card itself, dealing 2 fire damage.
            IEnumerator dealDamageE = SelectTargetAndDealDamage(this.Card, 2, DamageType.Fire);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }
    }
}
