/*
 * Modal hint with an icon, text, a Close button and an optional OK button. Callers set sprite,
 * text, autoClose and the callbacks after creating it, and Start applies them, so they must be set
 * before its first frame. Close runs OnClose, OK runs OnOK, and a click on the hint itself just
 * destroys it with no callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Hint : MonoBehaviour, IPointerClickHandler
{
    public Action OnClose;
    public Action OnOK;
    public Sprite sprite;
    public string text;
    public bool autoClose;

    Button close, ok;
    Text info;

    void Awake()
    {
        close = transform.Find("UIHint/UI_hint/Controls/Close").GetComponent<Button>();
        ok = transform.Find("UIHint/UI_hint/Controls/OK").GetComponent<Button>();

        transform.Find("UIHint/UI_hint/Controls/OK/Text").GetComponent<Text>().text = GameConfig.Shared.GetLocalString("UI_OK");

        // The callbacks are read at click time, so assigning them after Awake still takes effect.
        close.onClick.AddListener(delegate
        {
            OnClose?.Invoke();
            Destroy(gameObject);
        });

        ok.onClick.AddListener(delegate
        {
            OnOK?.Invoke();
            Destroy(gameObject);
        });
        
        info = transform.Find("UIHint/UI_hint/Controls/Image/Text").GetComponent<Text>();
    }

    void Start()
    {
        transform.Find("/Controller").GetComponent<GameController>().PlayEffect("pop");

        info.text = text;

        Image icon = transform.Find("UIHint/UI_hint/Controls/Icon").GetComponent<Image>();
        icon.sprite = sprite;
        icon.SetNativeSize();

        // An auto-closing hint has no Close button and disappears after one second without calling
        // OnClose.
        if (autoClose)
        {
            close.gameObject.SetActive(false);
            StartCoroutine(AutoClose());
        }

        if (OnOK == null)
        {
            ok.gameObject.SetActive(false);
        }
    }

    void Update()
    {

    }

    IEnumerator AutoClose()
    {
        yield return new WaitForSeconds(1f);

        Destroy(gameObject);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Destroy(gameObject);
    }
}
