/*
 * The bat is swung through a HingeJoint spring instead of direct rotation. Each input handler sets
 * the spring strength, damper and target angle, and the physics engine then drives the bat toward
 * that angle. Start closes the bat first, so it begins at closeAngle.
 */
using UnityEngine;

public class BatControllerHinge : MonoBehaviour
{
    public float spring = 40000f;
    public float damper = 1000f;
    public float openAngle = 75;
    public float closeAngle = -90;
    public float bantAngle;

    private HingeJoint hj;
    private JointSpring spr;
    private Vector3 batterpos;

    // Start is called before the first frame update
    void Start()
    {
        hj = GetComponent<HingeJoint>();
        // JointSpring is a struct, so spr is a copy. Every change must be written back through
        // hj.spring, as each method below does, or the joint keeps its old settings.
        spr = hj.spring;
        spr.targetPosition = closeAngle;
        closeBat();
        batterpos = transform.parent.position;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            openBat();
        }
        if (Input.GetMouseButtonUp(0))
        {
            closeBat();
        }
        if (Input.GetKeyDown("space"))
        {
            Bant();
        }
        if (Input.GetKeyUp("space"))
        {
            // Releasing space returns to closeAngle, so the bunt and the swing share the same rest
            // position.
            closeBat();
        }
    }

    public void openBat()
    {
        spr.spring = spring;
        spr.damper = damper;
        spr.targetPosition = openAngle;
        hj.spring = spr;
    }

    public void closeBat()
    {
        spr.spring = spring;
        spr.damper = damper;
        spr.targetPosition = closeAngle;
        hj.spring = spr;
    }

    public void Bant()
    {
        spr.spring = spring;
        spr.damper = damper;
        // bantAngle has no initializer, so unless it is set in the inspector the bunt target is 0
        // degrees, midway between -90 and 75.
        spr.targetPosition = bantAngle;
        hj.spring = spr;
    }
}
