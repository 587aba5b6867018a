/*
 * Keeps the gameplay counters for score, kills, rehitts, combo and live notifications, mirrors
 * them to HUD texts, and runs the pause, game over, restart and quit transitions. Hitt events
 * reach it through OnHittSpawn, OnHittDie and OnRehitt, which raise the counters. Update counts
 * the displayed follower label up toward Score in random steps and pays the combo bonus once the
 * combo window lapses. After isGameOver is set, the Score, KillCount, Combo and RehittCount
 * setters ignore writes. GameOver fades out, fills the final and high score labels, and then fades
 * back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class GameController : MonoBehaviour
{
    public int scorePerHitt = 10;
    public int scorePerRehitt = 4;
    /// <summary>
    /// Multiplier on scorePerHitt, read at the hitt's age in seconds since its SpawnTime.
    /// </summary>
    public AnimationCurve scorePerHittByLifetime;
    public float timeBetweenComboHitts = 1f;

    public GameObject notificationContainer;
    public Text notifications;

    [Header("HUD")]
    public Text killsLabel;
    public Text rehittLabel;
    public Text scoreLabel;
    public Animator comboAnimator;
    public Text comboLabel;

    [Header("Final Score")]
    public Text finalKillsLabel;
    public Text finalRehittLabel;
    public Text finalSoreLabel;

    [Header("Final Score")]
    public Text highScoreKillsLabel;
    public Text highScoreRehittLabel;
    public Text highScoreFollowersLabel;

    public Canvas staticCanvas;
    public GameObject dynamicCanvasElements;
    public GameObject gameOver;
    public GameObject pauseMenu;
    bool isGameOver = false;
    public Camera gameOverCamera;
    public UnityEvent onGameOver;

    int _notificationCount;
    /// <summary>
    /// Counts hitts spawned but not yet dead; the container is shown while the count is positive
    /// and hidden at zero or below.
    /// </summary>
    public int NotificationCount
    {
        get { return _notificationCount; }
        set
        {
            _notificationCount = value;
            notifications.text = _notificationCount.ToString();
            if (value > 0 && !notificationContainer.activeSelf)
            {
                notificationContainer.SetActive(true);
            }
            else if (value <= 0)
            {
                notificationContainer.SetActive(false);
            }
        }
    }

    int _kills;
    public int KillCount { get { return _kills; }
        set {
            if (isGameOver) return;
            _kills = value;
            killsLabel.text = _kills.ToString();
        }
    }

    /// <summary>
    /// Time.time of the last death that joined the combo; deaths that do not join leave it
    /// unchanged.
    /// </summary>
    float lastKillAt;
    /// <summary>
    /// Base score of each kill in the current combo, paid again as a bonus when the combo ends.
    /// </summary>
    List<int> comboScores;

    int _combo;
    /// <summary>
    /// Rising from below 2 to 2 or more shows the combo badge, 0 hides it, and a later rise above 2
    /// triggers a wobble; the sound plays for any value above 1.
    /// </summary>
    public int Combo {
        get { return _combo; }
        set {
            if (isGameOver) return;
            if (_combo < 2 && value >= 2)
            {
                comboAnimator.gameObject.SetActive(true);
            }
            else if (value == 0)
            {
                comboAnimator.gameObject.SetActive(false);
            }
            else if (value > 2)
            {
                comboAnimator.SetTrigger("Wobble");
            }

            if (value > 1)
            {
                comboAnimator.GetComponent<AudioSource>().Play();
            }

            _combo = value;
            comboLabel.text = value + "x Hitt Combo";
        }
    }

    int _score;

    /// <summary>
    /// The setter does not touch scoreLabel; Update moves the label toward this value through
    /// currentFollowers.
    /// </summary>
    public int Score
    {
        get
        {
            return _score;
        }
        set
        {
            if (isGameOver) return;
            _score = value;
        }
    }

    int _rehitts;
    public int RehittCount
    {
        get { return _rehitts; }
        set
        {
            if (isGameOver) return;
            _rehitts = value;
            rehittLabel.text = _rehitts.ToString();
        }
    }

    /// <summary>
    /// The counters are reset through their setters so every label and panel starts in its zero
    /// state. Time.timeScale is global and survives scene loads, so it is set back to 1 here.
    /// </summary>
    private void Awake()
    {
        NotificationCount = 0;
        Score = 0;
        KillCount = 0;
        RehittCount = 0;
        Combo = 0;
        scoreLabel.text = "0";
        gameOver.SetActive(false);
        pauseMenu.SetActive(false);
        vp_Utility.LockCursor = true;
        Time.timeScale = 1;

        fadeController = GameObject.FindObjectOfType<FadeController>();
        safeSpaceController = GameObject.FindObjectOfType<SafeSpaceController>();
        tutorialController = GameObject.FindObjectOfType<TutorialController>();

        comboScores = new List<int>();

        // analytics
        UnityEngine.Analytics.Experimental.AnalyticsEvent.LevelStart("Gameplay");
    }

    private FadeController fadeController;
    private SafeSpaceController safeSpaceController;
    private TutorialController tutorialController;

    /// <summary>
    /// t holds the seconds since the last follower step; the next delay is Random.value squared, in
    /// [0,1), which favours short waits.
    /// </summary>
    float t = 0;
    float nextFollowerAtTime = 0;

    void Update()
    {
        if (currentFollowers < _score && t > nextFollowerAtTime)
        {
            // Each step closes a quarter of the gap, with a minimum of 1. With a score of 100 and
            // 20 shown, the label jumps to 40; with a gap of 3, floor(0.75) is 0, so it adds 1.
            int incrementAmount = Mathf.Max(1, Mathf.FloorToInt((_score - currentFollowers) * 0.25f));
            currentFollowers += incrementAmount;
            scoreLabel.text = currentFollowers.ToString();
            nextFollowerAtTime = Random.value;
            nextFollowerAtTime *= nextFollowerAtTime;
            t = 0;
        }
        else
        {
            t += Time.deltaTime;
        }

        // The combo closes when no joining kill has occurred within timeBetweenComboHitts. Each
        // stored score is added again times (Combo-1); three kills of 10 give 30×2 = 60 extra.
        if (
            Combo > 0 &&
            lastKillAt < Time.time - timeBetweenComboHitts
        ) {
            if (Combo > 1)
            {
                foreach(int score in comboScores)
                {
                    Score += score * (Combo - 1);
                }
            }
            comboScores.Clear();
            Combo = 0;
        }

        // Escape toggles pause both ways, but not after game over or while the tutorial object is
        // active.
        if (!isGameOver && Input.GetKeyDown(KeyCode.Escape) && !tutorialController.gameObject.activeSelf)
        {
            Pause();
        }
    }

    bool isPaused = false;
    void LateUpdate()
    {
        // A click relocks the cursor if something unlocked it during play, though not while paused
        // or after game over.
        if (!isPaused && !isGameOver && Input.GetMouseButtonDown(0) && Cursor.lockState != CursorLockMode.Locked)
        {
            vp_Utility.LockCursor = true;
        }
    }

    /// <summary>
    /// Toggles the pause state. A timeScale of 0 stops physics and scaled time, and the background
    /// music stops and resumes with the pause.
    /// </summary>
    public void Pause()
    {
        isPaused = !isPaused;
        if (isPaused)
        {
            vp_Utility.LockCursor = false;
            GetComponent<AudioSource>().Stop();
        } else
        {
            vp_Utility.LockCursor = true;
            GetComponent<AudioSource>().Play();
        }
        pauseMenu.SetActive(isPaused);
        if (isPaused) pauseMenu.GetComponent<Animator>().SetTrigger("Show");
        Time.timeScale = isPaused ? 0 : 1;
    }

    /// <summary>
    /// isGameOver is set first so that kills during the fade no longer change the results, and
    /// timeScale returns to 1 in case the game was paused.
    /// </summary>
    public void GameOver()
    {
        isGameOver = true;
        pauseMenu.SetActive(false);
        Time.timeScale = 1;
        StartCoroutine(FadeOutGameOver());
    }

    /// <summary>
    /// Each stored best is compared and saved on its own, so the three high scores can come from
    /// different runs. PlayerPrefs.GetInt returns 0 for a missing key, so the first game always
    /// sets them.
    /// </summary>
    void FinishGame()
    {
        vp_Utility.LockCursor = false;
        finalKillsLabel.text = KillCount.ToString();
        finalRehittLabel.text = RehittCount.ToString();
        finalSoreLabel.text = Score.ToString();

        int highscoreHitts = PlayerPrefs.GetInt("highscoreHitts");
        int highscoreRehitts = PlayerPrefs.GetInt("highscoreRehitts");
        int highscoreFollowers = PlayerPrefs.GetInt("highscoreFollowers");
        if (KillCount > highscoreHitts)
        {
            highscoreHitts = KillCount;
            PlayerPrefs.SetInt("highscoreHitts", highscoreHitts);
        }
        if (RehittCount > highscoreRehitts)
        {
            highscoreRehitts = RehittCount;
            PlayerPrefs.SetInt("highscoreRehitts", highscoreRehitts);
        }
        if (Score > highscoreFollowers)
        {
            highscoreFollowers = Score;
            PlayerPrefs.SetInt("highscoreFollowers", highscoreFollowers);
        }
        highScoreKillsLabel.text = highscoreHitts.ToString();
        highScoreRehittLabel.text = highscoreRehitts.ToString();
        highScoreFollowersLabel.text = highscoreFollowers.ToString();

        staticCanvas.enabled = false;
        dynamicCanvasElements.SetActive(false);
        gameOver.SetActive(true);

        // The player is disabled and the separate game over camera takes over the view.
        FindObjectOfType<Player>().gameObject.SetActive(false);
        GetComponent<AudioSource>().Stop();
        gameOverCamera.gameObject.SetActive(true);

        var gameplayScores = new Dictionary<string, object>();
        gameplayScores["time"] = Time.timeSinceLevelLoad;
        gameplayScores["hitts"] = KillCount;
        gameplayScores["re-hitts"] = RehittCount;
        gameplayScores["followers"] = Score;
        UnityEngine.Analytics.Experimental.AnalyticsEvent.LevelComplete("Gameplay", gameplayScores);
        onGameOver.Invoke();
    }

    /// <summary>
    /// Setting isGameOver stops the counters and blocks the Escape and click handlers during the
    /// fade, before the active scene reloads by build index.
    /// </summary>
    public void Restart()
    {
        isGameOver = true;
        pauseMenu.SetActive(false);
        Time.timeScale = 1;
        vp_Utility.LockCursor = true;
        StartCoroutine(FadeOutAndRestart());
    }

    IEnumerator FadeOutAndRestart()
    {
        yield return fadeController.FadeOut();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    IEnumerator FadeOutGameOver()
    {
        yield return fadeController.FadeOut();
        FinishGame();
        yield return fadeController.FadeIn();
    }

    public void Quit()
    {
        HitterData data = FindObjectOfType<HitterData>();
        // Any HitterData object is destroyed before the Start scene loads.
        if (data) Destroy(data.gameObject);

        StartCoroutine(FadeOutLogOut());
    }

    IEnumerator FadeOutLogOut()
    {
        yield return fadeController.FadeOut();
        SceneManager.LoadScene("Start");
    }

    int currentFollowers;

    public void OnHittSpawn()
    {
        NotificationCount++;
    }

    public void OnRehitt()
    {
        Score += scorePerRehitt;
        RehittCount++;
    }

    /// <summary>
    /// The base score comes from the lifetime curve: with scorePerHitt 10 and a curve value of 0.5
    /// at the hitt's age, it rounds to 5. Each kill also widens the safe space radius by 0.075.
    /// </summary>
    public void OnHittDie(Hitt hitt)
    {
        KillCount++;
        NotificationCount--;
        int hittScore = Mathf.RoundToInt(scorePerHitt * scorePerHittByLifetime.Evaluate(Time.time - hitt.SpawnTime));
        Score += hittScore;

        safeSpaceController.Radius += 0.075f;

        // A kill joins the combo when no combo is running or when it falls within the window of
        // the last joining kill.
        if (Combo == 0 || lastKillAt >= Time.time - timeBetweenComboHitts)
        {
            comboScores.Add(hittScore);
            Combo++;
            lastKillAt = Time.time;
        }
    }
}
