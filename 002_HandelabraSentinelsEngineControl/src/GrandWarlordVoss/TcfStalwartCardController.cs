using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
    /// <summary>
    /// Melee-immune villain target: it deals energy damage at the start of its turn and brings back
    /// a minion from the trash at the end.
    /// </summary>
    public class TcfStalwartCardController : CardController
    {
        public TcfStalwartCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // This card is immune to Melee damage.
            AddImmuneToDamageTrigger((DealDamageAction d) => d.Target == this.Card && d.DamageType == Model.DamageType.Melee);

			// At the start of TCF Stalwart's turn, it deals each hero target 3 energy damage.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, StartOfTurnResponse, TriggerType.DestroyCard);

			// At the end of TCF Stalwart’s turn, put a minion from its trash into play.
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, EndOfTurnResponse, TriggerType.DealDamage);
        }

        private IEnumerator EndOfTurnResponse(PhaseChangeAction phaseChange)
        {
			// ... put a minion from its trash into play.
			if (TurnTaker.Trash.Cards.Any(c => c.IsMinion))
			{
				IEnumerator message = GameController.SendMessageAction("TCF Stalwart takes a minion from the trash and puts it into play.", Priority.Medium, GetCardSource());
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(message);
				}
				else
				{
					GameController.ExhaustCoroutine(message);
				}
				Log.Debug("TCF Stalwart takes a minion from the trash and puts it into play.");

				// Only minions are eligible, and the check above ensures at least one exists.
				IEnumerator revive = ReviveCardFromTrash((Card c) => c.IsMinion);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(revive);
				}
				else
				{
					GameController.ExhaustCoroutine(revive);
				}
			}
			else
			{
				IEnumerator message = GameController.SendMessageAction("There are no minions in Grand Warlord Voss' trash to put into play.", Priority.Low, GetCardSource());
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(message);
				}
				else
				{
					GameController.ExhaustCoroutine(message);
				}
			}
        }

        private IEnumerator StartOfTurnResponse(PhaseChangeAction phaseChange)
        {
			// ... it deals each hero target 3 energy damage.
			IEnumerator damage = DealDamage(this.Card, (Card c) => c.IsHero, 3, Model.DamageType.Energy);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(damage);
			}
			else
			{
				GameController.ExhaustCoroutine(damage);
			}
		}
    }
}
