/*
 * Card that, when played, puts the card with identifier Anubis into play from this deck or trash.
 * At the end of its owner's turn, Anubis deals each target 2 infernal damage and then this card
 * destroys itself. GetAnubis looks Anubis up by identifier among cards in play with game text. If
 * Anubis is absent, the damage is skipped, but this card is still destroyed.
 */
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TombOfAnubis
{
    public class JudgementOfAnubisCardController : CardController
    {
        public JudgementOfAnubisCardController(Card card, TurnTakerController turnTakerController) : base (card, turnTakerController)
        {
        }
        /// <summary>
        /// The play step and GetAnubis both use this identifier, so the card played here is the one
        /// the end-of-turn damage finds.
        /// </summary>
        private string ANUBIS = "Anubis";

        public override IEnumerator Play()
        {
            //Play Anubis from your deck or trash.
            {
                // Searches both the deck and the trash for the card named by ANUBIS. The trailing
                // flags are passed to the engine as they stand.
                IEnumerator playCoroutine = this.PlayCardFromLocations(new Location[]
                {
                        base.TurnTaker.Deck,
                        base.TurnTaker.Trash
                }, ANUBIS, true, null, false, true, true);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(playCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(playCoroutine);
                }
                playCoroutine = null;
            }

            yield return null;
        }

        public override void AddTriggers()
        {
            //At the end of your turn, Anubis deals each target 2 infernal damage, then this card is destroyed.
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, this.DealDamageResponse, TriggerType.DealDamage, null);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // GetAnubis runs twice, once for this null test and once to supply the damage source.
            if (this.GetAnubis() != null)
            {
                IEnumerator dealDamage = this.DealDamage(this.GetAnubis(), (Card card) => card.IsTarget, 2, DamageType.Infernal);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(dealDamage);
                }
                else
                {
                    GameController.ExhaustCoroutine(dealDamage);
                }
            }

            // Destruction comes after the damage step, so this card stays in play while the damage
            // resolves.
            IEnumerator destroy = DestroyCard(Card);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroy);
            }
            else
            {
                GameController.ExhaustCoroutine(destroy);
            }

            yield break;
        }

        private Card GetAnubis()
        {
            // FirstOrDefault gives null when no Anubis is in play with game text, and the caller
            // tests for that.
            return base.GameController.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.Identifier == ANUBIS, true).FirstOrDefault();
        }

    }
}
