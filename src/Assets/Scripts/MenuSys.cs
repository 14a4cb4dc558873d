/*
 * The title-and-menu scene uses this script to choose which of its three panels to show. If the
 * static GameManager.gameover flag is set on arrival, it shows the result panel with the last
 * score and a win or lose message. Otherwise it shows the start panel. The button handlers switch
 * panels, start a level or quit.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuSystem : MonoBehaviour
{
    [SerializeField]
    private GameObject StartPanel;
    [SerializeField]
    private GameObject MenuPanel;
    [SerializeField]
    private GameObject ResultPanel;
    [SerializeField]
    private Text ScoreText;
    [SerializeField]
    private Text WinText;
    int score;

    // Start is called before the first frame update
    void Start()
    {
        if(GameManager.gameover)
        {
            // The flag is cleared immediately, so a later visit to this scene opens on the start
            // panel.
            GameManager.gameover = false;
            ResultView();
            score = GameManager.score;
            ScoreText.text = "ホームラン:" + score + "本";
            if(GameManager.win)
                WinText.text = "ステージクリア!";
            else
                WinText.text = "ノルマ失敗、残念！";
        }
        else
        {
            StartView();
        }
    }
    public void StartView()
    {
        StartPanel.SetActive(true);
        ResultPanel.SetActive(false);
        MenuPanel.SetActive(false);
    }

    public void ResultView()
    {
        ResultPanel.SetActive(true);
        StartPanel.SetActive(false);
        MenuPanel.SetActive(false);
    }

    public void MenuView()
    {
        ResultPanel.SetActive(false);
        StartPanel.SetActive(false);
        MenuPanel.SetActive(true);
    }

    public void StartGame(int lev)
    {
        // LoadScene completes on a later frame, so the level assignment below is still in place
        // when the new scene's GameManager.Start reads it.
        UnityEngine.SceneManagement.SceneManager.LoadScene("GameScene");
        GameManager.level = lev;
    }

    public void EndGame()
    {
        // Application.Quit has no effect in the editor.
        Application.Quit();
    }
}
