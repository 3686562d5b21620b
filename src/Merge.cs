/*
 * Plays the merge animation: dog2 and dog3 move apart to local x -150 and 150, then both move back
 * to the centre. When dog3 reaches the centre, the merged dog's sound plays, OnComplete runs and
 * the object removes itself. dogID must be set before Start, where the sprites and the next ID are
 * read.
 */
using UnityEngine;
using UnityEngine.UI;

public class Merge : MonoBehaviour
{
    public string dogID;
    public System.Action OnComplete;

    Image dog1;
    Image dog2;
    Image dog3;

    Vector3 target2;
    Vector3 target3;

    string nextID;

    /// <summary>
    /// Units per second; covering 150 units takes a quarter of a second.
    /// </summary>
    float moveSpeed = 600;
    /// <summary>
    /// Tracks whether dog3 has reached its outer point yet, so only its second arrival, at the
    /// centre, ends the animation.
    /// </summary>
    bool first = true;

    void Awake()
    {
        dog1 = transform.Find("dog1").GetComponent<Image>();
        dog2 = transform.Find("dog2").GetComponent<Image>();
        dog3 = transform.Find("dog3").GetComponent<Image>();
    }

    void Start()
    {
        dog1.sprite = GameConfig.Shared.GetDogSprite(dogID);
        dog2.sprite = GameConfig.Shared.GetDogSprite(dogID);
        dog3.sprite = GameConfig.Shared.GetDogSprite(dogID);
        nextID = GameConfig.Shared.DogConfigs[dogID].Next;

        dog1.SetNativeSize();
        dog2.SetNativeSize();
        dog3.SetNativeSize();

        target2 = new Vector3(-150, 0, 0);
        target3 = new Vector3(150, 0, 0);
    }

    void Update()
    {
        if (dog2.transform.localPosition != target2)
        {
            dog2.transform.localPosition = Vector3.MoveTowards(dog2.transform.localPosition, target2, moveSpeed * Time.deltaTime);
        }
        else
        {
            // Once at the outer point the target becomes the centre, so the dog turns back.
            target2 = Vector3.zero;
        }

        if (dog3.transform.localPosition != target3)
        {
            dog3.transform.localPosition = Vector3.MoveTowards(dog3.transform.localPosition, target3, moveSpeed * Time.deltaTime);
        }
        else
        {
            target3 = Vector3.zero;
            if (first)
            {
                first = false;
            }
            else
            {
                // The sound is chosen from the merged dog's index modulo 9.
                var index = GameConfig.Shared.GetDogIndex(nextID);
                transform.Find("/Controller").GetComponent<GameController>().PlayEffect("c" + index % 9);
                OnComplete?.Invoke();
                Destroy(gameObject);
            }
        }
    }
}
