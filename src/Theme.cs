/*
 * Theme picker popup. Awake wires the close button and the localized texts, and Start binds
 * buttons t0 to t3 to theme indexes 0 to 3 on the Stage the popup sits under. Picking a theme
 * applies it and destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class Theme : MonoBehaviour
{
    private void Awake()
    {
        var close = transform.Find("Theme/UI_Theme/Controls/Close").GetComponent<Button>();
        close.onClick.AddListener(delegate ()
        {
            Object.Destroy(gameObject);
        });

        var title = transform.Find("Theme/UI_Theme/Controls/Title").GetComponent<Text>();
        title.text = GameConfig.Shared.GetLocalString("Option_Theme");

        var text = transform.Find("Theme/UI_Theme/Controls/Text").GetComponent<Text>();
        text.text = GameConfig.Shared.GetLocalString("UI_ThemeInfo");
    }
    private void Start()
    {
        // Looked up in Start, so a Stage must already be among the popup's ancestors by then.
        var stage = GetComponentInParent<Stage>();
        var t0 = transform.Find("Theme/UI_Theme/Controls/Themes/t0").GetComponent<Button>();
        var t1 = transform.Find("Theme/UI_Theme/Controls/Themes/t1").GetComponent<Button>();
        var t2 = transform.Find("Theme/UI_Theme/Controls/Themes/t2").GetComponent<Button>();
        var t3 = transform.Find("Theme/UI_Theme/Controls/Themes/t3").GetComponent<Button>();
        t0.onClick.AddListener(delegate ()
        {
            ChangeTheme(stage, 0);
        });
        t1.onClick.AddListener(delegate ()
        {
            ChangeTheme(stage, 1);
        });
        t2.onClick.AddListener(delegate ()
        {
            ChangeTheme(stage, 2);
        });
        t3.onClick.AddListener(delegate ()
        {
            ChangeTheme(stage, 3);
        });
    }
    private void ChangeTheme(Stage stage, int index)
    {
        stage.ChangeTheme(index);
        // The popup closes itself after applying the theme, just as the close button does.
        Object.Destroy(gameObject);
    }
}
