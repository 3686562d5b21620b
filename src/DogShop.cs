/*
 * Shop window that lists one DogShopItem per buyable dog and shows the player's money. The money
 * display is kept current through the data's OnMoneyChanged event. Closing the window shows an
 * interstitial ad about one time in three, then destroys it.
 */
using Backend;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DogShop : MonoBehaviour
{
    public Stage stage;
    private Text moneyText;
    private DogShopItem dogShopItemPrefab;

    private void Awake()
    {
        moneyText = transform.Find("UIAlbum/UI_album/Controls/Money").GetComponent<Text>();
        dogShopItemPrefab = Resources.Load<DogShopItem>("Prefabs/DogShopItem");
    }
    private void Start()
    {
        stage.controller.PlayEffect("pop");

        Button closeButton = transform.Find("UIAlbum/UI_album/Controls/Close").GetComponent<Button>();
        closeButton.onClick.AddListener(() =>
        {
            if(UnityEngine.Random.Range(0,3) == 0)
            {
                closeButton.GetComponent<AdClient>().ShowInterstitial();
            }
            Destroy(gameObject);
        });

        Transform content = transform.Find("UIAlbum/UI_album/Controls/Scroll View/Viewport/Content");

        // The last four dogs get no item; each item receives its position i as dogIndex and looks
        // up its own dog from that.
        int dogShopItemCount = stage.data.DogeBuyStates.Count - 4;
        for (int i = 0; i < dogShopItemCount; i++)
        {
            DogShopItem dogShopItem = Instantiate(dogShopItemPrefab, content);
            dogShopItem.stage = stage;
            dogShopItem.dogIndex = i;
        }

        stage.data.OnMoneyChanged += OnMoneyChanged;
        OnMoneyChanged(stage.data.Money);
    }
    private void Update()
    {

    }
    private void OnDestroy()
    {
        // Unsubscribes so the money event stops calling into this destroyed window.
        stage.data.OnMoneyChanged -= OnMoneyChanged;
    }
    private void OnMoneyChanged(double money)
    {
        moneyText.text = GameUtil.FormatNumber(money, false);
    }
}
