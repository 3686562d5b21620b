/*
 * Snaps a horizontal scroll view to the nearest of a set of page positions after each drag and
 * reports the chosen page index.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectHelper : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	/// <summary>
	/// Normalized horizontal positions, one per page; must not be empty.
	/// </summary>
	public float[] page;
	
	public System.Action<int> OnPageChanged;
	
	ScrollRect rect;
	
	public float smooting = 4f;
	
	float targethorizontal;

	bool isDrag;
	
	void Start()
	{
		rect = this.transform.GetComponent<ScrollRect>();
	}
	
	void Update()
	{
		if (!isDrag) {
			// Eases toward the target while not dragging; the target starts at 0.
			rect.horizontalNormalizedPosition = Mathf.Lerp(rect.horizontalNormalizedPosition, targethorizontal, Time.deltaTime * smooting);
		}
	}
	
	public void OnBeginDrag(PointerEventData eventData)
	{
		isDrag = true;
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		isDrag = false;
		// The release point is nudged one page width in the drag direction, e.g. with pages 0,
		// 0.5, 1 and position 0.3, a leftward drag moves it to about 0.63, which snaps to page 1.
		float offset = eventData.delta.normalized.x / page.Length;
		float position = rect.horizontalNormalizedPosition - offset;
		int index = 0;
		float offsetAbsolute = Mathf.Abs(page[index] - position);
		for (var i = 1; i < page.Length; i++) {
			float offsetTmp = Mathf.Abs(page[i] - position);
			if (offsetTmp < offsetAbsolute) {
				index = i;
				offsetAbsolute = offsetTmp;
			}
		}
		targethorizontal = page[index];
		if (OnPageChanged != null) {
			OnPageChanged(index);
		}

	}
}
