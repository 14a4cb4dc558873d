/*
 * The pitcher runs the throw cycle. Whenever canThrow is true and the game is not over, it clears
 * the judge text and starts the hand animation. After cooltime seconds it spawns a random allowed
 * ball prefab at BallPosition. The ball's destroyBall sets canThrow back to true, which starts the
 * next cycle.
 */
using UnityEngine;

public class PitcherController : MonoBehaviour
{
    [SerializeField]
    private GameObject[] balls;
    private float lancherTimer;
    [SerializeField]
    private float cooltime = 3f;
    [SerializeField]
    private GameObject BallPosition;
    [SerializeField]
    private GameObject hand;
    PitcherHandController handcont;
    [System.NonSerialized]
    public bool canThrow = true;

    // Start is called before the first frame update
    void Start()
    {
        GameManager.instance.remain--;
        handcont = hand.GetComponent<PitcherHandController>();
    }

    void FixedUpdate()
    {
        // This runs every physics step, but canThrow is cleared on the first pass, so only one
        // pitch is scheduled per cycle.
        BallLancher();
    }
    //ボールの投擲
    private void BallLancher()
    {
        if (!GameManager.gameover)
        {
            if (canThrow)
            {
                GameManager.instance.judge = "";
                // With the default cooltime of 3, the ball appears 3 seconds after the previous
                // ball was destroyed.
                Invoke("pitchBall", cooltime);
                canThrow = false;
                handcont.startpitch();
            }
        }
    }

    private void pitchBall()
    {
        GameObject obj = null;
        // The integer overload of Random.Range excludes the upper bound, so every index in
        // balltype can be picked. For example, the list {0, 3} gives prefab 0 or prefab 3 with
        // equal chance.
        int type = GameManager.instance.balltype[Random.Range(0, GameManager.instance.balltype.Count)];
        Debug.Log(type);
        // A type without a matching prefab falls back to prefab 0.
        if(0<=type && type<balls.Length)
            obj = balls[type];
        else
            obj = balls[0];
        Instantiate(obj, BallPosition.gameObject.transform.position, Quaternion.identity);
        // The sub camera follows the first object tagged "ball", which is the new ball if its
        // prefab carries that tag.
        GameManager.instance.SetSubCameraAim("ball");
        handcont.defalutform();
    }



}
