/*
 * At the start of each turn of a hero who is not incapacitated or out of the game, that hero can
 * have Spite deal one of their character cards H - 1 melee damage. If the damage lands, this card
 * moves under Safe House. If something stops Spite from dealing damage, a message is sent instead.
 * A hero with one character card is offered the damage directly as optional. A hero with several
 * character cards first answers a yes/no question and then picks which character takes the hit.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
	public class LostChildCardController : VictimCardController
	{
		public LostChildCardController (Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, false)
		{
		}

        public override void AddTriggers()
		{
            base.AddTriggers();
            // base.AddTriggers runs first so the triggers set up by VictimCardController stay in
            // place. The extra criteria reads the hero from the phase being entered, so an
            // incapacitated or out-of-game hero gets no offer.
            base.AddStartOfTurnTrigger((TurnTaker tt) => tt.IsHero, DealDamageToSaveVictimResponse, new TriggerType[] { TriggerType.DealDamage, TriggerType.MoveCard }, (PhaseChangeAction p) => !p.ToPhase.TurnTaker.ToHero().IsIncapacitatedOrOutOfGame);
		}

        private IEnumerator DealDamageToSaveVictimResponse(PhaseChangeAction phaseChange)
        {
            // A non-null card source means a card is stopping Spite from dealing damage. Its title
            // is named in the message and nothing moves. A null result means damage is possible.
            CardSource cardsource = GameController.CanDealDamage(CharacterCard, true, GetCardSource());
            if(cardsource != null)
            {
                //If damage cannot be dealt, inform the players that Lost Child cannot move
                IEnumerator sendMessageRoutine = SendMessage($"{cardsource.Card.Title} prevents Spite from dealing damage, so Lost Child cannot move under the Safe House.", Priority.Low, new Card[] { cardsource.Card }, showCardSource: false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(sendMessageRoutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(sendMessageRoutine);
                    yield return null;
                }
            }
            else
            {
                // The turn taker of the phase being entered is the hero whose turn is starting.
                TurnTaker hero = phaseChange.ToPhase.TurnTaker;
                //Ask which target the hero will deal damage to
                if (hero.IsHero)
                {
                    HeroTurnTakerController httc = GameController.FindHeroTurnTakerController(hero.ToHero());
                    List<DealDamageAction> storedResults = new List<DealDamageAction>();
                    Card targetCharacter = null;
                    // With several character cards the damage itself is not optional, so the
                    // yes/no question is the only way to decline. With one character card the
                    // choice comes from the optional DealDamage below.
                    if (httc.HasMultipleCharacterCards)
                    {
                        // This action is built only to describe the pending damage in the yes/no
                        // prompt. Its target is null because no character has been picked yet. The
                        // amount is H - 1, so with H = 4 it is 3 melee.
                        DealDamageAction dd = new DealDamageAction(GameController, new DamageSource(GameController, CharacterCard), null, H-1, DamageType.Melee);
                        //Ask if the player wants to use Lost Child
                        List<YesNoDecision> yesnoResults = new List<YesNoDecision>();
                        IEnumerator yesnoRoutine = MakeYesNoDecision(httc, SelectionType.DealDamage, false, storedResults: yesnoResults, action: dd, associatedCards: new Card[] { Card });
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(yesnoRoutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(yesnoRoutine);
                            yield return null;
                        }
                        //consult the user's answer
                        if (DidPlayerAnswerYes(yesnoResults))
                        {
                            //Ask player to select which hero target they will use Lost Child to deal damage to
                            List<Card> storedCharacter = new List<Card>();
                            // The player picks one of their own character cards to take the
                            // damage. If nothing is stored, FirstOrDefault leaves targetCharacter
                            // null and no damage is dealt.
                            IEnumerator routine = FindCharacterCardToTakeDamage(httc.TurnTaker, storedCharacter, CharacterCard, H - 1, DamageType.Melee);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(routine);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(routine);
                                yield return null;
                            }
                            targetCharacter = storedCharacter.FirstOrDefault();
                        }
                    }
                    else
                    {
                        // A hero with one character card always targets that card. Declining is
                        // handled by the optional flag on the damage.
                        targetCharacter = httc.CharacterCard;
                    }
                    //deal damage to target
                    if (targetCharacter != null)
                    {
                        //This will add a temporary trigger so that if Lost Child deals the target damage, Lost Child will move under Safe House.
                        ITrigger temp = AddTrigger((DealDamageAction dd) => dd.Target == targetCharacter && dd.CardSource.Card == Card && dd.DidDealDamage, (DealDamageAction dd) => PutThisCardUnderSafeHouse(), TriggerType.MoveCard, TriggerTiming.After);

                        //optional if hero uses a single character card.
                        bool isOptional = !httc.HasMultipleCharacterCards;
                        // The temporary trigger just added fires only when three things hold: the
                        // target matches, the damage comes from this card's source, and damage was
                        // actually dealt. So a declined, prevented or redirected hit leaves this
                        // card in play. RemoveTrigger runs after the damage in every case, so the
                        // trigger cannot fire on a later hit.
                        IEnumerator routine = DealDamage(CharacterCard, targetCharacter, H - 1, DamageType.Melee, optional: isOptional, storedResults: storedResults);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(routine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(routine);
                            yield return null;
                        }
                        //Remove trigger should option be declined, or if Spite prevents damage.
                        RemoveTrigger(temp, false);

                    }
                }
            }
        }
	}
}
