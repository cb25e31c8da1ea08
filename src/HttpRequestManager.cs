/*
 * Fetches a promo banner and share links from the game server when the scene starts. The banner
 * coroutine reads a 'banner|app' text reply and then downloads the image into the bannerIMG
 * object. The share coroutine appends platform links to CommonItem.tweetURL. Each request waits
 * through CheckTimeOut, which stops waiting after timeoutsec seconds without cancelling the
 * download.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

public class HttpRequestManager : MonoBehaviour
{
    public GameObject imageObj;
    private string bannerURL = string.Empty;
    /// <summary>
    /// Static so other scripts can read the app link; it stays empty until a banner reply arrives.
    /// </summary>
    public static string appURL = string.Empty;

    private string os_id = "1";
    private string app_id = "43";

    private float timeoutsec = 5f;

    // Use this for initialization
    void Start()
    {
        RectTransform rt = GameObject.Find("Canvas").GetComponent<RectTransform>();

        // Both branches do the same thing: the banner is requested only when the Canvas height
        // exceeds 1080.
        if (SceneManager.GetActiveScene().name == "Result")
        {
            if (rt.sizeDelta.y > 1080)
            {
                StartCoroutine(HttpGetBannerURL("https://game-server.example/getBannerURL.php?osid=" + os_id + "&aid=" + app_id));
            }
        }
        else
        {
            if (rt.sizeDelta.y > 1080)
            {
                StartCoroutine(HttpGetBannerURL("https://game-server.example/getBannerURL.php?osid=" + os_id + "&aid=" + app_id));
            }
        }

        // Links are appended to tweetURL, so fetching only while it is empty keeps them from being
        // added again on later scene loads.
        if (CommonItem.tweetURL == string.Empty)
        {
            StartCoroutine(HttpGetTweetURL("https://game-server.example/getTweetURL.php?osid=" + os_id + "&aid=" + app_id));
        }
    }

    private IEnumerator HttpGetBannerURL(string url)
    {
        WWW www = new WWW(url);

        yield return StartCoroutine(CheckTimeOut(www, timeoutsec));
        // After a timeout, error stays null and isDone stays false, so neither branch runs and
        // only TimeOut is logged.
        if (www.error != null)
        {
            Debug.Log("バナーURL取得失敗");
        }
        else if (www.isDone)
        {
            string[] allTxt = www.text.Split('|');

            bannerURL = allTxt[0];
            appURL = allTxt.Length > 1 ? allTxt[1] : string.Empty;

            if (bannerURL != string.Empty && appURL != string.Empty)
            {
                StartCoroutine(HttpGetBannerImg(bannerURL));
            }
        }
    }
    private IEnumerator HttpGetBannerImg(string url)
    {
        WWW www = new WWW(url);

        yield return StartCoroutine(CheckTimeOut(www, timeoutsec));
        if (www.error != null)
        {
            Debug.Log("バナー画像取得失敗");
        }
        else if (www.isDone)
        {
            Image img = GameObject.Find("bannerIMG").GetComponent<Image>();
            // A zero pivot anchors the sprite at its bottom-left, and an opaque white colour shows
            // the texture without tint.
            img.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);
            img.color = new Color(1f, 1f, 1f, 1f);
        }
    }
    private IEnumerator HttpGetTweetURL(string url)
    {
        WWW www = new WWW(url);

        yield return StartCoroutine(CheckTimeOut(www, timeoutsec));
        if (www.error != null)
        {
            Debug.Log("TweetURL取得失敗");
        }
        else if (www.isDone)
        {
            string[] allTxt = www.text.Split('|');

            // NON marks a missing link: a reply of 'x|NON' adds only an ios line, and each added
            // link starts on a new line.
            if (allTxt[0] != "NON")
            {
                CommonItem.tweetURL += System.Environment.NewLine;
                CommonItem.tweetURL = CommonItem.tweetURL + "ios：" + allTxt[0];
            }
            if (allTxt.Length > 1 && allTxt[1] != "NON")
            {
                CommonItem.tweetURL += System.Environment.NewLine;
                CommonItem.tweetURL = CommonItem.tweetURL + "Android：" + allTxt[1]; 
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
                break;
            }
        }
        yield return null;
    }
}
