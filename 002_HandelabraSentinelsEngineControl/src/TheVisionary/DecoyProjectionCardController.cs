/*
 * Redirects damage aimed at the owning hero's character card onto this card while it stays in
 * play. The trigger registered at setup does all the work, and playing the card runs no effect of
 * its own.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
    public class DecoyProjectionCardController : CardController
    {
        //=====================================================
        // Redirect damage dealt to Obscura to this card.
        //=====================================================

        public DecoyProjectionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The check compares the damage target with CharacterCard only, so damage dealt to the
            // hero's other cards is not redirected.
            AddRedirectDamageTrigger((DealDamageAction dealDamage) => dealDamage.Target == base.CharacterCard, () => base.Card, false);
        }

        public override IEnumerator Play()
        {
            yield return null;
        }
    }
}
