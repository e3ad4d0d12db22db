/*
 * While in play, adds 1 to melee damage from Knyfe's character card. Its power deals 2 melee
 * damage to a chosen target. This card's own trigger applies to that damage, so with no other
 * changes it becomes 3. If the journal then shows the damaged card was destroyed this turn, the
 * hero's player may destroy an ongoing card.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.Knyfe
{
    public class PrototypeServoGauntletCardController : CardController
    {
        public PrototypeServoGauntletCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageType == DamageType.Melee && dd.DamageSource.Card == CharacterCard, 1);
        }

        public override IEnumerator UsePower(int index = 0)
        {
            List<DealDamageAction> damageResult = new List<DealDamageAction>();
            IEnumerator selectTargetAndDealDamage = SelectTargetAndDealDamage(CharacterCard, 2, DamageType.Melee, storedResults: damageResult);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectTargetAndDealDamage);
            }
            else
            {
                GameController.ExhaustCoroutine(selectTargetAndDealDamage);
            }

            DealDamageAction dd = damageResult.FirstOrDefault();
            // Target is null when no target was selected, and then the journal is not checked.
            if (dd != null && dd.Target != null)
            {
                // The filter matches any destruction of this card during the current turn, not
                // only one caused by this power. The last matching entry is taken.
                DestroyCardJournalEntry lastDestroyedOngoingEntry = Journal
                    .DestroyCardEntriesThisTurn()
                    .Where(dcje => dcje.Card == dd.Target)
                    .LastOrDefault();
                if(lastDestroyedOngoingEntry != null && lastDestroyedOngoingEntry.Card != null)
                {
                    // The destroyed card only has to be the damaged target; the card destroyed in
                    // response must be an ongoing card.
                    IEnumerator selectAndDestroyOngoing = SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria(c => c.IsOngoing, "ongoing"), true);
                    if(UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(selectAndDestroyOngoing);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(selectAndDestroyOngoing);
                    }
                }
            }
            
            yield break;
        }
    }
}
