/*
 * Runs a five-star rating popup in which the stars act as one rating. The Rate button is enabled
 * only while at least one star is on. A rating of four or five opens the store rating page and
 * counts the visit before closing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Rate : MonoBehaviour
{
	
	List<Toggle> stars = new List<Toggle>();
	
	Button rate;
	
	void Awake()
	{
		this.transform.Find("UI_hint/UI_hint/Controls/Text").GetComponent<Text>().text = GameConfig.Shared.GetLocalString("Rate_Content");
		for (int index = 1; index <= 5; ++index) {
			Toggle star = this.transform.Find("UI_hint/UI_hint/Controls/Star" + index).GetComponent<Toggle>();
			stars.Add(star);
			star.onValueChanged.AddListener((bool value) => {
				int i = stars.IndexOf(star);
				if (value) {
					// When a higher star switches its lower stars on, each one sees its upper
					// neighbour already on and stops here, so the cascade does not switch off the
					// star that started it.
					if (i + 1 < stars.Count && stars[i + 1].isOn) {
						return;
					}
					for (int j = i - 1; j >= 0; --j) {
						stars[j].isOn = true;
					}
				}
				// Turning a star on or off clears every star above it, e.g. turning star 2 off
				// leaves only star 1 on if it was on.
				for (int j = i + 1; j < 5; ++j) {
					stars[j].isOn = false;
				}
				bool isOn = false;
				for (int j = 0; j < 5; ++j) {
					if (stars[j].isOn) {
						isOn = true;
						break;
					}
				}
				rate.interactable = isOn;
			});
		}
		
		rate = this.transform.Find("UI_hint/UI_hint/Controls/Rate").GetComponent<Button>();
		this.transform.Find("UI_hint/UI_hint/Controls/Rate/Text").GetComponent<Text>().text = GameConfig.Shared.GetLocalString("Option_Rate");
		rate.onClick.AddListener(() => {
			int starCount = 0;
			for (int i = 0; i < 5; ++i) {
				if (stars[i].isOn) {
					starCount++;
				}
			}
			// Ratings of one to three close without opening the page.
			if (starCount == 5 || starCount == 4) {
				Application.OpenURL(GameConfig.Shared.GetRateURL());
				int value = PlayerPrefs.GetInt(GameConfig.RateCountKey, 0);
				PlayerPrefs.SetInt(GameConfig.RateCountKey, value + 1);
				Destroy(gameObject);
			} else {
				Destroy(gameObject);
			}
		});
		this.transform.Find("UI_hint/UI_hint/Controls/Close").GetComponent<Button>().onClick.AddListener(() => {
			Destroy(gameObject);
		});
	}
	
	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}
