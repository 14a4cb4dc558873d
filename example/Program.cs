// The host's part that Unity plays for this game, on the stand-ins in stubs/: builds the scenes TitleAndMenu and
// GameScene with the objects and values that the scripts look up, runs the frames and plays the player's part.
//   dotnet run --project example -- LEVEL PLAN   (PLAN: a letter a pitch, s swing, b bunt, - take)
//   dotnet run --project example -- hotelstory   (HotelStory's VirtualCameraSelector)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Static references filled by the two scene builders so that Run, Screen and the tests can
    /// reach the panels, texts and cameras. UnityEngine.Object's == counts a destroyed component as
    /// null, so once a scene load removes the menu's objects, menu == null holds again even though
    /// the field still points at the old component.
    /// </summary>
    public static MenuSystem menu;
    public static GameObject startPanel, menuPanel, resultPanel, scorePanel;
    public static Text scoreText, winText, goalText, homerunText, remainText, judgeText;
    public static CinemachineVirtualCamera mainCamera, subCamera;

    /// <summary>
    /// "hotelstory" as the first argument runs only the camera selector demo. Otherwise the first
    /// argument must be a whole number, or int.Parse throws, and the optional second argument is
    /// the plan, which defaults to empty so every pitch is taken.
    /// </summary>
    public static void Main(string[] args)
    {
        if (args[0] == "hotelstory")
        {
            HotelStory();
            return;
        }
        // Must come before Run, because LoadScene only stores the name and Frame later looks the
        // builder up in Engine.scenes.
        Register();
        Run(int.Parse(args[0]), args.Length > 1 ? args[1] : "");
    }

    public static void Register()
    {
        Engine.scenes["TitleAndMenu"] = TitleAndMenu;
        Engine.scenes["GameScene"] = GameScene;
    }

    // The player: start, the level, then for each pitch the next letter of plan; end on the result screen.
    public static void Run(int level, string plan)
    {
        // 400,300 is the middle of the 800x600 camera, so ScreenToWorldPoint gives no sideways
        // offset and the batter starts straight ahead.
        Input.mousePosition = new Vector3(400, 300, 0);
        // This only records the scene name: the first Engine.Frame builds TitleAndMenu at its end,
        // and the next one runs the Start methods.
        SceneManager.LoadScene("TitleAndMenu");
        // Holds the last status line printed, so a line is written only when the state changes,
        // not once per frame.
        string shown = "";
        GameObject ball = null;
        // pitches counts the distinct balls seen, which indexes the plan; holding counts the
        // frames left before the held keys are released.
        int pitches = 0, holding = 0;
        char swing = '-';
        // Nothing in this loop sets Engine.quit; the tests show menu.EndGame setting it, and here
        // EndGame is pressed only from the result panel.
        while (!Engine.quit)
        {
            Engine.Frame();
            string screen = Screen();
            if (screen != shown)
            {
                Console.WriteLine(shown = screen);
            }
            if (menu != null)
            {
                // One press per frame for whichever panel is showing: start panel to menu, menu
                // panel to the chosen level, result panel to end. While no panel is active,
                // nothing is pressed.
                if (startPanel.activeSelf)
                    menu.MenuView();
                else if (menuPanel.activeSelf)
                    menu.StartGame(level);
                else if (resultPanel.activeSelf)
                    menu.EndGame();
            }
            else if (GameObject.FindGameObjectWithTag("ball") is GameObject now)
            {
                // A ball other than the last one seen is a new pitch and takes the next plan
                // letter. Once the plan is used up, '-' takes every pitch, e.g. plan "ss" swings
                // at pitches 1 and 2 and takes the rest.
                if (now != ball)
                {
                    ball = now;
                    swing = pitches < plan.Length ? plan[pitches] : '-';
                    pitches++;
                }
                // a swing is timed at the ball, a bunt held out before it comes
                if (swing != '-' && now.transform.position.z - GameObject.Find("Target").transform.position.z < (swing == 's' ? 1 : 3))
                {
                    // 's' presses the mouse button once the ball is under 1 unit in front of the
                    // Target. Any other letter but '-' acts as a bunt: space at under 3 units.
                    // Resetting swing to '-' makes each ball trigger at most one press.
                    Input.held.Add(swing == 's' ? "mouse 0" : "space");
                    // The key stays down for 25 frames, 0.5 s at 0.02 s a frame, and is then
                    // released below.
                    holding = 25;
                    swing = '-';
                }
            }
            // Counts down only while a key is held and clears every held key at zero. This leaves
            // one frame with nothing held, so the next press reads as a new key-down.
            if (holding > 0 && --holding == 0)
            {
                Input.held.Clear();
            }
        }
    }

    static string Screen()
    {
        if (menu != null)
        {
            return "TitleAndMenu: " + (startPanel.activeSelf ? "start panel" : menuPanel.activeSelf ? "menu panel"
                : resultPanel.activeSelf ? "result panel " + scoreText.text + " " + winText.text : "");
        }
        // Also covers the first frames, before any scene is built, and the test runs after
        // Engine.Reset, where the old Text has been destroyed and compares equal to null.
        if (goalText == null)
        {
            return "";
        }
        return "GameScene: " + goalText.text + " | " + homerunText.text + " | " + remainText.text + " | " + judgeText.text
            + " | live: " + (subCamera.Priority > mainCamera.Priority ? "sub camera" : "main camera");
    }

    static void TitleAndMenu()
    {
        // AddComponent calls Awake at once, before Set fills its fields, so the menu's Awake sees
        // null panels. Its Start, called on the next Frame, sees them set.
        menu = new GameObject("MenuSystem").AddComponent<MenuSystem>();
        startPanel = Make("StartPanel", 0, 0, 0);
        menuPanel = Make("MenuPanel", 0, 0, 0);
        resultPanel = Make("ResultPanel", 0, 0, 0);
        // All three panels start hidden; showing one is left to the menu's own code.
        startPanel.SetActive(false);
        menuPanel.SetActive(false);
        resultPanel.SetActive(false);
        scoreText = new GameObject("ScoreText").AddComponent<Text>();
        winText = new GameObject("WinText").AddComponent<Text>();
        Set(menu, "StartPanel", startPanel, "MenuPanel", menuPanel, "ResultPanel", resultPanel, "ScoreText", scoreText, "WinText", winText);
    }

    static void GameScene()
    {
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        mainCamera = new GameObject("MainVirtualCamera").AddComponent<CinemachineVirtualCamera>();
        subCamera = new GameObject("SubVirtualCamera").AddComponent<CinemachineVirtualCamera>();
        scorePanel = Make("ScorePanel", 0, 0, 0);
        goalText = new GameObject("Goal").AddComponent<Text>();
        homerunText = new GameObject("Score").AddComponent<Text>();
        remainText = new GameObject("Remain").AddComponent<Text>();
        judgeText = new GameObject("Judge").AddComponent<Text>();
        manager.balltype = new List<int>();
        // levelnum 0 here; the scene-level test sets it to 4 through reflection to make the
        // scene's level win over the menu's.
        Set(manager, "levelnum", 0, "mainCamera", mainCamera, "subCamera", subCamera, "scorebackobject", scorePanel,
            "goalobject", goalText.gameObject, "scoreobject", homerunText.gameObject, "remainobject", remainText.gameObject, "judgeobject", judgeText.gameObject);
        // The MainCamera tag is how Camera.main finds this camera. At z -4 it looks along +z at
        // the Target's plane, z 0.
        Make("Main Camera", 0, 2, -4, null, "MainCamera").AddComponent<Camera>();

        GameObject player = Make("Player", -0.8f, 1, 0);
        Set(player.AddComponent<BatterController>(), "batcollisiontime", 1f);
        // Moved each physics step without gravity, but with no Collider on Player, Physics skips
        // its collision checks.
        player.AddComponent<Rigidbody>().useGravity = false;
        Make("Target", 0, 1, 0, player);
        GameObject bat = Make("Bat", 0, 1, 0, player, "Bat");
        Collider batBox = bat.AddComponent<Collider>();
        batBox.size = new Vector3(2, 1, 2);
        // A trigger box, so meeting a ball sends OnTrigger messages instead of stopping the ball.
        batBox.isTrigger = true;
        Set(bat.AddComponent<BatController>(), "Speed", 10f);
        bat.AddComponent<HingeJoint>();
        bat.AddComponent<BatControllerHinge>();

        GameObject pitcher = Make("Pitcher", 0, 1, 18);
        GameObject hand = Make("Hand", 0.5f, 2, 18, pitcher);
        hand.AddComponent<PitcherHandController>();
        // Prefabs are not in Engine.objects, so they are neither updated nor found by tag until a
        // copy is made by Instantiate.
        GameObject[] balls = { Ball<Ball1Controller>(), Ball<Ball2Controller>(), Ball<Ball3Controller>(), Ball<Ball4Controller>() };
        Set(balls[1].GetComponent<Ball2Controller>(), "banishtime", 0.4f);
        Set(balls[2].GetComponent<Ball3Controller>(), "addSpeed", 20f);
        Set(pitcher.AddComponent<PitcherController>(), "balls", balls, "BallPosition", Make("BallPosition", 0, 1, 17, pitcher), "hand", hand);

        // Ground is the only solid zone; the others only trigger. The Foul boxes, centred at x
        // ±130 and 200 wide, cover |x| from 30 to 230. Strike spans z -3.5 to -1.5, just behind
        // the Target at z 0.
        Zone("Ground", 0, -0.5f, 50, 400, 1, 400).isTrigger = false;
        Zone("Homerun", 0, 50, 130, 60, 100, 140);
        Zone("Hit", 0, 0.4f, 31.5f, 60, 0.8f, 57);
        Zone("Foul", -130, 50, 50, 200, 100, 400);
        Zone("Foul", 130, 50, 50, 200, 100, 400);
        Zone("Strike", 0, 1, -2.5f, 4, 4, 2);
    }

    static GameObject Ball<T>() where T : MonoBehaviour, new()
    {
        // Built as a prefab so AddComponent runs no Awake; each Instantiate copy runs Awake with
        // Speed and BatPower already set.
        GameObject ball = new GameObject(typeof(T).Name, true) { tag = "ball" };
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<Collider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        ball.AddComponent<MeshRenderer>();
        Set(ball.AddComponent<T>(), "Speed", 1000f, "BatPower", 1000f);
        return ball;
    }

    static Collider Zone(string tag, float x, float y, float z, float width, float height, float depth)
    {
        Collider box = Make(tag, x, y, z, null, tag).AddComponent<Collider>();
        box.size = new Vector3(width, height, depth);
        box.isTrigger = true;
        return box;
    }

    static GameObject Make(string name, float x, float y, float z, GameObject parent = null, string tag = "Untagged")
    {
        GameObject made = new GameObject(name) { tag = tag };
        // The parent is set before the position, and the position setter converts to local
        // coordinates, so x, y, z are always world coordinates, e.g. Hand at z 18 under Pitcher at
        // z 18 gets a local z of 0.
        made.transform.parent = parent?.transform;
        made.transform.position = new Vector3(x, y, z);
        return made;
    }

    // Sets the [SerializeField] fields as Unity's loader does: pairs of field name and value.
    static void Set(object target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            // A misspelled name makes GetField return null, so SetValue throws. The value's type
            // must match the field's, which is why floats are passed as 1f and not 1.
            target.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
        }
    }

    // HotelStory's camera selector: its list and priorities set as its scene would, then each camera in turn.
    public static VirtualCameraSelector Selector(CinemachineVirtualCamera[] cameras)
    {
        // Fields are set on a prefab so that the Awake run by Instantiate on the copy already sees
        // the list and priorities. The copy is shallow, so it shares the cameras array.
        GameObject prefab = new GameObject("VirtualCameraSelector", true);
        Set(prefab.AddComponent<VirtualCameraSelector>(), "_virtualCameraList", cameras, "_unselectedPriority", 1, "_selectedPriority", 20);
        return UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity).GetComponent<VirtualCameraSelector>();
    }

    static void HotelStory()
    {
        CinemachineVirtualCamera[] cameras = Enumerable.Range(0, 3).Select(i => new GameObject("Camera" + i).AddComponent<CinemachineVirtualCamera>()).ToArray();
        VirtualCameraSelector selector = Selector(cameras);
        Action<string> print = when => Console.WriteLine(when + ": camera " + selector.CurrentCameraNum() + ", priorities " + string.Join(" ", cameras.Select(c => c.Priority)));
        print("after Awake");
        // Visits Camera1, Camera2, Camera0 and then LobbyCamera, which is not in the list.
        foreach (CinemachineVirtualCamera next in cameras.Skip(1).Append(cameras[0]).Append(new GameObject("LobbyCamera").AddComponent<CinemachineVirtualCamera>()))
        {
            selector.ChangeCamera(next);
            print("ChangeCamera(" + next.gameObject.name + ")");
        }
    }
}
