using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.IronLegacy
{
    public class VigilanceCardController : Handelabra.Sentinels.Engine.Controller.CardController
    {
        /// <summary>
        /// This is the same key as the literal strings used below; all of them must be changed
        /// together.
        /// </summary>
        private const string DamageDealtThisTurn = "IronLegacyDealtDamage";

        public VigilanceCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowIfElseSpecialString(() => base.HasBeenSetToTrueThisTurn("IronLegacyDealtDamage", null), () => base.Card.Title + " can no longer take effect this turn.", () => base.Card.Title + " has not yet taken effect this turn.", null).Condition = (()=>base.Card.IsInPlayAndHasGameText);
        }

        public override void AddTriggers()
        {
            // The trigger fires only when a hero card is played, not when it is put into play, and
            // only while this turn's flag is still unset.
            this.AddTrigger<CardEntersPlayAction>((CardEntersPlayAction p) => !base.HasBeenSetToTrueThisTurn("IronLegacyDealtDamage", null) && p.CardEnteringPlay.IsHero && !p.IsPutIntoPlay, new Func<CardEntersPlayAction, IEnumerator>(this.DealDamageToHeroCharacterResponse), TriggerType.DealDamage, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
        }

        private IEnumerator DealDamageToHeroCharacterResponse(CardEntersPlayAction p)
        {
            /*According to the official Iron Legacy FAQ (http://www.boardgamegeek.com/thread/855404/vigilance-question), the properties seen here are true
             * "It can only trigger when a hero enters play that was not placed directly into play by another card ability."
             * "It always affects the first hero to play during the target’s turn, even if another hero somehow entered play before them during the target’s turn."*/
            this.SetCardPropertyToTrueIfRealAction("IronLegacyDealtDamage", null);
            List<Card> storedCharacter = new List<Card>();
            // Picks one character card of the played card's owner to take 2 projectile damage from
            // the villain character. This matters for owners who have several characters.
            var findCharacter = this.FindCharacterCardToTakeDamage(p.CardEnteringPlay.Owner, storedCharacter, this.CharacterCard, 2, DamageType.Projectile);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(findCharacter);
            }
            else
            {
                base.GameController.ExhaustCoroutine(findCharacter);
                yield return null;
            }
            var characterToDamage = storedCharacter.FirstOrDefault<Card>();
            // If no character card is found, for example because all of them are incapacitated, no
            // damage is dealt.
            if (characterToDamage != null)
            {
                var dealDamage = this.DealDamage(this.CharacterCard, characterToDamage, 2, DamageType.Projectile);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(dealDamage);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(dealDamage);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
