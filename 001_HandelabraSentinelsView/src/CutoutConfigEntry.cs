using System;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// Settings for one cutout texture, found by its texture name. FlipXOffset is a fraction of the
    /// cutout width.
    /// </summary>
    [Serializable]
    public struct CutoutConfigEntry
    {
        public string TextureName;
        public float FlipXOffset;
        public bool FadeOutAfterDisplay;
    }
}
