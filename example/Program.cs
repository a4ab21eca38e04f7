// The host: plays the engine's part for the game in src/. It lays out each scene in code, steps
// the frames and feeds in the player's input, one command a line, until the input ends.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

// Runs until ReadLine returns null at the end of input; a blank line is a command that does
// nothing.
var game = new Game();
for (string line; (line = Console.ReadLine()) != null;)
{
  // With piped input each command is echoed behind a "> " so the output reads as a transcript of
  // commands and results.
  if (Console.IsInputRedirected) Console.WriteLine("> " + line);
  game.run(line);
}

public class Game
{
  // A fresh run: loads scene 0 and steps a frame, so the start-up scene opens the main menu.
  public Game()
  {
    // GameVars and the engine's statics outlive a Game, so each new Game clears them; the tests
    // build one Game per test.
    PlayerLoop.reset();
    GameVars.isLoggedIn = false;
    GameVars.gameDone = false;
    GameVars.timesFailed = 0;
    GameVars.disableMusic = false;
    // Build index 0 is startUp, 1 is mainMenu and 2 to 16 are level1 to level15.
    SceneManager.buildList = new[] { "startUp", "mainMenu" }.Concat(Enumerable.Range(1, 15).Select(n => "level" + n)).ToArray();
    SceneManager.layout = layout;
    // Only marks the scene pending; the end of the step loads it, and that same loop also takes up
    // any load the start-up scene asks for.
    SceneManager.LoadScene(0);
    PlayerLoop.step();
  }

  public void run(string line)
  {
    var word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (word.FirstOrDefault())
    {
      case null: break;
      case "tap": tap(word[1], word.Skip(2).ToArray()); break;
      case "wait":
        // Seconds become rounded whole 0.02 s frames, whatever the time scale: wait 1 steps 50
        // frames and wait 0.98 steps 49.
        for (int frame = (int)Math.Round(float.Parse(word[1]) / 0.02f); frame > 0; frame--) PlayerLoop.step();
        break;
      case "touch":
        // The touch lasts exactly one frame; clearing it leaves later frames with no finger.
        Input.touches = new[] { new Touch { position = new Vector2(float.Parse(word[1]), float.Parse(word[2])), deltaPosition = new Vector2(float.Parse(word[3]), float.Parse(word[4])), deltaTime = 0.02f, phase = TouchPhase.Moved } };
        PlayerLoop.step();
        Input.touches = new Touch[0];
        break;
      case "enter":
      case "exit":
        // A new tagged object stands in for the other collider and stays until the next load;
        // outside a level Find gives null and the send throws.
        var trigger = new GameObject("trigger") { tag = word[1] }.AddComponent<Collider>();
        GameObject.Find("truck").SendMessage(word[0] == "enter" ? "OnTriggerEnter" : "OnTriggerExit", trigger);
        break;
      case "show": show(word[1]); break;
      default: Console.WriteLine("not a known command: " + line); break;
    }
  }

  // Calls the public method of that name as its button does, on the first behaviour that has one.
  void tap(string methodName, string[] values)
  {
    // Searches behaviours on active objects only, in scene order, and invokes the first public
    // method of that name.
    foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
    {
      var method = behaviour.GetType().GetMethod(methodName);
      if (method == null) continue;
      // Words convert to the parameter types, so tap loadLevel 3 passes an int and tap OnAuthCB
      // false a bool; their count must match the parameters.
      method.Invoke(behaviour, values.Select((value, i) => Convert.ChangeType(value, method.GetParameters()[i].ParameterType)).ToArray());
      return;
    }
    Console.WriteLine("no control calls " + methodName);
  }

  void show(string name)
  {
    // Unlike GameObject.Find, this also finds inactive objects.
    var shown = Object.FindObjectsOfType<GameObject>(true).FirstOrDefault(g => g.name == name);
    if (shown == null)
    {
      Console.WriteLine("no object " + name);
      return;
    }
    Console.WriteLine(name + (shown.activeInHierarchy ? " (active)" : " (inactive)"));
    foreach (var component in Object.FindObjectsOfType<Component>(true).Where(c => c.gameObject == shown))
    {
      // Keeps public members declared on Component subclasses other than MonoBehaviour, so name
      // and tag drop out; methods give null and fail the type filter, and a Sprite prints by its
      // name.
      var values = component.GetType().GetMembers()
        .Where(member => member.DeclaringType.IsSubclassOf(typeof(Component)) && member.DeclaringType != typeof(MonoBehaviour))
        .Select(member => (member.Name, value: member is FieldInfo field ? field.GetValue(component) : member is PropertyInfo property ? property.GetValue(component) : null))
        .Where(pair => pair.value is string or bool or int or float or Vector3 or Matrix4x4 or Sprite)
        .Select(pair => pair.Name + " " + (pair.value is Sprite sprite ? sprite.name : pair.value));
      Console.WriteLine("  " + component.GetType().Name + ": " + string.Join(", ", values));
    }
  }

  static T add<T>(string name, string tag = "Untagged") where T : Component, new() => new GameObject(name) { tag = tag }.AddComponent<T>();

  static Sprite sprite(string name) => new Sprite { name = name };

  static Animation animated(string name)
  {
    var animation = add<Animation>(name);
    animation.clip = new AnimationClip { length = 1 };
    return animation;
  }

  // Lays out a scene as the scripts expect it.
  void layout(string scene)
  {
    // An unknown scene lays out nothing; levelN takes N from after the five letters.
    if (scene == "startUp") add<startUpScript>("startUp").mapObj = new GameObject("map");
    else if (scene == "mainMenu") layoutMenu();
    else if (scene.StartsWith("level")) layoutLevel(int.Parse(scene.Substring(5)));
  }

  void layoutMenu()
  {
    // Both menu scripts sit on this one object with the audio source and share mainHolder.
    var menu = add<AudioSource>("menu").gameObject;
    var main = menu.AddComponent<eventHandlerMain>();
    var levels = menu.AddComponent<levelEventHandler>();
    add<Image>("btn_music").sprite = sprite("musicOn");
    main.mainHolder = levels.mainHolder = animated("mainHolder").gameObject;
    main.textHolder = new GameObject("textHolder");
    main.finishedGame = new GameObject("finishedGame");
    main.finishedGame.SetActive(false);
    main.musicOffBtn = sprite("musicOff");
    levels.levelBtns = new GameObject("levelBtns").transform;
    // The buttons become children of levelBtns in order, so enumerating it visits level1 to
    // level15; only level1 starts interactable and unlocked.
    for (int n = 1; n <= 15; n++)
    {
      var button = add<Button>("level" + n);
      button.transform.parent = levels.levelBtns;
      button.interactable = n == 1;
      button.gameObject.AddComponent<Image>().sprite = sprite(n == 1 ? "level1_unlocked" : "locked");
    }
  }

  void layoutLevel(int n)
  {
    var truck = new GameObject("truck");
    var drive = truck.AddComponent<DriveScript>();
    var parking = truck.AddComponent<Parkingspace>();
    // Frc, Rrc and Rr2c are the mirrored wheels; each mesh is named after its collider.
    drive.wheels = new[] { "Flc", "Frc", "Rlc", "Rrc", "Rl2c", "Rr2c" }.Select(name =>
    {
      var collider = add<WheelCollider>(name);
      // TrimEnd drops the final c, so Rr2c drives the mesh Rr2.
      add<WheelAlignmentScript>(name.TrimEnd('c')).CorrespondingCollider = collider;
      return collider;
    }).ToArray();

    // With a 100 radius, a touch at (250, 150) lies on the rim and steers fully; only the first
    // two wheels, Flc and Frc, turn.
    var steering = add<TouchSteering>("steeringWheel");
    steering.transform.position = new Vector3(150, 150, 0);
    steering.wheels = drive.wheels.Take(2).ToArray();

    var mainCamera = add<Camera>("mainCamera");
    mainCamera.transform.rotation = Quaternion.Euler(45, 0, 0);
    var orbit = mainCamera.gameObject.AddComponent<cameraRotation>();
    orbit.target = truck.transform;
    orbit.steeringWheel = steering;
    add<Camera>("mirrorCamera").gameObject.AddComponent<invertMirror>();
    var unloadCamera = add<Camera>("unloadCamera");
    // Faces back at yaw 180, pitched 60, and stays inactive until something activates it, so Find
    // misses it meanwhile.
    unloadCamera.transform.rotation = Quaternion.Euler(60, 180, 0);
    var cab = unloadCamera.gameObject.AddComponent<cabCam>();
    cab.target = truck.transform;
    cab.steeringWheel = steering;
    unloadCamera.gameObject.SetActive(false);

    var controls = add<controlScript>("controls");
    controls.vehicle = drive;
    controls.hudHolder = animated("hudHolder").gameObject;
    controls.reverseControl = sprite("reverse");
    controls.timeText = add<Text>("timeText");
    controls.lastLevel = n == 15;
    controls.mainCamera = mainCamera;
    controls.parkingScript = parking;
    foreach (var name in new[] { "btn_transmission", "btn_gas", "btn_brake", "btn_pause" }) add<Button>(name, "controlButton");
    // Sprites set during a layout print nothing, since say is silent while layingOut is set.
    GameObject.Find("btn_transmission").AddComponent<Image>().sprite = sprite("forward");

    // Level 15 leads back to the menu.
    parking.nextLevelName = n == 15 ? "mainMenu" : "level" + (n + 1);
    parking.controllerGui = controls;
    parking.vehicleHandler = drive;
    parking.unloadCam = unloadCamera.gameObject;
    parking.cargoTrailer = new GameObject("cargo");
    parking.cargoUnloaded = new GameObject("cargoUnloaded");
    parking.cargoUnloaded.SetActive(false);
  }
}
