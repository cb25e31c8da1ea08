/*
 * Caps the frame rate at 60 in Awake, starts a fade, and one second later asks FDManager for the
 * title scene.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class LoadScript : MonoBehaviour {
	void Awake(){
		Application.targetFrameRate = 60;
    }

	// Use this for initialization
	void Start () {
		// フェードアウトイン開始
		FDManager.sceneFade ();
		Invoke ("loadNext",1f);
	}
	void loadNext(){
		FDManager.nextScene (FDManager.sceneid.title);
	}
}
