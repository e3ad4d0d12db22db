/*
 * Character card whose power draws a card. If the hand then holds a card whose title contains
 * "Haka", the power offers an optional discard of one such card, and a completed discard draws two
 * more. Once the character is incapacitated, it offers three abilities: heal a chosen target by 1,
 * let a player play a card, or reduce all damage by 2 until this turn taker's next turn starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Haka
{
	public class TheEternalHakaCharacterCardController : HeroCharacterCardController
	{
		public TheEternalHakaCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
		{
		}

        #region Incapacitated abilities
        /// <summary>
        /// Indexes 0 to 2 choose the ability; any other index matches no case and does nothing.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    //One target regains 1 HP.
                    IEnumerator gainCoroutine = this.SelectAndGainHP(this.HeroTurnTakerController, 1);
                    if (base.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(gainCoroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(gainCoroutine);
                        yield return null;
                    }

                    break;
                case 1:
                    //One player may play a card now.
                    IEnumerator playCoroutine = this.SelectHeroToPlayCard(this.HeroTurnTakerController, false, true, false);
                    if (base.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(playCoroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(playCoroutine);
                        yield return null;
                    }

                    break;
                case 2:
                    //Until the start of your next turn, reduce all damage by 2.
                    ReduceDamageStatusEffect reduceStatusEffect = new ReduceDamageStatusEffect(2);
                    reduceStatusEffect.UntilStartOfNextTurn(TurnTaker);
                    IEnumerator applyCoroutine = AddStatusEffect(reduceStatusEffect);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(applyCoroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(applyCoroutine);
                        yield return null;
                    }

                    break;
            }
        }
        #endregion
        
        public override IEnumerator UsePower(int index = 0)
        {
            //Draw a card.
            IEnumerator drawCoroutine = this.DrawCard(this.HeroTurnTakerController.HeroTurnTaker);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(drawCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(drawCoroutine);
                yield return null;
            }

            //You may discard a card with "Haka" in its title. If you do, draw 2 cards.
            if ((from card in this.HeroTurnTakerController.HeroTurnTaker.Hand.Cards where card.Title.Contains("Haka") select card).Count() > 0)
            {
                List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
                // The filter repeats the title test, so only the cards counted above can be
                // picked.
                IEnumerator discardCoroutine = this.SelectAndDiscardCard(this.HeroTurnTakerController, true, (Card card) => card.Title.Contains("Haka"), storedResults, SelectionType.DiscardCard);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(discardCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(discardCoroutine);
                    yield return null;
                }

                // The two-card draw needs a completed discard, so declining ends the power after
                // the first draw.
                if (this.DidDiscardCards(storedResults))
                {
                    drawCoroutine = this.DrawCards(this.HeroTurnTakerController, 2);
                    if (base.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(drawCoroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(drawCoroutine);
                        yield return null;
                    }
                }
            }
            else
            {
                //"You have no cards in hand with \"Haka\" in the title."
                IEnumerator messageCoroutine = GameController.SendMessageAction("You have no cards in hand with \"Haka\" in the title.", Priority.High, GetCardSource());
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(messageCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(messageCoroutine);
                    yield return null;
                }

                Log.Debug("You have no cards in hand with \"Haka\" in the title.");
            }
            yield return null;
        }
	}
}
