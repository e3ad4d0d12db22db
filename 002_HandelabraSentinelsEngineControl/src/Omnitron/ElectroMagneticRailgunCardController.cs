/*
 * At the start of its owner's turn, has the character card deal H - 1 projectile damage to each of
 * the two hero targets with the highest HP. The response first asks the engine for those targets
 * and stores them in a local list. It then deals damage only to cards in that list, so the targets
 * are settled before any damage lands. The base self-destruction trigger is kept by calling
 * base.AddTriggers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Omnitron
{
    public class ElectroMagneticRailgunCardController : ComponentCardController
    {
        public ElectroMagneticRailgunCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 2);
        }

        public override void AddTriggers()
        {
            base.AddTriggers();

            // At the start of Omnitron's turn, Omnitron deals the 2 hero targets with the highest HP H - 1 projectile damage each.
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, DealDamageResponse, TriggerType.DealDamage);
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            if (CharacterCard.IsInPlayAndHasGameText)
            {
                List<Card> highest = new List<Card>();
                // Passed to the highest-HP search as the damage being selected for; the damage
                // actually dealt comes from the later DealDamage call.
                DealDamageAction dealDamageAction = new DealDamageAction(GameController, new DamageSource(GameController, CharacterCard), null, H - 1, DamageType.Projectile);

                // Fills highest. The damage step reads this list, so this coroutine must finish
                // first.
                IEnumerator findHighestE = GameController.FindTargetsWithHighestHitPoints(1, 2, (Card card) => card.IsHero, highest, dealDamageAction, cardSource: GetCardSource());

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(findHighestE);
                }
                else
                {
                    GameController.ExhaustCoroutine(findHighestE);
                    yield return null;
                }

                // Each card in highest takes H - 1; with H = 4 that is 3 apiece. If the list is
                // empty, nothing is damaged.
                IEnumerator dealDamageE = DealDamage(CharacterCard, (Card card) => highest.Contains(card), H - 1, DamageType.Projectile);

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(dealDamageE);
                }
                else
                {
                    GameController.ExhaustCoroutine(dealDamageE);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
