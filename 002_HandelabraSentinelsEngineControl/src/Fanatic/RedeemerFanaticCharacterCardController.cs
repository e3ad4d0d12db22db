/*
 * Defines another Fanatic character version whose power heals her by 1 and then draws her a card,
 * with incapacitated abilities chosen by index: a hero draws, a hero character card regains 1 HP,
 * or one hero target's next damage taken is reduced by 2. As elsewhere, each engine coroutine is
 * either started by Unity or exhausted synchronously.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class RedeemerFanaticCharacterCardController : HeroCharacterCardController
    {
        public RedeemerFanaticCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Indexes outside 0 to 2 do nothing but yield the final null.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // This draw selection is decided by this hero's controller rather than
                        // DecisionMaker, which cases 1 and 2 use.
                        IEnumerator draw = this.SelectHeroToDrawCard(this.HeroTurnTakerController);
                        if (base.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(draw);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(draw);
                            yield return null;
                        }
                        break;
                    }
                case 1:
                    {
                        //"One hero character regains 1 HP."
                        IEnumerator gainHPE = this.GameController.SelectAndGainHP(this.DecisionMaker, 1, additionalCriteria: (Card c) => c.IsHeroCharacterCard, cardSource: this.GetCardSource());
                        // The GameController overload is called with named arguments; the criteria
                        // limits choices to hero character cards and the card source ties the
                        // action to this card.
                        if (base.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(gainHPE);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(gainHPE);
                            yield return null;
                        }
                        break;
                    }
                case 2:
                    {
                        //"Reduce the next damage taken by a hero target by 2."
                        IEnumerator e = this.SelectHeroAndReduceNextDamageTaken(this.DecisionMaker, 2, 1, null);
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

        public override IEnumerator UsePower(int index = 0)
        {
            //"{FanaticCharacter} regains 1 HP.", "{FanaticCharacter} draws a card."
            IEnumerator gainHPE = this.GainHP(this.Card, 1);
            // Both enumerators are created up front, but in each branch the HP gain finishes
            // before the draw is started.
            IEnumerator drawE = this.DrawCard(this.HeroTurnTakerController.HeroTurnTaker, false, null, true);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(gainHPE);
                yield return this.GameController.StartCoroutine(drawE);
            }
            else
            {
                // The non-Unity path exhausts both in order and yields a single null for the pair.
                base.GameController.ExhaustCoroutine(gainHPE);
                base.GameController.ExhaustCoroutine(drawE);
                yield return null;
            }
            yield break;
        }
    }
}
