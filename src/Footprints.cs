/*
 * Drives a row of child objects named Footprint1 up to FootprintN, N being
 * GameConfig.MaxRacingDogs. Total sets how many are shown, and Current sets how many of their
 * Toggles are on. Each toggle hides its own Background image while it is on. Both properties look
 * the children up by name on every call, so each named child must exist.
 */
using UnityEngine;
using UnityEngine.UI;

public class Footprints : MonoBehaviour
{
    public int Total
    {
        get
        {
            int value = 0;

            for (int i = 0; i < GameConfig.MaxRacingDogs; i++)
            {
                // Counts every active child, whatever its position in the row.
                if (transform.Find("Footprint" + (i + 1)).gameObject.activeInHierarchy)
                {
                    value += 1;
                }
            }
            return value;
        }
        set
        {
            // Values above MaxRacingDogs are ignored. Otherwise, setting 3 activates Footprint1 to
            // Footprint3 and deactivates the rest.
            if (value <= GameConfig.MaxRacingDogs)
            {
                for (int i = 0; i < value; i++)
                {
                    transform.Find("Footprint" + (i + 1)).gameObject.SetActive(true);
                }
                for (int i = value; i < GameConfig.MaxRacingDogs; i++)
                {
                    transform.Find("Footprint" + (i + 1)).gameObject.SetActive(false);
                }
            }
        }
    }

    public int Current
    {
        get
        {
            int value = 0;

            for (int i = 0; i < GameConfig.MaxRacingDogs; i++)
            {
                Toggle onToggle = transform.Find("Footprint" + (i + 1)).gameObject.GetComponent<Toggle>();

                // A toggle that is on but hidden is not counted, so Current never exceeds Total.
                if (onToggle.gameObject.activeInHierarchy && (onToggle.isOn == true))
                {
                    value += 1;
                }
            }
            return value;
        }
        set
        {
            if (value <= GameConfig.MaxRacingDogs)
            {
                for (int i = 0; i < value; i++)
                {
                    Toggle onToggle = transform.Find("Footprint" + (i + 1)).gameObject.GetComponent<Toggle>();
                    onToggle.isOn = true;
                }
                for (int i = value; i < GameConfig.MaxRacingDogs; i++)
                {
                    Toggle onToggle = transform.Find("Footprint" + (i + 1)).gameObject.GetComponent<Toggle>();
                    onToggle.isOn = false;
                }
            }
        }
    }

    void Start()
    {
        for (int i = 0; i < GameConfig.MaxRacingDogs; i++)
        {
            Toggle item = transform.Find("Footprint" + (i + 1)).gameObject.GetComponent<Toggle>();

            // Each closure captures its own item, so the listener flips that toggle's Background:
            // hidden while on, shown while off.
            item.onValueChanged.AddListener(delegate (bool value)
            {
                item.transform.Find("Background").GetComponent<Image>().enabled = !value;
            });
        }
    }
}
