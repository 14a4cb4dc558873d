/*
 * The pitcher's hand plays a simple throwing motion, driven by PitcherController. startpitch waits
 * 1.5 seconds and then rotates the hand by -Speed degrees once per coroutine resume across the
 * open-to-close range. defalutform waits 1 second and turns it back by a fixed 180 degrees.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PitcherHandController : MonoBehaviour
{
    [SerializeField]
    private float Speed = 10;

    public float openAngle = 180;
    public float closeAngle = 0;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void startpitch()
    {
        Invoke("pitchform", 1.5f);
    }

    public void pitchform()
    {
        StartCoroutine("Pitch");
    }

    public void defalutform()
    {
        Invoke("movetodefault", 1.0f);
    }

    void movetodefault()
    {
        // A fixed 180-degree turn undoes the pitch only when openAngle minus closeAngle is 180, as
        // with the defaults.
        transform.Rotate(0, 180, 0);
    }

    private IEnumerator Pitch()
    {
        // With the defaults, (180 - 0) / 10 gives 18 steps of 10 degrees.
        for (int turn = 0; turn < (openAngle - closeAngle) / Speed; turn++)
        {
            transform.Rotate(0, -Speed, 0);
            yield return new WaitForSeconds(0.0001f);
        }
    }
}
