using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
    /// <summary>
    /// Melee-immune villain target that destroys a hero ongoing card at the start of its turn and
    /// burns every hero target at the end of it.
    /// </summary>
    public class TcfConquerorCardController : CardController
    {
        public TcfConquerorCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // This card is immune to Melee damage.
            AddImmuneToDamageTrigger((DealDamageAction d) => d.Target == this.Card && d.DamageType == Model.DamageType.Melee);

			// At the start of TCF Conqueror's turn, destroy a hero ongoing card.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, StartOfTurnResponse, TriggerType.DestroyCard);

			// At the end of TCF Conqueror's turn, it deals each hero target 3 fire damage.
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, EndOfTurnResponse, TriggerType.DealDamage);
        }

        public override IEnumerator Play()
        {
            yield break;
        }

        /// <summary>
        /// The damage goes to every card matching IsHero, not only hero character cards.
        /// </summary>
        private IEnumerator EndOfTurnResponse(PhaseChangeAction phaseChange)
        {
            // ... it deals each hero target 3 fire damage.
            IEnumerator damage = DealDamage(this.Card, (Card c) => c.IsHero, 3, Model.DamageType.Fire);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damage);
            }
            else
            {
                GameController.ExhaustCoroutine(damage);
            }
        }

        /// <summary>
        /// DecisionMaker chooses which hero ongoing card is destroyed; if none is in play, nothing
        /// is destroyed.
        /// </summary>
        private IEnumerator StartOfTurnResponse(PhaseChangeAction phaseChange)
        {
            // ... destroy a hero ongoing card.
            IEnumerator destroy = this.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsOngoing && c.IsHero, "hero ongoing"));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroy);
            }
            else
            {
                GameController.ExhaustCoroutine(destroy);
            }
        }
    }
}
