using UnityEngine;


public class CanvasCamera : MonoBehaviour {
	
	RectTransform canv;

	private void Start () {

		canv = GetComponent<RectTransform>();

		float ratio = (float)Screen.width/(float)Screen.height;

		Vector2 s =  new Vector2(1000, ratio*1000);

		canv.sizeDelta = s;

		canv.localRotation = Quaternion.Euler(new Vector3(0,0, 90));

	}

}
