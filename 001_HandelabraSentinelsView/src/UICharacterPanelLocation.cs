/*
 * Lays out one character's panel in the play area and dresses it for a hero or a villain. Awake
 * runs first and, when only a discard pile widget is assigned, builds a deck widget anchored to
 * it, either below it or to its left. ConfigureForHero and ConfigureForVillain then set the logo
 * sprite's name from the character card. In a multiplayer room, ConfigureForHero also adds a
 * player marker strip across the top of the panel, builds it once and reuses it on later calls.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using UnityEngine;
using HR = Handelabra.Sentinels.Engine;

namespace Handelabra.Sentinels.View
{
    [RequireComponent(typeof(UIWidget))]
    public class UICharacterPanelLocation : MonoBehaviour
    {
        public UIWidget widget;
        public UIWidget cutoutWidget;
        
        public enum TargetCutout
        {
            VillainCutout,
            HeroCutout,
            None
        }
        
        public TargetCutout targetCutout;
        
        public UICardLocation cardAreaLocation;
        public UIWidget HUDlocation;
        
        public UIWidget CardsInPlayIconLocation;
        public UIWidget CardsInHandIconLocation;
        public UIWidget HPIconLocation;
        public UIWidget DiscardPileLocation;
        public UIWidget DeckLocation;
        public int targetDepth;
        public bool enableChildBoxCollider;
        
        public UISprite HeroLogoSprite;
        public UIAtlasList HeroLogoAtlasList;
        
        public UIPlayerMarker PlayerMarker;

        public bool IsActiveHeroLocation;
        public bool IsMainVillainLocation;

        public bool LayoutDeckBelowTrash = true;
        
        /// <summary>
        /// A deck widget is only made when a discard pile exists to anchor it to and none was
        /// assigned, so a DeckLocation set in the scene is kept as it is.
        /// </summary>
        void Awake()
        {
            if (DiscardPileLocation != null && DeckLocation == null)
            {
                // Add a new deck location below the trash pile
                GameObject newDeckLocationObject = new GameObject("DeckLocation");
                // The new object takes this panel's layer so it is drawn by the same camera as its
                // siblings.
                newDeckLocationObject.layer = gameObject.layer;
                newDeckLocationObject.transform.parent = transform;

                DeckLocation = newDeckLocationObject.AddComponent<UIWidget>();

                DeckLocation.SetAnchor(DiscardPileLocation.gameObject);

                // Vertical anchors measure from the target's bottom edge (relative 0) in target
                // heights, so the deck's top sits 10 units below the pile and its bottom one
                // pile-height lower: same height, 10-unit gap.
                if (LayoutDeckBelowTrash)
                {
                    DeckLocation.topAnchor.relative = 0;
                    DeckLocation.topAnchor.absolute = -10;
                    DeckLocation.bottomAnchor.relative = -1;
                    DeckLocation.bottomAnchor.absolute = -10;
                }
                else
                {
                    // Horizontal anchors measure from the pile's left edge in pile widths: the
                    // deck's left edge is one width plus 5 units to the left and its right edge 5
                    // units left of the pile, so it is a same-width box beside it.
                    DeckLocation.leftAnchor.relative = -1;
                    DeckLocation.leftAnchor.absolute = -5;
                    DeckLocation.rightAnchor.relative = 0;
                    DeckLocation.rightAnchor.absolute = -5;
                }                
            }
        }
        
        void Start()
        {
            if (DiscardPileLocation != null)
            {
            }
        }
        
        public void ConfigureForHero(HeroTurnTaker hero, GameObject playerMarkerPrefab)
        {
            if (HeroLogoSprite != null && hero.CharacterCard != null)
            {
                string graphicIdentifier = hero.CharacterCard.PromoIdentifierOrIdentifier;

                // Cards owned by "SkyScraper" use a fixed sprite name in place of the card's
                // promo-or-identifier value.
                if (hero.CharacterCard.Owner.Identifier == "SkyScraper")
                {
                    graphicIdentifier = "SkyScraperCharacter";
                }
                
                this.HeroLogoSprite.SetSpriteName(graphicIdentifier, this.HeroLogoAtlasList);
                
                // The logo sprite gets its name here but is left hidden.
                this.HeroLogoSprite.enabled = false;
            }
            
            if (MultiplayerManager.IsInRoom)
            {
                // The marker is built only on the first call; later calls only reconfigure the
                // existing one with the new hero.
                if (PlayerMarker == null)
                {
                    // Add a widget that gets rendered above the cut-out target display
                    GameObject playerMarkerContainer = NGUITools.AddChild(this.gameObject);
                    UIPanel panel = playerMarkerContainer.AddComponent<UIPanel>();
                    panel.depth = 100;

                    GameObject playerMarkerObject = NGUITools.AddChild(playerMarkerContainer, playerMarkerPrefab);
                    this.PlayerMarker = playerMarkerObject.GetComponent<UIPlayerMarker>();

                    UIWidget playerMarkerWidget = playerMarkerObject.GetComponent<UIWidget>();
                    // Anchoring all edges to the panel with zero offsets, then moving the bottom
                    // edge to 40 units below the panel's top, leaves a 40-unit strip along the top
                    // edge.
                    playerMarkerWidget.SetAnchor(this.gameObject, 0, 0, 0, 0);
                    playerMarkerWidget.bottomAnchor.relative = 1;
                    playerMarkerWidget.bottomAnchor.absolute = -40;
                    playerMarkerWidget.ResetAndUpdateAnchors();
                }

                this.PlayerMarker.ConfigureWithHeroIdentifier(hero.Identifier);
            }
        }

        /// <summary>
        /// Same logo handling as for heroes, but with no owner override and no player marker.
        /// </summary>
        public void ConfigureForVillain(TurnTaker villain)
        {
            if (HeroLogoSprite != null && villain.CharacterCard != null)
            {
                string graphicIdentifier = villain.CharacterCard.PromoIdentifierOrIdentifier;
                    
                this.HeroLogoSprite.SetSpriteName(graphicIdentifier, this.HeroLogoAtlasList);
                                
                this.HeroLogoSprite.enabled = false;
            }
        }
    }
}
