/*
 * Runs one stage screen. The screen pairs the StageData picked by stageType with a fixed pool of
 * Box objects, the runway, the race board and the UI labels, and StageData change events keep them
 * in sync. Awake only caches prefabs and scene children. Start subscribes the handlers, calls each
 * one once to fill the UI, wires the buttons and starts the cage and MaoXian coroutines. Buying,
 * merging, racing and purchase callbacks all change data.Money, data.Exp or data.Level, and those
 * events update the labels, the buy button and the level-up popup. controller.state.NoobStep is a
 * tutorial step that decides which actions run and where the guiding finger appears.
 */
using Backend;
using DragonBones;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class Stage : MonoBehaviour, IPointerClickHandler
{
	/// <summary>
	/// Indexes controller.state.StageDatas in Awake, so it must be set in the scene before Awake
	/// runs.
	/// </summary>
	public StageType stageType;
	public GameController controller;
	public StageData data;
	public Footprints footprints;
	public Transform popupLayer;
	public Transform dogShadow;
	public Transform runway;
	public Transform otherLayer;
	/// <summary>
	/// Filled in loadDogPlaces with exactly GameConfig.MaxBoxes boxes. Index i is bound to
	/// data.DogePlaceStates[i], and only the first BoxCount() entries are active.
	/// </summary>
	public List<Box> boxes = new List<Box>();

	private Text money;
	private Text cost;
	private Text moneyPerSecond;
	private Transform fingerPrefab;
	private Box boxPrefab;
	private ParticleSystem expStarsPrefab;
	private LevelUp levelUpPrefab;
	private Settings settingsPrefab;
	private Shop shopPrefab;
	private DogShop dogShopPrefab;
	private Hint hintPrefab;
	private Share sharePrefab;
	private Album albumPrefab;
	private ParticleSystem profitPrefab;
	private GameObject addMoneyPrefab;
	private Rate ratePrefab;
	private OfflineComplete offlineCompletePrefab;
	private MaoXian maoxianPrefab;
	private AcceleratorPanel acceleratorPanelPrefab;
	private Help helpPrefab;
	private Text expText;
	private Slider expSlider;
	private Transform expLevel;
	private Button settingsButton;
	private Button shopButton;
	private Button dogShopButton;
	private GameObject dogShopTip;
	private GameObject freeTip;
	internal Accelerator accelerator;
	private Button albumButton;
	private Button buyButton;
	private Transform playground;
	private Board board;
	private Text settingsText;
	internal Transform trashcan;
	internal Transform finalTf;
	/// <summary>
	/// Set in Start to the first dog of this stage. Its buy price drives the cost label and whether
	/// the buy button can be pressed.
	/// </summary>
	private string firstDogID;
	private MaoXian maoxian;
	/// <summary>
	/// Not null exactly while IdleGuideRoutine is running. Update, UpdateFinger and the
	/// lastActionTime setter all read it to avoid fighting over the finger.
	/// </summary>
	private Coroutine inIdleGuide;
	/// <summary>
	/// 最后动作的时间
	/// </summary>
	private DateTime _lastActionTime = DateTime.Now;
	/// <summary>
	/// Every user action writes this. Update compares it with GameConfig.MaxIdleSeconds to decide
	/// when to start the idle guide.
	/// </summary>
	public DateTime lastActionTime {
		get
		{
			return _lastActionTime;
		}
		set
		{
			_lastActionTime = value;
			// 如果空闲引导正在运行，停掉它
			if (inIdleGuide != null)
			{
				StopCoroutine(inIdleGuide);
				inIdleGuide = null;
				// 关掉手指
				var finger = transform.Find("OtherLayer/Finger");
				if (finger != null && finger.gameObject.activeInHierarchy)
				{
					finger.gameObject.SetActive(false);
				}
			}
		}
	}
	private Wait wait;
	private Coroutine ScaleUpTrashcanRoutine;
	private Coroutine ScaleDownTrashcanRoutine;
	/// <summary>
	/// Running counter used only to name boxes Box0, Box1 and so on. It is never reset, so a second
	/// loadDogPlaces call would keep counting upward.
	/// </summary>
	private int boxIndex = 0;
	/// <summary>
	/// Caches references only. Each Find path and component here must exist in the stage prefab, or
	/// the lookup returns null and the first use throws.
	/// </summary>
	private void Awake()
	{
		controller = GameObject.Find("Controller").GetComponent<GameController>();

		// The StageData is shared with the controller's saved state. Changes made here are what
		// controller.Save persists.
		data = controller.state.StageDatas[(int)stageType];
		fingerPrefab = Resources.Load<Transform>("Prefabs/Finger");
		boxPrefab = Resources.Load<Box>("Prefabs/Box");
		expStarsPrefab = Resources.Load<ParticleSystem>("Prefabs/ExpStars");
		levelUpPrefab = Resources.Load<LevelUp>("Prefabs/LevelUp");
		settingsPrefab = Resources.Load<Settings>("Prefabs/Settings");
		shopPrefab = Resources.Load<Shop>("Prefabs/Shop");
		dogShopPrefab = Resources.Load<DogShop>("Prefabs/DogShop");
		hintPrefab = Resources.Load<Hint>("Prefabs/Hint");
		sharePrefab = Resources.Load<Share>("Prefabs/Share");
		albumPrefab = Resources.Load<Album>("Prefabs/Album");
		profitPrefab = Resources.Load<ParticleSystem>("Prefabs/Profit");
		addMoneyPrefab = Resources.Load<GameObject>("Prefabs/AddMoney");
		ratePrefab = Resources.Load<Rate>("Prefabs/Rate");
		offlineCompletePrefab = Resources.Load<OfflineComplete>("Prefabs/OfflineComplete");
		maoxianPrefab = Resources.Load<MaoXian>("Prefabs/MaoXian");
		acceleratorPanelPrefab = Resources.Load<AcceleratorPanel>("Prefabs/AcceleratorPanel");
		helpPrefab = Resources.Load<Help>("Prefabs/Help");

		popupLayer = transform.Find("PopupLayer");
		dogShadow = transform.Find("BackgroundLayer/DogShadow");
		runway = transform.Find("DogLayer/Runway");
		money = transform.Find("BackgroundLayer/MoneyPanel/Money/Text").GetComponent<Text>();
		cost = transform.Find("BackgroundLayer/RunwayPanel/Runway/Buy/Text").GetComponent<Text>();
		moneyPerSecond = transform.Find("BackgroundLayer/MoneyPanel/Money/MoneyPerSecond").GetComponent<Text>();
		footprints = transform.Find("BackgroundLayer/RunwayPanel/Runway/Footprints").GetComponent<Footprints>();
		expText = transform.Find("BackgroundLayer/Exp/Level/Text").GetComponent<Text>();
		expSlider = transform.Find("BackgroundLayer/Exp").GetComponent<Slider>();
		expLevel = transform.Find("BackgroundLayer/Exp/Level");
		settingsButton = transform.Find("BackgroundLayer/Settings").GetComponent<Button>();
		shopButton = transform.Find("BackgroundLayer/Shop").GetComponent<Button>();
		dogShopButton = transform.Find("BackgroundLayer/RunwayPanel/Runway/DogShop").GetComponent<Button>();
		dogShopTip = transform.Find("BackgroundLayer/RunwayPanel/Runway/DogShop/Tip").gameObject;
		freeTip = transform.Find("BackgroundLayer/RunwayPanel/Runway/DogShop/free_tip").gameObject;
		accelerator = transform.Find("BackgroundLayer/Accelerator").GetComponent<Accelerator>();
		albumButton = transform.Find("BackgroundLayer/Album").GetComponent<Button>();
		buyButton = transform.Find("BackgroundLayer/RunwayPanel/Runway/Buy").GetComponent<Button>();
		trashcan = transform.Find("BackgroundLayer/Trashcan");
		playground = transform.Find("DogLayer/Playground");
		board = transform.Find("OtherLayer/Board").GetComponent<Board>();
		otherLayer = transform.Find("OtherLayer");
		finalTf = transform.Find("BackgroundLayer/RunwayPanel/Runway/Final");
		settingsText = transform.Find("BackgroundLayer/Settings/Text").GetComponent<Text>();
	}

	/// <summary>
	/// Order matters here: the IAP callbacks and firstDogID must be set before any handler runs,
	/// and loadDogPlaces must create the boxes before handlers that read boxes, such as
	/// UpdateFinger.
	/// </summary>
	private void Start()
	{
		var iapController = controller.GetComponent<IAPController>();
		iapController.waitParent = popupLayer;
		iapController.PurchaseCompleteCallback = OnPurchaseComplete;
		iapController.PurchaseFailedCallback = OnPurchaseFailed;

		firstDogID = GameConfig.Shared.GetDogID(stageType, 0);

		loadDogPlaces();
		loadSkin();

		data.OnLevelChanged += OnLevelChanged;
		data.OnMoneyChanged += OnMoneyChanged;
		// Only the first dog's buy state is watched, because the buy button always sells that dog.
		data.DogeBuyStates[firstDogID].OnTimesChanged += OnTimesChanged;
		controller.state.OnNoobStepChanged += OnNoobStepChanged;
		accelerator.OnTimer += OnTimer;

		// OnLevelChanged zeroes exp, so the saved exp is put back before its handler is subscribed.
		var savedExp = data.Exp;
		OnLevelChanged(data.Level);
		data.Exp = savedExp;
		data.OnExpChanged += OnExpChanged;
		OnExpChanged(data.Exp);
		OnMoneyChanged(data.Money);
		OnTimesChanged(data.DogeBuyStates[firstDogID].Times,
					   data.DogeBuyStates[firstDogID].Is20Per);
		// Called once by hand so the finger, the settings and album buttons and the trashcan match
		// the saved tutorial step.
		OnNoobStepChanged(controller.state.NoobStep);
		OnTimer();

		SortDogs();
		settingsText.text = GameConfig.Shared.GetLocalString("UI_Settings");

		// Resumes a speed-up saved from an earlier session if its end time is still in the future.
		UpdateAccelerator();

		// The tutorial's first two purchases go into fixed boxes 0 and 1 so the merge guide can
		// point from box 1 to box 0. From Wait2 onward a random free box is used. In any other
		// tutorial step the click does nothing.
		buyButton.onClick.AddListener(() =>
		{
			lastActionTime = DateTime.Now;
			if (controller.state.NoobStep == NoobStepType.BuyOne)
			{
				var dogID = GameConfig.Shared.GetDogID(data.stageType, 0);
				var boxIndex = 0;
				// The price comes from the dog's current buy count. BuyDog then raises that count,
				// so the next price is computed from the new value.
				var needMoney = GameConfig.Shared.GetCostMoney(dogID,
															   data.DogeBuyStates[dogID].Times,
															   data.DogeBuyStates[dogID].Is20Per);
				BuyDog(dogID, boxIndex, needMoney);
				controller.state.NoobStep = NoobStepType.BuyTwo;
			}
			else if (controller.state.NoobStep == NoobStepType.BuyTwo)
			{
				var dogID = GameConfig.Shared.GetDogID(data.stageType, 0);
				var boxIndex = 1;
				var needMoney = GameConfig.Shared.GetCostMoney(dogID,
															   data.DogeBuyStates[dogID].Times,
															   data.DogeBuyStates[dogID].Is20Per);
				BuyDog(dogID, boxIndex, needMoney);
				controller.state.NoobStep = NoobStepType.Merge1;
			}
			else if (controller.state.NoobStep == NoobStepType.Wait2 ||
					 controller.state.NoobStep == NoobStepType.DogShop ||
					 controller.state.NoobStep == NoobStepType.IceWorld ||
					 controller.state.NoobStep == NoobStepType.NoobCompleted)
			{
				var boxIndex = GetValidBoxIndex();
				// A negative index means no unlocked box is both empty in data and in the Empty
				// state.
				if (boxIndex < 0)
				{
					ShowHint(Resources.Load<Sprite>("Texture2D/no_box"), GameConfig.Shared.GetLocalString("NoSpace_Content"), true);
					return;
				}
				var needMoney = GameConfig.Shared.GetCostMoney(firstDogID,
															   data.DogeBuyStates[firstDogID].Times,
															   data.DogeBuyStates[firstDogID].Is20Per);
				BuyDog(firstDogID, boxIndex, needMoney);
			}
		});

		accelerator.GetComponent<Button>().onClick.AddListener(() =>
		{
			lastActionTime = DateTime.Now;
			FlurrySDK.Flurry.LogEvent("Click accelerator");
			// The success callback runs only when the rewarded video completes. If no speed-up is
			// running yet, the AcceleratorPanel popup is shown first and the speed-up starts only
			// from its callback. An active speed-up is extended directly.
			accelerator.GetComponent<AdClient>().ShowRewardedVideo(
				() =>
				{
					Debug.Log("Accelerator OnRewardedVideoCompleted");
					if (!accelerator.IsFaster())
					{
						var panel = Instantiate(acceleratorPanelPrefab, popupLayer);
						panel.callback += () =>
						{
							accelerator.stage = this;
							// Saving right away keeps data.SpeedUpEndTime, which UpdateAccelerator
							// reads on the next focus or start.
							accelerator.SetFaster(GameConfig.AccelerateSeconds, controller);
							controller.Save();
							// Profit per second depends on GetSpeed, which halves intervals while
							// the accelerator is faster, so the label must be recomputed.
							UpdateProfits();
						};
					}
					else
					{
						accelerator.stage = this;
						accelerator.SetFaster(GameConfig.AccelerateSeconds, controller);
						controller.Save();
						UpdateProfits();
					}
				},
				() =>
				{
					Debug.Log("Accelerator OnRewardedVideoClosed");
				});
		});
		// Re-evaluates the free tip whenever the ad client reports that video availability
		// changed.
		dogShopButton.GetComponent<AdClient>().OnRewardedVideoChanged += (bool hasRewardedVideo) =>
		{
			CheckShowFreeTip();
		};
		dogShopButton.onClick.AddListener(() =>
		{
			lastActionTime = DateTime.Now;
			// Opening the dog shop is what moves the tutorial from its DogShop step to IceWorld.
			if (controller.state.NoobStep == NoobStepType.DogShop)
			{
				controller.state.NoobStep = NoobStepType.IceWorld;
			}
			// Hides the new-dog tip first, because CheckShowFreeTip shows the free tip only while
			// that tip is hidden.
			dogShopTip.SetActive(false);
			CheckShowFreeTip();
			var dogShop = Instantiate(dogShopPrefab, popupLayer);
			dogShop.stage = this;
		});
		settingsButton.onClick.AddListener(() =>
		{
			lastActionTime = DateTime.Now;

			var settings = Instantiate(settingsPrefab, popupLayer);
		});
		shopButton.onClick.AddListener(OnShop);
		albumButton.onClick.AddListener(() =>
		{
			lastActionTime = DateTime.Now;

			var album = Instantiate(albumPrefab, popupLayer);
			album.stage = this;
		});

		// Both coroutines loop forever, tied to this component's lifetime.
		StartCoroutine(CageRoutine());
		StartCoroutine(MaoXianRoutine());

		// Resets the idle timer so the idle guide is measured from the end of setup.
		lastActionTime = DateTime.Now;
	}

	/// <summary>
	/// Shows the free tip only when all three hold: a rewarded video is ready, the new-dog tip is
	/// not showing, and at least 7 dogs are owned.
	/// </summary>
	private void CheckShowFreeTip()
	{
		var video = dogShopButton.GetComponent<AdClient>();
		var hasVideo = video.HasRewardedVideo;
		freeTip.SetActive(
			hasVideo &&
			!dogShopTip.activeInHierarchy &&
			data.DogeHave.Count >= 7);
	}

	/// <summary>
	/// Regaining focus re-syncs the accelerator with the wall clock, because time passes while the
	/// app is in the background.
	/// </summary>
	private void OnApplicationFocus(bool focus)
	{
		if (focus == true)
		{
			UpdateAccelerator();
		}
	}

	/// <summary>
	/// Works from the absolute end time, not from a stored countdown. For example, an end time 30 s
	/// ahead yields seconds = 30. A running accelerator only has its remaining time corrected,
	/// while a stopped one is restarted for those 30 s. An end time in the past zeroes the
	/// remaining time.
	/// </summary>
	private void UpdateAccelerator()
	{
		if (CanShowAccelerator())
		{
			var now = DateTime.Now;
			// Measured in milliseconds and divided by 1000 to keep fractional seconds as a float.
			var seconds = (float)((data.SpeedUpEndTime - now).TotalMilliseconds / 1000.0);
			// if the user left before the end of the time
			if (seconds > 0)
			{
				Debug.Log("Start, SpeedUpEndTime: " + data.SpeedUpEndTime
							+ ", LeaveStageTime: " + data.LeaveStageTime
							+ ", now: " + now
							+ ", seconds: " + seconds);

				if (accelerator.remainSeconds > 0)
				{
					accelerator.remainSeconds = seconds;
				}
				else
				{
					accelerator.stage = this;
					accelerator.SetFaster(seconds, controller);
				}
			}
			else
			{
				accelerator.remainSeconds = 0;
			}
		}
	}

	/// <summary>
	/// Shared by the shop button and any code path that needs to log an action before opening the
	/// shop.
	/// </summary>
	private void OnShop()
	{
		lastActionTime = DateTime.Now;
		OpenShop();
	}

	/// <summary>
	/// Returns early while the idle guide runs. The pending theme change below is also delayed
	/// until the guide finishes.
	/// </summary>
	void Update()
	{
		if (inIdleGuide != null)
		{
			return;
		}
		// 如果有子节点，设置为activeTime
		if (popupLayer.childCount > 0)
		{
			lastActionTime = DateTime.Now;
		}
		else if ((DateTime.Now - lastActionTime).TotalSeconds > GameConfig.MaxIdleSeconds)
		{
			// Started at most once at a time, because the early return above skips this while
			// inIdleGuide is set.
			inIdleGuide = StartCoroutine(IdleGuideRoutine());
		}

		// Set from the rewarded-video callback in ChangeTheme. The skin reload and the
		// confirmation hint happen here, in the next Update.
		if (needChangeTheme)
		{
			needChangeTheme = false;
			loadSkin();

			ShowHint(Resources.Load<Sprite>("Texture2D/theme"), GameConfig.Shared.GetLocalString("Theme_OK"), false);
		}
	}

	/// <summary>
	/// Shows the player a drag from a box to the runway, but only after level 1 and only while the
	/// race board is not full. It does nothing if the finger is already visible, for example during
	/// a tutorial step. A box qualifies if it is active, holds a dog, and is neither a cage nor
	/// already racing.
	/// </summary>
	IEnumerator IdleGuideRoutine()
	{
		var finger = transform.Find("OtherLayer/Finger");
		if (data.Level != 1 && board.GetState() != BoardState.Full)
		{
			if (finger == null || !finger.gameObject.activeInHierarchy)
			{
				var validBoxes = this.boxes
					.Where(box =>
						   box.isActiveAndEnabled &&
						   box.data.ID != null &&
						   !box.data.IsCage &&
						   !box.data.IsOnRace);
				if (validBoxes.Any())
				{
					var speed = 2;
					var candidates = validBoxes.ToArray();
					// A random candidate is the fallback. Below it, the first qualifying box among
					// indexes 0, 2, 4, 6 and 8 overrides that choice, so the left column is
					// preferred from the bottom up.
					var from = candidates[UnityEngine.Random.Range(0, candidates.Length)];
					if (validBoxes.Contains(boxes[0]))
					{
						from = boxes[0];
					}
					else if (validBoxes.Contains(boxes[2]))
					{
						from = boxes[2];
					}
					else if (validBoxes.Contains(boxes[4]))
					{
						from = boxes[4];
					}
					else if (validBoxes.Contains(boxes[6]))
					{
						from = boxes[6];
					}
					else if (validBoxes.Contains(boxes[8]))
					{
						from = boxes[8];
					}
					// 拿一个手指
					if (finger == null)
					{
						finger = Instantiate(fingerPrefab, otherLayer);
						finger.name = "Finger";
					}
					finger.GetComponent<DragonBones.UnityArmatureComponent>().animation.Stop();
					// The finger is placed at a fixed local offset from the box and from the
					// footprints, converted to world space.
					var fromPos = from.transform.TransformPoint(new Vector3(150, -114, 0));
					var targetPos = footprints.transform.TransformPoint(new Vector3(100, 0, 0));
					// Five passes at 2 world units per second, with a 0.5 s pause between them.
					// The inner loop ends when MoveTowards reaches the target exactly, which it
					// does on the final step.
					for (int i = 0; i < 5; i++)
					{
						finger.position = fromPos;
						finger.gameObject.SetActive(true);
						while (finger.position != targetPos)
						{
							finger.position = Vector3.MoveTowards(finger.position, targetPos, speed * Time.deltaTime);
							yield return null;
						}
						finger.gameObject.SetActive(false);
						yield return new WaitForSeconds(0.5f);
					}
					// Writing lastActionTime resets the idle timer, so the guide does not restart
					// at once.
					lastActionTime = DateTime.Now;
				}
			}
		}
		inIdleGuide = null;
	}

	/// <summary>
	/// Checks on a random 60–120 s float interval. A new MaoXian is spawned only if none exists and
	/// at least GameConfig.CanShowMaoXian dogs are owned. A skipped spawn waits for the next
	/// interval.
	/// </summary>
	IEnumerator MaoXianRoutine()
	{
		var min = 60f;
		var max = 120f;
		while (true)
		{
			var interval = UnityEngine.Random.Range(min, max);
			// 60秒到120秒之内一定出一次
			yield return new WaitForSeconds(interval);
			if (maoxian == null)
			{
				if (data.DogeHave.Count >= GameConfig.CanShowMaoXian)
				{
					maoxian = Instantiate(maoxianPrefab, transform.Find("DogLayer"));
					maoxian.stage = this;
					// go out from lamaozhuan or the end of runway
					if (UnityEngine.Random.Range(0, 2) == 0)
					{
						maoxian.transform.position = footprints.transform.position;
					}
					else
					{
						maoxian.transform.position = finalTf.position;
					}
					StartCoroutine(MaoXianDestroy());
				}
			}
		}
	}

	/// <summary>
	/// Removes the MaoXian after 10–15 s unless it is already gone. Unity's null check also treats
	/// a destroyed object as null.
	/// </summary>
	IEnumerator MaoXianDestroy()
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(10.0f, 15.0f));
		if (maoxian != null)
		{
			Destroy(maoxian.gameObject);
			maoxian = null;
		}
	}

	/// <summary>
	/// Callers use this after dogs are added or moved on the runway, so the draw order is
	/// recomputed.
	/// </summary>
	internal void SortDogs()
	{
		StartCoroutine(SortDogsRoutine());
	}

	private IEnumerator SortDogsRoutine()
	{
		// 确保安装完毕
		yield return new WaitForEndOfFrame();

		// 先生成石膏像列表
		var dogList = new List<Transform>();
		for (int i = 0; i < runway.childCount; i++)
		{
			var dog = runway.GetChild(i);
			// if it's a statue or box dog
			if(dog.GetComponent<StaticDog>() || dog.GetComponent<IdleDog>())
			{
				dogList.Add(dog);
			}
		}
		// 以几点的y坐标大小从小到大开始排序
		foreach (var dog in dogList.OrderBy(tf => tf.position.y))
		{
			dog.SetAsFirstSibling();
		}
	}

	/// <summary>
	/// Raised by the accelerator, for example when its speed-up changes. Profit per second is the
	/// only thing that depends on it here.
	/// </summary>
	private void OnTimer()
	{
		UpdateProfits();
	}

	private void OnNoobStepChanged(NoobStepType noobStep)
	{
		UpdateFinger();
		// Relies on NoobStepType declaration order: every step from Race1 onward shows these
		// buttons.
		settingsButton.gameObject.SetActive(controller.state.NoobStep >= NoobStepType.Race1);
		albumButton.gameObject.SetActive(controller.state.NoobStep >= NoobStepType.Race1);
		trashcan.gameObject.SetActive(CanShowTrashcan());
	}

	/// <summary>
	/// Together with OnMoneyChanged, keeps the buy button enabled exactly when the current price is
	/// at most data.Money.
	/// </summary>
	private void OnTimesChanged(int times, bool is20Per)
	{
		var needMoney = GameConfig.Shared.GetCostMoney(firstDogID, times, is20Per);
		cost.text = GameUtil.FormatNumber(needMoney);
		buyButton.interactable = needMoney <= data.Money;
	}

	/// <summary>
	/// Ignores its argument and rereads data.Money, so it gives the same result whichever value the
	/// event passes.
	/// </summary>
	private void OnMoneyChanged(double moneyValue)
	{
		money.text = GameUtil.FormatNumber(data.Money);
		var times = data.DogeBuyStates[firstDogID].Times;
		var is20Per = data.DogeBuyStates[firstDogID].Is20Per;
		var needMoney = GameConfig.Shared.GetCostMoney(firstDogID, times, is20Per);
		buyButton.interactable = needMoney <= data.Money;
	}

	/// <summary>
	/// The slider is clamped to 1. Reaching the requirement opens the level-up popup. The level
	/// rises only when that popup closes, so until then exp stays at or above need.
	/// </summary>
	private void OnExpChanged(int exp)
	{
		var need = GameConfig.Shared.RequireExp(data.Level);
		expSlider.value = Mathf.Min((float)data.Exp / need, 1);
		if (data.Exp >= need)
		{
			ShowLevelUp();
		}
	}

	/// <summary>
	/// Zeroing exp means each level starts its bar from empty. It also fires OnExpChanged once that
	/// handler is subscribed. The visibility of the shop, dog shop and accelerator is re-gated
	/// against the new level.
	/// </summary>
	private void OnLevelChanged(int level)
	{
		data.Exp = 0;
		expText.text = data.Level.ToString();
		shopButton.gameObject.SetActive(CanShowShopButton());
		dogShopButton.gameObject.SetActive(data.DogeHave.Count >= GameConfig.CanDogShop);
		accelerator.gameObject.SetActive(CanShowAccelerator());
		UpdateBoard();
	}

	/// <summary>
	/// Opens the shop only if at least one IAP key for this stage has PlayerPrefs value 0. If every
	/// key is nonzero, or the list is empty, nothing opens.
	/// </summary>
	internal void OpenShop()
	{
		// 至少有一个打开
		string key = null;
		foreach (var iap in GameConfig.Shared.multipleIAPs[stageType])
		{
			if (PlayerPrefs.GetInt(iap, 0) == 0)
			{
				key = iap;
				break;
			}
		}
		if (key != null)
		{
			var shop = Instantiate(shopPrefab, popupLayer);
			shop.stage = this;
		}
	}

	/// <summary>
	/// The list is handed to the popup as is and read there.
	/// </summary>
	internal void ShowOfflineComplete(List<double> offlineMoney)
	{
		var complete = Instantiate(offlineCompletePrefab, popupLayer);
		complete.offlineMoney = offlineMoney;
	}

	/// <summary>
	/// Fields are assigned right after Instantiate. Unity has already run the hint's Awake by then,
	/// so only code running later, such as Start, sees these values.
	/// </summary>
	public void ShowHint(Sprite sprite, string text, bool autoClose, Action onClose = null, Action onOK = null)
	{
		var hint = Instantiate(hintPrefab, popupLayer);
		hint.sprite = sprite;
		hint.text = text;
		hint.autoClose = autoClose;
		hint.OnClose = onClose;
		hint.OnOK = onOK;
	}

	/// <summary>
	/// Waits one full interval first. After that it rolls once per second with a 1-in-rate chance
	/// (integer Random.Range excludes rate). A successful drop waits the full interval again. A
	/// roll that finds no free box or the wrong tutorial step retries after 1 s.
	/// </summary>
	private IEnumerator CageRoutine()
	{
		var interval = GameConfig.CageInterval;
		var rate = GameConfig.RateOfDeliverCage;
		yield return new WaitForSeconds(interval);
		while (true)
		{
			if (UnityEngine.Random.Range(0, rate) == 0)
			{
				if (LoadCage())
				{
					yield return new WaitForSeconds(interval);
				}
				else
				{
					yield return new WaitForSeconds(1);
				}
			}
			else
			{
				yield return new WaitForSeconds(1);
			}
		}
	}

	/// <summary>
	/// Picks a random box among the unlocked ones that are empty and in the Empty state. Returns
	/// -1 when there is none.
	/// </summary>
	public int GetValidBoxIndex()
	{
		// 找出所有可以放置的盒子
		var validIndexes = new List<int>();
		// Only the active boxes, the first BoxCount() of them, are considered. A box must be empty
		// in the saved data and also be in the Empty state, so boxes that are mid-swap or
		// otherwise busy are skipped.
		for (var i = 0; i < BoxCount(); i++)
		{
			if (data.DogePlaceStates[i].ID == null && boxes[i].state == BoxState.Empty)
			{
				validIndexes.Add(i);
			}
		}
		// 没有可用的盒子
		if (validIndexes.Count() == 0)
		{
			return -1;
		}

		var index = UnityEngine.Random.Range(0, validIndexes.Count());
		return validIndexes[index];
	}

	/// <summary>
	/// Both boxes are marked Swapping before loading. This keeps them out of GetValidBoxIndex until
	/// Box clears the state.
	/// </summary>
	internal void SwapToBox(Box firstBox, Box secondBox)
	{
		// change state to Swapping
		firstBox.state = BoxState.Swapping;
		secondBox.state = BoxState.Swapping;

		// Both IDs are read before either load, so the swap does not depend on what LoadDog writes
		// into the box data. A null ID moves an empty slot.
		var firstID = firstBox.data.ID;
		var secondID = secondBox.data.ID;
		secondBox.LoadDog(firstID);
		firstBox.LoadDog(secondID);
	}

	/// <summary>
	/// Money is charged and the buy count raised only if the cage was actually placed.
	/// </summary>
	internal void BuyCage(CageType cageType, string dogID, int boxIndexParam, double needMoney)
	{
		if (LoadCage(cageType, dogID, boxIndexParam))
		{
			data.Money -= needMoney;
			data.DogeBuyStates[dogID].Times++;
			controller.PlayEffect("IAPBuy");
		}
	}

	/// <summary>
	/// Cages drop only from tutorial step Wait2, IceWorld or NoobCompleted. Returns false, placing
	/// nothing, for any other step or when no box is free.
	/// </summary>
	private bool LoadCage(CageType cageType = CageType.CageBlue, string dogID = null, int? boxIndexParam = null)
	{
		if (controller.state.NoobStep != NoobStepType.Wait2 &&
			controller.state.NoobStep != NoobStepType.IceWorld &&
			controller.state.NoobStep != NoobStepType.NoobCompleted)
		{
			return false;
		}
		// An explicit index from BuyCage is used as given. Only the random drop path looks for a
		// free box.
		var boxIndex = boxIndexParam ?? GetValidBoxIndex();
		if (boxIndex < 0)
		{
			return false;
		}

		if (dogID == null)
		{
			// Without a given dog, a random tier is chosen. Early tiers are weighted more, and the
			// range grows as more dogs are owned. With 6 owned dogs, level = 2 and num = 7, so
			// tempStep is 0–6. The thresholds are 8·(1−0.5^(i+1)): 4 for i = 0 and 6 for i = 1.
			// Values 0–4 give step 0 and 5–6 give step 1.
			var level = Mathf.Max(0, data.DogeHave.Count - 4);
			// 一共几个数字
			var num = (int)Mathf.Pow(2, level + 1) - 1;
			var tempStep = UnityEngine.Random.Range(0, num);

			var power = Mathf.Pow(2, level);
			var step = 0;
			// 从0到level
			for (int i = 0; i <= level; i++)
			{
				var unqualified = power * (1 - Mathf.Pow(0.5f, i + 1)) * 2;
				if (tempStep <= unqualified)
				{
					step = i;
					break;
				}
			}
			dogID = GameConfig.Shared.GetDogID(stageType, step);
		}
		// The cage is loaded into the box's own objects. The chosen index is not written to
		// data.DogePlaceStates here.
		boxes[boxIndex].LoadCage(cageType, dogID);
		return true;
	}

	/// <summary>
	/// Returns the seconds between payouts, not a velocity: UpdateProfits divides profit by it. A
	/// configured 4 becomes 2 while accelerated and about 1.82 when the board is also full.
	/// </summary>
	internal float GetSpeed(string ID)
	{
		var baseSpeed = GameConfig.Shared.DogConfigs[ID].Speed;
		if (accelerator.IsFaster())
		{
			baseSpeed /= 2;
		}
		if (board.GetState() == BoardState.Full)
		{
			baseSpeed /= 1.1f;
		}
		return baseSpeed;
	}

	internal void UpdateFootprints()
	{
		StartCoroutine(UpdateFootprintsRoutine());
	}

	/// <summary>
	/// The racing-dog count is read at end of frame, so the footprints show the runway after this
	/// frame's additions and removals.
	/// </summary>
	private IEnumerator UpdateFootprintsRoutine()
	{
		// 等待1帧，否则赛车狗总数没更新
		yield return new WaitForEndOfFrame();
		var current = dogShadow.GetComponentsInChildren<RacingDog>().Count();
		var total = GetRacingDogCapacity();
		footprints.Current = current;
		footprints.Total = total;
	}

	/// <summary>
	/// GetRacingDogs is lazy, so each Count call here rescans the boxes. When more than one dog
	/// races and every lane is filled, the board shows the +10 state. Otherwise it shows
	/// current/capacity, for example 2/3.
	/// </summary>
	internal void UpdateBoard()
	{
		var racingBoxes = GetRacingDogs();
		if (racingBoxes.Count() > 1 && racingBoxes.Count() == GetRacingDogCapacity())
		{
			board.SetPlus(10);
		}
		else
		{
			board.SetNumber(racingBoxes.Count(), GetRacingDogCapacity());
		}
	}

	/// <summary>
	/// The shop button is hidden once PlayerPrefs marks that one IAP key as nonzero, whatever the
	/// level.
	/// </summary>
	internal bool CanShowShopButton()
	{
		return data.Level >= GameConfig.CanShop
			&& PlayerPrefs.GetInt("IAP_double3", 0) == 0;
	}

	private bool CanShowAccelerator()
	{
		return data.Level >= GameConfig.CanAccelerator;
	}

	private bool CanShowTrashcan()
	{
		// Relies on enum order, so every step from IceWorld on counts.
		return controller.state.NoobStep >= NoobStepType.IceWorld;
	}

	/// <summary>
	/// Both the up and down routines are stopped before a new one starts, so only one ever drives
	/// the scale. The scale changes 0.01 per frame, so going from 1.0 to 1.5 takes about 50 frames.
	/// </summary>
	internal void ScaleUpTrashcan()
	{
		if (!CanShowTrashcan())
		{
			return;
		}
		if (ScaleUpTrashcanRoutine != null)
		{
			StopCoroutine(ScaleUpTrashcanRoutine);
		}
		if (ScaleDownTrashcanRoutine != null)
		{
			StopCoroutine(ScaleDownTrashcanRoutine);
		}
		ScaleUpTrashcanRoutine = StartCoroutine(ScaleTrashcan(true));
	}

	internal void ScaleDownTrashcan()
	{
		if (!CanShowTrashcan())
		{
			return;
		}
		if (ScaleUpTrashcanRoutine != null)
		{
			StopCoroutine(ScaleUpTrashcanRoutine);
		}
		if (ScaleDownTrashcanRoutine != null)
		{
			StopCoroutine(ScaleDownTrashcanRoutine);
		}
		ScaleDownTrashcanRoutine = StartCoroutine(ScaleTrashcan(false));
	}

	/// <summary>
	/// The sign flips with the current scale, so this works from any starting size, including from
	/// the middle of an interrupted animation.
	/// </summary>
	private IEnumerator ScaleTrashcan(bool isUp)
	{
		var target = 1.0f;
		if (isUp)
		{
			target = 1.5f;
		}

		while (!Mathf.Approximately(trashcan.localScale.x, target))
		{
			var seed = (trashcan.localScale.x > target) ? -1 : 1;

			var scale = trashcan.localScale.x + seed * 0.01f;
			trashcan.localScale = new Vector3(scale, scale, scale);
			yield return null;
		}
		// Only the finished direction's handle is cleared, so the stop calls in ScaleUpTrashcan
		// and ScaleDownTrashcan skip it.
		if (isUp)
		{
			ScaleUpTrashcanRoutine = null;
		}
		else
		{
			ScaleDownTrashcanRoutine = null;
		}
	}

	/// <summary>
	/// Finds the new dog's 1-based position in this stage's Next chain. For example, the third dog
	/// in the chain gives step = 3. If the ID is not in the chain, step ends at the chain length
	/// plus one. The dog shop button appears once that position reaches GameConfig.CanDogShop.
	/// </summary>
	internal void OnHaveNewDog(string dogID)
	{
		dogShopTip.SetActive(true);
		CheckShowFreeTip();

		if (!dogShopButton.gameObject.activeInHierarchy)
		{
			var id = GameConfig.Shared.GetDogID(data.stageType, 0);
			var step = 1;
			while(id!=null)
			{
				if (id == dogID)
				{
					break;
				}
				step += 1;
				id = GameConfig.Shared.DogConfigs[id].Next;
			}
			if (step >= GameConfig.CanDogShop)
			{
				dogShopButton.gameObject.SetActive(true);
				// During Wait2, unlocking the dog shop advances the tutorial to its DogShop step,
				// and the finger then points at the button.
				if (controller.state.NoobStep == NoobStepType.Wait2)
				{
					controller.state.NoobStep = NoobStepType.DogShop;
				}
			}
		}
		// Equality, not >=, so the theme popup is offered only when the owned count lands exactly
		// on GameConfig.CanChangeTheme, and only if a rewarded video is ready.
		if (data.DogeHave.Count == GameConfig.CanChangeTheme &&
			accelerator.GetComponent<AdClient>().HasRewardedVideo)
		{
			Instantiate(Resources.Load<Theme>("Prefabs/Theme"), popupLayer);
		}
	}

	/// <summary>
	/// The finger is one shared object found by name under OtherLayer and created lazily. Each
	/// tutorial step either places it with a looping animation, hands it to a guide coroutine, or
	/// hides it. It is not hidden while the idle guide is using it.
	/// </summary>
	private void UpdateFinger()
	{
		var finger = transform.Find("OtherLayer/Finger");
		switch (controller.state.NoobStep)
		{
			case NoobStepType.BuyOne:
				{
					if (finger == null)
					{
						finger = Instantiate(fingerPrefab, otherLayer);
						finger.name = "Finger";
					}
					finger.position = buyButton.transform.position;
					finger.localPosition += new Vector3(200, -50);
					finger.GetComponent<UnityArmatureComponent>().animation.Play(null, -1);
				}
				break;
			case NoobStepType.BuyTwo:
				{
					if (finger == null)
					{
						finger = Instantiate(fingerPrefab, otherLayer);
						finger.name = "Finger";
					}
					finger.position = buyButton.transform.position;
					finger.localPosition += new Vector3(200, -50);
					finger.GetComponent<UnityArmatureComponent>().animation.Play(null, -1);
				}
				break;
			case NoobStepType.Merge1:
			case NoobStepType.Merge2:
				{
					if (finger == null)
					{
						finger = Instantiate(fingerPrefab, otherLayer);
						finger.name = "Finger";
					}
					// MergeGuide and RaceGuide stop themselves once the tutorial leaves their
					// steps, so the coroutine started here needs no handle.
					StartCoroutine(MergeGuide(finger));
				}
				break;
			case NoobStepType.Merging1:
			case NoobStepType.Merging2:
				{
					if (finger != null && inIdleGuide == null)
					{
						finger.gameObject.SetActive(false);
					}
				}
				break;
			case NoobStepType.Race1:
			case NoobStepType.Race2:
				{
					if (finger == null)
					{
						finger = Instantiate(fingerPrefab, otherLayer);
						finger.name = "Finger";
					}
					finger.gameObject.SetActive(true);
					StartCoroutine(RaceGuide(finger));
				}
				break;
			case NoobStepType.Wait1:
			case NoobStepType.Wait2:
				{
					if (finger != null && inIdleGuide == null)
					{
						finger.gameObject.SetActive(false);
					}
				}
				break;
			case NoobStepType.Back:
				{
					if (finger == null)
					{
						finger = Instantiate(fingerPrefab, otherLayer);
						finger.name = "Finger";
					}
					finger.gameObject.SetActive(true);
					finger.position = boxes[0].transform.position;
					finger.localPosition += new Vector3(150, -114, 0);
					finger.GetComponent<UnityArmatureComponent>().animation.Play(null, -1);
				}
				break;
			case NoobStepType.Open:
				{
					if (finger == null)
					{
						finger = Instantiate(fingerPrefab, otherLayer);
						finger.name = "Finger";
					}
					finger.gameObject.SetActive(true);
					finger.position = boxes[1].transform.position;
					finger.localPosition += new Vector3(150, -114, 0);
					finger.GetComponent<UnityArmatureComponent>().animation.Play(null, -1);
				}
				break;
			case NoobStepType.DogShop:
				{
					dogShopTip.SetActive(true);
					CheckShowFreeTip();

					if (finger == null)
					{
						finger = Instantiate(fingerPrefab, otherLayer);
						finger.name = "Finger";
					}
					finger.gameObject.SetActive(true);
					finger.position = dogShopButton.transform.position;
					finger.localPosition += new Vector3(150, 0, 0);
					finger.GetComponent<UnityArmatureComponent>().animation.Play(null, -1);
				}
				break;
			case NoobStepType.IceWorld:
				{
					if (finger != null && inIdleGuide == null)
					{
						finger.gameObject.SetActive(false);
					}
				}
				break;
			default:
				{
				}
				break;
		}
	}

	/// <summary>
	/// Sorts racing dogs by the integer after the last '_' in their box data ID, so "abc_12" sorts
	/// as 12. Each dog and its dogRun object is then moved to the end of its sibling list, so
	/// higher numbers are drawn on top. An ID without a trailing number makes int.Parse throw.
	/// </summary>
	internal void ReorderRacingDog()
	{
		var racingDogs = dogShadow.GetComponentsInChildren<RacingDog>()
			.OrderBy(arg =>
			{
				var boxID = arg.box.data.ID;
				var underline = boxID.LastIndexOf('_');
				return int.Parse(boxID.Substring(underline + 1));
			});


			foreach (var dog in racingDogs)
			{
				dog.transform.SetAsLastSibling();
				dog.dogRun.SetAsLastSibling();
			}
	}

	/// <summary>
	/// Capacity grows by one lane per level until GameConfig.MaxRacingDogs.
	/// </summary>
	internal int GetRacingDogCapacity()
	{
		return Mathf.Min(data.Level, GameConfig.MaxRacingDogs);
	}

	/// <summary>
	/// The index filter excludes inactive boxes beyond BoxCount(). The query runs again on every
	/// enumeration, so it always reflects the current box data.
	/// </summary>
	internal IEnumerable<Box> GetRacingDogs()
	{
		var boxCount = BoxCount();
		return boxes.Where((box, index) => (index < boxCount && box.data.ID != null && box.data.IsOnRace));
	}

	/// <summary>
	/// Loops for as long as the tutorial stays in Race1 or Race2. Each pass reparents the finger,
	/// waits a frame, snaps it back to box 0, and slides it at 1 unit per second toward the
	/// footprints' x along a horizontal line.
	/// </summary>
	private IEnumerator RaceGuide(Transform finger)
	{
		var moveSpeed = 1f;
		// 先停止动画
		finger.GetComponent<UnityArmatureComponent>().animation.Stop();
		var fromPos = boxes[0].transform.TransformPoint(new Vector3(101, -114, 0));
		var toPos = new Vector3(footprints.transform.TransformPoint(new Vector3(101, -114, 0)).x, fromPos.y, fromPos.z);
		// 不加这两行，设置了SetActive.false，再SetActive.true会跳来跳去
		while (controller.state.NoobStep == NoobStepType.Race1 || controller.state.NoobStep == NoobStepType.Race2 )
		{
			finger.SetParent(otherLayer);
			yield return null;
			finger.position = fromPos;
			yield return null;
			while (finger.position != toPos &&
					(controller.state.NoobStep == NoobStepType.Race1 || controller.state.NoobStep == NoobStepType.Race2 ))
			{
				finger.position = Vector3.MoveTowards(finger.position, toPos, moveSpeed * Time.deltaTime);
				yield return null;
			}
		}
	}

	/// <summary>
	/// Same pattern as RaceGuide, but it slides from box 1 to box 0. These are the two boxes filled
	/// by the BuyOne and BuyTwo tutorial purchases.
	/// </summary>
	private IEnumerator MergeGuide(Transform finger)
	{
		var moveSpeed = 1f;
		// 先停止动画
		finger.GetComponent<UnityArmatureComponent>().animation.Stop();
		var fromPos = boxes[1].transform.TransformPoint(new Vector3(101, -114, 0));
		var toPos = boxes[0].transform.TransformPoint(new Vector3(101, -114, 0));
		// 不加这两行，设置了SetActive.false，再SetActive.true会跳来跳去
		while (controller.state.NoobStep == NoobStepType.Merge1 || controller.state.NoobStep == NoobStepType.Merge2)
		{
			finger.SetParent(otherLayer);
			yield return null;
			finger.position = fromPos;
			yield return null;
			while (finger.position != toPos &&
					(controller.state.NoobStep == NoobStepType.Merge1 || controller.state.NoobStep == NoobStepType.Merge2))
			{
				finger.position = Vector3.MoveTowards(finger.position, toPos, moveSpeed * Time.deltaTime);
				yield return null;
			}
		}
	}

	/// <summary>
	/// The exp is not applied here. It is applied by MoveToExpLevel when the stars reach the level
	/// badge, so the bar moves only after the animation.
	/// </summary>
	internal void AddExp(Box otherBox, int exp)
	{
		var expStars = Instantiate(expStarsPrefab, this.transform);
		var fromPos = otherBox.transform.position;
		StartCoroutine(MoveToExpLevel(expStars, fromPos, expLevel, exp));
	}

	/// <summary>
	/// Exp is added as soon as the stars arrive, before the level badge pulses from 1.0 to 1.2 and
	/// back. It is capped at the requirement, so the surplus from one merge is dropped.
	/// </summary>
	private IEnumerator MoveToExpLevel(ParticleSystem expStars, Vector3 fromPos, Transform to, int exp)
	{
		var moveSpeed = 5f;
		expStars.transform.position = fromPos;
		var toPos = to.transform.position;
		while (expStars.transform.position != toPos)
		{
			expStars.transform.position = Vector3.MoveTowards(expStars.transform.position, toPos, moveSpeed * Time.deltaTime);
			yield return null;
		}
		Destroy(expStars.gameObject);
		var need = GameConfig.Shared.RequireExp(data.Level);
		// Example: with need = 100 and 90 exp, a 20-exp merge stores 100. Setting data.Exp fires
		// OnExpChanged, which opens the level-up popup.
		data.Exp = Math.Min(data.Exp + exp, need);
		while (to.localScale.x < 1.2f)
		{
			to.localScale += new Vector3(0.01f, 0.01f, 0.01f);
			yield return null;
		}
		while (to.localScale.x > 1f)
		{
			to.localScale -= new Vector3(0.01f, 0.01f, 0.01f);
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Level 1 gives 4 boxes, and each level adds one up to GameConfig.MaxBoxes. LayoutBoxes
	/// repeats this formula.
	/// </summary>
	internal int BoxCount()
	{
		return Mathf.Min(data.Level + 3, GameConfig.MaxBoxes);
	}

	/// <summary>
	/// The popup offers exactly one kind of reward per level: a new box while boxes can still grow,
	/// else a new lane while lanes can still grow, else coins. At level 13 the coin amount is
	/// (13−12)·100000 + 1755000 = 1,855,000.
	/// </summary>
	private void ShowLevelUp()
	{
		if (data.Level >= GameConfig.MaxLevel)
		{
			return;
		}

		var levelUp = Instantiate(levelUpPrefab, popupLayer);
		levelUp.showBox = BoxCount() < GameConfig.MaxBoxes;
		levelUp.showFootprint = GetRacingDogCapacity() < GameConfig.MaxRacingDogs;
		levelUp.showCoins = !levelUp.showBox && !levelUp.showFootprint;
		levelUp.money = (data.Level - 12) * 100000 + 1755000;
		// The level changes only when the popup closes. Level++ fires OnLevelChanged, which zeroes
		// exp and refreshes the board. LayoutBoxes then reads the new level, which activates the
		// extra box.
		levelUp.OnClosed += () =>
		{
			data.Level++;
			if (levelUp.showBox)
			{
				LayoutBoxes();
			}
			if (levelUp.showFootprint)
			{
				footprints.Total++;
			}
			if (levelUp.showCoins)
			{
				data.Money += levelUp.money;
			}

			if (data.DogeHave.Count() >= 7)
			{
				ShowRate(false);
			}
		};
	}

	/// <summary>
	/// Does nothing before GameConfig.Shared.rateStart. Otherwise the prompt is forced by makeSure,
	/// or shown on a 50% roll while the stored rate count is below 2.
	/// </summary>
	public void ShowRate(bool makeSure)
	{
		if (DateTime.Now > GameConfig.Shared.rateStart)
		{
			if (makeSure ||
				(PlayerPrefs.GetInt(GameConfig.RateCountKey, 0) < 2 &&
				UnityEngine.Random.Range(0, 2) == 0))
			{
				var rate = Instantiate(ratePrefab, popupLayer);
			}
		}
	}

	/// <summary>
	/// Always creates GameConfig.MaxBoxes boxes, so data.DogePlaceStates must hold at least that
	/// many entries. Boxes past BoxCount() stay inactive until a level-up lets LayoutBoxes turn
	/// them on.
	/// </summary>
	private void loadDogPlaces()
	{
		var boxCount = BoxCount();
		var racingCount = 0;
		for (int i = 0; i < GameConfig.MaxBoxes; i++)
		{
			var box = Instantiate(boxPrefab);
			box.name = "Box" + boxIndex++;
			if (i >= boxCount)
			{
				box.gameObject.SetActive(false);
			}
			box.transform.SetParent(playground);
			box.transform.localScale = Vector3.one;
			boxes.Add(box);
			box.data = data.DogePlaceStates[i];
			// Boxes start in the accelerated run state if a speed-up is already active when they
			// are created.
			box.data.DogeRunStateNow = CalculateRunState();
			box.stage = this;
			if (box.data.IsOnRace)
			{
				racingCount++;
			}
		}
		LayoutBoxes();
		// Board, footprints and profits wait until the end of the frame so that the boxes' own
		// setup has run first.
		StartCoroutine(LoadUIRoutine());
	}

	private IEnumerator LoadUIRoutine()
	{
		yield return new WaitForEndOfFrame();
		UpdateBoard();
		UpdateFootprints();
		UpdateProfits();
	}

	internal DogeRunState CalculateRunState()
	{
		if (accelerator.IsFaster())
		{
			return DogeRunState.Accelerate;
		}
		return DogeRunState.Normal;
	}

	/// <summary>
	/// Sums profit per second over the racing boxes. A dog paying 10 every 2 s adds 5/s, and 10/s
	/// while accelerated, since GetSpeed halves the interval.
	/// </summary>
	public void UpdateProfits()
	{
		var result = 0.0;
		var racingBoxes = GetRacingDogs();
		foreach (var box in racingBoxes)
		{
			var dogID = box.data.ID;
			var baseProfit = GameConfig.Shared.GetProfit(dogID, stageType);
			var timeInterval = GetSpeed(dogID);
			result += baseProfit / timeInterval;
		}

		moneyPerSecond.text = GameUtil.FormatNumber(result) + "/s";
	}

	/// <summary>
	/// Lays out the active boxes in rows around the playground centre, shifted up by deltaY = 70.
	/// With 5 boxes, the rows sit at y = -310, 70 and 450, and box 4 is centred alone on top. Each
	/// branch activates only the newest box, the one at index boxCount−1.
	/// </summary>
	public void LayoutBoxes()
	{
		float deltaY = 70;
		var boxCount = Mathf.Min(data.Level + 3, GameConfig.MaxBoxes);
		if (boxCount == 4)
		{
			float gapX = 180;
			float gapY = 200;

			boxes[0].transform.localPosition = new Vector3(-gapX, -gapY + deltaY);
			boxes[1].transform.localPosition = new Vector3(gapX, -gapY + deltaY);
			boxes[2].transform.localPosition = new Vector3(-gapX, gapY + deltaY);
			boxes[3].transform.localPosition = new Vector3(gapX, gapY + deltaY);
		}
		else if (boxCount == 5)
		{
			float gapX = 180;
			float gapY = 190;

			boxes[0].transform.localPosition = new Vector3(-gapX, -2 * gapY + deltaY);
			boxes[1].transform.localPosition = new Vector3(gapX, -2 * gapY + deltaY);
			boxes[2].transform.localPosition = new Vector3(-gapX, 0 * gapY + deltaY);
			boxes[3].transform.localPosition = new Vector3(gapX, 0 * gapY + deltaY);
			boxes[4].transform.localPosition = new Vector3(0, 2 * gapY + deltaY);
			boxes[4].gameObject.SetActive(true);
		}
		else if (boxCount == 6)
		{
			float gapX = 180;
			float gapY = 190;

			boxes[0].transform.localPosition = new Vector3(-gapX, -2 * gapY + deltaY);
			boxes[1].transform.localPosition = new Vector3(gapX, -2 * gapY + deltaY);
			boxes[2].transform.localPosition = new Vector3(-gapX, 0 * gapY + deltaY);
			boxes[3].transform.localPosition = new Vector3(gapX, 0 * gapY + deltaY);
			boxes[4].transform.localPosition = new Vector3(-gapX, 2 * gapY + deltaY);
			boxes[5].transform.localPosition = new Vector3(gapX, 2 * gapY + deltaY);
			boxes[5].gameObject.SetActive(true);
		}
		else if (boxCount == 7)
		{
			float gapX = 180;
			float gapY = 140;
			// Seven or more boxes no longer fit at full size. They shrink to 0.9 here and to 0.7
			// from nine on, with smaller vertical gaps.
			var scale = 0.9f;

			boxes[0].transform.localPosition = new Vector3(-gapX, -3 * gapY + deltaY);
			boxes[1].transform.localPosition = new Vector3(gapX, -3 * gapY + deltaY);
			boxes[2].transform.localPosition = new Vector3(-gapX, -1 * gapY + deltaY);
			boxes[3].transform.localPosition = new Vector3(gapX, -1 * gapY + deltaY);
			boxes[4].transform.localPosition = new Vector3(-gapX, 1 * gapY + deltaY);
			boxes[5].transform.localPosition = new Vector3(gapX, 1 * gapY + deltaY);
			boxes[6].transform.localPosition = new Vector3(0, 3 * gapY + deltaY);

			// The scale is applied to the whole pool, including inactive boxes, so a box turned on
			// later already matches.
			foreach (var box in boxes)
			{
				box.transform.localScale = new Vector3(scale, scale, scale);
			}

			boxes[6].gameObject.SetActive(true);
		}
		if (boxCount == 8)
		{
			float gapX = 180;
			float gapY = 140;
			var scale = 0.9f;

			boxes[0].transform.localPosition = new Vector3(-gapX, -3 * gapY + deltaY);
			boxes[1].transform.localPosition = new Vector3(gapX, -3 * gapY + deltaY);
			boxes[2].transform.localPosition = new Vector3(-gapX, -1 * gapY + deltaY);
			boxes[3].transform.localPosition = new Vector3(gapX, -1 * gapY + deltaY);
			boxes[4].transform.localPosition = new Vector3(-gapX, 1 * gapY + deltaY);
			boxes[5].transform.localPosition = new Vector3(gapX, 1 * gapY + deltaY);
			boxes[6].transform.localPosition = new Vector3(-gapX, 3 * gapY + deltaY);
			boxes[7].transform.localPosition = new Vector3(gapX, 3 * gapY + deltaY);

			foreach (var box in boxes)
			{
				box.transform.localScale = new Vector3(scale, scale, scale);
			}
			boxes[7].gameObject.SetActive(true);
		}
		else if (boxCount == 9)
		{
			float gapX = 180;
			float gapY = 110;
			var scale = 0.7f;
			boxes[0].transform.localPosition = new Vector3(-gapX, -4 * gapY + deltaY);
			boxes[1].transform.localPosition = new Vector3(gapX, -4 * gapY + deltaY);
			boxes[2].transform.localPosition = new Vector3(-gapX, -2 * gapY + deltaY);
			boxes[3].transform.localPosition = new Vector3(gapX, -2 * gapY + deltaY);
			boxes[4].transform.localPosition = new Vector3(-gapX, 0 * gapY + deltaY);
			boxes[5].transform.localPosition = new Vector3(gapX, 0 * gapY + deltaY);
			boxes[6].transform.localPosition = new Vector3(-gapX, 2 * gapY + deltaY);
			boxes[7].transform.localPosition = new Vector3(gapX, 2 * gapY + deltaY);
			boxes[8].transform.localPosition = new Vector3(0, 4 * gapY + deltaY);
			foreach (var box in boxes)
			{
				box.transform.localScale = new Vector3(scale, scale, scale);
			}
			boxes[8].gameObject.SetActive(true);
		}
		else if (boxCount == 10)
		{
			var gapX = 180;
			var gapY = 110;
			var scale = 0.7f;
			boxes[0].transform.localPosition = new Vector3(-gapX, -4 * gapY + deltaY);
			boxes[1].transform.localPosition = new Vector3(gapX, -4 * gapY + deltaY);
			boxes[2].transform.localPosition = new Vector3(-gapX, -2 * gapY + deltaY);
			boxes[3].transform.localPosition = new Vector3(gapX, -2 * gapY + deltaY);
			boxes[4].transform.localPosition = new Vector3(-gapX, 0 * gapY + deltaY);
			boxes[5].transform.localPosition = new Vector3(gapX, 0 * gapY + deltaY);
			boxes[6].transform.localPosition = new Vector3(-gapX, 2 * gapY + deltaY);
			boxes[7].transform.localPosition = new Vector3(gapX, 2 * gapY + deltaY);
			boxes[8].transform.localPosition = new Vector3(-gapX, 4 * gapY + deltaY);
			boxes[9].transform.localPosition = new Vector3(gapX, 4 * gapY + deltaY);
			foreach (var box in boxes)
			{
				box.transform.localScale = new Vector3(scale, scale, scale);
			}
			boxes[9].gameObject.SetActive(true);
		}
		else if (boxCount == 11)
		{
			var gapX = 180;
			var gapY = 110;
			var bigGapX = 220;
			var scale = 0.7f;
			boxes[0].transform.localPosition = new Vector3(-gapX, -4 * gapY + deltaY);
			boxes[1].transform.localPosition = new Vector3(gapX, -4 * gapY + deltaY);
			boxes[2].transform.localPosition = new Vector3(-gapX, -2 * gapY + deltaY);
			boxes[3].transform.localPosition = new Vector3(gapX, -2 * gapY + deltaY);
			boxes[4].transform.localPosition = new Vector3(-gapX, 0 * gapY + deltaY);
			boxes[5].transform.localPosition = new Vector3(gapX, 0 * gapY + deltaY);
			boxes[6].transform.localPosition = new Vector3(-gapX, 2 * gapY + deltaY);
			boxes[7].transform.localPosition = new Vector3(gapX, 2 * gapY + deltaY);
			// From eleven boxes on, rows widen to three columns at ±220. The higher indexes fill
			// the right column from the top row downward, so existing boxes 0–9 keep their places.
			boxes[8].transform.localPosition = new Vector3(-bigGapX, 4 * gapY + deltaY);
			boxes[9].transform.localPosition = new Vector3(0, 4 * gapY + deltaY);
			boxes[10].transform.localPosition = new Vector3(bigGapX, 4 * gapY + deltaY);
			foreach (var box in boxes)
			{
				box.transform.localScale = new Vector3(scale, scale, scale);
			}
			boxes[10].gameObject.SetActive(true);
		}
		else if (boxCount == 12)
		{
			var gapX = 180;
			var gapY = 110;
			var bigGapX = 220;
			var scale = 0.7f;
			boxes[0].transform.localPosition = new Vector3(-gapX, -4 * gapY + deltaY);
			boxes[1].transform.localPosition = new Vector3(gapX, -4 * gapY + deltaY);
			boxes[2].transform.localPosition = new Vector3(-gapX, -2 * gapY + deltaY);
			boxes[3].transform.localPosition = new Vector3(gapX, -2 * gapY + deltaY);
			boxes[4].transform.localPosition = new Vector3(-gapX, 0 * gapY + deltaY);
			boxes[5].transform.localPosition = new Vector3(gapX, 0 * gapY + deltaY);
			boxes[6].transform.localPosition = new Vector3(-bigGapX, 2 * gapY + deltaY);
			boxes[7].transform.localPosition = new Vector3(0, 2 * gapY + deltaY);
			boxes[11].transform.localPosition = new Vector3(bigGapX, 2 * gapY + deltaY);
			boxes[8].transform.localPosition = new Vector3(-bigGapX, 4 * gapY + deltaY);
			boxes[9].transform.localPosition = new Vector3(0, 4 * gapY + deltaY);
			boxes[10].transform.localPosition = new Vector3(bigGapX, 4 * gapY + deltaY);
			foreach (var box in boxes)
			{
				box.transform.localScale = new Vector3(scale, scale, scale);
			}
			boxes[11].gameObject.SetActive(true);
		}
		if (boxCount == 13)
		{
			var gapX = 180;
			var gapY = 110;
			var bigGapX = 220;
			var scale = 0.7f;
			boxes[0].transform.localPosition = new Vector3(-gapX, -4 * gapY + deltaY);
			boxes[1].transform.localPosition = new Vector3(gapX, -4 * gapY + deltaY);
			boxes[2].transform.localPosition = new Vector3(-gapX, -2 * gapY + deltaY);
			boxes[3].transform.localPosition = new Vector3(gapX, -2 * gapY + deltaY);
			boxes[4].transform.localPosition = new Vector3(-bigGapX, 0 * gapY + deltaY);
			boxes[5].transform.localPosition = new Vector3(0, 0 * gapY + deltaY);
			boxes[12].transform.localPosition = new Vector3(bigGapX, 0 * gapY + deltaY);
			boxes[6].transform.localPosition = new Vector3(-bigGapX, 2 * gapY + deltaY);
			boxes[7].transform.localPosition = new Vector3(0, 2 * gapY + deltaY);
			boxes[11].transform.localPosition = new Vector3(bigGapX, 2 * gapY + deltaY);
			boxes[8].transform.localPosition = new Vector3(-bigGapX, 4 * gapY + deltaY);
			boxes[9].transform.localPosition = new Vector3(0, 4 * gapY + deltaY);
			boxes[10].transform.localPosition = new Vector3(bigGapX, 4 * gapY + deltaY);
			foreach (var box in boxes)
			{
				box.transform.localScale = new Vector3(scale, scale, scale);
			}
			boxes[12].gameObject.SetActive(true);
		}
		else if (boxCount == 14)
		{
			var gapX = 180;
			var gapY = 110;
			var bigGapX = 220;
			var scale = 0.7f;
			boxes[0].transform.localPosition = new Vector3(-gapX, -4 * gapY + deltaY);
			boxes[1].transform.localPosition = new Vector3(gapX, -4 * gapY + deltaY);
			boxes[2].transform.localPosition = new Vector3(-bigGapX, -2 * gapY + deltaY);
			boxes[3].transform.localPosition = new Vector3(0, -2 * gapY + deltaY);
			boxes[13].transform.localPosition = new Vector3(bigGapX, -2 * gapY + deltaY);
			boxes[4].transform.localPosition = new Vector3(-bigGapX, 0 * gapY + deltaY);
			boxes[5].transform.localPosition = new Vector3(0, 0 * gapY + deltaY);
			boxes[12].transform.localPosition = new Vector3(bigGapX, 0 * gapY + deltaY);
			boxes[6].transform.localPosition = new Vector3(-bigGapX, 2 * gapY + deltaY);
			boxes[7].transform.localPosition = new Vector3(0, 2 * gapY + deltaY);
			boxes[11].transform.localPosition = new Vector3(bigGapX, 2 * gapY + deltaY);
			boxes[8].transform.localPosition = new Vector3(-bigGapX, 4 * gapY + deltaY);
			boxes[9].transform.localPosition = new Vector3(0, 4 * gapY + deltaY);
			boxes[10].transform.localPosition = new Vector3(bigGapX, 4 * gapY + deltaY);
			foreach (var box in boxes)
			{
				box.transform.localScale = new Vector3(scale, scale, scale);
			}
			boxes[13].gameObject.SetActive(true);
		}
		else if (boxCount == 15)
		{
			var gapY = 110;
			var bigGapX = 220;
			var scale = 0.7f;
			boxes[0].transform.localPosition = new Vector3(-bigGapX, -4 * gapY + deltaY);
			boxes[1].transform.localPosition = new Vector3(0, -4 * gapY + deltaY);
			boxes[14].transform.localPosition = new Vector3(bigGapX, -4 * gapY + deltaY);
			boxes[2].transform.localPosition = new Vector3(-bigGapX, -2 * gapY + deltaY);
			boxes[3].transform.localPosition = new Vector3(0, -2 * gapY + deltaY);
			boxes[13].transform.localPosition = new Vector3(bigGapX, -2 * gapY + deltaY);
			boxes[4].transform.localPosition = new Vector3(-bigGapX, 0 * gapY + deltaY);
			boxes[5].transform.localPosition = new Vector3(0, 0 * gapY + deltaY);
			boxes[12].transform.localPosition = new Vector3(bigGapX, 0 * gapY + deltaY);
			boxes[6].transform.localPosition = new Vector3(-bigGapX, 2 * gapY + deltaY);
			boxes[7].transform.localPosition = new Vector3(0, 2 * gapY + deltaY);
			boxes[11].transform.localPosition = new Vector3(bigGapX, 2 * gapY + deltaY);
			boxes[8].transform.localPosition = new Vector3(-bigGapX, 4 * gapY + deltaY);
			boxes[9].transform.localPosition = new Vector3(0, 4 * gapY + deltaY);
			boxes[10].transform.localPosition = new Vector3(bigGapX, 4 * gapY + deltaY);
			foreach (var box in boxes)
			{
				box.transform.localScale = new Vector3(scale, scale, scale);
			}
			boxes[14].gameObject.SetActive(true);
		}
		// Statues, idle dogs and cages are separate objects that only copy a box's position and
		// scale. They must be re-synced after every layout change, or they stay at the old spot.
		foreach (var box in boxes)
		{
			// 如果是石膏像，更新位置
			if (box.staticDog != null)
			{
				box.staticDog.transform.position = box.transform.position;
				box.staticDog.transform.localScale = box.transform.localScale;
				// 更新空闲的狗
				if (box.idleDog != null)
				{
					box.idleDog.transform.position = box.staticDog.transform.position;
					box.idleDog.transform.localScale = box.transform.localScale;
				}
				else
				{
					Debug.Log("unknow");
				}
			}
			if (box.cage != null)
			{
				box.cage.transform.position = box.transform.position;
				box.cage.transform.localScale = box.transform.localScale;
			}
		}
	}

	/// <summary>
	/// Hands the share popup any Album already open in the popup layer. That is null when sharing
	/// starts from elsewhere.
	/// </summary>
	public void ShowShare(string dogID)
	{
		var share = Instantiate(sharePrefab, popupLayer);
		share.dogID = dogID;
		share.album = popupLayer.GetComponentInChildren<Album>();
	}

	/// <summary>
	/// Does not check money or whether the box is free. On the buy-button path, OnMoneyChanged
	/// keeps the button disabled when money is short, and GetValidBoxIndex picks a free box. The
	/// place state is written before LoadDog so the box sees its new ID.
	/// </summary>
	internal void BuyDog(string dogID, int boxIndexParam, double needMoney)
	{
		data.DogePlaceStates[boxIndexParam].ID = dogID;
		// Lowering money fires OnMoneyChanged, which re-checks the buy button against the new
		// balance.
		data.Money -= needMoney;
		data.DogeBuyStates[dogID].Times++;
		boxes[boxIndexParam].LoadDog(dogID);
		controller.PlayEffect("IAPBuy");
	}

	/// <summary>
	/// fromPos is used as a local position in otherLayer, so callers must pass coordinates in that
	/// layer's space.
	/// </summary>
	internal void Profit(double profit, Vector3 fromPos)
	{
		controller.PlayEffect("CoinDing");
		var profitView = Instantiate(profitPrefab, otherLayer);
		profitView.transform.localPosition = fromPos;
		var addMoney = Instantiate(addMoneyPrefab, otherLayer);
		addMoney.transform.localPosition = fromPos;
		addMoney.transform.Find("Text").GetComponent<Text>().text = GameUtil.FormatNumber(profit);
		data.Money += profit;
		StartCoroutine(MoveUpAndScaleOut(addMoney.transform, 250, 1f));

		// The first race payout moves the tutorial from Wait1 to Back, where the finger points at
		// box 0.
		if (controller.state.NoobStep == NoobStepType.Wait1)
		{
			controller.state.NoobStep = NoobStepType.Back;
		}
	}

	/// <summary>
	/// Grows from scale 0 to 1 while rising distance units over seconds. With 250 and 1 s, that is
	/// 250 units per second. The loop counts real frame time, so it ends after at least the given
	/// seconds.
	/// </summary>
	private IEnumerator MoveUpAndScaleOut(Transform addMoney, int distance, float seconds)
	{
		addMoney.localScale = Vector3.zero;
		var distancePerSeconds = distance / seconds;
		var scalePerSeconds = 1.0f / seconds;
		var totalSeconds = 0.0f;

		while (totalSeconds < seconds)
		{
			addMoney.localPosition += new Vector3(0, distancePerSeconds * Time.deltaTime, 0);
			var scale = addMoney.localScale.x;
			scale += scalePerSeconds * Time.deltaTime;
			addMoney.localScale = new Vector3(scale, scale, scale);
			totalSeconds += Time.deltaTime;
			yield return null;
		}
		Destroy(addMoney.gameObject);
	}

	internal void HideShopButton()
	{
		shopButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Any purchase can change profits, the offline-coin cap and shop eligibility, so each one is
	/// refreshed. An open shop is updated while the shop button still qualifies. Otherwise the shop
	/// is closed.
	/// </summary>
	internal void OnPurchaseComplete(Product product)
	{
		UpdateProfits();

		var coins = popupLayer.GetComponentInChildren<OfflineCoins>();
		if (coins != null)
		{
			coins.UpdateMaxAway();
		}

		if (CanShowShopButton())
		{
			shopButton.gameObject.SetActive(true);
			var shop = popupLayer.GetComponentInChildren<Shop>();
			if (shop != null)
			{
				shop.UpdateUI();
			}
		}
		else
		{
			shopButton.gameObject.SetActive(false);
			var shop = popupLayer.GetComponentInChildren<Shop>();
			if (shop != null)
			{
				Destroy(shop.gameObject);
			}
		}
	}

	/// <summary>
	/// The purchase failure reason is ignored here. Every failure shows the same hint.
	/// </summary>
	internal void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		ShowHint(Resources.Load<Sprite>("Texture2D/no_iap"), GameConfig.Shared.GetLocalString("IAP_Failure"), true);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
	}

	/// <summary>
	/// Written in the ChangeTheme rewarded-video callback and cleared in Update after the skin is
	/// reloaded.
	/// </summary>
	bool needChangeTheme;

	/// <summary>
	/// data.skin indexes this four-color list, so it must be 0 to 3. Sprites come from that skin's
	/// folder through LoadSprite. The same color tints the background canvas and the runway image.
	/// </summary>
	private void loadSkin()
	{
		var bgColors = new List<Color>()
		{
			new Color(152/255f,205/255f,143/255f),
			new Color(156/255f,182/255f,83/255f),
			new Color(234/255f,154/255f,133/255f),
			new Color(197/255f,228/255f,254/255f)
		};
		var color = bgColors[data.skin];
		transform.Find("/SafeAreaCanvas").GetComponent<Image>().color = color;
		transform.Find("BackgroundLayer/Grass").GetComponent<Image>().sprite = LoadSprite("cao");
		transform.Find("BackgroundLayer/Far").GetComponent<Image>().sprite = LoadSprite("tiankong");

		var fp = transform.Find("BackgroundLayer/RunwayPanel/Runway/Footprints");
		var fpSprite = LoadSprite("fp");
		var fpOnSprite = LoadSprite("fp_on");
		// Each footprint child needs a Background image with a Checkmark child, for the off and on
		// sprites.
		foreach (Transform item in fp)
		{
			item.Find("Background").GetComponent<Image>().sprite = fpSprite;
			item.Find("Background/Checkmark").GetComponent<Image>().sprite = fpOnSprite;
		}

		transform.Find("BackgroundLayer/RunwayPanel/Runway/huawen").GetComponent<Image>().sprite = LoadSprite("huawen");
		transform.Find("BackgroundLayer/RunwayPanel/Runway/huawen1").GetComponent<Image>().sprite = LoadSprite("huawen1");

		var runway = transform.Find("BackgroundLayer/RunwayPanel/Runway");
		runway.GetComponent<Image>().sprite = LoadSprite("runway");

		var image = transform.Find("BackgroundLayer/RunwayPanel/Image");
		image.GetComponent<Image>().color = color;
		var block = LoadSprite("caopingzhuan");
		var tree = LoadSprite("tree");
		// Only children named exactly "block" or "tree" are reskinned. Any other child keeps its
		// sprite.
		foreach (Transform child in image)
		{
			if (child.name == "block")
			{
				child.GetComponent<Image>().sprite = block;
			}
			else if (child.name == "tree")
			{
				child.GetComponent<Image>().sprite = tree;
			}
		}
	}

	/// <summary>
	/// Falls back to the same image in skin 0 when the current skin has no image by that name, so a
	/// skin only needs to supply the images it changes.
	/// </summary>
	Sprite LoadSprite(string imgName)
	{
		var file = @"Texture2D/skin/" + data.skin + "/" + imgName;
		var alt = @"Texture2D/skin/0/" + imgName;

		Sprite sprite = Resources.Load<Sprite>(file);
		if (sprite == null)
		{
			sprite = Resources.Load<Sprite>(alt);
		}
		return sprite;
	}

	/// <summary>
	/// The skin changes only if the rewarded video completes. It is saved at once, and the visible
	/// reload happens in the next Update that is not blocked by the idle guide.
	/// </summary>
	public void ChangeTheme(int index)
	{
		accelerator.GetComponent<AdClient>().ShowRewardedVideo(() =>
		{
			data.skin = index;
			controller.Save();
			needChangeTheme = true;
		});
	}

}
