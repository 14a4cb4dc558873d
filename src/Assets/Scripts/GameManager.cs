/*
 * GameManager is a single game-session object that survives scene loads. In Start it applies the
 * level's goal, ball count and allowed ball types. Every frame it refreshes the HUD texts from the
 * static score and the remain and judge fields that the ball and pitcher controllers write. When
 * the balls run out or gameover is raised, it sets win from score versus goal and returns to the
 * menu scene. The ball controllers also call its camera methods to switch between the main and
 * follow cameras.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    [SerializeField]
    private int goal;
    [SerializeField]
    private int ballnum;
    [SerializeField]
    public List<int> balltype;
    [SerializeField]
    private int levelnum;
    public static int level;
    [System.NonSerialized]
    public static int score;
    [System.NonSerialized]
    public int remain;
    [System.NonSerialized]
    public string judge = "";
    [System.NonSerialized]
    public static bool win;
    [System.NonSerialized]
    public static bool gameover = false;
    [SerializeField]
    private CinemachineVirtualCamera mainCamera;
    [SerializeField]
    private CinemachineVirtualCamera subCamera;
    public GameObject Canvas;
    public static GameManager instance;
    [SerializeField]
    private GameObject goalobject;
    [SerializeField]
    private GameObject scoreobject;
    [SerializeField]
    private GameObject remainobject;
    [SerializeField]
    private GameObject scorebackobject;
    [SerializeField]
    private GameObject judgeobject;
    private Text goaltext;
    private Text scoretext;
    private Text remaintext;
    private Text judgetext;

    void Awake()
    {
        // A second copy created by a later scene load destroys itself, so instance always points
        // to the first one.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        goaltext = goalobject.GetComponent<Text>();
        scoretext = scoreobject.GetComponent<Text>();
        remaintext = remainobject.GetComponent<Text>();
        judgetext = judgeobject.GetComponent<Text>();
        mainCamera.Priority = 100;
        subCamera.Priority = 0;
        // A positive inspector levelnum overrides the static level set by the menu. With levelnum
        // 0, the menu's choice is used.
        if (levelnum > 0)
        {
            level = levelnum;
        }
        // Each level fixes the goal, the ball count and the prefab indexes the pitcher may pick.
        // For example, level 3 means 19 home runs from 35 balls using types 0 and 3. Any other
        // level keeps the inspector values.
        switch (level)
        {
            case 1:
                goal = 3;
                ballnum = 10;
                balltype = new List<int>() { 0, 1 };
                break;
            case 2:
                goal = 8;
                ballnum = 20;
                balltype = new List<int>() { 0, 2 };
                break;
            case 3:
                goal = 19;
                ballnum = 35;
                balltype = new List<int>() { 0, 3 };
                break;
            case 4:
                goal = 28;
                ballnum = 40;
                balltype = new List<int>() { 1, 4 };
                break;
            case 5:
                goal = 40;
                ballnum = 50;
                balltype = new List<int>() { 0, 1, 2, 3, 4 };
                break;
        }
        score = 0;
        remain = ballnum;
        win = false;
        gameover = false;
        // If the list is empty, this falls back to prefab index 0, so the pitcher's random pick
        // always has an entry.
        if (balltype.Count < 1)
        {
            balltype = new List<int>() { 0 };
        }
    }

    void Update()
    {
        goaltext.text = "   目標   :" + goal + "本";
        scoretext.text = "ホームラン:" + score + "本";
        remaintext.text = "   残り   :" + remain + "球";
        judgetext.text = judge;
        // remain below zero also ends the game.
        if (remain < 0 || gameover)
        {
            gameover = true;
            // A win is either an existing win flag or a score that meets the goal. For example, 19
            // home runs against a goal of 19 is a win.
            if (score >= goal || win)
            {
                win = true;
            }
            else
            {
                win = false;
            }
            judge = "ゲーム終了";
            Invoke("GotoMenu", 2);
        }
    }

    private void GotoMenu()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("TitleAndMenu");
        // Destroying the object makes the static instance compare equal to null under Unity's
        // object equality. A GameManager in the next game scene can then claim it in Awake.
        Destroy(gameObject);
    }

    public void changeSubCamera()
    {
        // The Cinemachine brain shows the live virtual camera with the highest priority, so
        // swapping 100 and 0 switches the view to the sub camera.
        mainCamera.Priority = 0;
        subCamera.Priority = 100;
        scorebackobject.SetActive(false);
    }

    public void returnMainCamera()
    {
        mainCamera.Priority = 100;
        subCamera.Priority = 0;
        scorebackobject.SetActive(true);
    }

    public void SetSubCameraAim(string tag)
    {
        // The first object with the tag is used. If none exists, FindGameObjectWithTag returns
        // null and the transform access throws.
        subCamera.Follow = GameObject.FindGameObjectWithTag(tag).transform;
    }
}
