/*
 * Shows the UI as a page-turning book by capturing the UI camera into textures that are mapped
 * onto the pages of a built book mesh. Start disables both cameras and starts Init, which creates
 * the render target and two reusable page textures, sizes and builds the pages, and binds the
 * textures to page materials. Init must have finished before any other coroutine runs, since they
 * all use what it creates. Callers capture the current UI with RenderToBookStartPages, change the
 * UI, capture with RenderToBookEndPages, then run NextPage or PerformEphemeralTurnEffect to reveal
 * the end capture.
 */
using System;
using System.Collections;
using UnityEngine;
using Holoville.HOTween;

namespace Handelabra.Sentinels.View
{
    public class BookController : MonoBehaviour
    {
        public UIWidget BookAnchor;
        public MegaBookBuilder book;
        public Camera UICam;
        public Camera BookCamera;

        public Camera TimePortalCamera;
        public GameObject TimePortalEffect;
        
        /// <summary>
        /// Created once in Init and bound to page materials there; later captures overwrite their
        /// pixels in place, so the pages update without rebinding.
        /// </summary>
        [NonSerialized]
        private Texture2D startImage;
        [NonSerialized]
        private Texture2D endImage;

        /// <summary>
        /// Added to the page width in UI units before scaling by the UI root scale, the same way as
        /// the anchor width.
        /// </summary>
        [NonSerialized]
        private float EXTRA_BOOK_WIDTH_FACTOR = 3.5f;

        public Transform UIRootTransform;

        /// <summary>
        /// Target of UICam from Init onward; RenderCameraToTexture reads from it and CleanUp
        /// discards its contents.
        /// </summary>
        public RenderTexture UIRenderTexture;

        /// <summary>
        /// Multiplies the screen size for the render target and both page textures; at 1 they match
        /// the screen.
        /// </summary>
        [NonSerialized]
        private float ResolutionFactor = 1f;

        private void Start()
        {
            if (GameConstants.IsPortrait)
            {
                float ratio = (float)Screen.width / (float)Screen.height;
                if (ratio > 0.5625f)
                {
                    // Shifts the book left on screens wider than the threshold ratio. Example:
                    // ratio 0.6667 gives -0.1 × 0.1042 / 0.1042 ≈ -0.1.
                    float factor = -0.1f * (ratio - 0.5625f) / 0.104166664f;
                    book.transform.localPosition = new Vector3(factor, 0f, 0f);
                }
            }
            // UICam renders only on demand inside RenderCameraToTexture, and BookCamera is on only
            // while a page flips.
            UICam.enabled = false;
            BookCamera.enabled = false;
            StartCoroutine(Init());
        }

        public IEnumerator Init()
        {
            yield return new WaitForEndOfFrame();
                       
            // 1. First create the render texture the camera will rendered to.
            // Note that this must be read strictly from pixels for rendering purposes.
            UIRenderTexture = new RenderTexture((int)(NGUITools.screenSize.x * ResolutionFactor), (int)(NGUITools.screenSize.y * ResolutionFactor), 16);
            UIRenderTexture.Create();
            // With a target texture set, UICam.Render writes into UIRenderTexture instead of the
            // screen.
            UICam.targetTexture = UIRenderTexture;

            // These textures constantly change. This single allocation step avoids garbage collection,
            // as we don't have to destroy textures all the time.
            startImage = new Texture2D((int)(NGUITools.screenSize.x * ResolutionFactor), (int)(NGUITools.screenSize.y * ResolutionFactor));
            endImage = new Texture2D((int)(NGUITools.screenSize.x * ResolutionFactor), (int)(NGUITools.screenSize.y * ResolutionFactor));

            if (GameConstants.IsLandscape)
            {
                // Landscape shows two facing pages, so each page is half the anchor width.
                // Example: width 1000 and scale 0.002 give 500 × 0.002 + 3.5 × 0.002 = 1.007.
                book.pageWidth = BookAnchor.width / 2 * UIRootTransform.localScale.x + EXTRA_BOOK_WIDTH_FACTOR * UIRootTransform.localScale.x;
                book.NumPages = 3;
            }
            else
            {
                book.pageWidth = BookAnchor.width * UIRootTransform.localScale.x + EXTRA_BOOK_WIDTH_FACTOR * UIRootTransform.localScale.x;
                book.NumPages = 3;
            }
            // The height is also scaled by localScale.x, not localScale.y.
            book.pageLength = BookAnchor.height * UIRootTransform.localScale.x;
            book.BuildPageMeshes();

            yield return new WaitForEndOfFrame();
            // Shows page 1 at once before the textures are bound; the start capture then sits on
            // page 1 and the end capture on the pages behind it.
            book.SetPage(1f, true);
            SetBookTexturesStartPages();
            SetBookTexturesEndPages();
        }

        public IEnumerator NextPage()
        {
            BookCamera.enabled = true;
            // Need this to resolve time bug ("AssertionException: start time is smaller than end time"). 
            // Not sure why HOTween.to is returning a 0 value completion time.
            yield return new WaitForEndOfFrame();
            book.NextPage();

            // Wait until the page has flipped completely.
            float endPoint = GameConstants.IsLandscape ? 0.0001f : 0.45f;
            // Polls each frame until the page is within endPoint of the flip target. Portrait
            // stops while still 0.45 short, and landscape stops only when it is almost exact.
            while (Mathf.Abs(book.page - book.Flip) > endPoint)
            {
                yield return null;
            }

            BookCamera.enabled = false;
        }

        /// <summary>
        /// ReadPixels copies from RenderTexture.active, so the camera's target is made active for
        /// the copy and the previous one is restored afterwards. Apply uploads the pixels so the
        /// page materials show them.
        /// </summary>
        private void RenderCameraToTexture(Texture2D texture)
        {
            UICam.enabled = true;
            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = UICam.targetTexture;
            UICam.Render();
            texture.ReadPixels(new Rect(0, 0, UICam.targetTexture.width, UICam.targetTexture.height), 0, 0);
            texture.Apply();
            RenderTexture.active = previous;

            UICam.enabled = false;
        }

        /// <summary>
        /// Material 0 is the page front and 1 its back; offset and scale pick the part of the
        /// capture to show. Page 1's render queue rises by one on every call, so it accumulates
        /// over repeated calls.
        /// </summary>
        private void SetBookTexture(Texture2D texture, int pageIndex, bool front, Vector2 texOffset, Vector2 texScale)
        {
            GameObject renderer = book.pages[pageIndex].obj;
            int materialIndex = front ? 0 : 1;
            MeshRenderer meshRenderer = renderer.GetComponent<MeshRenderer>();
            Material material = meshRenderer.materials[materialIndex];
            material.mainTexture = texture;
            material.SetTextureOffset("_MainTex", texOffset);
            material.SetTextureScale("_MainTex", texScale);

            if (pageIndex == 1)
            {
                material.renderQueue += 1;
            }
        }

        private void SetBookTexturesStartPages()
        {
            if (GameConstants.IsLandscape)
            {
                // Landscape splits the start capture: the left half goes on the back of page 0 and
                // the right half on the front of page 1.
                SetBookTexture(startImage, 0, false, new Vector2(0f, 0f), new Vector2(0.5f, 1f));
                SetBookTexture(startImage, 1, true, new Vector2(0.5f, 0f), new Vector2(0.5f, 1f));
            }
            else
            {
                SetBookTexture(startImage, 1, true, new Vector2(0f, 0f), new Vector2(1f, 1f));
                // A negative x scale mirrors the full capture horizontally on the back of page 1.
                SetBookTexture(startImage, 1, false, new Vector2(0f, 0f), new Vector2(-1f, 1f));
            }
        }

        private void SetBookTexturesEndPages()
        {
            if (GameConstants.IsLandscape)
            {
                // The end capture sits behind page 1, split across the back of page 1 and the
                // front of page 2, so turning page 1 reveals it.
                SetBookTexture(endImage, 1, false, new Vector2(0f, 0f), new Vector2(0.5f, 1f));
                SetBookTexture(endImage, 2, true, new Vector2(0.5f, 0f), new Vector2(0.5f, 1f));
            }
            else
            {
                SetBookTexture(endImage, 2, true, new Vector2(0f, 0f), new Vector2(1f, 1f));
            }
        }

        /// <summary>
        /// Captures straight into the bound startImage, then yields one frame.
        /// </summary>
        public IEnumerator RenderToBookStartPages()
        {
            RenderCameraToTexture(startImage);
            yield return null;
        }

        public IEnumerator RenderToBookEndPages()
        {
            RenderCameraToTexture(endImage);
            yield return null;
        }

        public void CleanUp()
        {
            UIRenderTexture.DiscardContents();
        }

        /// <summary>
        /// Spins and shrinks the book, jumps it to the next page while it is hidden, then grows it
        /// back, with the music pitch following the scale. direction sets the sign of the spin.
        /// </summary>
        public IEnumerator PerformEphemeralTurnEffect(bool direction)
        {
            AudioObject music = null;
            if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            {
                music = AudioController.GetCurrentMusic();
            }
            TimePortalEffect.SetActive(true);
            TimePortalCamera.enabled = true;
            // The book draws over the time-portal camera without clearing (depth 200 over 150);
            // both depths return to 100 at the end.
            BookCamera.clearFlags = CameraClearFlags.Nothing;
            BookCamera.depth = 200;
            TimePortalCamera.depth = 150;
            yield return new WaitForEndOfFrame();
            Quaternion originalRotation = book.transform.localRotation;
            float duration = 2f;
            float endingScale = 0.02f;
            // Example: duration 2 gives ±720 degrees over 2.5 × 2 = 5 s. Beyond360 keeps the full
            // turns instead of the shortest path.
            float rotation = 360f * duration * (direction ? 1 : -1);
            TweenParms rotationParms = new TweenParms().Prop("localRotation", new Holoville.HOTween.Plugins.PlugQuaternion(new Vector3(0, rotation, 90)).Beyond360()).Ease(EaseType.EaseInOutCubic);
            HOTween.To(book.transform, 2.5f * duration, rotationParms);
            TweenParms scaleParms = new TweenParms().Prop("localScale", new Vector3(endingScale, endingScale, endingScale)).Ease(EaseType.EaseInBack);
            if (GameConstants.IsPortrait)
            {
                // Prevent a ghostly image.
                book.pages[0].obj.SetActive(false);
                scaleParms.Prop("localPosition", new Vector3(0.750f, 0f, 0f));
            }
            HOTween.To(book.transform, duration, scaleParms);
            if (music != null)
            {
                HOTween.To(music, duration, new TweenParms().Prop("pitch", 0.5f).Ease(EaseType.EaseInBack));

            }
            yield return new WaitForSeconds(duration);
            // The book is hidden while the page jumps by Flip at once, and stays hidden for half
            // the duration (1 s).
            book.gameObject.SetActive(false);
            book.SetPage(book.page + book.Flip, true);
            yield return new WaitForSeconds(duration * 0.5f);
            book.gameObject.SetActive(true);
            scaleParms = new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack);
            if (GameConstants.IsPortrait)
            {
                book.pages[1].obj.SetActive(false);
                scaleParms.Prop("localPosition", Vector3.zero);
            }
            HOTween.To(book.transform, duration, scaleParms);
            if (music != null)
            {
                HOTween.To(music, duration, new TweenParms().Prop("pitch", 1f).Ease(EaseType.EaseOutBack));
            }
            // The spin ends here, at 2 + 1 + 2 = 5 s, and the rotation is then snapped back to its
            // starting value.
            yield return new WaitForSeconds(duration);
            book.transform.localRotation = originalRotation;
            yield return null;
            TimePortalEffect.SetActive(false);
            TimePortalCamera.enabled = false;
            BookCamera.clearFlags = CameraClearFlags.SolidColor;
            BookCamera.depth = 100;
            TimePortalCamera.depth = 100;
            if (GameConstants.IsPortrait)
            {
                // Prevent a ghostly image.
                book.pages[0].obj.SetActive(true);
                book.pages[1].obj.SetActive(true);
            }
        }
    }
}
