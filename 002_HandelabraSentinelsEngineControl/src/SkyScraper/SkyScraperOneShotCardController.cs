/*
 * Base for one-shot SkyScraper cards: playing one switches the hero's character card to the form
 * held in SwitchToForm. This constructor defaults the form to normal, and subclass constructors
 * overwrite it afterward. Subclasses call base.Play before their own effects, so the switch
 * happens first.
 */
using System.Collections.Generic;
using System.Runtime;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
    public class SkyScraperOneShotCardController : SkyScraperCardController
    {
        /// <summary>
        /// Target form for the switch; subclasses set it to the tiny or huge card in their
        /// constructors.
        /// </summary>
        protected Card SwitchToForm { get; set; }
        public SkyScraperOneShotCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SwitchToForm = NormalCharacterCard;
        }

        public override IEnumerator Play()
        {
            // The switch happens only when CharacterCard equals CharacterCardWithoutReplacements;
            // otherwise Play does nothing here.
            if(CharacterCard == CharacterCardWithoutReplacements)
            {
                IEnumerator coroutine;
                coroutine = SwitchCards(CharacterCardWithoutReplacements, SwitchToForm);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }
        public override bool DoesHaveActivePlayMethod
        {
            get
            {
                // True only when the switch would run and would change form; for example, already
                // in huge form with a huge target gives false.
                return CharacterCard == CharacterCardWithoutReplacements && CharacterCardWithoutReplacements != SwitchToForm;
            }
        }
    }
}
