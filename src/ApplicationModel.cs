/*
 * Holds game-wide static state and keeps play counts, the rate-app prompt schedule and user
 * settings in Unity PlayerPrefs. GameStarted and GetGameStarts share one counter key. RateApp
 * counts app opens to decide when a rating prompt is due, and PopUpReaction changes that schedule
 * from the player's answer. Settings.Load has to run before its properties are meaningful, because
 * Save only writes the values that differ from them. HighScore and DevInput are plain static
 * holders that nothing here persists.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ApplicationModel
{
    public static GameMode CurrentGameMode { get; set; }
    public static UserInfo UserInfo { get; set; }
    public static bool IsFirstStart { get; private set; }

    public static string Seed { get; set; }

    /// <summary>
    /// Adds one to the stored "PlayedGames" count without calling PlayerPrefs.Save, so the new
    /// value is flushed by a later Save in this class or by Unity itself.
    /// </summary>
    public static void GameStarted()
    {
        var gameStarts = PlayerPrefs.GetInt("PlayedGames", 0);
        gameStarts++;
        PlayerPrefs.SetInt("PlayedGames", gameStarts);
    }

    public static int GetGameStarts()
    {
        return PlayerPrefs.GetInt("PlayedGames", 0);
    }

    public class HighScore
    {
        public static int LastRound { get; set; }
    }
    
    public class RateApp
    {
        private const int RateAppInterval = 10;

        public enum RateAppReaction
        {
            Yes,
            AskLater,
            NeverAgain
        }

        /// <summary>
        /// Restores the first-install schedule: the open count goes back to zero and the prompt is
        /// enabled again.
        /// </summary>
        public static void Reset()
        {
            PlayerPrefs.SetInt("AppStarts",0);
            PlayerPrefs.SetInt("PopUpAgain",1);
            PlayerPrefs.Save();
        }
        
        /// <summary>
        /// Each call counts one open. With a stored count of 9, appStarts becomes 10; if the prompt
        /// is still enabled the count resets to 0 and true is returned, so the prompt comes back
        /// every tenth open. When the prompt is disabled, nothing is written, so the stored count
        /// stays at 9 and every later call returns false. The finally block saves on both return
        /// paths.
        /// </summary>
        public static bool AppOpened()
        {
            int appStarts = PlayerPrefs.GetInt("AppStarts", 0) + 1;
            bool popUpAgain = PlayerPrefs.GetInt("PopUpAgain", 1) == 1;

            try
            {
                if (appStarts >= RateAppInterval)
                {
                    if (popUpAgain)
                    {
                        PlayerPrefs.SetInt("AppStarts", 0);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    PlayerPrefs.SetInt("AppStarts", appStarts);
                    return false;
                }
            }
            finally
            {
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Yes and NeverAgain both clear PopUpAgain, which makes AppOpened return false until Reset
        /// runs. AskLater only restarts the open count, so the prompt comes back after another ten
        /// opens.
        /// </summary>
        public static void PopUpReaction(RateAppReaction reaction)
        {
            switch (reaction)
            {
                case RateAppReaction.Yes:
                    PlayerPrefs.SetInt("PopUpAgain", 0);
                    break;
                case RateAppReaction.AskLater:
                    PlayerPrefs.SetInt("AppStarts", 0);
                    break;
                case RateAppReaction.NeverAgain:
                    PlayerPrefs.SetInt("PopUpAgain", 0);
                    break;
            }
            PlayerPrefs.Save();
        }
    }

    public class Settings
    {
        public enum ControlType
        {
            Relative,
            Direct
        }

        // DEFAULTS
        private const ControlType DEFAULT_CONTROLS = ControlType.Relative;
        private const float DEFAULT_MUSIC_VOLUME = 0f;
        private const float DEFAULT_SFX_VOLUME = 0f;
        private const int DEFAULT_VIBRATE = 1;

        public static float MusicVolume { get; private set; }

        public static float SfxVolume { get; private set; }
    
        public static ControlType Controls { get; private set; }

        public static string Language { get; private set; }

        public static int Vibrate { get; private set; }

        /// <summary>
        /// Each argument is compared with its cached property, and only changed values are written;
        /// the floats use exact comparison. Called before Load, the comparisons run against the
        /// zero, null and Relative defaults. A language change is also pushed to I18N at once, and
        /// everything is flushed with a single Save at the end.
        /// </summary>
        public static void Save(float musicVolume, float sfxVolume, ControlType controls, string language, int vibrate)
        {
            if (musicVolume != MusicVolume)
            {
                PlayerPrefs.SetFloat("MusicVolume", musicVolume);
                MusicVolume = musicVolume;
            }

            if (sfxVolume != SfxVolume)
            {
                PlayerPrefs.SetFloat("SfxVolume", sfxVolume);
                SfxVolume = sfxVolume;
            }

            if (Controls != controls)
            {
                if (controls == ControlType.Direct)
                {
                    // Controls are stored as the lowercase strings that Load parses back. Any
                    // other stored text loads as Relative.
                    PlayerPrefs.SetString("Controls", "direct");
                }
                else
                {
                    PlayerPrefs.SetString("Controls", "relative");
                }
                Controls = controls;
            }

            if (Language != language)
            {
                PlayerPrefs.SetString("Language", language);
                Language = language;
                I18N.Instance.SetLanguage(language);
            }

            if (Vibrate != vibrate)
            {
                PlayerPrefs.SetInt("Vibrate", vibrate);
                Vibrate = vibrate;
            }

            PlayerPrefs.Save();
        }

        public static void Load()
        {
            // A missing or empty Language key counts as a first run, so all defaults are written.
            // Language then follows the system language, and any of the seven unlisted languages
            // falls back to "en".
            if (String.IsNullOrEmpty(PlayerPrefs.GetString("Language", null))) {
                PlayerPrefs.SetFloat("MusicVolume", DEFAULT_MUSIC_VOLUME);
                PlayerPrefs.SetFloat("SfxVolume", DEFAULT_SFX_VOLUME);
                PlayerPrefs.SetString("Controls", "relative");

                SystemLanguage currentDefaultLanguage = Application.systemLanguage;

                switch (currentDefaultLanguage)
                {
                    case SystemLanguage.German:
                        PlayerPrefs.SetString("Language", "de");
                        break;
                    case SystemLanguage.English:
                        PlayerPrefs.SetString("Language", "en");
                        break;
                    case SystemLanguage.Portuguese:
                        PlayerPrefs.SetString("Language", "pt");
                        break;
                    case SystemLanguage.French:
                        PlayerPrefs.SetString("Language", "fr");
                        break;
                    case SystemLanguage.Russian:
                        PlayerPrefs.SetString("Language", "ru");
                        break;
                    case SystemLanguage.Italian:
                        PlayerPrefs.SetString("Language", "it");
                        break;
                    case SystemLanguage.Spanish:
                        PlayerPrefs.SetString("Language", "es");
                        break;
                    default:
                        PlayerPrefs.SetString("Language", "en");
                        break;
                }
                PlayerPrefs.SetInt("Vibrate", DEFAULT_VIBRATE);
            }
            PlayerPrefs.Save();
    
            // These reads pass no defaults, so a key that was removed after the first run loads as
            // 0, 0f or an empty string. Load also never calls I18N, because only Save forwards a
            // language.
            MusicVolume = PlayerPrefs.GetFloat("MusicVolume");
            SfxVolume = PlayerPrefs.GetFloat("SfxVolume");

            if (PlayerPrefs.GetString("Controls") == "direct")
            {
                Controls = ControlType.Direct;
            }
            else
            {
                Controls = ControlType.Relative;
            }
            Language = PlayerPrefs.GetString("Language");
            Vibrate = PlayerPrefs.GetInt("Vibrate");
        }
    }

    public class DevInput
    {
        public static string Room { get; set; } 
        public static string Difficulty  { get; set; } 
        public static bool GenerateRandomLoot { get; set; } 
        public static bool GenerateMoreRandomLoot { get; set; }
        public static bool IsTestBoss { get; set; }
    }
}
