/// <summary>
/// Exposes the app's bundle identifier, version name and integer version code as static read-only
/// values.
/// </summary>
public class CurrentBundleVersion
{
    public static readonly string bundleIdentifier = "com.handelabra.Sentinels";
    public static readonly string version = "2.5.9";
    public static readonly int versionCode = 743;
}
