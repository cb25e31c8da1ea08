/*
 * Runs the first leaderboard sign-up screen: the player opens the privacy policy, ticks the
 * toggle, and tapAddBtn sends the trimmed name with the stored RANKUID. On success the id and a
 * POLICYOK mark are saved, the toggle is disabled, and the rank scene loads 1.5 seconds later. On
 * failure or timeout a failed panel slides in, and the next mouse release dismisses it. noTapFlg,
 * nextOKFlg and addOKFlg together gate every button.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class RankChk : MonoBehaviour
{
    public Toggle chkTgl;
    public InputField nameText;

    private bool noTapFlg = false;

    public GameObject successPanel;
    public GameObject failedPanel;

    public Vector3 inPosition;
    public Vector3 outPosition;
    public float duration;

    /// <summary>
    /// True while a result panel waits for a release; addOKFlg stays true after success, so every
    /// button stays locked until the scene changes.
    /// </summary>
    private bool nextOKFlg = false;
    private bool addOKFlg = false;
    public AnimationCurve animCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    // Use this for initialization
    void Start()
    {
        FDManager.sceneFade();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            if (nextOKFlg)
            {
                nextOKFlg = false;
                SoundManager.Instance.PlaySE(SoundManager.Se.se00);

                // Only the failed panel is dismissed; the success panel remains until loadNext
                // leaves the scene.
                if (!addOKFlg)
                {
                    SlideOut(failedPanel);

                    noTapFlg = false;
                }    
            }
        }
    }

    public void tapPP()
    {
        // Taps are ignored during a scene fade as well as while a request or result panel is
        // active.
        if (noTapFlg || nextOKFlg || addOKFlg || FDManager.nowFadeFlg)
        {
            return;
        }

        noTapFlg = true;

        SoundManager.Instance.PlaySE(SoundManager.Se.se00);

        // The 0.4 s delay lets the sound effect play before the browser opens; Invoke finds
        // afterSE1 by name, so renaming it breaks this.
        Invoke("afterSE1", 0.4f);
    }

    public void afterSE1()
    {
        Application.OpenURL("http://game-server.example/portal/policy/index.html");

        noTapFlg = false;
    }

    public void tapAddBtn()
    {
        // Registration needs the policy toggle ticked.
        if (noTapFlg || nextOKFlg || !chkTgl.isOn || addOKFlg || FDManager.nowFadeFlg)
        {
            return;
        }

        noTapFlg = true;

        SoundManager.Instance.PlaySE(SoundManager.Se.se00);

        string str = string.Empty;
        if (nameText.text.Trim() == string.Empty)
        {
            str = "ななしのねこ";
        }
        else
        {
            str = nameText.text.Trim();
        }

        int uid = PlayerPrefs.GetInt("RANKUID", 0);

        StartCoroutine(HttpUpdUserName("https://game-server.example/rankingNameUpdate.php?aid=53&os=1" + "&uid=" + uid.ToString() + "&name=" + WWW.EscapeURL(str) + "&unit=" + WWW.EscapeURL("皿")));
    }

    public void tapBackBtn()
    {
        if (noTapFlg || nextOKFlg || addOKFlg || FDManager.nowFadeFlg)
        {
            return;
        }

        noTapFlg = true;

        SoundManager.Instance.PlaySE(SoundManager.Se.se00);

        // A rankSeniKbn of 0 returns to the title scene; any other value goes to the result scene.
        if (CommonItem.rankSeniKbn == 0)         //非アップデート
        {
            FDManager.nextScene(FDManager.sceneid.title);
        }
        else                                    //アップデート
        {
            FDManager.nextScene(FDManager.sceneid.result);
        }
    }

    private IEnumerator HttpUpdUserName(string url)
    {
        WWW www = new WWW(url);

        yield return StartCoroutine(CheckTimeOut(www, 10f));
        if (www.error != null)
        {
            Debug.Log("ユーザー名更新失敗");
            SlideIn(failedPanel);
            addOKFlg = false;
            nextOKFlg = true;
        }
        else if (www.isDone)
        {
            string[] allTxt = www.text.Split(',');

            if (allTxt[0] == "success")
            {
                SlideIn(successPanel);

                if (allTxt.Length > 1 && Int32.TryParse(allTxt[1], out int uid))
                {
                    PlayerPrefs.SetInt("RANKUID", uid);
                }

                // POLICYOK is written only here, after the server accepts the name.
                PlayerPrefs.SetInt("POLICYOK", 1);
                PlayerPrefs.Save();

                addOKFlg = true;
                nextOKFlg = true;
                chkTgl.enabled = false;
                Invoke("loadNext", 1.5f);
            }
            else
            {
                Debug.Log("ユーザー名更新失敗");
                SlideIn(failedPanel);
                addOKFlg = false;
                nextOKFlg = true;
            }
        }
    }
    private void loadNext()
    {
        FDManager.nextScene(FDManager.sceneid.rank);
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
                // A timeout shows the failed panel here; error then stays null and isDone false,
                // so HttpUpdUserName adds nothing further.
                SlideIn(failedPanel);
                addOKFlg = false;
                nextOKFlg = true;
                break;
            }
        }
        yield return null;
    }

    public void SlideIn(GameObject obj)
    {
        StartCoroutine(StartSlidePanel(true, obj));
    }
    public void SlideOut(GameObject obj)
    {
        StartCoroutine(StartSlidePanel(false, obj));
    }
    /// <summary>
    /// Moves the panel from its current spot to inPosition or outPosition over duration and snaps
    /// it to the target at the end, with no mask handling.
    /// </summary>
    private IEnumerator StartSlidePanel(bool isSlideIn, GameObject obj)
    {
        float startTime = Time.time;
        Vector3 startPos = obj.transform.localPosition;
        Vector3 moveDistance;

        if (isSlideIn)
        {
            moveDistance = inPosition - startPos;
        }
        else
        {
            moveDistance = outPosition - startPos;
        }

        while (Time.time - startTime < duration)
        {
            obj.transform.localPosition = startPos + moveDistance * animCurve.Evaluate((Time.time - startTime) / duration);
            yield return 0;
        }
        obj.transform.localPosition = startPos + moveDistance;
    }
}
