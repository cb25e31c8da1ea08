/*
 * Fits the RectTransform it sits on inside the screen's safe area, once, when the object wakes.
 */
using UnityEngine;

public class SafeAreaBounds : MonoBehaviour
{
	private RectTransform target;

	public static bool iPhoneXFlg = false;

	void Awake()
	{
		target = GetComponent<RectTransform>();
		ApplySafeArea ();
	}

	void ApplySafeArea()
	{
		var safeArea = Screen.safeArea;
		// Set only for an exact 1125 by 2436 screen in either orientation, and never reset here.
		if((Screen.width == 1125 && Screen.height == 2436) || (Screen.width == 2436 && Screen.height == 1125)){
			iPhoneXFlg = true;
		}

		// Dividing the safe-area pixels by the screen size gives anchors from 0 to 1, e.g. a
		// height of 2000 with a safe area starting at 100 and spanning 1800 gives 0.05 to 0.95.
		var anchorMin = safeArea.position;
		var anchorMax = safeArea.position + safeArea.size;
		anchorMin.x /= Screen.width;
		anchorMin.y /= Screen.height;
		anchorMax.x /= Screen.width;
		anchorMax.y /= Screen.height;

		// Clamping keeps anchors already inside the safe area and pulls the rest onto its edge, so
		// a full-stretch 0–1 anchor becomes 0.05–0.95 in that example.
		target.anchorMin = new Vector2(Mathf.Clamp(target.anchorMin.x, anchorMin.x, anchorMax.x), Mathf.Clamp(target.anchorMin.y, anchorMin.y, anchorMax.y));
		target.anchorMax = new Vector2(Mathf.Clamp(target.anchorMax.x, anchorMin.x, anchorMax.x), Mathf.Clamp(target.anchorMax.y, anchorMin.y, anchorMax.y));
	}
}
