/*
 * Unity component that places character panels and card areas for the turn taker about to act.
 * TransitionToLayout walks the game's heroes and villains in order and pairs each with a location
 * slot by index. When a dedicated active slot is set, the next turn taker moves there instead.
 * SpawnCardsForLayout then fills the hand, play, villain and environment areas one after another
 * through coroutines started on this component. TransitionToLayout indexes its slot lists
 * directly, so each list needs at least as many entries as the heroes or villains placed in it.
 */
using UnityEngine;
using System.Collections;
using Handelabra.Sentinels.View;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.View
{
    public class UITurnTakerLayout : MonoBehaviour
    {
        public UICardLocation handArea;
        public UICardLocation cardsInPlayArea;
        public UICardLocation villainCardsInPlayArea;
        public UICardLocation environmentCardsInPlayArea;

        public List<UICharacterPanelLocation> heroPanelLocations;
        
        /// <summary>
        /// Optional slot for the hero whose turn is next. When it is null, every hero stays in its
        /// list slot.
        /// </summary>
        public UICharacterPanelLocation ActiveHeroPanelLocation;
        public UICharacterPanelLocation villainPanelLocation;
        public List<UICharacterPanelLocation> inactiveVillainPanelLocations;
        public UICharacterPanelLocation environmentPanelLocation;

        public void TransitionToLayout(TurnTaker nextTurnTaker, bool animated, bool startingTurn = true)
        {
            Game game = UIGameView.Instance.GameController.Game;

            // Update Hero panels.
            if (heroPanelLocations != null && heroPanelLocations.Count > 0)
            {
                // The index advances for every hero, including one moved to the active slot, so
                // that hero's list slot stays empty and the rest keep theirs. With three heroes
                // and the second one next, they get slots 0, active and 2.
                int panelLocIndex = 0;
                // Increment indices for each individual Hero panel on the list
                foreach (HeroTurnTaker hero in game.HeroTurnTakers)
                {
                    UICharacterPanel panel = UIGameView.Instance.heroPanels[hero.Identifier];

                    UICharacterPanelLocation panelLoc = null;

                    // Cleared first so that a panel marked on an earlier transition does not keep
                    // its marker.
                    panel.SetNextTurnIndicator(false);
                    if (nextTurnTaker == hero && nextTurnTaker.IsHero && ActiveHeroPanelLocation != null)
                    {
                        panelLoc = ActiveHeroPanelLocation;
                    }

                    if (panelLoc == null) // If there was no active hero for this view, use list
                    {
                        // Use one of the locations from the heroPanelLocations list
                        panelLoc = heroPanelLocations[panelLocIndex];
                        
                        // In villain team mode, a hero outside the active slot is marked when it
                        // is the game's next turn taker. It is also marked when no turn taker is
                        // active yet and it is the first hero.
                        if (hero.Game.IsVillainTeamMode)
                        {
                            // Indicator showing that this is the hero team that will be going next
                            if (hero == hero.Game.FindNextTurnTaker() || (hero.Game.ActiveTurnTaker == null && hero == hero.Game.HeroTurnTakers.First()))
                            {
                                panel.SetNextTurnIndicator(true);
                            }
                        }
                    }

                    // The third argument is true only when a turn is starting and this hero is the
                    // one about to act.
                    panel.UpdatePanelToTarget(panelLoc, animated, startingTurn && nextTurnTaker == hero && nextTurnTaker.IsHero);

                    panelLocIndex++;
                }
            }

            // Update Villain panels.
            if (inactiveVillainPanelLocations != null && inactiveVillainPanelLocations.Count > 0)
            {
                int panelLocIndex = 0;
                // Increment indices for each individual Villain panel on the list
                foreach (TurnTaker villain in game.VillainTurnTakers)
                {
                    UICharacterPanel panel = UIGameView.Instance.villainPanels[villain.Identifier];

                    UICharacterPanelLocation panelLoc = null;

                    panel.SetNextTurnIndicator(false);
                    // When a villain is about to act, it takes villainPanelLocation and no villain
                    // is marked; otherwise the villain the game names as next is marked. If
                    // villainPanelLocation is null, the acting villain falls back to its list
                    // slot.
                    if (nextTurnTaker != null && nextTurnTaker.IsVillain)
                    {
                        if (nextTurnTaker == villain)
                        {
                            panelLoc = villainPanelLocation;
                        }
                    }
                    else if (villain == villain.Game.FindNextTurnTaker())
                    {
                        panel.SetNextTurnIndicator(true);
                    }

                    if (panelLoc == null)
                    {
                        // Use one of the locations from the inactiveVillainPanelLocations list
                        panelLoc = inactiveVillainPanelLocations[panelLocIndex];
                    }

                    panel.UpdatePanelToTarget(panelLoc, animated, startingTurn && villain == nextTurnTaker && nextTurnTaker.IsVillain);

                    // Advances for every villain, so the acting villain's list slot is left
                    // unused, as with heroes.
                    panelLocIndex++;
                }
            }

            // Villain panel ref can be used in any layout for specific placement
            if (villainPanelLocation != null && UIGameView.Instance.villainPanel != null)
            {
                // This single villain panel moves in addition to the per-villain panels above, and
                // is flagged whenever the next turn taker is a villain.
                UIGameView.Instance.villainPanel.UpdatePanelToTarget(villainPanelLocation, animated, nextTurnTaker != null && nextTurnTaker.IsVillain);
            }

            // A layout without an environment slot hides the environment panel. Any layout that
            // has a slot shows it again.
            if (environmentPanelLocation != null)
            {
                UIGameView.Instance.environmentPanel.gameObject.SetActive(true);
                UIGameView.Instance.environmentPanel.UpdatePanelToTarget(environmentPanelLocation, animated, nextTurnTaker != null && nextTurnTaker.IsEnvironment);
            } else
            {
                UIGameView.Instance.environmentPanel.gameObject.SetActive(false);
            }
        }

        public void ClearPlayAndHandAreas()
        {
            if (handArea != null)
            {
                handArea.RemoveAllCardViews();
            }
            if (cardsInPlayArea != null)
            {
                cardsInPlayArea.RemoveAllCardViews();
            }
        }
        public void ClearAllCards()
        {
            ClearPlayAndHandAreas();
            if (villainCardsInPlayArea != null)
            {
                villainCardsInPlayArea.RemoveAllCardViews();
            }
            if (environmentCardsInPlayArea != null)
            {
                environmentCardsInPlayArea.RemoveAllCardViews();
            }
        }

        /// <summary>
        /// Does nothing when cardLocation is null. Smooth animation is set to match the animated
        /// flag before syncing, so smoothing is off during a non-animated sync.
        /// </summary>
        private IEnumerator SpawnCards(UICardLocation cardLocation, Location location, bool animated)
        {
            if (cardLocation != null)
            {
                cardLocation.SetSmoothAnimation(animated);
                yield return StartCoroutine(cardLocation.SyncCardViewsToLocation(location, false, false));

                TurnTaker owner = location.OwnerTurnTaker;
                // Only areas that show a hero's cards have their scroll view reset after the sync.
                if (owner != null && owner.IsHero)
                {
                    cardLocation.ResetScrollView();
                }
                
                // EnableSmoothness is started but not awaited, so this coroutine returns at once
                // and smoothing turns back on 0.3 seconds later.
                if (!animated)
                {
                    StartCoroutine(EnableSmoothness(cardLocation));
                }
            }
        }

        private IEnumerator SpawnCardsCombined(UICardLocation cardLocation, IEnumerable<Location> locations, bool animated)
        {
            if (cardLocation != null)
            {
                cardLocation.SetSmoothAnimation(animated);
                yield return StartCoroutine(cardLocation.SyncCardViewsToCombinedLocations(locations, false, false));

                if (!animated)
                {
                    StartCoroutine(EnableSmoothness(cardLocation));
                }
            }
        }

        private IEnumerator EnableSmoothness(UICardLocation cardLocation)
        {
            yield return new WaitForSeconds(0.3f);

            cardLocation.SetSmoothAnimation(true);

            yield return null;
        }

        /// <summary>
        /// Fills each area in turn and waits for one sync to finish before starting the next. The
        /// order is hero hand, hero play area (only for a hero), villain area, then the first
        /// environment's play area.
        /// </summary>
        public IEnumerator SpawnCardsForLayout(TurnTaker turnTaker, bool animated)
        {
            if (turnTaker != null && turnTaker.IsHero)
            {
                HeroTurnTaker hero = turnTaker.ToHero();

                yield return StartCoroutine(this.SpawnCards(handArea, hero.Hand, animated));
                yield return StartCoroutine(this.SpawnCards(cardsInPlayArea, hero.PlayArea, animated));
            }

            IEnumerable<TurnTaker> villains = UIGameView.Instance.GameController.Game.VillainTurnTakers;
            // Exactly one villain shows its play area directly; any other count goes to
            // SpawnTeamVillainCards.
            if (villains.Count() == 1)
            {
                yield return StartCoroutine(this.SpawnCards(villainCardsInPlayArea, villains.First().PlayArea, animated));

            } else
            {
                yield return StartCoroutine(this.SpawnTeamVillainCards(turnTaker, animated));
            }

            TurnTaker environment = UIGameView.Instance.GameController.Game.EnvironmentTurnTakers.First();
            yield return StartCoroutine(this.SpawnCards(environmentCardsInPlayArea, environment.PlayArea, animated));
        }
        public IEnumerator SpawnTeamVillainCards(TurnTaker turnTaker, bool animated)
        {

            IEnumerable<TurnTaker> villains = UIGameView.Instance.GameController.Game.VillainTurnTakers;

            // Every villain's play area is merged into one view only in landscape. The turn taker
            // must also be non-null, not a villain, and not the focused villain-team turn taker.
            bool combine = GameConstants.IsLandscape && turnTaker != null && !turnTaker.IsVillain && turnTaker != UIGameView.Instance.FocusedVillainTeamTurnTaker;
            if (combine)
            {
                yield return StartCoroutine(this.SpawnCardsCombined(villainCardsInPlayArea, villains.Select(t => t.PlayArea), animated));
            } else
            {
                // With a null or non-villain turnTaker, the first villain's play area is shown. A
                // villain turnTaker shows its own play area here.
                TurnTaker villain = (turnTaker != null && turnTaker.IsVillain) ? turnTaker : villains.First();
                yield return StartCoroutine(this.SpawnCards(villainCardsInPlayArea, villain.PlayArea, animated));
            }
        }

        /// <summary>
        /// Pairs heroes with heroPanelLocations by position. heroPanelLocations must have at least
        /// as many entries as there are heroes, or the indexing throws.
        /// </summary>
        public void ConfigureHeroPanelLocations(IEnumerable<HeroTurnTaker> heroes, GameObject playerMarkerPrefab)
        {
            for (int heroIter = 0; heroIter < heroes.Count(); heroIter++)
            {
                HeroTurnTaker hero = heroes.ElementAt(heroIter);
                UICharacterPanelLocation panelLoc = heroPanelLocations[heroIter];
                panelLoc.ConfigureForHero(hero, playerMarkerPrefab);
            }
        }
        /// <summary>
        /// Unlike the hero version, villains beyond the length of inactiveVillainPanelLocations are
        /// skipped rather than raising an error.
        /// </summary>
        public void ConfigureVillainPanelLocations(IEnumerable<TurnTaker> villains)
        {
            for (int villIter = 0; villIter < villains.Count(); villIter++)
            {
                TurnTaker villain = villains.ElementAt(villIter);
                if (villIter < inactiveVillainPanelLocations.Count)
                {
                    UICharacterPanelLocation panelLoc = inactiveVillainPanelLocations[villIter];
                    panelLoc.ConfigureForVillain(villain);
                }
            }
            
        }

        public void UpdateAllPlayerMarkers()
        {
            foreach (UICharacterPanelLocation loc in heroPanelLocations)
            {
                if (loc.PlayerMarker != null)
                {
                    loc.PlayerMarker.UpdatePlayer();
                }
            }
        }
    }
}
