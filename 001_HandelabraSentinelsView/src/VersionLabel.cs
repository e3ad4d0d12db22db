/*
 * Builds a version string and shows it in this object's UILabel on Start.
 */
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    [RequireComponent(typeof(UILabel))]
    public class VersionLabel : MonoBehaviour
    {
        public static string VersionString
        {
            get
            {
                string debug = " prod";
                // Version "1.2" with code 34 gives "1.2 build 34 prod". The suffix is fixed, so
                // every build shows "prod".
                string s = CurrentBundleVersion.version + " build " + CurrentBundleVersion.versionCode + debug;
                return s;
            }
        }

        void Start()
        {
            UILabel myLabel = GetComponent<UILabel>();
            myLabel.text = VersionString;
        }
    }
}
