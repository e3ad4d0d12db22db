/*
 * Rearranges hero character panels when a new hero becomes active. The active-hero slot fades out,
 * and the play and hand areas are cleared. The incoming hero's panel then moves into the active
 * slot and every other hero's panel moves to its indexed slot. After the fixed animation time, the
 * slot is made fully visible again.
 */
using System;
using System.Collections;
using System.Linq;

using UnityEngine;
using Holoville.HOTween;
using HOTween = Holoville.HOTween.HOTween;

using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class UIHeroLayout : UITurnTakerLayout
    {
        [ContextMenu("Rotate Panels")]
        public IEnumerator RotateCharacterPanels(TurnTaker fromTurnTaker, TurnTaker toTurnTaker, bool animated) {
            // Waits for the active-hero slot's alpha to tween to 0 before clearing the areas and
            // moving any panels.
            yield return StartCoroutine(HOTween.To(ActiveHeroPanelLocation.widget, GameConstants.FadeOutDuration, new TweenParms().Prop("alpha", 0f).Ease(EaseType.EaseInOutCubic)).WaitForCompletion());
            ClearPlayAndHandAreas();
            var heroes = UIGameView.Instance.GameController.AllHeroes;
            for (int i = 0; i < heroes.Count(); i++) {
                HeroTurnTaker hero = heroes.ElementAt(i);
                UICharacterPanel panel = UIGameView.Instance.heroPanels[hero.Identifier];
                if (hero != toTurnTaker) {
                    // Hero i uses slot i, so heroPanelLocations needs at least as many entries as
                    // there are heroes.
                    UICharacterPanelLocation panelLocation = heroPanelLocations[i];
                    // Panels already at their slot are not re-targeted, while the incoming hero is
                    // always re-targeted with the final flag set to true.
                    if (panel.CharacterPanelLocation != panelLocation) {
                        panel.UpdatePanelToTarget(panelLocation, animated, false);
                    }
                } else {
                    panel.UpdatePanelToTarget(ActiveHeroPanelLocation, animated, true);
                }
            }
            
            // After the fixed widget duration, alpha is set straight back to 1 with no fade-in.
            yield return new WaitForSeconds(GameConstants.AnimatedWidgetDuration);
            ActiveHeroPanelLocation.widget.alpha = 1;
        }
    }
}
