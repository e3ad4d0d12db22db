/*
 * Defines an alternate Fanatic character: her power makes her deal herself 3 radiant damage and,
 * only while she is still up, play her deck's top card and let a hero use a power. Incapacitation
 * is checked again before each later step, because the damage or the played card might have
 * knocked her out. Her three incapacitated abilities are chosen by index: a hero draws, a hero
 * uses a power, or the top card of a deck is discarded.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class PrimeWardensFanaticCharacterCardController : HeroCharacterCardController
    {
        public PrimeWardensFanaticCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The index is ignored. E.g. at 2 HP, unreduced 3 damage incapacitates her and both later
        /// steps are skipped; at 10 HP she drops to 7 and all three steps run.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            //"{FanaticCharacter} deals herself 3 radiant damage.",
            IEnumerator e = this.DealDamage(this.Card, this.Card, 3, DamageType.Radiant, false, false, false);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
                yield return null;
            }

            //"If {FanaticCharacter} is not incapacitated, play the top card of her deck.",
            if (!CharacterCard.IsIncapacitatedOrOutOfGame)
            {
                e = this.PlayTopCardOfDeck(this.TurnTakerController, false, 1, false, null, null, null, false);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(e);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }

            //"If {FanaticCharacter} is not incapacitated, one hero uses a power."
            if (!CharacterCard.IsIncapacitatedOrOutOfGame)
            {
                // Re-checked after the play, since the card just played might have incapacitated
                // her; the hero is selected by DecisionMaker.
                e = SelectHeroToUsePower(this.DecisionMaker, false, true, false, null, null, true, true);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(e);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }
            yield break;
            
        }

        /// <summary>
        /// Any index other than 0, 1 or 2 skips the switch and only yields the final null.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                //"One player draws a card."
                case 0:
                    {
                        IEnumerator e = this.SelectHeroToDrawCard(this.DecisionMaker);
                        if (base.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(e);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                        break;
                    }
                //"One hero uses a power."
                case 1:
                    {
                        IEnumerator e = this.SelectHeroToUsePower(this.DecisionMaker, false, true, false, null, null, true, true);
                        if (base.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(e);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                        break;
                    }
                //"Discard the top card of a deck."
                case 2:
                    {
                        // The turn-taker criteria is constructed with no arguments, and the lambda
                        // maps the chosen turn taker to its deck; one card is discarded from it.
                        IEnumerator e = this.DiscardTopCards(this.DecisionMaker, new LinqTurnTakerCriteria(), (TurnTaker tt) => tt.Deck, 1, null, null, null, null, base.TurnTaker);
                        if (base.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(e);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                        break;
                    }
            }
            yield return null;
        }
    }
}
