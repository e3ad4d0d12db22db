using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{

    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class Card
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="Card"/> class.
        /// </summary>
        public Card(CardDefinition definition, TurnTaker owner, int instanceIndex, bool isFoilVersion = false)
        {
            Identifier = definition.Identifier;
            _definition = definition;
            Owner = owner;
            // HP and maximum HP both start at the definition's value. A null value means the card
            // starts as a non-target.
            HitPoints = definition.HitPoints;
            MaximumHitPoints = definition.HitPoints;
            TokenPools = GenerateTokenPools(definition.TokenPools);
            // Each card owns its own next-to, under and below locations, with this card as their
            // owner.
            NextToLocation = new Location(this, LocationName.NextToCard);
            UnderLocation = new Location(this, LocationName.UnderCard);
            BelowLocation = new Location(this, LocationName.Below);
            // Only the next-to and under locations are added to _locations, so FindLocationsWhere
            // never returns BelowLocation.
            _locations.Add(NextToLocation);
            _locations.Add(UnderLocation);
            InstanceIndex = instanceIndex;
            SharedIdentifier = definition.SharedIdentifier;
            // The nemesis identifiers are copied into a list, so SetNemesisIdentifiers can replace
            // them for this instance without touching the shared definition.
            _nemesisIdentifiers = definition.NemesisIdentifiers.ToList();
            IsFoilVersion = isFoilVersion;
        }

        /// <summary>
        /// Gets the index of the instance.
        /// </summary>
        /// <value>The index of the instance.</value>
        [Obfuscation(Exclude = true)]
        public int InstanceIndex { get; private set; }
        
        /// <summary>
        /// Gets the hit points.
        /// </summary>
        /// <value>The hit points.</value>
        [Obfuscation(Exclude = true)]
        public int? HitPoints { get; private set; }

        /// <summary>
        /// Gets the identifier of the definition of this card.
        /// </summary>
        /// <value>The definition identifier.</value>
        [Obfuscation(Exclude = true)]
        public string Identifier { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Card"/> is flipped.
        /// </summary>
        /// <value><c>true</c> if flipped; otherwise, <c>false</c>.</value>
        [Obfuscation(Exclude = true)]
        public bool IsFlipped { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Card"/> is face up.
        /// </summary>
        /// <value><c>true</c> if face up; otherwise, <c>false</c>.</value>
        [Obfuscation(Exclude = true)]
        public bool IsFaceUp { get; private set; }

        /// <value>The location.</value>
        [Obfuscation(Exclude = true)]
        public Location Location { get; set; }
        
        /// <value>The maximum hit points.</value>
        [Obfuscation(Exclude = true)]
        public int? MaximumHitPoints { get; private set; }

        /// <value>The next to location.</value>
        [Obfuscation(Exclude = true)]
        public Location NextToLocation { get; private set; }

        /// <value>The below location.</value>
        [Obfuscation(Exclude = true)]
        public Location BelowLocation { get; private set; }

        /// <value>The owner.</value>
        [Obfuscation(Exclude = true)]
        public TurnTaker Owner { get; private set; }

        /// <summary>
        /// Gets the play index.
        /// </summary>
        /// <value>The play index.</value>
        [Obfuscation(Exclude = true)]
        public int? PlayIndex { get; set; }

        /// <value>The under location.</value>
        [Obfuscation(Exclude = true)]
        public Location UnderLocation { get; private set; }

        /// <summary>
        /// Gets the token pools.
        /// </summary>
        /// <value>The token pools.</value>
        [Obfuscation(Exclude = true)]
        public TokenPool[] TokenPools { get; private set; }

        /// <summary>
        /// Gets the shared identifier.
        /// </summary>
        /// <value>The shared identifier.</value>
        [Obfuscation(Exclude = true)]
        public string SharedIdentifier { get; private set; }

        /// <summary>
        /// For use by the view, to denote whether to use foil-specific art or values.
        /// </summary>
        /// <value><c>true</c> if this instance is foil version; otherwise, <c>false</c>.</value>
        [Obfuscation(Exclude = true)]
        public bool IsFoilVersion { get; set; }

        /// <summary>
        /// This must stay in the type so old serialized games still load. The error flag makes any
        /// new use fail to compile.
        /// </summary>
        [Obsolete("Not to be used. This was in a release build of the game, so it needs to remain forever for compatibility with old save games.", true)]
        [Obfuscation(Exclude = true)]
        public Location AboveLocation { get; private set; }


        /// <summary>
        /// The definition is not serialized, so after deserialization it stays null until
        /// SetDefinition is called. Every property that reads Definition depends on this.
        /// </summary>
        [NonSerialized]
        private CardDefinition _definition;

        [Obfuscation(Exclude = true)]
        private List<Location> _locations = new List<Location>();

        [Obfuscation(Exclude = true)]
        private List<string> _nemesisIdentifiers = new List<string>();

        public IEnumerable<string> NemesisIdentifiers
        {
            get
            {
                if (_nemesisIdentifiers == null)
                {
                    _nemesisIdentifiers = Definition.NemesisIdentifiers.ToList();
                }
                return _nemesisIdentifiers;
            }
        }

        public IEnumerable<string> CurrentPowers
        {
            get
            {
                return (IsFlipped) ? Definition.FlippedPowers : Definition.Powers;
            }
        }

        public CardDefinition Definition { get { return _definition; } }

        public bool HasNemesisIcons
        {
            get
            {
                return NemesisIdentifiers.Count() > 0;
            }
        }

        public bool HasPowers
        {
            get
            {
                // A card lying under another card has no powers, whichever side is up.
                return (!IsUnderCard) && ((IsFlipped) ? Definition.HasFlippedPowers : Definition.HasPowers);
            }
        }

        public int NumberOfPowers
        {
            get
            {
                return CurrentPowers.Count();
            }
        }

        public int? MagicNumber
        {
            get
            {
                // Each copy of a card picks its magic number by instance index. For example, with
                // magic numbers {2,3,4}, instance 1 gets 3 and instance 3 gets null.
                if ((Definition.MagicNumbers != null) && (Definition.MagicNumbers.Count() > InstanceIndex))
                {
                    return Definition.MagicNumbers.ElementAt(InstanceIndex);
                }
                return null;
            }
        }
        
        /// <summary>
        /// Is this card an active (not flipped or under a card) character card for the Ennead?
        /// </summary>
        public bool IsActiveEnneadCharacter
        {
            get
            {
                // The Ennead character is only active when it is unflipped, in play, not under a
                // card and not face down.
                return IsEnneadCharacter && (!IsFlipped) && IsInPlayAndHasGameText;
            }
        }

        /// <summary>
        /// Is this card a character card for the Ennead?
        /// </summary>
        public bool IsEnneadCharacter
        {
            get
            {
                // A character card counts here only when it is a real card and its owner's
                // identifier matches exactly.
                return IsCharacter && IsRealCard && Owner.Identifier == "TheEnnead";
            }
        }

        /// <summary>
        /// Is this card a burst keyword card?
        /// </summary>
        public bool IsBurst
        {
            get 
            {
                return DoKeywordsContain("burst");
            } 
        }

        /// <summary>
        /// Is this card a character card?
        /// </summary>
        public bool IsCharacter
        {
            get 
            {
                return Definition.IsCharacter;
            } 
        }

        /// <summary>
        /// Is this card a character card for a hero?
        /// </summary>
        public bool IsHeroCharacterCard 
        {
            get
            {
                // A hero-kind character card owned by a villain turn taker is not counted as a
                // hero character card.
                return IsCharacter && IsHero && (!Owner.IsVillain);
            }
        }

        /// <summary>
        /// Is this card a character card for a villain?
        /// </summary>
        public bool IsVillainCharacterCard
        {
            get
            {
                return IsCharacter && Owner.IsVillain;
            }
        }

        /// <summary>
        /// Is this card a citizen keyword card?
        /// </summary>
        public bool IsCitizen 
        { 
            get
            {
                return DoKeywordsContain("citizen");
            }
        }

        /// <summary>
        /// Is this card a component keyword card?
        /// </summary>
        public bool IsComponent
        {
            get
            {
                return DoKeywordsContain("component");
            }
        }
        
        /// <summary>
        /// Is this card a device keyword card?
        /// </summary>
        public bool IsDevice
        {
            get
            {
                return DoKeywordsContain("device");
            }
        }
        
        /// <summary>
        /// Is this card a dreadnaught keyword card?
        /// </summary>
        public bool IsDreadnaught
        {
            get
            {
                return DoKeywordsContain("dreadnaught");
            }
        }
        
        /// <summary>
        /// Is this card a drone keyword card?
        /// </summary>
        public bool IsDrone
        {
            get
            {
                return DoKeywordsContain("drone");
            }
        }
        
        /// <summary>
        /// Is this card an environment card?
        /// </summary>
        public bool IsEnvironment
        {
            get
            {
                return Kind == DeckDefinition.DeckKind.Environment;
            }
        }
        
        /// <summary>
        /// Is this card a flagship keyword card?
        /// </summary>
        public bool IsFlagship
        {
            get
            {
                return DoKeywordsContain("flagship");
            }
        }
               
        /// <summary>
        /// Is this card a trap keyword card?
        /// </summary>
        public bool IsTrap
        {
            get
            {
                return DoKeywordsContain("trap");
            }
        }
        
        /// <summary>
        /// Is this card a hero card?
        /// </summary>
        public bool IsHero
        {
            get
            {
                return Kind == DeckDefinition.DeckKind.Hero;
            }
        }
        
        /// <summary>
        /// Is this card a mechanical golem keyword card?
        /// </summary>
        public bool IsMechanicalGolem
        {
            get
            {
                return DoKeywordsContain("mechanical golem");
            }
        }

        /// <summary>
        /// Is this card a victim keyword card?
        /// </summary>
        public bool IsVictim
        {
            get
            {
                return DoKeywordsContain("victim");
            }
        }
        
        /// <summary>
        /// Is this card a vat keyword card?
        /// </summary>
        public bool IsVat
        {
            get
            {
                return DoKeywordsContain("vat");
            }
        }
        
        /// <summary>
        /// Is this card a rat keyword card?
        /// </summary>
        public bool IsRat
        {
            get
            {
                return DoKeywordsContain("rat");
            }
        }

        /// <summary>
        /// Is this card an ammo keyword card?
        /// </summary>
        public bool IsAmmo
        {
            get
            {
                return DoKeywordsContain("ammo");
            }
        }

        /// <summary>
        /// Is this card a gun keyword card?
        /// </summary>
        public bool IsGun
        {
            get
            {
                return DoKeywordsContain("gun");
            }
        }

        /// <summary>
        /// Is this card in its turn-taker's deck or sub-deck?
        /// </summary>
        public bool IsInDeck
        {
            get 
            {
                // A location reporting itself as a sub-deck also counts as the card's deck.
                return Location.IsDeck || Location.IsSubDeck;
            }
        }

        /// <summary>
        /// Is this card in play?
        /// </summary>
        public bool IsInPlay
        {
            get 
            { 
                return Location.IsInPlay;
            }
        }

        /// <summary>
        /// Is this card in the game?
        /// </summary>
        public bool IsInGame
        {
            get
            {
                return Location.IsInGame;
            }
        }

        public bool IsInPlayAndNotUnderCard
        {
            get
            {
                return IsInPlay && !IsUnderCard;
            }
        }

        public bool IsInPlayAndHasGameText
        {
            get
            {
                return IsInPlayAndNotUnderCard && HasGameText;
            }
        }

        public bool HasGameText
        {
            get
            {
                // A flipped character card keeps its game text. Only flipped non-character cards
                // and cards under another card lose it.
                return !IsFaceDownNonCharacter && !IsUnderCard;
            }
        }

        /// <summary>
        /// Is this card in its turn-taker's hand?
        /// </summary>
        public bool IsInHand
        {
            get 
            {
                return Location.Name == LocationName.Hand;
            }
        }

        /// <summary>
        /// Is this card in its turn-taker's trash?
        /// </summary>
        public bool IsInTrash
        {
            get 
            {
                return Location.Name == LocationName.Trash;
            }
        }

        /// <summary>
        /// Is this card a kept card?
        /// </summary>
        public bool IsKeeper
        {
            get
            {
                // Every card without the one-shot keyword counts as a keeper, including one that
                // is under a card or face down, because the keyword check is false there.
                return !IsOneShot;
            }
        }

        /// <summary>
        /// Is this card a one-shot card?
        /// </summary>
        public bool IsOneShot
        {
            get
            {
                return DoKeywordsContain("one-shot");
            }
        }

        /// <summary>
        /// Is this card a limited card?
        /// </summary>
        public bool IsLimited
        {
            get
            {
                return DoKeywordsContain("limited");
            }
        }

        /// <summary>
        /// Is this card a minion keyword card?
        /// </summary>
        public bool IsMinion
        {
            get
            {
                return DoKeywordsContain("minion");
            }
        }

        /// <summary>
        /// Is this card a mode keyword card?
        /// </summary>
        public bool IsMode
        {
            get
            {
                return DoKeywordsContain("mode");
            }
        }

        /// <summary>
        /// Is this card a module keyword card?
        /// </summary>
        public bool IsModule
        {
            get
            {
                return DoKeywordsContain("module");
            }
        }

        /// <summary>
        /// Is this card an ongoing card?
        /// </summary>
        public bool IsOngoing
        {
            get
            {
                return DoKeywordsContain("ongoing");
            }
        }

        /// <summary>
        /// Is this card a relic card?
        /// </summary>
        public bool IsRelic
        {
            get
            {
                return DoKeywordsContain("relic");
            }
        }

        /// <summary>
        /// Is this card a cultist keyword card?
        /// </summary>
        public bool IsCultist
        { 
            get
            {
                return DoKeywordsContain("cultist");
            }
        }

        /// <summary>
        /// Is this card a spell card?
        /// </summary>
        public bool IsSpell
        {
            get
            {
                return DoKeywordsContain("spell");
            }
        }

        /// <summary>
        /// Is this card a target?
        /// </summary>
        public bool IsTarget
        {
            get 
            { 
                // A card is a target only while both HP values are set. RemoveTarget clears both,
                // which makes this false. A card under another card or face down is never a
                // target.
                return (!IsUnderCard) && HitPoints.HasValue && MaximumHitPoints.HasValue && (!IsFaceDownNonCharacter); 
            }
        }

        /// <summary>
        /// Is this card well and truly DOWN, and not a character card?
        /// </summary>
        public bool IsFaceDownNonCharacter
        {
            get
            {
                // Flipping a character card only turns it to its other side, so character cards
                // are never treated as face down.
                return (IsFlipped && !IsCharacter);
            }
        }

        /// <summary>
        /// Is this card a thorathian keyword card?
        /// </summary>
        public bool IsThorathian
        { 
            get
            {
                return DoKeywordsContain("thorathian");
            }
        }

        /// <summary>
        /// Is this card under another card?
        /// </summary>
        public bool IsUnderCard
        {
            get
            {
                return Location.Name == LocationName.UnderCard;
            }
        }

        /// <summary>
        /// Is this card a villain or villain team card?
        /// </summary>
        public bool IsVillain
        {
            get
            {
                // Villain-team cards also count as villain cards.
                return Kind == DeckDefinition.DeckKind.Villain || IsVillainTeam;
            }
        }

        /// <summary>
        /// Is this card villain team card?
        /// </summary>
        public bool IsVillainTeam
        {
            get
            {
                return Kind == DeckDefinition.DeckKind.VillainTeam;
            }
        }
        /// <summary>
        /// Is this card villain team character card?
        /// </summary>
        public bool IsVillainTeamCharacter
        {
            get
            {
                return IsVillainTeam && IsCharacter;
            }
        }

        /// <summary>
        /// Is this card a cover keyword card?
        /// </summary>
        public bool IsCover
        {
            get
            {
                return DoKeywordsContain("cover");
            }
        }

        /// <summary>
        /// Is this card a time portal keyword card?
        /// </summary>
        public bool IsTimePortal
        {
            get
            {
                return DoKeywordsContain("time portal");
            }
        }

        /// <summary>
        /// Is this card a drug keyword card?
        /// </summary>
        public bool IsDrug
        {
            get
            {
                return DoKeywordsContain("drug");
            }
        }

        /// <summary>
        /// Is this card a fowl keyword card?
        /// </summary>
        public bool IsFowl
        {
            get
            {
                return DoKeywordsContain("fowl");
            }
        }

        /// <summary>
        /// Is this card a cohort keyword card?
        /// </summary>
        public bool IsCohort
        {
            get
            {
                return DoKeywordsContain("cohort");
            }
        }

        /// <summary>
        /// Is this card a primeval limb keyword card?
        /// </summary>
        public bool IsPrimevalLimb
        {
            get
            {
                return DoKeywordsContain("primeval limb");
            }
        }

        /// <summary>
        /// Is this card infected?
        /// </summary>
        public bool IsInfected
        {
            get
            {
                // The match is on the exact identifier "Infection" among the cards next to this
                // one, and only while this card is in play with game text.
                return IsInPlayAndHasGameText && NextToLocation.Cards.Any(c => c.Identifier == "Infection");
            }
        }

        /// <summary>
        /// Is this card a demon keyword card?
        /// </summary>
        public bool IsDemon
        {
            get
            {
                return DoKeywordsContain("demon");
            }
        }

        /// <summary>
        /// Is this card a voodoo pin keyword card?
        /// </summary>
        public bool IsVoodooPin
        {
            get
            {
                return DoKeywordsContain("voodoo pin");
            }
        }

        /// <summary>
        /// Is this card a zombie keyword card?
        /// </summary>
        public bool IsZombie
        {
            get
            {
                return DoKeywordsContain("zombie");
            }
        }

        /// <summary>
        /// Is this card a diversion keyword card?
        /// </summary>
        public bool IsDiversion
        {
            get
            {
                return DoKeywordsContain("diversion");
            }
        }

        /// <summary>
        /// Is this card a clue keyword card?
        /// </summary>
        public bool IsClue
        {
            get
            {
                return DoKeywordsContain("clue");
            }
        }

        /// <summary>
        /// Is this card an anomaly keyword card?
        /// </summary>
        public bool IsAnomaly
        {
            get
            {
                return DoKeywordsContain("anomaly");
            }
        }

        /// <summary>
        /// Is this card an agent keyword card?
        /// </summary>
        public bool IsAgent
        {
            get
            {
                return DoKeywordsContain("agent");
            }
        }

        /// <summary>
        /// Is this card an inmate keyword card?
        /// </summary>
        public bool IsInmate
        {
            get
            {
                return DoKeywordsContain("inmate");
            }
        }

        /// <summary>
        /// Is this card a bounty keyword card?
        /// </summary>
        public bool IsBounty
        {
            get
            {
                return DoKeywordsContain("bounty");
            }
        }

        /// <summary>
        /// Is this card a scion keyword card?
        /// </summary>
        public bool IsScion
        {
            get
            {
                return DoKeywordsContain("scion");
            }
        }

        /// <summary>
        /// Is this card a title keyword card?
        /// </summary>
        public bool IsTitle
        {
            get
            {
                return DoKeywordsContain("title");
            }
        }

        /// <summary>
        /// Is this card a manifestation keyword card?
        /// </summary>
        public bool IsManifestation
        {
            get
            {
                return DoKeywordsContain("manifestation");
            }
        }

        /// <summary>
        /// Is this card a nemesis keyword card?
        /// </summary>
        public bool IsNemesis
        {
            get
            {
                return DoKeywordsContain("nemesis");
            }
        }

        /// <summary>
        /// Is this card a surge keyword card?
        /// </summary>
        public bool IsSurge
        {
            get
            {
                return DoKeywordsContain("surge");
            }
        }

        /// <summary>
        /// Is this card a clone keyword card?
        /// </summary>
        public bool IsClone
        {
            get
            {
                return DoKeywordsContain("clone");
            }
        }

        /// <summary>
        /// Is this card a signature keyword card?
        /// </summary>
        public bool IsSignature
        {
            get
            {
                return DoKeywordsContain("signature");
            }
        }

        /// <summary>
        /// Is this card a fleshchild keyword card?
        /// </summary>
        public bool IsFleshchild
        {
            get
            {
                return DoKeywordsContain("fleshchild");
            }
        }

        /// <summary>
        /// Is this card a vampire keyword card?
        /// </summary>
        public bool IsVampire
        {
            get
            {
                return DoKeywordsContain("vampire");
            }
        }

        /// <summary>
        /// Is this card a handler keyword card?
        /// </summary>
        public bool IsHandler
        {
            get
            {
                return DoKeywordsContain("handler");
            }
        }

        /// <summary>
        /// Is this card an attraction keyword card?
        /// </summary>
        public bool IsAttraction
        {
            get
            {
                return DoKeywordsContain("attraction");
            }
        }

        public Location NativeDeck
        {
            get
            {
                // A card from a sub-deck returns to its owner's matching sub-deck, found by the
                // parent deck's identifier. Otherwise it returns to the main deck.
                if (ParentDeck.IsSubDeck)
                {
                    return Owner.FindSubDeck(ParentDeck.Identifier);
                }
                return Owner.Deck;
            }
        }

        public DeckDefinition ParentDeck
        {
            get
            {
                return Definition.ParentDeck;
            }
        }

        public string Title
        {
            get
            {
                // A promo title, when present, takes precedence over the base title.
                return Definition.PromoTitle ?? Definition.Title;
            }
        }

        public bool IsPromoCard
        {
            get
            {
                return !String.IsNullOrEmpty(Definition.PromoIdentifier);
            }
        }

        public string PromoIdentifierOrIdentifier
        {
            get
            {
                return Definition.PromoIdentifierOrIdentifier;
            }
        }

        /// <summary>
        /// Is this card a gunman keyword card?
        /// </summary>
        public bool IsGunman
        {
            get
            {
                return DoKeywordsContain("gunman");
            }
        }

        /// <summary>
        /// Is this card a style keyword card?
        /// </summary>
        public bool IsStyle
        {
            get
            {
                return DoKeywordsContain("style");
            }
        }

        /// <summary>
        /// Is this card a tool keyword card?
        /// </summary>
        public bool IsTool
        {
            get
            {
                return DoKeywordsContain("tool");
            }
        }

        /// <summary>
        /// Is this card an underboss keyword card?
        /// </summary>
        public bool IsUnderboss
        {
            get
            {
                return DoKeywordsContain("underboss");
            }
        }

        /// <summary>
        /// Is this card a thug keyword card?
        /// </summary>
        public bool IsThug
        {
            get
            {
                return DoKeywordsContain("thug");
            }
        }

        /// <summary>
        /// Is this card a treasure keyword card?
        /// </summary>
        public bool IsTreasure
        {
            get
            {
                return DoKeywordsContain("treasure");
            }
        }

        /// <summary>
        /// Is this card a trial keyword card?
        /// </summary>
        public bool IsTrial
        {
            get
            {
                return DoKeywordsContain("trial");
            }
        }

        /// <summary>
        /// Is this card an instrument keyword card?
        /// </summary>
        public bool IsInstrument
        {
            get
            {
                return DoKeywordsContain("instrument");
            }
        }

        /// <summary>
        /// Is this card a melody keyword card?
        /// </summary>
        public bool IsMelody
        {
            get
            {
                return DoKeywordsContain("melody");
            }
        }

        /// <summary>
        /// Is this card a harmony keyword card?
        /// </summary>
        public bool IsHarmony
        {
            get
            {
                return DoKeywordsContain("harmony");
            }
        }

        /// <summary>
        /// Is this card a rhythm keyword card?
        /// </summary>
        public bool IsRhythm
        {
            get
            {
                return DoKeywordsContain("rhythm");
            }
        }

        /// <summary>
        /// Is this card a distortion keyword card?
        /// </summary>
        public bool IsDistortion
        {
            get
            {
                return DoKeywordsContain("distortion");
            }
        }

        /// <summary>
        /// Is this card a projection keyword card?
        /// </summary>
        public bool IsProjection
        {
            get
            {
                return DoKeywordsContain("projection");
            }
        }
        
        public bool WillBeDestroyed 
        { 
            get
            {
                // A non-target, with null HP, never reports that it will be destroyed. Zero or
                // negative HP does.
                return HitPoints.HasValue && HitPoints.Value <= 0;
            }
        }

        public bool IsBeingDestroyed
        {
            get
            {
                // Only destroy entries that actually moved the card count. An entry whose
                // post-destroy location equals its original location means the card stayed where
                // it was, so it is ignored here.
                DestroyCardJournalEntry latestDestroyEntry = Owner.Game.Journal.DestroyCardEntriesThisTurn().Where(dcje => (dcje.Card == this) && (dcje.PostDestroyLocation != dcje.OriginalLocation)).LastOrDefault();
                // The latest enter-play entry this turn is used to tell a destroy that is still
                // pending from one the card has already come back from.
                CardEntersPlayJournalEntry latestEnterEntry = Owner.Game.Journal.CardEntersPlayEntriesThisTurn().Where(cepj => cepj.Card == this).LastOrDefault();
                // With no qualifying destroy entry this turn, the card is never reported as being
                // destroyed.
                if (latestDestroyEntry != null)
                {
                    if (latestEnterEntry != null)
                    {
                        // Both positions come from the journal's full entry list, so the two
                        // entries can be ordered against each other. The indices are nullable, so
                        // a missing entry yields no value rather than a number.
                        int? destroyIndex = Owner.Game.Journal.Entries.IndexOf(latestDestroyEntry);
                        int? enterIndex = Owner.Game.Journal.Entries.IndexOf(latestEnterEntry);
                        // A lifted comparison on nullable ints is false when either side has no
                        // value, so this early exit only fires when both indices exist. For
                        // example, destroy at index 12 and re-entry at index 15 means the card
                        // came back after the destroy, so it is not being destroyed.
                        if (destroyIndex <= enterIndex) return false;
                        // This line is reached when the destroy comes later (for example destroy
                        // at 20, enter at 15) or when an index is missing. Only the first case
                        // yields true.
                        return destroyIndex.HasValue && enterIndex.HasValue;
                    }
                    else
                    {
                        // The card was destroyed this turn and has not re-entered play since, so
                        // the destroy counts.
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsLeavingPlay
        {
            get
            {
                JournalEntry latestOutEntry = null;
                // Targets are looked up among target-leaves-play entries, and non-targets among
                // card-leaves-play entries. Whether the card is a target at the time of the call
                // decides which list is searched.
                if (IsTarget)
                {
                    latestOutEntry = Owner.Game.Journal.TargetLeavesPlayEntriesThisTurn().Where(tlpj => tlpj.Target == this).LastOrDefault();
                }
                else
                {
                    latestOutEntry = Owner.Game.Journal.CardLeavesPlayEntriesThisTurn().Where(clpj => clpj.Card == this).LastOrDefault();
                }
                // The same enter-play check as IsBeingDestroyed applies: the card is only leaving
                // play if its latest out entry comes after its latest enter entry this turn.
                CardEntersPlayJournalEntry latestInEntry = Owner.Game.Journal.CardEntersPlayEntriesThisTurn().Where(cepj => cepj.Card == this).LastOrDefault();
                if (latestOutEntry != null)
                {
                    if (latestInEntry != null)
                    {
                        // A lifted nullable comparison is false if either index is missing, so
                        // this early exit needs both entries present in the journal. For example,
                        // out at 7 and in at 9 returns false.
                        if (Owner.Game.Journal.Entries.IndexOf(latestOutEntry) <= Owner.Game.Journal.Entries.IndexOf(latestInEntry))
                        {
                            return false;
                        }
                        // True only when both indices exist and the out entry is the later one,
                        // for example out at 9 and in at 7.
                        return Owner.Game.Journal.Entries.IndexOf(latestOutEntry).HasValue && Owner.Game.Journal.Entries.IndexOf(latestInEntry).HasValue;
                    }
                    else
                    {
                        // The card left play this turn and has not entered play since.
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Is this card a real card?
        /// </summary>
        public bool IsRealCard
        {
            get
            {
                return Definition.IsRealCard;
            }
        }

        /// <summary>
        /// Is this card an elemental keyword card?
        /// </summary>
        public bool IsElemental
        {
            get
            {
                return DoKeywordsContain("elemental");
            }
        }

        /// <summary>
        /// Is this card a plating keyword card?
        /// </summary>
        public bool IsPlating
        {
            get
            {
                return DoKeywordsContain("plating");
            }
        }

        /// <summary>
        /// Is this card a crew keyword card?
        /// </summary>
        public bool IsCrew
        {
            get
            {
                return DoKeywordsContain("crew");
            }
        }

        public bool IsJinx
        {
            get
            {
                return DoKeywordsContain("jinx");
            }
        }

        /// <summary>
        /// Is this card a lucky keyword card?
        /// </summary>
        public bool IsLucky
        {
            get
            {
                return DoKeywordsContain("lucky");
            }
        }

        /// <summary>
        /// Is this card a construct keyword card?
        /// </summary>
        public bool IsConstruct
        {
            get
            {
                return DoKeywordsContain("construct");
            }
        }

        /// <summary>
        /// Is this card jinxed?
        /// </summary>
        public bool IsJinxed
        {
            get
            {
                // A jinx card next to this card only counts while this card is not under another
                // card.
                return !IsUnderCard && NextToLocation.Cards.Any(c => c.IsJinx);
            }
        }

        /// <summary>
        /// Is this card a catastrophe keyword card?
        /// </summary>
        public bool IsCatastrophe
        {
            get
            {
                return DoKeywordsContain("catastrophe");
            }
        }

        /// <summary>
        /// Is this card a link keyword card?
        /// </summary>
        public bool IsLink
        {
            get
            {
                return DoKeywordsContain("link");
            }
        }

        /// <summary>
        /// Is this card a tiny keyword card?
        /// </summary>
        public bool IsTiny
        {
            get
            {
                return DoKeywordsContain("tiny");
            }
        }

        /// <summary>
        /// Is this card a civilian keyword card?
        /// </summary>
        public bool IsCivilian
        {
            get
            {
                return DoKeywordsContain("civilian");
            }
        }

        /// <summary>
        /// Is this card a gladiator keyword card?
        /// </summary>
        public bool IsGladiator
        {
            get
            {
                return DoKeywordsContain("gladiator");
            }
        }

        /// <summary>
        /// Is this card a condition keyword card?
        /// </summary>
        public bool IsCondition
        {
            get
            {
                return DoKeywordsContain("condition");
            }
        }

        /// <summary>
        /// Is this card the proletariat character?
        /// </summary>
        public bool IsProletariat
        {
            get
            {
                // Both the single-character identifier and the team-character identifier match.
                return Identifier == "Proletariat" || Identifier == "ProletariatTeamCharacter";
            }
        }

        /// <summary>
        /// Is this card a form keyword card?
        /// </summary>
        public bool IsForm
        {
            get
            {
                return DoKeywordsContain("form");
            }
        }

        /// <summary>
        /// Is this card a structure keyword card?
        /// </summary>
        public bool IsStructure
        {
            get
            {
                return DoKeywordsContain("structure");
            }
        }

        /// <summary>
        /// Is this card a level keyword card?
        /// </summary>
        public bool IsLevel
        {
            get
            {
                return DoKeywordsContain("level");
            }
        }

        /// <summary>
        /// Is this card a room keyword card?
        /// </summary>
        public bool IsRoom
        {
            get
            {
                return DoKeywordsContain("room");
            }
        }

        /// <summary>
        /// Is this card a snare keyword card?
        /// </summary>
        public bool IsSnare
        {
            get
            {
                return DoKeywordsContain("snare");
            }
        }

        /// <summary>
        /// Is this card a hunter tech keyword card?
        /// </summary>
        public bool IsHunterTech
        {
            get
            {
                return DoKeywordsContain("hunter tech");
            }
        }

        /// <summary>
        /// Is this card a magmarian keyword card?
        /// </summary>
        public bool IsMagmarian
        {
            get
            {
                return DoKeywordsContain("magmarian");
            }
        }

        /// <summary>
        /// Is this card a position keyword card?
        /// </summary>
        public bool IsPosition
        {
            get
            {
                return DoKeywordsContain("position");
            }
        }

        /// <summary>
        /// Is this card a tribunal a.i. keyword card?
        /// </summary>
        public bool IsTribunalAI
        {
            get
            {
                return DoKeywordsContain("tribunal a.i.");
            }
        }

        /// <summary>
        /// Is this card a software keyword card?
        /// </summary>
        public bool IsSoftware
        {
            get
            {
                return DoKeywordsContain("software");
            }
        }

        /// <summary>
        /// Is this card a hardware keyword card?
        /// </summary>
        public bool IsHardware
        {
            get
            {
                return DoKeywordsContain("hardware");
            }
        }

        /// <summary>
        /// Is this card a concept keyword card?
        /// </summary>
        public bool IsConcept
        {
            get
            {
                return DoKeywordsContain("concept");
            }
        }

        /// <summary>
        /// Is this card a fragment keyword card?
        /// </summary>
        public bool IsFragment
        {
            get
            {
                return DoKeywordsContain("fragment");
            }
        }

        public DeckDefinition.DeckKind Kind
        {
            get
            {
                // Precedence order is: the flipped override when the card is flipped, then the
                // plain override, then the parent deck's kind. A flipped card with only
                // OverrideKind set still uses OverrideKind, because the second branch also accepts
                // a missing flipped override.
                if ((Definition.OverrideFlippedKind.HasValue) && IsFlipped)
                {
                    return Definition.OverrideFlippedKind.Value;
                }
                else if (Definition.OverrideKind.HasValue && ((!IsFlipped) || (!Definition.OverrideFlippedKind.HasValue)))
                {
                    return Definition.OverrideKind.Value;
                }
                // This is the fallback when no override applies to the current flip state.
                return ParentDeck.Kind;
            }
        }

        public Card ResponsibleTarget
        {
            get
            {
                // When a non-target hero or villain card's effects need a target, the owner's
                // character card stands in for it. Other cards fall back to the card they sit next
                // to or below, but only if that card is a target.
                if(IsTarget)
                {
                    return this;
                }
                if(IsHero || IsVillain)
                {
                    return Owner.CharacterCard;
                }
                if (Location.IsNextToCard || Location.IsBelowCard)
                {
                    if (Location.OwnerCard.IsTarget)
                    {
                        return Location.OwnerCard;
                    }
                }
                // Null means no responsible target exists, for example for an environment card
                // that is not next to a target.
                return null;
            }
        }

        public bool IsIncapacitated
        {
            get
            {
                // A character card is incapacitated when it is flipped, or when it is a real card
                // that has lost target status. It must also be in play with game text and be a
                // hero, villain-team or Ennead character.
                return IsInPlayAndHasGameText && (IsHeroCharacterCard || IsVillainTeamCharacter || IsEnneadCharacter) && ((IsFlipped) || (IsRealCard && (!IsTarget)));
            }
        }

        public bool IsOutOfGame
        {
            get
            {
                return Location.IsOutOfGame;
            }
        }

        public bool IsOffToTheSide
        {
            get
            {
                return Location.IsOffToTheSide;
            }
        }

        public bool IsIncapacitatedOrOutOfGame
        {
            get
            {
                return IsIncapacitated || IsOutOfGame;
            }
        }

        public string BackgroundColor
        {
            get
            {
                // The foil colour is used only when the definition provides one. Otherwise the
                // regular colour applies even for foil cards.
                if (IsFoilVersion && Definition.FoilBackgroundColor != null)
                {
                    return Definition.FoilBackgroundColor;
                }
                return Definition.BackgroundColor;
            }
        }

        public IEnumerable<CardDefinition.IncapacitatedAbilityDefinition> IncapacitatedAbilities
        {
            get
            {
                // An empty foil ability list falls back to the regular incapacitated abilities.
                if (IsFoilVersion && Definition.FoilIncapacitatedAbilities.Count() > 0)
                {
                    return Definition.FoilIncapacitatedAbilities;
                }
                return Definition.IncapacitatedAbilities;
            }
        }

        public bool IsActive
        {
            get
            {
                // Only character cards can be active. Any character that is neither incapacitated
                // nor out of the game counts as active.
                return IsCharacter && (!IsIncapacitatedOrOutOfGame);
            }
        }

        /// <summary>
        /// Does this card have a specified keyword?
        /// </summary>
        public bool DoKeywordsContain(string keyword, bool evenIfUnderCard = false, bool evenIfFaceDown = false)
        {
            // By default, cards under another card and face-down non-character cards have no
            // keywords. The two flags lift those rules one at a time.
            if ((evenIfUnderCard || (!IsUnderCard)) && (evenIfFaceDown || (!IsFaceDownNonCharacter)))
            {
                // Keywords are read from the side currently showing, so flipping a card can change
                // its keywords.
                return (IsFlipped ? Definition.FlippedKeywords : Definition.Keywords).Contains(keyword);
            }
            return false;
        }

        /// <summary>
        /// Does this card have one or more of the specified keywords?
        /// </summary>
        public bool DoKeywordsContain(IEnumerable<string> keywords, bool evenIfUnderCard = false, bool evenIfFaceDown = false)
        {
            // The check stops at the first match. An empty sequence returns false.
            foreach (string keyword in keywords)
            {
                if (DoKeywordsContain(keyword, evenIfUnderCard, evenIfFaceDown)) return true;
            }
            return false;
        }

        public IEnumerable<Location> FindLocationsWhere(Func<Location, bool> where)
        {
            return _locations.Where(where);
        }

        public void GainHP(Card sourceCard, int amount)
        {
            if (IsTarget)
            {
                // For a non-promo SpiteCharacter whose owner is in challenge mode, the cap at
                // maximum HP is skipped, so HP may rise above MaximumHitPoints.
                if (!(Identifier == "SpiteCharacter" && !IsPromoCard && Owner != null && Owner.IsChallenge))
                {
                    // IsTarget guarantees both HitPoints and MaximumHitPoints have values, so
                    // .Value cannot throw here. For example, with max 30 and current 26 the gain
                    // limit is 4, and a request for 10 is reduced to 4.
                    int gainLimit = MaximumHitPoints.Value - HitPoints.Value;
                    if (amount > gainLimit)
                    {
                        Log.Warning("GainHP with amount (" + amount.ToString() + ") exceeds maximum HP, reducing to " + gainLimit + ".");
                        amount = gainLimit;
                    }
                }
                // When the target is already at maximum, the gain limit is 0 and nothing is
                // recorded in the journal. Negative amounts are also ignored.
                if (amount > 0)
                {
                    HitPoints = HitPoints + amount;
                    // The journal receives the amount actually applied after clamping, together
                    // with the resulting HP.
                    Owner.Game.Journal.RecordGainHP(sourceCard, this, amount, HitPoints.Value);
                }
                else
                {
                    Log.Warning("Card.GainHP not doing anything with 0 amount.");
                }
            }
            else
            {
                Log.Error("Card received a GainHP call but it isn't a target: " + this);
            }
        }

        /// <summary>
        /// Gets the incapacitated ability description.
        /// </summary>
        /// <returns>The incapacitated ability description.</returns>
        public string GetIncapacitatedAbilityDescription(int powerIndex)
        {
            // An index past the end gives null rather than throwing, so callers can probe for
            // abilities that do not exist.
            if (IncapacitatedAbilities.Count() > powerIndex)
            {
                return IncapacitatedAbilities.ElementAt(powerIndex).Text;
            }
            return null;
        }

        /// <summary>
        /// Gets the incapacitated ability button text.
        /// </summary>
        /// <returns>The button text for the incapacitated ability button.</returns>
        public string GetIncapacitatedAbilityButtonText(int powerIndex)
        {
            if (IncapacitatedAbilities.Count() > powerIndex)
            {
                return IncapacitatedAbilities.ElementAt(powerIndex).ButtonText;
            }
            return null;
        }

        /// <summary>
        /// Gets the activatable ability description.
        /// </summary>
        /// <returns>The activatable ability description.</returns>
        public string GetActivatableAbilityDescription(string abilityKey, int abilityIndex = 0)
        {
            if (Definition.ActivatableAbilities.Any(aad => aad.Name == abilityKey))
            {
                return Definition.ActivatableAbilities.Where(aad => aad.Name == abilityKey).ElementAt(abilityIndex).Text;
            }
            return null;
        }

        public string GetPowerDescription(int powerIndex)
        {
            IEnumerable<string> powerList = IsFlipped ? Definition.FlippedPowers : Definition.Powers;
            // Power text follows the current flip side. A null list or an index out of range gives
            // null.
            if (powerList != null && powerList.Count() > powerIndex)
            {
                return powerList.ElementAt(powerIndex);
            }
            return null;
        }

        public void RemoveTarget()
        {
            // Clearing both values turns the card into a non-target. The error is logged only when
            // both were already null.
            if(HitPoints != null || MaximumHitPoints != null)
            {
                HitPoints = null;
                MaximumHitPoints = null;
                return;
            }
            Log.Error("Card received a RemoveTarget call but it isn't a target: " + this);
        }

        /// <summary>
        /// Restores hit points to maximum.
        /// </summary>
        public void RestoreHPToMaximum()
        {
            // If the maximum is null, HP becomes null as well.
            HitPoints = MaximumHitPoints;
        }

        /// <summary>
        /// This is how the definition is reattached after deserialization, because _definition is
        /// not serialized.
        /// </summary>
        public void SetDefinition(CardDefinition definition)
        {
            _definition = definition;
        }

        /// <summary>
        /// Unlike SetFaceUp, flipping records nothing in the journal.
        /// </summary>
        public void SetFlipped(bool flipped)
        {
            IsFlipped = flipped;
        }

        public void SetFaceUp(bool faceUp)
        {
            IsFaceUp = faceUp;
            // Every face-up change is journaled, with this card recorded as both source and
            // subject.
            Owner.Game.Journal.RecordFlipCard(this, this);
        }

        /// <summary>
        /// Sets the hit points.
        /// </summary>
        /// <param name="amount">The amount.</param>
        public void SetHitPoints(int amount)
        {
            // This writes HP directly, without the target check, the cap at maximum or a journal
            // entry that GainHP and TakeDamage apply.
            HitPoints = amount;
        }

        /// <summary>
        /// Sets the maximum hit points.
        /// </summary>
        public void SetMaximumHP(int amount, bool alsoSetHP)
        {
            MaximumHitPoints = amount;
            if (alsoSetHP)
            {
                // When alsoSetHP is false, HP is left unchanged even if it now exceeds the new
                // maximum.
                HitPoints = amount;
            }
            Owner.Game.Journal.RecordChangeMaximumHP(this, amount, alsoSetHP);
        }

        /// <summary>
        /// Takes the damage.
        /// </summary>
        /// <param name="amount">The amount.</param>
        public void TakeDamage(int amount)
        {
            if (IsTarget)
            {
                // Zero and negative amounts change nothing. Healing goes through GainHP and never
                // through negative damage.
                if (amount > 0)
                {
                    try
                    {
                        // The checked block turns an Int32 underflow into an OverflowException
                        // instead of silent wraparound. For example, 5 HP minus int.MaxValue would
                        // otherwise wrap to a large positive value and leave the target alive.
                        HitPoints = checked(HitPoints - amount);
                    }
                    catch (OverflowException e)
                    {
                        Log.Warning("Card.TakeDamage overflowed: " + e.Message);
                        // The value is clamped to the lowest int so that WillBeDestroyed, which
                        // tests HP <= 0, still reports true after an overflow.
                        HitPoints = int.MinValue;
                    }
                }
                else
                {
                    Log.Warning("Card.TakeDamage not doing anything with 0 amount");
                }
            }
            else
            {
                Log.Error("Card received a TakeDamage call but it isn't a target: " + this);
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Empty attached locations are left out, so the text lists only the locations that
            // contain cards.
            string nextTo = NextToLocation.IsEmpty ? "" : "\n\t\t\t\t" + NextToLocation.ToString();
            string under = UnderLocation.IsEmpty ? "" : "\n\t\t\t\t" + UnderLocation.ToString();
            string below = "";
            string above = "";
            if (BelowLocation != null)
            {
                below = BelowLocation.IsEmpty ? "" : "\n\t\t\t\t" + BelowLocation.ToString();
            }
            return string.Format("[Card: Identifier={0}, InstanceIndex={1}, HitPoints={2}, MaximumHitPoints={3}, PlayIndex={4}, IsFlipped={5}, IsFaceUp={6}, NextTo={7}, Under={8}, Below={9}, Above={10}]", Identifier, InstanceIndex, HitPoints, MaximumHitPoints, PlayIndex, IsFlipped, IsFaceUp, nextTo, under, below, above);
        }

        public bool HasActivatableAbility(string abilityKey)
        {
            return Definition.ActivatableAbilities.Any(aad => aad.Name == abilityKey);
        }

        /// <summary>
        /// A null key counts every activatable ability. Otherwise only abilities whose name equals
        /// the key are counted.
        /// </summary>
        public int GetNumberOfActivatableAbilities(string abilityKey = null)
        {
            if (abilityKey == null)
            {
                return Definition.ActivatableAbilities.Count();
            }
            return Definition.ActivatableAbilities.Where(aad => aad.Name == abilityKey).Count();
        }

        public TokenPool FindTokenPool(string identifier)
        {
            // The first pool with a matching identifier wins. A missing pool gives null.
            return TokenPools != null ? TokenPools.Where(tp => tp.Identifier == identifier).FirstOrDefault() : null;
        }

        private TokenPool[] GenerateTokenPools(IEnumerable<CardDefinition.TokenPoolDefinition> definitions)
        {
            // Pools keep the definition order. Each pool is created with this card as its owner.
            TokenPool[] retVal = new TokenPool[definitions.Count()];
            for (int i = 0; i < definitions.Count(); i++)
            {
                CardDefinition.TokenPoolDefinition poolDefinition = definitions.ElementAt(i);
                retVal[i] = new TokenPool(poolDefinition.Identifier, poolDefinition.Name, poolDefinition.InitialValue, poolDefinition.MinimumValue, poolDefinition.MaximumValue, poolDefinition.Color, this);
            }
            return retVal;
        }

        public IEnumerable<Card> GetAllNextToCards(bool recursive)
        {
            // The non-recursive case returns the location's own card sequence rather than a copy.
            if(!recursive)
            {
                return NextToLocation.Cards;
            }
            List<Card> retVal = new List<Card>();
            // The result is depth first: each card comes before the cards next to it. For example,
            // A with B next to it, and B with C next to it, gives [B, C] for A.
            foreach (Card c in NextToLocation.Cards)
            {
                retVal.Add(c);
                retVal.AddRange(c.GetAllNextToCards(true));
            }
            return retVal;
        }

        public bool IsAtLocationRecursive(Location location)
        {
            // The check walks up through the cards this card sits next to or under. It is true if
            // any card in that chain is at the given location.
            return Location == location || (Location.OwnerCard != null && Location.OwnerCard.IsAtLocationRecursive(location));
        }

        public bool IsInLocation(Location location)
        {
            // A play-area location matches any play area belonging to the same turn taker. Every
            // other location must match exactly.
            return location.IsPlayArea ? Location.IsPlayAreaOf(location.OwnerTurnTaker) : Location == location;
        }

        public void SetNemesisIdentifiers(IEnumerable<string> nemesisIdentifiers)
        {
            _nemesisIdentifiers = nemesisIdentifiers.ToList();
        }
    }
}
