/*
 * Keeps the splash scene up for one second, then a coroutine started in Awake begins loading
 * MainScene asynchronously.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Splash : MonoBehaviour {

	void Awake() {
		var delay = 1F;
		StartCoroutine(LoadScene(delay));
	}

	IEnumerator LoadScene(float seconds) {

		yield return new WaitForSeconds(seconds);

		SceneManager.LoadSceneAsync("MainScene");
	}

    void Start () {
	}

    void Update () {

    }
}
