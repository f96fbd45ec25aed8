using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The boss introduction overlay; its continue button pages the conversation through
/// GameController.HandleNextTauntSceneText. TauntSceneTest is its twin on the test bench.
/// </summary>
public class TauntScene : MonoBehaviour
{
    [Header("Links")]
    public Image characterImage;
    public RectTransform speechBubble;
    public Text speechBubbleText;
    public Text buttonText;
    public Button continueBtn;

    public Image progressImage;
    public Text bossName;
    private int _currentLevel;

    private Sprite ActiveProgressImage { get; set; }

    private Sprite InactiveProgressImage { get; set; }

    public void StartLevelPlaying()
    {
        GameController.Instance.HandleNextTauntSceneText();
    }

    public int CurrentLevel
    {
        get
        {
            return this._currentLevel;
        }
        set
        {
            this.ActiveProgressImage = Resources.Load<Sprite>("Graphics/UI/Progress/lvl_" + value + "_active");
            this.InactiveProgressImage = Resources.Load<Sprite>("Graphics/UI/Progress/lvl_" + value);
            this._currentLevel = value;
        }
    }

    public void StartAnimations()
    {
        StartCoroutine(AnimateProgress());
    }

    /// <summary>
    /// Blinks on unscaled time, as time stands still while the scene is shown.
    /// </summary>
    IEnumerator AnimateProgress()
    {
        while (true)
        {
            progressImage.sprite = InactiveProgressImage;
            yield return StartCoroutine(WaitUnscaled(.35f));
            progressImage.sprite = ActiveProgressImage;
            yield return StartCoroutine(WaitUnscaled(.35f));
        }
    }

    private IEnumerator WaitUnscaled(float seconds)
    {
        var pauseEndTime = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }
    }
}
