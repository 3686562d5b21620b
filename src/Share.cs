/*
 * Builds a share card for one dog from GameConfig data. Tapping Share hides the card's controls
 * and shares a screenshot with text. Up to a daily limit kept in PlayerPrefs, a share also pays
 * the parent stage a reward. Awake caches the child UI and reads today's share count. Start loads
 * the background, texts and dog sprite, then wires the buttons. The share callback restores the
 * controls, records the share, grants the reward and closes the card.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class Share : MonoBehaviour
{
    /// <summary>
    /// Must be set before Start runs, since Start indexes DogConfigs with it.
    /// </summary>
    public string dogID;
    public Album album;

    private Image dogBg;
    private Text dogText;
    private Text shareText;
    private Transform dogTf;
    private Text desc;
    private Button shareButton;
    private Button closeButton;
    private Image logo;

	private int shareCount;

    void Awake()
    {
        dogBg = transform.Find("UIShare/UI_share/Controls/Image").GetComponent<Image>();
        dogText = transform.Find("UIShare/UI_share/Controls/Image/Text").GetComponent<Text>();
        shareText = transform.Find("UIShare/UI_share/Controls/Share/Text").GetComponent<Text>();
        dogTf = transform.Find("UIShare/UI_share/Controls/Dog");
        desc = transform.Find("UIShare/UI_share/Controls/Desc").GetComponent<Text>();
        shareButton = transform.Find("UIShare/UI_share/Controls/Share").GetComponent<Button>();
        closeButton = transform.Find("UIShare/UI_share/Controls/Close").GetComponent<Button>();
        logo = transform.Find("UIShare/UI_share/Controls/Logo").GetComponent<Image>();
        logo.gameObject.SetActive(false);

		// Shares already made today; the key changes with the local date, so each new day starts
		// from zero.
		shareCount = PlayerPrefs.GetInt(GetKey(), 0);
    }

	private void ChangeShareText(bool hasProfit) {
		if (hasProfit) {
			shareText.text = GameConfig.Shared.GetLocalString("Share_ProfitButton");
		}
		else {
			shareText.text = GameConfig.Shared.GetLocalString("Share_Button");
		}
	}

    void Start()
    {
        transform.Find("/Controller").GetComponent<GameController>().PlayEffect("pop");

        var texture = GameConfig.Shared.DogConfigs[dogID].ShareBackground;
        // Characters at positions 1 and 3 of ShareBackground are parsed as single digits, e.g. '2'
        // and '3' give (1*5+2)%6 = 1, loading UI_picture_2. A non-digit there makes int.Parse
        // throw.
        var col1 = int.Parse(texture[1].ToString());
        var col2 = int.Parse(texture[3].ToString());
        var index = ((col1 - 1) * 5 + (col2 - 1)) % 6;

        var key = "Texture2D/UI_picture_" + (index + 1);
        dogBg.sprite = Resources.Load<Sprite>(key);
        dogBg.SetNativeSize();
        dogText.text = GameConfig.Shared.GetLocalDogName(dogID);
		// The button label advertises the reward only while today's count is under the daily
		// limit.
		ChangeShareText(shareCount < GameConfig.ShareCountPerDay);
        desc.text = GameConfig.Shared.GetLocalDogDesc(dogID);
        desc.text += string.Format(GameConfig.Shared.GetLocalString("CoinsPerCircle"), GameUtil.FormatNumber(GameConfig.Shared.DogConfigs[dogID].Profit, false));

        var image = dogTf.gameObject.AddComponent<Image>();
        image.sprite = GameConfig.Shared.GetDogSprite(dogID);
        image.SetNativeSize();

        shareButton.onClick.AddListener(OnShare);
        closeButton.onClick.AddListener(() => {
            Destroy(gameObject);
        });
    }

    void Update()
    {
    }

    private void OnShare() {
        transform.Find("/Controller").GetComponent<GameController>().PlayEffect("screenshot");
        // Album, buttons and logo are toggled so the captured screenshot shows only the card and
        // logo; the share callback reverses this.
        album.gameObject.SetActive(false);
        shareButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(false);
        logo.gameObject.SetActive(true);
        GetComponent<NativeSocialShare>().ShareScreenshotWithText(GameConfig.Shared.GetLocalString("Sharing_Text"), GameConfig.Shared.GetUniqueURL(), GameConfig.Shared.GetLocalString("Sharing_Subject"), (bool result) => {
            album.gameObject.SetActive(true);
            shareButton.gameObject.SetActive(true);
            closeButton.gameObject.SetActive(true);
            logo.gameObject.SetActive(false);

            Debug.Log("Share result: " + result);
            // The reward depends only on the daily count, not on result, which is only logged.
            if (this.shareCount < GameConfig.ShareCountPerDay)
            {
                // Stores count+1 in PlayerPrefs; the field itself is not changed because the card
                // is destroyed right after.
                PlayerPrefs.SetInt(this.GetKey(), this.shareCount + 1);

                Stage stage = GetComponentInParent<Stage>();
                double profit = GameConfig.Shared.GetShareProfit(stage.data);
                Debug.Log("Profit: " + profit);
                stage.data.Money += profit;

                string tip = GameConfig.Shared.GetLocalString("Share_Award");
                stage.ShowHint(Resources.Load<Sprite>("Texture2D/coin_2_s"), tip, false, () =>
                {
                    stage.ShowOfflineComplete(new List<double>(new double[] { profit }));
                }, null);

                // The card closes itself only on the rewarded path; otherwise it stays open with
                // its controls restored.
                Destroy(gameObject);

            }
        });
    }

	private string GetKey()
    {
        // ToShortDateString follows the current culture, so there is one key per local calendar
        // day.
        return "SHARE_" + DateTime.Now.ToShortDateString();
    }
}
