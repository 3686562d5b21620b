/*
 * Shows a board in one of two faces: a "current/total" count on the Normal child or a "+percent%"
 * bonus on the Full child. Each setter first switches which child is active and then writes that
 * child's text. GetState reports the face by whether Full is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class Board : MonoBehaviour
{
    private GameObject normal, full;
    private Stage stage;

    private void Awake()
    {
        normal = transform.Find("Normal").gameObject;
        full = transform.Find("Full").gameObject;
    }
    private void Start()
    {
        stage = GetComponentInParent<Stage>();
    }

    public BoardState GetState()
    {
        // Because this checks activeInHierarchy, a board whose parent is inactive reports Normal
        // even after SetPlus.
        if (full.activeInHierarchy)
        {
            return BoardState.Full;
        }
        return BoardState.Normal;
    }
    private void SetState(BoardState state)
    {
        switch (state)
        {
            case BoardState.Normal:
                normal.SetActive(true);
                full.SetActive(false);
                break;
            case BoardState.Full:
                normal.SetActive(false);
                full.SetActive(true);
                break;
        }
    }
    public void SetNumber(int current, int total)
    {
        SetState(BoardState.Normal);
        
        Text text = transform.Find("Normal/Text").GetComponent<Text>();
        // SetNumber(3, 8) writes "3/8"; SetPlus(20) below writes "+20%".
        text.text = current + "/" + total;
    }
    public void SetPlus(int percent)
    {
        SetState(BoardState.Full);
        
        Text text = transform.Find("Full/Text").GetComponent<Text>();
        text.text = "+" + percent + "%";
    }
}
