using Handelabra;
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Handelabra.Sentinels.View
{
	/// <summary>
	/// Top level functionality for game view.
	/// </summary>
	public partial class UIGameView : MonoBehaviour
	{
		/// <summary>
		/// Pre-condition method for "Not All He Seems", where "The New Deal"
		/// is in play and "Hypersonic Assault" is in hand.
		/// </summary>
		private Game Pre_NotAllHeSeems_TheNewDeal_HypersonicAssault()
		{
			Game game = new Game(new string[5] {
				"WagerMaster",
				"Tachyon",
				"Legacy",
				"Haka",
				"InsulaPrimalis"
			});
			PutIntoPlay(game, "WagerMaster", "NotAllHeSeems", "TheNewDeal");
			PutInHand(game, "Tachyon", "HypersonicAssault");
			// Lowering Wager Master to 30 hit points makes the damage he takes visible within a
			// few actions.
			SetHitPoints(game, "WagerMaster", 30);
			SetTurnTaker(game, "Tachyon");
			return game;
		}

		/// <summary>
		/// Pre-condition method for "Change Damage Types" testing, where the Visionary has a
		/// Twist the Ether in hand, Ra has Imbued Fire in play, and Mr Fixer has a
		/// Grease Monkey Fist in play.
		/// </summary>
		private Game Pre_ChangeDamageTypes()
		{
			Game game = new Game(new string[6] {
				"BaronBlade",
				"TheVisionary",
				"MrFixer",
				"Ra",
				"Tempest",
				"Megalopolis"
			});

			PutInHand(game, "TheVisionary", "TwistTheEther");
			PutIntoPlay(game, "MrFixer", "GreaseMonkeyFist");
			PutIntoPlay(game, "Ra", "ImbuedFire");
			PutIntoPlay(game, "Tempest", "ElementalSubwaveInducer");
			PutIntoPlay(game, "Megalopolis", "CrampedQuartersCombat");
			SetTurnTaker(game, "TheVisionary");
			return game;
			
		}

		/// <summary>
		/// Pre-condition method for "Change Damage Types" repeat testing, where the Visionary has two
		/// Twist the Ethers in hand and Time Flies is in play.
		/// </summary>
		private Game Pre_TwoTwistTheEthers()
		{
			Game game = new Game(new string[6] {
				"BaronBlade",
				"TheVisionary",
				"MrFixer",
				"Ra",
				"Tempest",
				"RealmOfDiscord"
			});

			PutIntoPlay(game, "RealmOfDiscord", "TimeFlies");
			// The same card is named twice, so the hand holds two copies and the repeat can be
			// tested without drawing.
			PutInHand(game, "TheVisionary", "TwistTheEther", "TwistTheEther");
			SetTurnTaker(game, "TheVisionary");
			return game;

		}
		
		/// <summary>
		/// Pre-condition method for "Flak Jacket" and "Lead From the Front" testing, where
		/// Slash and Burn is on top of the villain deck, Obsidian Field is on top of the
		/// environment deck, and Expatriette is damaged.
		/// </summary>
		private Game Pre_FlakJacket_LeadFromTheFront()
		{
			Game game = new Game(new string[6] {
				"BaronBlade",
				"Legacy",
				"Expatriette",
				"Ra",
				"Tempest",
				"InsulaPrimalis"
			});

			// The stacked card goes on top of the deck, so it is the next villain card drawn.
			StackDeck(game, "BaronBlade", "SlashAndBurn");
			StackDeck(game, "InsulaPrimalis", "ObsidianField");
			PutIntoPlay(game, "Legacy", "LeadFromTheFront");
			PutIntoPlay(game, "Expatriette", "FlakJacket");
			// The environment takes the turn first, so its stacked card comes out before the
			// villain's turn.
			SetTurnTaker(game, "InsulaPrimalis");
			// Expatriette is set to 3 hit points so that damage from the stacked cards can knock
			// her out and bring the Flak Jacket and Lead From the Front effects into play.
			SetHitPoints(game, "Expatriette", 3);
			return game;
			
		}
		
		/// <summary>
		/// Pre-condition method for "Not All He Seems", "Wrong Time And Place", and "A Burning Sense of Failure" testing,
		/// where Wagelings are in play, several Wager Master cards are flipped, and Setback has tokens in his Unlucky pool.
		/// </summary>
		private Game Pre_WrongPlaceAndTime_NotAllHeSeems()
		{			
			Game game = new Game(new string[5] {
				"WagerMaster",
				"Setback",
				"Legacy",
				"Haka",
				"InsulaPrimalis"

			});

			// Wagelings is listed twice, so two copies are in play before one of them is flipped
			// below.
			PutIntoPlay(game, "WagerMaster", "NotAllHeSeems", "Wagelings", "ABurningSenseOfFailure", "Wagelings");
			PutIntoPlay(game, "Setback", "WrongTimeAndPlace");
			FlipCard(game, "WagerMaster", "WhoAreYouFighting");
			// Only one of the two Wagelings in play is flipped, so the scenario has both a flipped
			// and an unflipped copy.
			FlipCard(game, "WagerMaster", "Wagelings");
			FlipCard(game, "WagerMaster", "WagerMasterCharacter");
			StackDeck(game, "WagerMaster", "BreakingTheRules");
			// This puts 2 tokens into the UnluckyPool on Setback's character card.
			SetTokenPool(game, "Setback", "SetbackCharacter", "UnluckyPool", 2);
			SetHitPoints(game, "WagerMaster", 30);
			SetTurnTaker(game, "InsulaPrimalis");
			return game;
			
		}
		
		/// <summary>
		/// Pre-condition method for "Not All He Seems" and "A Burning Sense of Failure" testing,
		/// where both are in play and the Visionary has Cerebral Hemorrhage in hand.
		/// </summary>
		private Game Pre_NotAllHeSeems_ABurningSenseOfFailure()
		{
			Game game = new Game(new string[5] {
				"WagerMaster",
				"TheVisionary",
                "AbsoluteZero",
				"Haka",
				"InsulaPrimalis"
			});

			PutIntoPlay(game, "WagerMaster", "NotAllHeSeems", "ABurningSenseOfFailure");
			PutIntoPlay(game, "AbsoluteZero", "IsothermicTransducer");
			PutInHand(game, "TheVisionary", "CerebralHemorrhage");
			SetHitPoints(game, "Haka", 10);
			SetTurnTaker(game, "TheVisionary");
            // Damage and identifier logging are switched on here and are not switched off
            // afterwards, so they stay on for whatever runs after this setup.
            Log.ToggleLogName(LogName.Damage, true);
			Log.ToggleLogName(LogName.Identifier, true);
			return game;
			
		}
		
		/// <summary>
		/// Pre-condition method for "Inconceivable Obstruction" testing, where it is in play
		/// and Shinobi Assassin is on top of the environment deck.
		/// </summary>
		private Game Pre_InconceivableObstruction_ShinobiAssassin()
		{
			Game game = new Game(new string[5] {
				"Kismet",
				"Ra",
                "AbsoluteZero",
				"Haka",
				"TheTempleOfZhuLong"
			});

			PutIntoPlay(game, "Kismet", "InconceivableObstruction");
			StackDeck(game, "TheTempleOfZhuLong", "ShinobiAssassin");
			SetTurnTaker(game, "Ra");
			return game;
			
		}
		
		/// <summary>
		/// Pre-condition method for "Augmented Energy Field" testing, where it, Anubis, Flak Jacket
		/// and the Staff of Ra are in play and Ra has Fire Blast in hand.
		/// </summary>
		private Game Pre_AugmentedEnergyField_FlakJacket_Anubis()
		{
			Game game = new Game(new string[5] {
				"Chokepoint",
				"Ra",
				"Expatriette",
				"Haka",
				"TombOfAnubis"
				
			});

			PutIntoPlay(game, "Chokepoint", "AugmentedEnergyField");
			PutIntoPlay(game, "TombOfAnubis", "Anubis");
			PutIntoPlay(game, "Expatriette", "FlakJacket");
			PutIntoPlay(game, "Ra", "TheStaffOfRa");
			PutInHand(game, "Ra", "FireBlast");
			SetTurnTaker(game, "Ra");

			return game;
		}
		
		
		/// <summary>
		/// Set up a testing game and take control of the first hero,
		/// or of the remaining heroes if the first one is already controlled.
		/// </summary>
		private Game SetupTestingGameJeanMarc(out bool shouldStartGame)
		{

			shouldStartGame = false;
			Game game = Pre_AugmentedEnergyField_FlakJacket_Anubis();

			// Only the first hero turn taker in the game's order is checked; if a player already
			// controls it, this client takes every other hero instead, so two clients running this
			// setup split the heroes between them.
			TurnTaker currentHeroCharacter = game.TurnTakers.Where(tt => tt.IsHero).First();

			if (MultiplayerManager.PlayerControllingHero(currentHeroCharacter.Identifier) == null)
				MultiplayerManager.StartControllingHero(currentHeroCharacter.Identifier);
			else
				game.TurnTakers.Where(tt => tt.IsHero).Skip(1).ForEach(tt => MultiplayerManager.StartControllingHero(tt.Identifier));

			return game;
		}

		/// <summary>
		/// Perform any testing/setup necessary after the game start
		/// e.g. destroying cards, etc
		/// </summary>
		private void PerformPostGameStartTestingSetupJeanMarc(Game game)
		{
		}


		/// <summary>
		/// Set up a tutorial testing game.
		/// </summary>
		private Game SetupTestingGameJeanMarcTutorial(out bool shouldStartGame)
		{

			var setupDataContainer = (new GameObject("NewGameDataContainer")).AddComponent<NewGameDataContainer>();
			setupDataContainer.ConfigureForTutorial();
			// This may set shouldStartGame, but the value is always overwritten with false further
			// down, so the caller never starts the tutorial game itself.
			shouldStartGame = false;
			Game game = SetupTutorialGame(setupDataContainer, ref shouldStartGame); // provides a basic tutorial setup

			IsTutorialMode = true;

			// This assumes the tutorial setup lists the environment first and the villain last
			// among the turn takers; a different order would put these cards under the wrong
			// decks.
			var env = game.TurnTakers.First();
			var villain = game.TurnTakers.Last();

			var bunkerTT = game.FindTurnTaker("Bunker").ToHero();
			var wraithTT = game.FindTurnTaker("TheWraith").ToHero();
			var tachyonTT = game.FindTurnTaker("Tachyon").ToHero();

			bunkerTT.PutIntoPlay("FlakCannon");
			wraithTT.PutIntoPlay("ThrowingKnives");
			tachyonTT.PutIntoPlay("PushingTheLimits");

			// The order of names given here decides which of the two environment cards is drawn
			// first, so swapping them changes what the tutorial reveals next.
			env.StackDeck(new string[] { "HastenDoom", "PoweredRemoteTurret" });
			villain.PutIntoPlay("VelociraptorPack");

			// Starting at the villain's first turn phase, with the game not yet started, means the
			// velociraptor pack and the stacked environment cards act before any hero plays.
			game.SetActiveTurnPhase(villain.TurnPhases.ElementAt(0), false);

			shouldStartGame = false;
			game.SetRound(1);

			return game;
		}


		/// <summary>
		/// Set up a testing game with team villains and the Sentinels.
		/// </summary>
		private Game SetupTestingGameJennifer(out bool shouldStartGame)
		{

			Dictionary<string, string> customInstructions = new Dictionary<string, string>();
			// Each key swaps the card or instruction set named by the key for the named variant,
			// so the Sentinels and their four characters use these alternate versions.
			customInstructions["TheSentinels"] = "AdamantSentinelsInstructions";
			customInstructions["DrMedicoCharacter"] = "AdamantDrMedicoCharacter";
			customInstructions["MainstayCharacter"] = "AdamantMainstayCharacter";
			customInstructions["TheIdealistCharacter"] = "AdamantIdealistCharacter";
			customInstructions["WritheCharacter"] = "AdamantWritheCharacter";
			Log.Level = LogLevel.Verbose;
			// This true is replaced by false just before returning, so the caller always gets
			// false from this setup.
			shouldStartGame = true;
			// The fixed seed of 42 keeps shuffles and random choices repeatable from run to run,
			// so the same cards come up each time the scenario is loaded.
			Game game = new Game(new string[9] {
				"CitizensHammerAndAnvilTeam",
				"AbsoluteZero",
				"ProletariatTeam",
				"Ra",
				"ErmineTeam",
				"Tachyon",
				"FrictionTeam",
				"TheSentinels",
				"InsulaPrimalis"
			}, false, customInstructions, 42);

			HeroTurnTaker sentinels = game.FindTurnTaker("TheSentinels").ToHero();

			//set the sentinels to 1 hit point
			Card mainstay = sentinels.GetCardByIdentifier("MainstayCharacter");
			mainstay.SetHitPoints(1);

			Card medico = sentinels.GetCardByIdentifier("DrMedicoCharacter");
			medico.SetHitPoints(1);

			Card idealist = sentinels.GetCardByIdentifier("TheIdealistCharacter");
			idealist.SetHitPoints(1);

			Card writhe = sentinels.GetCardByIdentifier("WritheCharacter");
			writhe.SetHitPoints(1);


			//Give Absolute Zero three Impales in hand
			HeroTurnTaker absZero = game.FindTurnTaker("AbsoluteZero").ToHero();
			absZero.PutInHand("Impale", "Impale", "Impale");

			//set Citizen Hammer and Citizen Anvil to 1 hit point
			TurnTaker hammer = game.VillainTurnTakers.FirstOrDefault(t => t.Identifier == "CitizensHammerAndAnvilTeam");
			
			Card HammerCharacter = hammer.GetCardByIdentifier("CitizenHammerTeamCharacter");
			HammerCharacter.SetHitPoints(1);

			Card anvilCharacter = hammer.GetCardByIdentifier("CitizenAnvilTeamCharacter");
			anvilCharacter.SetHitPoints(1);

			//Give Tachyon Hypersonic Assault in hand
			HeroTurnTaker tachyon = game.FindTurnTaker("Tachyon").ToHero();
			tachyon.PutInHand("HypersonicAssault");

			TurnTaker enviro = game.TurnTakers.First();

			//put environment cards into play
			enviro.PutIntoPlay("ConcealedBetrayal", "InsiderKnowledge", "MisplacedMemo", "MisplacedMemo");


			// The Sentinels take the first turn, while they and both Citizens sit at 1 hit point,
			// so one attack quickly shows what happens when characters are knocked out.
			game.SetActiveTurnPhase(sentinels.TurnPhases.ElementAt(0), false);

			shouldStartGame = false;

			return game;
		}

		private void PerformPostGameStartTestingSetupJennifer()
		{
			JPost_ScrollView();
		}

		/// <summary>
		/// Example testing method (do not use)
		/// </summary>
		private Game JPre_ScollView(out bool shouldStartGame)
		{
			Game game = new Game(new string[5] {
				"BaronBlade",
				"TheWraith",
				"Tempest",
				"Haka",
				"Megalopolis"
			});
			// The variable is named for Tachyon, but it holds The Wraith's turn taker.
			HeroTurnTaker tachyonTT = game.FindTurnTaker("TheWraith").ToHero();
			tachyonTT.PutIntoPlay(new string[2] {
				"SmokeBombs",
				"StunBolt"
			});
			HeroTurnTaker tempestTT = game.FindTurnTaker("Tempest").ToHero();
			tempestTT.PutIntoPlay(new string[1] {
				"OtherworldlyResilience"
			});
			HeroTurnTaker hakaTT = game.FindTurnTaker("Haka").ToHero();
			hakaTT.PutIntoPlay(new string[1] {
				"TaMoko"
			});
			shouldStartGame = true;
			return game;
		}


		/// <summary>
		/// Example post testing method (do not use)
		/// </summary>
		private void JPost_ScrollView()
		{
			// This finds the environment controller by its role, not by name, so it works for any
			// environment, though the variable is named after Megalopolis.
			var megalopolis = GameController.FindEnvironmentTurnTakerController();
			megalopolis.TurnTaker.StackDeck(new string[] { "CrampedQuartersCombat" });
		}
	}
}
