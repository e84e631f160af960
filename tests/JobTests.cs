/*
 * Drives the game through text commands and checks the state and log that each job ends in. Play
 * points Console output at a new StringWriter, starts Player, sends each semicolon-separated
 * command to Player.Command and returns all that was printed, so sound, analytics, ad and music
 * lines can be asserted as text. Get and Flying look objects up in the live scene. Several tests
 * call Play again or keep sending commands, and each assertion sees the state after the last
 * command.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using Xunit;

// One test a job of ../shared/JOBS.md, then the rules they rest on. Each runs the player from a fresh engine.
public class JobTests {
  // A drag that puts a planet into orbit round level 1's black hole, and a full turn's wait.
  const string Orbit = "down 2 1;move 2 -1;up;wait 7";

  /// <summary>
  /// Replaced by each Play, so reading it after later Player.Command calls also catches their
  /// output. A test's local named output holds only what Play returned.
  /// </summary>
  static StringWriter output;

  static string Play(string commands, bool marketing = false) {
    output = new StringWriter();
    Console.SetOut(output);
    Player.Start(marketing);
    foreach (var line in commands.Split(';')) {
      Player.Command(line);
    }
    return output.ToString();
  }

  static T Get<T>(string name) {
    // First throws when no object has the name, and the earliest match wins among duplicates. A
    // missing component gives default.
    return Engine.objects.First(g => g.name == name).GetComponent<T>();
  }

  static Planet Flying() {
    // Single throws unless exactly one planet exists, which doubles as an assertion.
    return PlanetManager.instance.planets.Single();
  }

  [Fact]
  public void LaunchPinsGrowsAndThrowsAPlanet() {
    var output = Play("click Select1;down 2 1;move 2 -1;wait 2");
    var planet = Get<Planet>("Planet(Clone)");
    // Mid-drag, the planet stays at the press point (2, 1) and after two seconds has grown to a
    // scale between 0.15 and 0.2.
    Assert.Equal(new Vector3(2f, 1f, 0f), planet.transform.position);
    Assert.InRange(planet.transform.localScale.x, 0.15f, 0.2f);
    Assert.Contains((Color32)planet.spriteRenderer.color, Get<Launcher>("Launcher").colors.Select(c => (Color32)c));
    Assert.Equal(2, VectorLine.lines.Single(l => l.name == "SlingshotLine").drawnPoints.Count);
    Assert.Contains("Sound: CreatePlanet", output);
    Player.Command("up");
    // The throw (0, 2) equals the press point (2, 1) minus the release point (2, -1).
    Assert.Equal(new Vector2(0f, 2f), Flying().rigidbodyComponent.velocity);
    Assert.Equal(1, Get<Launcher>("Launcher").numLaunched);
  }

  [Fact]
  public void AimLocksWhenHeldStillAndPressOnABlackHoleMakesNoPlanet() {
    // After a one-second hold at (2, -1), a 0.1 nudge leaves the throw at (0, 2), while a 0.5 move
    // re-aims it to (2, 1) minus (2, -1.5), which is (0, 2.5).
    Play("click Select1;down 2 1;move 2 -1;wait 1;move 2 -1.1;up");
    Assert.Equal(new Vector2(0f, 2f), Flying().rigidbodyComponent.velocity);
    Play("click Select1;down 2 1;move 2 -1;wait 1;move 2 -1.5;up");
    Assert.Equal(new Vector2(0f, 2.5f), Flying().rigidbodyComponent.velocity);
    Play("click Select1;down 0 1;wait 0.1");
    Assert.DoesNotContain(Engine.objects, g => g.name == "Planet(Clone)");
  }

  [Fact]
  public void PreviewFadesAndMatchesTheFlightThenTurnsOff() {
    Play("click Select1;down 2 1;move 2 -1");
    var line = VectorLine.lines.Single(l => l.name == "TrajectoryLine");
    var points = line.drawnPoints.ToList();
    // While aiming, the preview holds over 100 points, and its first colour is more opaque than
    // its hundredth.
    Assert.True(points.Count > 100);
    Assert.True(line.colors[0].a > line.colors[99].a);
    Player.Command("up");
    Player.Command("wait 2");
    // Preview points are in screen space, so the planet's world position is converted first. After
    // two seconds of flight it must lie within 0.5 of some preview point.
    var position = Camera.main.WorldToScreenPoint(Flying().transform.position);
    Assert.True(points.Min(p => (p - (Vector2)position).magnitude) < 0.5f);
    Assert.False(ModeManager.instance.trajectory);
    Player.Command("down -3 -3");
    Assert.Empty(VectorLine.lines.Single(l => l.name == "TrajectoryLine").drawnPoints);
  }

  [Fact]
  public void OrbitIsCountedAfterAFullTurn() {
    // Three seconds into the flight the counter reads 0. At seven seconds it reads 1, with this
    // planet the only one orbiting.
    Play("set Checkpoint 1;click Select1;down 2 1;move 2 -1;up;wait 3");
    Assert.Equal("0", Get<TextMesh>("BlackHole1").text);
    Player.Command("wait 4");
    Assert.Equal("1", Get<TextMesh>("BlackHole1").text);
    Assert.Equal(Flying(), Get<BlackHole>("BlackHole1").OrbitingPlanets().Single());
  }

  [Fact]
  public void PlanetsMeetingABlackHoleOrLeavingTheCullRadiusAreGone() {
    // A release right of the press leaves no planet within two seconds. A release down and left of
    // (2, -2) leaves none within six, and the clone is gone from the scene.
    Play("click Select1;down 2 1;move 3 1;up;wait 2");
    Assert.Empty(PlanetManager.instance.planets);
    Play("click Select1;down 2 -2;move 0 -4;up;wait 6");
    Assert.Empty(PlanetManager.instance.planets);
    Assert.DoesNotContain(Engine.objects, g => g.name == "Planet(Clone)");
  }

  [Fact]
  public void LevelIntroShowsTheLevelAndFadesItsLabels() {
    // At checkpoint 1, level 2 hides Skip. Five seconds in, the orbit label and notification are
    // faded to alpha 0.
    var output = Play("set Checkpoint 1;wait 0.1;click Select2;wait 0.1");
    Assert.Equal("<color=#0BA0FE>Level 2</color>\nTwo black holes pull together.", Get<Text>("Notification").text);
    Assert.False(Get<Button>("Skip").gameObject.activeInHierarchy);
    Assert.Contains("Analytics screen: Level2", output);
    Player.Command("wait 5");
    Assert.Equal(0f, Get<Text>("OrbitLabel").shownAlpha);
    Assert.Equal(0f, Get<Text>("Notification").shownAlpha);
    Play("click Select1;wait 0.1");
    Assert.StartsWith("<color=#0BA0FE>Welcome!", Get<Text>("Notification").text);
  }

  [Fact]
  public void CompletingALevelOpensFreePlayAndKeepsTheScore() {
    // One launch completing level 1 turns collisions off, shows Next and a non-interactable Love,
    // and stores a best of 1 and a checkpoint of 1.
    var output = Play("click Select1;" + Orbit);
    Assert.False(ModeManager.instance.collisions);
    Assert.True(Get<Button>("Next").gameObject.activeInHierarchy);
    Assert.True(Get<Button>("Love").gameObject.activeInHierarchy);
    Assert.False(Get<Button>("Love").interactable);
    Assert.Equal(0f, Get<Text>("OrbitCounter").shownAlpha);
    Assert.Equal(1, PlayerPrefs.GetInt("ScoreBestLevelLevel1", -1));
    Assert.Equal(1, PlayerPrefs.GetInt("Checkpoint", 0));
    Assert.StartsWith("<color=#0BA0FE>Well done!", Get<Text>("Notification").text);
    Assert.Contains("Analytics event: Level, Completed, Level1, 1", output);
    Assert.True(ModeManager.instance.trajectory);
    Play("set TrajectoriesAlwaysEnabled 0;click Select1;" + Orbit);
    Assert.False(ModeManager.instance.trajectory);
  }

  [Fact]
  public void BestScoreKeepsFewerLaunchesAndCheckpointNeverDrops() {
    // Two launches beat a stored best of 3, so the best becomes 2, but checkpoint 2 is kept.
    // Against a best of 1, two launches leave it at 1.
    Play("set Checkpoint 2;set ScoreBestLevelLevel1 3;click Select1;down 2 1;move 3 1;up;wait 1;" + Orbit);
    Assert.Equal(2, PlayerPrefs.GetInt("ScoreBestLevelLevel1", -1));
    Assert.Equal(2, PlayerPrefs.GetInt("Checkpoint", 0));
    Play("set ScoreBestLevelLevel1 1;click Select1;down 2 1;move 3 1;up;wait 1;" + Orbit);
    Assert.Equal(1, PlayerPrefs.GetInt("ScoreBestLevelLevel1", -1));
  }

  [Fact]
  public void ScoreShowsLaunchesAndTheBestWithAStar() {
    // One launch against a best of 1 shows '1 ★'. A best of 2 with no launch shows '2', and no
    // stored best shows a dash.
    Play("set ScoreBestLevelLevel1 1;click Select1;down 2 1;move 3 1;up;wait 0.1");
    Assert.Equal("1", Get<Text>("ScorePlanets").text);
    Assert.Equal("1 ★", Get<Text>("ScoreBest").text);
    Play("set ScoreBestLevelLevel1 2;click Select1;wait 0.1");
    Assert.Equal("2", Get<Text>("ScoreBest").text);
    Play("click Select1;wait 0.1");
    Assert.Equal("–", Get<Text>("ScoreBest").text);
  }

  [Fact]
  public void NextLevelSpeedsUpThenLoadsTheNextLevel() {
    // At 1.5 seconds after Next, time scale, pitch and flash are raised. By 3.1 seconds level 2 is
    // loaded and both are back at 1.
    Play("set Checkpoint 1;click Select1;click Skip;click Next;wait 1.5");
    Assert.True(Time.timeScale > 1f);
    Assert.True(MusicManager.instance.audioSource.pitch > 1f);
    Assert.True(Get<Image>("Flash").color.a > 0f);
    Player.Command("wait 1.6");
    Assert.Equal(2, Application.loadedLevel);
    Assert.Equal(1f, Time.timeScale);
    Assert.Equal(1f, MusicManager.instance.audioSource.pitch);
    Assert.Contains("Analytics event: Ads, Skip_MinCheckpoint, 3, 1", output.ToString());
  }

  [Fact]
  public void AdDecisionFollowsCheckpointRollAndDonation() {
    // At checkpoint 3 with ConvertUserSeen set, the log names a Random skip. Setting AdProbability
    // to 1 shows an interstitial instead.
    Assert.Contains("Ads, Skip_Random", Play("set Checkpoint 3;set ConvertUserSeen 1;click Select1;click Skip;click Next;wait 3.2"));
    var shown = Play("set Checkpoint 3;set AdProbability 1;set ConvertUserSeen 1;click Select1;click Skip;click Next;wait 3.2");
    Assert.Contains("Chartboost: interstitial at LevelComplete", shown);
    Play("set Checkpoint 3;set AdProbability 1;click Select1;click Skip");
    // Added after Skip, so the purchase counts only if it is read at Next or later. The field is
    // read to include those commands.
    Store.bought.Add("Donation");
    Player.Command("click Next");
    Player.Command("wait 3.2");
    Assert.Contains("Ads, Skip_Donated", output.ToString());
  }

  [Fact]
  public void RestartLoadsTheSameLevelAfresh() {
    Play("click Select1;down 2 1;move 2 -1;up;click Restart;wait 0.1");
    Assert.Equal(1, Application.loadedLevel);
    Assert.Empty(PlanetManager.instance.planets);
    Assert.Equal(0, Get<Launcher>("Launcher").numLaunched);
    // Reads the private static event by reflection. After the reload, exactly one handler must
    // remain.
    var handlers = (Delegate)typeof(ScreenshotManager).GetField("ScreenshotFinishedSaving", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
    Assert.Single(handlers.GetInvocationList());
  }

  [Fact]
  public void SkipCompletesTheLevelAsSkipped() {
    // Skipping shows Next, turns collisions off and shows a dash for planets launched.
    Play("set Checkpoint 1;click Select1;wait 0.1;click Skip");
    Assert.True(Get<Button>("Next").gameObject.activeInHierarchy);
    Assert.False(ModeManager.instance.collisions);
    Assert.Equal("Free play activated.", Get<Text>("Notification").text);
    Assert.Equal("–", Get<Text>("ScorePlanets").text);
  }

  [Fact]
  public void SkipIsOfferedOnlyUpToTheCheckpoint() {
    // Checkpoint 2 shows Skip on level 2, where checkpoint 1 hid it.
    Play("set Checkpoint 2;wait 0.1;click Select2;wait 0.1");
    Assert.True(Get<Button>("Skip").gameObject.activeInHierarchy);
  }

  [Fact]
  public void LevelSelectLocksAndPullsByCheckpoint() {
    // At checkpoint 1, Select2 is unlocked but has gravity 0 while Select1 has 1. With no
    // checkpoint set, Select2 is locked and faded to alpha 0.3.
    Play("set Checkpoint 1;wait 0.1");
    Assert.Equal("2", Get<TextMesh>("Select2").text);
    Assert.Equal(1f, Get<Gravity>("Select1").gravitationalConstant);
    Assert.Equal(0f, Get<Gravity>("Select2").gravitationalConstant);
    Assert.True(Get<Button>("Select2").interactable);
    Play("wait 0.1");
    Assert.False(Get<Button>("Select2").interactable);
    Assert.Equal(0.3f, Get<SpriteRenderer>("Select2").color.a);
    Player.Command("click Select1");
    Assert.Equal(1, Application.loadedLevel);
  }

  [Fact]
  public void InfinityBlackHoleLoadsTheEndlessLevel() {
    Play("click Infinity");
    Assert.Equal(3, Application.loadedLevel);
  }

  [Fact]
  public void LoveButtonShowsTheConvertUserScreen() {
    Play("wait 0.1");
    Assert.False(Get<Button>("Love").interactable);
    // Love, not interactable without a checkpoint, opens the donation screen at checkpoint 1 and
    // dims to alpha 0.33.
    var output = Play("set Checkpoint 1;wait 0.1;click Love;wait 1");
    Assert.True(Get<ConvertUserManager>("ConvertUserManager").IsShowing());
    Assert.Contains("Analytics screen: ConvertUser.Donate", output);
    Assert.Equal(0.33f, Get<Image>("Love").color.a);
    Assert.False(ConvertUserManager.instance.Donated());
  }

  [Fact]
  public void ConvertUserScreenHoldsTheNextLevelWhichWrapsToTheMenu() {
    // Next from scene 3 opens the convert screen and stays on scene 3. Closing it loads scene 0.
    Play("set Checkpoint 3;click Infinity;click Skip;click Next;wait 4");
    Assert.True(ConvertUserManager.instance.IsShowing());
    Assert.Equal(3, Application.loadedLevel);
    Player.Command("click Close");
    Player.Command("wait 0.1");
    Assert.Equal(0, Application.loadedLevel);
  }

  [Fact]
  public void MoreButtonShowsMoreAppsAndStopsPulsing() {
    Play("wait 0.1");
    Assert.False(Get<Button>("More").interactable);
    var output = Play("set Checkpoint 1;wait 0.1;click More;wait 0.3");
    Assert.Contains("Chartboost: more apps at HomeScreen", output);
    Assert.Equal(1f, Get<Image>("More").color.a);
  }

  [Fact]
  public void MusicPlaysTheShuffledPlaylistRoundAndKeepsOnePlayer() {
    var output = Play("click Select1;wait 12.5");
    var clips = output.Split('\n').Where(l => l.StartsWith("Music: ")).ToList();
    // Sixty shuffles of three items must give all six orders. Over 12.5 seconds, three distinct
    // clips play and the fourth repeats the first.
    var orders = Enumerable.Range(0, 60).Select(_ => { var a = new[] { 0, 1, 2 }; MusicManager.ShuffleArray(a); return string.Concat(a); });
    Assert.Equal(6, orders.Distinct().Count());
    Assert.Equal(3, clips.Distinct().Count());
    Assert.Equal(clips[0], clips[3]);
    Assert.Single(Engine.objects, g => g.GetComponent<MusicManager>() != null);
  }

  [Fact]
  public void MarketingScreenshotsHideTheLevelAndUseTheirPalette() {
    // The marketing flag hides the background and HUD, turns collisions off and trajectory on, and
    // takes the planet's colour from its own launcher.
    Play("click Select1;wait 0.1;down 2 1", true);
    Assert.False(Get<SpriteRenderer>("Background").gameObject.activeSelf);
    Assert.False(Get<Transform>("Hud").gameObject.activeSelf);
    Assert.False(ModeManager.instance.collisions);
    Assert.True(ModeManager.instance.trajectory);
    Assert.Contains((Color32)Get<Planet>("Planet(Clone)").spriteRenderer.color, Get<MarketingScreenshots>("MarketingScreenshots").launcher.colors.Select(c => (Color32)c));
  }
}
