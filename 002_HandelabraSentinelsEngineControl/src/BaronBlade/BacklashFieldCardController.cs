using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBlade
{
	public class BacklashFieldCardController : CardController
	{
		public BacklashFieldCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}


        /// <summary>
        /// Retaliation comes from the character card and is aimed at whatever damaged him.
        /// </summary>
        public override void AddTriggers()
		{
            //Whenever Baron Blade is dealt damage, he deals that target 3 Lightning damage. 
            AddCounterDamageTrigger((DealDamageAction dd) => dd.Target == CharacterCard, () => CharacterCard, () => CharacterCard, true, 3, DamageType.Lightning);
		}
	}
}
