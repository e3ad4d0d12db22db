/*
 * Card controllers for a second hero: a one-shot melee card, an abstract base for Style cards, and
 * two cards that add damage triggers involving the character card. StyleCardController.Play
 * destroys every other card with IsStyle when a subclass is played, and the card being played is
 * excluded so it stays. Effects such as damage increases and irreducibility come from AddTriggers,
 * and Bloody Knuckles removes itself at the start of its owner's turn. Each coroutine is run
 * either through GameController.StartCoroutine or through ExhaustCoroutine, chosen by
 * UseUnityCoroutines.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
    // -- RANGED --
    public class ChargeCardController : CardController
    {
        public ChargeCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }
        public override IEnumerator Play()
        {
            // Deal 1 target 2 melee damage.
            IEnumerator melee = this.SelectTargetAndDealDamage(this.CharacterCard, 2, DamageType.Melee);
            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(melee);
            }
            else
            {
                base.GameController.ExhaustCoroutine(melee);
                yield return null;
            }
            yield break;
        }
    }

    // -- STYLE --
    public abstract class StyleCardController : CardController
    {
        public StyleCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The predicate excludes this.Card, so only the other Style cards are destroyed.
        /// Subclasses that do not override Play get this behaviour.
        /// </summary>
        public override IEnumerator Play()
        {
            // { MrFixer } must destroy all other Style cards.
            IEnumerator destroyStyles = this.DestroyCards(this.DecisionMaker, (Card c) => c != this.Card && c.IsStyle);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(destroyStyles);
            }
            else
            {
                this.GameController.ExhaustCoroutine(destroyStyles);
                yield return null;
            }
            yield break;
        }
    }
    public class AlternatingTigerClawCardController : StyleCardController
    {
        public AlternatingTigerClawCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The source is compared with IsSameCard against the character card, so damage from other
        /// hero cards stays reducible.
        /// </summary>
        public override void AddTriggers()
        {
            //All damage dealt by {MrFixer} is irreducable.
            this.AddMakeDamageIrreducibleTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.CharacterCard));
        }
    }
    public class BloodyKnucklesCardController : CardController
    {
        public BloodyKnucklesCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The two triggers are separate, so damage the character deals to itself matches both. For
        /// example, 1 self-damage becomes 1 + 2 + 2 = 5. A start-of-turn trigger then destroys the
        /// card on its owner's turn.
        /// </summary>
        public override void AddTriggers()
        {
            //All damage dealt to or by {MrFixer} is increased by 2.
            this.AddIncreaseDamageTrigger((DealDamageAction dd) => dd.Target == this.CharacterCard, 2);
            this.AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.CharacterCard), 2);
            //At the start of MrFixer's turn destroy this card.
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DestroyThisCardResponse, TriggerType.DestroyCard);
        }
    }
}
