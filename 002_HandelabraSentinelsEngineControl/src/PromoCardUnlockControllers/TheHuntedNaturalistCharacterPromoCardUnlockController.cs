/*
 * Tracks, across games, which villains The Naturalist finished off in each of his forms, and
 * unlocks The Hunted Naturalist card once three forms each hold a different villain. On a
 * DestroyCardAction that The Naturalist caused and that removes the last villain, CheckForUnlock
 * stores a card property journal entry listing the villain identifier and then the active forms.
 * On a victorious game over it reads that entry and merges it into a persistent JSON object
 * mapping form names to villain identifiers. It then writes the object back and tests it with
 * DidDefeatThreeVillainsInThreeForms.
 */
using Boomlagoon.JSON;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class TheHuntedNaturalistCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        /// <summary>
        /// Persistent key for the JSON form-to-villains record that is kept between games.
        /// </summary>
        public const string TheNaturalistFormVictories = "TheNaturalistFormVictories";
        /// <summary>
        /// Card property journal key on The Naturalist's card that holds this game's
        /// villain-and-forms list.
        /// </summary>
        private const string FinalDamageDealtEntry = "FinalDamageDealtEntry";

        public TheHuntedNaturalistCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "TheNaturalist", "TheHuntedNaturalistCharacter")
        {
        }

        public override bool IsUnlockPossibleThisGame()
        {
            return IsInGame("TheNaturalist", "TheNaturalistCharacter");
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (action is DestroyCardAction)
            {
                DestroyCardAction destroy = action as DestroyCardAction;
                IEnumerable<string> activatedForms = GetActivatedForms();
                CardController naturalistController = FindCardController("TheNaturalistCharacter");

                bool doesDidKill = false;
                // Direct kill: the damage that caused the destruction came from The Naturalist's
                // card while at least one form was active.
                if (destroy.ActionSource != null && destroy.ActionSource is DealDamageAction)
                {
                    DealDamageAction damageAction = destroy.ActionSource as DealDamageAction;
                    if (damageAction.DamageSource.IsCard && damageAction.DamageSource.Card == naturalistController.Card && activatedForms.Count() > 0)
                    {
                        doesDidKill = true;
                    }
                }
                else if (destroy.CardSource != null && destroy.CardSource.Card != null && destroy.CardSource.Card.Identifier == "FixedPoint")
                {
                    // Kill through the FixedPoint card: credited when a journal damage entry from
                    // The Naturalist brought the destroyed card to 0 or fewer HP. This branch does
                    // not check forms.
                    DealDamageJournalEntry damageEntry = GameController.Game.Journal.DealDamageEntries().Where(
                        e => e.TargetCard == destroy.CardToDestroy.Card && e.TargetCardsHitPointsAfterDamage <= 0).FirstOrDefault();

                    if (damageEntry != null && damageEntry.SourceCard.Identifier == "TheNaturalistCharacter")
                    {
                        doesDidKill = true;
                    }
                }
                
                if (doesDidKill)
                {
                    string lastKilled = null;
                    // Outside villain team mode, a kill only counts when the lookup returns
                    // exactly one villain turn taker controller.
                    if (!GameController.Game.IsVillainTeamMode)
                    {
                        IEnumerable<TurnTakerController> villains = GameController.FindVillainTurnTakerControllers(false);
                        if (villains.Count() == 1)
                        {
                            TurnTakerController villain = villains.FirstOrDefault();
                            Card villainCharacter = villain.CharacterCard;
                            // For TheEnnead, the turn taker identifier is recorded only if the
                            // game is already over, and the destroyed card is not matched against
                            // a character card.
                            if (villain.TurnTaker.Identifier == "TheEnnead")
                            {
                                if (GameController.IsGameOver)
                                {
                                    lastKilled = villain.TurnTaker.Identifier;
                                }
                            }
                            else if (villainCharacter != null && destroy.CardToDestroy.Card == villainCharacter && (destroy.WasCardDestroyed || GameController.IsGameOver))
                            {
                                lastKilled = villainCharacter.PromoIdentifierOrIdentifier;
                            }

                        }
                    }
                    else if (GameController.FindTurnTakersWhere(tt => tt.IsVillainTeam && !tt.IsIncapacitatedOrOutOfGame).Count() == 0
                        && destroy.CardToDestroy.Card.IsVillainCharacterCard)
                    {
                        // Team mode: the destroyed card must be a villain character card and no
                        // villain team may remain active.
                        lastKilled = destroy.CardToDestroy.Card.PromoIdentifierOrIdentifier;
                    }
                    if (lastKilled != null)
                    {
                        // Element 0 is the villain identifier and the rest are the activated
                        // forms, and the victory branch below reads them back in that order.
                        List<string> damageEntries = new List<string>();
                        damageEntries.Add(lastKilled);
                        damageEntries.AddRange(activatedForms);
                        GameController.AddCardPropertyJournalEntry(naturalistController.Card, FinalDamageDealtEntry, damageEntries);
                    }

                }
            }
            if (IsGameOverVictory(action))
            {
                CardController naturalistController = FindCardController("TheNaturalistCharacter");
                // Null when no qualifying kill was recorded this game, so nothing is stored or
                // checked.
                IEnumerable<string> finalDamageDealtEntry = GameController.GetCardPropertyJournalEntryStringList(naturalistController.Card, FinalDamageDealtEntry);
                if (finalDamageDealtEntry != null)
                {
                    JSONObject formVictories = ReadFormVictories();
                    // Index 0 holds the villain identifier, and indexes 1 onward are the forms.
                    string lastFormAndVillain = finalDamageDealtEntry.ElementAt(0);
                    List<string> victoriesInForm = new List<string>();
                    for (int i = 1; i < finalDamageDealtEntry.Count(); i++)
                    {
                        victoriesInForm.Add(finalDamageDealtEntry.ElementAt(i));
                    }

                    UpdateFormVictories(formVictories, lastFormAndVillain, victoriesInForm);
                    // Saved before the check, so a win that does not unlock still adds to the
                    // record for later games.
                    WriteFormVictories(formVictories);
                    IsUnlocked = DidDefeatThreeVillainsInThreeForms(formVictories);
                }
            }
            return IsUnlocked;
        }

        /// <summary>
        /// True when some villain picks from the crocodile, gazelle and rhinoceros lists are
        /// pairwise distinct. For example, crocodile [A], gazelle [A, B], rhinoceros [C]
        /// gives A/B/C.
        /// </summary>
        private bool DidDefeatThreeVillainsInThreeForms(JSONObject formVictories)
        {
            // Need three forms with at least one unique for each.
            if (formVictories.Select(kv => kv.Key).Distinct().Count() >= 3)
            {
                KeyValuePair<string, JSONValue> crocodile = formVictories.Where(kv => kv.Key == "crocodile").First();
                KeyValuePair<string, JSONValue> gazelle = formVictories.Where(kv => kv.Key == "gazelle").First();
                KeyValuePair<string, JSONValue> rhinoceros = formVictories.Where(kv => kv.Key == "rhinoceros").First();
                if (crocodile.Value != null && crocodile.Value.Array != null && gazelle.Value != null
                    && gazelle.Value.Array != null && rhinoceros.Value != null && rhinoceros.Value.Array != null )
                {
                    // Own version of select.
                    foreach (JSONValue crocodileVillain in crocodile.Value.Array)
                    {
                        // Tries every crocodile, gazelle and rhinoceros combination and returns on
                        // the first with three different villain strings. An empty list in any
                        // form means no match.
                        foreach (JSONValue gazelleVillain in gazelle.Value.Array)
                        {
                            foreach (JSONValue rhinocerosVillain in rhinoceros.Value.Array)
                            {
                                if (!crocodileVillain.Str.Equals(gazelleVillain.Str) && !crocodileVillain.Str.Equals(rhinocerosVillain.Str) && !gazelleVillain.Str.Equals(rhinocerosVillain.Str))
                                    return true;
                            }
                        }
                    }
                }
            }
            return false;
        }


        private JSONObject ReadFormVictories()
        {
            // A missing stored value, or a Parse that returns null, gives a fresh empty object.
            string valueFacts = GetPersistentValueFromView<string>(TheNaturalistFormVictories);
            JSONObject formVictories = null;
            if (valueFacts != null)
            {
                formVictories = JSONObject.Parse(valueFacts);
            }
            if (formVictories == null)
            {
                formVictories = new JSONObject();
            }
            return formVictories;
        }

        /// <summary>
        /// Update the form information in persistent storage, if necessary.
        /// </summary>
        /// <param name="formVictories"></param>
        /// <param name="targetIdentifier"></param>
        /// <param name="forms"></param>
        private void UpdateFormVictories(JSONObject formVictories, string targetIdentifier, IEnumerable<string> forms)
        {
            // For each form, the trimmed name gets a new array if absent, and the villain is
            // appended only if not already listed, so repeat wins add no duplicates. For example,
            // forms ["{gazelle}"] and villain TheEnnead add "TheEnnead" under "gazelle".
            foreach (string form in forms)
            {
                string trimmedForm = TrimFormName(form);
                if (!formVictories.ContainsKey(trimmedForm))
                {
                    JSONArray identifiers = new JSONArray();
                    formVictories.Add(trimmedForm, new JSONValue(identifiers));
                }
                if (!formVictories[trimmedForm].Array.Select(j => j.Str).Contains(targetIdentifier))
                {
                    formVictories[trimmedForm].Array.Add(new JSONValue(targetIdentifier));
                }
            }
        }

        private string TrimFormName(string form)
        {
            // Removes every curly brace, so "{rhinoceros}" becomes "rhinoceros", matching the keys
            // DidDefeatThreeVillainsInThreeForms looks up.
            return form.Replace("{","").Replace("}","");
        }

        /// <summary>
        /// Save the form victories back into persistent storage for next game.
        /// </summary>
        /// <param name="formVictories"></param>
        private void WriteFormVictories(JSONObject formVictories)
        {
            // Stores the JSON text under the same key that ReadFormVictories loads.
            SetPersistentValueInView(TheNaturalistFormVictories, formVictories.ToString());
        }

        private IEnumerable<string> GetActivatedForms()
        {
            // Casts The Naturalist's card controller to TheNaturalistCharacterCardController to
            // read its active forms.
            return (FindCardController("TheNaturalistCharacter") as TheNaturalist.TheNaturalistCharacterCardController).GetActivatedForms();
        }
    }
}
