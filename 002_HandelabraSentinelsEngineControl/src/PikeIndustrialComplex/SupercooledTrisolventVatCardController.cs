/*
 * Card with two triggers. One watches cards entering play. When a hero player plays a hero card,
 * rather than putting it into play, DealSomeDamageResponse hits one character card of that card's
 * owner for 1 cold. An end-of-turn trigger for its own turn taker runs DealMuchDamageResponse.
 * That deals three separate 1-point instances (cold, toxic and energy) to the cards accepted by
 * its criterion.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PikeIndustrialComplex
{
    public class SupercooledTrisolventVatCardController : CardController
    {
        public SupercooledTrisolventVatCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        public override void AddTriggers()
        {
            //Whenever a Hero card is played (not put into play), this card deals 1 cold damage 
            //to a character card of that card's owner.
            System.Func<CardEntersPlayAction, bool> criteria = (CardEntersPlayAction p) => 
                (p.TurnTakerController != null) && 
                p.TurnTakerController.IsHero && 
                p.CardEnteringPlay.IsHero && 
                !p.IsPutIntoPlay;
            // TriggerTiming.After runs the response once the card has entered play. In the
            // criteria, the null check on TurnTakerController must stay ahead of IsHero, since &&
            // short-circuits and IsHero is then never read on null.
            this.AddTrigger<CardEntersPlayAction>(criteria, DealSomeDamageResponse, TriggerType.DealDamage, TriggerTiming.After, ActionDescription.Unspecified, false, true);

            //At the end of the turn, this card deals 1 ~cold, 1 ~toxic and 1 ~energy damage.
            AddEndOfTurnTrigger((tt) => tt == this.TurnTaker, DealMuchDamageResponse, TriggerType.DealDamage);
        }

        private IEnumerator DealSomeDamageResponse(CardEntersPlayAction a)
        {
            var storedCharacter = new List<Card>();
            // Coroutines can't return values, so the chosen character card is written into
            // storedCharacter. The call is given the same source, amount and type that are dealt
            // below.
            IEnumerator coroutine = FindCharacterCardToTakeDamage(a.CardEnteringPlay.Owner, storedCharacter, this.Card, 1, DamageType.Cold);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // FirstOrDefault leaves target null when no character card was stored, and the damage
            // step is then skipped.
            Card target = storedCharacter.FirstOrDefault();
            if (target != null)
            {
                coroutine = DealDamage(base.Card, target, 1, DamageType.Cold);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            
            yield break;
        }

        private IEnumerator DealMuchDamageResponse(PhaseChangeAction action)
        {
            var damage = new List<DealDamageAction>();

            // Each action is built with a null target. The targets come from the criterion passed
            // below, which accepts any card. Each of the three types is a separate instance, so a
            // card reduced by 1 per instance would take nothing from any of them.
            damage.Add(new DealDamageAction(GetCardSource(), new DamageSource(this.GameController, this.Card), null, 1, DamageType.Cold));
            damage.Add(new DealDamageAction(GetCardSource(), new DamageSource(this.GameController, this.Card), null, 1, DamageType.Toxic));
            damage.Add(new DealDamageAction(GetCardSource(), new DamageSource(this.GameController, this.Card), null, 1, DamageType.Energy));

            IEnumerator coroutine = DealMultipleInstancesOfDamage(damage, (Card c) => true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            
            yield break;
        }
    }
}
