/*
 * The bat object is rotated about its local y axis in steps, one step per coroutine resume.
 * Pressing the left mouse button swings it by -Speed per step, and releasing it swings back by the
 * same total. The space key does the same for a 90-degree bunt turn. Each press and its release
 * start independent coroutines, so the bat only returns to its start angle when each opening run
 * is matched by a closing run of the same length.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BatController : MonoBehaviour
{
    [SerializeField]
    private float Speed = 1;

    public float openAngle = 90;
    public float closeAngle = -90;
    public float bantAngle;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(0, 0, 0);
        if (Input.GetMouseButtonDown(0))
        {
            StartCoroutine("openBat");
        }
        if (Input.GetMouseButtonUp(0))
        {
            StartCoroutine("closeBat");
        }
        if (Input.GetKeyDown("space"))
        {
            StartCoroutine("Bant");
        }
        if (Input.GetKeyUp("space"))
        {
            StartCoroutine("closeBant");
        }
    }

    private IEnumerator openBat()
    {
        // With the defaults (90 - -90) / 1, this makes 180 steps of 1 degree each, so the swing
        // covers the full open-to-close range.
        for (int turn = 0; turn < (openAngle - closeAngle) / Speed; turn++)
        {
            transform.Rotate(0, -Speed, 0);
            // The wait is far shorter than a frame, so each step resumes roughly once per frame.
            // The swing therefore lasts about as many frames as there are steps.
            yield return new WaitForSeconds(0.0001f);
        }
    }

    private IEnumerator closeBat()
    {
        for (int turn = 0; turn < (openAngle - closeAngle) / Speed; turn++)
        {
            transform.Rotate(0, Speed, 0);
            yield return new WaitForSeconds(0.0001f);
        }
    }

    private IEnumerator Bant()
    {
        // A bunt turns 90 degrees. At Speed 1 that is 90 one-degree steps.
        for (int turn = 0; turn < 90 / Speed; turn++)
        {
            transform.Rotate(0, -Speed, 0);
            yield return new WaitForSeconds(0.0001f);
        }
    }

    private IEnumerator closeBant()
    {
        // This mirrors Bant with the same step count and opposite sign, so a finished pair nets
        // zero rotation.
        for (int turn = 0; turn < 90 / Speed; turn++)
        {
            transform.Rotate(0, Speed, 0);
            yield return new WaitForSeconds(0.0001f);
        }
    }
}
