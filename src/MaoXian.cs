/*
 * Moves a tappable object along the path given by GameConfig.CalculatePosAndAngle and grants money
 * when tapped. Without a rewarded video each tap pays out straight away, and the object is removed
 * after a few taps; with a video the player is offered a larger amount in exchange for watching
 * it.
 */
using Backend;
using UnityEngine;
using UnityEngine.EventSystems;

public class MaoXian : MonoBehaviour, IPointerClickHandler
{
    public Stage stage;

    /// <summary>
    /// Set once the path has no next position; after that the object stays still.
    /// </summary>
    bool isError;
    int hitCount = 0;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!isError)
        {
            var currentPA = GetMaoXianPosition();
            // A new speed between 4 and 5 is picked every frame and passed with the frame time to
            // work out the next position.
            var speed = Random.Range(4.0f, 5.0f);
            var nextPA = GameConfig.CalculatePosAndAngle(currentPA, Time.deltaTime, speed);
            if (nextPA == null)
            {
                isError = true;
                return;
            }

            SetMaoXianPosition(nextPA);
        }
    }

    PosAndAngle GetMaoXianPosition()
    {
        return new PosAndAngle(transform.localPosition.x, transform.localPosition.y, transform.eulerAngles.z);
    }

    void SetMaoXianPosition(PosAndAngle posAndAngle)
    {
        transform.localPosition = new Vector3(posAndAngle.Position.x, posAndAngle.Position.y);
        transform.eulerAngles = new Vector3(0, 0, posAndAngle.Angle);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        stage.lastActionTime = System.DateTime.Now;

        // With no rewarded video available, each tap pays 5% of current money (1000 money pays
        // 50), and the fifth tap destroys the object.
        if (!stage.accelerator.GetComponent<AdClient>().HasRewardedVideo)
        {
            stage.Profit(stage.data.Money * 0.05, transform.localPosition);

            hitCount++;
            if (hitCount >= 5)
            {
                Destroy(gameObject);
            }

            return;
        }

        var profit = GameConfig.Shared.GetMaoXianProfit(stage.data);
        var hint = string.Format(GameConfig.Shared.GetLocalString("MaoXian_Award"), GameUtil.FormatNumber(profit));
        // The reward is added only in the video's callback, so closing the hint without watching
        // gives nothing.
        stage.ShowHint(Resources.Load<Sprite>("Texture2D/coin_2_s"), hint, false, null, () =>
        {
            stage.accelerator.GetComponent<AdClient>().ShowRewardedVideo(() =>
            {
                stage.data.Money += profit;
                var profitList = new System.Collections.Generic.List<double> { profit };
                stage.ShowOfflineComplete(profitList);
            });
        });
    }
}
