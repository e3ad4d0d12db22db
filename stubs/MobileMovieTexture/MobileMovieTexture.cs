// Stand-in for Mobile Movie Texture (MMT), the video player: it holds the materials the movie would
// be drawn into; no movie is loaded or played.
using UnityEngine;

namespace MMT
{
    public class MobileMovieTexture : MonoBehaviour
    {
        public Material[] MovieMaterial = new Material[0];

        /// <summary>No movie is loaded here, so there is nothing to play.</summary>
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}
