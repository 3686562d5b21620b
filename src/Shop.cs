/*
 * Offers the next unpurchased coin-multiplier in-app purchase for the current stage type and
 * animates its bonus badge. Awake caches the three IAPButtons and wires the close button. Start
 * routes their clicks and purchase results to the stage controller's IAPController, then calls
 * UpdateUI. UpdateUI finds which products in GameConfig.Shared.multipleIAPs are owned, using
 * PlayerPrefs flags, and shows only the matching button, title, icon and badge. Update swings
 * RotatePanel back and forth, while the ScaleOut coroutine grows the badge in once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class Shop : MonoBehaviour {

	/// <summary>
	/// Must be assigned before Start; its controller and stageType are read there and in UpdateUI.
	/// </summary>
	public Stage stage;

    private readonly float targetAngle1 = 30;
    /// <summary>
    /// Never assigned, so it keeps the default 0 and the panel swings between 0 and 30 degrees.
    /// </summary>
    private readonly float targetAngle2;
    private float target = 30;
    /// <summary>
    /// Degrees per second, so each 30-degree sweep takes about half a second.
    /// </summary>
    private readonly float speed = 60;

    Transform extra;
    Transform rotatePanel;

    IAPButton iapButton1, iapButton2, iapButton3;

	void Awake() {
        iapButton1 = transform.Find("UIShop22/UI_shop_2_2/Controls/Buy1").GetComponent<IAPButton>();
        iapButton2 = transform.Find("UIShop22/UI_shop_2_2/Controls/Buy2").GetComponent<IAPButton>();
        iapButton3 = transform.Find("UIShop22/UI_shop_2_2/Controls/Buy3").GetComponent<IAPButton>();
        var closeButton = transform.Find("UIShop22/UI_shop_2_2/Controls/Close").GetComponent<Button>();
        closeButton.onClick.AddListener(() => {
            Destroy(gameObject);
        });
	}

	void Start() {
        IAPController iapManager = stage.controller.GetComponent<IAPController>();
        var button1 = iapButton1.GetComponent<Button>();
        // A click shows a wait indicator; IAPButton reports the outcome later through the complete
        // or failed event.
        button1.onClick.AddListener(iapManager.ShowWait);
        iapButton1.onPurchaseComplete.AddListener(iapManager.IAPPurchaseComplete);
        iapButton1.onPurchaseFailed.AddListener(iapManager.IAPPurchaseFailed);
        var button2 = iapButton2.GetComponent<Button>();
        button2.onClick.AddListener(iapManager.ShowWait);
        iapButton2.onPurchaseComplete.AddListener(iapManager.IAPPurchaseComplete);
        iapButton2.onPurchaseFailed.AddListener(iapManager.IAPPurchaseFailed);
        var button3 = iapButton3.GetComponent<Button>();
        button3.onClick.AddListener(iapManager.ShowWait);
        iapButton3.onPurchaseComplete.AddListener(iapManager.IAPPurchaseComplete);
        iapButton3.onPurchaseFailed.AddListener(iapManager.IAPPurchaseFailed);

        this.UpdateUI();

    }

    public void UpdateUI() {
		stage.controller.PlayEffect("pop");
		int multiple = 1;
        int idx = 0;
        var all = GameConfig.Shared.multipleIAPs[stage.stageType];
        string current = "";
        // Walks the products in order until the first unowned one; each owned product at position
        // idx raises multiple to 2^(idx+1). With the first two owned, multiple ends at 4 and
        // current is the third product.
        foreach (var iap in all)
        {
            bool purchased = PlayerPrefs.GetInt(iap, 0) != 0;
            if (purchased)
            {
                multiple = (int)Mathf.Pow(2, idx + 1);
            }
            else
            {
                current = iap;
                break;
            }
            idx++;
        }

        // Only the button whose productId matches current stays visible; the others are hidden by
        // zero scale rather than SetActive.
        if (iapButton1.productId == current) {
            iapButton1.transform.localScale = Vector3.one;
            iapButton2.transform.localScale = Vector3.zero;
            iapButton3.transform.localScale = Vector3.zero;
        }
        else if (iapButton2.productId == current) {
            iapButton1.transform.localScale = Vector3.zero;
            iapButton2.transform.localScale = Vector3.one;
            iapButton3.transform.localScale = Vector3.zero;
        }
        else if (iapButton3.productId == current) {
            iapButton1.transform.localScale = Vector3.zero;
            iapButton2.transform.localScale = Vector3.zero;
            iapButton3.transform.localScale = Vector3.one;
        }
        else {
            // current stays empty when every product is owned, so nothing matches. Destroy takes
            // effect at frame end, so the lines below still run in this call.
            Destroy(gameObject);
        }

        Text current_iap = transform.Find("UIShop22/UI_shop_2_2/Controls/Current").GetComponent<Text>();
        // With nothing owned, multiple stays 1 and the current-level text is left as it is.
        if (multiple > 1)
        {
            current_iap.text = string.Format(GameConfig.Shared.GetLocalString("IAP_Current"), GameConfig.Shared.GetLocalString("IAP_" + multiple + "X"));
        }

        extra = transform.Find("UIShop22/UI_shop_2_2/Controls/Image/Extra");
		// The badge starts collapsed so that ScaleOut can grow it back in.
		extra.localScale = Vector3.zero;

		Text title = transform.Find("UIShop22/UI_shop_2_2/Controls/Image/Extra/ExtraTitle").GetComponent<Text>();
		title.text = GameConfig.Shared.GetLocalString("IAP_MaxAway");

		Text productTitle = transform.Find("UIShop22/UI_shop_2_2/Controls/Title").GetComponent<Text>();
		productTitle.text = GameConfig.Shared.GetLocalString(current);

        rotatePanel = transform.Find("UIShop22/UI_shop_2_2/Controls/Image/Extra/RotatePanel");

        Image icon = transform.Find("UIShop22/UI_shop_2_2/Controls/Image").GetComponent<Image>();
        string key = "Texture2D/" + GetImageName(current);
        Sprite image = Resources.Load<Sprite>(key);
        icon.sprite = image;
        icon.SetNativeSize();

        Text award = transform.Find("UIShop22/UI_shop_2_2/Controls/Image/Extra/Text").GetComponent<Text>();
        // The badge shows twice the multiple in hours, e.g. multiple 4 gives +8h.
        award.text = "+" + (multiple * 2) + "h";

        // Each call resets the badge and starts its own one-second-delayed grow.
        StartCoroutine(ScaleOut(1));
    }

    void Update() {
        // rotatePanel is set in UpdateUI from Start, which Unity runs before the first Update.
        var cur = rotatePanel.eulerAngles.z;

        // Rising phase: turn up toward 30 at speed, then switch target to the falling phase once
        // the angle is reached.
        if (Mathf.Approximately(target, targetAngle1)) {
            if (cur < target) {
                float newAngle = Mathf.Min(targetAngle1, cur + speed * Time.deltaTime);
                rotatePanel.eulerAngles = new Vector3(0, 0, newAngle);
            } else {
                target = targetAngle2;
            }
        }
        else if (Mathf.Approximately(target, targetAngle2)) {
            if (cur > target) {
                float newAngle = Mathf.Max(target, cur - speed * Time.deltaTime);
                rotatePanel.eulerAngles = new Vector3(0, 0, newAngle);
            } else {
                target = targetAngle1;
            }
        }
    }

	/// <summary>
	/// Maps the product's position among the stage's first three multiplier IAPs to its icon; any
	/// other id falls back to the 2x picture.
	/// </summary>
	private string GetImageName(string iapID) {
		var all = GameConfig.Shared.multipleIAPs[stage.stageType];
		if (iapID == all[0]) {
			return "UI_picture_2xcoin";
		}
		else if (iapID == all[1]) {
			return "UI_picture_4xcoin";
		}
		else if (iapID == all[2]) {
			return "UI_picture_8xcoin";
		}
		return "UI_picture_2xcoin";
	}

	IEnumerator ScaleOut(float after) {
        yield return new WaitForSeconds(after);
		// Adds 0.05 per frame, so growing from 0 to full size takes about 20 frames after the
		// delay.
		while (extra.localScale.x < 1) {
			float e = extra.localScale.x + 0.05F;
			extra.localScale = new Vector3(e, e, e);
			yield return null;
		}
	}
}
