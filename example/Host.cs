// The start: the Unity engine's host part for this game and no more. It builds the "Title" and "Game"
// scenes and the prefabs in code, as the engine would load them (private [SerializeField] fields set by
// reflection, as the engine's loader does; blank placeholder art), loads "Title" and reads commands from
// standard input, one a line:
//   wait S         run S seconds of frames, then print the view
//   join           PlayerInputManager's part: a copy of the paddle prefab with a PlayerInput joins
//   move X Y       the joined player's stick; dash, attack: its buttons
//   esc            hold Escape for one frame
// It ends at the end of input or when the game quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Shared state ties commands to scenes: Prefabs fills paddlePrefab once, the scene builders fill
/// scene, letters and playerManager, and join fills player, which move, dash and attack need.
/// </summary>
public static class Host
{
    /// <summary>
    /// These flags take instance fields of any access, so Set and Get reach private fields; a
    /// private field declared only on a base class is still not found.
    /// </summary>
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    private static GameObject paddlePrefab;
    private static GameObject playerManager;
    /// <summary>
    /// Only the latest join is kept; before any join, move, dash and attack throw
    /// NullReferenceException.
    /// </summary>
    private static PlayerInput player;
    private static string scene;
    private static List<Transform> letters = new List<Transform>();
    private static bool quit;

    /// <summary>
    /// Runs once before Main starts, so the prefabs exist before any scene builder hands out
    /// paddlePrefab.
    /// </summary>
    static Host()
    {
        Prefabs();
        SceneManager.scenes["Title"] = Title;
        SceneManager.scenes["Game"] = Game;
        Application.quitting += () => quit = true;
    }

    public static void Main()
    {
        Start("Title");
        string line;
        // quit is checked before each read, so nothing more is read once the game has quit;
        // ReadLine gives null at end of input.
        while (!quit && (line = Console.ReadLine()) != null)
        {
            Command(line);
        }
    }

    /// <summary>
    /// Loads the scene as the engine does at launch.
    /// </summary>
    public static void Start(string sceneName)
    {
        quit = false;
        SceneManager.LoadScene(sceneName);
        // Engine.Frame ends with SceneManager.Load, where the load asked for above gets its turn;
        // Time.time is 0.02 after this frame.
        Engine.Frame();
    }

    public static void Command(string line)
    {
        // Runs of spaces count as one; a blank line gives no words, so FirstOrDefault yields null
        // and nothing happens.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "wait":
                // The frame count is S / 0.02 rounded half to even: wait 1 runs 50 frames, and
                // wait 0.01 gives 0.5, runs none, but still prints the view; the loop stops early
                // on quit.
                for (int i = (int)Math.Round(Number(words[1]) / Time.deltaTime); i > 0 && !quit; i--)
                {
                    Engine.Frame();
                }
                View();
                break;
            case "join":
                // The copy is in the scene while the prefab is not, and only the copy gets a
                // PlayerInput, so later joins also copy a prefab without one.
                player = UnityEngine.Object.Instantiate(paddlePrefab).AddComponent<PlayerInput>();
                // playerManager is set only by Game, so join before that scene is built throws.
                playerManager.SendMessage("OnPlayerJoined", player);
                break;
            case "move":
                // Arrives as an OnMove message whose InputValue holds the vector; dash and attack
                // carry null.
                player.Send("Move", new Vector2(Number(words[1]), Number(words[2])));
                break;
            case "dash":
                player.Send("Dash");
                break;
            case "attack":
                player.Send("Attack");
                break;
            case "esc":
                // Escape is down for exactly one frame's FixedUpdate and Update; that frame moves
                // time on by 0.02 without printing the view.
                Keyboard.current.escapeKey.isPressed = true;
                Engine.Frame();
                Keyboard.current.escapeKey.isPressed = false;
                break;
            case null:
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    /// <summary>
    /// Invariant culture parses 0.5 the same on every machine; text that is not a number throws
    /// FormatException, which nothing here catches.
    /// </summary>
    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    private static void View()
    {
        Console.WriteLine($"time {Time.time:F2} scene {scene}");
        foreach (Camera c in UnityEngine.Object.FindObjectsOfType<Camera>())
        {
            Console.WriteLine($"  camera size {c.orthographicSize:F2} rotation {Angle.GetAngle(c.transform.rotation * Vector2.right):F1} position {(Vector2)c.transform.position}");
        }
        foreach (Transform letter in letters.Where(l => l))
        {
            Console.WriteLine($"  letter {letter.gameObject.name} at {letter.position}");
        }
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            Console.WriteLine($"  text {text.gameObject.name} \"{text.text}\" {text.color} alpha {text.alpha:F2}");
        }
        foreach (Paddle p in UnityEngine.Object.FindObjectsOfType<Paddle>())
        {
            Transform pivot = p.transform.Find("Pivot");
            string blade = pivot.gameObject.activeSelf ? $"{Angle.GetAngle(pivot.localRotation * Vector2.right):F0}" : "off";
            Console.WriteLine($"  paddle {p.player} team {p.team} {((bool)Get(p, "bot") ? "bot" : "human")} at {(Vector2)p.transform.position} {p.transform.Find("Sprite").GetComponent<SpriteRenderer>().material.name}"
                + $" dash wedge {p.transform.Find("Wedge").GetComponent<Image>().fillAmount:F2} blade {blade}");
        }
        foreach (Pong ball in UnityEngine.Object.FindObjectsOfType<Pong>())
        {
            Console.WriteLine($"  ball {ball.GetType().Name} at {(Vector2)ball.transform.position} velocity {ball.GetComponent<Rigidbody2D>().velocity} scale {ball.transform.localScale.x:F2} {ball.GetComponent<SpriteRenderer>().material.name}");
        }
    }

    private static void Title()
    {
        scene = "Title";
        Camera cam = Make("Camera").AddComponent<Camera>();
        cam.orthographicSize = 10.5f;
        // Six letters per row at x = i - 2.5, from -2.5 to 2.5 and centred on 0: Top0 sits at
        // (-2.5, 2).
        List<Transform> Row(string row, float y) => Enumerable.Range(0, 6).Select(i => Make(row + i, null, i - 2.5f, y).transform).ToList();
        List<Transform> top = Row("Top", 2);
        List<Transform> bottom = Row("Bottom", -2);
        letters = top.Concat(bottom).ToList();
        Set(Make("TitleScreen").AddComponent<TitleScreen>(), "slideAnim", Curve(0, 0, 1, 1), "fadeAnim", Curve(0, 1, 1, 0), "zoomAnim", Curve(0, 1, 1, 0.3f),
            "cam", cam, "topLetters", top, "bottomLetters", bottom);
    }

    private static void Game()
    {
        scene = "Game";
        letters.Clear();
        GameObject cam = Make("Camera");
        cam.AddComponent<Camera>();
        Set(cam.AddComponent<CameraManager>(), "zoomAnim", Curve(0, -0.0015f, 1, 0), "twistAnim", Curve(0, 1, 1, 0));
        Transform canvas = Make("Canvas").transform;
        Text Label(string name, string text)
        {
            Text label = Make(name, canvas).AddComponent<Text>();
            label.text = text;
            return label;
        }
        Set(canvas.gameObject.AddComponent<CanvasManager>(), "topText", Label("Top", "PRESS A BUTTON"), "bottomText", Label("Bottom", "TO JOIN"),
            "scoreOneText", Label("ScoreOne", "0"), "scoreTwoText", Label("ScoreTwo", "0"), "scoreThreeText", Label("ScoreThree", "0"), "scoreFourText", Label("ScoreFour", "0"));
        Make("PongManager").AddComponent<PongManager>();
        playerManager = Make("PlayerManager");
        playerManager.AddComponent<AudioSource>().clip = new AudioClip { name = "Join" };
        Set(playerManager.AddComponent<PlayerManager>(), "red", new Material { name = "Red" }, "blue", new Material { name = "Blue" },
            "green", new Material { name = "Green" }, "yellow", new Material { name = "Yellow" }, "paddlePrefab", paddlePrefab);
        Make("DiscordManager").AddComponent<DiscordManager>();
    }

    /// <summary>
    /// Resources.Add takes each object and the children it has at that moment out of the scene, so
    /// prefabs get no Start or Update and only Instantiate copies come alive.
    /// </summary>
    private static void Prefabs()
    {
        foreach (string effect in new[] { "Accretion", "Spark", "Boost", "Shower" })
        {
            GameObject prefab = Make(effect);
            if (effect == "Shower")
            {
                prefab.AddComponent<ParticleSystemRenderer>();
            }
            Resources.Add(effect, prefab);
        }
        // One Material for every ball; Instantiate remaps only objects inside the copied
        // hierarchy, so all copies share it.
        Material white = new Material { name = "White" };
        // T goes on last because AddComponent sends Awake at once, so T's Awake finds the body,
        // collider, renderer and Trail already in place.
        GameObject Ball<T>() where T : Pong, new()
        {
            GameObject ball = Make(typeof(T).Name);
            ball.AddComponent<Rigidbody2D>();
            ball.AddComponent<Collider2D>();
            ball.AddComponent<SpriteRenderer>().material = white;
            Make("Trail", ball.transform);
            ball.AddComponent<T>();
            return ball;
        }
        GameObject pong = Ball<Pong>();
        GameObject acceleration = Ball<Acceleration>();
        Set(acceleration.GetComponent<Acceleration>(), "arrow", Make("Arrow", acceleration.transform));
        GameObject neutron = Ball<Neutron>();
        GameObject cluster = Ball<Cluster>();
        // The cluster's ball is the Neutron prefab, which lies outside the cluster's hierarchy, so
        // cluster copies keep pointing at the prefab.
        Set(cluster.GetComponent<Cluster>(), "icon", Make("Icon", cluster.transform), "ball", neutron);
        // Resources.LoadAll with path Balls returns these three; Neutron lies outside the Balls/
        // prefix.
        Resources.Add("Balls/Pong", pong);
        Resources.Add("Balls/Acceleration", acceleration);
        Resources.Add("Balls/Cluster", cluster);
        Resources.Add("Neutron", neutron);

        paddlePrefab = Make("Paddle");
        Transform paddle = paddlePrefab.transform;
        // Kinematic, so Physics neither moves the paddle by velocity nor reports it as the body in
        // a trigger hit.
        paddlePrefab.AddComponent<Rigidbody2D>().isKinematic = true;
        // With a ball's default radius of 0.5, this 1.5 trigger catches a ball whose centre is
        // under 2 away, and the blade's 0.75 under 1.25; Physics passes a blade hit up to Paddle,
        // which holds the Rigidbody2D.
        Trigger(paddlePrefab, 1.5f);
        paddlePrefab.AddComponent<AudioSource>();
        Transform pivot = Make("Pivot", paddle).transform;
        Trigger(Make("Blade", pivot, 0, 1.5f), 0.75f);
        Transform sprite = Sprite(paddle, "Sprite", 0);
        Transform Sprite(Transform parent, string name, float y)
        {
            Transform t = Make(name, parent, 0, y).transform;
            t.gameObject.AddComponent<SpriteRenderer>();
            return t;
        }
        // bot is true on the prefab, and each copy starts with that value; View prints it as bot
        // or human.
        Set(paddlePrefab.AddComponent<Paddle>(), "anchor", Make("Anchor", paddle, -3, 0).transform, "pivot", pivot, "sprite", sprite,
            "spriteLeft", Sprite(sprite, "SpriteLeft", 1.5f), "spriteRight", Sprite(sprite, "SpriteRight", -1.5f), "dashWedge", Wedge(paddle),
            "clipSound", new AudioClip { name = "Clip" }, "boostSound", new AudioClip { name = "Boost" }, "sheathSound", new AudioClip { name = "Sheath" },
            "slideAnim", Curve(0, 0, 1, 1), "swingAnim", Curve(0, 0, 1, 1), "fadeAnim", Curve(0, 0, 1, 1), "bot", true);
        // Added after every child exists, so the whole paddle hierarchy leaves the scene.
        Resources.Add("Paddle", paddlePrefab);
    }

    private static Image Wedge(Transform paddle)
    {
        Image wedge = Make("Wedge", paddle).AddComponent<Image>();
        wedge.fillAmount = 0;
        return wedge;
    }

    private static void Trigger(GameObject owner, float radius)
    {
        Collider2D trigger = owner.AddComponent<Collider2D>();
        trigger.isTrigger = true;
        trigger.radius = radius;
    }

    /// <summary>
    /// The parent is set while the object still sits at the origin and the position is set after,
    /// so x and y are relative to the parent.
    /// </summary>
    private static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0)
    {
        GameObject made = new GameObject(name);
        made.transform.parent = parent;
        made.transform.localPosition = new Vector3(x, y, 0);
        return made;
    }

    private static AnimationCurve Curve(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));

    /// <summary>
    /// Takes name, value pairs; a name with no matching field makes GetField give null and SetValue
    /// throw, and so does a value of the wrong type.
    /// </summary>
    private static void Set(object target, params object[] fieldsAndValues)
    {
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
        {
            target.GetType().GetField((string)fieldsAndValues[i], Fields).SetValue(target, fieldsAndValues[i + 1]);
        }
    }

    private static object Get(object target, string field) => target.GetType().GetField(field, Fields).GetValue(target);
}
