/*
 * Builds a ranking screen from two HTTP requests and switches between the two lists they fill.
 * Start sizes both scroll views, reads the player id from PlayerPrefs and starts HttpGetRanking.
 * HttpGetRankingWeekly starts only when that first request completes without error, so the two
 * fetches run one after the other. Each fetch waits through CheckTimeOut, splits the response text
 * on '#', fills the player's own row and clones a row template for each list entry. The static
 * flags noTapFlg and noNameInputFlg block the three button handlers until a fetch ends, fails or
 * times out.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class RankListManager : MonoBehaviour {

	public GameObject scrollViewW;
	public GameObject scrollViewT;
	/// <summary>
	/// Row templates used in alternation: even list indexes fill and clone row1, odd ones fill and
	/// clone row2. The template itself is edited before each Instantiate, so each clone keeps the
	/// values set just before it was copied.
	/// </summary>
	public GameObject row1;
    public GameObject row2;
    public GameObject rankSetW;
    public GameObject rankSetT;
    public GameObject scViewT;
    public GameObject scViewW;
    /// <summary>
    /// Set to loadingJP in Start. It is hidden when a fetch fails, when a fetch times out, and at
    /// the end of HttpGetRankingWeekly, so it must be assigned before either coroutine runs.
    /// </summary>
    GameObject loading;
    public GameObject loadingJP;
    public GameObject loadingEn;
    public Text uNameTxtW;
	public Text scoreTxtW;
	public Text rankTxtW;
	public Text allRankTxtW;
    public Text weekDTTxt;
    public Text uNameTxtT;
    public Text scoreTxtT;
    public Text rankTxtT;
    public Text allRankTxtT;
    public Text noDataTxt;

    /// <summary>
    /// Static, so its value outlives this component and is shared with any other code that reads
    /// it. Awake sets it true. It goes false only on a fetch error, a timeout or a completed weekly
    /// fetch, never after the first fetch alone.
    /// </summary>
    public static bool noTapFlg = true;
    //通信中の連打禁止フラグ（表示制御）
    public static bool noNameInputFlg = true;

    int uid;

	// Use this for initialization
	void Awake () {
        //最初は隠しておく
        noTapFlg = true;
    }

	void Start () {
		FDManager.sceneFade ();

        // Only loadingJP is shown here; the field keeps the reference so the coroutines and
        // CheckTimeOut can hide it.
        loading = loadingJP;
        loading.SetActive(true);

        //未表示問題対策
        float safeAreaMargin = 0;
        // The margin is the distance in screen pixels from the top of the safe area to the top of
        // the screen. For example, Screen.height 2436 and safeArea.yMax 2304 give 132. When
        // SafeAreaBounds.iPhoneXFlg is false the margin stays 0.
        if (SafeAreaBounds.iPhoneXFlg)
        {
            safeAreaMargin = Screen.height - Screen.safeArea.yMax;
        }

        //ScrollViewのサイズ
		float setHeight = GameObject.Find ("Canvas").GetComponent<RectTransform> ().sizeDelta.y - 112.5f - 402.18f - safeAreaMargin;

        // Both scroll views get the same height: the Canvas height less the two fixed amounts and
        // the margin. For example, a 1334-high canvas with no margin gives 1334 - 112.5 - 402.18 =
        // 819.32. GameObject.Find returns only active objects, so Canvas, ScrollViewW and
        // ScrollViewT must be active when Start runs.
        RectTransform rectW = GameObject.Find("ScrollViewW").GetComponent<RectTransform>();
        Vector2 sizeW = rectW.sizeDelta;
        sizeW.y = setHeight;
        rectW.transform.GetComponent<RectTransform>().sizeDelta = sizeW;

        //ScrollViewのサイズ
        RectTransform rectT = GameObject.Find("ScrollViewT").GetComponent<RectTransform>();
        Vector2 sizeT = rectT.sizeDelta;
        sizeT.y = setHeight;
        rectT.transform.GetComponent<RectTransform>().sizeDelta = sizeT;

        // ユーザーIDを取得
        uid = PlayerPrefs.GetInt("RANKUID");
        // PlayerPrefs.GetInt returns 0 when RANKUID was never saved, and the request then carries
        // uid 0. The weekly request is started from inside HttpGetRanking, not here.
        StartCoroutine(HttpGetRanking("https://game-ranking.example/rankingSelect.php?aid=53&os=1&uid=" + uid.ToString()));
    }


    /// <summary>
    /// Fetches the overall list into the T fields and scrollViewT. The response is split on '#':
    /// part 0 is the player's comma-separated row and part 1 holds '|'-separated entries. If
    /// CheckTimeOut stops before the request is done and no error is set, neither branch runs;
    /// CheckTimeOut has then already cleared the flags and hidden the loading indicator.
    /// </summary>
    IEnumerator HttpGetRanking(string url)
    {
        WWW www = new WWW(url);

        //タイムアウトの時間を指定してCheckTimeOutコルーチン開始
        yield return StartCoroutine(CheckTimeOut(www, 5.0f));

        // An error leaves both lists empty. This branch clears both flags and hides the indicator
        // itself, because the weekly fetch that would otherwise do so is not started.
        if (www.error != null)
        {
            Debug.Log("ランキングデータ取得失敗");
            noDataTxt.gameObject.SetActive(true);
            noTapFlg = false;
            //連打禁止フラグを戻す
            noNameInputFlg = false;
            loading.gameObject.SetActive(false);
        }
        //completed
        else if (www.isDone)
        {
            string[] mainArray = www.text.Split('#');
            string[] array = mainArray[0].Split(',');
            // Player row fields: [0] goes to allRankTxtT, [1] is the name, [2] the rank, and [3]
            // and [4] are joined as the score text, so "12" and "34" give "1234". An empty name
            // means the player is unregistered: only the name label is set, to 未登録.
            if (array[1] != string.Empty)
            {
                uNameTxtT.text = array[1];
                scoreTxtT.text = array[3] + array[4];
                rankTxtT.text = array[2];
                allRankTxtT.text = array[0];
            }
            else
            {
                uNameTxtT.text = "未登録";
            }

            string[] array_list = mainArray[1].Split('|');
            //データが1件も無い場合
            if (mainArray[1] == string.Empty)
            {
                noDataTxt.gameObject.SetActive(true);
                noDataTxt.text = "登録データ無し";
            }
            else
            {
                for (int k = 0; k < array_list.Length; k++)
                {
                    // Each entry holds the rank, the name and two score parts, and the score parts
                    // are joined as in the player row.
                    string[] list_data = array_list[k].Split(',');

                    GameObject obj = null;

                    //偶数の場合は1行目表示
                    if (k % 2 == 0)
                    {
                        // Every icon and the rank label are hidden first, because the same
                        // template is reused for each entry and would otherwise keep the previous
                        // entry's icons. In row1, rank "1" shows rank1 and rank "3" shows rank3,
                        // with the numeric label hidden. Any other rank shows rank4 plus the
                        // number. For rank 1 the label text is set, but its object stays hidden.
                        Text rank_label = row1.transform.Find("RankTxt").GetComponent<Text>();
                        Text name_label = row1.transform.Find("NameTxt").GetComponent<Text>();
                        Text score_label = row1.transform.Find("ScoreTxt").GetComponent<Text>();
                        GameObject rank01 = row1.transform.Find("rank1").gameObject;
                        rank01.SetActive(false);
                        GameObject rank02 = row1.transform.Find("rank2").gameObject;
                        rank02.SetActive(false);
                        GameObject rank03 = row1.transform.Find("rank3").gameObject;
                        rank03.SetActive(false);
                        GameObject rank04 = row1.transform.Find("rank4").gameObject;
                        rank04.SetActive(false);
                        GameObject rank_label_obj = row1.transform.Find("RankTxt").gameObject;
                        rank_label_obj.SetActive(false);
                        if (list_data[0] == "1")
                        {
                            rank01.SetActive(true);
                            rank_label.text = list_data[0];
                        }
                        else if (list_data[0] == "3")
                        {
                            rank03.SetActive(true);
                        }
                        else
                        {
                            rank04.SetActive(true);
                            rank_label_obj.SetActive(true);
                            rank_label.text = list_data[0];
                        }
                        name_label.text = list_data[1];
                        score_label.text = list_data[2] + list_data[3];
                        obj = Instantiate(row1);
                    }
                    else
                    {
                        // row2 takes the odd indexes and checks for rank "2". With ranks 1, 2 and
                        // 3 at indexes 0, 1 and 2, each top-three rank meets its own icon. A rank
                        // "2" at an even index goes to row1 and shows rank4 with the number.
                        Text rank_label = row2.transform.Find("RankTxt").GetComponent<Text>();
                        Text name_label = row2.transform.Find("NameTxt").GetComponent<Text>();
                        Text score_label = row2.transform.Find("ScoreTxt").GetComponent<Text>();
                        GameObject rank01 = row2.transform.Find("rank1").gameObject;
                        rank01.SetActive(false);
                        GameObject rank02 = row2.transform.Find("rank2").gameObject;
                        rank02.SetActive(false);
                        GameObject rank03 = row2.transform.Find("rank3").gameObject;
                        rank03.SetActive(false);
                        GameObject rank04 = row2.transform.Find("rank4").gameObject;
                        rank04.SetActive(false);
                        GameObject rank_label_obj = row2.transform.Find("RankTxt").gameObject;
                        rank_label_obj.SetActive(false);
                        if (list_data[0] == "2")
                        {
                            rank02.SetActive(true);
                        }
                        else
                        {
                            rank04.SetActive(true);
                            rank_label_obj.SetActive(true);
                            rank_label.text = list_data[0];
                        }
                        name_label.text = list_data[1];
                        score_label.text = list_data[2] + list_data[3];
                        obj = Instantiate(row2);
                    }

                    // After reparenting, position is zeroed and scale reset to one. Clones are
                    // added in response order.
                    obj.transform.SetParent(scrollViewT.transform);
                    obj.transform.localPosition = new Vector3(0, 0, 0);
                    obj.transform.localScale = new Vector3(1, 1, 1);
                    // Here, name is this manager's own GameObject name, so every clone is named
                    // after it; row1.name is used only if that is null.
                    obj.name = name != null ? name : row1.name;
                }
            }

            //データが1件もない場合でも、週間の表示をしたいのでここに記述
            StartCoroutine(HttpGetRankingWeekly("https://game-ranking.example/rankingSelectWeekly.php?aid=53&os=1&uid=" + uid.ToString()));
        }
    }

    /// <summary>
    /// Parses the response the same way as HttpGetRanking, but fills the W fields and scrollViewW.
    /// It also reads part 2 of the response: its first two comma fields are joined with 〜 into
    /// weekDTTxt. On success, this coroutine is the one that releases noTapFlg and noNameInputFlg.
    /// </summary>
    IEnumerator HttpGetRankingWeekly(string url)
    {
        WWW www = new WWW(url);
        
        //タイムアウトの時間を指定してCheckTimeOutコルーチン開始
        yield return StartCoroutine(CheckTimeOut(www, 5.0f));

        if (www.error != null)
        {
            Debug.Log("ランキングデータ取得失敗");
            noDataTxt.gameObject.SetActive(true);
            noTapFlg = false;
            //連打禁止フラグを戻す
            noNameInputFlg = false;
        }
        //completed
        else if (www.isDone)
        {
            string[] mainArray = www.text.Split('#');
            string[] array = mainArray[0].Split(',');

            if (array[1] != string.Empty)
            {
                uNameTxtW.text = array[1];
                scoreTxtW.text = array[3] + array[4];
                rankTxtW.text = array[2];
                allRankTxtW.text = array[0];
            }
            else
            {
                uNameTxtW.text = "未登録";
            }

            // Part 2 must exist and hold at least two fields; otherwise the indexing throws before
            // the weekly list is built.
            string[] weekArri = mainArray[2].Split(',');
            weekDTTxt.text = weekArri[0] + "〜" + weekArri[1];

            string[] array_list = mainArray[1].Split('|');
            //データが1件も無い場合
            if (mainArray[1] == string.Empty)
            {
                noDataTxt.gameObject.SetActive(true);
                noDataTxt.text = "登録データ無し";
            }
            else
            {
                for (int k = 0; k < array_list.Length; k++)
                {

                    string[] list_data = array_list[k].Split(',');

                    GameObject obj = null;

                    //偶数の場合は1行目表示
                    if (k % 2 == 0)
                    {
                        Text rank_label = row1.transform.Find("RankTxt").GetComponent<Text>();
                        Text name_label = row1.transform.Find("NameTxt").GetComponent<Text>();
                        Text score_label = row1.transform.Find("ScoreTxt").GetComponent<Text>();
                        GameObject rank01 = row1.transform.Find("rank1").gameObject;
                        rank01.SetActive(false);
                        GameObject rank02 = row1.transform.Find("rank2").gameObject;
                        rank02.SetActive(false);
                        GameObject rank03 = row1.transform.Find("rank3").gameObject;
                        rank03.SetActive(false);
                        GameObject rank04 = row1.transform.Find("rank4").gameObject;
                        rank04.SetActive(false);
                        GameObject rank_label_obj = row1.transform.Find("RankTxt").gameObject;
                        rank_label_obj.SetActive(false);
                        if (list_data[0] == "1")
                        {
                            rank01.SetActive(true);
                            rank_label.text = list_data[0];
                        }
                        else if (list_data[0] == "3")
                        {
                            rank03.SetActive(true);
                        }
                        else
                        {
                            rank04.SetActive(true);
                            rank_label_obj.SetActive(true);
                            rank_label.text = list_data[0];
                        }
                        name_label.text = list_data[1];
                        score_label.text = list_data[2] + list_data[3];
                        obj = Instantiate(row1);
                    }
                    else
                    {
                        Text rank_label = row2.transform.Find("RankTxt").GetComponent<Text>();
                        Text name_label = row2.transform.Find("NameTxt").GetComponent<Text>();
                        Text score_label = row2.transform.Find("ScoreTxt").GetComponent<Text>();
                        GameObject rank01 = row2.transform.Find("rank1").gameObject;
                        rank01.SetActive(false);
                        GameObject rank02 = row2.transform.Find("rank2").gameObject;
                        rank02.SetActive(false);
                        GameObject rank03 = row2.transform.Find("rank3").gameObject;
                        rank03.SetActive(false);
                        GameObject rank04 = row2.transform.Find("rank4").gameObject;
                        rank04.SetActive(false);
                        GameObject rank_label_obj = row2.transform.Find("RankTxt").gameObject;
                        rank_label_obj.SetActive(false);
                        if (list_data[0] == "2")
                        {
                            rank02.SetActive(true);
                        }
                        else
                        {
                            rank04.SetActive(true);
                            rank_label_obj.SetActive(true);
                            rank_label.text = list_data[0];
                        }
                        name_label.text = list_data[1];
                        score_label.text = list_data[2] + list_data[3];
                        obj = Instantiate(row2);
                    }

                    // Weekly clones go under scrollViewW, the content shown by tapWeekBtn.
                    obj.transform.SetParent(scrollViewW.transform);
                    obj.transform.localPosition = new Vector3(0, 0, 0);
                    obj.transform.localScale = new Vector3(1, 1, 1);
                    obj.name = name != null ? name : row1.name;
                }
            }
            //連打禁止フラグを戻す
            noTapFlg = false;
            noNameInputFlg = false;
        }
        // Placed after both branches, so the indicator is hidden on error, on success and after a
        // timeout.
        loading.gameObject.SetActive(false);
    }

    //週間ミケネコランキングボタン
    public void tapWeekBtn()
    {
        // Ignored while a fetch is pending, while noNameInputFlg is set, or during a scene fade.
        // Because the handler runs synchronously, its own noTapFlg set and clear only cover this
        // call.
        if (noTapFlg == true || noNameInputFlg == true || FDManager.nowFadeFlg == true)
        {
            return;
        }
        noTapFlg = true;
        SoundManager.Instance.PlaySE(SoundManager.Se.se00);

        rankSetT.SetActive(false);
        scViewT.SetActive(false);
        
        rankSetW.SetActive(true);
        scViewW.SetActive(true);

        //スクロールの位置調整
        ScrollRect wSnap = scViewW.GetComponent<ScrollRect>();
        // A value of 1 is the top of a ScrollRect's vertical range, so the list opens at its first
        // entry.
        wSnap.verticalNormalizedPosition = 1;

        noTapFlg = false;
    }

    //総合ミケネコランキングボタン
    public void tapAllRankBtn()
    {
        if (noTapFlg == true || noNameInputFlg == true || FDManager.nowFadeFlg == true)
        {
            return;
        }
        noTapFlg = true;
        SoundManager.Instance.PlaySE(SoundManager.Se.se00);

        // Mirror of tapWeekBtn: shows the T set and hides the W set.
        rankSetT.SetActive(true);
        scViewT.SetActive(true);

        //スクロールの位置調整
        ScrollRect tSnap = scViewT.GetComponent<ScrollRect>();
        tSnap.verticalNormalizedPosition = 1;

        rankSetW.SetActive(false);
        scViewW.SetActive(false);

        noTapFlg = false;
    }

    //メニュー閉じるボタン
    public void tapCloseBtn()
    {
        if (noTapFlg == true || noNameInputFlg == true || FDManager.nowFadeFlg == true)
        {
            return;
        }
        // noTapFlg is left true here, so no button reacts again before the scene changes.
        noTapFlg = true;
        SoundManager.Instance.PlaySE(SoundManager.Se.se00);

        // 0 leads back to the title scene; any other value of CommonItem.rankSeniKbn leads to the
        // result scene.
        if (CommonItem.rankSeniKbn == 0)
        {
            FDManager.nextScene(FDManager.sceneid.title);
        }
        else
        {
            FDManager.nextScene(FDManager.sceneid.result);
        }
    }

    private IEnumerator CheckTimeOut(WWW www, float timeout)
    {
        float requestTime = Time.time;
        while (!www.isDone)
        {
            if (Time.time - requestTime < timeout)
            {
                yield return null;
            }

            //タイムアウト
            else
            {
                loading.gameObject.SetActive(false);
                noTapFlg = false;
                //連打禁止フラグを戻す
                noNameInputFlg = false;
                // noDataTxt is shown with whatever text it already holds; only the empty-list
                // branches set it to 登録データ無し.
                noDataTxt.gameObject.SetActive(true);

                break;
            }
        }
        // One extra frame is yielded before the caller resumes, whether the loop ended by
        // completion or by timeout.
        yield return null;
    }
}
