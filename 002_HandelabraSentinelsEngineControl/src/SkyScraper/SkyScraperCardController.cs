/*
 * Holds the shared base controller, which gives SkyScraper cards lookups for the tiny, normal and
 * huge character forms, and one card that reacts when the hero switches between those forms. Each
 * form property calls FindCard by identifier on every read instead of caching the result.
 */
using System.Runtime;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
    public class ProportionistCardController : SkyScraperCardController
    {
        public ProportionistCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Sonic damage from the current character card gets +1, so 2 sonic becomes 3.
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard (CharacterCard) && dd.DamageType == DamageType.Sonic, 1);
            // After a switch that grows the hero (tiny to normal, or any form other than huge to
            // huge), the character card deals 1 melee to non-hero targets. && binds tighter than
            // ||, so the two pairs are separate cases.
            this.AddTrigger<SwitchCardsAction>((SwitchCardsAction s) => s.FirstCard == TinyCharacterCard && s.SecondCard == NormalCharacterCard || s.FirstCard != HugeCharacterCard && s.SecondCard == HugeCharacterCard, (SwitchCardsAction s) => DealDamage(CharacterCard, (Card c) => !c.IsHero, 1, DamageType.Melee), TriggerType.DealDamage, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null);
            // The shrinking case, huge to normal or any form other than tiny to tiny, draws a card
            // instead.
            this.AddTrigger<SwitchCardsAction>((SwitchCardsAction s) => s.FirstCard == HugeCharacterCard && s.SecondCard == NormalCharacterCard || s.FirstCard != TinyCharacterCard && s.SecondCard == TinyCharacterCard, (SwitchCardsAction s) => DrawCard(HeroTurnTaker), TriggerType.DrawCard, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null);
        }
    }
    public class SkyScraperCardController : CardController
    {
        public SkyScraperCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public Card HugeCharacterCard
        {
            get
            {
                // Looked up by identifier on every read; the tiny and normal properties below work
                // the same way.
                return TurnTaker.FindCard("SkyScraperHugeCharacter", true);
            }
        }

        public Card TinyCharacterCard
        {
            get
            {
                return TurnTaker.FindCard("SkyScraperTinyCharacter", true);
            }
        }

        public Card NormalCharacterCard
        {
            get
            {
                return TurnTaker.FindCard("SkyScraperNormalCharacter", true);
            }
        }
    }
}
