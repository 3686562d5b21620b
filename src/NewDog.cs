/*
 * Popup for a dog reached for the first time: it plays a merge animation of the previous dog, then
 * shows the new dog's image, localized name, a star effect and finally the close button. The
 * button is hidden until the animation completes, so the popup cannot close early and OnClosed
 * runs only after the reveal.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class NewDog : MonoBehaviour
{
    public string dogID;
    public System.Action OnClosed;

    Merge mergePrefab;
    ParticleSystem starsPrefab;

    private void Awake()
    {
        mergePrefab = Resources.Load<Merge>("Prefabs/Merge");
        starsPrefab = Resources.Load<ParticleSystem>("Prefabs/Stars");
    }

    void Start()
    {
        transform.Find("/Controller").GetComponent<GameController>().PlayEffect("pop");

        // The inactive armature is included in the search so it can be switched on after the
        // merge.
        var armature = GetComponentInChildren<DragonBones.UnityArmatureComponent>(true);
        var button = transform.Find("Button").GetComponent<Button>();
        button.onClick.AddListener(() =>
        {
            OnClosed?.Invoke();
            Destroy(gameObject);
        });
        button.gameObject.SetActive(false);

        var dogPanel = transform.Find("DogPanel");
        var obj = Instantiate(mergePrefab, dogPanel);
        obj.dogID = dogID;
        obj.OnComplete += () =>
        {
            var nextID = GameConfig.Shared.DogConfigs[dogID].Next;
            // An analytics event records the level of the dog just unlocked.
            FlurrySDK.Flurry.LogEvent("Unlock level " + GameConfig.Shared.GetDogIndex(nextID) + " cat");

            var image = dogPanel.gameObject.AddComponent<Image>();
            image.sprite = GameConfig.Shared.GetDogSprite(nextID);
            image.SetNativeSize();
            armature.gameObject.SetActive(true);
            armature.transform.Find("bone_name/Text").GetComponent<Text>().text = GameConfig.Shared.GetLocalDogName(nextID);
            armature.transform.Find("bone_name/bar/Text").GetComponent<Text>().text = GameConfig.Shared.GetLocalString("UI_NewCat");

            // Stars are drawn one sorting order above the popup's canvas and removed after one
            // play of the particle system.
            int order = GetComponentInParent<Canvas>().sortingOrder;
            var stars = Instantiate(starsPrefab, transform);
            stars.GetComponent<ParticleSystemRenderer>().sortingOrder = order + 1;
            Destroy(stars.gameObject, stars.main.duration);

            StartCoroutine(ScaleOutButton(button));
        };
    }

    void Update()
    {

    }

    /// <summary>
    /// Scales the button up from 0 to 1 in 0.1 steps per frame.
    /// </summary>
    IEnumerator ScaleOutButton(Button button)
    {
        var scale = 0f;
        button.transform.localScale = new Vector3(scale, scale, scale);
        button.gameObject.SetActive(true);

        // The button is shown at scale zero for one frame before it starts growing; the loop stops
        // at the first value not below 1.
        yield return null;

        while (scale < 1)
        {
            scale += 0.1f;
            button.transform.localScale = new Vector3(scale, scale, scale);

            yield return null;
        }
    }
}
