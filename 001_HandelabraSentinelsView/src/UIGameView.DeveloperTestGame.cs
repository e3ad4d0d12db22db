/*
 * Builds a fixed developer test game and returns it. It creates a Game from seven deck identifiers
 * and a table of alternate identifiers, then looks up a set of turn takers by identifier and
 * arranges cards, hit points and tokens for each one it found. The first and last entries of
 * game.TurnTakers each go through their own identifier chain, which runs before and after the
 * fixed team and hero blocks. The method then makes Bunker's turn phase active, clears the ref
 * flag, and in a multiplayer room claims control of some heroes. Each hero and team block runs
 * only when its lookup found that deck.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public partial class UIGameView : MonoBehaviour
    {
		/// <summary>
		/// Always returns the arranged Game and always leaves shouldStartGame false, so a caller
		/// that reads the flag after the call never sees true. Everything before the phase step
		/// only changes the state of the new game; nothing outside it is touched until the
		/// multiplayer calls at the end.
		/// </summary>
		private Game SetupTestingGameJohn(ref bool shouldStartGame)
		{
            // Maps a deck identifier to an alternate identifier, and the whole table is passed
            // into the Game constructor. Of its keys, only Bunker and Guise also appear in the
            // deck list below, and SkyScraper in that list has no entry here. Entries can be added
            // or removed without touching the later set-up blocks, because those match on turn
            // taker identifiers, not on this table.
            Dictionary<string, string> cardDeckOverrides = new Dictionary<string, string>
            {
                { "Bunker", "FreedomFiveBunkerCharacter" },
                { "TheWraith", "RookCityWraithCharacter" },
                { "Legacy", "YoungLegacyCharacter" },
                { "Expatriette", "DarkWatchExpatrietteCharacter" },
                { "Spite", "SpiteAgentOfGloomCharacter" },
                { "Guise", "SantaGuiseCharacter" },
                { "TheVisionary", "DarkVisionaryCharacter" },
                { "TheSentinels", "AdamantSentinelsInstructions" },
                { "DrMedicoCharacter", "AdamantDrMedicoCharacter" },
                { "Parse", "FugueStateParseCharacter" },
            };

            // Which identifiers are listed decides which lookups below return non-null and so
            // which set-up blocks run. The other constructor arguments are fixed literals and
            // empty arrays, so every call builds a game from the same inputs.
            Game game = new Game(new string[] {
                    "AmbuscadeTeam",
                    "Bunker",
                    "MissInformationTeam",
                    "SkyScraper",
                    "FrictionTeam",
                    "Guise",
                    "SilverGulch1883",
                }, false, cardDeckOverrides, 42, false, null, null, new string[0], false, new string[0]);

            // The first and last entries of TurnTakers are taken whatever kind of turn taker they
            // are. Each is matched against its own chain of identifier comparisons further down,
            // and an identifier with no branch leaves that turn taker untouched.
            var villainOne = game.TurnTakers.First();
            var villainTwo = game.TurnTakers.Last();
            // FirstOrDefault yields null for any hero that is not in this game, which is why each
            // hero block below begins with a null check on its variable.
            var argentAdept = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "TheArgentAdept");
            var absoluteZero = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "AbsoluteZero");
            var bunker = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "Bunker");
            var captainCosmic = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "CaptainCosmic");
            var chronoRanger = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "ChronoRanger");
            var expatriette = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "Expatriette");
            var fanatic = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "Fanatic");
            var guise = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "Guise");
            var haka = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "Haka");
            var knyfe = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "Knyfe");
            var legacy = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "Legacy");
            var mrFixer = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "MrFixer");
            var naturalist = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "TheNaturalist");
            var nightMist = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "NightMist");
            var omnitron = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "OmnitronX");
            var parse = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "Parse");
            var ra = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "Ra");
            var scholar = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "TheScholar");
            var sentinels = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "TheSentinels");
            var setback = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "Setback");
            var skyScraper = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "SkyScraper");
            var tachyon = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "Tachyon");
            var tempest = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "Tempest");
            var unity = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "Unity");
            var visionary = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "TheVisionary");
            var wraith = game.HeroTurnTakers.FirstOrDefault(t => t.Identifier == "TheWraith");
            // Team villains are searched in VillainTurnTakers rather than HeroTurnTakers, with the
            // same null result when absent.
            var ambuscadeTeam = game.VillainTurnTakers.FirstOrDefault(t => t.Identifier == "AmbuscadeTeam");
            var baronBladeTeam = game.VillainTurnTakers.FirstOrDefault(t => t.Identifier == "BaronBladeTeam");
            var citizensHammerAndAnvil = game.VillainTurnTakers.FirstOrDefault(t => t.Identifier == "CitizensHammerAndAnvilTeam");
            var frictionTeam = game.VillainTurnTakers.FirstOrDefault(t => t.Identifier == "FrictionTeam");
            var frightTrainTeam = game.VillainTurnTakers.FirstOrDefault(t => t.Identifier == "FrightTrainTeam");
            var laCapitanTeam = game.VillainTurnTakers.FirstOrDefault(t => t.Identifier == "LaCapitanTeam");
            var proletariatTeam = game.VillainTurnTakers.FirstOrDefault(t => t.Identifier == "ProletariatTeam");

            // At most one branch of this chain runs. It is picked by exact, case-sensitive
            // comparison of villainOne.Identifier, so an identifier spelled differently from every
            // branch falls through with no changes.
            if (villainOne != null)
            {
                if (villainOne.Identifier == "Ambuscade")
                {
                    // Sets the villain character card straight to 1 hit point. CitizenDawn,
                    // Omnitron and Spite below do the same.
                    villainOne.CharacterCard.SetHitPoints(1);
                }
                else if (villainOne.Identifier == "AkashBhuta")
                {
                    // Each array entry is passed separately, so the repeated EnsnaringBrambles and
                    // MountainousCarapace entries each count once in the call.
                    villainOne.StackTopOfDeck(new string[] { "DisruptTheField", "EnsnaringBrambles", "EnsnaringBrambles", "MountainousCarapace", "MountainousCarapace" });
                }
                else if (villainOne.Identifier == "Apostate")
                {
                    villainOne.PutIntoPlay(new string[] { "TomeOfTheUnknowable", "ImpPilferer" });
                }
                else if (villainOne.Identifier == "BaronBlade")
                {
                    // StackDeck is called with shouldShuffle set to false, and the array holds
                    // HastenDoom at both its first and last position.
                    villainOne.StackDeck(new string[] { "HastenDoom", "MobileDefensePlatform", "BladeBattalion", "HastenDoom" }, shouldShuffle: false);
                }
                else if (villainOne.Identifier == "Chokepoint")
                {
                    villainOne.StackDeck(new string[] { "EmpoweredSelfRepair", "NewfoundPower", "StrippedResources" }, shouldShuffle: false);
                    villainOne.PutIntoPlay(new string[] { "KineticLooter", "KineticLooter" });
                }
                else if (villainOne.Identifier == "TheChairman")
                {
                    var chairman = villainOne.GetCardByIdentifier("TheOperative");
                }
                else if (villainOne.Identifier == "CitizenDawn")
                {
                    villainOne.CharacterCard.SetHitPoints(1);
                }
                else if (villainOne.Identifier == "Deadline")
                {
                    villainOne.PutIntoPlay(new string[] { "MagneticPoleShift" });
                }
                else if (villainOne.Identifier == "TheDreamer")
                {
                    villainOne.PutIntoPlay(new string[] { "MacabreSpecter", "MacabreSpecter", "TreacherousApe" });
                }
                else if (villainOne.Identifier == "TheEnnead")
                {
                    villainOne.PutIntoPlay(new string[] { "TheShrineOfTheEnnead", "Atum", "Geb", "Isis" });
                    // Cards are put into play before the deck top is stacked, so the stacking
                    // happens only after those four cards have been requested.
                    villainOne.StackTopOfDeck(new string[] { "AncientMagicks" });
                }
                else if (villainOne.Identifier == "GloomWeaver")
                {
                    // Sets the GloomWeaver character card to 20 hit points, then stacks an
                    // unshuffled deck with CrimsonPin at both ends of the array.
                    villainOne.CharacterCard.SetHitPoints(20);
                    villainOne.StackDeck(new string[]
                    {
                        "CrimsonPin",
                        "StrengthOfTheGrave",
                        "CrimsonPin"
                    }, shouldShuffle: false);
                }
                else if (villainOne.Identifier == "Infinitor")
                {
                    villainOne.PutIntoPlay(new string[] { "RecalescentHellion", "RecalescentHellion" });
                }
                else if (villainOne.Identifier == "KaargraWarfang")
                {

                }
                else if (villainOne.Identifier == "Kismet")
                {
                    villainOne.PutIntoPlay(new string[] { "InconceivableObstruction" });
                }
                else if (villainOne.Identifier == "MissInformation")
                {
                    villainOne.PutIntoPlay(new string[] { "ConcealedBetrayal" });
                }
                else if (villainOne.Identifier == "Omnitron")
                {
                    villainOne.CharacterCard.SetHitPoints(1);
                    // Hit points drop to 1 before S83AssaultDrone is requested into play.
                    villainOne.PutIntoPlay(new string[] { "S83AssaultDrone" });
                }
                else if (villainOne.Identifier == "PlagueRat")
                {
                    // Flips the character card, stacks two Infection cards without shuffling, then
                    // moves the deck's top card twice. Each MoveCard call reads Deck.TopCard at
                    // the moment it runs. The first goes to the NextToLocation of Guise's
                    // character card and the second to SkyScraper's. Both calls pass the same four
                    // trailing literals.
                    villainOne.CharacterCard.SetFlipped(true);
                    villainOne.StackDeck(new string[] { "Infection", "Infection" }, shouldShuffle: false);
                    villainOne.MoveCard(
                        villainOne.Deck.TopCard,
                        guise.CharacterCard.NextToLocation,
                        false,
                        0,
                        true,
                        false
                    );
                    villainOne.MoveCard(
                        villainOne.Deck.TopCard,
                        skyScraper.CharacterCard.NextToLocation,
                        false,
                        0,
                        true,
                        false
                    );
                }
                else if (villainOne.Identifier == "Spite")
                {
                    villainOne.CharacterCard.SetHitPoints(1);
                    // One LabRaid is stacked after the character card is set to 1 hit point.
                    villainOne.StackTopOfDeck(new string[] { "LabRaid" });
                }
                else if (villainOne.Identifier == "WagerMaster")
                {
                    // All six identifiers go into play in a single call, in the order listed.
                    villainOne.PutIntoPlay(new string[]
                    {
                        "NotAllHeSeems",
                        "AnUnwiseWager",
                        "Wagelings",
                        "WhoAreYouFighting",
                        "TheNewDeal",
                        "LosingToTheOdds"
                    });
                }
            }

            // The team villain blocks run after the villainOne chain, so anything they change is
            // applied on top of what that chain already did.
            if(ambuscadeTeam != null)
            {
                ambuscadeTeam.PutIntoPlay(new string[]
                {
                    "Glamour"
                });
            }

            if (baronBladeTeam != null)
            {
                // One VengefulAssault is stacked on the deck, then two ImpulsionBeam entries go to
                // the trash in a separate call.
                baronBladeTeam.StackTopOfDeck(new string[]
                {
                    "VengefulAssault"
                });
                baronBladeTeam.PutInTrash(new string[]
                {
                    "ImpulsionBeam",
                    "ImpulsionBeam"
                });
            }

            if(citizensHammerAndAnvil != null)
            {
                // Every character card of this team, not only the first, is set to 1 hit point.
                foreach(var character in citizensHammerAndAnvil.CharacterCards)
                {
                    character.SetHitPoints(1);
                }
            }

            if(frictionTeam != null)
            {
                frictionTeam.StackTopOfDeck(new string[]
                {
                    "UnhealthySpeed",
                    "SpeedySidestep"
                });
            }

            if(frightTrainTeam != null)
            {
                // MoveAllCards(Deck, Trash) runs before ImprobableGrapple is stacked. If the two
                // calls were swapped, the stacked card would be moved to the trash with the rest
                // of the deck.
                frightTrainTeam.MoveAllCards(frightTrainTeam.Deck, frightTrainTeam.Trash);
                frightTrainTeam.StackTopOfDeck(new string[]
                {
                    "ImprobableGrapple"
                });
                // The character card is set to 1 hit point last, after both deck operations.
                frightTrainTeam.CharacterCard.SetHitPoints(1);
            }

            if(laCapitanTeam != null)
            {
                laCapitanTeam.StackTopOfDeck(new string[]
                {
                    "AnomalousShift"
                });
            }

            if(proletariatTeam != null)
            {
                proletariatTeam.StackTopOfDeck(new string[]
                {
                    "OverwhelmTheMighty"
                });
                // Two Proletariat entries go into play in one call, after OverwhelmTheMighty is
                // stacked.
                proletariatTeam.PutIntoPlay(new string[]
                {
                    "Proletariat",
                    "Proletariat"
                });
            }

            if (argentAdept != null)
            {
                // Hero blocks use the params overloads of PutIntoPlay and PutInHand, which take
                // identifiers directly instead of a string array.
                argentAdept.PutIntoPlay(
                    "AlacritousSubdominant", "InspiringSupertonic",
                    "SyncopatedOnslaught", "RhapsodyOfVigor", "SarabandeOfDestruction"
                );
            }

             if (absoluteZero != null)
            {
                absoluteZero.PutIntoPlay(
                    "NullPointCalibrationUnit", "IsothermicTransducer",
                    "ThermalShockwave"
                );
                // Impale and Hoarfire are added to hand only after the three cards above are
                // requested into play.
                absoluteZero.PutInHand("Impale", "Hoarfire");
            }

            if (bunker != null)
            {
                // OmniCannon is put into play in its own call, before the other five Bunker cards.
                bunker.PutIntoPlay(
                    "OmniCannon"
                );
                bunker.PutIntoPlay(
                    "HeavyPlating", "AmmoDrop", "GrenadeLauncher",
                    "TurretMode", "FlakCannon"
                );
                // Bunker's hand gets ExternalCombustion after all six in-play requests.
                bunker.PutInHand(
                    "ExternalCombustion"
                );
            }

            if (captainCosmic != null)
            {
                captainCosmic.PutInHand(
                    "AutonomousBlade", "ConstructCataclysm", "CosmicWeapon"
                );
            }

            if (chronoRanger != null)
            {
                // Cards are added to hand before JimsHat is requested into play.
                chronoRanger.PutInHand("JustDoinMyJob", "SuddenContract");
                chronoRanger.PutIntoPlay("JimsHat");
            }

            if (expatriette != null)
            {
                // Five cards are requested into play, then four separate identifiers go to hand.
                expatriette.PutIntoPlay(
                    "Pride", "Prejudice",
                    "TacticalShotgun", "AssaultRifle", "HairtriggerReflexes"
                );
                expatriette.PutInHand(
                    "HollowPoints", "Unload",
                    "RPGLauncher", "ShockRounds"
                );
            }

            if (fanatic != null)
            {
                fanatic.PutIntoPlay("DivineFocus");
            }

            if (guise != null)
            {
                // BestCardEver is listed twice, so two entries for it are passed to hand. Xtreme
                // enters play afterwards.
                guise.PutInHand(
                    "LemmeSeeThat", 
                    "ICanDoThatToo", 
                    "SayCheese", 
                    "UhYeahImThatGuy", 
                    "BestCardEver",
                    "BestCardEver"
                );
                guise.PutIntoPlay("Xtreme");
            }

            if (haka != null)
            {
                haka.PutInHand(
                    "HakaOfBattle",
                    "HakaOfRestoration",
                    "HakaOfShielding",
                    "GroundPound",
                    "ElbowSmash"
                );
                // Hit points are set to 1 between the hand and play steps, so EnduringIntercession
                // is requested while Haka is already at 1.
                haka.CharacterCard.SetHitPoints(1);
                haka.PutIntoPlay(
                    "EnduringIntercession"
                );
            }

            if (knyfe != null)
            {
                // One card goes to hand, then one into play.
                knyfe.PutInHand("IncidentalContact");
                knyfe.PutIntoPlay("FlawlessExecution");
            }

            if (legacy != null)
            {
                legacy.PutInHand("FlyingSmash");
            }

            if (mrFixer != null)
            {
                // Two cards go into play before Meditation goes to hand.
                mrFixer.PutIntoPlay("GreaseMonkeyFist", "DualCrowbars");
                mrFixer.PutInHand("Meditation");
            }

            if (naturalist != null)
            {
                naturalist.PutIntoPlay("TheNimbleGazelle");
                naturalist.PutInHand("ThreateningStomp");
            }

            if (nightMist != null)
            {
                nightMist.PutIntoPlay("AmuletOfTheElderGods");
            }

            if (omnitron != null)
            {
                omnitron.PutIntoPlay("InnervationRay");
                // InnervationRay is requested into play before the character card is set to 10 hit
                // points.
                omnitron.CharacterCard.SetHitPoints(10);
            }

            if (parse != null)
            {
                parse.PutInHand(
                    "ExtrasensoryAwareness",
                    "SyntacticAnalysis",
                    "BufferOverflow",
                    "Recompile"
                );
            }

            if (ra != null)
            {
                // An unshuffled deck is stacked with FlameSpike while another FlameSpike goes to
                // hand. TheStaffOfRa is named twice for play and once for hand, and each entry is
                // a separate request.
                ra.StackDeck(new string[] { "FlameSpike" }, shouldShuffle: false);
                ra.PutIntoPlay(
                    "TheStaffOfRa", "ImbuedFire", "TheStaffOfRa", "FlameBarrier"
                );
                ra.PutInHand(
                    "ScorchedEarth", "TheStaffOfRa", "FlameSpike",
                    "WrathfulGaze", "FireBlast");
            }

            if (scholar != null)
            {
                scholar.PutInHand(
                    "KnowWhenToHoldFast", "DontDismissAnything", 
                    "ProverbsAndAxioms"
                );
            }

            if (sentinels != null)
            {
                // UniqueCapabilities is listed twice for hand. SentinelTactics is requested into
                // play after the hand is set.
                sentinels.PutInHand(
                    "Blackout", "UniqueCapabilities",
                    "UniqueCapabilities", "TelekineticWallop"
                );
                sentinels.PutIntoPlay("SentinelTactics");
            }

            if (setback != null)
            {
                setback.PutInHand(
                    "ExceededExpectations", "UncharmedLife"
                );
                // First() throws if the character card has no token pools. Otherwise 16 tokens are
                // added to the first pool only.
                setback.CharacterCard.TokenPools.First().AddTokens(16);
            }

            if (skyScraper != null)
            {
                skyScraper.PutInHand(
                    "CompulsionCanister", "UndetectableRelinking",
                    "ThorathianMonolith", "ColossalLeftHook",
                    "AggressionModulator");
            }

            if (tachyon != null)
            {
                // Four cards go into play first, then seven identifiers to hand.
                tachyon.PutIntoPlay(
                    "HUDGoggles", "ResearchGrant",
                    "PushingTheLimits", "SynapticInterruption"
                );
                tachyon.PutInHand(
                    "FleetOfFoot", "SuckerPunch", "SupersonicResponse",
                    "HypersonicAssault", "AcceleratedAssault", "SonicVortex",
                    "LightspeedBarrage"
                );
                // SuckerPunch, just named for the hand, is named again here for the trash, after
                // the hand call.
                tachyon.PutInTrash("SuckerPunch");
            }

            if (tempest != null)
            {
                tempest.PutIntoPlay("LocalizedHurricane", 
                    "ShieldingWinds", "OtherworldlyResilience");
                tempest.PutInHand("ReclaimFromTheDeep", 
                    "LightningSlash", "BallLightning", "IntoTheStratosphere");
                // The identifiers of the first two cards in Deck.Cards at this moment are trashed,
                // after the play and hand requests above. Take(2) returns fewer identifiers when
                // the deck is shorter, and an empty array when it is empty.
                tempest.PutInTrash(tempest.Deck.Cards.Take(2)
                    .Select(c => c.Identifier).ToArray());
            }

            if (unity != null)
            {
                // ConstructionPylon is requested into play and then named for the trash on the
                // next line, in that order. CryoBot is stacked only after both steps.
                unity.PutIntoPlay("ConstructionPylon", "ModularWorkbench", "StealthBot");
                unity.PutInTrash("ConstructionPylon");
                unity.StackDeck(new string[] { "CryoBot" }, shouldShuffle: false);
            }

            if (visionary != null)
            {
                // MentalDivergence goes into play, then six identifiers go to hand.
                visionary.PutIntoPlay(
                    "MentalDivergence");
                visionary.PutInHand(
                    "TwistTheEther", "DecoyProjection",
                    "Suggestion", "Precognition", "MindSpike", "BrainBurn");
            }

            if (wraith != null)
            {
                // InfraredEyepiece is listed twice for play, and CombatStance is named both for
                // play and for hand.
                wraith.PutIntoPlay("UtilityBelt", 
                    "InfraredEyepiece", "InfraredEyepiece", "CombatStance");
                wraith.PutInHand("ThroatJab", "CombatStance", "GrapplingHook");
            }

            // Second identifier chain, for the last turn taker, run after all the hero blocks. As
            // with the first chain, at most one branch runs and unmatched identifiers change
            // nothing.
            if (villainTwo != null)
            {
                if (villainTwo.Identifier == "DokThorathCapital")
                {
                    villainTwo.PutIntoPlay(new string[] { "AbjectRefugees" });
                }
                else if (villainTwo.Identifier == "TheEnclaveOfTheEndlings")
                {

                }
                else if (villainTwo.Identifier == "TheFinalWasteland")
                {
                    // Three identifiers are stacked on top before UnforgivingWasteland is
                    // requested into play.
                    villainTwo.StackTopOfDeck(new string[] { "NewJerseyDevil", "HorridSkunkApe", "RatBeast" });
                    villainTwo.PutIntoPlay(new string[] { "UnforgivingWasteland" });
                }
                else if (villainTwo.Identifier == "FreedomTower")
                {
                    villainTwo.PutIntoPlay(new string[] { "CaspitsPlayground" });
                }
                else if (villainTwo.Identifier == "InsulaPrimalis")
                {

                }
                else if (villainTwo.Identifier == "Magmaria")
                {
                    villainTwo.StackTopOfDeck(new string[] { "SmolderingCrystal" });
                }
                else if (villainTwo.Identifier == "MMFFCC")
                {
                    villainTwo.StackTopOfDeck(new string[] { "MazeOfMirrors" });
                }
                else if (villainTwo.Identifier == "OmnitronIV")
                {
                    // The deck is stacked without shuffling before ConveyorPanels enters play.
                    villainTwo.StackDeck(new string[] { "PartialOmniDrone" }, shouldShuffle: false);
                    villainTwo.PutIntoPlay(new string[] { "ConveyorPanels" });
                }
                else if(villainTwo.Identifier == "PikeIndustrialComplex")
                {
                    villainTwo.StackDeck(new string[] { "SupercooledTrisolventVat" }, shouldShuffle: false);
                }
                else if (villainTwo.Identifier == "RealmOfDiscord")
                {
                    villainTwo.PutIntoPlay(new string[] { "ClaustrophobicDelusion" });
                }
                else if (villainTwo.Identifier == "RookCity")
                {
                    villainTwo.StackTopOfDeck(new string[] { "ScumAndVillainy" });
                }
                else if (villainTwo.Identifier == "RuinsOfAtlantis")
                {
                    villainTwo.StackDeck(new string[] { "PhosphorescentChamber" }, shouldShuffle: false);
                }
                else if (villainTwo.Identifier == "TheTempleOfZhuLong")
                {
                    villainTwo.StackTopOfDeck(new string[] { "MysteriousCeremonies" });
                    // MysteriousCeremonies is stacked, then three ShinobiAssassin entries go into
                    // play in one call.
                    villainTwo.PutIntoPlay(new string[] { "ShinobiAssassin", "ShinobiAssassin", "ShinobiAssassin" });
                }
                else if (villainTwo.Identifier == "TimeCataclysm")
                {

                }
                else if (villainTwo.Identifier == "TombOfAnubis")
                {
                    villainTwo.PutIntoPlay(new string[] { "Anubis" });
                }
                else if (villainTwo.Identifier == "WagnerMarsBase")
                {
                    // SelfDestructSequence is stacked unshuffled, then VillainousWeaponry is
                    // requested into play.
                    villainTwo.StackDeck(new string[] { "SelfDestructSequence" }, shouldShuffle: false);
                    villainTwo.PutIntoPlay(new string[] { "VillainousWeaponry" });
                }
            }

            // Bunker is the hero whose phase becomes active. If the bunker lookup returned null,
            // the error branch below runs instead.
            HeroTurnTaker heroTurnTaker = bunker;

            // Uses the default value of Phase, so the phase chosen is whichever Phase equals that
            // default.
            Phase activeTurnPhase = default(Phase);

            // Set to false unconditionally, so the block below always runs and the caller always
            // receives false.
            shouldStartGame = false;

            if (!shouldStartGame)
            {
                if (heroTurnTaker == null)
                {
                    // Logs an error and pauses through Debug.Break, but the method still goes on
                    // and returns the game.
                    Debug.LogError("Test game turntaker is null!");
                    Debug.Break();
                }
                else if (!heroTurnTaker.TurnPhases.Any((TurnPhase t) => t.Phase == activeTurnPhase))
                {
                    // Reached when Bunker has no TurnPhase whose Phase equals activeTurnPhase.
                    // SetActiveTurnPhase is skipped and the game keeps its current phase.
                    Debug.LogErrorFormat("{0} does not have a {1} phase!", new object[]
                    {
                        heroTurnTaker.Name,
                        activeTurnPhase
                    });
                    Debug.Break();
                }
                else
                {
                    // Logs the hero name and chosen phase before switching, so the log shows the
                    // attempted state even if the call that follows fails.
                    Debug.LogFormat("Setting active turn phase to {0} - {1}", new object[]
                    {
                        heroTurnTaker.Name,
                        activeTurnPhase
                    });

                    // First() with the same predicate cannot throw here, because the Any check
                    // above has already found a matching phase.
                    game.SetActiveTurnPhase(heroTurnTaker.TurnPhases.First((TurnPhase t) => t.Phase == activeTurnPhase), false);
                }
            }

            // Hero control is claimed only while in a multiplayer room. Outside one, the game is
            // returned with no ownership changes.
            if (MultiplayerManager.IsInRoom)
            {
                // Skip(1) drops the first turn taker, then Take(game.H) keeps the next game.H
                // entries. The query is lazy and is evaluated only when the foreach enumerates it.
                var heroNames = game.TurnTakers
                    .Skip(1)
                    .Take(game.H)
                    .Select(t => t.Identifier);
                // The first of the taken entries is skipped as well. With game.H equal to 4,
                // Skip(1).Take(4) yields zero-based indexes 1 to 4, and this Skip(1) leaves 2 to
                // 4, so three identifiers reach StartControllingHero.
                foreach (var name in heroNames.Skip(1))
                {
                    MultiplayerManager.StartControllingHero(name);
                }
            }

            // Returned whether or not the phase could be set. In every case the caller also finds
            // shouldStartGame false.
            return game;
        }
    }
}
