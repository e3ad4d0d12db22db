/*
 * References to one list button's label, button widget, sprite, vote marker and answer.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIDecisionListButton : MonoBehaviour
	{
		public UILabel Label;
		public UIButton Button;
		public UISprite Sprite;
		public UIVoteMarker VoteMarker;
		public UIDecisionAnswer DecisionAnswer;
	}
}
