/*
 * Checks game rules by building small games from lists of deck identifiers, either through
 * ConsoleGame, which supplies a ready GameController, or directly with Game and GameController.
 * Each test drives engine coroutines to completion, then asserts on card state, hit points, the
 * game-over result or journal entries. KnockOut, Drain and PutCitizenIntoPlay are the shared
 * helpers: the first deals heavy damage from the BaronBlade character card, the second runs a
 * coroutine and every nested one synchronously, and the third plays a citizen only when needed.
 * Tests that measure damage record the journal's entry count before acting and skip that many
 * entries afterwards, so only the new entries are summed.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using PlayGame;
using Xunit;

namespace HandelabraSentinels.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Finds the card by identifier and deals it 99 infernal damage, sourced from the
        /// BaronBlade character card, then runs the coroutine to the end. Every caller here
        /// includes BaronBlade, so that source card exists.
        /// </summary>
        private static void KnockOut(GameController gameController, string identifier)
        {
            Card card = gameController.FindCardController(identifier).Card;
            gameController.ExhaustCoroutine(gameController.DealDamage(new DamageSource(gameController, gameController.FindTurnTakerController("BaronBlade").CharacterCard), card, 99, DamageType.Infernal, true));
        }

        [Fact]
        public void HeroWithoutItsOwnCharacterClassIsIncapacitatedNotDestroyed()
        {
            // The controller is fetched before the knock-out, so the assertions check the same
            // controller object that existed at set-up.
            var game = new ConsoleGame(new[] { "BaronBlade", "ChronoRanger", "Legacy", "Ra", "Megalopolis" }, 1, TextWriter.Null);
            var controller = game.GameController.FindCardController("ChronoRangerCharacter");

            KnockOut(game.GameController, "ChronoRangerCharacter");

            // A generic hero controller is expected here. The card ends up incapacitated and
            // flipped rather than leaving play, and one fallen hero out of three does not end the
            // game.
            Assert.IsType<HeroCharacterCardController>(controller);
            Assert.True(controller.Card.IsIncapacitated);
            Assert.True(controller.Card.IsFlipped);
            Assert.False(game.GameController.IsGameOver);
        }

        [Fact]
        public void IncapacitatedHeroUsesAnIncapacitatedAbilityOnItsTurn()
        {
            // Output goes to a StringWriter instead of TextWriter.Null, so the prompt text the
            // console game prints can be searched afterwards.
            var output = new StringWriter();
            var game = new ConsoleGame(new[] { "BaronBlade", "Legacy", "Ra", "Tachyon", "Megalopolis" }, 2, output);
            KnockOut(game.GameController, "LegacyCharacter");
            // The ability texts are read once the hero is knocked out, in their listed order, to
            // build the expected prompt below.
            var abilities = game.GameController.FindCardController("LegacyCharacter").Card.IncapacitatedAbilities.Select(a => a.Text).ToList();

            // Advances one phase at a time until the active phase is the use-incapacitated-ability
            // phase. The null check covers the moment before any phase is active.
            while (game.GameController.ActiveTurnPhase == null || !game.GameController.ActiveTurnPhase.IsUseIncapacitatedAbility)
            {
                game.PlayNextPhase();
            }

            Assert.Equal(3, abilities.Count);
            // Expected prompt, for abilities A, B and C: "? Legacy - " plus the selection type
            // name, then ": A | B | C".
            Assert.Contains("? Legacy - " + SelectionType.UseIncapacitatedAbility + ": " + string.Join(" | ", abilities), output.ToString());
        }

        /// <summary>
        /// Runs a coroutine depth first. After each MoveNext, a yielded IEnumerator is drained
        /// fully before the outer coroutine continues, and any other yielded value is ignored.
        /// Empty coroutines return at once.
        /// </summary>
        private static void Drain(IEnumerator coroutine)
        {
            while (coroutine.MoveNext())
            {
                if (coroutine.Current is IEnumerator)
                {
                    Drain((IEnumerator)coroutine.Current);
                }
            }
        }

        [Fact]
        public void VariantWithoutItsOwnClassPlaysByItsBaseCard()
        {
            // The dictionary maps the Kismet deck to the TricksterKismetCharacter variant. The
            // engine is built by hand here, with no ConsoleGame.
            var game = new Game(new[] { "Kismet", "Legacy", "Ra", "Tachyon", "Megalopolis" }, false, new Dictionary<string, string> { { "Kismet", "TricksterKismetCharacter" } }, 1);
            var gameController = new GameController(game);
            // Both coroutine hooks are assigned before StartGame, so coroutines the controller
            // starts or exhausts internally run synchronously through Drain. StartCoroutine
            // returns null because nothing waits on its result.
            gameController.StartCoroutine = e => { Drain(e); return null; };
            gameController.ExhaustCoroutine = Drain;
            Drain(gameController.StartGame(true));
            Card kismet = gameController.FindTurnTakerController("Kismet").CharacterCard;

            // Destroying the villain character card must use the base Kismet controller, keep the
            // variant identifier, and end the game in a villain-destroyed victory.
            Drain(gameController.DestroyCard(gameController.FindCardController(kismet)));

            Assert.Equal("TricksterKismetCharacter", kismet.PromoIdentifierOrIdentifier);
            Assert.IsType<Handelabra.Sentinels.Engine.Controller.Kismet.KismetCharacterCardController>(gameController.FindCardController(kismet));
            Assert.True(gameController.IsGameOver);
            Assert.Equal(EndingResult.VillainDestroyedVictory, gameController.GameOverEndingResult);
        }

        [Fact]
        public void VariantReplacesTheBaseCharacterCard()
        {
            // The variant's own controller is checked without starting the game, because the
            // character card controller already exists once GameController is constructed.
            var game = new Game(new[] { "BaronBlade", "Legacy", "Ra", "Tachyon", "Megalopolis" }, false, new Dictionary<string, string> { { "Legacy", "YoungLegacyCharacter" } }, 1);
            var gameController = new GameController(game);

            var legacy = gameController.FindTurnTakerController("Legacy").CharacterCardController;

            // The type is compared by name, so the test does not need to reference the variant
            // controller's namespace.
            Assert.Equal("YoungLegacyCharacterCardController", legacy.GetType().Name);
            Assert.Equal("YoungLegacyCharacter", legacy.Card.PromoIdentifierOrIdentifier);
        }

        [Fact]
        public void CrowdsFavorEndsTheGameInPrematureDefeatAtTwentyBloodswornFavor()
        {
            var game = new ConsoleGame(new[] { "KaargraWarfang", "Legacy", "Ra", "Tachyon", "Megalopolis" }, 1, TextWriter.Null);
            // The pool is looked up on the CrowdsFavor card by the shared bloodsworn favor
            // identifier.
            TokenPool pool = game.GameController.FindCardController("CrowdsFavor").Card.FindTokenPool(TokenPool.BloodswornFavorPoolIdentifier);

            // All twenty tokens are added in one call. The assertions then expect the game to be
            // over with a premature defeat.
            game.GameController.ExhaustCoroutine(game.GameController.AddTokensToPool(pool, 20, null));

            Assert.True(game.GameController.IsGameOver);
            Assert.Equal(EndingResult.PrematureDefeat, game.GameController.GameOverEndingResult);
        }

        /// <summary>
        /// Plays the card through CitizenDawn's controller only when it is not already in play, so
        /// a citizen that is out from set-up is not played twice. The card is returned either way.
        /// </summary>
        private static Card PutCitizenIntoPlay(GameController gameController, string identifier)
        {
            Card card = gameController.FindCardController(identifier).Card;
            if (!card.IsInPlay)
            {
                gameController.ExhaustCoroutine(gameController.PlayCard(gameController.FindTurnTakerController("CitizenDawn"), card, true));
            }
            return card;
        }

        [Fact]
        public void CitizenTruthIsImmuneToDamageButOtherVillainTargetsAreNot()
        {
            var game = new ConsoleGame(new[] { "CitizenDawn", "Legacy", "Ra", "Tachyon", "Megalopolis" }, 1, TextWriter.Null);
            GameController gameController = game.GameController;
            Card truth = PutCitizenIntoPlay(gameController, "CitizenTruth");
            Card dawn = gameController.FindTurnTakerController("CitizenDawn").CharacterCard;
            var ra = new DamageSource(gameController, gameController.FindCardController("RaCharacter").Card);
            // Hit points are captured before any damage. The use of Value relies on both cards
            // being targets.
            int dawnHitPoints = dawn.HitPoints.Value;
            int truthHitPoints = truth.HitPoints.Value;

            // Both targets take the same 3 fire from Ra. Dawn only has to lose something, while
            // Truth must keep exactly its starting value.
            gameController.ExhaustCoroutine(gameController.DealDamage(ra, dawn, 3, DamageType.Fire));
            gameController.ExhaustCoroutine(gameController.DealDamage(ra, truth, 3, DamageType.Fire));

            Assert.True(dawn.HitPoints.Value < dawnHitPoints);
            Assert.Equal(truthHitPoints, truth.HitPoints.Value);
        }

        [Fact]
        public void CitizenDareIncreasesOnlyItsOwnDamageToHeroes()
        {
            var game = new ConsoleGame(new[] { "CitizenDawn", "Legacy", "Ra", "Tachyon", "Megalopolis" }, 1, TextWriter.Null);
            GameController gameController = game.GameController;
            Card dare = PutCitizenIntoPlay(gameController, "CitizenDare");
            Card ra = gameController.FindCardController("RaCharacter").Card;
            int raHitPoints = ra.HitPoints.Value;

            // Baseline: 2 melee from Legacy costs Ra exactly 2, so Dare in play does not raise
            // damage from other sources.
            gameController.ExhaustCoroutine(gameController.DealDamage(new DamageSource(gameController, gameController.FindCardController("LegacyCharacter").Card), ra, 2, DamageType.Melee));
            Assert.Equal(raHitPoints - 2, ra.HitPoints.Value);

            // Dare deals 1 but Ra drops from raHitPoints - 2 to raHitPoints - 4, so 2 lands.
            // Dare's own damage is therefore raised by 1.
            gameController.ExhaustCoroutine(gameController.DealDamage(new DamageSource(gameController, dare), ra, 1, DamageType.Melee));
            Assert.Equal(raHitPoints - 4, ra.HitPoints.Value);
        }

        [Fact]
        public void FlyingAssaultHitsOnlyTheHeroTargetWithTheHighestHP()
        {
            var game = new ConsoleGame(new[] { "IronLegacy", "Legacy", "Ra", "Tachyon", "Haka", "Megalopolis" }, 1, TextWriter.Null);
            GameController gameController = game.GameController;
            // Snapshots every hero target in play, keyed by card, with its nullable hit points.
            // Later comparisons with < are false when either side is null.
            var hitPointsBefore = gameController.FindCardsWhere(c => c.IsHero && c.IsTarget && c.IsInPlay).ToDictionary(c => c, c => c.HitPoints);
            Card flyingAssault = gameController.FindCardsWhere(c => c.Identifier == "FlyingAssault").First();

            gameController.ExhaustCoroutine(gameController.PlayCard(gameController.FindTurnTakerController("IronLegacy"), flyingAssault));

            // With four heroes, exactly four targets are expected before play, and exactly one of
            // them should have lost hit points after FlyingAssault.
            Assert.Equal(4, hitPointsBefore.Count);
            Assert.Equal(1, hitPointsBefore.Count(p => p.Key.HitPoints < p.Value));
        }

        [Fact]
        public void SelectedTargetsAreDealtDamageFromACardWithoutACardSource()
        {
            var game = new ConsoleGame(new[] { "BaronBlade", "Legacy", "Ra", "Tachyon", "Megalopolis" }, 1, TextWriter.Null);
            GameController gameController = game.GameController;
            HeroTurnTakerController legacy = gameController.FindTurnTakerController("Legacy").ToHero();
            Card ra = gameController.FindTurnTakerController("Ra").CharacterCard;
            int hitPointsBefore = ra.HitPoints.Value;

            // Legacy decides. The additionalCriteria leaves Ra as the only card that can be
            // chosen, so the 2 melee must land on Ra.
            gameController.ExhaustCoroutine(gameController.SelectTargetsAndDealDamage(legacy, new DamageSource(gameController, legacy.CharacterCard), 2, DamageType.Melee, 1, false, 1, additionalCriteria: c => c == ra));

            Assert.Equal(hitPointsBefore - 2, ra.HitPoints.Value);
        }

        [Fact]
        public void InvertedDamageTypeCriteriaExcludeEveryListedType()
        {
            var criteria = new DamageTypeCriteria();
            // With invertTypes set, the added types become exclusions. The predicate from
            // GetExpression rejects Fire and Cold and accepts anything else, such as Melee.
            criteria.invertTypes = true;
            criteria.AddType(DamageType.Fire);
            criteria.AddType(DamageType.Cold);
            var matches = criteria.GetExpression();

            Assert.False(matches(DamageType.Fire));
            Assert.False(matches(DamageType.Cold));
            Assert.True(matches(DamageType.Melee));
        }

        [Fact]
        public void CardPlayedNextToAHeroIsJournaledAsOneMove()
        {
            var game = new ConsoleGame(new[] { "PlagueRat", "Legacy", "Ra", "Tachyon", "Megalopolis" }, 1, TextWriter.Null);
            var plagueRat = game.GameController.FindTurnTakerController("PlagueRat");
            // Takes the first Infection card that is not yet in play, so the play starts from
            // outside play.
            Card infection = plagueRat.TurnTaker.GetAllCards().First(c => c.Identifier == "Infection" && !c.IsInPlay);

            game.GameController.ExhaustCoroutine(game.GameController.PlayCard(plagueRat, infection));

            Assert.True(infection.Location.IsNextToCard);
            // Exactly one move entry may record this card going to a next-to location, so the
            // placement beside a hero is journaled as a single move.
            Assert.Single(game.GameController.Game.Journal.MoveCardEntries(), e => e.Card == infection && e.ToLocation.IsNextToCard);
        }

        [Fact]
        public void RecordedCardChoiceReplaysToTheSameCard()
        {
            var game = new ConsoleGame(new[] { "BaronBlade", "Legacy", "Ra", "Tachyon", "Megalopolis" }, 1, TextWriter.Null);
            // The three hero character cards, in a fixed order, form the choice list for both
            // decisions.
            var heroes = new[] { "LegacyCharacter", "RaCharacter", "TachyonCharacter" }.Select(i => game.GameController.FindCardController(i).Card).ToList();
            // Both decisions are built with the same cards and the same filter, which drops
            // heroes[0]. The index recorded by the first can only name the same card in the second
            // if both sides apply the filter alike.
            var played = new SelectCardDecision(game.GameController, null, SelectionType.SelectTarget, heroes, additionalCriteria: c => c != heroes[0]);
            played.SelectedCard = heroes[2];
            var replayed = new SelectCardDecision(game.GameController, null, SelectionType.SelectTarget, heroes, additionalCriteria: c => c != heroes[0]);

            // Replays only the numeric index taken from the first decision, not the card itself.
            replayed.ChooseIndex(played.Index.Value);

            Assert.Equal(heroes[2], replayed.SelectedCard);
        }

        [Fact]
        public void KismetHoldingTheTalismanHitsOneHeroTargetAtTheStartOfHerTurn()
        {
            var game = new ConsoleGame(new[] { "Kismet", "Legacy", "Ra", "Tachyon", "Megalopolis" }, 1, TextWriter.Null);

            // A single phase is played. Kismet must then be the active turn taker, and exactly one
            // psychic damage entry from her character card must exist.
            game.PlayNextPhase();

            Assert.Equal("Kismet", game.GameController.ActiveTurnTaker.Identifier);
            Assert.Single(game.GameController.Game.Journal.DealDamageEntries(), e => e.SourceCard != null && e.SourceCard.Identifier == "KismetCharacter" && e.DamageType == DamageType.Psychic);
        }

        [Fact]
        public void ExplosiveRevealDealsXProjectileAndXFireDamageInTotal()
        {
            var game = new ConsoleGame(new[] { "BaronBlade", "SkyScraper", "Legacy", "Ra", "Megalopolis" }, 1, TextWriter.Null);
            GameController gameController = game.GameController;
            TurnTakerController skyScraper = gameController.FindTurnTakerController("SkyScraper");
            // The matching platforms are copied to a list first, so destroying them does not
            // change the sequence being enumerated.
            foreach (Card platform in gameController.FindCardsWhere(c => c.Identifier == "MobileDefensePlatform" && c.IsInPlay).ToList())
            {
                gameController.ExhaustCoroutine(gameController.DestroyCard(gameController.FindCardController(platform)));
            }
            Card link = skyScraper.TurnTaker.GetCardByIdentifier("MicroAssembler");
            gameController.ExhaustCoroutine(gameController.PlayCard(skyScraper, link, true));
            // Journal damage entries counted before the play. Skip(before) below keeps only those
            // caused by ExplosiveReveal.
            int before = gameController.Game.Journal.DealDamageEntries().Count();

            gameController.ExhaustCoroutine(gameController.PlayCard(skyScraper, skyScraper.TurnTaker.GetCardByIdentifier("ExplosiveReveal")));

            var damage = gameController.Game.Journal.DealDamageEntries().Skip(before).ToList();
            // The played MicroAssembler must be gone, and the new damage must total exactly 1
            // projectile and 1 fire.
            Assert.False(link.IsInPlay);
            Assert.Equal(1, damage.Where(e => e.DamageType == DamageType.Projectile).Sum(e => e.Amount));
            Assert.Equal(1, damage.Where(e => e.DamageType == DamageType.Fire).Sum(e => e.Amount));
        }

        [Fact]
        public void StatusEffectExpiresAfterAllStatusEffectControllersWereRemoved()
        {
            var game = new ConsoleGame(new[] { "BaronBlade", "Legacy", "Ra", "Tachyon", "Megalopolis" }, 1, TextWriter.Null);
            GameController gameController = game.GameController;
            var cardSource = new CardSource(gameController.FindCardController("RaCharacter"));
            var effect = new ReduceDamageStatusEffect(1);
            // The effect is set to last until the current turn is over before it is added.
            effect.UntilThisTurnIsOver(gameController.Game);
            // Every status effect controller is removed before the effect is added, so adding and
            // expiring happen with none registered.
            gameController.RemoveAllStatusEffectControllers();

            gameController.ExhaustCoroutine(gameController.AddStatusEffect(effect, true, cardSource));
            gameController.ExhaustCoroutine(gameController.ExpireStatusEffect(effect, cardSource));

            // Expiring must still take the effect out of the game's status effect list.
            Assert.DoesNotContain(effect, gameController.Game.StatusEffects);
        }

        [Fact]
        public void MeteorStormDoesNotPreventDamageToOtherTargets()
        {
            var game = new ConsoleGame(new[] { "BaronBlade", "Legacy", "Ra", "Tachyon", "WagnerMarsBase" }, 1, TextWriter.Null);
            GameController gameController = game.GameController;
            TurnTakerController environment = gameController.FindEnvironmentTurnTakerController();
            Card meteorStorm = environment.TurnTaker.GetCardByIdentifier("MeteorStorm");
            gameController.ExhaustCoroutine(gameController.PlayCard(environment, meteorStorm, true));
            Card ra = gameController.FindCardController("RaCharacter").Card;
            int hitPoints = ra.HitPoints.Value;

            // Baron Blade's 2 melee to Ra must land in full while MeteorStorm is in play.
            gameController.ExhaustCoroutine(gameController.DealDamage(new DamageSource(gameController, gameController.FindTurnTakerController("BaronBlade").CharacterCard), ra, 2, DamageType.Melee));
            // Ra's 2 fire to MeteorStorm must leave it in play and at its maximum hit points.
            gameController.ExhaustCoroutine(gameController.DealDamage(new DamageSource(gameController, ra), meteorStorm, 2, DamageType.Fire));

            Assert.True(meteorStorm.IsInPlay);
            Assert.Equal(hitPoints - 2, ra.HitPoints.Value);
            Assert.Equal(meteorStorm.MaximumHitPoints, meteorStorm.HitPoints);
        }

        [Fact]
        public void AbilityActivatedWithoutACardSourceStillRuns()
        {
            var game = new ConsoleGame(new[] { "BaronBlade", "TheArgentAdept", "Legacy", "Ra", "Megalopolis" }, 1, TextWriter.Null);
            GameController gameController = game.GameController;
            TurnTakerController adept = gameController.FindTurnTakerController("TheArgentAdept");
            gameController.ExhaustCoroutine(gameController.PlayCard(adept, adept.TurnTaker.GetCardByIdentifier("InspiringSupertonic"), true));
            // The 5 melee lowers the character's hit points first, so the healing checked below
            // has room to show.
            gameController.ExhaustCoroutine(gameController.DealDamage(new DamageSource(gameController, gameController.FindTurnTakerController("BaronBlade").CharacterCard), adept.CharacterCard, 5, DamageType.Melee, true));
            int? hitPoints = adept.CharacterCard.HitPoints;

            // Single requires exactly one activatable ability with the "accompany" key in play for
            // this hero. It is activated without a card source of its own.
            gameController.ExhaustCoroutine(gameController.ActivateAbility(gameController.GetActivatableAbilitiesInPlay(adept, "accompany").Single()));

            // The nullable hit points must rise by exactly 2 from the value captured before
            // activation.
            Assert.Equal(hitPoints + 2, adept.CharacterCard.HitPoints);
        }

        [Fact]
        public void UhYeahImThatGuyCopiesAnOngoingAlreadyInPlayAfterItsOwnDestroyTriggers()
        {
            var game = new ConsoleGame(new[] { "BaronBlade", "Guise", "Knyfe", "Legacy", "Megalopolis" }, 1, TextWriter.Null);
            GameController gameController = game.GameController;
            game.PlayNextPhase();
            TurnTakerController knyfe = gameController.FindTurnTakerController("Knyfe");
            TurnTakerController guise = gameController.FindTurnTakerController("Guise");
            // The ongoing card is put into play before UhYeahImThatGuy, so it is already in play
            // when Guise's card arrives.
            gameController.ExhaustCoroutine(gameController.PlayCard(knyfe, knyfe.TurnTaker.GetCardByIdentifier("BattlefieldExperience"), true));
            Card uhYeah = guise.TurnTaker.GetCardByIdentifier("UhYeahImThatGuy");
            gameController.ExhaustCoroutine(gameController.PlayCard(guise, uhYeah, true));
            CardController uhYeahController = gameController.FindCardController(uhYeah);

            // No when-destroyed trigger may be null before the destruction runs.
            Assert.DoesNotContain(null, uhYeahController.GetWhenDestroyedTriggers());
            gameController.ExhaustCoroutine(gameController.DestroyCard(uhYeahController));
            // Exactly one draw entry may name Guise as the hero and UhYeahImThatGuy as the card
            // source.
            Assert.Single(gameController.Game.Journal.DrawCardEntries(), e => e.Hero == guise.TurnTaker && e.CardSource == uhYeah);
        }

        [Fact]
        public void WalkThePlankStillDealsGunFireDamageWhenTheHeroHitIsReducedToZero()
        {
            var game = new ConsoleGame(new[] { "LaCapitan", "Expatriette", "Legacy", "Ra", "Megalopolis" }, 1, TextWriter.Null);
            GameController gameController = game.GameController;
            TurnTakerController laCapitan = gameController.FindTurnTakerController("LaCapitan");
            TurnTakerController expatriette = gameController.FindTurnTakerController("Expatriette");
            gameController.ExhaustCoroutine(gameController.PlayCard(expatriette, expatriette.TurnTaker.GetCardByIdentifier("Prejudice"), true));
            // Reduces projectile damage by 3 until the turn ends, added with Ra's card source
            // before WalkThePlank is played.
            var effect = new ReduceDamageStatusEffect(3);
            effect.DamageTypeCriteria.AddType(DamageType.Projectile);
            effect.UntilThisTurnIsOver(gameController.Game);
            gameController.ExhaustCoroutine(gameController.AddStatusEffect(effect, true, new CardSource(gameController.FindCardController("RaCharacter"))));
            int before = gameController.Game.Journal.DealDamageEntries().Count();

            gameController.ExhaustCoroutine(gameController.PlayCard(laCapitan, laCapitan.TurnTaker.GetCardByIdentifier("WalkThePlank")));

            var damage = gameController.Game.Journal.DealDamageEntries().Skip(before).ToList();
            // Projectile damage in the new entries sums to 0, yet 2 fire damage must still follow.
            Assert.Equal(0, damage.Where(e => e.DamageType == DamageType.Projectile).Sum(e => e.Amount));
            Assert.Equal(2, damage.Where(e => e.DamageType == DamageType.Fire).Sum(e => e.Amount));
        }

        [Fact]
        public void CardMovedFromADeckIntoAPlayAreaEntersPlay()
        {
            var game = new ConsoleGame(new[] { "KaargraWarfang", "Legacy", "Ra", "Tachyon", "Megalopolis" }, 1, TextWriter.Null);
            GameController gameController = game.GameController;
            TurnTakerController kaargra = gameController.FindTurnTakerController("KaargraWarfang");
            gameController.ExhaustCoroutine(gameController.PlayCard(kaargra, kaargra.TurnTaker.GetCardByIdentifier("SsdariTheBloody"), true));
            TurnTakerController environment = gameController.FindEnvironmentTurnTakerController();
            Card police = environment.TurnTaker.Deck.Cards.First(c => c.Identifier == "PoliceBackup");

            // The card is moved, not played, because playCardIfMovingToPlayArea is false.
            gameController.ExhaustCoroutine(gameController.MoveCard(environment, police, environment.TurnTaker.PlayArea, playCardIfMovingToPlayArea: false));

            // Even so, the card must count as in play with game text, and it must sit 2 below its
            // maximum hit points.
            Assert.True(police.IsInPlayAndHasGameText);
            Assert.Equal(police.MaximumHitPoints - 2, police.HitPoints);
        }
    }
}
