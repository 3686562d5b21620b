/*
 * Pulses the "Panel" child's uniform scale between about 1 and 3, stepping 0.01 per frame. One
 * grow or shrink therefore takes about 200 frames, and the speed depends on frame rate.
 */
using UnityEngine;
public class Wait : MonoBehaviour
{
    private bool bigger = true;
    private Transform panel;
    private void Awake()
    {
        panel = transform.Find("Panel");
    }
    private void Start()
    {
    }
    private void Update()
    {
        if (bigger)
        {
            if (panel.localScale.x < 3)
            {
                var x = panel.localScale.x + 0.01f;
                panel.localScale = new Vector3(x, x, x);
            }
            else
            {
                bigger = false;
            }
            return;
        }

        if (panel.localScale.x > 1)
        {
            var x = panel.localScale.x - 0.01f;
            panel.localScale = new Vector3(x, x, x);
        }
        else
        {
            bigger = true;
        }
    }
}
