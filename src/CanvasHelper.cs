using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class CanvasHelper : MonoBehaviour
{
    void Awake()
    {
        var scaler = GetComponent<CanvasScaler>();
        // iPhone X 为 375 x 812
        var ratio = 2.0f;
        // Integer division truncates the ratio: 2436/1125 gives 2 (tall layout), while 1920/1080
        // gives 1.
        if (Screen.height / Screen.width >= ratio) 
        {
            // iPhone X
            scaler.referenceResolution = new Vector2(0, 2436);
        }
        else
        {
            scaler.referenceResolution = new Vector2(0, 2000);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
