/*
 * Keeps an ordered stack of cards for one place in the game, owned either by a turn taker or by a
 * card (for the places under, next to or below a card). The list's first element is the bottom
 * card and its last element is the top card, and AddCard and RemoveCard keep each card's Location
 * back-reference matched with the list. The owner, the Game and play-area checks fall back from
 * the turn taker to the owning card, and some climb through the locations of owning cards to reach
 * a play area. ISerializable support saves and restores the owners, the name data and the card
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class Location : ISerializable
    {

        [Obfuscation(Exclude = true)]
        public LocationName Name { get; private set; }
        [Obfuscation(Exclude = true)]
        public string SubDeckName { get; private set; }
        [Obfuscation(Exclude = true)]
        public string Identifier { get; private set; }
        /// <summary>
        /// When non-null, this value is returned by IsInPlay as is, and none of the name-based
        /// rules are checked.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool? OverrideIsInPlay { get; set; }

        [Obfuscation(Exclude = true)]
        private TurnTaker _ownerTurnTaker;

        /// <summary>
        /// Index 0 is the bottom card and the last index is the top card, as BottomCard, TopCard
        /// and AddCard assume.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private List<Card> _cards = new List<Card>();

        [Obfuscation(Exclude = true)]
        public Card OwnerCard { get; private set; }
        [Obfuscation(Exclude = true)]
        public int ShuffleCount { get; private set; }
        public Card BottomCard { get { return Cards.FirstOrDefault(); } }
        public bool HasCards { get { return Cards.Count() > 0; } }

        // other properties
        public IEnumerable<Card> Cards { get { return _cards; } }
        /// <summary>
        /// A card-owned location reaches the game through its owning card's Owner. The result is
        /// null when neither owner is set, and ShuffleCards then does nothing.
        /// </summary>
        public Game Game { get { if (OwnerTurnTaker != null) return OwnerTurnTaker.Game; else if (OwnerCard != null) return OwnerCard.Owner.Game; else return null; } }
        public bool IsEmpty { get { return Cards.Count() == 0; } }
        public bool IsInPlay { get {
            // The override wins outright, even over a name that would otherwise count as in play.
            if (OverrideIsInPlay != null) return (bool)OverrideIsInPlay;
            // Cards under a card count as in play except when that owner is an incapacitated hero
            // character card. For example, cards under an incapacitated hero's character card are
            // not in play. Whether the owning card is itself in play is not checked here.
            bool underCardInPlay = IsUnderCard && !(OwnerCard.IsIncapacitated && OwnerCard.IsHeroCharacterCard);
            return (IsPlayArea || IsNextToCard) || underCardInPlay || IsBelowCard; 
        } }

        public bool IsInPlayAndNotUnderCard { get { return IsInPlay && Name != LocationName.UnderCard; } }

        public bool IsInGame
        {
            get
            {
                // Every name except OutOfGame and OffToTheSide counts as in the game, including
                // Deck, Trash, Hand and Revealed.
                return !IsOutOfGame && !IsOffToTheSide;
            }
        }
        public bool IsDeck { get { return Name == LocationName.Deck || IsSubDeck; } }
        public bool IsSubDeck { get { return Name == LocationName.SubDeck; } }
        public bool IsTrash { get { return Name == LocationName.Trash; } }
        public bool IsPlayArea { get { return Name == LocationName.PlayArea || IsSubPlayArea; } }
        public bool IsSubPlayArea { get { return Name == LocationName.SubPlayArea; } }
        public bool IsHeroPlayAreaRecursive
        {
            get
            {
                // The && stops IsHero from being read unless this is a play area. IsHero needs a
                // non-null OwnerTurnTaker.
                if (IsPlayArea && IsHero)
                {
                    return true;
                }
                else if (IsNextToCard && OwnerCard != null && OwnerCard.Location != null)
                {
                    return OwnerCard.Location.IsHeroPlayAreaRecursive;
                }
                return false;
            }
        }

        /// <summary>
        /// For nested cards that are under/next to cards
        /// Return the location that is the first proper location - whether playarea or subplayarea
        /// </summary>
        public Location HighestRecursiveLocation
        {
            get
            {
                // The climb goes on while the location has an owning card that has a Location. For
                // example, a card under a card that is next to a card in a play area resolves to
                // that play area. A location owned by a card whose Location is null stops at
                // itself.
                if (OwnerCard != null && OwnerCard.Location != null)
                {
                    return OwnerCard.Location.HighestRecursiveLocation;
                }
                else
                {
                    return this;
                }
            }
        }
        public bool IsNextToCard { get { return Name == LocationName.NextToCard; } }
        public bool IsUnderCard { get { return Name == LocationName.UnderCard; } }
        public bool IsBelowCard { get { return Name == LocationName.Below; } }
        public bool IsRevealed { get { return Name == LocationName.Revealed; } }
        public bool IsOutOfGame { get { return Name == LocationName.OutOfGame; } }
        public bool IsOffToTheSide { get { return Name == LocationName.OffToTheSide; } }
        public bool IsHand { get { return Name == LocationName.Hand; } }
        /// <summary>
        /// These three dereference OwnerTurnTaker, so they need either a turn taker owner or an
        /// owning card with an Owner.
        /// </summary>
        public bool IsHero { get { return OwnerTurnTaker.IsHero; } }
        public bool IsVillain { get { return OwnerTurnTaker.IsVillain; } }
        public bool IsEnvironment { get { return OwnerTurnTaker.IsEnvironment; } }

        public string OwnerName { get { if(OwnerTurnTaker != null) return OwnerTurnTaker.Name; else if (OwnerCard != null) return OwnerCard.Title; else return null; } }
        /// <summary>
        /// A card-owned location reports the owning card's owner, so card-owned and
        /// turn-taker-owned locations answer owner checks the same way.
        /// </summary>
        public TurnTaker OwnerTurnTaker { get { if (_ownerTurnTaker != null) return _ownerTurnTaker; else if (OwnerCard != null) return OwnerCard.Owner; return null; } }

        public Card TopCard { get { return Cards.LastOrDefault(); } }
        public int NumberOfCards { get { return Cards.Count(); } }

        /// <summary>
        /// subDeckName is the text GetFriendlyName and GetOwnerName show for SubDeck and
        /// SubPlayArea locations.
        /// </summary>
        public Location(TurnTaker ownerTurnTaker, LocationName name, string subDeckName = null, string identifier = null)
        {
            _ownerTurnTaker = ownerTurnTaker;
            Name = name;
            ShuffleCount = 0;
            SubDeckName = subDeckName;
            Identifier = identifier;
        }

        /// <summary>
        /// Card-owned locations get no subdeck name or identifier, and _ownerTurnTaker stays null,
        /// so OwnerTurnTaker falls back to the card's owner.
        /// </summary>
        public Location(Card ownerCard, LocationName name)
        {
            OwnerCard = ownerCard;
            Name = name;
            ShuffleCount = 0;
        }

        #region GetObject Serialization Data


        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.SaveProperty(info, "OverrideIsInPlay", OverrideIsInPlay);
            SerializationHelper.SaveProperty(info, "OwnerCard", OwnerCard);
            SerializationHelper.SaveProperty(info, "Name", Name);
            SerializationHelper.SaveProperty(info, "SubDeckName", SubDeckName);
            SerializationHelper.SaveProperty(info, "Identifier", Identifier);
            SerializationHelper.SaveField(info, "_ownerTurnTaker", _ownerTurnTaker);
            SerializationHelper.SaveField(info, "_cards", _cards);            


        }

        /// <summary>
        /// Name falls back to Deck and OwnerCard to null when absent. If the "_ownerTurnTaker" key
        /// cannot be read, the key that SerializationHelper.GetFieldName derives from
        /// "OwnerTurnTaker" is tried. If that key is also missing, GetValue throws, and it throws
        /// as well when "_cards" is missing.
        /// </summary>
        public Location(SerializationInfo info, StreamingContext context)
        {
            OverrideIsInPlay = SerializationHelper.TryLoadProperty(info, "OverrideIsInPlay", false, (bool?)null);
            OwnerCard = SerializationHelper.TryLoadProperty(info, "OwnerCard", false, (Card)null);
            Name = SerializationHelper.TryLoadProperty(info, "Name", false, LocationName.Deck);
            SubDeckName = SerializationHelper.TryLoadProperty(info, "SubDeckName", true, (string)null);
            Identifier = SerializationHelper.TryLoadProperty(info, "Identifier", true, (string)null);
            try
            {
                _ownerTurnTaker = (TurnTaker)info.GetValue("_ownerTurnTaker", typeof(TurnTaker));
            }
            catch
            {
                string name = SerializationHelper.GetFieldName("OwnerTurnTaker");
                _ownerTurnTaker = (TurnTaker)info.GetValue(name, typeof(TurnTaker));
            }
            _cards = (List<Card>)info.GetValue("_cards", typeof(List<Card>));

        }




        #endregion


        /// <summary>
        /// With toEnd, offset counts up from the bottom; otherwise it counts down from the top.
        /// With cards [A,B,C,D,E] and no toEnd, offset 0 appends the card as the new top, offset 2
        /// inserts at index 3 so D and E stay above it, and toEnd with offset 0 makes it the new
        /// bottom. The offset must stay within 0..count or List.Insert throws. The card is not
        /// removed from any location it was in before.
        /// </summary>
        public void AddCard(Card card, bool toEnd = false, int offset = 0)
        {
            if (toEnd)
            {
                _cards.Insert(offset, card);
            }
            else
            {
                if (offset == 0)
                {
                    _cards.Add(card);
                }
                else
                {
                    _cards.Insert(_cards.Count() - offset, card);
                }
            }
            card.Location = this;
        }

        public IEnumerable<Card> GetBottomCards(int numberOfCards)
        {
            // The cards come back bottom-first. If fewer cards exist than asked for, all of them
            // are returned.
            return Cards.Take(numberOfCards);
        }

        public IEnumerable<Card> GetTopCards(int numberOfCards)
        {
            // ToArray takes a copy, so the result is not affected by later changes to the list. It
            // is ordered top-first: for [A,B,C], asking for 2 gives C then B.
            return _cards.ToArray<Card>().Reverse().Take(numberOfCards);
        }

        public bool HasCard(Card card)
        {
            return Cards.Contains(card);
        }

        public void RemoveCard(Card card)
        {
            // card.Location is cleared even when the card was not in this list.
            _cards.Remove(card);
            card.Location = null;
        }

        public void ShuffleCards()
        {
            if (_cards != null && Game != null)
            {
                // The shuffle draws from the game's shared RNG, so the order depends on that RNG's
                // state.
                _cards.Shuffle(Game.RNG);
                ShuffleCount++;
            }
        }

        public override string ToString()
        {
            return string.Format("[Location: Owner={0}, Name={1}, OverrideIsInPlay={2}, Card Count={3}, _cards=\n\t\t\t{4}]", OwnerName, Name, OverrideIsInPlay, _cards.Count, _cards.ToRecursiveString<Card>(",\n\t\t\t"));
        }

        public string GetFriendlyName()
        {            
            // A plural deck definition changes the possessive from "'s" to "'", so an owner named
            // X becomes "X' hand".
            string singlePossesive = "'s";
            if (OwnerTurnTaker != null && OwnerTurnTaker.DeckDefinition.IsPlural)
            {
                singlePossesive = "'";
            }

            switch (Name)
            {
                case LocationName.Deck:
                    // The generic "the environment deck" or "the villain deck" is used only when
                    // exactly one turn taker of that kind is in the game. Otherwise the owner's
                    // name is used. This branch and the Trash branch need both OwnerTurnTaker and
                    // Game to be non-null.
                    if (OwnerTurnTaker.IsEnvironment && Game.EnvironmentTurnTakers.Count() == 1)
                        return "the environment deck";
                    else if (OwnerTurnTaker.IsVillain && Game.VillainTurnTakers.Count() == 1)
                        return "the villain deck";
                    else
                        return OwnerName + singlePossesive + " deck";

                case LocationName.NextToCard:
                    return "next to " + this.OwnerCard.Title;

                case LocationName.Below:
                    return "below " + this.OwnerCard.Title;

                case LocationName.Hand:
                    return OwnerName + singlePossesive + " hand";

                case LocationName.OutOfGame:
                    return "out of game";

                case LocationName.PlayArea:
                    return OwnerName + singlePossesive + " play area";

                case LocationName.Revealed:
                    return OwnerName + singlePossesive + " revealed cards";

                case LocationName.Trash:
                    if (OwnerTurnTaker.IsEnvironment && Game.EnvironmentTurnTakers.Count() == 1)
                        return "the environment trash";
                    else if (OwnerTurnTaker.IsVillain && Game.VillainTurnTakers.Count() == 1)
                        return "the villain trash";
                    else
                        return OwnerName + singlePossesive + " trash";


                case LocationName.UnderCard:
                    return "under " + this.OwnerCard.Title;

                case LocationName.OffToTheSide:
                    return OwnerName + singlePossesive + " off to the side";

                case LocationName.SubDeck:
                    return SubDeckName;

                case LocationName.SubPlayArea:
                    return SubDeckName + "'s play area";

                default:
                    return Name.ToString();
            }
        }

        public string GetOwnerName()
        {
            // For a subdeck the subdeck name is returned instead of the turn taker's name. Every
            // other location needs a non-null OwnerTurnTaker.
            if (IsSubDeck)
            {
                return SubDeckName;
            }
            return OwnerTurnTaker.Name;
        }

        /// <summary>
        /// Play area or next to / under / below there playAreaOf it
        /// </summary>
        public bool IsPlayAreaOf(TurnTaker tt)
        {
            // For next-to, under and below locations the owner is compared at the top of the
            // chain, not at the immediate owning card. A card next to a villain card sitting in a
            // hero's play area therefore counts as that hero's play area.
            if (IsPlayArea && OwnerTurnTaker == tt)
            {
                return true;
            }
            else if (IsNextToCard || IsUnderCard|| IsBelowCard)
            {
                if (HighestRecursiveLocation.OwnerTurnTaker == tt)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
