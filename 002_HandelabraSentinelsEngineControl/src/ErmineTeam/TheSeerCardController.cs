using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.ErmineTeam
{
    public class TheSeerCardController : CardController
    {
        public TheSeerCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP();
        }

        public override void AddTriggers()
        {
            // At the end of your turn, deal 2 infernal damage to the hero target with the highest HP.
            AddEndOfTurnTrigger(tt => tt == TurnTaker,
                (p) => DealDamageToHighestHP(Card, 1, c => c.IsHero, 2, DamageType.Infernal), TriggerType.DealDamage);

            // While Fanatic is in the game, heroes are immune to damage dealt by hero targets.
            AddImmuneToDamageTrigger(dd => IsHeroActiveInThisGame("FanaticCharacter") && dd.DamageSource.IsTarget && dd.DamageSource.IsHero && dd.Target.IsHero);
        }
    }
}
