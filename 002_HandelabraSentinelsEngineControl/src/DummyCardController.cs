/*
 * A card controller with no triggers, whose play and damage response each yield one null step and
 * change nothing, for cards that need a controller but no behavior.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class DummyCardController : CardController
    {
        public DummyCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
        }

        #region Basic Actions
        public override IEnumerator Play()
        {
            yield return null;
        }

        /// <summary>
        /// Declared without override, so it is a plain public method.
        /// </summary>
        public IEnumerator Response(DealDamageAction dealDamage)
        {
            yield return null;
        }
        #endregion Basic Actions
    }
}
