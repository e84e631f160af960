/*
 * Runs one level: each frame it counts the distinct planets orbiting any black hole, completes the
 * level when that count reaches targetOrbitingPlanets, and refreshes the score display. Reaching
 * the target and skipping both go through CompleteLevel, which sets levelComplete and so keeps the
 * orbit-completion block, the best-score save and the checkpoint update from repeating. The Next
 * button starts GoToLevel, which speeds up time and music while fading in a flash. It then hands
 * off to a coroutine that waits until the ConvertUser overlay is not showing before loading the
 * level and possibly showing an ad. Progress lives in PlayerPrefs under "Checkpoint" and per-level
 * "ScoreBestLevel" keys, which other scripts read to gate buttons and level access.
 */
using ChartboostSDK;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ConvertUser;

public class LevelManager : MonoBehaviour {

  public GameObject nextLevelButton;
  public GameObject skipLevelButton;
  public GameObject screenshotButton;

  public GameObject hud;
  public GameObject levelHud;

  public int targetOrbitingPlanets = 10;
  public int targetOrbitsPerPlanet = 1;
  public float nextLevelAnimationDuration = 3.0f;
  public float maxTimeScale = 10.0f;
  public float maxPitch = 3.0f;
  public float labelFadeDelay = 5.0f;
  public float labelFadeDuration = 2.0f;
  public float counterFadeDuration = 0.5f;

  public Image screenFlash;
  public Text orbitCounter;
  public Text orbitLabel;
  public Text notification;

  public GameObject loveButton;
  public GameObject moreButton;

  public Text scorePlanetsLabel;
  public Text scoreBestLabel;
  public Text scorePlanets;
  public Text scoreBest;

  public Launcher launcher;

  /// <summary>
  /// True once the level is finished, either by reaching the orbit target or by skipping. It is
  /// never cleared here, so the completion block in UpdateOrbits cannot run a second time.
  /// </summary>
  public bool levelComplete {
    get;
    protected set;
  }

  /// <summary>
  /// Set only by the skip button; UpdateScore then shows a dash instead of the launch count.
  /// </summary>
  public bool levelSkipped {
    get;
    protected set;
  }

  public string helpText;

  public void SetButtonsVisibility(bool visible) {
    hud.SetActive(visible);
    levelHud.SetActive(visible);
    loveButton.SetActive(visible);
  }

  public void OnNextButtonClick() {
    GoogleAnalyticsV4.instance.LogEvent(
      "Level", "NumLaunched_Next",        AssetManager.instance.loadedLevelName, launcher.numLaunched);
    // Wraps to level 0 after the last level: with levelCount 5 and level 4 loaded, 4 + 1 is not
    // below 5, so nextLevel is 0.
    int nextLevel = (AssetManager.instance.levelCount > (AssetManager.instance.loadedLevel + 1)) ? AssetManager.instance.loadedLevel + 1 : 0;
    StartCoroutine(GoToLevel(nextLevel));
    // Hides the same three objects as SetButtonsVisibility(false) while the transition animation
    // runs.
    hud.SetActive(false);
    levelHud.SetActive(false);
    loveButton.SetActive(false);
  }

  public void OnRestartButtonClick() {
    AssetManager.instance.LoadLevel(AssetManager.instance.loadedLevel);
  }

  /// <summary>
  /// Skipping finishes the level without the orbit check, so no best score or checkpoint is written
  /// for it.
  /// </summary>
  public void OnSkipButtonClick() {
    levelSkipped = true;
    CompleteLevel();
    ShowLevelSkipNotification();
  }

  /// <summary>
  /// Measures real time rather than scaled time because it raises Time.timeScale, which would
  /// otherwise speed up the animation itself. With the defaults, halfway through the 3 s duration
  /// timeScale is Lerp(1, 10, 0.5) = 5.5 and pitch is Lerp(1, 3, 0.5) = 2. Lerp clamps t, so the
  /// last frame past the duration still lands on the maximum values.
  /// </summary>
  IEnumerator GoToLevel(int level) {
    float startTime = Time.realtimeSinceStartup;
    float sinceTimePassed = 0.0f;

    while (sinceTimePassed < nextLevelAnimationDuration) {
      sinceTimePassed = Time.realtimeSinceStartup - startTime;
      Time.timeScale = Mathf.Lerp(1.0f, maxTimeScale, sinceTimePassed / nextLevelAnimationDuration);
      MusicManager.instance.audioSource.pitch = Mathf.Lerp(1.0f, maxPitch, sinceTimePassed / nextLevelAnimationDuration);

      Color color = screenFlash.color;
      color.a = Mathf.Lerp(0.0f, 1.0f, sinceTimePassed / nextLevelAnimationDuration);
      screenFlash.color = color;
      screenFlash.enabled = true;

      yield return null;
    }
    // Restores normal speed and pitch before the handoff; the flash stays enabled at full alpha,
    // since the final loop pass set it to 1.
    Time.timeScale = 1.0f;
    MusicManager.instance.audioSource.pitch = 1.0f;
    ConvertUserManager.instance.SetNumEvents(AssetManager.instance.loadedLevel);
    StartCoroutine(LoadLevelAfterConvertUserDone(level));
  }

  /// <summary>
  /// Three gates apply in order. The checkpoint must be at least MinCheckpointAds (default 3), a
  /// random roll must fall below AdProbability (default 0, so no ad unless that key is set), and a
  /// player who donated is skipped. Each outcome logs its own analytics event.
  /// </summary>
  void ShowAd() {
    int checkpoint = PlayerPrefs.GetInt("Checkpoint", 0);
    int minCheckpoint = PlayerPrefs.GetInt("MinCheckpointAds", 3);
    if (checkpoint >= minCheckpoint) {
      float probability = PlayerPrefs.GetFloat("AdProbability", 0.0f);
      if (UnityEngine.Random.value < probability) {

        if (ConvertUserManager.instance.Donated()) {
          Debug.Log("Skipping ad (donated). Level: " + AssetManager.instance.loadedLevel);
          GoogleAnalyticsV4.instance.LogEvent("Ads", "Skip_Donated", AssetManager.instance.loadedLevel.ToString(), 1);
        } else {
          Debug.Log("Showing ad. Level: " + AssetManager.instance.loadedLevel);
          GoogleAnalyticsV4.instance.LogEvent("Ads", "Show", AssetManager.instance.loadedLevel.ToString(), 1);
          Chartboost.showInterstitial(CBLocation.LevelComplete);
        }
      } else {
        Debug.Log("Skipping ad (random). Level: " + AssetManager.instance.loadedLevel);
        GoogleAnalyticsV4.instance.LogEvent("Ads", "Skip_Random", probability.ToString(), 1);
      }
    } else {
      Debug.Log("Skipping ad (min checkpoint). Level: " + AssetManager.instance.loadedLevel);
      GoogleAnalyticsV4.instance.LogEvent("Ads", "Skip_MinCheckpoint", minCheckpoint.ToString(), 1);
    }
  }

  /// <summary>
  /// Waits one frame and loads the level and calls ShowAd only if the ConvertUser overlay is not
  /// showing, then starts itself again, so the check repeats once per frame.
  /// </summary>
  IEnumerator LoadLevelAfterConvertUserDone(int level) {
    yield return null;
    if (!ConvertUserManager.instance.IsShowing()) {
      AssetManager.instance.LoadLevel(level);
      ShowAd();
    }
    StartCoroutine(LoadLevelAfterConvertUserDone(level));
  }

  /// <summary>
  /// levelComplete is set here, and UpdateOrbits, UpdateScore and the trajectory rule all read it.
  /// </summary>
  void CompleteLevel() {
    ModeManager.instance.collisions = false;
    orbitCounter.CrossFadeAlpha(0.0f, counterFadeDuration, false);
    orbitLabel.CrossFadeAlpha(0.0f, counterFadeDuration, false);
    ShowFinishLevelButtons();
    skipLevelButton.SetActive(false);
    levelComplete = true;
  }

  void UpdateOrbits() {
    List<Planet> planets = new List<Planet>();

    foreach (BlackHole blackHole in BlackHoleManager.instance.blackHoles) {
      blackHole.SetCounter(blackHole.OrbitingPlanets().Count);

      planets.AddRange(blackHole.OrbitingPlanets());
    }

    // Distinct keeps a planet that orbits more than one black hole from being counted twice.
    int totalOrbits = planets.Distinct().ToList().Count;
    int orbitsLeft = targetOrbitingPlanets - totalOrbits;

    // With a target of 10 and 12 planets in orbit, the counter shows 0 rather than -2.
    orbitsLeft = Mathf.Max(orbitsLeft, 0);

    orbitCounter.text = orbitsLeft.ToString();

    if (orbitsLeft == 0 && !levelComplete) {
      CompleteLevel();
      ShowLevelCompleteNotification();

      // Fewer launches is better. -1 marks a level never completed, so the first completion always
      // stores its count.
      int bestScore = PlayerPrefs.GetInt("ScoreBestLevel" + AssetManager.instance.loadedLevelName, -1);
      if (bestScore == -1 || launcher.numLaunched < bestScore) {
        PlayerPrefs.SetInt("ScoreBestLevel" + AssetManager.instance.loadedLevelName, launcher.numLaunched);
      }

      scorePlanetsLabel.enabled = false;
      scorePlanetsLabel.enabled = true;
      scoreBestLabel.enabled = false;
      scoreBestLabel.enabled = true;
      StartCoroutine(FadeScoreLabelsAfterDelay());

      // Checkpoint holds the highest completed level index, and Max keeps a replay of an earlier
      // level from lowering it.
      int checkpoint = PlayerPrefs.GetInt("Checkpoint", 0);
      PlayerPrefs.SetInt("Checkpoint", Mathf.Max(checkpoint, AssetManager.instance.loadedLevel));
      GoogleAnalyticsV4.instance.LogEvent("Level", "Completed", AssetManager.instance.loadedLevelName, 1);
      GoogleAnalyticsV4.instance.LogEvent("Level", "NumLaunched_Completed", AssetManager.instance.loadedLevelName, launcher.numLaunched);
    }

    // On level 1 the tutorial hint appears while trajectory mode is still on and the launcher
    // reports an unimpeded trajectory; the assignment below then turns trajectory off unless
    // another clause holds.
    if (AssetManager.instance.loadedLevel == 1 && !levelComplete && ModeManager.instance.trajectory && launcher.unimpededTrajectory) {
      string text = PlayerPrefs.GetString("TextTutorial2", "<color=#0BA0FE>Nice! The first orbit of a level shows its trajectory.</color>\nNow try and get the rest on your own!");
      StartCoroutine(ShowNotification(text, labelFadeDelay, labelFadeDuration));
    }

    // Recomputed every frame. Trajectory stays on until a launch gives an unimpeded trajectory,
    // and it is forced on whenever no planets exist. After completion it is on if
    // TrajectoriesAlwaysEnabled (default 1) is positive or the player donated.
    bool trajectoriesAlwaysEnabled = PlayerPrefs.GetInt("TrajectoriesAlwaysEnabled", 1) > 0;
    ModeManager.instance.trajectory = 
      (ModeManager.instance.trajectory && !launcher.unimpededTrajectory) ||
      PlanetManager.instance.planets.Count == 0 ||
      (levelComplete && (trajectoriesAlwaysEnabled || ConvertUserManager.instance.Donated()));
  }

  /// <summary>
  /// The launch count stops updating at completion, and a skipped level shows a dash. The best
  /// score appears only when positive, with a star when it is at most targetOrbitingPlanets; a best
  /// of 9 against a target of 10 gives "9 ★".
  /// </summary>
  void UpdateScore() {
    if (!levelComplete) {
      scorePlanets.text = launcher.numLaunched.ToString();
    }
    if (levelSkipped) {
      scorePlanets.text = "–";
    }

    int oldScore = PlayerPrefs.GetInt("ScoreBestLevel" + AssetManager.instance.loadedLevelName, -1);
    string newScoreString = "–";
    if (oldScore > 0) {
      newScoreString = oldScore.ToString();
      if (oldScore <= targetOrbitingPlanets) {
        newScoreString += " ★";
      }
    }
    scoreBest.text = newScoreString;
  }

  void ShowFinishLevelButtons() {
    nextLevelButton.SetActive(true);
    // The love button appears only for players who have not donated.
    if (!ConvertUserManager.instance.Donated()) {
      loveButton.SetActive(true);
    }
  }

  /// <summary>
  /// Shows the text at once and starts its fade after fadeDelay seconds of scaled time, so a raised
  /// Time.timeScale shortens the wait.
  /// </summary>
  IEnumerator ShowNotification(string text, float fadeDelay, float fadeDuration) {
    notification.enabled = false;
    notification.text = text;
    notification.enabled = true;
    yield return new WaitForSeconds(fadeDelay);
    notification.CrossFadeAlpha(0.0f, fadeDuration, false);
  }

  /// <summary>
  /// Copies this level's orbits-per-planet requirement onto every black hole in the scene.
  /// </summary>
  void InitBlackHoles() {
    foreach (BlackHole blackHole in BlackHoleManager.instance.blackHoles) {
      blackHole.targetOrbitsPerPlanet = targetOrbitsPerPlanet;
    }
  }

  /// <summary>
  /// On level 1 the tutorial text replaces the whole message, including any helpText. The
  /// PlayerPrefs keys let a stored string override each default text.
  /// </summary>
  void ShowLevelNotification() {
    string text = String.Format("<color=#0BA0FE>Level {0}</color>", AssetManager.instance.loadedLevel);
    if (helpText.Length > 0) {
      text = String.Format("{0}\n{1}", text, helpText);
    }
    if (AssetManager.instance.loadedLevel == 1) {
      text = PlayerPrefs.GetString("TextTutorial1", "<color=#0BA0FE>Welcome!</color>\nTouch anywhere and pull to slingshot planets.");
    }
    StartCoroutine(ShowNotification(text, labelFadeDelay, labelFadeDuration));
  }

  void ShowLevelCompleteNotification() {
    string text = PlayerPrefs.GetString("TextLevelComplete", "Free play activated.\n<color=#0BA0FE>Next level unlocked.</color>");
    if (AssetManager.instance.loadedLevel == 1) {
      // Level 1 uses its own tutorial text in place of the general completion message.
      text = PlayerPrefs.GetString("TextTutorial3", "<color=#0BA0FE>Well done! Free play on this level is now active.</color>\nThe next level is unlocked, ready when you are.");
    }
    StartCoroutine(ShowNotification(text, labelFadeDelay, labelFadeDuration));
  }

  void ShowLevelSkipNotification() {
    string text = "Free play activated.";
    StartCoroutine(ShowNotification(text, labelFadeDelay, labelFadeDuration));
  }

  IEnumerator FadeOrbitLabelAfterDelay() {
    yield return new WaitForSeconds(labelFadeDelay);
    orbitLabel.CrossFadeAlpha(0.0f, labelFadeDuration, false);
  }

  IEnumerator FadeScoreLabelsAfterDelay() {
    yield return new WaitForSeconds(labelFadeDelay);
    scorePlanetsLabel.CrossFadeAlpha(0.0f, labelFadeDuration, false);
    scoreBestLabel.CrossFadeAlpha(0.0f, labelFadeDuration, false);
  }

  /// <summary>
  /// The love and more buttons start hidden; ShowFinishLevelButtons reveals the love button later.
  /// </summary>
  void Awake() {
    loveButton.SetActive(false);
    moreButton.SetActive(false);
  }

  void Start() {
    InitBlackHoles();
    ShowLevelNotification();
    StartCoroutine(FadeOrbitLabelAfterDelay());
    StartCoroutine(FadeScoreLabelsAfterDelay());

    int checkpoint = PlayerPrefs.GetInt("Checkpoint", 0);
    // Skip is offered only on a level at or below the checkpoint, meaning one already completed
    // before.
    skipLevelButton.SetActive(checkpoint >= AssetManager.instance.loadedLevel);

    GoogleAnalyticsV4.instance.LogScreen(AssetManager.instance.loadedLevelName);
  }

  void Update() {
    UpdateOrbits();
    UpdateScore();
  }

  /// <summary>
  /// The instance is found by a scene search on first access, and the cached reference is reused
  /// after that.
  /// </summary>
  private static LevelManager _instance;
  public static LevelManager instance {
    get {
      if (_instance == null) {
        _instance = GameObject.FindObjectOfType<LevelManager>();
      }

      return _instance;
    }
  }
}
