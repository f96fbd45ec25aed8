/*
 * Test taunt-scene view that links the character, speech bubble, button and boss name, and makes
 * the level-progress icon blink. Setting CurrentLevel loads that level's active and inactive
 * progress sprites. StartAnimations alternates between them every 0.35 real-time seconds, and
 * StartLevelPlaying passes the button press on to TauntSceneTestController.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TauntSceneTest : MonoBehaviour
{
    [Header("Links")]
    public Image characterImage;
    public RectTransform speechBubble;
    public Text speechBubbleText;
    public Text buttonText;

    public Image progressImage;
    public Text bossName;
    private int _currentLevel;

    private Sprite ActiveProgressImage { get; set; }

    private Sprite InactiveProgressImage { get; set; }

    public virtual void StartLevelPlaying()
    {
        TauntSceneTestController.Instance.HandleNextTauntSceneText();
    }

    public int CurrentLevel
    {
        get
        {
            return this._currentLevel;
        }
        set
        {
			// For example, level 1 loads Graphics/UI/Progress/lvl_1_active and
			// Graphics/UI/Progress/lvl_1 from Resources.
			this.ActiveProgressImage = Resources.Load<Sprite>("Graphics/UI/Progress/lvl_" + value + "_active");
			this.InactiveProgressImage = Resources.Load<Sprite>("Graphics/UI/Progress/lvl_" + value);
            this._currentLevel = value;
        }
    }

    public void StartAnimations()
    {
        StartCoroutine(AnimateProgress());
    }

    IEnumerator AnimateProgress()
    {
        while(true)
        {
            progressImage.sprite = InactiveProgressImage;
            yield return StartCoroutine(WaitUnscaled(.35f));
            progressImage.sprite = ActiveProgressImage;
            yield return StartCoroutine(WaitUnscaled(.35f));
        }
    }

    private IEnumerator WaitUnscaled(float seconds)
    {
        // Uses real time because TauntSceneTestController sets Time.timeScale to 0, which would
        // stall waits based on scaled time.
        var pauseEndTime = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }
    }
}
