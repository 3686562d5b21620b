/*
 * Plays a pop sound and fills the page with length HelpItem copies, 8 by default, passing on stage
 * and startIndex; stage must be set before Start runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HelpPage : MonoBehaviour
{
    public Stage stage;
    public int length = 8;
    public int startIndex;

    HelpItem helpItemPrefab;

    void Awake()
    {
        helpItemPrefab = Resources.Load<HelpItem>("Prefabs/HelpItem");
    }
    
    void Start()
    {
        stage.controller.PlayEffect("pop");

        for (int i = 0; i < length; i++)
        {
            HelpItem item = Instantiate(helpItemPrefab, transform);
            item.stage = stage;
            item.index = startIndex;
        }
    }

    void Update()
    {

    }
}
