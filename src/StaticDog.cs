/*
 * Shows one dog's sprite by dogID. When the "back" child is visible, a click sends the dog back
 * through its Box, and every click refreshes the stage's lastActionTime.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class StaticDog : MonoBehaviour, IPointerClickHandler
{
    public string dogID;
    public Box box;
    private GameObject back;
    private Image image;
    private void Awake()
    {
        image = GetComponent<Image>();
        back = transform.Find("back").gameObject;
        back.SetActive(false);
    }
    private void Start()
    {
        // dogID must be set between instantiation and Start, because the sprite is resolved here.
        image.sprite = GameConfig.Shared.GetDogSprite(dogID);
        image.SetNativeSize();
    }
    private void Update()
    {
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        box.stage.lastActionTime = System.DateTime.Now;
        if (back.activeInHierarchy)
        {
            box.DogBack();
        }
    }
    public void ShowBack(bool show)
    {
        back.SetActive(show);
    }
}
