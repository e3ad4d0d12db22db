/*
 * Shows a villain portrait by setting the sprite name to the identifier plus "Character", without
 * an atlas list.
 */
using UnityEngine;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class PeriodicalTeamVillainCell : MonoBehaviour
    {
        public UISprite VillainSprite;

        public void Configure(string identifier)
        {
            string spriteName = identifier + "Character";

            VillainSprite.spriteName = spriteName;
        }
    }
}
