/*
 * This ball speeds up on its way to the plate. After the initial push from Start, FixedUpdate adds
 * a further -z force of addSpeed on every physics step until the bat connects. Meanwhile
 * FixedUpdate keeps the contact weight and angle current. On contact the ball's velocity is
 * zeroed, so the launch depends only on the bat force. The verdict triggers, ball count and camera
 * switching match the other ball controllers.
 */
using UnityEngine;

public class Ball3Controller : MonoBehaviour
{
    [SerializeField]
    private float Speed = 5;
    [SerializeField]
    private float addSpeed = 0.1f;
    [SerializeField]
    private float BatPower = 5;
    Transform targetpos;
    Rigidbody rb;
    bool alreadyJudged;
    float xtargetdis;
    float ytargetdis;
    float battingweight;
    float batrad;
    BatterController batter;
    PitcherController pitcher;
    [System.NonSerialized]
    public bool isHitted;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        rb.useGravity = false;
        Vector3 force = new Vector3(Random.Range(-1.0f, 1.0f), 0, -Speed);
        rb.AddForce(force);
        batter = GameObject.Find("Player").GetComponent<BatterController>();
        targetpos = GameObject.Find("Target").transform;
        pitcher = GameObject.Find("Pitcher").GetComponent<PitcherController>();
    }

    void FixedUpdate()
    {
        xtargetdis = Mathf.Abs(transform.position.x - targetpos.position.x);
        // A ball exactly on the target's x line gets weight 1, and one xbatrange away gets 0. For
        // example, xbatrange 1 and 0.4 off gives 0.6.
        battingweight = (batter.xbatrange - xtargetdis) / batter.xbatrange;
        ytargetdis = transform.position.z - targetpos.position.z;
        batrad = ytargetdis * Mathf.PI / (2 * batter.ybatrange);
        // The extra push stops once the ball is hit, so the acceleration never adds to the batted
        // flight. With addSpeed 0.1 and a 50 Hz physics step, the ball gains 5 units of force per
        // second toward the plate.
        if (!isHitted)
        {
            Vector3 force = new Vector3(0, 0, -addSpeed);
            rb.AddForce(force);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // A hit ball touching the ground before any zone is judged with the same text as the Foul
        // branch.
        if (collision.gameObject.tag == "Ground" && isHitted && !alreadyJudged)
        {
            alreadyJudged = true;
            GameManager.instance.judge = "ファール";
            Invoke("destroyBall", 2);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Bat" && !isHitted && batter.swing)
        {
            rb.useGravity = true;
            isHitted = true;
            // The accumulated pitch speed varies with flight time, so it is cleared rather than
            // offset by a fixed push. That way batted balls leave at the same speed however long
            // they accelerated.
            rb.velocity = Vector3.zero;
            // The force is BatPower*battingweight times (-sin batrad, 1, cos batrad). With
            // BatPower 5, weight 1 and batrad 0 it is (0, 5, 5).
            Vector3 force = new Vector3(BatPower * battingweight * -Mathf.Sin(batrad), BatPower * battingweight, BatPower * battingweight * Mathf.Cos(batrad));
            rb.AddForce(force);
            GameManager.instance.changeSubCamera();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Homerun")
        {
            if (isHitted && !alreadyJudged)
            {
                alreadyJudged = true;
                GameManager.score++;
                GameManager.instance.judge = "ホームラン";
                Invoke("destroyBall", 2);
            }
        }
        else if(other.gameObject.tag == "Foul")
        {
            if (isHitted && !alreadyJudged)
            {
                alreadyJudged = true;
                GameManager.instance.judge = "ファール";
                Invoke("destroyBall", 2);
            }
        }
        else if (other.gameObject.tag == "Hit")
        {
            if (isHitted && !alreadyJudged)
            {
                alreadyJudged = true;
                GameManager.instance.judge = "ヒット";
                Invoke("destroyBall", 2);
            }
        }
        else if (other.gameObject.tag == "Strike")
        {
            // This branch judges only unhit balls. The alreadyJudged guard also blocks a second
            // verdict from another zone.
            if (isHitted == false && !alreadyJudged)
            {
                alreadyJudged = true;
                GameManager.instance.judge = "ストライク";
                Invoke("destroyBall", 2);
            }
        }
    }

    private void destroyBall()
    {
        pitcher.canThrow = true;
        // This step either spends one remaining ball or, when none are left, sets the static
        // game-over flag.
        if (GameManager.instance.remain > 0)
        {
            GameManager.instance.remain--;
        }
        else
        {
            GameManager.gameover = true;
        }
        GameManager.instance.returnMainCamera();
        Destroy(gameObject);
    }
}
