/*
 * Moves one dog around the stage track each frame at its box's speed. A shadow object stays under
 * the dog-shadow layer and the animated armature under the runway layer, both kept at the same
 * pose. The box gets a profit each time the dog passes downward through y 150 while heading at 90
 * degrees, and a tap speeds the dog up for three seconds. The dog's state lives in box.data, which
 * this script reads and writes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DragonBones;
using UnityEngine.EventSystems;

public class RacingDog : MonoBehaviour, IPointerClickHandler
{
	public Box box;
	public Transform shadowLayer;
	public Transform dogLayer;
	bool isError;
	public Transform tail;
	public Transform dogRun;
	
	void Start()
	{
		Color[] colors = {
			Color.blue,
			Color.cyan,
			Color.green,
			Color.magenta,
			Color.red,
			new Color(0f, 1f, 1f, 1f),
			new Color(0.498039216f, 1f, 0f, 1f),
			new Color(0.603921592f, 0.803921580f, 0.196078435f, 1f),
			new Color(0.933333337f, 0.509803951f, 0.933333337f, 1f),
			new Color(1f, 0.388235300f, 0.270588249f, 1f),
			new Color(0, 1f, 0.498039216f, 1f),
			new Color(0.41568628f, 0.352941185f, 0.803921580f, 1f),
			Color.gray,
		};
		tail = this.transform.Find("Tail");
		// The trail color is picked from the table by the box ID's hash, so a given ID keeps the
		// same color; the alpha fades from opaque at the head to clear at the end.
		int index = Mathf.Abs(box.data.ID.GetHashCode()) % colors.Length;
		Gradient gradient = new Gradient();
		gradient.SetKeys(
			new GradientColorKey[] {
				new GradientColorKey(colors[index], 0f),
				new GradientColorKey(colors[index], 1f)
			},
			new GradientAlphaKey[] {
				new GradientAlphaKey(1f, 0f),
				new GradientAlphaKey(0f, 1f)
			}
		);
		tail.GetComponent<TrailRenderer>().colorGradient = gradient;
		
		dogRun = this.transform.GetComponentInChildren<UnityArmatureComponent>(true).transform;
		
		// Shadow and armature go into separate layers; SetDogPosition copies this transform's pose
		// onto the armature on every move.
		this.transform.SetParent(box.stage.dogShadow);
		dogRun.SetParent(box.stage.runway);
		box.stage.ReorderRacingDog();
	}
	
	// Update is called once per frame
	void Update()
	{
		// Once CalculatePosAndAngle returns null the dog stops for good.
		if (isError) {
			return;
		}
		if (box.data.DogeRunStateNow == DogeRunState.Normal) {
			if (tail != null) {
				tail.gameObject.SetActive(false);
			}
		} else {
			if (tail != null) {
				tail.gameObject.SetActive(true);
			}
		}
		PosAndAngle posAndAngle = GetDogPosition();
		float speed = box.stage.GetSpeed(box.data.ID);
		if (box.data.DogeRunStateNow == DogeRunState.Clicked) {
			// A tapped dog's lap time halves (twice as fast) until DelayedSlow resets it.
			speed /= 2;
		}
		if (tail != null) {
			TrailRenderer trail = tail.GetComponent<TrailRenderer>();
			if (trail != null) {
				// Trail length grows linearly with speed, e.g. speed 2 gives about 0.199 s.
				trail.time = 0.1191489f * speed - 0.0395744f;
			}
		}
		PosAndAngle newPosAndAngle = GameConfig.CalculatePosAndAngle(posAndAngle, Time.deltaTime, speed);
		if (newPosAndAngle == null) {
			isError = true;
			return;
		}
		SetDogPosition(newPosAndAngle);
		// Fires only on the frame that crosses y 150 downward, so each crossing pays once.
		if (Mathf.Approximately(posAndAngle.Angle, 90) && posAndAngle.Position.y >= 150f && newPosAndAngle.Position.y < 150f) {
			box.Profit(GameConfig.Shared.GetProfit(box.data.ID, box.stage.stageType));
		}
	}
	
	PosAndAngle GetDogPosition()
	{
		return new PosAndAngle(this.transform.localPosition.x, this.transform.localPosition.y, this.transform.eulerAngles.z);
	}
	
	void SetDogPosition(PosAndAngle posAndAngle)
	{
		this.transform.localPosition = new Vector3(posAndAngle.Position.x, posAndAngle.Position.y);
		this.transform.eulerAngles = new Vector3(0f, 0f, posAndAngle.Angle);
		if (box != null) {
			box.data.NowPos = posAndAngle;
		}
		dogRun.localPosition = this.transform.localPosition;
		dogRun.eulerAngles = this.transform.eulerAngles;
	}
	
	void OnDestroy()
	{
		// The armature lives under the runway rather than under this object, so it must be
		// destroyed explicitly; the box's reference is cleared too.
		Destroy(dogRun.gameObject);
		box.racingDog = null;
	}
	
	public void OnPointerClick(PointerEventData eventData)
	{
		// Any tap counts as player activity, but only a Normal dog becomes Clicked.
		box.stage.lastActionTime = System.DateTime.Now;
		if (box.data.DogeRunStateNow == DogeRunState.Normal) {
			box.data.DogeRunStateNow = DogeRunState.Clicked;
			StartCoroutine(DelayedSlow());
		}
	}
	
	IEnumerator DelayedSlow()
	{
		yield return new WaitForSeconds(3f);
		// Reverts only if the dog is still Clicked, so a state set elsewhere in the meantime is
		// left alone.
		if (box.data.DogeRunStateNow == DogeRunState.Clicked) {
			box.data.DogeRunStateNow = DogeRunState.Normal;
		}
	}
}
