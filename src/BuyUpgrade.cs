/*
 * Popup that lets the player take the dog being bought, or watch a rewarded video to get the next
 * dog up instead. Both go into the same booked box at the same price. Close buys dogID and Video
 * buys nextDogID through stage.BuyDog, and either one clears the dog's 20% discount flag and
 * destroys the popup. AllAnimation loops until the popup is destroyed: it bobs the arrow, pulses
 * the video button and swaps the two dog images.
 */
using Backend;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuyUpgrade : MonoBehaviour
{
    public Stage stage;
    public int boxIndex;
    public double needMoney;
    public string dogID;
    public string nextDogID;

    private Transform dog1, dog2, arrow, video;

    private void Awake()
    {
        arrow = transform.Find("Arrow");
        video = transform.Find("Video");
    }
    private void Start()
    {
        stage.controller.PlayEffect("pop");

        dog1 = transform.Find("DogPanel/dog1");
        dog2 = transform.Find("DogPanel/dog2");

        Image dog1Img = dog1.gameObject.AddComponent<Image>();
        dog1Img.sprite = GameConfig.Shared.GetDogSprite(nextDogID);
        dog1Img.SetNativeSize();
        Image dog2Img = dog2.gameObject.AddComponent<Image>();
        dog2Img.sprite = GameConfig.Shared.GetDogSprite(dogID);
        dog2Img.SetNativeSize();

        // dog1 shows the upgrade and starts invisible at scale 0; dog2 shows the bought dog at
        // full size.
        dog1.localScale = Vector3.zero;
        dog2.localScale = Vector3.one;

        Button closeButton = transform.Find("Close").GetComponent<Button>();
        closeButton.onClick.AddListener(() =>
        {   
            // The discount is cleared even when the purchase is then skipped because the box has
            // left Booking.
            stage.data.DogeBuyStates[dogID].Is20Per = false;

            // If the box is no longer Booking, closing does nothing more and the popup stays open.
            if (stage.boxes[boxIndex].state != BoxState.Booking)
            {
                return;
            }

            stage.BuyDog(dogID, boxIndex, needMoney);
            Destroy(gameObject);
        });

        Button videoButton = video.GetComponent<Button>();
        AdClient adClient = GetComponent<AdClient>();
        adClient.OnRewardedVideoChanged += (bool hasRewardedVideo) =>
        {
            videoButton.interactable = hasRewardedVideo;
        };
        videoButton.interactable = adClient.HasRewardedVideo;
        videoButton.onClick.AddListener(() =>
        {
            adClient.ShowRewardedVideo(() =>
            {
                stage.data.DogeBuyStates[dogID].Is20Per = false;

                stage.BuyDog(nextDogID, boxIndex, needMoney);
                Destroy(gameObject);
            },
            null);
        });

        StartCoroutine(AllAnimation());
    }
    private void Update()
    {

    }
    private IEnumerator AllAnimation()
    {
        // The arrow moves between its start and 100 units above it, at 50 units per second, and
        // turns back each time it arrives.
        Vector3 arrowTarget1 = arrow.localPosition + new Vector3(0, 100, 0);
        Vector3 arrowTarget2 = arrow.localPosition;
        Vector3 arrowTarget = arrowTarget1;
        float arrowSpeed = 50f;

        float videoScale1 = 1.2f, videoScale2 = 0.8f;
        float deltaScale = 0.2f;

        int targetX = 100;
        Vector3 target = new Vector3(targetX, 0, 0);
        int speed = 100;
        bool towardsX = true;
        // Scale change per second, set so one full 0-to-1 change spans two legs of the swing. With
        // targetX 100 and speed 100, the 200 units take 2 seconds, giving 0.5 per second.
        float deltaDogScale = 1f / (targetX * 2f / speed);

        while (true)
        {
            yield return null;
            if (arrow.localPosition != arrowTarget)
            {
                arrow.localPosition = Vector3.MoveTowards(arrow.localPosition, arrowTarget, arrowSpeed * Time.deltaTime);
            }
            else if (arrowTarget == arrowTarget1)
            {
                arrowTarget = arrowTarget2;
            }
            else
            {
                arrowTarget = arrowTarget1;
            }

            // The video button grows at 0.2 per second until it passes 1.2, then shrinks until it
            // drops below 0.8. The bound is checked before each step.
            if (deltaScale > 0 && video.localScale.x < videoScale1 ||
                deltaScale < 0 && video.localScale.x > videoScale2)
            {
                float deltaSingle = deltaScale * Time.deltaTime;
                video.localScale += new Vector3(deltaSingle, deltaSingle, deltaSingle);
            }
            else
            {
                deltaScale *= -1;
            }

            if (dog1.transform.localPosition != target)
            {
                dog1.transform.localPosition = Vector3.MoveTowards(dog1.transform.localPosition, target, speed * Time.deltaTime);
                dog2.transform.localPosition = Vector3.MoveTowards(dog2.transform.localPosition, -1 * target, speed * Time.deltaTime);

                float dogDeltaScale = deltaDogScale * Time.deltaTime;
                dog1.transform.localScale = dog1.transform.localScale + new Vector3(dogDeltaScale, dogDeltaScale, dogDeltaScale);
                dog2.transform.localScale = dog2.transform.localScale - new Vector3(dogDeltaScale, dogDeltaScale, dogDeltaScale);
            }
            else
            {
                // At a far end the dogs head back to the centre, and the dog growing toward full
                // size is drawn on top. At the centre, towardsX picks the next far end and the
                // scale direction flips. Over one cycle (out to +100, back, out to -100, back),
                // dog1 grows from 0 to 1 and then shrinks back.
                if (Mathf.Approximately(target.x, targetX))
                {
                    target = Vector3.zero;
                    towardsX = false;

                    dog1.SetAsLastSibling();
                }
                else if (Mathf.Approximately(target.x, -targetX))
                {
                    target = Vector3.zero;
                    towardsX = true;

                    dog2.SetAsLastSibling();
                }
                else if (towardsX)
                {
                    target = new Vector3(targetX, 0, 0);
                    deltaDogScale *= -1;
                }
                else
                {
                    target = new Vector3(-targetX, 0, 0);
                    deltaDogScale *= -1;
                }
            }
        }
    }
}
