using System.Linq;
using Handelabra;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MMFFCC
{
    public class ShootingGalleryCardController : CardController
    {
        public ShootingGalleryCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Shows the hero target with the lowest HP. The trigger below selects among hero
            // targets.
            base.SpecialStringMaker.ShowHeroTargetWithLowestHP();
        }

        public override void AddTriggers()
        {
            // Fires at the end of the turn of this card's own owner.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage, null);
        }

        IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // Deal 1 hero target with the lowest HP 1 projectile damage
            List<Card> storedResults = new List<Card>();
            // The search covers all hero targets, including hero non-character targets.
            var e = FindTargetWithLowestHitPoints(1, (Card c) => c.IsHero && c.IsTarget, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }

            Card characterToDealDamage = storedResults.FirstOrDefault();
            if (characterToDealDamage != null)
            {
                // This card deals the damage to the chosen hero target. On a tie for lowest HP
                // only the first stored card is hit.
                e = DealDamage(base.Card, characterToDealDamage, 1, DamageType.Projectile);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(e);
                }
                else
                {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
