/*
 * Adds no overrides, so the base game action behaviour applies unchanged.
 */
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	public class UISkipToNextTurnAction : UIGameAction
	{

	}
}
