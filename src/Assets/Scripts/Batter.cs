/*
 * The batter follows the mouse on the horizontal plane, is kept within a box around its start
 * position, and sets the swing flag that every ball controller checks on bat contact. xbatrange
 * and ybatrange are read by the balls to scale and aim the hit. swing turns on with a click or
 * while space is held. It turns off on release, or once batcount reaches batcollisiontime seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class BatterController : MonoBehaviour
{
    [SerializeField]
    private float Speed = 5;
    [SerializeField]
    private float xmoverange = 5;
    [SerializeField]
    private float ymoverange = 5;
    public float xbatrange = 1;
    public float ybatrange = 1;
    [SerializeField]
    private float batcollisiontime = 5;
    float x_input;
    float y_input;
    Rigidbody rb;
    Vector3 startpos;
    Vector3 nowpos;
    [System.NonSerialized]
    public bool swing;
    float batcount;
    Transform targetpos;

    BatController bat;


    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        startpos = transform.position;
        targetpos = GameObject.Find("Target").transform;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 mouse = Input.mousePosition;
        // This projects the cursor to a point 4 units in front of the main camera. The y value is
        // then replaced with the batter's own height.
        Vector3 result = Camera.main.ScreenToWorldPoint(new Vector3(mouse.x, mouse.y, 4f));
        result.y = transform.position.y;
        // Subtracting the batter-to-target offset moves the batter so that, with that offset
        // unchanged, the target lands on the cursor point.
        transform.position = result - (targetpos.position - transform.position);

        // The test uses nowpos as it was after the previous frame's clamp. After clamping, nowpos
        // is always within range, so this branch runs again on the next frame.
        if (Mathf.Abs(nowpos.x) <= xmoverange && Mathf.Abs(nowpos.z) <= ymoverange)
        {
            nowpos = transform.position - startpos;
            // With xmoverange 5 and a cursor 7 units right of the start, x is clamped to 5.
            nowpos.x = Mathf.Clamp(nowpos.x, -xmoverange, xmoverange);
            nowpos.z = Mathf.Clamp(nowpos.z, -ymoverange, ymoverange);
            transform.position = nowpos + startpos;
        }
        else
        {
            rb.velocity = new Vector3(0, 0, 0);
        }

        if (Input.GetMouseButtonDown(0))
        {
            swing = true;
        }
        else if (Input.GetMouseButtonUp(0) || batcount >= batcollisiontime)
        {
            swing = false;
            batcount = 0;
        }
        if(swing)
        {
            batcount += Time.deltaTime;
        }

        // This runs after the reset, so while space is held swing is true every frame. The timer
        // still resets whenever it reaches batcollisiontime.
        if (Input.GetKey("space"))
        {
            swing = true;
        }
    }
}
