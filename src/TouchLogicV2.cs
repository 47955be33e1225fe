using UnityEngine;

public class TouchLogicV2 : MonoBehaviour {

	//Cada toque que se mueve en este frame va a OnTouchMovedAnywhere, y a OnTouchMoved si cae sobre este objeto (sin RectTransform es toda la pantalla)
	void Update () {
		RectTransform area = GetComponent<RectTransform>();
		for(int i = 0; i < Input.touchCount; i++){
			Touch t = Input.GetTouch(i);
			if(t.phase == TouchPhase.Moved){
				OnTouchMovedAnywhere();
				if(area == null || RectTransformUtility.RectangleContainsScreenPoint(area, t.position))
					OnTouchMoved();
			}
		}
	}

	public virtual void OnTouchMovedAnywhere () {
	}

	public virtual void OnTouchMoved () {
	}
}
