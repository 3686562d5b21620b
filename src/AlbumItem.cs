/*
 * Shows one dog's sprite at native size, white if the stage data lists the dog as owned and black
 * otherwise. Only owned dogs get an interactable button, which opens the stage's share view for
 * that dog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AlbumItem : MonoBehaviour
{
    public Stage stage;
    public string dogID;
    void Start()
    {
        var image = transform.Find("Image").GetComponent<Image>();
        image.sprite = GameConfig.Shared.GetDogSprite(dogID);
        image.SetNativeSize();
        image.color = stage.data.DogeHave.Contains(dogID) ? Color.white : Color.black;

        var button = GetComponent<Button>();
        button.interactable = stage.data.DogeHave.Contains(dogID);
        button.onClick.AddListener(() => 
        {
           stage.ShowShare(dogID);
        });
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
