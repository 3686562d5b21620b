/*
 * Shows the localised free label and, every three to four seconds, flashes it through the Animator
 * only while the parent AdClient reports a rewarded video.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeTip : MonoBehaviour
{
    Text text;
    /// <summary>
    /// The first check comes after 3.5 seconds.
    /// </summary>
    float flashCountDown = 3.5f;

    void Awake()
    {
        text = transform.Find("Text").GetComponent<Text>();
    }

    void Start()
    {
        text.text = GameConfig.Shared.GetLocalString("UI_Free");
    }

    void Update()
    {
        flashCountDown -= Time.deltaTime;
        if (flashCountDown <= 0f)
        {
            flashCountDown = Random.Range(3f, 4f);

            if (GetComponentInParent<Backend.AdClient>().HasRewardedVideo)
            {
                GetComponent<Animator>().SetTrigger("Flash");
            }
        }
    }
}
