/*
 * Plays the collection celebration after offline money is paid. Each amount counts up from zero
 * over about a hundred frames while a particle burst spawns every 0.05 s at a random spot. The
 * popup destroys itself after five seconds, which also ends its coroutines. The creator sets
 * offlineMoney before Start, and at most two amounts have labels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OfflineComplete : MonoBehaviour
{
	public List<double> offlineMoney;
	int frameCount;
	List<string> names;
	
	ParticleSystem profitPrefab;
	
	void Awake()
	{
		profitPrefab = Resources.Load<ParticleSystem>("Prefabs/Profit");
	}
	
	// Use this for initialization
	void Start()
	{
		this.transform.Find("/Controller").GetComponent<GameController>().PlayEffect("pop");
		names = new List<string> { "Coins", "Cashes" };
		for (int index = 0; index < offlineMoney.Count; index++) {
			this.transform.Find(names[index]).gameObject.SetActive(true);
			// Text starts at 0 and Update counts it up.
			this.transform.Find(names[index]).GetComponent<Text>().text = "0";
			StartCoroutine(ExplodeRoutine(names[index]));
		}
		StartCoroutine(CloseRoutine());
	}
	
	IEnumerator CloseRoutine()
	{
		yield return new WaitForSeconds(5f);
		Destroy(this.gameObject);
	}
	
	IEnumerator ExplodeRoutine(string moneyName)
	{
		// Coins use the coin sprite; any other name uses the cash sprite.
		string textureName = moneyName == "Coins" ? "coin_2_s" : "cash_1_s";
		Sprite sprite = Resources.Load<Sprite>("Texture2D/" + textureName);
		Rect rect = this.transform.GetComponent<RectTransform>().rect;
		int sortingOrder = this.transform.GetComponentInParent<Canvas>().sortingOrder;
		GameController controller = this.transform.Find("/Controller").GetComponent<GameController>();
		while (true) {
			ParticleSystem profit = Instantiate<ParticleSystem>(profitPrefab, this.transform);
			// One above the canvas order so the particles draw over the popup.
			profit.GetComponent<ParticleSystemRenderer>().sortingOrder = sortingOrder + 1;
			profit.textureSheetAnimation.SetSprite(0, sprite);
			// Random point inside the popup rectangle, measured from its center.
			profit.transform.localPosition = new Vector3(Random.Range(-0.5f * rect.width, 0.5f * rect.width), Random.Range(-0.5f * rect.height, 0.5f * rect.height));
			controller.PlayEffect("coins");
			yield return new WaitForSeconds(0.05f);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// For frameCount 0 to 100 the label shows offlineMoney times frameCount/100, so at frame
		// 100 an amount of 500 reaches 500. Each frame also enlarges the label by 0.005, about 0.5
		// in all.
		if (frameCount > 100) {
			return;
		}
		for (int index = 0; index < offlineMoney.Count; index++) {
			Text text = this.transform.Find(names[index]).GetComponent<Text>();
			text.text = GameUtil.FormatNumber(offlineMoney[index] * 0.01 * frameCount);
			var scale = text.transform.localScale.x + 0.005f;
			text.transform.localScale = new Vector3(scale, scale, scale);
		}
		frameCount++;
	}
}
