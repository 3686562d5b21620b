/*
 * One row of the dog shop, for the dog at dogIndex compared with the highest dog the player owns.
 * Depending on that gap, the row shows a free-by-video button, a 20%-off-by-video button, a buy
 * button, or a locked preview of the dog four steps up. Buying books a box and calls stage.BuyDog,
 * or sometimes opens the BuyUpgrade popup instead. The shown price and the buy button follow
 * money, purchase-count and discount events until the row is destroyed.
 */
using Backend;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class DogShopItem : MonoBehaviour
{
    public Stage stage;
    public int dogIndex;

    /// <summary>
    /// How far ahead the player must own: a dog is buyable only if its index is at most maxDogIndex
    /// minus 4.
    /// </summary>
    private readonly int indexSpan = 4;
    private string dogID;
    private Button isFreeButton;
    private Text isFreeText;
    private Button is20PerButton;
    private Button buyButton;
    private Text costText;
    private Image image20Per;
    private int maxDogIndex;
    private BuyUpgrade buyUpgradePrefab;

    private void Awake()
    {
        isFreeButton = transform.Find("IsFree").GetComponent<Button>();
        isFreeText = transform.Find("IsFree/Text").GetComponent<Text>();
        is20PerButton = transform.Find("Is20Per").GetComponent<Button>();
        buyButton = transform.Find("Buy").GetComponent<Button>();
        costText = transform.Find("Buy/Text").GetComponent<Text>();
        image20Per = transform.Find("Buy/20Per").GetComponent<Image>();

        buyUpgradePrefab = Resources.Load<BuyUpgrade>("Prefabs/BuyUpgrade");
    }
    private void Start()
    {
        // The last entry of DogeHave is taken as the highest dog owned.
        string maxDogID = stage.data.DogeHave[stage.data.DogeHave.Count - 1];
        maxDogIndex = GameConfig.Shared.GetDogIndex(maxDogID);

        dogID = GameConfig.Shared.GetDogID(stage.data.stageType, dogIndex);
        string nextDogID = dogID;
        // Follows the Next chain four times; for dogIndex 2 this reaches the dog at index 6, which
        // the locked preview shows.
        for (int i = 0; i < indexSpan; i++)
        {
            nextDogID = GameConfig.Shared.DogConfigs[nextDogID].Next;
        }
        int nextDogIndex = dogIndex + indexSpan;

        Image dogShopItemImage = transform.Find("Dog").GetComponent<Image>();
        dogShopItemImage.sprite = GameConfig.Shared.GetDogSprite(dogID);
        // Dogs above the highest owned are drawn as black silhouettes.
        dogShopItemImage.color = dogIndex > maxDogIndex ? Color.black : Color.white;
        dogShopItemImage.SetNativeSize();
        isFreeText.text = GameConfig.Shared.GetLocalString("UI_Free");

        AdClient isFreeAdClient = GetComponent<AdClient>();
        isFreeAdClient.OnRewardedVideoChanged += (bool hasRewardedVideo) =>
        {
            if (isFreeButton.gameObject.activeInHierarchy)
            {
                isFreeButton.interactable = hasRewardedVideo;
            }
        };
        isFreeButton.interactable = isFreeAdClient.HasRewardedVideo;
        isFreeButton.onClick.AddListener(() =>
        {
            FlurrySDK.Flurry.LogEvent("Click video in Cat Shop for free cat");
            int boxIndex = stage.GetValidBoxIndex();
            if (boxIndex < 0)
            {
                Sprite sprite = Resources.Load<Sprite>("Texture2D/no_box");
                stage.ShowHint(sprite, GameConfig.Shared.GetLocalString("NoSpace_Content"), true, null, null);
                return;
            }
            // The box is marked Booking before the video plays. If the video closes without the
            // completion callback having run, the box goes back to Empty.
            stage.boxes[boxIndex].state = BoxState.Booking;

            bool success = false;
            isFreeAdClient.ShowRewardedVideo(() =>
            {
                Debug.Log("isFree OnRewardedVideoCompleted");
                success = true;
                stage.BuyCage(CageType.Cage, dogID, boxIndex, 0);
            },
            () =>
            {
                Debug.Log("isFree OnRewardedVideoClosed");
                if (!success)
                {
                    stage.boxes[boxIndex].state = BoxState.Empty;
                }
            });
        });

        // This is the same AdClient component the free button uses.
        AdClient is20PerAdClient = GetComponent<AdClient>();
        is20PerAdClient.OnRewardedVideoChanged += (bool hasRewardedVideo) =>
        {
            if (is20PerButton.gameObject.activeInHierarchy)
            {
                is20PerButton.interactable = hasRewardedVideo;
            }
        };
        is20PerButton.interactable = is20PerAdClient.HasRewardedVideo;
        is20PerButton.onClick.AddListener(() =>
        {
            FlurrySDK.Flurry.LogEvent("Click video in Cat Shop for 20% discount cat");
            if (!stage.data.DogeBuyStates[dogID].Is20Per)
            {
                is20PerAdClient.ShowRewardedVideo(() =>
                {
                    Debug.Log("is20Per OnRewardedVideoCompleted");
                    stage.data.DogeBuyStates[dogID].Is20Per = true;
                },
                () =>
                {
                    Debug.Log("is20Per OnRewardedVideoClosed");
                });
            }
        });

        // With the highest owned dog at index 10, the free button shows on dog 4 and the discount
        // button on dog 6. Dogs 0 to 6 can be bought, and dogs 7 upward show the locked preview.
        isFreeButton.gameObject.SetActive(dogIndex == maxDogIndex - 6);
        is20PerButton.gameObject.SetActive(dogIndex == maxDogIndex - 4);

        buyButton.onClick.AddListener(() =>
        {
            int boxIndex = stage.GetValidBoxIndex();
            if (boxIndex < 0)
            {
                Sprite sprite = Resources.Load<Sprite>("Texture2D/no_box");
                stage.ShowHint(sprite, GameConfig.Shared.GetLocalString("NoSpace_Content"), true, null, null);
                return;
            }

            // The price depends on how many times this dog has been bought and on its discount
            // flag.
            double needMoney = GameConfig.Shared.GetCostMoney(dogID, stage.data.DogeBuyStates[dogID].Times, stage.data.DogeBuyStates[dogID].Is20Per);

            // When money is short the click does nothing; OnMoneyChanged also disables the button
            // in that case.
            if (needMoney <= stage.data.Money)
            {
                int rateOfBuyUpgrade = GameConfig.RateOfBuyUpgrade;
                string upgradeDogID = GameConfig.Shared.DogConfigs[dogID].Next;
                // The upgrade offer needs a next dog, a ready rewarded video and a
                // 1-in-RateOfBuyUpgrade roll. The box is booked here, and BuyUpgrade completes the
                // purchase.
                if (upgradeDogID != "None" && is20PerAdClient.HasRewardedVideo && UnityEngine.Random.Range(0, rateOfBuyUpgrade) == 0)
                {
                    stage.boxes[boxIndex].state = BoxState.Booking;
                    ShowBuyUpgrade(boxIndex, needMoney, upgradeDogID);
                }
                else
                {
                    stage.BuyDog(dogID, boxIndex, needMoney);
                    // A plain purchase uses up the discount.
                    stage.data.DogeBuyStates[dogID].Is20Per = false;
                }
            }
        });
        buyButton.gameObject.SetActive(dogIndex <= maxDogIndex - indexSpan);

        transform.Find("CanNotBuy/Dog").GetComponent<Image>().sprite = GameConfig.Shared.GetDogSprite(nextDogID);
        // The index is shown one-based, so index 6 appears as 7.
        transform.Find("CanNotBuy/Dog/Index").GetComponent<Text>().text = (nextDogIndex + 1).ToString();
        transform.Find("CanNotBuy").gameObject.SetActive(dogIndex > maxDogIndex - indexSpan);

        stage.data.OnMoneyChanged += OnMoneyChanged;
        stage.data.DogeBuyStates[dogID].OnTimesChanged += OnTimesChanged;
        stage.data.DogeBuyStates[dogID].OnIs20PerChanged += OnIs20PerChanged;
        OnMoneyChanged(stage.data.Money);
        OnTimesChanged(stage.data.DogeBuyStates[dogID].Times, stage.data.DogeBuyStates[dogID].Is20Per);
        OnIs20PerChanged(stage.data.DogeBuyStates[dogID].Times, stage.data.DogeBuyStates[dogID].Is20Per);
    }

    private void ShowBuyUpgrade(int boxIndex, double needMoney, string nextDogID)
    {
        BuyUpgrade buyUpgrade = Instantiate(buyUpgradePrefab, stage.popupLayer);
        buyUpgrade.stage = stage;
        buyUpgrade.boxIndex = boxIndex;
        buyUpgrade.needMoney = needMoney;
        buyUpgrade.dogID = dogID;
        buyUpgrade.nextDogID = nextDogID;
    }
    private void Update()
    {

    }
    private void OnDestroy()
    {
        stage.data.OnMoneyChanged -= OnMoneyChanged;

        stage.data.DogeBuyStates[dogID].OnTimesChanged -= OnTimesChanged;
        stage.data.DogeBuyStates[dogID].OnIs20PerChanged -= OnIs20PerChanged;
    }
    /// <summary>
    /// This and OnIs20PerChanged both recompute the shown price and toggle the discount badge;
    /// OnMoneyChanged alone decides whether the buy button is enabled.
    /// </summary>
    private void OnTimesChanged(int times, bool is20Per)
    {
        double newCost = GameConfig.Shared.GetCostMoney(dogID, times, is20Per);
        costText.text = GameUtil.FormatNumber(newCost, false);
        image20Per.enabled = is20Per;
    }
    private void OnIs20PerChanged(int times, bool is20Per)
    {
        double newCost = GameConfig.Shared.GetCostMoney(dogID, times, is20Per);
        costText.text = GameUtil.FormatNumber(newCost, false);
        image20Per.enabled = is20Per;
    }
    private void OnMoneyChanged(double money)
    {
        // Compares the cost against the stored money, not the value passed in.
        double cost = GameConfig.Shared.GetCostMoney(dogID, stage.data.DogeBuyStates[dogID].Times, stage.data.DogeBuyStates[dogID].Is20Per);
        buyButton.interactable = cost <= stage.data.Money;
    }
}
