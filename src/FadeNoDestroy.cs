/*
 * Once enabled, fades its object's image out over fadeTime seconds and leaves the object in
 * place, then disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeNoDestroy : MonoBehaviour {

	public float fadeTime = 2f;	//フェード時間

	private Image img;
	private float startTime;

	void Start () {
		img = GetComponent<Image>();
		startTime = Time.time;
	}

	void Update () {
		float alpha = 1f - (Time.time - startTime) / fadeTime;
		if(alpha <= 0f){
			alpha = 0f;
			enabled = false;
		}
		Color color = img.color;
		color.a = alpha;
		img.color = color;
	}
}
