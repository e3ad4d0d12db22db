/*
 * Runs two villain character cards for Omnitron, and each registers a different set of triggers
 * depending on which side of the card is face up. The first class flips at the start of its turn.
 * At end of turn it plays a drone or Component from the trash on the front side, or the top
 * villain card when flipped, and in advanced games it changes damage for device cards. In
 * challenge mode it also keeps a damage total and a flag as card properties. Both are reset at the
 * start of each of its turns, and the total is drained in steps of 7, each step destroying a
 * villain Component if one is in play. The cosmic class flips according to whether Components are
 * in play; while flipped it damages the highest-HP hero targets at end of turn and plays a card
 * whenever a drone enters play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;


namespace Handelabra.Sentinels.Engine.Controller.Omnitron
{
    public class OmnitronCharacterCardController : VillainCharacterCardController
    {
        public OmnitronCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // These strings are the keys under which the challenge counter and flag are stored as
            // card properties, and every Get and Set call below must use the same key.
            DamageTakenThisRound = "DamageTakenThisRound";
            DestroyedComponentThisRound = "DestroyedComponentThisRound";
        }

        #region challenge mode
        //Start of Turn: Reset Damage taken counter
        private string DamageTakenThisRound;
        /// <summary>
        /// Card property key for a flag that is set once the challenge counter has destroyed a
        /// Component. It only changes the wording of later destruction messages and is cleared at
        /// the start of Omnitron's turn.
        /// </summary>
        private string DestroyedComponentThisRound;

        public override void AddTriggers()
        {
            // Challenge triggers are added only when the turn taker is in challenge mode: a
            // start-of-turn reset, and a counter that runs after any damage actually dealt to the
            // character card.
            if (TurnTaker.IsChallenge)
            {
                this.AddStartOfTurnTrigger((tt) => tt == TurnTaker, ResetCounterResponse, TriggerType.Other);
                //If Omnitron is dealt a total of 7+ damage this round, destroy 1 Component. (If the damage number is much higher, each extra 7 can destroy one Component.)
                this.AddTrigger((DealDamageAction dd) => dd.DidDealDamage && dd.Target == this.CharacterCard, IncrementDamageAndDestroyIfSevenOmnitronResponse, new TriggerType[] { TriggerType.Hidden, TriggerType.DestroyCard}, TriggerTiming.After);
            }
            // Base triggers are added in every mode, after any challenge triggers.
            base.AddTriggers();
        }
        #endregion

        #region adv sidetriggers
        /// <summary>
        /// The triggers added depend on Card.IsFlipped at the moment this runs, so the front and
        /// flipped sides register different end-of-turn and advanced-mode triggers; only the
        /// start-of-turn flip is shared by both sides.
        /// </summary>
        public override void AddSideTriggers()
        {
            //At the start of each target's turn, if this card is in play, flip it.
            SideTriggers.Add((AddStartOfTurnTrigger((tt) => tt == TurnTaker, StartOfTurnResponse, TriggerType.FlipCard)));

            if (!this.Card.IsFlipped)
            {
                SideTriggers.Add(AddEndOfTurnTrigger((tt) => tt == TurnTaker, EndOfTurnResponse, TriggerType.PlayCard));
                // In advanced games the front side adds 1 to damage whose source is a device card,
                // while the flipped side instead reduces damage by 1 for device cards.
                if(GameController.Game.IsAdvanced)
                    SideTriggers.Add(AddIncreaseDamageTrigger((dealDamage) => dealDamage.DamageSource.IsCard && dealDamage.DamageSource.Card.IsDevice, 1));
            }
            else
            {
                SideTriggers.Add(AddEndOfTurnTrigger((tt) => tt == TurnTaker, FlippedEndOfTurnResponse, TriggerType.PlayCard));
                if(GameController.Game.IsAdvanced)
                    SideTriggers.Add(AddReduceDamageTrigger((c) => c.IsDevice, 1));
            }

        }

        /// <summary>
        /// Front-side end of turn: if the trash holds any drone or Component, it announces this and
        /// revives one matching card; otherwise it only posts a low-priority message so the player
        /// sees why nothing was played.
        /// </summary>
        private IEnumerator EndOfTurnResponse(PhaseChangeAction phaseChange)
        {
            if (TurnTaker.Trash.Cards.Any(c => c.IsDrone || c.IsComponent))
            {
                IEnumerator selectMessageCoroutine = GameController.SendMessageAction("Omnitron is self-aware, and plays a drone or component from its trash.", Priority.Medium, GetCardSource());
                // Every engine call here is a coroutine. Under Unity it is yielded so the engine
                // drives it; otherwise ExhaustCoroutine runs it to completion before the next
                // step, which keeps the message ahead of the revive.
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(selectMessageCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(selectMessageCoroutine);
                }
                Log.Debug("Omnitron is self-aware, and plays a drone or component from its trash.");

                // Uses the same drone-or-Component test as the check above, so at least one
                // candidate is known to be in the trash.
                IEnumerator selectCoroutine = ReviveCardFromTrash((c) => c.IsDrone || c.IsComponent);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(selectCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(selectCoroutine);
                }
                yield break;
            }
            else
            {
                IEnumerator selectMessageCoroutine = GameController.SendMessageAction("Omnitron has no drone or component cards in his trash to play.", Priority.Low, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(selectMessageCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(selectMessageCoroutine);
                }
                yield break;
            }

        }

        /// <summary>
        /// Flipped-side end of turn: after the message, it plays the top card of the villain deck
        /// through the shared helper and passes the phase change on.
        /// </summary>
        private IEnumerator FlippedEndOfTurnResponse(PhaseChangeAction phaseChange)
        {
            IEnumerator selectMessageCoroutine = GameController.SendMessageAction("Omnitron is rampaging and will play another card from its deck.", Priority.Medium, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectMessageCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(selectMessageCoroutine);
            }
            Log.Debug("Omnitron is rampaging and will play another card from its deck.");

            IEnumerator playCoroutine = PlayTheTopCardOfTheVillainDeckResponse(phaseChange);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(playCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(playCoroutine);
            }
        }

        /// <summary>
        /// The journal check stops this trigger from flipping the card a second time in a turn
        /// where a flip is already recorded, which would undo that earlier flip.
        /// </summary>
        private IEnumerator StartOfTurnResponse(PhaseChangeAction phaseChange)
        {
            //if it has not been flipped yet this turn
            if (!GameController.Game.Journal.WasCardFlippedThisTurn(this.Card))
            {
                IEnumerator flipcardE = FlipCard(this);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(flipcardE);
                }
                else
                {
                    GameController.ExhaustCoroutine(flipcardE);
                }
            }
        }
        #endregion

        #region challenge responses
        /// <summary>
        /// Runs at the start of Omnitron's turn in challenge mode, so both the damage total and the
        /// destroyed flag cover one round of play.
        /// </summary>
        private IEnumerator ResetCounterResponse(PhaseChangeAction p)
        {
            this.SetCardProperty(DamageTakenThisRound, 0);
            this.SetCardProperty(DestroyedComponentThisRound, false);
            yield break;
        }
        //If Omnitron is dealt a total of 7+ damage this round, destroy 1 Component and increment the counter
        private IEnumerator IncrementDamageAndDestroyIfSevenOmnitronResponse(DealDamageAction dealDamage)
        {
            //Get the value of the counter, or initialize it if none is present
            int? cardCounter = GetCardPropertyJournalEntryInteger(DamageTakenThisRound);
            if (cardCounter != null)
            {
                cardCounter += dealDamage.Amount;
                // Example: a counter of 5 plus a 10-damage hit gives 15, so the message says 2
                // Components. The loop destroys one and leaves 8, then destroys another and leaves
                // 1, and 1 is stored as the carry-over.
                if (cardCounter >= 7)
                {
                    //Divide the current damage taken counter by 7, and round down (will be the number of cards destroyed)
                    int cardsDestroyedNum = cardCounter.Value / 7;
                    // The clause about the last Component destroyed appears only when the flag is
                    // already true, because the counter then holds only what was left after an
                    // earlier destruction this round.
                    string message = $"Omnitron has been dealt {cardCounter} damage " + ((GetCardPropertyJournalEntryBoolean(DestroyedComponentThisRound) == true) ? "since the last Component destroyed " : "") + $"this round. Destroying {cardsDestroyedNum} {cardsDestroyedNum.ToString_SingularOrPlural("Component", "Components")}.";
                    // The message is sent only while at least one villain Component is in play,
                    // since otherwise the loop destroys nothing.
                    if (FindCardsWhere(c => c.IsVillain && c.IsComponent && c.IsInPlay).Count() > 0)
                    {
                        IEnumerator messageE = GameController.SendMessageAction(message, Priority.Medium, GetCardSource());
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(messageE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(messageE);
                        }
                        Log.Debug(message);
                    }
                    //decrease the counter by 7 after destroying the component
                    do
                    {
                        // Availability is checked again on every pass. Once no villain Component
                        // remains, each pass still subtracts 7 but destroys nothing, so excess
                        // damage is dropped rather than carried over.
                        if (FindCardsWhere(c => c.IsVillain && c.IsComponent && c.IsInPlay).Count() > 0)
                        {
                            // DecisionMaker chooses which villain Component is destroyed.
                            IEnumerator destroyE = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((c) => c.IsComponent && c.IsVillain, "component"), false);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(destroyE);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(destroyE);
                            }
                        }
                        cardCounter -= 7;
                    }
                    //Repeat the destroy effect while 7 or more damage remains on the counter
                    while (cardCounter >= 7);
                    // Set after the loop, so any later message this round reports damage counted
                    // since this destruction.
                    SetCardProperty(DestroyedComponentThisRound, true);
                }
                // Stores the remainder below 7 after destruction, or the new total unchanged when
                // it stayed under 7.
                SetCardProperty(DamageTakenThisRound, cardCounter.Value);
            }
            else
                SetCardProperty(DamageTakenThisRound, dealDamage.Amount);
            yield break;
        }
        #endregion
    }
/*===============================Cosmic Omnitron=================================*/
    public class CosmicOmnitronCharacterCardController : VillainCharacterCardController
    {
        #region setup
        public CosmicOmnitronCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Shows the H - 2 hero targets with the highest HP, but only while the card is
            // flipped, matching the targets of the flipped end-of-turn damage.
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, H - 2).Condition = () => Card.IsFlipped;
        }
        #endregion //setup 

        #region adv sidetriggers
        public override void AddSideTriggers()
        {
            // Flipped side: at start of turn it flips back if any Component is in play, plays the
            // top villain card whenever a drone enters play, deals damage at end of turn, and in
            // advanced games adds 1 to damage from device cards.
            if (Card.IsFlipped)
            {
                SideTriggers.Add(this.AddStartOfTurnTrigger((tt) => tt == TurnTaker, this.FlippedStartOfTurnResponse, TriggerType.FlipCard));
                AddSideTriggers(this.AddTargetEntersPlayTrigger((c) => c.IsDrone, FlippedPlayDroneResponse, TriggerType.PlayCard, TriggerTiming.After, true));
                SideTriggers.Add(this.AddEndOfTurnTrigger((tt) => tt == TurnTaker, this.FlippedEndOfTurnResponse, TriggerType.DealDamage));
                if (GameController.Game.IsAdvanced)
                    SideTriggers.Add(AddIncreaseDamageTrigger((dealDamage) => dealDamage.DamageSource.IsCard && dealDamage.DamageSource.Card.IsDevice, 1));
            }
            else
            {   
                // Front side: at start of turn it flips if no Component is in play, plays the top
                // villain card at end of turn, and in advanced games reduces damage by 1 for
                // device cards.
                SideTriggers.Add(this.AddStartOfTurnTrigger((tt) => tt == TurnTaker, this.StartOfTurnResponse, TriggerType.FlipCard));
                SideTriggers.Add(this.AddEndOfTurnTrigger((tt) => tt == TurnTaker, this.PlayTheTopCardOfTheVillainDeckResponse, TriggerType.PlayCard));

                if (GameController.Game.IsAdvanced)
                    SideTriggers.Add(AddReduceDamageTrigger((c) => c.IsDevice, 1));
            }
            // Added on both sides, after the side-specific triggers.
            AddDefeatedIfDestroyedTriggers();
        }
        #endregion

        /// <summary>
        /// Playing the character card itself does nothing; all of its behaviour comes from the
        /// triggers.
        /// </summary>
        public override IEnumerator Play()
        {
            yield break;
        }

        #region responses
        private IEnumerator FlippedAdvancedDealDamageResponse(DealDamageAction dealDamage)
        {
            IEnumerator increaseE = IncreaseDamage(dealDamage, 1);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(increaseE);
            }
            else
            {
                GameController.ExhaustCoroutine(increaseE);
            }
            yield break;
        }

        /// <summary>
        /// Works in two steps: first it collects the H - 2 hero targets with the highest HP into
        /// highest, then the character card deals H - 1 energy damage to each card in that list.
        /// Example: with H = 4, the two highest-HP hero targets each take 3 energy damage.
        /// </summary>
        private IEnumerator FlippedEndOfTurnResponse(PhaseChangeAction phaseChange)
        {
            List<Card> highest = new List<Card>();
            // Describes the pending damage (the character card as source, no target yet, H - 1
            // energy) and is handed to the highest-HP search together with the list that the
            // search fills.
            DealDamageAction highestHP = new DealDamageAction(GameController, new DamageSource(GameController, CharacterCard), null, Game.H - 1, DamageType.Energy);

            //set the selected hero targets to highest hp
            IEnumerator findHighestE = GameController.FindTargetsWithHighestHitPoints(1, Game.H - 2, (Card card) => card.IsHero, highest, highestHP, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(findHighestE);
            }
            else
            {
                GameController.ExhaustCoroutine(findHighestE);
            }

            //deal damage to targets with highest hp
            IEnumerator dealDamageE = DealDamage(CharacterCard, (Card card) => highest.Contains(card), Game.H - 1, DamageType.Energy);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamageE);
            }
            yield break;
        }

        /// <summary>
        /// Runs after any drone enters play while the card is flipped; the helper gets null because
        /// no phase change drives this play.
        /// </summary>
        private IEnumerator FlippedPlayDroneResponse(Card c)
        {
            IEnumerator select = PlayTheTopCardOfTheVillainDeckResponse(null);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(select);
            }
            else
            {
                this.GameController.ExhaustCoroutine(select);
            }
            yield break;
        }

        /// <summary>
        /// The flipped side flips back when any Component of any owner is in play, and the front
        /// side's start-of-turn check below is the exact opposite, so the card's side follows
        /// whether Components are present.
        /// </summary>
        private IEnumerator FlippedStartOfTurnResponse(PhaseChangeAction phaseChange)
        {
            //flip back when component cards are in play
            if (GameController.FindCardsWhere((Card c) => c.IsComponent && c.IsInPlay, true).Count() > 0)
            {
                IEnumerator flipCardE = FlipCard(this);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(flipCardE);
                }
                else
                {
                    GameController.ExhaustCoroutine(flipCardE);
                }
            }
            yield break;
        }

        /// <summary>
        /// Example: if no Component is in play at the start of Omnitron's turn, the front side
        /// flips; at a later turn start where a Component is in play, the flipped side flips back.
        /// </summary>
        private IEnumerator StartOfTurnResponse(PhaseChangeAction phaseChange)
        {
            if (GameController.FindCardsWhere((Card c) => c.IsComponent && c.IsInPlay, true).Count() == 0)
            {
                IEnumerator flipCardE = FlipCard(this);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(flipCardE);
                }
                else
                {
                    GameController.ExhaustCoroutine(flipCardE);
                }
            }
            yield break;
        }
        #endregion
    }
}
