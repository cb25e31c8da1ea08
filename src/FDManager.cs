/*
 * Fades scenes in and out through one black mask that survives scene loads. sceneFade fades in at
 * a scene's start and then runs the callback; nextScene fades out and then loads the scene for a
 * sceneid; halfFadeIn and halfFadeOut darken half way behind a panel. nowFadeFlg is true while a
 * fade runs, and every handler ignores taps then.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FDManager : MonoBehaviour {

	public enum sceneid { title, game, result, rank, instshow }

	public static bool nowFadeFlg = false;	//フェード中フラグ

	const float fadeTime = 0.5f;	//フェード時間
	const float halfAlpha = 0.5f;	//ハーフフェードの濃さ

	static FDManager instance;
	Image mask;

	static FDManager Instance {
		get {
			if(instance == null){
				//シーンをまたいで使うマスクを作成
				GameObject obj = new GameObject("FDManager", typeof(RectTransform));
				DontDestroyOnLoad(obj);
				instance = obj.AddComponent<FDManager>();
				instance.mask = obj.AddComponent<Image>();
				instance.mask.color = new Color(0f, 0f, 0f, 1f);
				nowFadeFlg = false;
			}
			return instance;
		}
	}

	//フェードイン（完了後にcallback）
	public static void sceneFade(Action callback = null){
		Instance.StartCoroutine(Instance.Fade(1f, 0f, callback));
	}

	//フェードアウト後にシーン遷移
	public static void nextScene(sceneid id){
		Instance.StartCoroutine(Instance.Fade(Instance.mask.color.a, 1f, () => loadScene(id)));
	}

	//名前入力パネル用の半透明マスク
	public static void halfFadeIn(){
		Instance.StartCoroutine(Instance.Fade(0f, halfAlpha, null));
	}

	public static void halfFadeOut(){
		Instance.StartCoroutine(Instance.Fade(halfAlpha, 0f, null));
	}

	static void loadScene(sceneid id){
		switch(id){
		case sceneid.title:
			SceneManager.LoadScene("Title");
			break;
		case sceneid.game:
			SceneManager.LoadScene("Game");
			break;
		case sceneid.result:
			SceneManager.LoadScene("Result");
			break;
		case sceneid.rank:
			//ランキング登録（規約同意）が済むまでは登録画面へ
			if(PlayerPrefs.GetInt("POLICYOK", 0) == 1){
				SceneManager.LoadScene("Rank");
			}else{
				SceneManager.LoadScene("RankChk");
			}
			break;
		case sceneid.instshow:
			//インタースティシャル広告を表示してからリザルトへ
			AdMob.interstitial.Show();
			SceneManager.LoadScene("Result");
			break;
		}
	}

	IEnumerator Fade(float from, float to, Action callback){
		nowFadeFlg = true;
		mask.enabled = true;
		float startTime = Time.time;
		while(Time.time - startTime < fadeTime){
			mask.color = new Color(0f, 0f, 0f, from + (to - from) * (Time.time - startTime) / fadeTime);
			yield return null;
		}
		mask.color = new Color(0f, 0f, 0f, to);
		//透明になったマスクは隠す
		mask.enabled = to > 0f;
		nowFadeFlg = false;
		if(callback != null){
			callback();
		}
	}
}
