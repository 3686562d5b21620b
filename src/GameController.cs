/*
 * Keeps the player's GameState alive across scenes: Awake loads it from PlayerPrefs or builds a
 * default, a coroutine re-saves it every SaveInterval seconds, and quitting or pausing saves
 * again. The first Start and each return to the app offer an offline-earnings popup, computed from
 * GameConfig's per-stage profit and away-time cap. Leaving the app schedules one local Android
 * notification and coming back cancels it. Music and effect mute flags come from PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
public class GameController : MonoBehaviour
{
    public static GameController Shared;
    public GameState state;
    OfflineCoins offlineCoinsPrefab;
    private void OnApplicationQuit()
    {
        Debug.Log("Quit");
        Save();
        ScheduleLocalNotification();
    }
    private void OnApplicationPause(bool pause)
    {
        Debug.Log("Pause: " + pause);
        if (pause)
        {
            Save();
            ScheduleLocalNotification();
        }
        else
        {
            CancelAllLocalNotifications();
        }
    }
    void OnApplicationFocus(bool focus)
    {
        Debug.Log("Focus: " + focus);
        if (focus)
        {
            OfflineCoins();

            CancelAllLocalNotifications();
        }
        else
        {
            ScheduleLocalNotification();
        }
    }

    private void OfflineCoins()
    {
        Debug.Log("OfflineCoins");
        // Each guard below skips the popup: no stage panel in the scene, a stage Level of 1 or
        // lower, no popup layer, or an OfflineCoins popup already open, which stops Start and a
        // focus gain from stacking two.
        var panelTF = transform.Find("/SafeAreaCanvas/SafeArea/Panel");
        if (panelTF == null)
        {
            return;
        }
        var stage = panelTF.GetComponent<Stage>();
        if (stage == null)
        {
            return;
        }
        if (stage.data.Level <= 1)
        {
            return;
        }
        if (stage.transform.Find("PopupLayer") == null)
        {
            return;
        }
        else if (stage.transform.Find("PopupLayer").GetComponentInChildren<OfflineCoins>() != null)
        {
            return;
        }

        int maxAwayHours = GameConfig.Shared.GetMaxAwayHours(state);

        // Away time counts from the LeaveStageTime that Save last stamped, so it starts at the
        // last save, up to SaveInterval seconds before the app actually left. Example: a 10-hour
        // cap and 12 hours away give 36000 seconds.
        var actualAwaySeconds = GameConfig.Shared.GetAwayTime(state);
        var awaySeconds = Math.Min(maxAwayHours * 3600f, actualAwaySeconds.TotalSeconds);
        Debug.Log(string.Format("OfflineCoins, maxAwayHours: {0}, actualAwaySeconds: {1}, awaySeconds: {2}", maxAwayHours, actualAwaySeconds, awaySeconds));
        if (awaySeconds < 60)
        {
            Debug.Log("OfflineCoins, awaySeconds < 60");
            return;
        }
        var offline = Instantiate(offlineCoinsPrefab, stage.popupLayer);
        offline.stage = stage;
        offline.awaySeconds = awaySeconds;
        offline.maxAwayHours = maxAwayHours;

        for (int i = 0; i < state.StageDatas.Count; i++)
        {
            // One money entry per stage, in StageDatas order: the capped seconds times that
            // stage's racing profit per second.
            offline.stageMoney.Add(awaySeconds * GameConfig.Shared.GetStageProfitPerSecond(state.StageDatas[i]));
        }
    }
    private void Awake()
    {
        Debug.Log("Awake");
        offlineCoinsPrefab = Resources.Load<OfflineCoins>("Prefabs/OfflineCoins");

        // Keeps the whole root object, with its music and effect children, alive across scene
        // loads.
        DontDestroyOnLoad(transform.root.gameObject);

        // State must be loaded before Start runs OfflineCoins and before any notification call
        // reads StageDatas.
        Load();
        bool muteMusic = PlayerPrefs.GetInt(GameConfig.MuteMusicKey, 0) == 1;
        this.MuteMusic(muteMusic);

        bool muteEffect = PlayerPrefs.GetInt(GameConfig.MuteEffectKey, 0) == 1;
        this.MuteEffect(muteEffect);
    }

    void Start()
    {
        Debug.Log("Start");
        OfflineCoins();

        StartCoroutine(saveRoutine());
        bool muteMusic = PlayerPrefs.GetInt(GameConfig.MuteMusicKey, 0) == 1;
        this.MuteMusic(muteMusic);

        bool muteEffect = PlayerPrefs.GetInt(GameConfig.MuteEffectKey, 0) == 1;
        this.MuteEffect(muteEffect);
    }

    private void OnDestroy()
    {
        ScheduleLocalNotification();
    }

    private IEnumerator saveRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(GameConfig.SaveInterval);
            Save();
        }
    }

    public void Load()
    {
        if (PlayerPrefs.HasKey(GameConfig.GameStateKey))
        {
            string json = PlayerPrefs.GetString(GameConfig.GameStateKey);
            state = Newtonsoft.Json.JsonConvert.DeserializeObject<GameState>(json);
        }
        else
        {
            state = GameState.CreateDefault();
        }
    }
    /// <summary>
    /// The time stamped on every stage before serializing is what GetAwayTime measures from on the
    /// next launch or resume.
    /// </summary>
    public void Save()
    {
        foreach (var sd in state.StageDatas)
        {
            sd.LeaveStageTime = DateTime.Now;
        }
        var json = Newtonsoft.Json.JsonConvert.SerializeObject(state);
        PlayerPrefs.SetString(GameConfig.GameStateKey, json);
    }

    public void MuteMusic(bool mute)
    {
        var musicSource = transform.Find("music").GetComponentsInChildren<AudioSource>();
        foreach (var source in musicSource)
        {
            source.mute = mute;
        }
    }

    public void MuteEffect(bool mute)
    {
        var effectSource = transform.Find("effect").GetComponentsInChildren<AudioSource>();
        foreach (var source in effectSource)
        {
            source.mute = mute;
        }
    }

    internal void PlayEffect(string effectName)
    {
        // PlayClipAtPoint plays on a new temporary AudioSource, so the mute flag set on the effect
        // children does not apply, and the PlayerPrefs key is checked instead.
        if (PlayerPrefs.GetInt(GameConfig.MuteEffectKey, 0) == 0)
        {
            var soundTF = transform.Find("effect/" + effectName);
            var sound = soundTF.GetComponent<AudioSource>();
            AudioSource.PlayClipAtPoint(sound.clip, Vector3.zero);
        }
    }

    private void CancelAllLocalNotifications()
    {
        // Notifications are neither cancelled nor scheduled until the first stage owns at least
        // three dogs.
        if (state.StageDatas[0].DogeHave.Count < 3)
        {
            return;
        }
        Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
    }
    private void ScheduleLocalNotification()
    {
        if (state.StageDatas[0].DogeHave.Count < 3)
        {
            return;
        }
        // Cancelling first means repeated pause, focus-loss, quit and destroy events leave only
        // the notification sent below.
        CancelAllLocalNotifications();

        Debug.Log("Prepareing notification..");
        var titleKeys = new string[] { "Push_OfflineFull", "Push_Leave_24H", "Push_Leave_48H" };
        var key = titleKeys[UnityEngine.Random.Range(0, titleKeys.Length)];
        string title = GameConfig.Shared.GetLocalString("Sharing_Subject");
        var body = GameConfig.Shared.GetLocalString(key);
        var fireDate = DateTime.Now;
        // Fire time is the next slot: until 11:59 it is 12:00 today, until 17:59 it is 18:00
        // today, and later it is 12:00 tomorrow. Example: leaving at 14:30 fires after 3.5 hours.
        if (DateTime.Now.Hour <= 11)
        {
            fireDate = new DateTime(fireDate.Year, fireDate.Month, fireDate.Day, 12, 0, 0);
        }
        else if (DateTime.Now.Hour <= 17)
        {
            fireDate = new DateTime(fireDate.Year, fireDate.Month, fireDate.Day, 18, 0, 0);
        }
        else
        {
            fireDate = fireDate.AddDays(1);
            fireDate = new DateTime(fireDate.Year, fireDate.Month, fireDate.Day, 12, 0, 0);
        }
        Assets.SimpleAndroidNotifications.NotificationManager.Send(fireDate - System.DateTime.Now, title, body, new Color(1, 0.3f, 0.15f),
                                                        Assets.SimpleAndroidNotifications.NotificationIcon.Bell);
    }

    /// <summary>
    /// Both purchase callbacks only log and change no state.
    /// </summary>
    public void OnPurchaseComplete(Product product)
    {
        Debug.LogError("Controller.OnPurchaseComplete");
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.LogError("Controller.OnPurchaseFailed");
    }
}
