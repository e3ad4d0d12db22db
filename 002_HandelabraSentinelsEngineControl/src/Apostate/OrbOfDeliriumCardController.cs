/*
 * Villain card that redirects to itself any damage that a villain Relic other than itself would
 * take.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class OrbOfDeliriumCardController : CardController
    {
        //==============================================================
        // When a villain Relic would be dealt damage,
        // redirect that damage to this card instead.
        //==============================================================

        public OrbOfDeliriumCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The Target != base.Card check stops damage to this card from being redirected back
            // to itself when this card counts as a villain Relic.
            AddRedirectDamageTrigger((DealDamageAction dealDamage) => dealDamage.Target.IsRelic && dealDamage.Target.IsVillain 
                && dealDamage.Target != base.Card, () => this.Card, false);
        }
    }
}
