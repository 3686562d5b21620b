/*
 * Shows the offline-earnings popup, which lists the money earned per stage while away and shows
 * the away time against the cap. From it the player can collect the money, double it by watching a
 * rewarded video, or open the shop to raise the cap. The creator must set stageMoney, stage,
 * awaySeconds and maxAwayHours before Start runs, since Start reads them all. Every exit goes
 * through Complete, which credits the game state, saves, destroys the popup and may pass the
 * amounts to the stage's completion popup. Update only pulses the video button while it is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OfflineCoins : MonoBehaviour
{
	
	[HideInInspector]
	internal List<double> stageMoney = new List<double>();
	
	public Stage stage;
	
	public double awaySeconds;
	
	public int maxAwayHours;
	
	Transform video;
	
	int videoState;
	
	float targetScale = 1.2f;
	
	readonly float speed = 0.5f;
	
	int frameCount;
	
	void Awake()
	{
		this.transform.Find("Bar1/Title").GetComponent<Text>().text = GameConfig.Shared.GetLocalString("Offline_Title");
	}
	
	// Use this for initialization
	void Start()
	{
		this.transform.Find("/Controller").GetComponent<GameController>().PlayEffect("pop");
		Dictionary<int, string> nameDictionary = new Dictionary<int, string>
		{
			{ 0, "Coins" }, { 1, "Cashes" }
		};
		for (int stageIndex = 0; stageIndex < stageMoney.Count; stageIndex++) {
			this.transform.Find(nameDictionary[stageIndex]).gameObject.SetActive(true);
			this.transform.Find(nameDictionary[stageIndex]).GetComponent<Text>().text = GameUtil.FormatNumber(stageMoney[stageIndex]);
		}
		video = this.transform.Find("Video");
		
		// The video button follows ad availability both now and whenever the ad client reports a
		// change.
		GetComponent<Backend.AdClient>().OnRewardedVideoChanged += delegate(bool hasRewardedVideo) {
			video.gameObject.SetActive(hasRewardedVideo);
		};
		video.gameObject.SetActive(GetComponent<Backend.AdClient>().HasRewardedVideo);
		video.GetComponent<Button>().onClick.AddListener(() => {
			bool rewarded = false;
			// On a granted reward the money is doubled and shown. The second callback then only
			// destroys the popup if a reward came, and otherwise pays the plain amount, so closing
			// the ad without a reward still credits once.
			GetComponent<Backend.AdClient>().ShowRewardedVideo(() => {
				rewarded = true;
				Complete(true, true);
			}, () => {
				if (rewarded) {
					Destroy(this.gameObject);
				} else {
					Complete(false, true);
				}
			});
		});
		
		string time;
		// Under six minutes the hours get two decimals, e.g. 180 s shows 0.05; otherwise one
		// decimal, e.g. 5400 s shows 1.5.
		if (awaySeconds < 360) {
			time = (awaySeconds / 3600).ToString("F2");
		} else {
			time = (awaySeconds / 3600).ToString("F1");
		}
		this.transform.Find("Bar2/Time").GetComponent<Text>().text = string.Format(GameConfig.Shared.GetLocalString("Offline_Time"), "red", time, maxAwayHours);
		this.transform.Find("Bar2/MaxAway/Text").GetComponent<Text>().text = GameConfig.Shared.GetLocalString("Offline_MaxAway");
		this.transform.Find("Bar2/MaxAway").GetComponent<Button>().onClick.AddListener(OnMaxAway);
		this.transform.Find("Bar1/Close").GetComponent<Button>().onClick.AddListener(() => {
			Complete(false, false);
		});
		// Without the shop button the cap-raising button is hidden and the time text moves up to
		// take its place.
		if (!stage.CanShowShopButton()) {
			this.transform.Find("Bar2/MaxAway").gameObject.SetActive(false);
			this.transform.Find("Bar2/Time").transform.localPosition = new Vector3(0f, 60f, 0f);
		}
	}
	
	void OnMaxAway()
	{
		stage.OpenShop();
	}
	
	/// <summary>
	/// Called from outside when the cap may have changed: it rereads the hours from config and the
	/// controller state and redraws the time text the same way Start does.
	/// </summary>
	public void UpdateMaxAway()
	{
		maxAwayHours = GameConfig.Shared.GetMaxAwayHours(stage.controller.state);
		string time;
		if (awaySeconds < 360) {
			time = (awaySeconds / 3600).ToString("F2");
		} else {
			time = (awaySeconds / 3600).ToString("F1");
		}
		this.transform.Find("Bar2/Time").GetComponent<Text>().text = string.Format(GameConfig.Shared.GetLocalString("Offline_Time"), "red", time, maxAwayHours);
		// Once this stored flag is 1, the cap button is hidden both here and on the stage.
		if (PlayerPrefs.GetInt("IAP_double3", 0) == 1) {
			this.transform.Find("Bar2/MaxAway").gameObject.SetActive(false);
			this.transform.Find("Bar2/Time").transform.localPosition = new Vector3(0f, 60f, 0f);
			stage.HideShopButton();
		}
	}
	
	void Complete(bool doubleMoney, bool show)
	{
		List<double> showMoney = new List<double>();
		for (int stageIndex = 0; stageIndex < stageMoney.Count; stageIndex++) {
			// doubleMoney is true only on the rewarded-video path.
			double money = stageMoney[stageIndex] * (doubleMoney ? 2 : 1);
			showMoney.Add(money);
			List<StageData> stageDatas = this.transform.Find("/Controller").GetComponent<GameController>().state.StageDatas;
			// Stages without a saved StageData entry still appear in the shown amounts but credit
			// nothing.
			if (stageDatas.Count > stageIndex) {
				stageDatas[stageIndex].Money += money;
			}
		}
		if (show) {
			stage.ShowOfflineComplete(showMoney);
		}
		// Saving after the loop persists all credited stages at once.
		this.transform.Find("/Controller").GetComponent<GameController>().Save();
		Destroy(this.gameObject);
	}
	
	// Update is called once per frame
	void Update()
	{
		// Nothing animates while the video button is hidden.
		if (!video.gameObject.activeInHierarchy) {
			return;
		}
		// Two pulses up to 1.2 and back to 1, then a pause of 181 frames; at 0.5 scale units a
		// second, each 0.2 step takes about 0.4 s.
		switch (videoState) {
		case 0:
			if (video.localScale.x < targetScale) {
				var scale = video.localScale.x + speed * Time.deltaTime;
				video.localScale = new Vector3(scale, scale, scale);
			} else {
				targetScale = 1f;
				videoState = 1;
			}
			break;
		case 1:
			if (video.localScale.x > targetScale) {
				var scale = video.localScale.x - speed * Time.deltaTime;
				video.localScale = new Vector3(scale, scale, scale);
			} else {
				targetScale = 1.2f;
				videoState = 2;
			}
			break;
		case 2:
			if (video.localScale.x < targetScale) {
				var scale = video.localScale.x + speed * Time.deltaTime;
				video.localScale = new Vector3(scale, scale, scale);
			} else {
				targetScale = 1f;
				videoState = 3;
			}
			break;
		case 3:
			if (video.localScale.x > targetScale) {
				var scale = video.localScale.x - speed * Time.deltaTime;
				video.localScale = new Vector3(scale, scale, scale);
			} else {
				frameCount = 0;
				videoState = 4;
			}
			break;
		case 4:
			frameCount++;
			if (frameCount > 180) {
				targetScale = 1.2f;
				videoState = 0;
			}
			break;
		}
	}
}
