/*
 * A clickable cage on a box. Start adds the cage prefab named for its type and an explode particle
 * effect. The first click plays an effect and an open-cage burst on the box; after the burst's
 * duration, box.LoadDog replaces the cage with the dog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Cage : MonoBehaviour, IPointerClickHandler
{
    public CageType cageType;
    public string dogID;

    private GameObject cage;
    private ParticleSystem openCagePrefab;
    private ParticleSystem explodePrefab;
    /// <summary>
    /// Cleared on the first click so the opening runs once; box.LoadDog then clears this cage from
    /// the slot.
    /// </summary>
    private bool canClick = true;
    public Box box;

    private void Awake()
    {
        openCagePrefab = Resources.Load<ParticleSystem>("Prefabs/OpenCage");
        explodePrefab = Resources.Load<ParticleSystem>("Prefabs/Explode");
    }
    private void Start()
    {
        GameObject cagePrefab = Resources.Load<GameObject>("Prefabs/Cages/" + GameConfig.GetCageName(cageType));
        cage = Instantiate(cagePrefab, transform);
        GetComponent<RectTransform>().sizeDelta = new Vector2(300f, 300f);

        //特效sortingOrder
        int sortingOrder = GetComponentInParent<Canvas>().sortingOrder;
        ParticleSystem explode = Instantiate(explodePrefab, transform);
        // Set one above the parent canvas's sorting order so the particles draw over the UI.
        explode.GetComponent<ParticleSystemRenderer>().sortingOrder = sortingOrder + 1;
    }
    private void Update()
    {

    }
    public void OnPointerClick(PointerEventData eventData)
    {
        // Every click counts as player activity, even one that does nothing.
        box.stage.lastActionTime = DateTime.Now;

        if (cage != null && canClick)
        {
            canClick = false;

            //特效
            int dogIndex = GameConfig.Shared.GetDogIndex(dogID);
            transform.Find("/Controller").GetComponent<GameController>().PlayEffect("c" + dogIndex % 9);
            int sortingOrder = GetComponentInParent<Canvas>().sortingOrder;
            ParticleSystem openCage = Instantiate(openCagePrefab, box.transform);
            openCage.GetComponent<ParticleSystemRenderer>().sortingOrder = sortingOrder + 1;
            StartCoroutine(OpenCageRoutine(openCage));
        }
    }
    private IEnumerator OpenCageRoutine(ParticleSystem openCage)
    {
        yield return new WaitForSeconds(openCage.main.duration);

        // Opening a cage during the Open tutorial step moves the tutorial on to Merge2.
        if (box.stage.controller.state.NoobStep == NoobStepType.Open)
        {
            box.stage.controller.state.NoobStep = NoobStepType.Merge2;
        }
        box.LoadDog(dogID);
    }
}
