/*
 * Level-up popup that shows up to three rewards (box, footprint and a formatted coin amount) and
 * closes through its button. Start hides each reward whose flag is false and hands the visible
 * parts to a coroutine that makes them grow in one after another. The public fields must be set
 * before Start runs, as they are read only there.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LevelUp : MonoBehaviour
{
    public bool showBox;
    public bool showFootprint;
    public bool showCoins;
    public double money;
    /// <summary>
    /// Called when the button is pressed, just before the popup destroys itself.
    /// </summary>
    public Action OnClosed;

    void Start()
    {
        transform.Find("/Controller").GetComponent<GameController>().PlayEffect("pop");

        var title = transform.Find("bar/title");
        title.GetComponent<Text>().text = GameConfig.Shared.GetLocalString("UI_LevelUp");

        // Reward transforms are left null when hidden, and ScaleOut skips null entries.
        Transform box = null;
        if (!showBox)
        {
            transform.Find("reward/box").gameObject.SetActive(false);
        }
        else
        {
            box = transform.Find("reward/box/Image");
        }

        Transform footprint = null;
        if (!showFootprint)
        {
            transform.Find("reward/footprint").gameObject.SetActive(false);
        }
        else
        {
            footprint = transform.Find("reward/footprint/Image");
        }

        Transform coins = null;
        if (!showCoins)
        {
            transform.Find("reward/coins").gameObject.SetActive(false);
        }
        else
        {
            coins = transform.Find("reward/coins/Text");
            coins.GetComponent<Text>().text = GameUtil.FormatNumber(money);
        }

        var button = transform.Find("Button").GetComponent<Button>();
        button.onClick.AddListener(() =>
        {
            OnClosed?.Invoke();
            Destroy(gameObject);
        });
        transform.Find("/Controller").GetComponent<GameController>().PlayEffect("hint_achievement");

        StartCoroutine(ScaleOut(title, box, footprint, coins, button.transform));
    }

    void Update()
    {
    }

    /// <summary>
    /// Everything starts at scale zero; then each item grows by 0.1 per frame in the order title,
    /// box, footprint, coins, button, and the next item begins only after the previous one stops
    /// growing.
    /// </summary>
    IEnumerator ScaleOut(Transform title, Transform box, Transform footprint, Transform coins, Transform button)
    {
        var scale = 0f;
        title.localScale = Vector3.zero;
        if (box != null)
        {
            box.localScale = Vector3.zero;
        }
        if (footprint != null)
        {
            footprint.localScale = Vector3.zero;
        }
        if (coins != null)
        {
            coins.localScale = Vector3.zero;
        }
        button.localScale = Vector3.zero;

        foreach (var tf in new Transform[] { title, box, footprint, coins, button })
        {
            if (tf != null)
            {
                scale = 0;
                while(scale < 1)
                {
                    yield return null;

                    scale += 0.1f;
                    tf.localScale = new Vector3(scale, scale, scale);
                }
            }
        }
    }
}
