/*
 * Guise ongoing card that makes all damage whose source is Guise's character card irreducible and
 * not redirectable.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Guise
{
	public class XtremeCardController : GuiseOngoingCardController
	{
		public XtremeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		#region overrides

		public override void AddTriggers()
		{
			//{Guise}'s damage cannot be redirected or reduced.
			base.AddMakeDamageIrreducibleTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(base.CharacterCard));
			base.AddMakeDamageNotRedirectableTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(base.CharacterCard));

			base.AddTriggers();
		}

		#endregion overrides
	}
}
