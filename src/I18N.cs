/*
 * Lazily created singleton that loads key=value text resources from I18N/<lang>, keeping English
 * as a fallback loaded once in the constructor. Get looks a key up in the current language, then
 * in English, and uppercases the result. A key missing from both yields a KEY_NOT_FOUND marker, or
 * the raw key through the bool overload. LoadTextfield treats a Text's current content as the key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class I18N
{

    private static I18N _instance;

    private Dictionary<string, string> fields = new Dictionary<string, string>();
    private Dictionary<string, string> fallBackFields = new Dictionary<string, string>();

    private I18N()
    {
        LoadFallBackLanguage();
    }

    public static I18N Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new I18N();
            }
            return _instance;

        }
        // Assigning null makes the next read build a fresh instance, which reloads English but
        // leaves no current language.
        set { _instance = value; }
    }

    public void SetLanguage(string language)
    {
        LoadLanguage(language);
    }

    private void LoadLanguage(string lang)
    {
        // Clearing first lets SetLanguage be called again without duplicate-key errors; an unknown
        // language loads the English file instead.
        fields.Clear();
        TextAsset textAsset = Resources.Load<TextAsset>("I18N/" + lang);
        string data = string.Empty;
        if (textAsset == null)
        {
            textAsset = Resources.Load<TextAsset>("I18N/en");
        }

        data = textAsset.text;
        string[] lines = data.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None);
        for (int i = 0; i < lines.Length; ++i)
        {
            // Lines without '=' or starting with '#' are skipped. The key is everything before the
            // first '=', so "a=b=c" gives key "a" and value "b=c", and literal \n becomes a real
            // newline.
            if (lines[i].IndexOf("=") >= 0 && !lines[i].StartsWith("#"))
            {
                string key = lines[i].Substring(0, lines[i].IndexOf("="));
                string value = lines[i].Substring(lines[i].IndexOf("=") + 1, lines[i].Length - lines[i].IndexOf("=") - 1).Replace("\\n", System.Environment.NewLine);
                // Dictionary.Add throws on a repeated key, so a language file must not define the
                // same key twice.
                fields.Add(key, value);
            }
        }
    }

    /// <summary>
    /// Parses like LoadLanguage but always reads the English file into fallBackFields.
    /// </summary>
    private void LoadFallBackLanguage()
    {
        fallBackFields.Clear();
        TextAsset textAsset = Resources.Load<TextAsset>("I18N/en");
        string data = string.Empty;
        data = textAsset.text;
        string[] lines = data.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None);
        for (int i = 0; i < lines.Length; ++i)
        {
            if (lines[i].IndexOf("=") >= 0 && !lines[i].StartsWith("#"))
            {
                string key = lines[i].Substring(0, lines[i].IndexOf("="));
                string value = lines[i].Substring(lines[i].IndexOf("=") + 1, lines[i].Length - lines[i].IndexOf("=") - 1).Replace("\\n", System.Environment.NewLine);
                fallBackFields.Add(key, value);
            }
        }
    }

    public string Get(string key, string[] parameters)
    {
        // Placeholders such as {0} are filled after lookup and uppercasing, so parameter text
        // keeps its own case.
        return string.Format(Get(key), parameters);
    }

    public string Get(string key)
    {
        try
        {
            return fields[key].ToUpper();
        }
        catch (KeyNotFoundException)
        {
            try
            {
                return fallBackFields[key].ToUpper();
            }
            catch (KeyNotFoundException)
            {
                return "KEY_NOT_FOUND (" + key + ")";
            }
        }
    }

    public string Get(string key, bool returnKey)
    {
        try
        {
            return fields[key].ToUpper();
        }
        catch (KeyNotFoundException)
        {
            try
            {
                return fallBackFields[key].ToUpper();
            }
            catch (KeyNotFoundException)
            {
                // When returnKey is true, the key comes back unchanged and is not uppercased.
                return returnKey ? key : "KEY_NOT_FOUND (" + key + ")";
            }
        }
    }

    public void LoadTextfield(Text txt)
    {
        if(txt)
        {
            // The Text's existing content serves as the lookup key and is replaced by its
            // uppercased translation.
            txt.text = Get(txt.text);
        }
    }
}
