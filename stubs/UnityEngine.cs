// Stand-in for the Unity engine: only the members that src/ and example/ call. No physics, UI
// ray casts or rendering; a host steps the player loop one 0.02 s frame at a time, and all that a
// player would see or hear of is printed on standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
  public class Object
  {
    public virtual string name { get; set; }

    /// <summary>
    /// Removes the component from its object at once, while Unity's Destroy waits until after the
    /// current frame's update; this stub takes only components.
    /// </summary>
    public static void Destroy(Component component)
    {
      component?.gameObject.components.Remove(component);
    }

    public static void DontDestroyOnLoad(GameObject target)
    {
      PlayerLoop.scene.Remove(target);
      PlayerLoop.kept.Add(target);
    }

    public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
    {
      return PlayerLoop.all().Where(g => includeInactive || g.activeInHierarchy)
        .SelectMany(g => g.components.Prepend<Object>(g)).OfType<T>().ToArray();
    }
  }

  public class GameObject : Object
  {
    public string tag = "Untagged";
    public bool activeSelf { get; private set; } = true;
    public Transform transform;
    internal List<Component> components = new List<Component>();
    internal bool destroyed;

    public GameObject(string name)
    {
      this.name = name;
      transform = AddComponent<Transform>();
      PlayerLoop.scene.Add(this);
    }

    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Unity runs a new behaviour's Awake inside AddComponent on an active object; here it only
    /// joins the list, and Awake and Start wait for the loop's next begin.
    /// </summary>
    public T AddComponent<T>() where T : Component, new()
    {
      var component = new T { gameObject = this };
      components.Add(component);
      return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// No OnEnable or OnDisable is sent here, unlike Unity.
    /// </summary>
    public void SetActive(bool value)
    {
      if (value != activeSelf) PlayerLoop.say(name + (value ? " activated" : " deactivated"));
      activeSelf = value;
    }

    // Calls the method of that name, private ones too, on every behaviour of the object.
    public void SendMessage(string methodName, object value = null)
    {
      // A component without the method is skipped silently, where Unity's default options log an
      // error when nothing receives the message.
      foreach (var component in components.ToArray()) PlayerLoop.call(component, methodName, value);
    }

    public static GameObject Find(string name) => PlayerLoop.all().FirstOrDefault(g => g.activeInHierarchy && g.name == name);

    /// <summary>
    /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => PlayerLoop.all().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
  }

  public class Component : Object
  {
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
  }

  public class MonoBehaviour : Component
  {
    public void StartCoroutine(IEnumerator routine) => PlayerLoop.startCoroutine(this, routine);
  }

  public class Transform : Component, IEnumerable
  {
    /// <summary>
    /// A plain field: a parent's position never carries to its children and setting parent moves
    /// nothing, unlike Unity's world-space position.
    /// </summary>
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    Transform parentTransform;
    List<Transform> children = new List<Transform>();

    public Transform parent
    {
      get => parentTransform;
      set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
    }

    public Vector3 eulerAngles => rotation.eulerAngles;
    public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
  }

  public struct Vector2
  {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
  }

  public struct Vector3
  {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    internal N.Vector3 numerics => new N.Vector3(x, y, z);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
  }

  public struct Quaternion
  {
    N.Quaternion value;
    Quaternion(N.Quaternion value) { this.value = value; }
    public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

    // The engine's order: z first, then x, then y.
    public static Quaternion Euler(float x, float y, float z) => new Quaternion(turn(N.Vector3.UnitY, y) * turn(N.Vector3.UnitX, x) * turn(N.Vector3.UnitZ, z));
    static N.Quaternion turn(N.Vector3 axis, float degrees) => N.Quaternion.CreateFromAxisAngle(axis, degrees * MathF.PI / 180);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.value * b.value);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
      var turned = N.Vector3.Transform(v.numerics, q.value);
      return new Vector3(turned.X, turned.Y, turned.Z);
    }

    // Read back from where the rotation takes the forward, right and up axes.
    public Vector3 eulerAngles
    {
      get
      {
        Vector3 forward = this * new Vector3(0, 0, 1), right = this * new Vector3(1, 0, 0), up = this * Vector3.up;
        return new Vector3(degrees(MathF.Asin(Math.Clamp(-forward.y, -1, 1))), degrees(MathF.Atan2(forward.x, forward.z)), degrees(MathF.Atan2(right.y, up.y)));
      }
    }

    static float degrees(float radians) => (radians * 180 / MathF.PI + 360) % 360;
  }

  public struct Matrix4x4
  {
    N.Matrix4x4 value;
    internal Matrix4x4(N.Matrix4x4 value) { this.value = value; }
    public static Matrix4x4 Scale(Vector3 v) => new Matrix4x4(N.Matrix4x4.CreateScale(v.numerics));
    public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4(a.value * b.value);
    public override string ToString() => $"(x {value.M11:F2}, y {value.M22:F2}, z {value.M33:F2})";
  }

  public static class Mathf
  {
    /// <summary>
    /// Math.Clamp throws when min exceeds max, where Unity's Mathf.Clamp never throws.
    /// </summary>
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
  }

  public class Camera : Component
  {
    public Matrix4x4 projectionMatrix = perspective;
    // Whether culling was inverted while this camera last rendered.
    public bool renderedInvertedCulling;

    /// <summary>
    /// Fixed at a 60 degree field, 16:9 aspect and 0.3 to 1000 clip range, where Unity builds it
    /// from the camera's own settings and the screen.
    /// </summary>
    static Matrix4x4 perspective => new Matrix4x4(N.Matrix4x4.CreatePerspectiveFieldOfView(MathF.PI / 3, 16f / 9, 0.3f, 1000));
    public void ResetProjectionMatrix() => projectionMatrix = perspective;
    // The view always follows the transform here, so there is nothing to reset.
    public void ResetWorldToCameraMatrix() { }
  }

  public static class GL
  {
    public static bool invertCulling;
  }

  public static class AudioListener
  {
    static bool paused;

    public static bool pause
    {
      get => paused;
      set { if (value != paused) PlayerLoop.say(value ? "sound paused" : "sound resumed"); paused = value; }
    }
  }

  public class AudioSource : Component
  {
    bool muted;

    public bool mute
    {
      get => muted;
      set { if (value != muted) PlayerLoop.say(name + (value ? " muted" : " unmuted")); muted = value; }
    }
  }

  public class AnimationClip : Object
  {
    public float length;
  }

  public class Animation : Component
  {
    public AnimationClip clip;
    public void Play(string animation) => PlayerLoop.say("animation " + animation + " played on " + name);
  }

  public class Sprite : Object { }

  public class TextAsset : Object
  {
    public string text;
  }

  public class Collider : Component { }

  public class WheelCollider : Collider
  {
    public float motorTorque, brakeTorque, steerAngle, rpm;
  }

  public class AddComponentMenu : Attribute
  {
    public AddComponentMenu(string menuName) { }
  }

  public class RequireComponent : Attribute
  {
    public RequireComponent(Type requiredComponent) { }
  }

  public static class Time
  {
    static float scale = 1;

    public static float timeScale
    {
      get => scale;
      set { if (value != scale) PlayerLoop.say("time scale " + value); scale = value; }
    }

    /// <summary>
    /// Every frame counts 0.02 s times timeScale, where Unity's deltaTime in Update follows the
    /// real frame time.
    /// </summary>
    public static float deltaTime => 0.02f * scale;
    public static float timeSinceLevelLoad { get; internal set; }
  }

  public class WaitForSeconds
  {
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

  public struct Touch
  {
    public Vector2 position, deltaPosition;
    public float deltaTime;
    public int fingerId;
    public TouchPhase phase;
  }

  public static class Input
  {
    // The touches that the host hands in for one frame.
    public static Touch[] touches = new Touch[0];
  }

  public static class Application
  {
    public static void OpenURL(string url) => PlayerLoop.say("opened " + url);
  }

  public static class PlayerPrefs
  {
    /// <summary>
    /// Kept in memory only and cleared by reset, where Unity's PlayerPrefs persist on the device.
    /// </summary>
    internal static Dictionary<string, int> values = new Dictionary<string, int>();

    public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var value) ? value : defaultValue;

    public static void SetInt(string key, int value)
    {
      values[key] = value;
      PlayerLoop.say("PlayerPrefs " + key + " = " + value);
    }
  }

  // Reads src/Resources, copied beside the build output: an image as a Sprite, any other file as text.
  public static class Resources
  {
    /// <summary>
    /// The type argument is ignored: a .png match gives a Sprite and any other a TextAsset, where
    /// Unity returns only an asset of the asked type.
    /// </summary>
    public static Object Load(string path, Type type = null)
    {
      var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
      var file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
      if (file == null) return null;
      if (file.EndsWith(".png")) return new Sprite { name = Path.GetFileName(path) };
      return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
    }
  }

  public class LocalUser
  {
    // Only Play Games signs a player in.
    public void Authenticate(Action<bool> callback)
    {
      PlayerLoop.say(Social.Active != null ? "signed in" : "sign-in failed");
      callback(Social.Active != null);
    }
  }

  public static class Social
  {
    public static object Active;
    public static LocalUser localUser = new LocalUser();

    public static void ReportScore(long score, string board, Action<bool> callback)
    {
      PlayerLoop.say("score " + score + " reported to " + board);
      callback(true);
    }

    public static void ReportProgress(string achievement, double progress, Action<bool> callback)
    {
      PlayerLoop.say("achievement " + achievement + " at " + progress);
      callback(true);
    }

    public static void ShowLeaderboardUI() => PlayerLoop.say("leaderboard shown");
    public static void ShowAchievementsUI() => PlayerLoop.say("achievements shown");
  }

  // The host's side of the engine: it starts a fresh run and steps the frames.
  public static class PlayerLoop
  {
    internal static List<GameObject> scene = new List<GameObject>(), kept = new List<GameObject>();
    static HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>(), started = new HashSet<MonoBehaviour>();
    static List<Routine> routines = new List<Routine>();
    static int frameCount;
    static bool layingOut;

    class Routine
    {
      public MonoBehaviour owner;
      public IEnumerator body;
      public float wait;
      public int frame;
    }

    internal static void say(string line)
    {
      if (!layingOut) Console.WriteLine(line);
    }

    internal static List<GameObject> all() => scene.Concat(kept).ToList();

    // Clears what a new run of the app would not have: the objects, time, sound, saved values and
    // the services' state.
    public static void reset()
    {
      scene.Clear();
      kept.Clear();
      routines.Clear();
      PlayerPrefs.values.Clear();
      Time.timeScale = 1;
      AudioListener.pause = false;
      Social.Active = null;
      Advertisements.Advertisement.isInitialized = false;
      Prime31.AdMobAndroid.ready = false;
      SceneManagement.SceneManager.pending = null;
    }

    // Lays out a scene; its objects' Awake and Start run before the next frame.
    internal static void load(string sceneName, Action<string> layout)
    {
      // Unloaded objects get no OnDestroy here, unlike in Unity.
      scene.ForEach(g => g.destroyed = true);
      scene.Clear();
      Time.timeSinceLevelLoad = 0;
      say("scene " + sceneName + " loaded");
      layingOut = true;
      layout(sceneName);
      layingOut = false;
      begin();
    }

    public static void step()
    {
      begin();
      frameCount++;
      Time.timeSinceLevelLoad += Time.deltaTime;
      if (Time.timeScale > 0) send("FixedUpdate");
      send("Update");
      foreach (var routine in routines.ToList())
      {
        // Routines end only when their object is unloaded or their behaviour removed; Unity also
        // stops them when the object is deactivated.
        if (routine.owner.gameObject.destroyed || !routine.owner.gameObject.components.Contains(routine.owner)) routines.Remove(routine);
        else if (routine.frame < frameCount && (routine.wait -= Time.deltaTime) <= 1e-4f) resume(routine);
      }
      foreach (var camera in Object.FindObjectsOfType<Camera>())
      {
        camera.gameObject.SendMessage("OnPreCull");
        camera.gameObject.SendMessage("OnPreRender");
        camera.renderedInvertedCulling = GL.invertCulling;
        camera.gameObject.SendMessage("OnPostRender");
      }
      SceneManagement.SceneManager.loadPending();
    }

    // Messages are found by name, private ones too.
    internal static void call(Component component, string message, object value = null)
    {
      var method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
    }

    static List<MonoBehaviour> behaviours() => Object.FindObjectsOfType<MonoBehaviour>().ToList();

    static void begin()
    {
      var active = behaviours();
      foreach (var behaviour in active) if (awoken.Add(behaviour)) call(behaviour, "Awake");
      foreach (var behaviour in active) if (started.Add(behaviour)) call(behaviour, "Start");
    }

    static void send(string message)
    {
      foreach (var behaviour in behaviours().Where(started.Contains)) call(behaviour, message);
    }

    internal static void startCoroutine(MonoBehaviour owner, IEnumerator body)
    {
      var routine = new Routine { owner = owner, body = body };
      routines.Add(routine);
      resume(routine);
    }

    static void resume(Routine routine)
    {
      if (!routine.body.MoveNext()) routines.Remove(routine);
      routine.wait = routine.body.Current is WaitForSeconds wait ? wait.seconds : 0;
      routine.frame = frameCount;
    }
  }
}

namespace UnityEngine.UI
{
  public class Image : Component
  {
    Sprite shown;

    public Sprite sprite
    {
      get => shown;
      set { shown = value; PlayerLoop.say(name + " shows " + value?.name); }
    }
  }

  public class Button : Component
  {
    bool enabled = true;

    public bool interactable
    {
      get => enabled;
      set { if (value != enabled) PlayerLoop.say(name + (value ? " enabled" : " disabled")); enabled = value; }
    }
  }

  public class Text : Component
  {
    string shown;

    public string text
    {
      get => shown;
      set { shown = value; PlayerLoop.say(name + " says " + value); }
    }
  }
}

namespace UnityEngine.EventSystems
{
  // The stand-in has no UI ray casts, so no touch is ever over a UI object.
  public class EventSystem
  {
    public static EventSystem current = new EventSystem();
    public bool IsPointerOverGameObject(int pointerId) => false;
  }
}

namespace UnityEngine.SceneManagement
{
  public struct Scene
  {
    public string name;
  }

  public static class SceneManager
  {
    // Set by the host: the scene names in build order, and what lays out a scene by name.
    public static string[] buildList;
    public static Action<string> layout;
    internal static string active, pending;

    public static Scene GetActiveScene() => new Scene { name = active };
    public static void LoadScene(int buildIndex) => pending = buildList[buildIndex];
    public static void LoadScene(string sceneName) => pending = sceneName;
    /// <summary>
    /// Loads in the same step as LoadScene, with no progress over frames, unlike Unity's
    /// asynchronous load.
    /// </summary>
    public static void LoadSceneAsync(string sceneName) => pending = sceneName;

    // Loads take effect at the end of the frame.
    internal static void loadPending()
    {
      while (pending != null)
      {
        active = pending;
        pending = null;
        PlayerLoop.load(active, layout);
      }
    }
  }
}
