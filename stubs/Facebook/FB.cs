// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB). The SDK is never initialised here and
// no user is signed in, so app invites send nothing.
using System;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl)
            {
            }
        }
    }
}
