/*
 * Runs the results screen: it shows the last score and, after a normal play, merges it into the
 * three locally stored best scores, sends it to the weekly ranking server and may slide in a
 * review prompt. Start does this work, fetches the new-release count, then clears noTapFlg.
 * Because noTapFlg starts true, no button responds before that. Every handler sets noTapFlg before
 * acting, and only the paths that stay on this screen clear it again (afterSE1–3, Share,
 * reviewNGClicked), so only one tap is handled at a time. Click sounds play first, and links open
 * 0.4 s later through Invoke by method name.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ResultController : MonoBehaviour
{
	public Text nowScoreTxt;
	public Image newReleaseImg;
	/// <summary>
	/// True while the new-release badge is showing.
	/// </summary>
	bool newAppFlg;
	/// <summary>
	/// Holds the count from the last server reply; it is written to APPCNT only when the badge is
	/// dismissed.
	/// </summary>
	int newAppCnt;
	public GameObject reviewPanel;

	//トップポジション
	public Vector3 inPosition;
	//アウトポジション
	public Vector3 outPosition;

	/// <summary>
	/// Sampled from 0 to 1 over duration seconds by StartSlidePanel.
	/// </summary>
	public AnimationCurve animCurve = AnimationCurve.Linear(0, 0, 1, 1);
	public float duration = 0.1f;

	//タップ判定フラグ
	bool noTapFlg = true;
	string os_id = "1";

	void Start()
	{
		FDManager.sceneFade();
		SoundManager.Instance.PlayBGM(SoundManager.Bgm.part3);
		nowScoreTxt.text = CommonItem.nowScore.ToString();

		// Score bookkeeping and the upload only run when CommonItem.rankSeniKbn is 0; the rank
		// button here sets it to 1 before leaving.
		if(CommonItem.rankSeniKbn == 0){
			//通常プレイの場合

			int nowScore = CommonItem.nowScore;
			int firstRank = PlayerPrefs.GetInt("1STSCORE",0);
			int secondRank = PlayerPrefs.GetInt("2NDSCORE",0);
			int thirdRank = PlayerPrefs.GetInt("3RDSCORE",0);

			//ランキング更新を記録
			if(nowScore > firstRank){
				// A new best moves the old first and second down one place and drops the old
				// third, e.g. stored 50, 40, 30 and a score of 60 give 60, 50, 40. Every test is
				// strictly greater, so a score equal to a stored one never goes above it.
				PlayerPrefs.SetInt("1STSCORE",nowScore);
				PlayerPrefs.SetInt("2NDSCORE",firstRank);
				PlayerPrefs.SetInt("3RDSCORE",secondRank);
				SoundManager.Instance.PlaySE(SoundManager.Se.se01);

				int reviewNo = PlayerPrefs.GetInt("REVIEWNO",0);
				// REVIEWNO becomes 1 once the player accepts the prompt, after which no counting
				// or prompting happens.
				if(reviewNo == 0){
					int checkReviewCnt = 3;

					int reviewCnt = PlayerPrefs.GetInt("REVIEWCNT",1);
					// REVIEWCNT starts at 1 and counts new best scores, so the panel appears on
					// the third, sixth and so on: the first record reads 1, the second 2, and the
					// third reads 3, where 3 % 3 is 0.
					if(reviewCnt % checkReviewCnt == 0){//◯回毎にレビュー表示
						SlideIn();
					}
					reviewCnt++;
					PlayerPrefs.SetInt("REVIEWCNT",reviewCnt);
				}

			}else if(nowScore > secondRank){
				PlayerPrefs.SetInt("2NDSCORE",nowScore);
				PlayerPrefs.SetInt("3RDSCORE",secondRank);

			}else if(nowScore > thirdRank){
				PlayerPrefs.SetInt("3RDSCORE",nowScore);
			}
			// Writes the rank and review keys now rather than leaving them until the application
			// quits.
			PlayerPrefs.Save();

			//ランキングに登録
			int rankUid = PlayerPrefs.GetInt("RANKUID",0);
			// Sends the stored ranking id with the score. That id is 0 until the server issues
			// one. HttpUpdScore keeps any id the server returns for later uploads.
			StartCoroutine(HttpUpdScore("https://ranking.example/rankingScoreUpdateWeekly.php?aid=53&os=1" + "&uid="+rankUid+ "&score="+nowScore+ "&unit="+WWW.EscapeURL("皿")));

		}

		// Runs on every visit, including when the score block above was skipped.
		StartCoroutine(HttpGetNewRelease("https://ranking.example/getNewRelease.php?os=" + os_id + "&aid=43"));
		// Taps are enabled here while both requests are still running; their replies arrive in
		// later frames.
		noTapFlg = false;
	}

	public void OnRetryButtonClicked()
	{
		if( noTapFlg == true || FDManager.nowFadeFlg == true){return;}
		noTapFlg = true;

		SoundManager.Instance.PlaySE(SoundManager.Se.se00);
		AdMob.bannerView.Hide ();

		// noTapFlg is not cleared because the scene is changing.
		FDManager.nextScene (FDManager.sceneid.game);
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
			// Storing the count that raised the badge makes later fetches compare against it, so
			// the badge stays off until the server reports more apps.
			PlayerPrefs.SetInt("APPCNT",newAppCnt);
		}
		// afterSE1 opens the page after the click sound has had 0.4 s to play, and then clears
		// noTapFlg.
		Invoke("afterSE1",0.4f);
	}

	public void OnRankButtonClicked()
	{
		if( noTapFlg == true || FDManager.nowFadeFlg == true){return;}
		noTapFlg = true;

		SoundManager.Instance.PlaySE(SoundManager.Se.se00);
		CommonItem.rankSeniKbn = 1;
		FDManager.nextScene(FDManager.sceneid.rank);
	}
	
	public void OnSNSButtonClicked()
	{
		if( noTapFlg == true || FDManager.nowFadeFlg == true){return;}
		noTapFlg = true;
		SoundManager.Instance.PlaySE(SoundManager.Se.se00);
		StartCoroutine (Share ());
	}

	IEnumerator Share ()
	{
		// A timestamped name gives each capture its own file.
		string fileName = DateTime.Now.ToString ("ScreenShot yyyy-MM-dd HH.mm.ss") + ".png";
		ScreenCapture.CaptureScreenshot (fileName);

		string path = string.Empty;
		// Mobile builds look for the capture under persistentDataPath; other platforms use the
		// bare file name.
		switch (Application.platform) {
		case RuntimePlatform.Android:
			path = Application.persistentDataPath + "/" + fileName;
			break;

		case RuntimePlatform.IPhonePlayer:
			path = Application.persistentDataPath + "/" + fileName;
			break;
		default:
			path = fileName;
			break;
		}

		Handheld.SetActivityIndicatorStyle (AndroidActivityIndicatorStyle.Small);
		Handheld.StartActivityIndicator ();

		// The capture is taken at the end of the frame. The extra second, with the spinner shown,
		// gives the file time to be written before it is shared.
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds (1f);

		Handheld.StopActivityIndicator ();

		string message = "記録" + nowScoreTxt.text + "皿" + CommonItem.tweetURL + Environment.NewLine + "HP→http://apps.example/";

		SocialConnector.Share (message, string.Empty, path);
		// Cleared only after the share call, so no other tap can start a second capture in the
		// meantime.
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
	/// Invoked by reviewOKClicked after its sound; it opens the store page and re-enables taps.
	/// </summary>
	public void afterSE3()
	{
		//アプリのlinkページへ遷移
		Application.OpenURL("https://play.google.com/store/apps/details?id=info.bravilin.nekosusi2&hl=ja");
		noTapFlg = false;
	}


	/// <summary>
	/// Expects a comma-separated reply whose first field is the current app count, or "error". On
	/// the first run APPCNT is 0, so the count is only stored as a baseline. After that, a larger
	/// count shows the badge, e.g. stored 5 and a reply of 7. A first field that is not a number
	/// makes int.Parse throw, which ends the coroutine.
	/// </summary>
	IEnumerator HttpGetNewRelease(string url)
	{
		WWW www = new WWW(url);
		yield return StartCoroutine(CheckTimeOut(www, 10));

		if (www.error != null) {
			Debug.Log("新着情報取得失敗");
		} else if (www.isDone) {

			//アプリがないとERROR,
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
	/// A reply of "success,&lt;id&gt;" stores the id as RANKUID; any other reply leaves the stored
	/// id unchanged.
	/// </summary>
	IEnumerator HttpUpdScore(string url)
	{
		WWW www = new WWW(url);
		yield return StartCoroutine(CheckTimeOut(www, 10));
		
		if (www.error != null) {
			Debug.Log("ランキング更新失敗");
		} else if (www.isDone) {
			
			string[] data = www.text.Split(',');
			if (data[0] == "success" && data.Length > 1 && int.TryParse (data[1], out int uid)) {
				PlayerPrefs.SetInt ("RANKUID", uid);
			}
		}
	}

	/// <summary>
	/// Yields each frame until the request completes or timeout seconds of game time pass. It never
	/// cancels the request, so after a timeout the caller sees error null and isDone false and
	/// skips both branches.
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

	public void SlideIn()
	{
		StartCoroutine(StartSlidePanel(true));
	}

	public void SlideOut()
	{
		StartCoroutine(StartSlidePanel(false));
	}

	/// <summary>
	/// Moves reviewPanel from wherever it is toward inPosition or outPosition over duration
	/// seconds, weighted by animCurve. For example, with the linear default and 0.1 s, the panel is
	/// halfway after 0.05 s. The loop can end before the curve reaches 1, so the final line snaps
	/// the panel exactly onto the target.
	/// </summary>
	IEnumerator StartSlidePanel(bool isSlideIn)
	{
		var startTime = Time.time;
		var startPos = reviewPanel.transform.localPosition;
		if(isSlideIn){
			Vector3 moveDistance = inPosition - startPos;
			while (Time.time - startTime < duration)
			{
				reviewPanel.transform.localPosition = startPos + moveDistance * animCurve.Evaluate((Time.time - startTime) / duration);
				yield return 0;
			}
			reviewPanel.transform.localPosition = startPos + moveDistance;
		}else{
			Vector3 moveDistance = outPosition - startPos;
			while (Time.time - startTime < duration)
			{
				reviewPanel.transform.localPosition = startPos + moveDistance * animCurve.Evaluate((Time.time - startTime) / duration);
				yield return 0;
			}
			reviewPanel.transform.localPosition = startPos + moveDistance;
		}
	}

	public void reviewOKClicked(){
		if( noTapFlg == true || FDManager.nowFadeFlg == true){return;}
		noTapFlg = true;
		SoundManager.Instance.PlaySE(SoundManager.Se.se00);
		// Setting REVIEWNO stops all later prompting in Start.
		PlayerPrefs.SetInt("REVIEWNO",1);
		SlideOut();
		Invoke("afterSE3",0.4f);
	}

	public void reviewNGClicked(){
		if( noTapFlg == true || FDManager.nowFadeFlg == true){return;}
		noTapFlg = true;
		SoundManager.Instance.PlaySE(SoundManager.Se.se00);
		SlideOut();
		// Declining leaves REVIEWNO at 0, so the prompt can return at the next multiple of three
		// new best scores.
		noTapFlg = false;
	}
}
