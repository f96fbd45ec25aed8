/*
 * Runs the end-of-run results screen. Awake hides every score row by zeroing its alpha and fills
 * each row with a count and its point value from GameController. SetScoreTexts then captures the
 * total, submits it, and starts iTween value tweens that fade the rows in one after another before
 * counting the total up from zero. For daily runs the score goes to the online service, with a
 * status/error pair showing the outcome; in other modes it is stored locally. Scene helpers reload
 * scenes, and Update keeps some UI element selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeathScene : SceneController
{
    [Header("Links")]
    public Text text;
    public Image image;

    [Header("Texts")]
    public Text restartBtnTxt;
    public Text quitBtnTxt;

    [Header("Scores")]
    public Text minionsScore;
    public Text minionsScoreDesc;
    public Image minionsScoreBorder;

    public Text bossesScore;
    public Text bossesScoreDesc;
    public Image bossesScoreBorder;

    public Text passiveScore;
    public Text passiveScoreDesc;
    public Image passiveScoreBorder;

    public Text activeScore;
    public Text activeScoreDesc;
    public Image activeScoreBorder;

    public Text bonusScore;
    public Text bonusScoreDesc;
    public Image bonusScoreBorder;

    public Text totalScore;
    public Text totalScoreDesc;
    public Image totalScoreBorder;

    [Header("Buttons")]
    public Button restartBtn;
    public Button quitBtn;

    [Header("ScoreStatus")]
    public GameObject scoreStatus;
    public GameObject scoreError;

    /// <summary>
    /// Total captured when SetScoreTexts runs; it is the target the total text counts up to in
    /// FadeInTotalScoreComplete.
    /// </summary>
    private int scoreToSubmit = 0;
    private bool haveRegisteredListener = false;
    /// <summary>
    /// Most recent non-null selection seen by Update, restored whenever the event system ends up
    /// with nothing selected.
    /// </summary>
    private GameObject lastSelected;

    void Awake()
    {
        // Init only forwards to the base controller setup, and it runs before any UI is touched
        // here.
        Init();

        // Every label, description and border starts fully transparent with its rgb kept, so the
        // FadeIn handlers only need to raise alpha.
        minionsScore.color = new Color(minionsScore.color.r, minionsScore.color.g, minionsScore.color.b, 0);
        minionsScoreDesc.color = new Color(minionsScoreDesc.color.r, minionsScoreDesc.color.g, minionsScoreDesc.color.b, 0);
        minionsScoreBorder.color = new Color(minionsScoreBorder.color.r, minionsScoreBorder.color.g, minionsScoreBorder.color.b, 0);

        bossesScore.color = new Color(bossesScore.color.r, bossesScore.color.g, bossesScore.color.b, 0);
        bossesScoreDesc.color = new Color(bossesScoreDesc.color.r, bossesScoreDesc.color.g, bossesScoreDesc.color.b, 0);
        bossesScoreBorder.color = new Color(minionsScoreBorder.color.r, minionsScoreBorder.color.g, minionsScoreBorder.color.b, 0);

        passiveScore.color = new Color(passiveScore.color.r, passiveScore.color.g, passiveScore.color.b, 0);
        passiveScoreDesc.color = new Color(passiveScoreDesc.color.r, passiveScoreDesc.color.g, passiveScoreDesc.color.b, 0);
        passiveScoreBorder.color = new Color(passiveScoreBorder.color.r, passiveScoreBorder.color.g, passiveScoreBorder.color.b, 0);

        activeScore.color = new Color(activeScore.color.r, activeScore.color.g, activeScore.color.b, 0);
        activeScoreDesc.color = new Color(activeScoreDesc.color.r, activeScoreDesc.color.g, activeScoreDesc.color.b, 0);
        activeScoreBorder.color = new Color(activeScoreBorder.color.r, activeScoreBorder.color.g, activeScoreBorder.color.b, 0);

        bonusScore.color = new Color(bonusScore.color.r, bonusScore.color.g, bonusScore.color.b, 0);
        bonusScoreDesc.color = new Color(bonusScoreDesc.color.r, bonusScoreDesc.color.g, bonusScoreDesc.color.b, 0);
        bonusScoreBorder.color = new Color(bonusScoreBorder.color.r, bonusScoreBorder.color.g, bonusScoreBorder.color.b, 0);

        totalScore.color = new Color(totalScore.color.r, totalScore.color.g, totalScore.color.b, 0);
        totalScoreDesc.color = new Color(totalScoreDesc.color.r, totalScoreDesc.color.g, totalScoreDesc.color.b, 0);
        totalScoreBorder.color = new Color(totalScoreBorder.color.r, totalScoreBorder.color.g, totalScoreBorder.color.b, 0);

        // Each row shows count and per-item points, e.g. 12 minions killed gives "12 x 100"; the
        // total stays "0" until the count-up tween replaces it.
        minionsScore.text = GameController.Instance.MinionsKilled + " x " + 100;
        bossesScore.text = GameController.Instance.BossesKilled + " x " + 10000;
        passiveScore.text = GameController.Instance.PassiveCollected + " x " + 500;
        activeScore.text = GameController.Instance.ActiveCollected + " x " + 1000;
        bonusScore.text = GameController.Instance.LongestCombo + " x " + 50;
        totalScore.text = "0";
    }

    public override void Init ()
    {
        base.Init();
    }

    /// <summary>
    /// Daily runs go to the online service, with the status indicator shown until ScoreSubmitted
    /// runs and the score also kept as the last round. Any other mode stores the score locally with
    /// no callback, so the status objects stay untouched.
    /// </summary>
    private void SubmitScore() {
        if (ApplicationModel.CurrentGameMode == GameMode.DailyRun) {
            scoreStatus.SetActive(true);
            ApplicationModel.HighScore.LastRound = GameController.Instance.GetTotalScore();
            HighScoreService.Instance.AddScore(ApplicationModel.UserInfo.UserID, GameController.Instance.GetTotalScore(), ScoreSubmitted);
        } else {
            HighScoreService.Instance.AddLocalScore(GameController.Instance.GetTotalScore());
        }
    }

    /// <summary>
    /// Resends the online submission whatever the mode, with the status shown and the error hidden;
    /// ScoreSubmitted resolves it the same way as the first attempt.
    /// </summary>
    public void ScoreRetrySend() {
        scoreStatus.SetActive(true);
        scoreError.SetActive(false);
        HighScoreService.Instance.AddScore(ApplicationModel.UserInfo.UserID, GameController.Instance.GetTotalScore(), ScoreSubmitted);
    }

    /// <summary>
    /// Callback for online submission: always hides the status, and shows the error only on
    /// failure, leaving ScoreRetrySend to try again.
    /// </summary>
    public void ScoreSubmitted(bool success) {
        scoreStatus.SetActive(false);

        if (!success) {
            scoreError.SetActive(true);
        }
    }

    public override void InitStaticI18N ()
    {

    }

    /// <summary>
    /// Loads the scene at build index 0 asynchronously.
    /// </summary>
    public void GoHome()
    {
        Application.LoadLevelAsync(0);
    }

    /// <summary>
    /// Reloads the active scene by its build index.
    /// </summary>
    public void TryAgain()
    {
        Application.LoadLevel(Application.loadedLevel);
    }

    /// <summary>
    /// Must run after Awake, which resets alphas and the total text. iTween calls each onupdate
    /// name by SendMessage on this object, so every string must match a method below. Rows start
    /// 0.2 s apart and each fades over 0.2 s: minions at 0, bosses 0.2, passive 0.4, active 0.6,
    /// bonus 0.8 and total 1.0, finishing at 1.2 s. Borders tween from 0.39 rather than 0, so they
    /// appear part-lit when their tween starts.
    /// </summary>
    public void SetScoreTexts()
    {
        scoreToSubmit = GameController.Instance.GetTotalScore();
        SubmitScore();

        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "onupdate", "FadeInMinionScore", "delay", 0.0f, "time", 0.2f));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.39f, "to", 1.0f, "onupdate", "FadeInMinionScoreBorder", "delay", 0.0f, "time", 0.2f));

        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "onupdate", "FadeInBossesScore", "delay", 0.2f, "time", 0.2f));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.39f, "to", 1.0f, "onupdate", "FadeInBossesScoreBorder", "delay", 0.2f, "time", 0.2f));

        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "onupdate", "FadeInPassiveScore", "delay", 0.4f, "time", 0.2f));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.39f, "to", 1.0f, "onupdate", "FadeInPassiveScoreBorder", "delay", 0.4f, "time", 0.2f));
        
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "onupdate", "FadeInActiveScore", "delay", 0.6f, "time", 0.2f));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.39f, "to", 1.0f, "onupdate", "FadeInActiveScoreBorder", "delay", 0.6f, "time", 0.2f));
        
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "onupdate", "FadeInBonusScore", "delay", 0.8f, "time", 0.2f));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.39f, "to", 1.0f, "onupdate", "FadeInBonusScoreBorder", "delay", 0.8f, "time", 0.2f));
        
        // Only the total's text fade has oncomplete, so the count-up begins once the last row is
        // fully visible.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "onupdate", "FadeInTotalScore", "delay", 1.0f, "time", 0.2f, "oncomplete", "FadeInTotalScoreComplete"));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.39f, "to", 1.0f, "onupdate", "FadeInTotalScoreBorder", "delay", 1.0f, "time", 0.2f));
    }

    /// <summary>
    /// Each FadeIn handler receives the current tween value and writes it as alpha, keeping rgb.
    /// Text handlers fade number and description together, and border handlers fade the frame
    /// alone.
    /// </summary>
    public void FadeInMinionScore(float value)
    {
        minionsScore.color = new Color(minionsScore.color.r, minionsScore.color.g, minionsScore.color.b, value);
        minionsScoreDesc.color = new Color(minionsScoreDesc.color.r, minionsScoreDesc.color.g, minionsScoreDesc.color.b, value);
    }

    public void FadeInMinionScoreBorder(float value)
    {
        minionsScoreBorder.color = new Color(minionsScoreBorder.color.r, minionsScoreBorder.color.g, minionsScoreBorder.color.b, value);
    }

    public void FadeInBossesScore(float value)
    {
        bossesScore.color = new Color(bossesScore.color.r, bossesScore.color.g, bossesScore.color.b, value);
        bossesScoreDesc.color = new Color(bossesScoreDesc.color.r, bossesScoreDesc.color.g, bossesScoreDesc.color.b, value);
    }

    public void FadeInBossesScoreBorder(float value)
    {
        bossesScoreBorder.color = new Color(bossesScoreBorder.color.r, bossesScoreBorder.color.g, bossesScoreBorder.color.b, value);
    }

    public void FadeInPassiveScore(float value)
    {
        passiveScore.color = new Color(passiveScore.color.r, passiveScore.color.g, passiveScore.color.b, value);
        passiveScoreDesc.color = new Color(passiveScoreDesc.color.r, passiveScoreDesc.color.g, passiveScoreDesc.color.b, value);
    }

    public void FadeInPassiveScoreBorder(float value)
    {
        passiveScoreBorder.color = new Color(passiveScoreBorder.color.r, passiveScoreBorder.color.g, passiveScoreBorder.color.b, value);
    }

    public void FadeInActiveScore(float value)
    {
        activeScore.color = new Color(activeScore.color.r, activeScore.color.g, activeScore.color.b, value);
        activeScoreDesc.color = new Color(activeScoreDesc.color.r, activeScoreDesc.color.g, activeScoreDesc.color.b, value);
    }

    public void FadeInActiveScoreBorder(float value)
    {
        activeScoreBorder.color = new Color(activeScoreBorder.color.r, activeScoreBorder.color.g, activeScoreBorder.color.b, value);
    }

    public void FadeInBonusScore(float value)
    {
        bonusScore.color = new Color(bonusScore.color.r, bonusScore.color.g, bonusScore.color.b, value);
        bonusScoreDesc.color = new Color(bonusScoreDesc.color.r, bonusScoreDesc.color.g, bonusScoreDesc.color.b, value);
    }

    public void FadeInBonusScoreBorder(float value)
    {
        bonusScoreBorder.color = new Color(bonusScoreBorder.color.r, bonusScoreBorder.color.g, bonusScoreBorder.color.b, value);
    }

    public void FadeInTotalScore(float value)
    {
        totalScore.color = new Color(totalScore.color.r, totalScore.color.g, totalScore.color.b, value);
        totalScoreDesc.color = new Color(totalScoreDesc.color.r, totalScoreDesc.color.g, totalScoreDesc.color.b, value);
    }

    public void FadeInTotalScoreBorder(float value)
    {
        totalScoreBorder.color = new Color(totalScoreBorder.color.r, totalScoreBorder.color.g, totalScoreBorder.color.b, value);
    }

    /// <summary>
    /// Counts the total text from 0 up to scoreToSubmit over 0.4 s through UpdateTotalScore.
    /// </summary>
    public void FadeInTotalScoreComplete()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", scoreToSubmit, "time", 0.4f, "onupdate", "UpdateTotalScore"));
    }

    public void UpdateTotalScore(int value)
    {
        totalScore.text = value.ToString() + string.Empty;
    }

    /// <summary>
    /// Restores lastSelected whenever the event system has no selection, for example after a click
    /// on empty space, so a control stays selected for key navigation.
    /// </summary>
    public void Update()
    {
        if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null)
        {
            if (lastSelected != null)
            {
                // Assumes the saved object still carries a Selectable component.
                lastSelected.GetComponent<Selectable>().Select();
            }
        }
        else
        {
            lastSelected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        }
    }
}
