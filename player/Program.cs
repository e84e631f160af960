// The player: it does the engine's part. It builds each scene in code as a scene file would set it up,
// runs the frames, feeds the touches and clicks read from standard input, and prints what the screen would show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

/// <summary>
/// Only the marketing flag is kept here; Start sets it and Level reads it when a level scene is
/// built.
/// </summary>
public static class Player {
  static bool marketing;

  /// <summary>
  /// Commands are read one line at a time until standard input ends. Any argument equal to
  /// "marketing" adds the marketing-screenshot object to level scenes.
  /// </summary>
  public static void Main(string[] args) {
    Start(args.Contains("marketing"));
    string line;
    while ((line = Console.ReadLine()) != null) {
      Command(line);
    }
  }

  // A fresh engine with the build list; level 0 is loaded and runs its first frame.
  public static void Start(bool marketingScreenshots) {
    // Invariant culture makes float.Parse in Command, and the positions printed by Look, use a dot
    // as the decimal point whatever the machine's locale.
    CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    marketing = marketingScreenshots;
    // Reset empties objects, scenes, prefabs, saved data, lines and purchases, and resets time and
    // the random seed, so Start can be called again for a clean run.
    Engine.Reset();
    // The prefab must be registered before any scene builds, because Common loads it by name for
    // the launcher.
    Resources.prefabs["Planet"] = MakePlanet();
    // The order of these entries is the level index: Menu 0, Level1 1, Level2 2, Endless 3.
    Engine.scenes.Add(new KeyValuePair<string, Action>("Menu", Menu));
    Engine.scenes.Add(new KeyValuePair<string, Action>("Level1", () => Level(1, "", 0f, 1f, 8f)));
    Engine.scenes.Add(new KeyValuePair<string, Action>("Level2", () => Level(2, "Two black holes pull together.", -2f, 1f, 8f, 2f, 1f, 8f)));
    Engine.scenes.Add(new KeyValuePair<string, Action>("Endless", () => Level(3, "", 0f, 1f, 8f, 0f, -3f, 4f)));
    // Load builds the menu and wakes it. The frame then runs Start on its behaviours and the first
    // fixed and regular updates.
    Engine.Load(0);
    Engine.Frame();
  }

  public static void Command(string line) {
    // Empty entries are dropped, so a blank line gives no first word and is ignored, and repeated
    // spaces do not shift the arguments.
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words.FirstOrDefault()) {
      case null:
        return;
      case "down":
      case "move":
        // Positions are given in world units and turned into screen pixels, which the scripts
        // convert back. With the camera at the origin, size 5 and an 800-pixel-high screen, 80
        // pixels make a unit, so "down 1 2" puts the pointer at (305, 560). Missing or non-numeric
        // coordinates throw.
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0f));
        // Only "down" raises the press; "move" leaves it false, so the frame sees a drag. The
        // engine clears both flags at the end of each frame.
        Input.down = words[0] == "down";
        Engine.Frame();
        return;
      case "up":
        Input.up = true;
        Engine.Frame();
        return;
      case "wait":
        // Seconds become frames at 60 per second, and the count drops by one while it is above
        // zero. So "wait 0.5" runs 30 frames, "wait 0.01" (0.6 frames) still runs one, and zero or
        // a negative number runs none.
        for (var frames = float.Parse(words[1]) * 60f; frames > 0f; frames--) {
          Engine.Frame();
        }
        return;
      case "click":
        // Find prefers an active object, so a hidden button of the same name is reached only when
        // no shown one exists. The button must also be shown and interactable, as a real tap would
        // need.
        var button = Find(words[1])?.GetComponent<Button>();
        if (button == null || !button.gameObject.activeInHierarchy || !button.interactable) {
          Console.WriteLine("no shown button that can be clicked: " + words[1]);
          return;
        }
        // The listeners run directly rather than through a pointer event. One frame then lets the
        // scripts react and any requested level load happen.
        button.onClick.Invoke();
        Engine.Frame();
        return;
      case "set":
        // The value keeps every word after the key, joined by single spaces. No frame runs, and
        // the integer and float getters parse this text when it is read.
        PlayerPrefs.SetString(words[1], string.Join(" ", words.Skip(2)));
        return;
      case "look":
        if (words.Length > 1) {
          Look(words[1]);
        } else {
          Look();
        }
        return;
    }
    Console.WriteLine("unknown command: " + line);
  }

  static GameObject Find(string name) {
    // OrderBy puts active objects first (false sorts before true) and keeps creation order among
    // equals. The result is null when no object has the name.
    return Engine.objects.Where(g => g.name == name).OrderBy(g => !g.activeInHierarchy).FirstOrDefault();
  }

  /// <summary>
  /// Prints the loaded level, then each shown object with its position and any UI or mesh text,
  /// then every vector line's point count and end points, then all saved values in key order.
  /// </summary>
  static void Look() {
    Console.WriteLine("level " + Application.loadedLevel + " " + Application.loadedLevelName);
    foreach (var gameObject in Engine.objects.Where(g => g.activeInHierarchy)) {
      var text = gameObject.GetComponent<Text>()?.text ?? gameObject.GetComponent<TextMesh>()?.text;
      Console.WriteLine("  " + gameObject.name + " " + gameObject.transform.position + (text == null ? "" : " \"" + text + "\""));
    }
    foreach (var line in VectorLine.lines) {
      var points = line.drawnPoints;
      Console.WriteLine("  line " + line.name + ": " + points.Count + " points" + (points.Count == 0 ? "" : " from " + points[0] + " to " + points.Last()));
    }
    foreach (var pref in PlayerPrefs.values) {
      Console.WriteLine("  " + pref.Key + " = " + pref.Value);
    }
  }

  /// <summary>
  /// Dumps every component of the object Find returns, shown or hidden. For each one it lists the
  /// public instance fields and properties declared by each class from its own type up to, but not
  /// including, Component.
  /// </summary>
  static void Look(string name) {
    var gameObject = Find(name);
    if (gameObject == null) {
      Console.WriteLine("no object: " + name);
      return;
    }
    Console.WriteLine(name + (gameObject.activeInHierarchy ? " shown" : " hidden"));
    foreach (var component in gameObject.GetComponents<Component>()) {
      Console.WriteLine("  " + component.GetType().Name);
      // DeclaredOnly lists each member once, at the class that declares it, and the loop stops
      // before Component, so members of Component and its bases are left out.
      for (var type = component.GetType(); type != typeof(Component); type = type.BaseType) {
        foreach (var member in type.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
          var field = member as FieldInfo;
          var property = member as PropertyInfo;
          if (field != null || property != null) {
            Console.WriteLine("    " + member.Name + " = " + Show(field != null ? field.GetValue(component) : property.GetValue(component)));
          }
        }
      }
    }
  }

  /// <summary>
  /// Unity objects print by name; they are compared as UnityEngine.Object, so any equality operator
  /// that type declares decides what counts as null. Collections print recursively in brackets;
  /// strings are excepted because they are enumerable too.
  /// </summary>
  static string Show(object value) {
    if (value is UnityEngine.Object) {
      return (UnityEngine.Object)value == null ? "null" : ((UnityEngine.Object)value).name;
    }
    if (value is IEnumerable && !(value is string)) {
      return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Show)) + "]";
    }
    return value == null ? "null" : value.ToString();
  }

  static GameObject Make(string name, GameObject parent = null, float x = 0f, float y = 0f) {
    var gameObject = new GameObject(name);
    gameObject.transform.position = new Vector3(x, y, 0f);
    if (parent != null) {
      gameObject.transform.parent = parent.transform;
    }
    return gameObject;
  }

  static AudioClip Clip(string name, float length) {
    return new AudioClip { name = name, length = length };
  }

  /// <summary>
  /// Gravity and its AddGravity sit on the same object. A constant of 0, which planets get, makes
  /// ForceOnPlanet zero, so only black holes (constant 1) pull.
  /// </summary>
  static AddGravity AddGravity(GameObject gameObject, Rigidbody2D body, float gravitationalConstant) {
    var addGravity = gameObject.AddComponent<AddGravity>();
    addGravity.gravity = gameObject.AddComponent<Gravity>();
    addGravity.gravity.rigidbodyComponent = body;
    addGravity.gravity.gravitationalConstant = gravitationalConstant;
    return addGravity;
  }

  // The "Planet" prefab: no scene holds it.
  static GameObject MakePlanet() {
    var gameObject = Make("Planet");
    // Scale 0.1 shrinks the collider's default radius of 0.5 to 0.05 in Planet's collision test,
    // which multiplies the radius by scale x.
    gameObject.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
    var planet = gameObject.AddComponent<Planet>();
    planet.rigidbodyComponent = gameObject.AddComponent<Rigidbody2D>();
    // The force from Gravity is proportional to this mass, and Rigidbody2D.Step divides by it, so
    // the planet's mass does not change its path.
    planet.rigidbodyComponent.mass = 0.1f;
    planet.colliderComponent = gameObject.AddComponent<CircleCollider2D>();
    planet.spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
    planet.orb = Make("Orb", gameObject).AddComponent<SpriteRenderer>();
    planet.addGravity = AddGravity(gameObject, planet.rigidbodyComponent, 0f);
    return gameObject;
  }

  static BlackHole MakeBlackHole(string name, float x, float y, float mass) {
    var gameObject = Make(name, null, x, y);
    var blackHole = gameObject.AddComponent<BlackHole>();
    blackHole.rigidbodyComponent = gameObject.AddComponent<Rigidbody2D>();
    // The black hole's mass scales its pull. With G 1 and mass 8, a planet of mass 0.1 at distance
    // 2 feels 8 × 0.1 / 4 = 0.2, an acceleration of 2 units/s².
    blackHole.rigidbodyComponent.mass = mass;
    blackHole.colliderComponent = gameObject.AddComponent<CircleCollider2D>();
    blackHole.addGravity = AddGravity(gameObject, blackHole.rigidbodyComponent, 1f);
    blackHole.counter = gameObject.AddComponent<TextMesh>();
    return blackHole;
  }

  static GameObject MakeButton(string name, GameObject parent, Action onClick) {
    var button = Make(name, parent).AddComponent<Button>();
    button.onClick.AddListener(onClick);
    return button.gameObject;
  }

  static Text MakeText(string name, GameObject parent, string text) {
    var label = Make(name, parent).AddComponent<Text>();
    label.text = text;
    return label;
  }

  // What every scene holds: the camera, the managers, the convert-user screen, the music and the launcher.
  static Launcher Common() {
    Make("Camera").AddComponent<Camera>();
    Make("Background").AddComponent<SpriteRenderer>();
    Make("ModeManager").AddComponent<ModeManager>();
    Make("PlanetManager").AddComponent<PlanetManager>();
    Make("BlackHoleManager").AddComponent<BlackHoleManager>();
    Make("AssetManager").AddComponent<AssetManager>();
    var convertUserManager = Make("ConvertUserManager").AddComponent<ConvertUserManager>();
    var screen = convertUserManager.convertUser = Make("ConvertUser");
    Make("DonateScreen", screen).AddComponent<ConvertUser.LogAnalytics>().screenName = "Donate";
    MakeButton("Close", screen, () => screen.SetActive(false));
    // The screen stays hidden until ConvertUserManager.Show activates it, and Close hides it
    // again.
    screen.SetActive(false);
    var music = Make("Music").AddComponent<MusicManager>();
    music.audioSource = music.gameObject.AddComponent<AudioSource>();
    // This AudioSource counts a clip as playing for its length in seconds of real time, so these
    // lengths decide how long isPlaying stays true after Play.
    music.audioClips = new[] { Clip("Orbit", 3f), Clip("Drift", 4f), Clip("Pull", 5f) };
    var launcher = Make("Launcher").AddComponent<Launcher>();
    var creationArea = launcher.gameObject.AddComponent<CircleCollider2D>();
    creationArea.radius = 20f;
    launcher.planetCreationCollider = creationArea;
    launcher.planetModel = ((GameObject)Resources.Load("Planet")).GetComponent<Planet>();
    launcher.createPlanetSound = Clip("CreatePlanet", 1f);
    return launcher;
  }

  static void Menu() {
    Common();
    // Only levels 1 and 2 get a selectable black hole, at x = level × 3 − 4.5 (−1.5 and 1.5) and y
    // = 1.
    for (int level = 1; level < 3; level++) {
      var blackHole = MakeBlackHole("Select" + level, level * 3f - 4.5f, 1f, 8f);
      var select = blackHole.gameObject.AddComponent<LevelSelectBlackHole>();
      select.level = level;
      // The select script reuses the black hole's own TextMesh and AddGravity rather than new
      // ones.
      select.levelText = blackHole.counter;
      select.spriteRenderer = blackHole.gameObject.AddComponent<SpriteRenderer>();
      select.button = blackHole.gameObject.AddComponent<Button>();
      select.addGravity = blackHole.addGravity;
    }
    var infinity = Make("Infinity", null, 0f, 3.5f).AddComponent<InfinitySelectBlackHole>();
    infinity.button = infinity.gameObject.AddComponent<Button>();
    var love = Make("Love").AddComponent<LoveButton>();
    love.loveImage = love.gameObject.AddComponent<Image>();
    love.button = love.gameObject.AddComponent<Button>();
    var more = Make("More").AddComponent<MoreButton>();
    more.moreImage = more.gameObject.AddComponent<Image>();
    more.button = more.gameObject.AddComponent<Button>();
  }

  // A level: its target, help text and black holes (x, y and mass each).
  static void Level(int target, string helpText, params float[] blackHoles) {
    var launcher = Common();
    // The floats are read three at a time, so Level(2, …, -2, 1, 8, 2, 1, 8) makes BlackHole1 at
    // (-2, 1) and BlackHole2 at (2, 1), both of mass 8. A length that is not a multiple of three
    // throws on the last partial triple.
    for (int i = 0; i < blackHoles.Length; i += 3) {
      MakeBlackHole("BlackHole" + (i / 3 + 1), blackHoles[i], blackHoles[i + 1], blackHoles[i + 2]);
    }
    var manager = Make("LevelManager").AddComponent<LevelManager>();
    manager.targetOrbitingPlanets = target;
    manager.helpText = helpText;
    manager.launcher = launcher;
    manager.hud = Make("Hud");
    manager.levelHud = Make("LevelHud");
    manager.nextLevelButton = MakeButton("Next", manager.hud, manager.OnNextButtonClick);
    // Next starts hidden, Skip and Restart are shown from the start, and Screenshot does nothing
    // when clicked.
    manager.nextLevelButton.SetActive(false);
    manager.skipLevelButton = MakeButton("Skip", manager.hud, manager.OnSkipButtonClick);
    MakeButton("Restart", manager.hud, manager.OnRestartButtonClick);
    manager.screenshotButton = MakeButton("Screenshot", manager.hud, () => { });
    manager.screenFlash = Make("Flash").AddComponent<Image>();
    // Fully transparent white, so the flash shows nothing until its alpha is raised.
    manager.screenFlash.color = new Color(1f, 1f, 1f, 0f);
    manager.orbitCounter = MakeText("OrbitCounter", manager.levelHud, "");
    manager.orbitLabel = MakeText("OrbitLabel", manager.levelHud, "planets to orbit");
    manager.notification = MakeText("Notification", null, "");
    manager.scorePlanetsLabel = MakeText("ScorePlanetsLabel", manager.hud, "Planets");
    manager.scoreBestLabel = MakeText("ScoreBestLabel", manager.hud, "Best");
    manager.scorePlanets = MakeText("ScorePlanets", manager.hud, "");
    manager.scoreBest = MakeText("ScoreBest", manager.hud, "");
    var love = Make("Love").AddComponent<LoveButton>();
    love.loveImage = love.gameObject.AddComponent<Image>();
    love.button = love.gameObject.AddComponent<Button>();
    manager.loveButton = love.gameObject;
    // Unlike the menu, More here is a bare object with no MoreButton script.
    manager.moreButton = Make("More");
    // This runs only with the marketing argument. Background is looked up by name, so it relies on
    // Common having made it earlier in this same build.
    if (marketing) {
      var screenshots = Make("MarketingScreenshots").AddComponent<MarketingScreenshots>();
      screenshots.background = Find("Background");
      screenshots.hud = manager.hud;
      screenshots.level = manager.levelHud;
      screenshots.launcher = launcher;
    }
  }
}
