/*
 * Character panel that, on click, temporarily shows its turn taker, opens a hero detail popup, or
 * toggles focus on a villain team. A static flag shared by all panels lets only one show-or-toggle
 * coroutine run at a time. The panel holding the flag clears it when its coroutine ends or when
 * the panel is disabled.
 */
using System.Collections;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIHeroCharacterPanel : UICharacterPanel
	{
		private static bool _switchingPanels = false;

		/// <summary>
		/// True while this panel holds the shared switching flag.
		/// </summary>
		private bool _ownsSwitch = false;

		/// <summary>
		/// Releasing the flag here keeps other panels from being locked out if this panel goes away
		/// mid-switch.
		/// </summary>
		private void OnDisable()
		{
			if (_ownsSwitch)
			{
				_switchingPanels = false;
				_ownsSwitch = false;
			}
		}

		private void Start()
		{
			if (turnTaker != null && turnTaker.CharacterCard != null)
			{
                this.UpdateHP();
                this.UpdateCardCounts();
			}
		}

		public void OnClick()
		{   
			StartCoroutine(ShowHero());
		}

		public IEnumerator ShowHero()
		{		
			if(UIGameView.Instance.ShouldAllowViewingOtherTurnTakers())
			{
				Engine.Model.Game game = turnTaker.Game;
				
				// Temporary viewing applies in portrait, or in villain team mode for a villain
				// when no turn taker or a villain is active.
				bool allowTemporary = GameConstants.IsPortrait
					|| (game.IsVillainTeamMode
					&& turnTaker.IsVillain
					&& (game.ActiveTurnTaker == null || game.ActiveTurnTaker.IsVillain));
				
			if (allowTemporary)
				{
					if (!_switchingPanels)
				{
					_switchingPanels = _ownsSwitch = true;
					yield return StartCoroutine(UIGameView.Instance.TemporarilyShowTurnTaker(turnTaker));
					_switchingPanels = _ownsSwitch = false;
				}
				}
			else
				{
					// Clicking the active turn taker's panel does nothing in this branch.
					if (turnTaker != game.ActiveTurnTaker)
				{
						if (turnTaker.IsHero)
						{
							UIGameView.Instance.ShowHeroDetailPopup(turnTaker as Engine.Model.HeroTurnTaker);
						}
						else
						{	
							// Only used for focusing on villain characters in games with multiple villain teams
						if (turnTaker.IsVillain && !_switchingPanels)
						{
							Debug.Log("Should toggle focus on this villain: " + turnTaker.Name, this);
									_switchingPanels = _ownsSwitch = true;
									yield return StartCoroutine(UIGameView.Instance.ToggleTeamVillainFocus(turnTaker));
									_switchingPanels = _ownsSwitch = false;
						}
					}
				}
			}
		}
	}
	}
}
