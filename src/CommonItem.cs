/*
 * Values that the scenes share: the world size that SetScale measures, the share links that
 * HttpRequestManager appends once, where the ranking was entered from, and the last score.
 * openWin pops a window open, the counterpart of GameController's close.
 */
using System.Collections;
using UnityEngine;

public class CommonItem {

	public static Vector3 s;						//ゲーム内worldサイズ
	public static string tweetURL = string.Empty;	//シェア用URL
	public static int rankSeniKbn;					//ランキング遷移区分 0:タイトル 1:リザルト
	public static int nowScore;						//今回のスコア

	//ウィンドウをポップして表示
	public static void openWin(GameObject obj){
		obj.SetActive(true);
		obj.transform.localScale = new Vector2(0, 0);
		Hashtable setShowHash = new Hashtable();
		setShowHash.Add("x", 1);
		setShowHash.Add("y", 1);
		setShowHash.Add("time", 0.3f);
		setShowHash.Add("easeType", iTween.EaseType.easeOutBack);
		iTween.ScaleTo(obj, setShowHash);
	}
}
