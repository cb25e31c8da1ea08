/*
 * Checks Title and Result against the local GameServer, whose app list is the copy of apps.txt
 * made by Play.Serve. Outcomes are read from saved PlayerPrefs, from UI state, and from the open,
 * share and log lines the game prints to Play.Output. Result jumps straight to the results without
 * playing, and Review gives the review panel's y, 0 when shown and -2000 when hidden.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class TitleResultTests
{
    static AudioSource Music => Play.Find("SoundManager").GetComponent<AudioSource>();

    static Image Banner => Play.Find("bannerIMG").GetComponent<Image>();

    // Leaves Title for the ranking sign-up and comes back, so Title starts again.
    static void TitleAgain()
    {
        Play.Click("OnRankButtonClicked");
        Play.Scene("RankChk");
        Play.Click("tapBackBtn");
        Play.Scene("Title");
    }

    // The results after a game that scored this, as GameController hands over.
    static void Result(int score)
    {
        CommonItem.nowScore = score;
        CommonItem.rankSeniKbn = 0;
        FDManager.nextScene(FDManager.sceneid.instshow);
        Play.Scene("Result");
    }

    static float Review => Play.Find("ReviewPanel").transform.localPosition.y;

    [Fact]
    public void SoundToggleSavesTheFlagAndStopsAndStartsTheMusic()
    {
        Play.Start();
        Assert.True(Music.isPlaying);
        Assert.True(Host.Tap("SoundToggle"));
        Engine.Frame();
        // GetInt with a default of 1 reads an unset flag as sound on.
        Assert.Equal(0, PlayerPrefs.GetInt("SOUND_FLG", 1));
        Assert.False(Music.isPlaying);

        Host.Tap("SoundToggle");
        Engine.Frame();
        Assert.Equal(1, PlayerPrefs.GetInt("SOUND_FLG", 1));
        Assert.True(Music.isPlaying);
        Assert.Equal("title", Music.clip.name);

        Play.Click("OnOtherAppButtonClicked");
        Host.Tap("SoundToggle");
        Assert.False(Play.Find("SoundToggle").GetComponent<Toggle>().isOn);
        Assert.True(Music.isPlaying);
    }

    [Fact]
    public void NewReleaseBadgeShowsForMoreAppsAndOtherAppsClearsIt()
    {
        Play.Start();
        // APPCNT becomes the number of apps other than this one. While that count is unchanged,
        // Title shows no badge.
        Assert.True(Play.Until(() => PlayerPrefs.GetInt("APPCNT") == 2, 2));
        TitleAgain();
        Engine.Run(0.5f);
        Assert.False(Play.Shown("NewRelease"));

        // One more app makes the server's count 3, above the saved 2, so the badge shows. Opening
        // other apps saves 3 and clears it.
        File.AppendAllText(Play.AppsFile, "31||https://store.example/apps/31\n");
        TitleAgain();
        Assert.True(Play.Until(() => Play.Shown("NewRelease"), 2));
        Play.Click("OnOtherAppButtonClicked");
        Assert.False(Play.Shown("NewRelease"));
        Assert.Equal(3, PlayerPrefs.GetInt("APPCNT"));
        Engine.Run(0.5f);
        Assert.Contains("open: http://apps.example/", Play.Output.ToString());
    }

    [Fact]
    public void BannerOpensItsAppAndShareLinksAreAddedOnce()
    {
        Play.Start();
        Assert.True(Play.Until(() => Banner.sprite != null, 2));
        // The sprite's width in units times 100, checked to one decimal place.
        Assert.Equal(640, Banner.sprite.bounds.size.x * 100, 1);
        Play.Click("bannerTap");
        Engine.Run(0.5f);
        Assert.Contains("open: https://store.example/apps/27", Play.Output.ToString());

        // Only the Android link is added, and a second visit to Title does not add it again.
        string links = Environment.NewLine + "Android：https://store.example/apps/43";
        Assert.Equal(links, CommonItem.tweetURL);
        TitleAgain();
        Engine.Run(0.5f);
        Assert.Equal(links, CommonItem.tweetURL);
    }

    [Fact]
    public void NoServerOrASilentOneLeavesTheScreensAsTheyAre()
    {
        Play.Start(withServer: false);
        Engine.Frame();
        Assert.Contains("log: 新着情報取得失敗", Play.Output.ToString());
        Assert.Contains("log: バナーURL取得失敗", Play.Output.ToString());
        Assert.Equal(string.Empty, CommonItem.tweetURL);

        // A listener that accepts connections but never replies, so requests made from Result time
        // out rather than fail at once.
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        Environment.SetEnvironmentVariable("WWW_SERVER", "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
        PlayerPrefs.SetInt("RANKUID", 7);
        Result(5);
        Engine.Run(10.5f);
        Assert.Equal(4, Regex.Matches(Play.Output.ToString(), "log: TimeOut").Count);
        // The timeouts change no saved id, banner or app count.
        Assert.Equal(7, PlayerPrefs.GetInt("RANKUID"));
        Assert.Null(Banner.sprite);
        Assert.Equal(0, PlayerPrefs.GetInt("APPCNT"));
        silent.Stop();
    }

    [Fact]
    public void ResultsKeepTheBestThreeAndTheReturnedId()
    {
        Play.Start();
        PlayerPrefs.SetInt("1STSCORE", 50);
        PlayerPrefs.SetInt("2NDSCORE", 40);
        PlayerPrefs.SetInt("3RDSCORE", 30);
        Result(45);
        Assert.Equal("45", Play.Text("NowScore"));
        // 45 drops into second place, and 30 falls off the list.
        Assert.Equal(new[] { 50, 45, 40 }, new[] { PlayerPrefs.GetInt("1STSCORE"), PlayerPrefs.GetInt("2NDSCORE"), PlayerPrefs.GetInt("3RDSCORE") });
        // GameServer gives the first new player id 1.
        Assert.True(Play.Until(() => PlayerPrefs.GetInt("RANKUID") == 1, 2));

        Play.Click("OnRetryButtonClicked");
        Play.Scene("Game");
        Result(60);
        Assert.Equal(new[] { 60, 50, 45 }, new[] { PlayerPrefs.GetInt("1STSCORE"), PlayerPrefs.GetInt("2NDSCORE"), PlayerPrefs.GetInt("3RDSCORE") });
        Engine.Run(0.5f);
        Assert.Equal(1, PlayerPrefs.GetInt("RANKUID"));
        // Player 1 was never named, so GameServer gives no own line and counts no ranked players.
        Assert.StartsWith("0,,,,", Play.Server.Answer("rankingSelect.php", System.Web.HttpUtility.ParseQueryString("uid=1")));

        Play.Click("OnRankButtonClicked");
        Play.Scene("RankChk");
        // Opening the ranking from Result sets rankSeniKbn to 1.
        Assert.Equal(1, CommonItem.rankSeniKbn);
    }

    [Fact]
    public void EveryThirdNewBestAsksForAReviewUntilAccepted()
    {
        Play.Start();
        // Each of these results is a new best. The third shows the review panel, and declining
        // hides it.
        Result(10);
        Result(20);
        Assert.Equal(-2000, Review);
        Result(30);
        Assert.Equal(0, Review);
        Play.Click("reviewNGClicked");
        Engine.Run(0.2f);
        Assert.Equal(-2000, Review);

        Result(40);
        Result(50);
        Result(60);
        Assert.Equal(0, Review);
        Play.Click("reviewOKClicked");
        Engine.Run(0.5f);
        Assert.Contains("open: https://play.google.com/store/apps/details?id=", Play.Output.ToString());
        Assert.Equal(1, PlayerPrefs.GetInt("REVIEWNO"));
        // Once the review is accepted, REVIEWNO is 1 and three more bests no longer ask.
        Result(70);
        Result(80);
        Result(90);
        Assert.Equal(-2000, Review);
    }

    [Fact]
    public void ShareSendsTheScoreLinksAndScreenshot()
    {
        Play.Start();
        Result(12);
        Play.Click("OnSNSButtonClicked");
        Engine.Run(1.2f);
        string share = Play.Output.ToString();
        Assert.Contains("share: 記録12皿 / Android：https://store.example/apps/43 / HP→http://apps.example/ | url:  | image: ", share);
        // Takes what follows the nine-character image marker, up to the end of its line, as the
        // screenshot path.
        string path = share.Substring(share.IndexOf("| image: ") + 9).Split('\n')[0].Trim();
        Assert.True(File.Exists(path));
    }
}
