/*
 * Manages one slot on the stage and the dog objects tied to it: a cage, or a static dog plus an
 * idle dog, and a racing dog while it races. These objects are parented under the stage runway,
 * not the box. The saved DogePlaceState in data is rebuilt on Start and kept in step as LoadDog,
 * LoadCage, DogBack and Clear change the slot, while state tracks the slot's phase. After a dog
 * starts racing or comes back, the stage's footprints, board and profits are refreshed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Box : MonoBehaviour
{
    /// <summary>
    /// Saved record of the slot; an ID of null means empty, and Start reads it to rebuild the
    /// slot's objects.
    /// </summary>
    public DogePlaceState data;
    public Stage stage;
    public BoxState state;
    public RacingDog racingDog;
    public StaticDog staticDog;
    public IdleDog idleDog;
    public Cage cage;

    private GameObject normal, overlap, selected;
    private Transform frame;
    private StaticDog staticDogPrefab;
    /// <summary>
    /// Shared by every box, so generated names stay distinct across slots, e.g. "idle0", "cage1",
    /// "idle2".
    /// </summary>
    private static int objectIndex;

    private void Awake()
    {
        normal = transform.Find("normal").gameObject;
        overlap = transform.Find("overlap").gameObject;
        selected = transform.Find("selected").gameObject;
        frame = transform.Find("frame");

        staticDogPrefab = Resources.Load<StaticDog>("Prefabs/StaticDog");
    }
    private void Start()
    {
        if (data.ID != null)
        {
            if (data.IsCage)
            {
                LoadCage(data.CageType, data.ID);
            }
            else
            {
                if (data.IsOnRace)
                {
                    // The saved position is taken before LoadDog resets it; the racing dog is
                    // created from it one frame later, once the idle and static dogs exist.
                    StartCoroutine(LoadRacingDogRoutine(data.NowPos));
                    LoadDog(data.ID);
                }
                else
                {
                    LoadDog(data.ID);
                }
            }
        }
    }
    private IEnumerator LoadRacingDogRoutine(PosAndAngle posAndAngle)
    {
        yield return new WaitForEndOfFrame();

        // If LoadDog left no idle dog, the slot is not put back on the race and stays Idle.
        if (idleDog != null)
        {
            // NowPos is local to the dog shadow layer; LoadRacingDog takes a world position.
            var worldPos = stage.dogShadow.TransformPoint(posAndAngle.Position);
            idleDog.LoadRacingDog(new PosAndAngle(worldPos.x, worldPos.y, posAndAngle.Angle));
            staticDog.gameObject.SetActive(true);
            // LoadDog reset IsOnRace to false, so it is set again here; the run state follows
            // whether the accelerator is currently faster.
            data.IsOnRace = true;
            data.DogeRunStateNow = stage.accelerator.IsFaster() ? DogeRunState.Fast : DogeRunState.Normal;
            state = BoxState.IsOnRace;
            stage.UpdateFootprints();
            stage.UpdateBoard();
            stage.UpdateProfits();
        }
    }

    /// <summary>
    /// Returns a racing dog to its slot. The idle dog is shown and jumped to where the racing dog
    /// was, the racing dog is destroyed, and MoveDogBack then walks the idle dog to its resting
    /// spot.
    /// </summary>
    internal void DogBack()
    {
        if (!data.IsOnRace) return;
        // Does nothing for a slot not on the race, or during the Wait1 tutorial step.
        if (stage.controller.state.NoobStep == NoobStepType.Wait1) return;
        state = BoxState.Backing;

        // Read before the idle dog is moved, so this is the slot's resting position.
        Vector3 targetPosition = Vector3.zero;
        if (idleDog != null)
        {
            idleDog.gameObject.SetActive(true);
            targetPosition = idleDog.transform.position;
        }
        if (racingDog != null)
        {
            if (idleDog != null)
            {
                idleDog.transform.position = racingDog.transform.position;
            }
            Destroy(racingDog.gameObject);
        }
        if (staticDog != null)
        {
            staticDog.ShowBack(false);
        }

        int dogIndex = GameConfig.Shared.GetDogIndex(data.ID);
        // Picks one of nine effect names by dog index modulo 9; index 11 gives "c2".
        transform.Find("/Controller").GetComponent<GameController>().PlayEffect("c" + dogIndex % 9);

        StartCoroutine(MoveDogBack(targetPosition));
    }
    private IEnumerator MoveDogBack(Vector3 targetPosition)
    {
        // World units per second. The loop ends once MoveTowards lands exactly on the target,
        // which happens when the remaining distance fits in one step.
        int moveSpeed = 10;
        while (idleDog.transform.position != targetPosition)
        {
            idleDog.transform.position = Vector3.MoveTowards(idleDog.transform.position, targetPosition, moveSpeed * Time.deltaTime);
            yield return null;
        }

        if (staticDog != null)
        {
            staticDog.gameObject.SetActive(false);
        }
        
        // During the Back tutorial step, a blue cage holding the first slot's dog is placed in
        // slot 1, and the tutorial moves on to Open.
        if(stage.controller.state.NoobStep == NoobStepType.Back)
        {
            stage.boxes[1].LoadCage(CageType.CageBlue, stage.data.DogePlaceStates[0].ID);
            stage.controller.state.NoobStep = NoobStepType.Open;
        }

        // The flags change only on arrival, so the slot stays Backing for the whole walk.
        data.IsOnRace = false;
        state = BoxState.Idle;

        stage.UpdateFootprints();
        stage.UpdateBoard();
        stage.UpdateProfits();
    }
    /// <summary>
    /// The profit popup is placed at the stage's final marker, not at this box.
    /// </summary>
    internal void Profit(double profit)
    {
        stage.Profit(profit, stage.finalTf.localPosition);
    }
    internal void SetImageState(BoxImageState imageState)
    {
        switch (imageState)
        {
            case BoxImageState.Normal:
                normal.gameObject.SetActive(true);
                overlap.gameObject.SetActive(false);
                selected.gameObject.SetActive(false);
                break;
            case BoxImageState.Selected:
                normal.gameObject.SetActive(false);
                overlap.gameObject.SetActive(false);
                selected.gameObject.SetActive(true);
                break;
            case BoxImageState.Overlap:
                normal.gameObject.SetActive(false);
                overlap.gameObject.SetActive(true);
                selected.gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Clear destroys the old objects only at the end of the frame, so the new ones are built at
    /// once beside them. The static dog starts hidden and is shown while racing.
    /// </summary>
    public void LoadDog(string ID)
    {
        Clear();

        staticDog = Instantiate(staticDogPrefab, stage.runway);
        staticDog.name = "static";
        staticDog.transform.localScale = transform.localScale;
        staticDog.dogID = ID;
        staticDog.transform.position = transform.position;
        staticDog.box = this;
        staticDog.gameObject.SetActive(false);

        // Built from an empty object with IdleDog and Image added, then placed on the static dog's
        // position with the box's scale.
        GameObject dogGO = new GameObject("idle" + objectIndex++, typeof(IdleDog), typeof(Image));
        idleDog = dogGO.GetComponent<IdleDog>();
        idleDog.transform.SetParent(stage.runway);
        idleDog.transform.localScale = transform.localScale;
        idleDog.transform.position = staticDog.transform.position;
        idleDog.dogID = staticDog.dogID;
        idleDog.box = this;

        data.ID = ID;
        data.DogeRunStateNow = DogeRunState.Normal;
        data.IsCage = false;
        data.IsOnRace = false;
        // Resets the saved race position; Start reads NowPos before calling this.
        data.NowPos = new PosAndAngle(0, 0, 0);

        state = BoxState.Idle;
    }
    internal void ShowBack(bool show)
    {
        if(staticDog != null)
        {
            staticDog.ShowBack(show);
        }
    }
    /// <summary>
    /// Unlike LoadDog, this does not call Clear, so any dog objects already in the slot are left in
    /// place.
    /// </summary>
    public void LoadCage(CageType cageType, string dogID)
    {
        GameObject cageGO = new GameObject("cage" + objectIndex++, typeof(Cage), typeof(Image));
        cage = cageGO.GetComponent<Cage>();
        cage.transform.SetParent(stage.runway);
        cage.transform.localScale = transform.localScale;
        cage.transform.position = transform.position;
        // The Image is transparent; the visible cage is the prefab that Cage adds in its Start.
        cage.GetComponent<Image>().color = Color.clear;
        cage.cageType = cageType;
        cage.dogID = dogID;
        cage.box = this;

        data.IsCage = true;
        data.ID = dogID;
        data.CageType = cageType;

        state = BoxState.IsCage;
    }
    public Rect GetFrameRect()
    {
        return GameUtil.GetWorldSapceRect(frame.GetComponent<RectTransform>());
    }
    private void Update()
    {

    }
    /// <summary>
    /// Hides the objects and drops their references now, but RemoveRoutine destroys them only at
    /// the end of the frame.
    /// </summary>
    internal void Clear()
    {
        data.ID = null;
        state = BoxState.Empty;

        List<GameObject> objectsToRemove = new List<GameObject>();

        if (staticDog != null)
        {
            objectsToRemove.Add(staticDog.gameObject);
            staticDog.gameObject.SetActive(false);

            staticDog = null;
        }
        if (idleDog != null)
        {
            objectsToRemove.Add(idleDog.gameObject);
            idleDog.gameObject.SetActive(false);

            idleDog = null;
        }
        if (racingDog != null)
        {
            objectsToRemove.Add(racingDog.gameObject);
            racingDog.gameObject.SetActive(false);

            racingDog = null;
        }
        if (cage != null)
        {
            objectsToRemove.Add(cage.gameObject);
            cage.gameObject.SetActive(false);

            cage = null;
        }

        StartCoroutine(RemoveRoutine(objectsToRemove));
    }

    private IEnumerator RemoveRoutine(List<GameObject> gameObjects)
    {
        yield return new WaitForEndOfFrame();

        foreach (var obj in gameObjects)
        {
            Destroy(obj);
        }
    }
}
