/*
 * Shows one item's checkmark and makes items under a shared parent act as a radio group: selecting
 * one clears the checkmark on each other FootprintItem beneath that parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class FootprintItem : MonoBehaviour
{
    Image checkmark;

    public bool selected
    {
        get
        {
            return checkmark.enabled;
        }
        set
        {
            checkmark.enabled = value;

            if (transform.parent != null)
            {
                if (value == true)
                {
                    foreach (var toggle in transform.parent.GetComponentsInChildren<FootprintItem>())
                    {
                        if (toggle != this)
                        {
                            toggle.selected = false;
                        }
                    }
                }
            }
        }
    }

    void Awake()
    {
        // The selected property reads and writes this image, so Awake must have run before it is
        // used.
        checkmark = transform.Find("Background/Checkmark").GetComponent<Image>();
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
