/*
 * Fills one help entry from its index, offset by one, so index 0 loads the sprite Texture2D/help1
 * and the text UI_Help1.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpItem : MonoBehaviour
{
    public Stage stage;
    public int index;

    void Start()
    {
        Image image = transform.Find("Image").GetComponent<Image>();
        image.sprite = Resources.Load<Sprite>("Texture2D/help" + (index + 1));
        image.SetNativeSize();
        
        transform.Find("Text").GetComponent<Text>().text = GameConfig.Shared.GetLocalString("UI_Help" + (index + 1));
    }

    void Update()
    {

    }
}
