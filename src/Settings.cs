/*
 * Builds the settings popup: it localizes labels, binds the music and sound toggles to stored mute
 * flags and the controller, and opens the theme, help and rating popups. The theme button is
 * usable only while a rewarded video is available and the player owns at least
 * GameConfig.CanChangeTheme dogs. That condition is rechecked whenever ad availability changes.
 * The controller is looked up in Awake so that Start and the toggle handlers can use it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour
{
	
	GameController controller;
	Button themeButton;
	
	void Awake()
	{
		controller = this.transform.Find("/Controller").GetComponent<GameController>();
		Text musicLabel = this.transform.Find("UISetting/UI_setting/Controls/Music/Label").GetComponent<Text>();
		Text effectLabel = this.transform.Find("UISetting/UI_setting/Controls/Effect/Label").GetComponent<Text>();
		musicLabel.text = GameConfig.Shared.GetLocalString("Option_Music");
		effectLabel.text = GameConfig.Shared.GetLocalString("Option_Sound");
		this.transform.Find("UISetting/UI_setting/Controls/Theme/Text").GetComponent<Text>().text = GameConfig.Shared.GetLocalString("Option_Theme");
		this.transform.Find("UISetting/UI_setting/Controls/Restore/Text").GetComponent<Text>().text = GameConfig.Shared.GetLocalString("IAP_Restore");
		this.transform.Find("UISetting/UI_setting/Controls/Rate/Text").GetComponent<Text>().text = GameConfig.Shared.GetLocalString("Option_Rate");
		this.transform.Find("UISetting/UI_setting/Controls/Help/Text").GetComponent<Text>().text = GameConfig.Shared.GetLocalString("Option_Help");
		
		this.transform.Find("UISetting/UI_setting/Controls/Close").GetComponent<Button>().onClick.AddListener(() => {
			Destroy(gameObject);
		});
		Toggle music = this.transform.Find("UISetting/UI_setting/Controls/Music").GetComponent<Toggle>();
		// The stored flag is 1 for muted, so a toggle that is on means sound plays and the saved
		// value is the inverse.
		music.isOn = PlayerPrefs.GetInt(GameConfig.MuteMusicKey, 0) == 0;
		// Each change saves the flag, applies it to the controller and plays a click effect.
		music.onValueChanged.AddListener((bool notMute) => {
			PlayerPrefs.SetInt(GameConfig.MuteMusicKey, notMute ? 0 : 1);
			controller.MuteMusic(!notMute);
			controller.PlayEffect("skill_on");
		});
		Toggle effect = this.transform.Find("UISetting/UI_setting/Controls/Effect").GetComponent<Toggle>();
		effect.isOn = PlayerPrefs.GetInt(GameConfig.MuteEffectKey, 0) == 0;
		effect.onValueChanged.AddListener((bool notMute) => {
			PlayerPrefs.SetInt(GameConfig.MuteEffectKey, notMute ? 0 : 1);
			controller.MuteEffect(!notMute);
			controller.PlayEffect("skill_on");
		});
		themeButton = this.transform.Find("UISetting/UI_setting/Controls/Theme").GetComponent<Button>();
		Button rate = this.transform.Find("UISetting/UI_setting/Controls/Rate").GetComponent<Button>();
		Button restore = this.transform.Find("UISetting/UI_setting/Controls/Restore").GetComponent<Button>();
		Button help = this.transform.Find("UISetting/UI_setting/Controls/Help").GetComponent<Button>();
		themeButton.onClick.AddListener(() => {
			Stage stage = GetComponentInParent<Stage>();
			// The theme popup goes into the stage's popup layer, while help and rating open beside
			// this popup under its parent.
			Instantiate<Theme>(Resources.Load<Theme>("Prefabs/Theme"), stage.popupLayer);
		});
		
		help.onClick.AddListener(() => {
			// Help is handed the stage it belongs to.
			Instantiate<Help>(Resources.Load<Help>("Prefabs/Help"), this.transform.parent).stage = GetComponentInParent<Stage>();
		});
		
		rate.onClick.AddListener(() => {
			Instantiate<Rate>(Resources.Load<Rate>("Prefabs/Rate"), this.transform.parent);
		});
		
		// The restore button is always hidden.
		restore.gameObject.SetActive(false);
	}
	
	// Use this for initialization
	void Start()
	{
		controller.PlayEffect("pop");
		Backend.AdClient adClient = this.transform.Find("UISetting/UI_setting/Controls").GetComponent<Backend.AdClient>();
		Stage stage = GetComponentInParent<Stage>();
		adClient.OnRewardedVideoChanged += delegate(bool hasRewardedVideo) {
			themeButton.interactable = hasRewardedVideo && stage.data.DogeHave.Count >= GameConfig.CanChangeTheme;
		};
		// Sets the initial state; the handler above keeps it current.
		themeButton.interactable = adClient.HasRewardedVideo && stage.data.DogeHave.Count >= GameConfig.CanChangeTheme;
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}
