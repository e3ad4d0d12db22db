/*
 * After each hero card draw, has the character card deal 1 energy damage to a character card of
 * the hero who drew. The response works in two steps. The first stores the chosen character card
 * of that hero turn taker in a list, and the second deals damage to the first stored card. The
 * self-destruction trigger from ComponentCardController is added by the base call.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Omnitron
{    
    public class InterpolationBeamCardController : ComponentCardController
    {
        public InterpolationBeamCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }
        
        public override void AddTriggers()
        {
            base.AddTriggers();
            //Whenever a hero card is drawn, Omnitron deals 1 energy damage to a character card of that hero.
            this.AddTrigger<DrawCardAction>((DrawCardAction drawCard) => drawCard.IsSuccessful && drawCard.DidDrawCard && drawCard.DrawnCard.IsHero && this.CharacterCard.IsInPlay, DealDamageResponse, TriggerType.DealDamage, TriggerTiming.After);
        }

        private IEnumerator DealDamageResponse(DrawCardAction drawCard)
        {
            List<Card> storedCharacter = new List<Card>();
            
            // Stores the character card that will take the damage in storedCharacter for the next
            // step.
            IEnumerator coroutine = this.FindCharacterCardToTakeDamage(drawCard.HeroTurnTaker, storedCharacter, this.CharacterCard, 1, DamageType.Energy);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            Card c = storedCharacter.FirstOrDefault();
            // If nothing was stored, no damage is dealt.
            if (c != null)
            {
                coroutine = this.DealDamage(this.CharacterCard, c, 1, DamageType.Energy, false, false, false, null, null, null);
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
            yield break;
        }
    }
}
