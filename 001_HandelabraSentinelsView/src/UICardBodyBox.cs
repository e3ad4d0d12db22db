/*
 * Box-shaped card body item with a header, keyword, power label and nemesis icons. It has two sets
 * of decoration sprites, and UseFoilSprites makes exactly one set visible.
 */
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UICardBodyBox : UICardBodyItem
    {
        public UISprite BackgroundSprite;
        public UISprite BackgroundBorderSprite;

        public UISprite[] NemesisIconSprites;
        public UISprite[] FoilNemesisIconSprites;

        public UILabel HeaderLabel;
        public UILabel PowerLabel;

        public UISprite KeywordSprite;
        public UILabel KeywordLabel;

        public UISprite[] FoilSprites;
        public UISprite[] NonFoilSprites;

        /// <summary>
        /// Foil sprites are active when use is true and non-foil sprites when it is false.
        /// </summary>
        public void UseFoilSprites(bool use)
        {
            foreach (var sprite in FoilSprites)
            {
                sprite.gameObject.SetActive(use);
            }
            foreach (var sprite in NonFoilSprites)
            {
                sprite.gameObject.SetActive(!use);
            }
        }
    }
}
