using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI Text that shows the translation of its key; Refresh reads it again after a language change.
/// </summary>
public class TextI18N : Text
{
    public string key;

    void Awake()
    {
        Refresh();
    }

    public void Refresh()
    {
        if (!string.IsNullOrEmpty(key))
        {
            text = I18N.Instance.Get(key);
        }
    }
}
