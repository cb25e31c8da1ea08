/*
 * Ends the cat's choke: once the choke animation has played for museTime seconds it clears the
 * animator's muse flag and sets GameController.afterMuseFlg, which is what the animation event at
 * the end of the choke animation does in the engine.
 */
using UnityEngine;

public class MuseEnd : MonoBehaviour {

	public float museTime = 2f;	//むせアニメーションの長さ

	private Animator anime;
	private float museCnt;

	void Start () {
		anime = GetComponent<Animator>();
	}

	void Update () {
		if(!anime.GetBool("muse")){
			return;
		}
		museCnt += Time.deltaTime;
		if(museCnt >= museTime){
			//むせ終了（アニメーションイベント）
			museCnt = 0;
			anime.SetBool("muse", false);
			GameController.afterMuseFlg = true;
		}
	}
}
