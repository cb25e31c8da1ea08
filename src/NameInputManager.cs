/*
 * Runs the leaderboard name-change panel. SlideInFirst opens it, and tapAddBtn sends the trimmed
 * name with the stored RANKUID to the server. HttpUpdUserName, or a timeout, swaps the panel for a
 * success or failure panel, and the next mouse release dismisses that panel in Update. Three
 * private flags sequence this, while RankListManager's static flags stop the panel opening during
 * other actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class NameInputManager : MonoBehaviour {

	public GameObject namePanel;			//パネル
	public Text nameIpt;

	public GameObject successPanel;			//成功パネル
	public GameObject failedPanel;			//失敗パネル

	public Vector3 inPosition;	//表示時のパネル座標
	public Vector3 outPosition;	//非表示時のパネル座標
	public float duration;		//移動速度
	public AnimationCurve animCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);		//動きの速さのカーブ（左が動き出し、右が終わり）

    public Text headNameTxt;

    /// <summary>
    /// Set by add and back taps to block repeats; cleared when a result arrives or when a masked
    /// slide-out starts.
    /// </summary>
    private bool noAddTapFlg = false;
    private bool addResultFlg = true;
    /// <summary>
    /// Becomes true once a result panel is shown, so only the first release afterwards dismisses
    /// it; addResultFlg picks which panel.
    /// </summary>
    private bool updateTapOKFlg = false;

    private Vector3 touchStartPos;
    private Vector3 touchEndPos;

    void Start () {
    }

    // Update is called once per frame
    void Update () {
        // A mouse-button release anywhere on screen counts, not only one on the panel.
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            if (updateTapOKFlg)
            {
                updateTapOKFlg = false;

                SoundManager.Instance.PlaySE(SoundManager.Se.se00);
                FDManager.halfFadeOut();
                RankListManager.noNameInputFlg = false;

                if (addResultFlg)
                {
                    SlideOut(successPanel, true);
                }
                else
                {
                    SlideOut(failedPanel, true);
                }
            }
        }
    }

    public void SlideInFirst()
    {
        // noNameInputFlg is set here and cleared by back or dismissal, so a second tap cannot open
        // the panel twice.
        if (RankListManager.noTapFlg || RankListManager.noNameInputFlg)
        {
            return;
        }

        SoundManager.Instance.PlaySE(SoundManager.Se.se00);
        RankListManager.noNameInputFlg = true;

        SlideIn(namePanel, true);
    }

    public void SlideIn(GameObject obj, bool maskOnFlg)
    {
        StartCoroutine(StartSlidePanel(true, obj, maskOnFlg));
    }
    public void SlideOut(GameObject obj, bool maskOffFlg)
    {
        StartCoroutine(StartSlidePanel(false, obj, maskOffFlg));
    }
    private IEnumerator StartSlidePanel(bool isSlideIn, GameObject obj, bool maskFlg)
    {
        float startTime = Time.time;
        Vector3 startPos = obj.transform.localPosition;
        Vector3 moveDistance;

        if (isSlideIn)
        {
            moveDistance = inPosition - startPos;

             if(maskFlg)
            {
                FDManager.halfFadeIn();
            }
        }
        else
        {
            moveDistance = outPosition - startPos;

            // On slide-out the mask flag re-enables taps instead; the half fade-out is left to the
            // callers.
            if(maskFlg)
            {
                noAddTapFlg = false;
            }
        }

        while (Time.time - startTime < duration)
        {
            // With duration 0.5 and the default linear curve, the panel is halfway 0.25 s in; a
            // duration of zero or less skips the loop, and the snap below places it at once.
            obj.transform.localPosition = startPos + moveDistance * animCurve.Evaluate((Time.time - startTime) / duration);
            yield return 0;
        }
        obj.transform.localPosition = startPos + moveDistance;
    }

    public void tapAddBtn()
    {
        if (noAddTapFlg)
        {
            return;
        }

        noAddTapFlg = true;

        SoundManager.Instance.PlaySE(SoundManager.Se.se00);

        string str = string.Empty;
        // A blank or whitespace-only name falls back to a fixed default; the same rule is repeated
        // on success so the heading matches what was sent.
        if (nameIpt.text.Trim() == string.Empty)
        {
            str = "ななしのねこ";
        }
        else
        {
            str = nameIpt.text.Trim();
        }

        // This is 0 when no id is stored yet; a success reply can supply one, which is saved for
        // next time.
        int uid = PlayerPrefs.GetInt("RANKUID", 0);

        StartCoroutine(HttpUpdUserName("https://game-server.example/rankingNameUpdate.php?aid=53&os=1" + "&uid=" + uid.ToString() + "&name=" + WWW.EscapeURL(str) + "&unit=" + WWW.EscapeURL("皿")));
    }

    public void tapBackBtn()
    {
        if (noAddTapFlg)
        {
            return;
        }

        noAddTapFlg = true;

        FDManager.halfFadeOut();
        RankListManager.noNameInputFlg = false;

        SoundManager.Instance.PlaySE(SoundManager.Se.se00);

        SlideOut(namePanel, true);
    }

    private IEnumerator HttpUpdUserName(string url)
    {
        WWW www = new WWW(url);

        // On timeout, CheckTimeOut already shows the failure panel; error then stays null and
        // isDone false, so neither branch below runs.
        yield return StartCoroutine(CheckTimeOut(www, 10f));
        if (www.error != null)
        {
            Debug.Log("ユーザー名更新失敗");
            SlideOut(namePanel, false);
            SlideIn(failedPanel, false);
            noAddTapFlg = false;
            addResultFlg = false;
            updateTapOKFlg = true;
        }
        else if (www.isDone)
        {
            // The reply is comma-separated: 'success,1234' sets the heading and stores 1234 as
            // RANKUID, and any other first field counts as failure.
            string[] allTxt = www.text.Split(',');

            if (allTxt[0] == "success")
            {
                // Unmasked slides leave noAddTapFlg alone, so it is cleared here by hand.
                SlideOut(namePanel, false);
                SlideIn(successPanel, false);
                noAddTapFlg = false;

                string str = string.Empty;
                if (nameIpt.text.Trim() == string.Empty)
                {
                    str = "ななしのねこ";
                }
                else
                {
                    str = nameIpt.text.Trim();
                }

                headNameTxt.text = str;

                if (allTxt.Length > 1 && Int32.TryParse(allTxt[1], out int uid))
                {
                    PlayerPrefs.SetInt("RANKUID", uid);
                    PlayerPrefs.Save();
                }

                addResultFlg = true;
                updateTapOKFlg = true;
            }
            else
            {
                Debug.Log("ユーザー名更新失敗");
                SlideOut(namePanel, false);
                SlideIn(failedPanel, false);
                noAddTapFlg = false;
                addResultFlg = false;
                updateTapOKFlg = true;
            }
        }
    }

    private IEnumerator CheckTimeOut(WWW www, float timeout)
    {
        var requestTime = Time.time;

        while (!www.isDone)
        {
            if (Time.time - requestTime < timeout)
            {
                yield return null;
            }
            else
            {
                Debug.Log("TimeOut");
                SlideOut(namePanel, false);
                SlideIn(failedPanel, false);
                noAddTapFlg = false;
                addResultFlg = false;
                updateTapOKFlg = true;
                break;
            }
        }
        yield return null;
    }
}
