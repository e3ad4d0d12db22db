/*
 * On Awake, loads the texture at Path into this object's required UITexture through
 * ResourceHelper.
 */
using UnityEngine;


namespace Handelabra.Sentinels.View
{
    [RequireComponent(typeof(UITexture))]
    public class UITextureLoader : MonoBehaviour
    {
        public string Path;
        public string ExpansionIdentifier;
        public bool UseFoilEffect;

        void Awake()
        {
            UITexture mytexture = GetComponent<UITexture>();
            // A null or empty ExpansionIdentifier falls back to the core asset bundle identifier.
            string loadFrom = string.IsNullOrEmpty(ExpansionIdentifier) ? ResourceHelper.CoreAssetBundleIdentifier : ExpansionIdentifier;
            ResourceHelper.LoadTexture(mytexture, Path, loadFrom, UseFoilEffect);
        }
    }
}
