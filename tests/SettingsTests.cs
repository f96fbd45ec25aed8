/*
 * Checks that a first start leaves English as the language, and that saving German settings and
 * reloading them stores the language in PlayerPrefs, applies the music volume and switches I18N
 * lookups.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SettingsTests : Harness
{
    [Fact]
    public void FirstRunSeedsDefaultsAndSavedLanguageIsLoaded()
    {
        Start();
        Assert.Equal("en", ApplicationModel.Settings.Language);
        Assert.Equal("SETTINGS", I18N.Instance.Get("settings.header"));

        ApplicationModel.Settings.Save(-10f, -20f, ApplicationModel.Settings.ControlType.Direct, "de", 0);
        ApplicationModel.Settings.Load();

        Assert.Equal("de", PlayerPrefs.GetString("Language"));
        Assert.Equal(-10f, ApplicationModel.Settings.MusicVolume);
        Assert.Equal("EINSTELLUNGEN", I18N.Instance.Get("settings.header"));
        // An unknown key comes back as a marker naming the key instead of throwing.
        Assert.Equal("KEY_NOT_FOUND (no.such.key)", I18N.Instance.Get("no.such.key"));
    }
}
