/*
 * Sizes this canvas 1000 wide by 1000 times the screen aspect ratio, then rotates it 90 degrees.
 */
using UnityEngine;


public class CanvasCamera : MonoBehaviour {
	
	RectTransform canv;

	private void Start () {

		canv = GetComponent<RectTransform>();

		float ratio = (float)Screen.width/Screen.height;

		canv.sizeDelta = new Vector2(1000, ratio*1000);

		canv.localRotation = Quaternion.Euler(new Vector3(0,0, 90));

	}

}
