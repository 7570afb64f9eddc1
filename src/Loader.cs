/*
 * Shows or hides a loading panel and sets its log text, reached through Instance once Awake has
 * run.
 */
using UnityEngine;
using UnityEngine.UI;

public class Loader : MonoBehaviour {

	public static Loader Instance;

	public GameObject LoaderPanel;
	public Text LogText;

	private void Awake() {
		Instance = this;
	}

	public void EnableLoader (bool enable) {
		LoaderPanel.SetActive(enable);
	}

	public void SetLog (string text) {
		LogText.text = text;
	}

}
