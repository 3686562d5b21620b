/*
 * Fills one album page with up to length AlbumItems. It starts at the dog at startIndex for the
 * stage type, follows each dog config's Next link, and stops early at "None". stage and startIndex
 * must be set before Start, as Album does right after Instantiate.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AlbumPage : MonoBehaviour
{
    public Stage stage;
    public int startIndex;
    public int length = 8;
    AlbumItem albumItemPrefab;

    void Awake()
    {
        albumItemPrefab = Resources.Load<AlbumItem>("Prefabs/AlbumItem");
    }
   
    void Start()
    {
        stage.controller.PlayEffect("pop");

        string currentId = GameConfig.Shared.GetDogID(stage.stageType, startIndex);
        for (int i = 0; i < length; i++)
        {
            if(currentId == "None")
            {
                break;
            }

            AlbumItem item = Instantiate(albumItemPrefab, base.transform);
            item.stage = stage;
            item.dogID = currentId;

            currentId = GameConfig.Shared.DogConfigs[currentId].Next;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
