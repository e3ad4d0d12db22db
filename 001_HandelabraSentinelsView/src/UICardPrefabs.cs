/*
 * Holds inspector-assigned prefab references for each card presentation. These cover full-size and
 * small cards per deck type, HP variants of small cards, the card body parts, a flipped small card
 * and a micro card. It has no logic of its own.
 */
using UnityEngine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
public class UICardPrefabs : MonoBehaviour 
{
	public Transform FullHeroCharacterCardPrefab;
	public Transform FullHeroCardPrefab;
	public Transform FullVillainCharacterCardPrefab;
	public Transform FullVillainTeamCharacterCardPrefab;
	public Transform FullVillainCardPrefab;
	public Transform FullTitleCardPrefab;
	public Transform FullEnvironmentCardPrefab;

	public Transform SmallHeroCardPrefab;
	public Transform SmallHeroHPCardPrefab;
	public Transform SmallVillainCardPrefab;
	public Transform SmallVillainHPCardPrefab;
	public Transform SmallTitleCardPrefab;
	public Transform SmallEnvironmentCardPrefab;
	public Transform SmallEnvironmentHPCardPrefab;
	public Transform SmallCharacterHPCardPrefab;

	public Transform AbilityCardBodyItemPrefab;
	public Transform PowerCardBodyItemPrefab;
	public Transform CardBodyBoxPrefab;
	public Transform HeroCardBodyBoxPrefab;

	public Transform SmallCardFlippedPrefab;
	public Transform MicroCardPrefab;
}
}
