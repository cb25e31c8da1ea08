/*
 * Runs the title screen: it syncs the sound toggle with the saved flag, starts the title music,
 * lifts the title image on short canvases and checks the server for newly released apps. Handlers
 * share one noTapFlg gate: each sets it before acting, and the delayed afterSE methods or the
 * handlers that stay on screen clear it. noTapFlg starts true, so nothing responds until Start
 * finishes, including any handler fired while the toggle is being set.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TitleController : MonoBehaviour{

	Camera _mainCamera;
	public Toggle soundTgl;
	public GameObject titleImg;
	public Image newReleaseImg;
	bool newAppFlg;
	int newAppCnt;

	//タップ判定フラグ
	bool noTapFlg = true;
	string os_id = "1";

	public void Start()
	{
		FDManager.sceneFade();

		// The toggle's on state means muted, so it is the inverse of soundOnFlg.
		if(SoundManager.soundOnFlg == 1){
			soundTgl.isOn = false;
		}else{
			soundTgl.isOn = true;
		}

		SoundManager.Instance.PlayBGM(0);

		// A canvas 1080 units tall or less moves the title image up by 150 local units.
		float windowHeight = GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.y;
		if(windowHeight <= 1080){
			Vector3 pos = titleImg.transform.localPosition;
			pos.y += 150f;
			titleImg.GetComponent<RectTransform>().localPosition = pos;
		}


		StartCoroutine(HttpGetNewRelease("https://ranking.example/getNewRelease.php?os=" + os_id + "&aid=43"));
		noTapFlg = false;
	}

	public void OnStartButtonClicked()
	{
		if( noTapFlg == true || FDManager.nowFadeFlg == true){return;}
		noTapFlg = true;

		SoundManager.Instance.PlaySE(SoundManager.Se.se00);
		AdMob.bannerView.Hide ();

		FDManager.nextScene (FDManager.sceneid.game);
	}

	public void OnRankButtonClicked()
	{
		if( noTapFlg == true || FDManager.nowFadeFlg == true){return;}
		noTapFlg = true;

		SoundManager.Instance.PlaySE(SoundManager.Se.se00);
		// Marks the ranking scene as entered from the title, so the results screen's score
		// handling is not involved.
		CommonItem.rankSeniKbn = 0;
		FDManager.nextScene(FDManager.sceneid.rank);
	}

	public void OnOtherAppButtonClicked()
	{
		if( noTapFlg == true || FDManager.nowFadeFlg == true){return;}
		noTapFlg = true;

		SoundManager.Instance.PlaySE(SoundManager.Se.se00);
		if(newAppFlg)
		{
			newAppFlg = false;
			newReleaseImg.gameObject.SetActive(false);
			// The badge then stays off until the server reports more apps than this count.
			PlayerPrefs.SetInt("APPCNT",newAppCnt);
		}
		Invoke("afterSE1",0.4f);
	}
    
	public void OnSoundButtonClicked()
	{
		if( noTapFlg == true || FDManager.nowFadeFlg == true){soundTgl.isOn = SoundManager.soundOnFlg == 0; return;}
		noTapFlg = true;

		// When turning sound on, the flag flips first because PlayBGM and PlaySE refuse while it
		// is 0. When turning it off, StopBGM runs first because it does nothing once the flag is
		// 0.
		if(!soundTgl.isOn){
			SoundManager.Instance.updateSoundFlg();
			SoundManager.Instance.PlayBGM(0);
			SoundManager.Instance.PlaySE(SoundManager.Se.se00);
		}else{
			SoundManager.Instance.StopBGM();
			SoundManager.Instance.updateSoundFlg();
		}
		noTapFlg = false;
	}

	public void bannerTap()
	{
		if( noTapFlg == true || FDManager.nowFadeFlg == true){return;}
		noTapFlg = true;
		SoundManager.Instance.PlaySE(SoundManager.Se.se00);
		Invoke("afterSE2",0.4f);
	}


	//他アプリボタン音の後処理
	public void afterSE1()
	{
		//他アプリページへ遷移
		Application.OpenURL("http://apps.example/");
		noTapFlg = false;
	}
	//バナー音の後処理
	public void afterSE2()
	{
		//アプリのヘッダページへ遷移
		Application.OpenURL(HttpRequestManager.appURL);
		noTapFlg = false;
	}


	/// <summary>
	/// Same reply handling as the results screen: the first fetch only records APPCNT, and later a
	/// higher count shows the badge.
	/// </summary>
	IEnumerator HttpGetNewRelease(string url)
	{
		WWW www = new WWW(url);
		yield return StartCoroutine(CheckTimeOut(www, 10));
		
		if (www.error != null) {
			Debug.Log("新着情報取得失敗");
		} else if (www.isDone) {
			//アプリがないと ERROR,
			//0 アプリ数,

			string[] data = www.text.Split(',');
			if(data[0].ToLower() != "error" && data[0] != string.Empty){
			
				int appCnt = PlayerPrefs.GetInt ("APPCNT", 0);
				newAppCnt = int.Parse(data[0]);
	
				if (appCnt == 0) {
					PlayerPrefs.SetInt ("APPCNT", newAppCnt);
				} else if (appCnt < newAppCnt) {
					newReleaseImg.gameObject.SetActive (true);
					newAppFlg = true;
				}
			}
		}
	}

	/// <summary>
	/// Waits until the request is done or timeout seconds pass, without cancelling it.
	/// </summary>
	IEnumerator CheckTimeOut(WWW www, float timeout){
		float requestTime = Time.time;
		while (false == www.isDone){
			if (Time.time - requestTime < timeout)
				yield return null;
			else{
				Debug.Log("TimeOut");//タイムアウト
				break;
			}
		}
		yield return null;
	}

}
