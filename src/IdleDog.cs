/*
 * Lets the player drag a dog icon out of its box and decides, when it is dropped, whether it
 * starts running on the runway, merges with a matching dog, swaps places, moves to an empty box,
 * is sold in the trashcan, or snaps back. Drag callbacks share oldParent and oldPosition, which
 * OnBeginDrag sets so every refused drop can return the icon to where it was. The box's state
 * moves through Idle, Dragging, Merging, Empty and IsOnRace as these paths run. The tutorial step
 * held in stage.controller.state both limits which drops are allowed and is advanced by merging
 * and racing.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Works with its owning Box: the box holds the data (ID, cage and race flags), while this
/// component holds the visible icon and its drag handling.
/// </summary>
public class IdleDog : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    public string dogID;
    public Box box;

    /// <summary>
    /// Parent and world position before the drag, restored whenever a drop is refused.
    /// </summary>
    Transform oldParent;

    Stage stage;
    Vector3 oldPosition;
    RacingDog racingDogPrefab;
    GameObject mergePrefab;
    NewDog newDogPrefab;
    ParticleSystem explodePrefab;
    Help helpPrefab;

    Transform trashcan;
    Transform runway;

    /// <summary>
    /// Prefabs are loaded here, before Start, so they are ready for any drop.
    /// </summary>
    private void Awake()
    {
        racingDogPrefab = Resources.Load<RacingDog>("Prefabs/RacingDog");
        mergePrefab = Resources.Load<GameObject>("Prefabs/Merge");
        newDogPrefab = Resources.Load<NewDog>("Prefabs/NewDog");
        explodePrefab = Resources.Load<ParticleSystem>("Prefabs/Explode");
        helpPrefab = Resources.Load<Help>("Prefabs/Help");
    }

    /// <summary>
    /// The Stage is found among the parents, so the icon must sit under a Stage for the drag
    /// handlers to work; trashcan and runway are found by fixed child paths under it.
    /// </summary>
    void Start()
    {
        stage = GetComponentInParent<Stage>();
        trashcan = stage.transform.Find("BackgroundLayer/Trashcan");
        runway = stage.transform.Find("DogLayer/Runway");
     
        Image image = GetComponent<Image>();
        image.sprite = GameConfig.Shared.GetDogSprite(dogID);
        image.SetNativeSize();

        StartCoroutine(Blink());
    }

    /// <summary>
    /// Runs forever: after a pause of 2 to 4 whole seconds (the integer overload of Random.Range
    /// leaves out its maximum), the icon grows to 1.2 times the box's scale, shrinks to 0.8 times,
    /// grows back, then snaps to the box's exact scale.
    /// </summary>
    IEnumerator Blink()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(2, 5));

            float target = 1.2f * box.transform.localScale.x;
            // Each frame adds 0.02, so with a box scale of 1 the rise from 1 to 1.2 takes about 10
            // frames.
            while (transform.localScale.x < target)
            {
                var scale = transform.localScale.x;
                scale += 0.02f;
                transform.localScale = new Vector3(scale, scale, scale);

                yield return null;
            }

            target = 0.8f * box.transform.localScale.x;
            while (transform.localScale.x > target)
            {
                var scale = transform.localScale.x;
                scale -= 0.02f;
                transform.localScale = new Vector3(scale, scale, scale);

                yield return null;
            }

            target = box.transform.localScale.x;
            while (transform.localScale.x < target)
            {
                var scale = transform.localScale.x;
                scale += 0.02f;
                transform.localScale = new Vector3(scale, scale, scale);

                yield return null;
            }

            // Snapping to the box's scale removes any overshoot left by the 0.02 steps.
            transform.localScale = box.transform.localScale;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Drag is refused outside a Stage and during the tutorial steps listed first; in Merge1 and
    /// Merge2 only the dog in the second box (stage.boxes[1]) may be dragged, so the player is
    /// steered to one merge.
    /// </summary>
    bool CanDrag()
    {
        if (stage == null)
        {
            return false;
        }

        if (stage.controller.state.NoobStep == NoobStepType.Start ||
            stage.controller.state.NoobStep == NoobStepType.BuyTwo ||
            stage.controller.state.NoobStep == NoobStepType.Merging1 ||
            stage.controller.state.NoobStep == NoobStepType.Wait1 ||
            stage.controller.state.NoobStep == NoobStepType.Open ||
            stage.controller.state.NoobStep == NoobStepType.Merging2)
        {
            return false;
        }

        if (stage.controller.state.NoobStep == NoobStepType.Merge1 ||
            stage.controller.state.NoobStep == NoobStepType.Merge2)
        {
            if (box == stage.boxes[1])
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // The idle timer is reset even when the drag is then refused.
        stage.lastActionTime = System.DateTime.Now;

        if (!CanDrag())
        {
            return;
        }

        // Only an idle dog can start a drag, which keeps merging, racing or empty boxes from being
        // picked up.
        if (box.state != BoxState.Idle)
        {
            return;
        }

        box.state = BoxState.Dragging;


        // The box's static image stays visible in the slot while the icon itself follows the
        // pointer.
        box.staticDog.gameObject.SetActive(true);

        oldParent = transform.parent;
        oldPosition = transform.position;
        // Moving the icon under the Canvas lets it travel freely and draw above the other boxes;
        // oldParent and oldPosition are saved first so it can be put back.
        transform.SetParent(GetComponentInParent<Canvas>().transform);
        SetDraggedPosition(eventData);

        stage.ScaleUpTrashcan();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!CanDrag())
        {
            return;
        }

        SetDraggedPosition(eventData);

        // Every other usable box holding the same dog ID is highlighted: Overlap if the dragged
        // icon covers its dog, Selected if not, and boxes with other IDs go back to Normal.
        var rect = GameUtil.GetWorldSapceRect(GetComponent<RectTransform>());
        foreach (var it in stage.boxes)
        {
            if (it.gameObject.activeInHierarchy &&
                box != it &&
                !it.data.IsCage &&
                !it.data.IsOnRace)
            {
                if (box.data.ID == it.data.ID)
                {
                    if (GameUtil.GetWorldSapceRect(it.idleDog.GetComponent<RectTransform>()).Overlaps(rect))
                    {
                        it.SetImageState(BoxImageState.Overlap);
                    }
                    else
                    {
                        it.SetImageState(BoxImageState.Selected);

                    }
                }
                else
                {
                    it.SetImageState(BoxImageState.Normal);
                }
            }
        }
    }

    /// <summary>
    /// Drop targets are tried in a fixed order: runway footprints, then a matching dog to merge
    /// with, a different dog to swap with, an empty box, the trashcan, and finally a return to the
    /// starting slot.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!CanDrag())
        {
            return;
        }

        SetDraggedPosition(eventData);

        if (CheckMoveToFootprints())
        {
            var racingDogs = stage.GetRacingDogs();
            var racingDogCapacity = stage.GetRacingDogCapacity();
            // When the runway already holds as many racing dogs as the capacity allows, a hint is
            // shown and the icon goes back to its box as Idle.
            if (racingDogs.Count() >= racingDogCapacity)
            {
                stage.ShowHint(Resources.Load<Sprite>("Texture2D/paodao"), GameConfig.Shared.GetLocalString("NoSpace_Runway"), true);

                transform.SetParent(oldParent);
                transform.position = oldPosition;
                box.staticDog.gameObject.SetActive(false);
                box.state = BoxState.Idle;
            }
            else
            {
                MoveToFootprints();
            }
        }
        else
        {
            var otherBox = CheckMerge();
            if (otherBox != null)
            {
                // A Next of "None" marks a dog that cannot merge any further, so the icon is
                // returned instead.
                var nextID = GameConfig.Shared.DogConfigs[dogID].Next;
                if (nextID != "None")
                {
                    box.state = BoxState.Merging;

                    // The first time a dog ID is reached it is recorded and the new-dog panel is
                    // shown; experience is then given when that panel closes, so MergeTo is called
                    // with addExp false to avoid giving it twice.
                    if (!stage.data.DogeHave.Contains(nextID))
                    {
                        stage.data.DogeHave.Add(nextID);

                        ShowMergePanel(otherBox);
                        MergeTo(otherBox, dogID, false);
                    }
                    else
                    {
                        MergeTo(otherBox, dogID, true);
                    }
                }
                else
                {
                    transform.SetParent(oldParent);
                    transform.position = oldPosition;
                    box.staticDog.gameObject.SetActive(false);
                    box.state = BoxState.Idle;
                }
            }
            else
            {
                var swapBox = CheckSwapToBox();
                if (swapBox != null)
                {
                    SwapToBox(swapBox);
                }
                else
                {
                    var otherEmptyBox = CheckMoveToBox();
                    if (otherEmptyBox != null)
                    {
                        MoveToBox(otherEmptyBox);
                    }
                    else if (CheckMoveToTrashcan())
                    {
                        // Selling: the dog's cost money from GameConfig is paid out at the
                        // trashcan's position and the box is emptied.
                        stage.controller.PlayEffect("IAPBuy");

                        double profit = GameConfig.Shared.GetCostMoney(dogID);
                        stage.Profit(profit, stage.trashcan.localPosition);

                        box.state = BoxState.Empty;
                        box.Clear();
                    }
                    else
                    {
                        transform.SetParent(oldParent);
                        transform.position = oldPosition;
                        box.staticDog.gameObject.SetActive(false);
                        box.state = BoxState.Idle;
                    }
                }
            }
        }

        // Highlights and the trashcan scale are reset on every successful drop path; SortDogs then
        // runs over the boxes.
        foreach (var it in stage.boxes)
        {
            it.SetImageState(BoxImageState.Normal);
        }
        stage.ScaleDownTrashcan();
        stage.SortDogs();
    }

    /// <summary>
    /// Selling is disabled during the Merge and Race tutorial steps, so the dog used by the
    /// tutorial cannot be thrown away.
    /// </summary>
    bool CheckMoveToTrashcan()
    {
        if (stage.controller.state.NoobStep == NoobStepType.Merge1 ||
            stage.controller.state.NoobStep == NoobStepType.Merge2 ||
            stage.controller.state.NoobStep == NoobStepType.Race1 ||
            stage.controller.state.NoobStep == NoobStepType.Race2)
        {
            return false;
        }

        var rect1 = GameUtil.GetWorldSapceRect(trashcan.GetComponent<RectTransform>());
        var rect2 = GameUtil.GetWorldSapceRect(GetComponent<RectTransform>());
        return rect1.Overlaps(rect2);
    }

    /// <summary>
    /// Creates a racing dog on the runway at the given position and angle, with the dog's run
    /// prefab as a child, marks the box as on race and hides this icon.
    /// </summary>
    public void LoadRacingDog(PosAndAngle posAndAngle)
    {
        var racingDog = Instantiate(racingDogPrefab, runway);
        Instantiate(GameConfig.Shared.GetDogRunPrefab(dogID), racingDog.transform);
        racingDog.transform.localScale = new Vector3(1, 1, 1);
        racingDog.transform.position = new Vector3(posAndAngle.Position.x, posAndAngle.Position.y);
        racingDog.transform.eulerAngles = new Vector3(0, 0, posAndAngle.Angle);
        racingDog.box = box;

        box.data.IsOnRace = true;
        // The run state is chosen when the race starts: Fast if the accelerator is currently
        // faster, otherwise Normal.
        box.data.DogeRunStateNow = stage.accelerator.IsFaster() ? DogeRunState.Fast : DogeRunState.Normal;
        box.ShowBack(true);
        box.racingDog = racingDog;
        box.idleDog.gameObject.SetActive(true);

        gameObject.SetActive(false);
        box.state = BoxState.IsOnRace;
    }

    /// <summary>
    /// During the Merge tutorial steps dogs cannot be sent to the runway, so a drop there falls
    /// through to the merge checks.
    /// </summary>
    bool CheckMoveToFootprints()
    {
        if (stage.controller.state.NoobStep == NoobStepType.Merge1 ||
            stage.controller.state.NoobStep == NoobStepType.Merge2)
        {
            return false;
        }

        var rect1 = GameUtil.GetWorldSapceRect(GetComponent<RectTransform>());
        var rect2 = GameUtil.GetWorldSapceRect(stage.footprints.GetComponent<RectTransform>());
        return rect1.Overlaps(rect2);
    }

    void SetDraggedPosition(PointerEventData eventData)
    {
        var rt = gameObject.GetComponent<RectTransform>();
        Vector3 globalMousePos;
        // The screen point is projected onto the plane of the icon's own rect; if that fails the
        // icon simply stays where it was this frame.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out globalMousePos))
        {
            rt.position = globalMousePos;
        }
    }

    /// <summary>
    /// Returns the first idle box, in stage.boxes order, with the same dog ID whose dog icon
    /// overlaps the dragged icon; cages and racing boxes are skipped.
    /// </summary>
    Box CheckMerge()
    {
        var rect1 = GameUtil.GetWorldSapceRect(GetComponent<RectTransform>());
        foreach (var it in stage.boxes)
        {
            if (it.gameObject.activeInHierarchy && 
                box != it && 
                box.data.ID == it.data.ID &&
                !it.data.IsCage &&
                !it.data.IsOnRace && 
                it.state == BoxState.Idle)
            {
                var rect2 = GameUtil.GetWorldSapceRect(it.idleDog.GetComponent<RectTransform>());

                if (rect1.Overlaps(rect2))
                {
                    return it;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Only boxes holding a different dog count, because equal IDs are caught by CheckMerge first;
    /// the whole box rect is tested here rather than its dog icon.
    /// </summary>
    Box CheckSwapToBox()
    {
        var rect1 = GameUtil.GetWorldSapceRect(GetComponent<RectTransform>());
        foreach (var it in stage.boxes)
        {
            if (it.gameObject.activeInHierarchy && 
                box != it && 
                it.data.ID != null &&
                box.data.ID != it.data.ID &&
                !it.data.IsCage &&
                !it.data.IsOnRace && 
                it.state == BoxState.Idle)
            {
                var rect2 = GameUtil.GetWorldSapceRect(it.GetComponent<RectTransform>());
                if (rect1.Overlaps(rect2))
                {
                    return it;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Finds an empty box whose frame overlaps the icon; such moves are blocked in the Race
    /// tutorial steps.
    /// </summary>
    Box CheckMoveToBox()
    {
        if (stage.controller.state.NoobStep == NoobStepType.Race1 ||
            stage.controller.state.NoobStep == NoobStepType.Race2)
        {
            return null;
        }

        var rect1 = GameUtil.GetWorldSapceRect(GetComponent<RectTransform>());
        foreach (var it in stage.boxes)
        {
            if (it.gameObject.activeInHierarchy &&
                box != it &&
                it.data.ID == null && 
                it.state == BoxState.Empty && 
                !it.data.IsCage &&
                !it.data.IsOnRace)
            {
                {
                    if (it.GetFrameRect().Overlaps(rect1))
                    {
                        if (stage.controller.state.NoobStep == NoobStepType.Merge1 ||
                            stage.controller.state.NoobStep == NoobStepType.Merge2)
                        {
                            // In the Merge tutorial steps only the first box may receive the dog,
                            // and overlapping any other empty box ends the search with no result.
                            if (stage.boxes[0] != it)
                            {
                                return null;
                            }    
                        }

                        return it;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Shows the new-dog popup; its close callback moves the tutorial from Merging to Race, gives
    /// experience to the merged box, reports the new dog and may trigger milestone popups.
    /// </summary>
    private void ShowMergePanel(Box otherBox)
    {
        var newDog = Instantiate(newDogPrefab, stage.popupLayer);
        newDog.dogID = dogID;
        newDog.OnClosed += () =>
        {
            if (stage.controller.state.NoobStep == NoobStepType.Merging1)
            {
                stage.controller.state.NoobStep = NoobStepType.Race1;
            }
            else if (stage.controller.state.NoobStep == NoobStepType.Merging2)
            {
                stage.controller.state.NoobStep = NoobStepType.Race2;
            }

            stage.AddExp(otherBox, GameConfig.Shared.DogConfigs[dogID].Exp);
            stage.OnHaveNewDog(GameConfig.Shared.DogConfigs[dogID].Next);

            // Milestones follow the number of dogs owned: 4 opens the rating prompt with true, 5
            // opens the help popup marked as first, and 7 or more opens the rating prompt with
            // false.
            if (stage.data.DogeHave.Count() == 4)
            {
                stage.ShowRate(true);
            }
            else if (stage.data.DogeHave.Count() == 5)
            {
                var help = Instantiate(helpPrefab, stage.popupLayer);
                help.stage = stage;
                help.first = true;
            }
            else if (stage.data.DogeHave.Count() >= 7)
            {
                stage.ShowRate(false);
            }
        };
    }

    /// <summary>
    /// Sends the dragged dog to run; the sound is chosen from the dog's index modulo 9, so index 11
    /// plays "c2".
    /// </summary>
    private void MoveToFootprints()
    {
        var index = GameConfig.Shared.GetDogIndex(dogID);
        stage.controller.PlayEffect("c" + index % 9);

        var racingDogPos = runway.InverseTransformPoint(transform.position);
        // The runner starts at runway-local x -450, keeping the height where the icon was dropped,
        // and faces -90 degrees.
        racingDogPos = new Vector3(-450, racingDogPos.y, 0);

        Vector3 globalPos = runway.transform.TransformPoint(racingDogPos);

        LoadRacingDog(new PosAndAngle(globalPos.x, globalPos.y, -90));

        stage.UpdateFootprints();
        stage.UpdateBoard();
        stage.UpdateProfits();

        // The icon is put back in its box and hidden while the dog is racing.
        transform.SetParent(oldParent);
        transform.position = oldPosition;
        gameObject.SetActive(false);

        // A Race tutorial step moves on to its matching Wait step once a dog reaches the runway.
        if (stage.controller.state.NoobStep == NoobStepType.Race1)
        {
            stage.controller.state.NoobStep = NoobStepType.Wait1;
        }
        else if (stage.controller.state.NoobStep == NoobStepType.Race2)
        {
            stage.controller.state.NoobStep = NoobStepType.Wait2;
        }
    }

    /// <summary>
    /// The target box loads this dog before this box is cleared, so the ID is moved and never lost.
    /// </summary>
    private void MoveToBox(Box otherBox)
    {
        otherBox.LoadDog(dogID);
        box.state = BoxState.Empty;
        box.Clear();
    }

    private void SwapToBox(Box otherBox)
    {
        stage.SwapToBox(box, otherBox);
    }

    /// <summary>
    /// Both boxes are cleared and set to Merging while the merge animation plays inside the target
    /// box; when it completes, the target loads the next dog and the source box becomes Empty.
    /// </summary>
    private void MergeTo(Box otherBox, string dogIDParam, bool addExp)
    {
        if (stage.controller.state.NoobStep == NoobStepType.Merge1)
        {
            stage.controller.state.NoobStep = NoobStepType.Merging1;
        }
        else if (stage.controller.state.NoobStep == NoobStepType.Merge2)
        {
            stage.controller.state.NoobStep = NoobStepType.Merging2;
        }

        // Clearing both boxes right away stops either one from taking part in another drag or
        // merge during the animation.
        box.Clear();
        box.state = BoxState.Merging;

        otherBox.Clear();

        otherBox.state = BoxState.Merging;

        var obj = Instantiate(mergePrefab, otherBox.transform);
        obj.GetComponent<Merge>().dogID = dogIDParam;
        obj.GetComponent<Merge>().OnComplete += () =>
        {
            var nextID = GameConfig.Shared.DogConfigs[dogIDParam].Next;
            otherBox.LoadDog(nextID);

            if (addExp)
            {
                stage.AddExp(otherBox, GameConfig.Shared.DogConfigs[dogIDParam].Exp);

                // The particle effect is drawn one sorting order above the box's canvas so it
                // shows in front of the boxes.
                int order = otherBox.GetComponentInParent<Canvas>().sortingOrder;
                var stars = Instantiate(explodePrefab, otherBox.transform);
                stars.GetComponent<ParticleSystemRenderer>().sortingOrder = order + 1;
            }

            box.state = BoxState.Empty;
        };
    }

    /// <summary>
    /// Tapping the dog resets the idle timer and plays its sound, chosen the same way as in
    /// MoveToFootprints.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        stage.lastActionTime = System.DateTime.Now;

        var index = GameConfig.Shared.GetDogIndex(dogID);
        transform.Find("/Controller").GetComponent<GameController>().PlayEffect("c" + index % 9);
    }
}
