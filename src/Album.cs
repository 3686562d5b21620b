/*
 * Builds the dog album. Start plays the book sound, then adds one AlbumPage and one FootprintItem
 * marker for each block of eight dogs, up to the stage type's maximum, staggering the markers
 * alternately down and up. Each page gets a normalised scroll position that is handed to
 * ScrollRectHelper. Its page-change event selects the matching marker and replays the sound. Close
 * destroys the whole album.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Album : MonoBehaviour
{
    public Stage stage;
    bool isDrag = false;

    AlbumPage albumPagePrefab;
    FootprintItem footprintItemPrefab;
    void Awake()
    {
        albumPagePrefab = Resources.Load<AlbumPage>("Prefabs/AlbumPage");
        footprintItemPrefab = Resources.Load<FootprintItem>("Prefabs/FootprintItem");
    }

    // Start is called before the first frame update
    void Start()
    {
        transform.Find("/Controller").GetComponent<GameController>().PlayEffect("book");

        var content = transform.Find("UIAlbum/UI_album/Controls/Scroll View/Viewport/Content");
        var footprints = transform.Find("UIAlbum/UI_album/Controls/Footprints");

        int index = 0;
        int max = GameConfig.Shared.MaxDogs[stage.stageType];
        
        int dogsCounter = 0;
        // Example: a maximum of 20 gives pages starting at 0, 8 and 16, so there are three pages
        // and three markers.
        while(index < max)
        {
            AlbumPage page = Instantiate(albumPagePrefab, content);
            page.stage = stage;
            page.startIndex = index;

            var footprintItem = Instantiate(footprintItemPrefab, footprints);
            toggles.Add(footprintItem);
            if (dogsCounter % 2 == 0) 
            {
                footprintItem.transform.Find("Background").localPosition = new Vector3(0, -10,0);
            }
            else 
            {
                footprintItem.transform.Find("Background").localPosition = new Vector3(0, 10,0);
            }

            index += 8;
            dogsCounter++;
        }

        transform.Find("UIAlbum/UI_album/Controls/Close").GetComponent<Button>().onClick.AddListener(() => 
        {
            Destroy(this.gameObject);
        });

        var points = new List<float>();
        for (int i = 0; i < dogsCounter; i++)
        {
            // Normalised scroll stop per page. Example: 3 pages give 0, 0.5 and 1; one page gives 0.
            points.Add(1f * i/Mathf.Max(dogsCounter - 1, 1));
        }
        
        var contentInHelper = transform.Find("UIAlbum/UI_album/Controls/Scroll View").GetComponent<ScrollRectHelper>();
        contentInHelper.page = points.ToArray();
        contentInHelper.OnPageChanged += (pageIndex) =>
        {
            // pageIndex indexes toggles directly, so this relies on exactly one marker per page,
            // kept in page order.
            toggles[pageIndex].selected = true;
            transform.Find("/Controller").GetComponent<GameController>().PlayEffect("book");
        };

        // 第一个选中
        toggles[0].selected = true;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Filled in Start in page order. Start selects the first entry at its end, which needs at
    /// least one page.
    /// </summary>
    List<FootprintItem> toggles = new List<FootprintItem>();
}
