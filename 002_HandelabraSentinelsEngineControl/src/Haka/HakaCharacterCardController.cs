/*
 * Character card whose power has the card itself deal 2 melee damage to a chosen target. Once the
 * character is incapacitated, it offers three abilities: let a player play a card, reduce the next
 * damage to a hero target by 2, or let a player draw a card.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Haka
{
	public class HakaCharacterCardController : HeroCharacterCardController
	{
		public HakaCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
		{
		}

        #region Incapacitated abilities
        /// <summary>
        /// The index picks the ability: 0 plays, 1 reduces, 2 draws. Any other index matches no
        /// case, so the coroutine ends without doing anything.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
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
                case 1:
                    //Reduce the next damage dealt to a hero target by 2.
                    IEnumerator reduceCoroutine = this.SelectHeroAndReduceNextDamageTaken(this.HeroTurnTakerController, 2, 1);
                    if (base.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(reduceCoroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(reduceCoroutine);
                        yield return null;
                    }

                    break;
                case 2:
                    //One player may draw a card now.
                    IEnumerator drawCoroutine = this.SelectHeroToDrawCard(this.HeroTurnTakerController, false, true, false);
                    if (base.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(drawCoroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(drawCoroutine);
                        yield return null;
                    }

                    break;
            }
        }
        #endregion
        
        public override IEnumerator UsePower(int index = 0)
        {
            //Deal 2 melee damage to a target.
            IEnumerator dealCoroutine = this.SelectTargetAndDealDamage(this.Card, 2, DamageType.Melee);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(dealCoroutine);
                yield return null;
            }
        }
	}
}
