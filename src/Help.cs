/*
 * Builds the help album: nine pages in a scroll view, each paired with a FootprintItem indicator,
 * plus a close button. Paging is linked to the indicators through ScrollRectHelper, whose
 * page-changed event selects the matching indicator and plays the book sound. Because the
 * indicators share a parent, that selection clears the others.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Help : MonoBehaviour
{
    public Stage stage;
    public bool first;

    List<FootprintItem> toggles = new List<FootprintItem>();

    HelpPage helpPagePrefab;
    FootprintItem footprintItemPrefab;

    void Awake()
    {
        helpPagePrefab = Resources.Load<HelpPage>("Prefabs/HelpPage");
        footprintItemPrefab = Resources.Load<FootprintItem>("Prefabs/FootprintItem");
    }

    void Start()
    {
        transform.Find("/Controller").GetComponent<GameController>().PlayEffect("book");
        
        transform.Find("UIAlbum/UI_album/Controls/Title").GetComponent<Text>().text = GameConfig.Shared.GetLocalString("Option_Help");

        Transform parent = transform.Find("UIAlbum/UI_album/Controls/Scroll View/Viewport/Content");
        Transform footprints = transform.Find("UIAlbum/UI_album/Controls/Footprints");
        
        int index = 0;
        for (int i = 0; i < 9; i++)
        {
            HelpPage item = Instantiate(helpPagePrefab, parent);
            item.stage = stage;
            item.startIndex = index;

            FootprintItem toggle = Instantiate(footprintItemPrefab, footprints);
            toggles.Add(toggle);

            // Indicator backgrounds alternate 10 units below and above the row, with even indices
            // placed below.
            if (index % 2 == 0)
            {
                toggle.transform.Find("Background").localPosition = new Vector3(0f, -10f, 0f);
            }
            else
            {
                toggle.transform.Find("Background").localPosition = new Vector3(0f, 10f, 0f);
            }

            index += 1;
        }

        transform.Find("UIAlbum/UI_album/Controls/Close").GetComponent<Button>().onClick.AddListener(delegate
        {
            // When shown for the first time, closing also opens a hint about settings before this
            // object is destroyed.
            if (first == true)
            {
                stage.ShowHint(Resources.Load<Sprite>("Texture2D/settings"), GameConfig.Shared.GetLocalString("UI_HelpTip"), false);
            }

            Destroy(gameObject);
        });

        List<float> values = new List<float>();
        for (int i = 0; i < index; i++)
        {
            // Normalised scroll positions, one per page: with nine pages this gives 0, 0.125, 0.25
            // and so on up to 1.
            values.Add(1f * i / (index - 1));
        }

        ScrollRectHelper helper = transform.Find("UIAlbum/UI_album/Controls/Scroll View").GetComponent<ScrollRectHelper>();
        helper.page = values.ToArray();

        helper.OnPageChanged += (int page) =>
        {
            // Page numbers index into toggles, so they must stay within the nine created above.
            toggles[page].selected = true;
            transform.Find("/Controller").GetComponent<GameController>().PlayEffect("book");
        };

        // Starts with the first indicator checked.
        toggles[0].selected = true;
    }

    void Update()
    {

    }
}
