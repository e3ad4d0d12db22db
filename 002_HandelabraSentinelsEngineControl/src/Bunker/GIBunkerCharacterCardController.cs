/*
 * Runs an alternate hero character card. Its power lets the player pick any target in play and
 * adds a status effect making damage irreducible for it, with this turn taker and Phase.Start as
 * its timing arguments. Its incapacitated abilities, by index 0 to 2, let a hero use a power,
 * force destruction of an environment card, or force destruction of a target at exactly 1 HP.
 * After the switch, a trailing yield return null runs for every index, including unknown ones.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
    public class GIBunkerCharacterCardController : HeroCharacterCardController
    {
        public GIBunkerCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // This hero's controller chooses which hero uses a power.
                        IEnumerator usePowerE = SelectHeroToUsePower(HeroTurnTakerController, false, true, false, null, null, true);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(usePowerE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(usePowerE);
                            yield return null;
                        }
                        break;
                    }
                case 1:
                    {
                        // optional: false forces a choice whenever any environment card qualifies.
                        IEnumerator destroy = SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment"), optional: false);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(destroy);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(destroy);
                            yield return null;
                        }
                        break;
                    }
                case 2:
                    {
                        // HitPoints == 1 matches exactly one HP. A target at 2 HP or more is not
                        // offered.
                        IEnumerator destroyTarget = SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsTarget && c.HitPoints == 1, "targets with 1 HP", false, false), optional: false);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(destroyTarget);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(destroyTarget);
                            yield return null;
                        }
                        break;
                    }
            }
            // Runs after any case, and is the only yield when the index is outside 0 to 2.
            yield return null;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
            // Only targets that are in play qualify. The selection type marks this as a pick that
            // deals no damage.
            IEnumerator select = SelectCard(HeroTurnTakerController, SelectionType.SelectTargetNoDamage, new LinqCardCriteria((Card c) => c.IsTarget && c.IsInPlay, "targets in play", false, false), storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(select);
            }
            else
            {
                GameController.ExhaustCoroutine(select);
                yield return null;
            }
            // Takes the card from the first completed decision. If no choice was completed, card
            // stays null and no effect is added.
            Card card = (from d in storedResults
                         where d.Completed
                         select d.SelectedCard).FirstOrDefault();
            if (card != null)
            {
                IEnumerator e = AddMakeDamageIrreducibleStatusEffect(card, TurnTaker, Phase.Start);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(e);
                }
                else
                {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }
        }
    }
}
