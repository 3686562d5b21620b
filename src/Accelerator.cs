/*
 * Runs a timed speed-up for every dog in the stage. SetFaster switches each dog place to
 * Accelerate, adds time, stores an end time, saves and shows InProgress. While InProgress is
 * active, Update shows the remaining time and counts it down. At zero, Update restores Normal
 * speed, hides InProgress and raises OnTimer. The button is enabled only while the ad client
 * reports a rewarded video, and then a Flash animation fires every three to four seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Accelerator : MonoBehaviour
{
    public Stage stage;
    public Action OnTimer;
    private GameObject inProgress;
    private Text countDown;

    float flashCountDown = 3.5f;
    public float remainSeconds;
    void Awake()
    {
        inProgress = transform.Find("InProgress").gameObject;
        countDown = transform.Find("InProgress/Text").GetComponent<Text>();
    }

    void Start()
    {
        GetComponent<Backend.AdClient>().OnRewardedVideoChanged += (hasRewardedVideo) =>
        {
            GetComponent<Button>().interactable = hasRewardedVideo;
        };

        GetComponent<Button>().interactable = GetComponent<Backend.AdClient>().HasRewardedVideo;
    }

    void Update()
    {
        if (inProgress.activeInHierarchy)
        {
            // The value is truncated to whole seconds before splitting. Example: 125.7 gives 125,
            // shown as 02:05.
            int seconds = (int)remainSeconds % 60;
            int minutes = (int)remainSeconds / 60;
            string displayTime = String.Format("{0:D2}:{1:D2}", minutes, seconds);
            countDown.text = displayTime;

            remainSeconds -= Time.deltaTime;
            if (remainSeconds < 0)
            {
                // 加速时间到，gameobject也被隐藏。
                remainSeconds = 0;

                // 恢复所有狗的速度。
                foreach (var item in stage.data.DogePlaceStates)
                {
                    item.DogeRunStateNow = DogeRunState.Normal;
                }

                inProgress.SetActive(false);

                OnTimer?.Invoke();
            }
        }

        flashCountDown -= Time.deltaTime;
        if (flashCountDown <= 0)
        {
            flashCountDown = UnityEngine.Random.Range(3f, 4f);
            if(GetComponent<Backend.AdClient>().HasRewardedVideo) 
            {
                GetComponent<Animator>().SetTrigger("Flash");
            }
        }
    }

    public bool IsFaster()
    {
        return inProgress.activeInHierarchy;
    }

    public void SetFaster(float seconds, GameController controller)
    {
        // 狗速度变快
        foreach (var item in stage.data.DogePlaceStates)
        {
            item.DogeRunStateNow = DogeRunState.Accelerate;
        }

        // Adds rather than replaces, so a boost started while one is running extends it.
        this.remainSeconds += seconds;
        // The end time uses the whole remaining time, not just the new seconds.
        stage.data.SpeedUpEndTime = DateTime.Now.AddSeconds(remainSeconds);
        controller.Save();
        // 该设置显示
        inProgress.SetActive(true);
    }
}
