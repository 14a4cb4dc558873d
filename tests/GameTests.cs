/*
 * Plays the example's two scenes frame by frame through Engine.Frame, pressing keys through
 * Input.held and asserting on Program's static references, GameManager's statics and the objects
 * found by name or tag. The helpers wait on conditions with a frame cap, press a key by the ball's
 * distance to the Target, or run Program.Run whole on a task. All tests share static engine state,
 * so parallel runs are turned off and the constructor clears that state before each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scenes on the stand-in's frames, from a cleared scene and a seeded Random.
public class GameTests
{
    /// <summary>
    /// The middle of the 800x600 camera, which puts the batter straight ahead.
    /// </summary>
    static readonly Vector3 centre = new Vector3(400, 300, 0);

    public GameTests()
    {
        Engine.Reset();
        // gameover is a static on GameManager that Engine.Reset does not touch, so a finished game
        // would leak into the next test.
        GameManager.gameover = false;
        UnityEngine.Random.InitState(1);
        Input.mousePosition = centre;
        // Needed because LoadScene names are looked up in Engine.scenes; registering again just
        // overwrites the same two entries.
        Program.Register();
    }

    static void Frames(int count)
    {
        for (int frame = 0; frame < count; frame++)
        {
            Engine.Frame();
        }
    }

    static void Until(Func<bool> condition)
    {
        // The condition is checked before each frame, so a condition that already holds runs no
        // frame. 5000 frames at 0.02 s are the 100 s in the message.
        for (int frame = 0; !condition(); frame++)
        {
            Assert.True(frame < 5000, "waited 100 s");
            Engine.Frame();
        }
    }

    // From the title, as the player does: the menu, then the level.
    static void StartGame(int level)
    {
        SceneManager.LoadScene("TitleAndMenu");
        // The first frame builds the title scene at its end; the second calls Start on its
        // behaviours, after which the panels are in their first state.
        Frames(2);
        Program.menu.MenuView();
        Program.menu.StartGame(level);
        Frames(2);
    }

    static GameObject NextBall(GameObject last = null)
    {
        // A destroyed last ball compares equal to null, but a live new ball still differs from it,
        // so this waits for a fresh pitch.
        Until(() => GameObject.FindGameObjectWithTag("ball") is GameObject ball && ball != last);
        return GameObject.FindGameObjectWithTag("ball");
    }

    /// <summary>
    /// Waits until the ball is less than reach in front of the Target along z, e.g. reach 1 is the
    /// swing timing Program.Run uses.
    /// </summary>
    static void Near(GameObject ball, float reach) => Until(() => ball.transform.position.z - GameObject.Find("Target").transform.position.z < reach);

    // Holds key from when the ball is within reach of the Target until the call.
    static string Call(GameObject ball, string key, float reach)
    {
        Near(ball, reach);
        Input.held.Add(key);
        // The key stays held until the judge string is no longer empty, so it is down through the
        // whole contact.
        Until(() => GameManager.instance.judge != "");
        Input.held.Clear();
        return GameManager.instance.judge;
    }

    // The example's whole run, which ends when the player clicks end on the result screen.
    static void Run(int level, string plan) => Assert.True(System.Threading.Tasks.Task.Run(() => Program.Run(level, plan)).Wait(60000), "no result screen");

    static bool MainLive() => Program.mainCamera.Priority > Program.subCamera.Priority;

    [Fact]
    public void TitleOpensOnTheStartPanelAndTheMenuStartsTheLevel()
    {
        SceneManager.LoadScene("TitleAndMenu");
        Frames(2);
        Assert.True(Program.startPanel.activeSelf);
        Assert.False(Program.menuPanel.activeSelf || Program.resultPanel.activeSelf);
        Program.menu.MenuView();
        Assert.True(Program.menuPanel.activeSelf);
        Assert.False(Program.startPanel.activeSelf || Program.resultPanel.activeSelf);
        Program.menu.EndGame();
        // The flag is only read by loops such as Program.Run, so these frames keep running and the
        // menu can still start a level.
        Assert.True(Engine.quit);
        Program.menu.StartGame(3);
        Frames(2);
        // Loading GameScene destroyed the menu component, which now compares equal to null.
        Assert.True(Program.menu == null);
        Assert.Equal(3, GameManager.level);
        Assert.Equal("   目標   :19本", Program.goalText.text);
    }

    [Fact]
    public void ResultScreenCountsHomerunsAndTellsWhetherTheGoalWasMet()
    {
        Run(1, "sss");
        Assert.True(Program.resultPanel.activeSelf);
        Assert.Equal("ホームラン:3本", Program.scoreText.text);
        Assert.Equal("ステージクリア!", Program.winText.text);
        Engine.Reset();
        Run(1, "ss");
        Assert.Equal("ホームラン:2本", Program.scoreText.text);
        Assert.Equal("ノルマ失敗、残念！", Program.winText.text);
    }

    [Fact]
    public void SceneLevelOverridesTheMenusAndNoBallTypesMeansTheFirstBall()
    {
        GameManager.level = 1;
        SceneManager.LoadScene("GameScene");
        Engine.Frame();
        // Set after the first frame built GameScene and ran Awake, but before the next frame's
        // Start, so GameManager sees 4 from then on.
        typeof(GameManager).GetField("levelnum", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(GameManager.instance, 4);
        Frames(2);
        Assert.Equal(4, GameManager.level);
        Assert.Equal(new List<int> { 1, 4 }, GameManager.instance.balltype);
        Assert.Equal("   目標   :28本", Program.goalText.text);
        Assert.Equal("   残り   :39球", Program.remainText.text);

        Engine.Reset();
        GameManager.level = 0;
        SceneManager.LoadScene("GameScene");
        Frames(2);
        // With level 0 and an empty balltype list, the test expects only ball type 0.
        Assert.Equal(new List<int> { 0 }, GameManager.instance.balltype);
    }

    [Fact]
    public void GameEndsWhenTheBallsRunOutAndASecondGameFollows()
    {
        StartGame(1);
        int pitches = 0;
        GameObject ball = null;
        Until(() =>
        {
            if (GameObject.FindGameObjectWithTag("ball") is GameObject now && now != ball)
            {
                ball = now;
                pitches++;
            }
            return GameManager.gameover;
        });
        // Level 1 throws 10 pitches, none of them hit, since no key is pressed.
        Assert.Equal(10, pitches);
        Frames(2);
        Assert.Equal("   残り   :0球", Program.remainText.text);
        Assert.Equal("ゲーム終了", Program.judgeText.text);
        Assert.False(GameManager.win);
        // After 98 frames, 1.96 s past the game's end, the title scene is still not back; by 102
        // frames its result panel shows.
        Frames(96);
        Assert.True(Program.menu == null);
        Frames(4);
        Assert.True(Program.resultPanel.activeSelf);

        Program.menu.MenuView();
        Program.menu.StartGame(2);
        Frames(2);
        Assert.True(GameManager.instance != null);
        Assert.False(GameManager.gameover);
        Assert.Equal("   目標   :8本", Program.goalText.text);
        Assert.Equal("   残り   :19球", Program.remainText.text);
    }

    [Fact]
    public void PitcherThrowsTheLevelsBallsAfterCooltimeOneAtATime()
    {
        StartGame(4);
        float start = Time.time;
        Transform hand = GameObject.Find("Hand").transform;
        // 95 frames are 1.9 s: by then the hand has turned to -180, and the first ball comes at
        // about 3 s, 150 frames.
        Frames(95);
        Assert.Equal(-180, hand.eulerAngles.y);
        GameObject ball = NextBall();
        Assert.InRange(Time.time - start, 2.95f, 3.05f);
        Assert.Equal(17, ball.transform.position.z, 0);
        Assert.Same(ball.transform, Program.subCamera.Follow);
        Frames(55);
        Assert.Equal(0, hand.eulerAngles.y);

        HashSet<Type> kinds = new HashSet<Type>();
        for (int pitch = 0; pitch < 6; pitch++)
        {
            kinds.Add(ball.GetComponent<MonoBehaviour>().GetType());
            GameObject next = NextBall(ball);
            // The previous ball is destroyed by the time the next one is found, so at most one
            // ball is in play.
            Assert.True(ball == null);
            ball = next;
        }
        // With Random seeded at 1, level 4's first seven pitches are of these two kinds only.
        Assert.Equal(new HashSet<Type> { typeof(Ball1Controller), typeof(Ball2Controller) }, kinds);

        PitcherController pitcher = GameObject.Find("Pitcher").GetComponent<PitcherController>();
        // Forcing remain to 0 ends the game. Afterwards the pitcher is ready to throw, but no new
        // ball appears.
        GameManager.instance.remain = 0;
        Until(() => GameManager.gameover);
        Frames(50);
        Assert.True(pitcher.canThrow);
        Assert.True(GameObject.FindGameObjectWithTag("ball") == null);
    }

    [Fact]
    public void BatterFollowsTheMouseWithinItsRangeAndSwingsOnClickOrSpace()
    {
        StartGame(1);
        Transform target = GameObject.Find("Target").transform;
        BatterController batter = GameObject.Find("Player").GetComponent<BatterController>();
        Input.mousePosition = new Vector3(465, 300, 0);
        Engine.Frame();
        Assert.Equal(0.5, target.position.x, 2);
        // 3000 px would put the target far to the right, but it stops at x 5, the edge of its
        // range, while 465 px, 65 px right of centre, gives 0.5.
        Input.mousePosition = new Vector3(3000, 300, 0);
        Engine.Frame();
        Assert.Equal(5, target.position.x, 3);

        Input.held.Add("mouse 0");
        Engine.Frame();
        Assert.True(batter.swing);
        Input.held.Clear();
        Engine.Frame();
        Assert.False(batter.swing);
        Input.held.Add("mouse 0");
        // A held click keeps swing true through about 50 frames, one second, and false by frame
        // 53, so holding does not extend the swing.
        Frames(49);
        Assert.True(batter.swing);
        Frames(3);
        Assert.False(batter.swing);
        Input.held.Clear();
        Engine.Frame();
        Input.held.Add("space");
        Engine.Frame();
        Assert.True(batter.swing);
    }

    [Fact]
    public void BatsTurnOpenOnAClickBackOnReleaseAndOutForABunt()
    {
        StartGame(1);
        Transform bat = GameObject.Find("Bat").transform;
        HingeJoint hinge = bat.GetComponent<HingeJoint>();
        Assert.Equal(-90, hinge.spring.targetPosition);
        Input.held.Add("mouse 0");
        Frames(20);
        Assert.Equal(-180, bat.eulerAngles.y);
        Assert.Equal(75, hinge.spring.targetPosition);
        Input.held.Clear();
        Frames(20);
        Assert.Equal(0, bat.eulerAngles.y);
        Assert.Equal(-90, hinge.spring.targetPosition);

        Input.held.Add("space");
        Frames(20);
        Assert.Equal(-90, bat.eulerAngles.y);
        Assert.Equal(0, hinge.spring.targetPosition);
        Input.held.Clear();
        Frames(20);
        Assert.Equal(0, bat.eulerAngles.y);
        Assert.Equal(-90, hinge.spring.targetPosition);

        // At its default Speed of 1 the bunt still turns the bat 90 degrees.
        Transform slowBat = new GameObject("Bat").AddComponent<BatController>().transform;
        Input.held.Add("space");
        Frames(100);
        Assert.Equal(-90, slowBat.eulerAngles.y);
        Input.held.Clear();
        Frames(100);
        Assert.Equal(0, slowBat.eulerAngles.y);
    }

    [Fact]
    public void EachKindOfBallFliesToTheBatterAsItsScriptSays()
    {
        StartGame(1);
        GameObject ball = null;
        List<Vector3> flight = new List<Vector3>();
        List<float> speeds = new List<float>();
        for (int kind = 0; kind < 4; kind++)
        {
            // Set before waiting for the next ball, so that pitch is of this kind.
            GameManager.instance.balltype = new List<int> { kind };
            ball = NextBall(ball);
            Rigidbody body = ball.GetComponent<Rigidbody>();
            flight.Clear();
            speeds.Clear();
            Until(() =>
            {
                flight.Add(ball.transform.position);
                speeds.Add(-body.velocity.z);
                return GameManager.instance.judge != "";
            });
            // No key is pressed, so every kind reaches the strike call.
            Assert.Equal("ストライク", GameManager.instance.judge);
            switch (kind)
            {
                case 0:
                    Assert.Equal(20, speeds.Last(), 2);
                    Assert.NotEqual(0, body.velocity.x);
                    break;
                case 2:
                    Assert.True(speeds.Last() > speeds[2] + 10);
                    break;
                case 3:
                    Assert.All(flight, p => Assert.InRange(p.x, -0.5f, 0.5f));
                    Assert.True(flight.Max(p => p.x) - flight.Min(p => p.x) > 0.5f);
                    break;
            }
        }

        // the vanishing ball: seen, then gone after banishtime, seen again once hit
        GameManager.instance.balltype = new List<int> { 1 };
        ball = NextBall(ball);
        Material material = ball.GetComponent<MeshRenderer>().material;
        Frames(2);
        Assert.Equal(1, material.color.a);
        // 22 frames, 0.44 s, are past the 0.4 s banishtime set in GameScene, so the alpha has
        // dropped to 0.
        Frames(20);
        Assert.Equal(0, material.color.a);
        Near(ball, 1);
        Input.held.Add("mouse 0");
        Until(() => ball.GetComponent<Ball2Controller>().isHitted);
        Assert.Equal(1, material.color.a);
    }

    [Fact]
    public void SwingsAndTakesReachEveryCallAndTheBallGoesTwoSecondsLater()
    {
        StartGame(1);
        GameManager.instance.balltype = new List<int> { 0 };
        GameObject ball = NextBall();
        int remain = GameManager.instance.remain;
        Assert.Equal("ホームラン", Call(ball, "mouse 0", 1));
        Assert.Equal(1, GameManager.score);
        // The ball is still there 1.98 s after the call and gone by 2.02 s, and remain has dropped
        // by one.
        Frames(99);
        Assert.True(ball != null);
        Frames(2);
        Assert.True(ball == null);
        Assert.Equal(remain - 1, GameManager.instance.remain);

        // met off the bat's middle
        Input.mousePosition = new Vector3(465, 300, 0);
        ball = NextBall(ball);
        Assert.Equal("ヒット", Call(ball, "mouse 0", 1));

        // met at the bat's tip, it drops short of the field
        Input.mousePosition = new Vector3(517, 300, 0);
        ball = NextBall(ball);
        Assert.Equal("ファール", Call(ball, "mouse 0", 1));
        Assert.InRange(ball.transform.position.z, 0, 3);

        // a bunt held out early meets the ball at the bat's front and pulls it aside
        Input.mousePosition = centre;
        ball = NextBall(ball);
        Assert.Equal("ファール", Call(ball, "space", 3));
        // The Foul boxes begin at |x| 30, so a bunt pulled to beyond 29 has reached one.
        Assert.True(Mathf.Abs(ball.transform.position.x) > 29);

        ball = NextBall(ball);
        // With no key pressed the ball is called a strike, and the score stays at the one homerun.
        Until(() => GameManager.instance.judge != "");
        Assert.Equal("ストライク", GameManager.instance.judge);
        Assert.Equal(1, GameManager.score);
    }

    [Fact]
    public void AHitIsFollowedByTheSubCameraUntilTheCall()
    {
        StartGame(1);
        GameManager.instance.balltype = new List<int> { 0 };
        GameObject ball = NextBall();
        Assert.True(MainLive());
        Near(ball, 1);
        Input.held.Add("mouse 0");
        Until(() => ball.GetComponent<Ball1Controller>().isHitted);
        Assert.False(MainLive());
        Assert.Same(ball.transform, Program.subCamera.Follow);
        Assert.False(Program.scorePanel.activeSelf);
        // After the call the ball is destroyed; the main camera is live again and the score panel
        // is back.
        Until(() => ball == null);
        Assert.True(MainLive());
        Assert.True(Program.scorePanel.activeSelf);
    }
}
