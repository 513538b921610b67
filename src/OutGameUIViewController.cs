/*
 * Shows the intro and end panels and handles their gaze buttons. Start subscribes to GameManager
 * state changes and the button events, and finds the scene's FullScreenUIViewController. INTRO and
 * end states each start a delayed coroutine that fills in text and animates a panel open. The
 * start button hides the intro panel and starts the game. The other buttons reuse the shared
 * full-screen mask to fade to black before loading a scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;

public class OutGameUIViewController : MonoBehaviour
{
    private GameManager gameMgr;

    public GazeButton startRaceBtn;
    public GazeButton restartBtn;
    public GazeButton changeLevelBtn;
    public GazeButton backToReality;
    public Text statusText;
    public Text scoreText;

    public Text openingLevelNameTx, openingYourBestTimeLabelTx, openingBestTimeDisplayTx;

    public RectTransform endUICanvas;
    public RectTransform introUICanvas;

    private FullScreenUIViewController fullScreenViewCtrl;

    /// <summary>
    /// Runs as a coroutine: subscriptions happen in the first frame, and both canvases are hidden
    /// only after 0.2 s.
    /// </summary>
    IEnumerator Start()
    {
        gameMgr = GameManager.Instance;
        gameMgr.GameStateChanged += GameMgr_GameStateChanged;

        restartBtn.OnClick += RestartBtn_OnClick;
        changeLevelBtn.OnClick += ChangeLevelBtn_OnClick;
        backToReality.OnClick += BackToReality_OnClick;
        startRaceBtn.OnClick += StartRaceBtn_OnClick;

        fullScreenViewCtrl = FindObjectOfType<FullScreenUIViewController>();

        yield return new WaitForSeconds(0.2f);

        endUICanvas.gameObject.SetActive(false);
        introUICanvas.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unsubscribes from every event that Start subscribed to.
    /// </summary>
    protected void OnDestroy()
    {
        gameMgr.GameStateChanged -= GameMgr_GameStateChanged;

        restartBtn.OnClick -= RestartBtn_OnClick;
        changeLevelBtn.OnClick -= ChangeLevelBtn_OnClick;
        backToReality.OnClick -= BackToReality_OnClick;
        startRaceBtn.OnClick -= StartRaceBtn_OnClick;

        gameMgr = null;
    }

    void GameMgr_GameStateChanged(GameState state)
    {
        if (state == GameState.BACK_TO_PITSTOP || state == GameState.GAME_OVER)
        {
            StartCoroutine(EnableEndUI());
        }
        else if (state == GameState.INTRO)
        {
            StartCoroutine(EnableOpeningUI());
        }
    }

    IEnumerator EnableOpeningUI()
    {
        // Both this and the mask's INTRO fade are triggered by the same state change, so the panel
        // appears while the mask is still fading (2 s delay plus 3 s).
        yield return new WaitForSeconds(3.5f);

        openingLevelNameTx.text = gameMgr.LevelManager.levelName.ToUpper();

        // The best time is stored as integer milliseconds, and a missing key reads as 0. For
        // example, 83450 becomes 83.45 s and is shown as "01:23:45".
        var currentTime = PlayerPrefs.GetInt("scoreL" + gameMgr.LevelManager.LevelId);
        var convertedTime = (float)currentTime / 1000;

        // Zero is treated as "no recorded time", so placeholder dashes are shown.
        if (currentTime != 0)
        {
            TimeSpan t = TimeSpan.FromSeconds(convertedTime);
            openingBestTimeDisplayTx.text = t.ToString(@"mm\:ss\:ff");
        }
        else
        {
            openingBestTimeDisplayTx.text = "-- : -- : --";
        }
        

        introUICanvas.gameObject.SetActive(true);

        CanvasGroup introCanvasGrp = introUICanvas.GetComponent<CanvasGroup>();
        introCanvasGrp.alpha = 0f;
        // Gaze buttons become usable only once the 1 s alpha fade has finished.
        introCanvasGrp.DOFade(1f, 1f).OnComplete(() =>
        {
                 // Activate gaze button interactivity
                 Camera.main.GetComponent<GazeController>().Activated = true;
        });

        // Collapsing X to 0 and scaling back with OutBack makes the panel unfold horizontally with
        // a slight overshoot, alongside the alpha fade.
        introUICanvas.localScale = new Vector3(0f, 1f, 1f);
        SoundPoolManager.GetInstance().PlaySound2D("openPanel");
        introUICanvas.DOScaleX(1f, 0.25f).SetEase(Ease.OutBack);
    }

    IEnumerator EnableEndUI()
    {
        yield return new WaitForSeconds(2f);

        Camera.main.GetComponent<GazeController>().Activated = true;

        // A non-empty GameOverMessage marks a run without a valid time: the message becomes the
        // status and the score shows the no-valid-time label. Otherwise the achieved-goal label
        // and the elapsed time are shown.
        if (gameMgr.GameOverMessage != null && gameMgr.GameOverMessage != string.Empty)
        {
            statusText.text = gameMgr.GameOverMessage.ToUpper();
            scoreText.text = DradaFen.LabelManager.GetLabel("game_end_novalidtime").ToUpper();
        }
        else
        {
            statusText.text = DradaFen.LabelManager.GetLabel("game_end_gameover_achievedgoal").ToUpper();

            // Elapsed time is in seconds; for example, 75.3 is formatted as "01:15:30".
            TimeSpan t = TimeSpan.FromSeconds(gameMgr.ElaspedTime);
            scoreText.text = t.ToString(@"mm\:ss\:ff");

        }

        endUICanvas.gameObject.SetActive(true);
        CanvasGroup endUICanvasGrp = endUICanvas.GetComponent<CanvasGroup>();
        endUICanvasGrp.alpha = 0f;
        SoundPoolManager.GetInstance().PlaySound2D("openPanel");
        endUICanvas.localScale = new Vector3(0f, 1f, 1f);
        endUICanvas.DOScaleX(1f, 0.25f).SetEase(Ease.OutBack);
        endUICanvasGrp.DOFade(1f, 1f).OnComplete(() =>
        {
        });
    }

    void StartRaceBtn_OnClick()
    {
        // Gaze input is turned off before the panel is hidden and the game started.
        Camera.main.GetComponent<GazeController>().Activated = false;

        introUICanvas.gameObject.SetActive(false);

        gameMgr.StartGame();
    }

    void RestartBtn_OnClick()
    {
        // The mask is activated and reset to transparent, then faded to opaque in 0.5 s. The scene
        // loads only when the fade completes, so the switch happens behind a black screen.
        var fullScreenMask = fullScreenViewCtrl.mask;
        fullScreenMask.gameObject.SetActive(true);

        fullScreenMask.SetAlpha(0f);
        fullScreenMask.DOFade(1f, 0.5f).OnComplete(() =>
        {
            // Reloads the current scene by name, which restarts the level.
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        });

    }

    void ChangeLevelBtn_OnClick()
    {


        var fullScreenMask = fullScreenViewCtrl.mask;
        fullScreenMask.gameObject.SetActive(true);

        fullScreenMask.SetAlpha(0f);
        fullScreenMask.DOFade(1f, 0.5f).OnComplete(() =>
        {
                SceneManager.LoadScene("VRLevelSelector");
        });
    }

    void BackToReality_OnClick()
    {
        var fullScreenMask = fullScreenViewCtrl.mask;
        fullScreenMask.gameObject.SetActive(true);

        fullScreenMask.SetAlpha(0f);
        fullScreenMask.DOFade(1f, 0.5f).OnComplete(() =>
        {
            SceneManager.LoadScene("MainMenu");
        });
    }

}
