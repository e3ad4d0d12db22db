using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	/// <summary>
	/// Adds no overrides, so the base game action behaviour applies unchanged.
	/// </summary>
	public class UIUseIncapacitatedAbilityAction : UIGameAction
	{
	}
}
