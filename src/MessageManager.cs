/*
 * Puts a text in the message panel and shows it; the static ShowMessage goes through Instance,
 * which Awake sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageManager : MonoBehaviour {

	public static MessageManager Instance;

	public GameObject MessagePanel;
	public Text MessageText;

	private void Awake() {
		Instance = this;
	}

	public void Show (string text) {
		MessageText.text = text;
		MessagePanel.SetActive(true);
	}

	public static void ShowMessage (string text) {
		Instance.Show(text);
	}

}
