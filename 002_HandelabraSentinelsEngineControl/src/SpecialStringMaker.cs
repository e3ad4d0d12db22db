/*
 * Builds the status lines shown for one card controller, each computed lazily from the current
 * game state. Every public Show method wraps a text-producing delegate in a SpecialString through
 * AddSpecialString, stores it in the shared list, and returns it so the caller can still attach a
 * Condition. The private helpers do the counting, grouping and wording, reading cards through the
 * controller's GameController and damage history through the game Journal. Nothing is computed at
 * registration: each delegate runs again whenever the string is read, so counts, hit points and
 * damage totals follow the game as it changes. GetSpecialStrings is the read side. It drops
 * strings whose Condition is false and hides most strings while the owning character is
 * incapacitated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// Collects the special strings registered for one card controller. The code here only ever
    /// adds entries to the list and never removes them.
    /// </summary>
    public class SpecialStringMaker
    {
        /// <summary>
        /// Supplies the game state and the CardSource for every string. GetSpecialStrings tolerates
        /// a null controller, but every Show delegate dereferences it when it runs.
        /// </summary>
        private CardController _cardController;
        /// <summary>
        /// Keeps strings in registration order. GetSpecialStrings filters this list without
        /// reordering it.
        /// </summary>
        private List<SpecialString> _specialStrings;

        /// <summary>
        /// Resolved through the controller on every access, so damage queries always read the
        /// Journal of the game the controller currently holds.
        /// </summary>
        private Journal Journal => _cardController.GameController.Game.Journal;

        public SpecialStringMaker(CardController cardController)
        {
            _cardController = cardController;
            _specialStrings = new List<SpecialString>();
        }

        /// <summary>
        /// Stores nothing and returns null when output is null. Callers that set Condition on the
        /// result therefore need a non-null delegate. relatedCards is passed through unchanged and
        /// may be null.
        /// </summary>
        private SpecialString AddSpecialString(Func<string> output, Func<bool> showInEffectsList, Func<IEnumerable<Card>> relatedCards = null)
        {
            if (output != null)
            {
                // Each string gets its own CardSource built from this controller, which ties the
                // text to this card.
                SpecialString ss = new SpecialString(output, new CardSource(_cardController), showInEffectsList, relatedCards);
                _specialStrings.Add(ss);
                return ss;
            }

            return null;
        }

        /// <summary>
        /// The incapacitation check runs once, when this method is called, but the Where is lazy.
        /// Condition delegates therefore run only when the caller enumerates the result, and again
        /// on each further enumeration.
        /// </summary>
        public IEnumerable<SpecialString> GetSpecialStrings()
        {
            bool incapacitated = false;
            if (_cardController != null && _cardController.Card != null)
            {
                Card card = _cardController.Card;
                // Only hero character cards, and villain character cards on a villain team, hide
                // their strings while incapacitated or out of game. Any other card that is out of
                // game keeps all its strings.
                incapacitated = card.IsIncapacitatedOrOutOfGame && (card.IsHeroCharacterCard || (card.IsVillainCharacterCard && card.IsVillainTeam));
            }
            // A string survives only if its Condition is true and, while incapacitated, it is also
            // flagged ShowWhileIncapacitated.
            return _specialStrings.Where((SpecialString ss) => (!incapacitated || ss.ShowWhileIncapacitated) && ss.Condition());
        }


        /// <summary>
        /// Counts matching cards anywhere the GameController can find them, with no location
        /// filter. The count drives both the verb and the noun form, so a count of 1 and a count of
        /// 3 produce different wording.
        /// </summary>
        public SpecialString ShowNumberOfCards(LinqCardCriteria cardCriteria, Func<bool> showInEffectsList = null)
        {
            Func<string> func = delegate
            {
                int count = _cardController.GameController.FindCardsWhere((Card c) => cardCriteria.Criteria(c)).Count();
                return "There " + count.ToString_IsOrAre() + " " + count.ToString_NumberOrNo() + " " + cardCriteria.GetDescription(count) + ".";
            };
            return AddSpecialString(func, showInEffectsList);
        }


        /// <summary>
        /// Same as ShowNumberOfCards, but a card must also sit in a location that reports IsInGame
        /// before it is counted.
        /// </summary>
        public SpecialString ShowNumberOfCardsInGame(LinqCardCriteria cardCriteria, Func<bool> showInEffectsList = null)
        {
            Func<string> func = delegate
            {
                int count = _cardController.GameController.FindCardsWhere((Card c) => c.Location.IsInGame && cardCriteria.Criteria(c)).Count();
                return "There " + count.ToString_IsOrAre() + " " + count.ToString_NumberOrNo() + " " + cardCriteria.GetDescription(count) + " in the game.";
            };
            return AddSpecialString(func, showInEffectsList);
        }

        /// <summary>
        /// Produces one "&lt;location&gt; has &lt;n&gt; &lt;cards&gt;" clause with no trailing
        /// period, so it can be joined by ShowNumberOfCardsAtLocations. Only cards whose Location
        /// is exactly this location are counted.
        /// </summary>
        private string StringForNumberOfCardsAtLocation(Location location, LinqCardCriteria cardCriteria, bool capitalize)
        {
            int count = _cardController.GameController.FindCardsWhere((Card c) => c.Location == location && cardCriteria.Criteria(c)).Count();
            // GetDescription can come back null, for example for a criteria built without a
            // description. The generic word "cards" then stands in.
            string cardsDescription = cardCriteria.GetDescription(count) ?? "cards";
            // Only the generic fallback is singularised. With count 1 and no description the
            // clause reads "... has <one> card". A description returned by the criteria is used
            // exactly as given.
            if (count == 1 && cardsDescription == "cards")
            {
                cardsDescription = "card";
            }
            // capitalize is true only for a clause that opens a sentence.
            string locationName = capitalize ? location.GetFriendlyName().Capitalize() : location.GetFriendlyName();
            return (locationName + " has " + count.ToString_NumberOrNo() + " " + cardsDescription).TrimExtraSpaces();
        }

        /// <summary>
        /// Lists the titles of every card matching cardCriteria, anywhere. where is an optional
        /// phrase such as "in play" or "next to X" placed after the description.
        /// consolodateDuplicates merges repeated titles into a single entry with a count.
        /// </summary>
        private string StringForListOfCards(LinqCardCriteria cardCriteria, string where = null, bool consolodateDuplicates = true)
        {
            IEnumerable<Card> cards = _cardController.GameController.FindCardsWhere((Card c) => cardCriteria.Criteria(c));
            int count = cards.Count();
            // A null where stays null, and C# string concatenation treats null as empty, so no
            // suffix appears later.
            if (where != null)
            {
                where = " " + where;
            }
            // With no matches, the method returns a "There ..." sentence built from the plural,
            // in-play-filtered count instead of an empty list.
            if (count == 0)
            {
                int inPlayCount = _cardController.GameController.FindCardsWhere((Card c) => c.IsInPlay && cardCriteria.Criteria(c)).Count();
                return "There " + inPlayCount.ToString_NumberOfCards(cardCriteria.GetDescription(true, false), cardCriteria.UseCardsSuffix) + where + ".";
            }
            List<string> entries = new List<string>();
            IEnumerable<string> titles = from c in cards
                                         select c.Title;
            // Example: titles A, A, B give the entries "A (x2)" and "B". With consolidation off,
            // the same cards give "A, A, B".
            if (consolodateDuplicates)
            {
                foreach (string distinctTitle in titles.Distinct())
                {
                    // Rescans all titles once for each distinct title to count its copies.
                    int copies = (from s in titles
                                  where s == distinctTitle
                                  select s).Count();
                    string item = distinctTitle;
                    if (copies > 1)
                    {
                        item += $" (x{copies})";
                    }
                    entries.Add(item);
                }
            }
            else
            {
                entries = titles.ToList();
            }
            // Sentence shape is "<Plural description><where>: <entries>." The description is
            // always taken in its plural form, even when only one title is listed.
            return cardCriteria.GetDescription(plural: true).Capitalize() + where + ": " + entries.ToCommaList() + ".";
        }

        /// <summary>
        /// Returns "&lt;title&gt; is in &lt;friendly location name&gt;" with no trailing period.
        /// </summary>
        private string StringForLocationOfCard(Card card)
        {
            return card.Title + " is in " + card.Location.GetFriendlyName();
        }

        /// <summary>
        /// Yields "&lt;titles&gt; is/are &lt;location phrase&gt;", where the verb agrees with the
        /// number of cards. Example: two cards in a play area, with specifyPlayAreas false, give
        /// "A, B are in play".
        /// </summary>
        private string StringForCardsAtLocation(IEnumerable<Card> cards, Location location, bool specifyPlayAreas = false)
        {
            string locationOutput = GetLocationOutput(location, specifyPlayAreas);
            return cards.Select((Card c) => c.Title).ToCommaList() + " " + cards.Count().ToString_IsOrAre() + " " + locationOutput;
        }

        /// <summary>
        /// Turns a location into the phrase that follows "is" or "are". A play area becomes "play",
        /// or "&lt;owner&gt;'s play area" when specifyPlayAreas is true. Other locations use their
        /// friendly name.
        /// </summary>
        private string GetLocationOutput(Location location, bool specifyPlayAreas)
        {
            string locationText = location.GetFriendlyName();
            if (location.Name == LocationName.PlayArea)
            {
                if (specifyPlayAreas)
                {
                    string ownerName = location.OwnerTurnTaker.Name;
                    // Example: an owner named "Owner" gives "Owner's play area", while "Owners"
                    // gives "Owners' play area".
                    locationText = ((!ownerName.EndsWith("s")) ? (ownerName + "'s play area") : (ownerName + "' play area"));
                }
                else
                {
                    locationText = "play";
                }
            }
            // Next-to and under locations are used without the "in " prefix that every other
            // location receives.
            if (location.Name != LocationName.NextToCard && location.Name != LocationName.UnderCard)
            {
                locationText = "in " + locationText;
            }
            return locationText;
        }

        /// <summary>
        /// Registers a caller-supplied text delegate unchanged. The return value lets the caller
        /// attach a Condition, as ShowIfLimitedAndInPlay and ShowIfIndestructible do.
        /// </summary>
        public SpecialString ShowSpecialString(Func<string> specialString, Func<bool> showInEffectsList = null, Func<IEnumerable<Card>> relatedCards = null)
        {
            return AddSpecialString(specialString, showInEffectsList, relatedCards);
        }

        /// <summary>
        /// Lists "&lt;title&gt; has &lt;n&gt; HP" for every in-play target with game text that also
        /// passes targetCriteria, joined into one sentence.
        /// </summary>
        public SpecialString ShowHitPoints(Func<Card, bool> targetCriteria, Func<bool> showInEffectsList = null, Func<IEnumerable<Card>> relatedCards = null)
        {
            // A card must be in play with game text and be a target before targetCriteria is
            // consulted, which keeps cards without hit points out of the list.
            Func<Card, bool> hasHpCriteria = (Card c) => c.IsInPlayAndHasGameText && c.IsTarget && targetCriteria(c);
            // This list is shared by the text delegate and the Condition below. Each call to
            // refreshTargetHP clears and refills it, so a single display rebuilds it twice.
            List<string> targetHP = new List<string>();
            Func<List<string>> refreshTargetHP = delegate
            {
                targetHP.Clear();
                foreach (Card item in _cardController.FindCardsWhere(hasHpCriteria, false))
                {
                    targetHP.Add(item.Title + " has " + item.HitPoints.Value + " HP");
                }
                return targetHP;
            };
            // Hit points are read each time the string is shown, so HP changes and new targets
            // are reflected.
            SpecialString retval = AddSpecialString(() => refreshTargetHP().ToCommaList() + ".", showInEffectsList, relatedCards);
            // Hides the string when no target currently matches, rather than showing a lone
            // ".".
            retval.Condition = () => refreshTargetHP().Count() > 0;
            return retval;
        }

        /// <summary>
        /// The condition is evaluated on every read, and only the chosen branch's delegate runs. If
        /// the false branch returns null, that text is null as well.
        /// </summary>
        public SpecialString ShowIfElseSpecialString(Func<bool> condition, Func<string> ifTrueString, Func<string> ifFalseString, Func<bool> showInEffectsList = null)
        {
            Func<string> func = () => (!condition()) ? ifFalseString() : ifTrueString();
            return AddSpecialString(func, showInEffectsList);
        }

        /// <summary>
        /// All three branches count every in-play card that matches cardCriteria. owners changes
        /// only the wording, so any ownership restriction must already be part of cardCriteria.
        /// </summary>
        public SpecialString ShowNumberOfCardsInPlay(LinqCardCriteria cardCriteria, Func<bool> showInEffectsList = null, IEnumerable<TurnTaker> owners = null)
        {
            // The branch is fixed at registration from owners, while the count inside each branch
            // is recomputed on every read.
            Func<string> func;
            if (owners == null)
            {
                func = delegate
                {
                    int count = _cardController.GameController.FindCardsWhere((Card c) => c.IsInPlay && cardCriteria.Criteria(c)).Count();
                    return "There " + count.ToString_NumberOfCards(cardCriteria.GetDescription(count), false) + " in play.";
                };
            }
            else if (owners.Count() == 1 && owners.FirstOrDefault().Identifier != "TheSentinels")
            {
                // A single owner gets the "<name> has ..." wording. A lone owner whose Identifier
                // is "TheSentinels" falls through to the plural "have" branch below.
                func = delegate
                {
                    int count = _cardController.GameController.FindCardsWhere((Card c) => c.IsInPlay && cardCriteria.Criteria(c)).Count();
                    return owners.FirstOrDefault().Name + " has " + count.ToString_NumberOrNo() + " " + cardCriteria.GetDescription(count) + " in play.";
                };
            }
            else
            {
                // Multiple owners are joined as a comma list with "have", and the description is
                // forced plural whatever the count.
                func = delegate
                {
                    int count = _cardController.GameController.FindCardsWhere((Card c) => c.IsInPlay && cardCriteria.Criteria(c)).Count();
                    return owners.Select((TurnTaker t) => t.Name).ToCommaList() + " have " + count.ToString_NumberOrNo() + " " + cardCriteria.GetDescription(plural: true) + " in play.";
                };
            }
            return AddSpecialString(func, showInEffectsList);
        }

        /// <summary>
        /// A null criteria becomes a match-everything criteria. If its description comes back null,
        /// the helper falls back to "cards" or "card".
        /// </summary>
        public SpecialString ShowNumberOfCardsAtLocation(Location location, LinqCardCriteria cardCriteria = null, Func<bool> showInEffectsList = null)
        {
            if (cardCriteria == null)
            {
                cardCriteria = new LinqCardCriteria((Card c) => true);
            }
            Func<string> func = () => StringForNumberOfCardsAtLocation(location, cardCriteria, capitalize: true) + ".";
            return AddSpecialString(func, showInEffectsList);
        }

        /// <summary>
        /// The locations delegate runs on every read, so the set of locations can change over time.
        /// Only the first clause is capitalised. Example: two locations give "&lt;First&gt; has
        /// ..., &lt;second&gt; has ...".
        /// </summary>
        public SpecialString ShowNumberOfCardsAtLocations(Func<IEnumerable<Location>> locations, LinqCardCriteria cardCriteria = null, Func<bool> showInEffectsList = null)
        {
            if (cardCriteria == null)
            {
                cardCriteria = new LinqCardCriteria((Card c) => true);
            }
            Func<string> func = delegate
            {
                List<string> locationStrings = new List<string>();
                bool isFirst = true;
                foreach (Location item in locations())
                {
                    // isFirst is true for the first location only, so only the opening clause of
                    // the joined sentence is capitalised.
                    locationStrings.Add(StringForNumberOfCardsAtLocation(item, cardCriteria, isFirst));
                    isFirst = false;
                }
                return locationStrings.ToCommaList() + ".";
            };
            return AddSpecialString(func, showInEffectsList);
        }

        /// <summary>
        /// No location filter and no suffix are applied, and repeated titles are merged with a
        /// count.
        /// </summary>
        public SpecialString ShowListOfCards(LinqCardCriteria cardCriteria, Func<bool> showInEffectsList = null)
        {
            Func<string> func = () => StringForListOfCards(cardCriteria);
            return AddSpecialString(func, showInEffectsList);
        }

        public SpecialString ShowListOfCardsOutOfGame(LinqCardCriteria cardCriteria, Func<bool> showInEffectsList = null, bool consolidateDuplicates = true)
        {
            // Wraps the criteria with an out-of-game location check, keeps its description, and
            // adds the suffix "out of game". consolidateDuplicates is passed through to the list
            // builder.
            Func<string> func = () => StringForListOfCards(new LinqCardCriteria((Card c) => c.Location.IsOutOfGame && cardCriteria.Criteria(c), cardCriteria.Description), "out of game", consolidateDuplicates);
            return AddSpecialString(func, showInEffectsList);
        }

        public SpecialString ShowListOfCardsInPlay(LinqCardCriteria cardCriteria, Func<bool> showInEffectsList = null)
        {
            // Wraps the criteria with IsInPlay and adds the suffix "in play". Duplicates are
            // always consolidated here.
            Func<string> func = () => StringForListOfCards(new LinqCardCriteria((Card c) => c.IsInPlay && cardCriteria.Criteria(c), cardCriteria.Description), "in play");
            return AddSpecialString(func, showInEffectsList);
        }

        public SpecialString ShowListOfCardsAtLocation(Location location, LinqCardCriteria cardCriteria, Func<bool> showInEffectsList = null)
        {
            // Matches only cards whose Location is exactly location. The suffix names the owner of
            // a play area, for example "in Owner's play area".
            Func<string> func = () => StringForListOfCards(new LinqCardCriteria((Card c) => c.Location == location && cardCriteria.Criteria(c), cardCriteria.Description), GetLocationOutput(location, specifyPlayAreas: true));
            return AddSpecialString(func, showInEffectsList);
        }

        public SpecialString ShowListOfCardsAtLocationOfCard(Card cardToCheck, LinqCardCriteria cardCriteria, Func<bool> showInEffectsList = null)
        {
            // cardToCheck.Location is read on every render, so the list follows that card as it
            // moves between locations.
            Func<string> func = () => StringForListOfCards(new LinqCardCriteria((Card c) => c.Location == cardToCheck.Location && cardCriteria.Criteria(c), cardCriteria.Description), GetLocationOutput(cardToCheck.Location, specifyPlayAreas: true));
            return AddSpecialString(func, showInEffectsList);
        }

        /// <summary>
        /// Lists the cards in the NextToLocation of the given card, with the suffix "next to
        /// &lt;title&gt;".
        /// </summary>
        public SpecialString ShowListOfCardsNextToCard(Card cardWithCardsNextToIt, LinqCardCriteria cardCriteria = null, Func<bool> showInEffectsList = null)
        {
            Func<string> func = delegate
            {
                // The null check runs inside the delegate and assigns the captured parameter. The
                // replacement, with an empty description, is therefore created on the first render
                // and reused on every later one.
                if (cardCriteria == null)
                {
                    cardCriteria = new LinqCardCriteria((Card c) => true, "");
                }
                // UseCardsSuffix is forwarded here so the wrapped criteria keeps the original's
                // plural wording.
                return this.StringForListOfCards(new LinqCardCriteria((Card c) => c.Location == cardWithCardsNextToIt.NextToLocation && cardCriteria.Criteria(c), cardCriteria.Description, cardCriteria.UseCardsSuffix), "next to " + cardWithCardsNextToIt.Title);
            };
            SpecialString ss = AddSpecialString(func, showInEffectsList);
            // The list is hidden unless the host card is in play with game text.
            ss.Condition = () => cardWithCardsNextToIt.IsInPlayAndHasGameText;
            return ss;
        }

        public SpecialString ShowNumberOfCardsUnderCard(Card cardThatHasCardsUnderIt, Func<bool> showInEffectsList = null)
        {
            // Counts every card in the host's UnderLocation, with no criteria applied, on each
            // render.
            Func<string> func = () => "There " + cardThatHasCardsUnderIt.UnderLocation.Cards.Count().ToString_NumberOfCards() + " under " + cardThatHasCardsUnderIt.Title + ".";
            SpecialString ss = AddSpecialString(func, showInEffectsList);
            // AddSpecialString never returns null here, because func is always set. The check only
            // guards the Condition assignment.
            if (ss != null)
            {
                ss.Condition = () => cardThatHasCardsUnderIt.IsInPlayAndHasGameText;
            }
            return ss;
        }


        /// <summary>
        /// Describes the damage one target has taken, according to the Journal. Each optional
        /// argument narrows the entries and, for most of them, adds a phrase to the sentence.
        /// Example: thisTurn with no other options gives "&lt;target&gt; has been dealt &lt;n&gt;
        /// damage this turn."
        /// </summary>
        public SpecialString ShowDamageTaken(Card targetThatTookDamage, LinqCardCriteria sourceCriteria = null, LinqDamageTypeCriteria damageTypeCriteria = null, bool showTotalAmountOfDamageTaken = true, Func<bool> showInEffectsList = null, TurnTaker sinceLastTurn = null, Card sinceCardEnteredPlay = null, bool thisRound = false, bool thisTurn = false, bool showDamageDealers = false)
        {
            Func<string> func = delegate
            {
                // This query is lazy, and each filter below stacks another Where onto it. Sum and
                // every Count enumerate the Journal afresh through all active filters.
                IEnumerable<DealDamageJournalEntry> damageEntries = Journal.DealDamageEntries().Where(e => e.TargetCard == targetThatTookDamage);
                if (sourceCriteria != null)
                {
                    // Entries without a SourceCard are excluded whenever sourceCriteria is given,
                    // because the criteria needs a card to test.
                    damageEntries = damageEntries.Where(e => e.SourceCard != null && sourceCriteria.Criteria(e.SourceCard));
                }
                if (sinceLastTurn != null)
                {
                    damageEntries = damageEntries.Where(Journal.SinceLastTurn<DealDamageJournalEntry>(sinceLastTurn));
                }
                if (damageTypeCriteria != null)
                {
                    damageEntries = damageEntries.Where(e => damageTypeCriteria.Criteria(e.DamageType));
                }
                if (thisRound)
                {
                    damageEntries = damageEntries.Where(Journal.ThisRound<DealDamageJournalEntry>());
                }
                if (thisTurn)
                {
                    damageEntries = damageEntries.Where(Journal.ThisTurn<DealDamageJournalEntry>());
                }
                if (sinceCardEnteredPlay != null)
                {
                    damageEntries = damageEntries.Where(Journal.SinceCardWasPlayed<DealDamageJournalEntry>(sinceCardEnteredPlay));
                }

                string amountOutput = "";
                if (showTotalAmountOfDamageTaken)
                {
                    int sum = 0;
                    try
                    {
                        // Enumerable.Sum over int is checked and throws OverflowException. In that
                        // case the total is logged and clamped to Int32.MaxValue instead of
                        // failing the render.
                        sum = damageEntries.Sum(e => e.Amount);
                    }
                    catch (OverflowException oe)
                    {
                        Log.Warning("ShowDamageTaken overflowed: " + oe.Message);
                        sum = Int32.MaxValue;
                    }
                    amountOutput = sum.ToString_NumberOrNo() + " ";
                }

                // "not " appears only when the total is hidden and no entry matched, giving
                // "<target> has not been dealt damage". When the total is shown, a zero total is
                // expressed in amountOutput instead.
                string hasOrHaventBeenDealt = (!showTotalAmountOfDamageTaken && damageEntries.Count() == 0) ? "not " : "";

                string damageString = "damage";
                if (damageTypeCriteria != null)
                {
                    damageString = damageTypeCriteria.Description + " damage";
                }

                string whatDealtDamageString = "";
                if (showDamageDealers)
                {
                    // With no matching entries, the dealer phrase falls back to the source
                    // criteria's description. With entries, it lists the distinct titles of the
                    // sources that actually dealt damage. With neither, it stays empty.
                    if (damageEntries.Count() == 0 && sourceCriteria != null)
                    {
                        whatDealtDamageString = " by " + sourceCriteria.GetDescription() + " ";
                    }
                    else if (damageEntries.Count() > 0)
                    {
                        whatDealtDamageString = " by " + damageEntries.Where(e => e.SourceCard != null).Select(e => e.SourceCard.Title).Distinct().ToCommaList() + " ";
                    }
                }

                string roundOrTurnString = "";
                if (thisRound)
                {
                    roundOrTurnString = " this round";
                }
                // The turn phrase is assigned after the round phrase, so when both flags are set
                // the text says "this turn" while both filters still apply.
                if (thisTurn)
                {
                    roundOrTurnString = " this turn";
                }

                string whichTurnString = "";
                if (sinceLastTurn != null)
                {
                    // When the turn taker is the target's own owner, the wording switches from
                    // "since <name>'s last turn" to "since their last turn".
                    if (sinceLastTurn == targetThatTookDamage.Owner)
                    {
                        whichTurnString = " since their last turn";
                    }
                    else
                    {
                        whichTurnString = " since " + sinceLastTurn.Name + "'s last turn";
                    }
                }

                // This overwrites any last-turn phrase. With both options set, only the card
                // phrase is printed, although both filters still narrow the entries.
                if (sinceCardEnteredPlay != null)
                {
                    whichTurnString = " since " + sinceCardEnteredPlay.Title + " entered play";
                }

                // Several pieces carry their own leading or trailing spaces, so joining them can
                // leave doubled spaces. TrimExtraSpaces is applied to the whole sentence for that
                // reason.
                return (targetThatTookDamage.Title + " has " + hasOrHaventBeenDealt + "been dealt " + amountOutput + damageString + whatDealtDamageString + roundOrTurnString + whichTurnString + ".").TrimExtraSpaces();
            };
            return AddSpecialString(func, showInEffectsList);
        }

        /// <summary>
        /// Describes the total damage dealt by cards that match sourceCriteria. sourceCriteria must
        /// not be null: the filter below tolerates null, but the has/have choice and the opening
        /// description both read it.
        /// </summary>
        public SpecialString ShowDamageDealt(LinqCardCriteria sourceCriteria, LinqCardCriteria targetCriteria = null, LinqDamageTypeCriteria damageTypeCriteria = null, bool showTotalAmountOfDamageDealt = true, Func<bool> showInEffectsList = null, TurnTaker sinceLastTurn = null, bool thisRound = false, bool thisTurn = false, Card sinceCardEnteredPlay = null, bool showDamageType = false, Func<IEnumerable<Card>> relatedCards = null)
        {
            Func<string> func = delegate
            {
                IEnumerable<DealDamageJournalEntry> damageEntries = Journal.DealDamageEntries();
                if (sourceCriteria != null)
                {
                    damageEntries = damageEntries.Where(e => e.SourceCard != null && sourceCriteria.Criteria(e.SourceCard));
                }
                if (targetCriteria != null)
                {
                    // Unlike the source filter, this test passes TargetCard straight to the
                    // criteria without a null check.
                    damageEntries = damageEntries.Where(e => targetCriteria.Criteria(e.TargetCard));
                }
                if (sinceLastTurn != null)
                {
                    damageEntries = damageEntries.Where(Journal.SinceLastTurn<DealDamageJournalEntry>(sinceLastTurn));
                }
                if (damageTypeCriteria != null)
                {
                    damageEntries = damageEntries.Where(e => damageTypeCriteria.Criteria(e.DamageType));
                }
                if (thisTurn)
                {
                    damageEntries = damageEntries.Where(Journal.ThisTurn<DealDamageJournalEntry>());
                }
                if (thisRound)
                {
                    damageEntries = damageEntries.Where(Journal.ThisRound<DealDamageJournalEntry>());
                }
                if (sinceCardEnteredPlay != null)
                {
                    damageEntries = damageEntries.Where(Journal.SinceCardWasPlayed<DealDamageJournalEntry>(sinceCardEnteredPlay));
                }

                string amountOutput = "";
                // The sum is always computed, because even with the total hidden a zero sum still
                // switches the wording to "no ".
                int sum = 0;
                try
                {
                    sum = damageEntries.Sum(e => e.Amount);
                } catch(OverflowException oe)
                {
                    Log.Warning("ShowDamageDealt overflowed: " + oe.Message);
                    sum = Int32.MaxValue;
                }
                if (showTotalAmountOfDamageDealt)
                {
                    amountOutput = sum.ToString_NumberOrNo() + " ";
                } else
                {
                    // Example: with the total hidden and nothing dealt, the text reads "... dealt
                    // no damage". With the total hidden and some damage dealt, the amount is
                    // omitted entirely.
                    amountOutput = (sum == 0) ? "no " : "";
                }                

                string hasOrHave = "have ";
                // "has" versus "have" depends on how many cards in the game match sourceCriteria,
                // not on how many entries matched. A single matching card gives "has".
                if (_cardController.GameController.FindCardsWhere(sourceCriteria.Criteria).Count() == 1)
                {
                    hasOrHave = "has ";
                }

                string damageString = "damage";
                if (damageTypeCriteria != null)
                {
                    damageString = damageTypeCriteria.Description + " damage";
                }

                // When thisTurn is false and thisRound is set, the text says "this round".
                string roundOrTurnString = "";
                if (thisTurn) 
                {
                    roundOrTurnString = " this turn";
                } else if (thisRound)
                {
                    roundOrTurnString = " this round";
                }

                // The target description sits between "dealt" and the amount, as in "<Source> has
                // dealt <targets> <n> damage".
                string targetString = targetCriteria != null ? targetCriteria.GetDescription() : "";

                // Unlike ShowDamageTaken, no since-last-turn phrase is produced here, even though
                // sinceLastTurn still filters the entries.
                string cardEnteredPlayString = sinceCardEnteredPlay != null ? " since " + sinceCardEnteredPlay.Title + " entered play" : "";

                return (sourceCriteria.GetDescription().Capitalize() + " " + hasOrHave + " dealt " + targetString + " " + amountOutput + damageString + roundOrTurnString + cardEnteredPlayString + ".").TrimExtraSpaces();
            };
            var ss = AddSpecialString(func, showInEffectsList, relatedCards);
            // Only when a reference card is given is the string hidden while that card is out of
            // play or has no game text.
            if(sinceCardEnteredPlay != null)
            {
                ss.Condition = () => sinceCardEnteredPlay.IsInPlayAndHasGameText;
            }
            return ss;
        }

        /// <summary>
        /// Names the card that this card sits next to. The Condition hides the string unless the
        /// card is currently in a next-to location.
        /// </summary>
        public SpecialString ShowCardThisCardIsNextTo(Card cardThatIsNextToOtherCard, Func<bool> showInEffectsList = null)
        {
            Func<string> func = delegate
            {
                // A next-to location without an OwnerCard yields null text rather than a sentence.
                if (cardThatIsNextToOtherCard.Location.OwnerCard != null)
                {
                    return cardThatIsNextToOtherCard.Title + " is next to " + cardThatIsNextToOtherCard.Location.OwnerCard.Title + ".";
                }
                return null;
            };
            SpecialString ss = AddSpecialString(func, showInEffectsList);
            ss.Condition = () => cardThatIsNextToOtherCard.Location.IsNextToCard;
            return ss;
        }

        /// <summary>
        /// Mirrors ShowCardThisCardIsNextTo for under-card locations: the Condition requires
        /// IsUnderCard and the owner card supplies the title.
        /// </summary>
        public SpecialString ShowCardThisCardIsUnder(Card cardThatIsUnderOtherCard, Func<bool> showInEffectsList = null)
        {
            Func<string> func = delegate
            {
                if (cardThatIsUnderOtherCard.Location.OwnerCard != null)
                {
                    return cardThatIsUnderOtherCard.Title + " is under " + cardThatIsUnderOtherCard.Location.OwnerCard.Title + ".";
                }
                return null;
            };
            SpecialString ss = AddSpecialString(func, showInEffectsList);
            ss.Condition = () => cardThatIsUnderOtherCard.Location.IsUnderCard;
            return ss;
        }

        /// <summary>
        /// card() is called twice per render, so the Title and the in-play check are read from the
        /// delegate's current result. A card without game text counts as "not in play".
        /// </summary>
        public SpecialString ShowIfSpecificCardIsInPlay(Func<Card> card, Func<bool> showInEffectsList = null)
        {
            Func<string> func = () => card().Title + " is " + ((!card().IsInPlayAndHasGameText) ? "not " : "") + "in play.";
            return AddSpecialString(func, showInEffectsList);
        }

        public SpecialString ShowIfSpecificCardIsInPlay(string identifier, Func<bool> showInEffectsList = null)
        {
            // Every render searches the game for the first card with this identifier, so the
            // string follows whichever copy is found first.
            Func<Card> card = () => _cardController.GameController.FindCardsWhere((Card c) => c.Identifier == identifier).FirstOrDefault();
            return ShowIfSpecificCardIsInPlay(card, showInEffectsList);
        }

        /// <summary>
        /// Groups the cards matching cardCriteria by their location, producing one "&lt;titles&gt;
        /// is/are &lt;location&gt;" clause per location, all joined into one sentence.
        /// </summary>
        public SpecialString ShowLocationOfCards(LinqCardCriteria cardCriteria, bool reverseOrder = false, Func<bool> showInEffectsList = null, Func<IEnumerable<Card>> relatedCards = null, bool specifyPlayAreas = false)
        {
            Func<string> func = delegate
            {
                List<string> locationStrings = new List<string>();
                List<Card> matchingCards = _cardController.GameController.FindCardsWhere(cardCriteria.Criteria).ToList();
                if (reverseOrder)
                {
                    // Reversing before grouping lists the titles within each location in the
                    // opposite order.
                    matchingCards.Reverse();
                }
                foreach (Location location in (from c in matchingCards
                                               select c.Location).Distinct())
                {
                    IEnumerable<Card> cardsAtLocation = matchingCards.Where((Card c) => c.Location == location);
                    locationStrings.Add(StringForCardsAtLocation(cardsAtLocation, location, specifyPlayAreas));
                }
                if (locationStrings.Count() > 0)
                {
                    return locationStrings.ToCommaList() + ".";
                }
                // With no matching cards the text is null rather than an empty sentence.
                return null;
            };
            return AddSpecialString(func, showInEffectsList, relatedCards);
        }

        /// <summary>
        /// The string shows only while another card with this card's identifier is in play with
        /// game text and this card itself is not in play.
        /// </summary>
        public void ShowIfLimitedAndInPlay()
        {
            // this covers that weird limited case
            ShowSpecialString(() => "This card is limited and a copy is already in play.")
                .Condition = () => IsInPlay(_cardController.Card.Identifier) && !_cardController.Card.IsInPlay;
        }

        /// <summary>
        /// Counts any card with this identifier that is in play with game text, including the
        /// controller's own card if it qualifies.
        /// </summary>
        private bool IsInPlay(string identifier)
        {
            return _cardController.GameController.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.Identifier == identifier).Count() > 0;
        }

        /// <summary>
        /// Reports the pool's current value on every render. showInEffectsList is fixed to always
        /// return false for this string.
        /// </summary>
        public SpecialString ShowTokenPool(TokenPool pool)
        {
            return AddSpecialString(() => $"There {pool.CurrentValue.ToString_IsOrAre()} {pool.CurrentValue} {pool.CurrentValue.ToString_SingularOrPlural("token", "tokens")} in {pool.Name}.",
                () => false);
        }

        /// <summary>
        /// Builds the "highest" or "lowest" HP sentence, or returns null when numberOfTargets
        /// yields zero or less. numTargets defaults to 1. ranking 1 adds no ordinal, while ranking
        /// 2 adds the lowercased ordinal from ToOrdinalString before "highest" or "lowest".
        /// </summary>
        private string HighestOrLowest(bool highest, int ranking = 1, Func<int> numberOfTargets = null, LinqCardCriteria cardCriteria = null)
        {
            string description = null;
            int numTargets = 1;
            if (numberOfTargets != null)
            {
                numTargets = numberOfTargets();
            }
            if (numTargets > 0)
            {
                string highLow = highest ? "highest" : "lowest";
                Func<Card, bool> criteria = null;
                if (cardCriteria != null)
                {
                    criteria = cardCriteria.Criteria;
                }
                IEnumerable<Card> targets = null;
                if (highest)
                {
                    // Both finder calls receive the same ranking, criteria, card source and count.
                    // Only the choice of highest or lowest differs.
                    targets = _cardController.GameController.FindAllTargetsWithHighestHitPoints(ranking, criteria, _cardController.GetCardSource(), numTargets);
                }
                else
                {
                    targets = _cardController.GameController.FindAllTargetsWithLowestHitPoints(ranking, criteria, _cardController.GetCardSource(), numTargets);
                }
                string rankingString = "";
                if (ranking > 1)
                {
                    rankingString = ranking.ToOrdinalString().ToLower() + " ";
                }
                if (targets.Count() > 0)
                {
                    // The noun defaults to "target" or "targets" based on how many were found, and
                    // the criteria's description replaces it when one is given.
                    string tt = targets.Count().ToString_TargetOrTargets();
                    if (cardCriteria != null)
                    {
                        tt = cardCriteria.GetDescription(targets.Count());
                    }
                    string numTargetsOut = "";
                    // With more than one target requested, the sentence starts with that number,
                    // so the description stays lowercase. With a single target, the description
                    // itself opens the sentence and is capitalised.
                    if (numTargets > 1)
                    {
                        numTargetsOut = numTargets + " ";
                    }
                    else
                    {
                        tt = tt.Capitalize();
                    }
                    // Placeholder {4} is the optional count prefix and comes first. Example:
                    // numTargets 2, ranking 1, highest, with a description of "hero targets",
                    // gives "2 hero targets with the highest HP: A, B."
                    description = string.Format("{4}{0} with the {1}{2} HP: {3}.", tt, rankingString, highLow, targets.Select(c => c.Title).ToRecursiveString(", "), numTargetsOut);
                }
                else
                {
                    string tt = numTargets.ToString_TargetOrTargets();
                    string isAre = numTargets.ToString_IsOrAre();
                    if (cardCriteria != null)
                    {
                        // When a criteria is given, its description is taken for a count of zero,
                        // so the noun agrees with no targets rather than with the number
                        // requested.
                        tt = cardCriteria.GetDescription(targets.Count());
                        isAre = targets.Count().ToString_IsOrAre();
                    }
                    description = $"There {isAre} no {tt} with the {rankingString}{highLow} HP.";
                }
            }
            return description;
        }

        /// <summary>
        /// Each wrapper below turns numberOfTargets into a constant delegate and fixes the criteria
        /// that selects the cards compared.
        /// </summary>
        public SpecialString ShowHeroTargetWithHighestHP(int ranking = 1, int numberOfTargets = 1)
        {
            return ShowHighestHP(ranking, () => numberOfTargets, new LinqCardCriteria(c => c.IsHero, "hero", true, false, "target", "targets"));
        }

        public SpecialString ShowHeroTargetWithLowestHP(int ranking = 1, int numberOfTargets = 1)
        {
            return ShowLowestHP(ranking, () => numberOfTargets, new LinqCardCriteria(c => c.IsHero, "hero", true, false, "target", "targets"));
        }
        /// <summary>
        /// The character-card variants build their criteria without the target noun arguments that
        /// the target variants pass.
        /// </summary>
        public SpecialString ShowHeroCharacterCardWithHighestHP(int ranking = 1, int numberOfTargets = 1)
        {
            return ShowHighestHP(ranking, () => numberOfTargets, new LinqCardCriteria(c => c.IsHeroCharacterCard, "hero", false));
        }

        public SpecialString ShowHeroCharacterCardWithLowestHP(int ranking = 1, int numberOfTargets = 1)
        {
            return ShowLowestHP(ranking, () => numberOfTargets, new LinqCardCriteria(c => c.IsHeroCharacterCard, "hero", false));
        }

        public SpecialString ShowNonVillainTargetWithHighestHP(int ranking = 1, int numberOfTargets = 1)
        {
            return ShowHighestHP(ranking, () => numberOfTargets, new LinqCardCriteria(c => !c.IsVillain, "non-villain", true, false, "target", "targets"));
        }
        public SpecialString ShowNonVillainTargetWithLowestHP(int ranking = 1, int numberOfTargets = 1)
        {
            return ShowLowestHP(ranking, () => numberOfTargets, new LinqCardCriteria(c => !c.IsVillain, "non-villain", true, false, "target", "targets"));
        }

        public SpecialString ShowNonHeroTargetWithHighestHP(int ranking = 1, int numberOfTargets = 1)
        {
            return ShowHighestHP(ranking, () => numberOfTargets, new LinqCardCriteria(c => !c.IsHero, "non-hero", true, false, "target", "targets"));
        }
        public SpecialString ShowNonHeroTargetWithLowestHP(int ranking = 1, int numberOfTargets = 1)
        {
            return ShowLowestHP(ranking, () => numberOfTargets, new LinqCardCriteria(c => !c.IsHero, "non-hero", true, false, "target", "targets"));
        }

        public SpecialString ShowEnvironmentTargetWithHighestHP(int ranking = 1, int numberOfTargets = 1)
        {
            return ShowHighestHP(ranking, () => numberOfTargets, new LinqCardCriteria(c => c.IsEnvironment, "environment", true, false, "target", "targets"));
        }
        public SpecialString ShowEnvironmentTargetWithLowestHP(int ranking = 1, int numberOfTargets = 1)
        {
            return ShowLowestHP(ranking, () => numberOfTargets, new LinqCardCriteria(c => c.IsEnvironment, "environment", true, false, "target", "targets"));
        }

        public SpecialString ShowNonEnvironmentTargetWithHighestHP(int ranking = 1, int numberOfTargets = 1)
        {
            return ShowHighestHP(ranking, () => numberOfTargets, new LinqCardCriteria(c => !c.IsEnvironment, "non-environment", true, false, "target", "targets"));
        }
        public SpecialString ShowNonEnvironmentTargetWithLowestHP(int ranking = 1, int numberOfTargets = 1)
        {
            return ShowLowestHP(ranking, () => numberOfTargets, new LinqCardCriteria(c => !c.IsEnvironment, "non-environment", true, false, "target", "targets"));
        }

        public SpecialString ShowVillainTargetWithHighestHP(int ranking = 1, int numberOfTargets = 1)
        {
            return ShowHighestHP(ranking, () => numberOfTargets, new LinqCardCriteria(c => c.IsVillain, "villain", true, false, "target", "targets"));
        }
        public SpecialString ShowVillainTargetWithLowestHP(int ranking = 1, int numberOfTargets = 1)
        {
            return ShowLowestHP(ranking, () => numberOfTargets, new LinqCardCriteria(c => c.IsVillain, "villain", true, false, "target", "targets"));
        }
        public SpecialString ShowVillainCharacterCardWithHighestHP(int ranking = 1, int numberOfTargets = 1)
        {
            return ShowHighestHP(ranking, () => numberOfTargets, new LinqCardCriteria(c => c.IsVillainCharacterCard, "villain character card", false));
        }

        /// <summary>
        /// numberOfTargets is a delegate and is evaluated on every render, so the requested count
        /// can vary during the game.
        /// </summary>
        public SpecialString ShowHighestHP(int ranking = 1, Func<int> numberOfTargets = null, LinqCardCriteria cardCriteria = null, Func<bool> showInEffectsList = null)
        {
            Func<string> func = () => HighestOrLowest(highest: true, ranking, numberOfTargets, cardCriteria);
            return AddSpecialString(func, showInEffectsList);
        }

        /// <summary>
        /// Same as ShowHighestHP, with highest set to false.
        /// </summary>
        public SpecialString ShowLowestHP(int ranking = 1, Func<int> numberOfTargets = null, LinqCardCriteria cardCriteria = null, Func<bool> showInEffectsList = null)
        {
            Func<string> func = () => HighestOrLowest(highest: false, ranking, numberOfTargets, cardCriteria);
            return AddSpecialString(func, showInEffectsList);
        }


        /// <summary>
        /// Names the hero turn takers that are not incapacitated and have the most cards, either in
        /// hand or in play. Ties are all listed.
        /// </summary>
        public SpecialString ShowHeroWithMostCards(bool inHand, LinqCardCriteria additionalCriteria = null, Func<bool> showInEffectsList = null)
        {
            Func<string> func = delegate
            {
                // Each active hero is later cast to HeroTurnTaker by the foreach loop below.
                IEnumerable<TurnTaker> activeHeroes = _cardController.GameController.AllTurnTakers.Where((TurnTaker tt) => tt.IsHero && !tt.IsIncapacitatedOrOutOfGame);
                List<string> heroNames = new List<string>();
                int mostCards = 0;
                foreach (HeroTurnTaker hero in activeHeroes)
                {
                    // A card counts only if it is in the chosen zone and its location belongs to
                    // this hero, so cards in play areas belonging to others are excluded.
                    IEnumerable<Card> source = hero.GetCardsWhere((Card c) => ((inHand && c.IsInHand) || (!inHand && c.IsInPlay)) && c.Location.OwnerTurnTaker == hero);
                    List<Card> heroCards;
                    if (additionalCriteria != null)
                    {
                        heroCards = source.Where(additionalCriteria.Criteria).ToList();
                    }
                    else
                    {
                        heroCards = source.ToList();
                    }
                    // mostCards starts at 0, so a hero with zero cards still ties on the first
                    // pass. Example: counts 2, 3, 3 list only the last two heroes, and counts 0, 0
                    // list both.
                    if (heroCards.Count() > mostCards)
                    {
                        heroNames.RemoveAll((string htt) => true);
                        heroNames.Add(hero.Name);
                        mostCards = heroCards.Count();
                    }
                    else if (heroCards.Count() == mostCards)
                    {
                        heroNames.Add(hero.Name);
                    }
                }
                string heroWord = heroNames.Count().ToString_SingularOrPlural("Hero", "Heroes");
                string locationSuffix = " in play";
                if (inHand)
                {
                    locationSuffix = " in hand";
                }
                string cardsDescription = " cards";
                if (additionalCriteria != null)
                {
                    cardsDescription = " " + additionalCriteria.GetDescription();
                }
                // With no active heroes, the fixed warning text is returned instead of a sentence.
                return (heroNames.Count() > 0) ? $"{heroWord} with the most{cardsDescription}{locationSuffix}: {heroNames.ToRecursiveString(", ")}." : "Warning: No heroes found";
            };
            return AddSpecialString(func, showInEffectsList);
        }

        /// <summary>
        /// Registers two strings with opposite Conditions that are checked on each read. A
        /// non-villain controller shows the highest-HP villain targets, and a villain controller
        /// shows the highest-HP hero targets.
        /// </summary>
        public void ShowVillainTargetWithHighestHPIfNotVillain(int ranking = 1, int numberOfTargets = 1)
        {
            ShowVillainTargetWithHighestHP(ranking, numberOfTargets).Condition = () => !_cardController.IsVillain(_cardController.TurnTaker);
            ShowHeroTargetWithHighestHP(ranking, numberOfTargets).Condition = () => _cardController.IsVillain(_cardController.TurnTaker);
        }

        /// <summary>
        /// The Condition asks the controller on every read, so the text appears only while the card
        /// is currently indestructible.
        /// </summary>
        public void ShowIfIndestructible()
        {
            ShowSpecialString(() => "This card is indestructible.")
                .Condition = () => _cardController.AskIfCardIsIndestructible(_cardController.Card);
        }
    }
}
