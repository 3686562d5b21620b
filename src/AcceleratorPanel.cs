/*
 * Plays a short banner animation and then removes itself. Awake collapses BG to zero height, and
 * Update grows it back before sliding the line layer, the 2x pieces and a spinning bone toward
 * fixed targets. Start begins a two-second coroutine that invokes callback and destroys the
 * object, whether or not the motion has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AcceleratorPanel : MonoBehaviour
{
    public System.Action callback;
    readonly float lineSpeed = 500f;
    readonly float doubleSpeed = 1000f;
    readonly float deltaAngle = 10f;

    Transform lineLayer;
    Transform doubleBackground;
    Transform doubleImage;
    Transform bone;
    Transform bg;
    void Awake()
    {
        lineLayer = transform.Find("BG/LineLayer");
        doubleBackground = transform.Find("BG/2x_background");
        doubleImage = transform.Find("BG/2x");
        bone = transform.Find("BG/bone");

        bg = transform.Find("BG");
        bg.localScale = new Vector3(1, 0, 1);
    }

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(DelayedDestroy());
    }

    // Update is called once per frame
    void Update()
    {
        if (bg.localScale.y < 1)
        {
            // Returns early so nothing slides until BG reaches full height, which takes about 20
            // frames at 0.05 per frame.
            bg.localScale += new Vector3(0, 0.05f, 0);
            return;
        }


        lineLayer.transform.localPosition = Vector3.MoveTowards(lineLayer.transform.localPosition, new Vector3(-2000, 0, 0), lineSpeed * Time.deltaTime);
        // Exact equality holds because MoveTowards lands on the target once it is within one step.
        // The background is then hidden.
        if (doubleBackground.transform.localPosition == new Vector3(0, 0, 0)) 
        {
            doubleBackground.gameObject.SetActive(false);
        }
        else
        {
            doubleBackground.transform.localPosition = Vector3.MoveTowards(doubleBackground.transform.localPosition, new Vector3(0, 0, 0), doubleSpeed * Time.deltaTime);
        }
        doubleImage.transform.localPosition = Vector3.MoveTowards(doubleImage.transform.localPosition, new Vector3(0, 0, 0), doubleSpeed * Time.deltaTime);
        bone.transform.localPosition = Vector3.MoveTowards(bone.transform.localPosition, new Vector3(-900, 0, 0), doubleSpeed * 1.2f * Time.deltaTime);
        // Turns by a fixed 10 degrees per frame, so the spin rate follows the frame rate.
        bone.transform.eulerAngles += new Vector3(0, 0, deltaAngle);
    }
    IEnumerator DelayedDestroy()
    {
        yield return new WaitForSeconds(2);
        callback?.Invoke();
        Destroy(this.gameObject);
    }
}
