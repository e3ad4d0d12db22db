/*
 * While in play, raises damage to the character card by 1 and offers two powers, chosen by index.
 * Index 0 has the character card deal 3 projectile damage to selected targets, with 2 as the
 * count, then has the hero draw 2 cards. Index 1 destroys this card. Any other index matches no
 * case and does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
    public class LocalizedHurricaneCardController : CardController
    {
        public LocalizedHurricaneCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            // The condition checks only the target, so damage from any source, including the
            // character card itself, is increased.
            this.AddIncreaseDamageTrigger((DealDamageAction d) => d.Target == CharacterCard, 1);
        }

        public override IEnumerator UsePower(int index = 0)
        {
            switch (index)
            {
                case 0:
                    // Both coroutines are created here but run in sequence below, so the draw
                    // always follows the damage.
                    IEnumerator damage = this.SelectTargetsAndDealDamage(this.CharacterCard, 3, DamageType.Projectile, 2, false, 0);
                    IEnumerator draw = this.DrawCards(this.HeroTurnTakerController, 2, true);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(damage);
                        yield return this.GameController.StartCoroutine(draw);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(damage);
                        this.GameController.ExhaustCoroutine(draw);
                        yield return null;
                    }
                    break;
                case 1:
                    // Destroys this.Card, the card itself, not the character card.
                    IEnumerator destroy = this.DestroyCard(this.Card);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(destroy);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(destroy);
                        yield return null;
                    }
                    break;
            }
        }
    }
}
