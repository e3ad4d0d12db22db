/*
 * Each frame, copies the name of the hero picture's current texture into Subcontext, writing only
 * when the name has changed.
 */
namespace Handelabra.Sentinels.View
{
    public class HeroDetailPopupKeyboardContextSwitcher : KeyboardContextSwitcher
    {
        public UITexture HeroPic;

        void Update()
        {
            if (HeroPic != null && HeroPic.mainTexture != null && Subcontext != HeroPic.mainTexture.name)
            {
                Subcontext = HeroPic.mainTexture.name;
            }
        }
    }
}
