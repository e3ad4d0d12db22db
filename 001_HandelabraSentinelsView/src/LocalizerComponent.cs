/*
 * Registers the assigned I2 Localization source at start, then sets the current language to the
 * tablet English variant.
 */
using UnityEngine;
using I2.Loc;

public class LocalizerComponent : MonoBehaviour
{
    public LanguageSource LanguageSource;

    public static string ENGLISH = "English";
    public static string TABLET = "-Tablet";
    public static string PC = "-PC";
    public static string[] SupportedLanguages = new string[] { ENGLISH + TABLET, ENGLISH + PC };
    public string CurrentLanguage;

    void Start()
    {
        if (LanguageSource != null)
        {
            LocalizationManager.AddSource(LanguageSource);
        }
        else
        {
            Debug.LogWarning("No language source provided.");
        }

        // This always picks the tablet variant, even though the PC variant is also listed as
        // supported.
        CurrentLanguage = ENGLISH + TABLET;
        LocalizationManager.CurrentLanguage = CurrentLanguage;
    }
}
