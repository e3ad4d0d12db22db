/*
 * Lists of regular and foil atlases, set in the inspector and searched by SetSpriteName.
 */
using UnityEngine;

public class UIAtlasList : MonoBehaviour
{
    public UIAtlas[] Atlases;
    public UIAtlas[] FoilAtlases;
}
