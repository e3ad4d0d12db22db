/*
 * Defines the incapacitated abilities and power of a hero character card. The three incapacitated
 * abilities each destroy one chosen card of a given kind: a target at exactly 1 HP, an environment
 * card, or an ongoing card. The power has a chosen active hero draw 2 cards and then discard one.
 * If no hero's draw decision completed, a hero is picked to discard instead.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
	public class TheVisionaryCharacterCardController : HeroCharacterCardController
	{
		public TheVisionaryCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			switch(index)
			{
                // Destroy a target with 1 HP.
				case 0:
					{
                        // HitPoints == 1 matches only targets at exactly 1 HP; a target at 2 or
                        // more can't be chosen.
                        IEnumerator destroyE = base.SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria(((Card c) => c.IsTarget && c.HitPoints == 1), "targets with 1 HP"));

						if (UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(destroyE);
						}
						else
						{
							base.GameController.ExhaustCoroutine(destroyE);
							yield return null;
						}

						break;
					}
					
                // Destroy an environment card.
				case 1:
					{
                        IEnumerator destroyE = base.SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria(((Card c) => c.IsEnvironment), "environment", useCardsSuffix: true));

						if (UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(destroyE);
						}
						else
						{
							base.GameController.ExhaustCoroutine(destroyE);
							yield return null;
						}

						break;
					}


                // Destroy an ongoing card.
				case 2:
					{
                        IEnumerator destroyE = base.SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria(((Card c) => c.IsOngoing), "ongoing", useCardsSuffix: true));

						if (UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(destroyE);
						}
						else
						{
							base.GameController.ExhaustCoroutine(destroyE);
							yield return null;
						}

						break;

					}
				// An index outside 0 to 2 ends the coroutine without any action.
				default:
					{
						yield break;
					}
			};
		}

		public override IEnumerator UsePower(int index = 0)
		{
            var selectedHero = new List<SelectTurnTakerDecision>();

            // Only hero turn takers that are not incapacitated or out of the game qualify. The
            // choice is kept in selectedHero for the discard that follows.
            IEnumerator drawE = base.SelectHeroToDrawCards(HeroTurnTakerController, 2, false, false, null, false, selectedHero, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame, "active heroes"), null, null);

			if (UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(drawE);
			}
			else
			{
				base.GameController.ExhaustCoroutine(drawE);
				yield return null;
			}

            // Only a completed decision yields a hero, and that same hero discards next. For
            // example, drawing 2 and then discarding 1 leaves that player one card up.
            TurnTaker selected = selectedHero.Where(d => d.Completed).Select(d => d.SelectedTurnTaker).FirstOrDefault();
            if (selected != null)
            {
                // The discard goes through the selected turn taker's own hero controller.
                drawE = base.SelectAndDiscardCard(GameController.FindTurnTakerController(selected).ToHero());

                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(drawE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(drawE);
                    yield return null;
                }
            }
            else
            {
                // The list is replaced, so the fallback discard choice starts from empty results.
                selectedHero = new List<SelectTurnTakerDecision>();
                IEnumerator selectHeroE = base.SelectHeroToDiscardCard(HeroTurnTakerController, false, false, false, null, null, selectedHero, null, null, SelectionType.DiscardCard);
                
                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(selectHeroE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(selectHeroE);
                    yield return null;
                }
            }
		}
	}
}
