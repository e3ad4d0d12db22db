/*
 * At the end of its owner's turn, deals one hit of 3 radiant and one hit of 3 toxic damage to a
 * non-environment target picked by HP ranking. Whenever a target is destroyed by this card, the
 * top card of the environment deck is played.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheTempleOfZhuLong
{
    public class TheTrueFormCardController : CardController
    {

        public TheTrueFormCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNonEnvironmentTargetWithHighestHP(2, 1);
        }

        public override void AddTriggers()
        {
            // Both damage templates leave the target null and are built once, then reused every
            // turn. Keep the ranking argument 2 in step with the special string.
            List<DealDamageAction> info = new List<DealDamageAction>();
            info.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 3, DamageType.Radiant));
            info.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 3, DamageType.Toxic));

            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => DealMultipleInstancesOfDamageToHighestHP(info, (Card c) => !c.IsEnvironment, 2), TriggerType.DealDamage);
            AddTrigger((DestroyCardAction d) => d.WasCardDestroyed && d.CardToDestroy.Card.IsTarget && d.CardSource != null && d.CardSource.Card == base.Card, PlayTheTopCardOfTheEnvironmentDeckWithMessageResponse, TriggerType.PlayCard, TriggerTiming.After);

        }
    }
}
