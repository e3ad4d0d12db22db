/*
 * Wraps I2 Localization lookups under a fixed category prefix and fills {name} placeholders in the
 * translated text.
 */
using System;
using System.Collections.Generic;
using I2.Loc;

public class LocalizerHelper
{
	public LocalizerHelper(string category)
    {
        CurrentCategory = category;
	}

    public string CurrentLanguage
    {
        get
        {
            return LocalizationManager.CurrentLanguage;
        }
    }

	public string CurrentCategory { get; private set; }

    public string Translate(string term)
    {
        if(CurrentCategory != null)
        {
            // With category "Menu" and term "Title", the looked-up term becomes "Menu/Title"; a
            // null category leaves the term unchanged.
            term = CurrentCategory + "/" + term;
        }
        return LocalizationManager.GetTermTranslation(term);
    }

    public string Translate(string term, Dictionary<string, string> variableReplacements)
    {
        var translation = Translate(term);
        foreach(var key in variableReplacements.Keys)
        {
            // Each key replaces every literal "{key}" occurrence; placeholders with no matching
            // key stay in the text.
            translation = translation.Replace("{"+key+"}", variableReplacements[key]);
        }
        return translation;
    }

    public string Translate(string term, string variable1, string replacement1)
    {
        return Translate(term, new Dictionary<string, string>
        {
            { variable1, replacement1}
        });
    }
}
