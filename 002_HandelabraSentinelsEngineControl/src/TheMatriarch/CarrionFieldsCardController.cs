/*
 * Reacts to fowl being destroyed by dealing 1 toxic damage to hero targets, shaped by a highest-HP
 * rule, with this card as the source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
 
namespace Handelabra.Sentinels.Engine.Controller.TheMatriarch
{
    public class CarrionFieldsCardController : CardController
    {
        public CarrionFieldsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        public override void AddTriggers()
        {
            // WasCardDestroyed keeps prevented destructions from firing; only fowl cards count,
            // and each one destroyed fires the response once.
            Func<DestroyCardAction, bool> criteria = (DestroyCardAction fowl) => fowl.CardToDestroy.Card.IsFowl && fowl.WasCardDestroyed;
            AddTrigger(criteria, DealDamageExceptHighestResponse, TriggerType.DealDamage, TriggerTiming.After);
        }

        private IEnumerator DealDamageExceptHighestResponse(DestroyCardAction destroyCard)
        {
            // The TargetInfo adds a highest-HP rule covering one hero target on top of the
            // all-heroes criteria; the constructor's special string shows which target that
            // currently is.
            IEnumerator coroutine = DealDamage(Card, (Card card) => card.IsHero, 1, DamageType.Toxic, false, false, null, null, null, false, new TargetInfo(HighestLowestHP.HighestHP, 1, 1, new LinqCardCriteria((Card c) => c.IsHero, "the hero target with the highest HP", true, false, null, null)));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }
    }
}
