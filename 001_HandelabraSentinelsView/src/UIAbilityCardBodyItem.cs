/*
 * Ability-text variant of a card body item, with no members of its own.
 */
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIAbilityCardBodyItem : UICardBodyItem
	{
		
	}
}
