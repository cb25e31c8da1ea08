/*
 * Sends real requests through the game's WWW to the GameServer that Play.Serve starts, and checks
 * its ids and ranking replies. The URL's host is not the one reached, because WWW is pointed at
 * the local server.
 */
using System;
using System.Threading;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class ServerTests
{
    static string Get(string query)
    {
        WWW www = new WWW("https://ranking.example/" + query);
        Assert.True(SpinWait.SpinUntil(() => www.isDone, 5000));
        Assert.Null(www.error);
        return www.text;
    }

    static string Name(int uid, string name) => Get($"rankingNameUpdate.php?aid=53&os=1&uid={uid}&name={WWW.EscapeURL(name)}&unit={WWW.EscapeURL("皿")}");

    static string Score(int uid, int score) => Get($"rankingScoreUpdateWeekly.php?aid=53&os=1&uid={uid}&score={score}&unit={WWW.EscapeURL("皿")}");

    [Fact]
    public void RankingKeepsEachBestAndRanksSignedUpPlayers()
    {
        Play.Serve();
        Assert.Equal("success,1", Score(0, 10));
        Assert.Equal("success,1", Name(1, "あ"));
        Assert.Equal("success,2", Name(99, "B"));
        Score(2, 30);
        Score(1, 5);
        Name(0, "C");
        Score(3, 10);
        Assert.Equal("success,4", Score(0, 50));
        Assert.Equal("failure", Name(4, " "));

        // Unnamed player 4 is left out. B leads, and あ and C tie at 10, sharing rank 2 in id
        // order.
        Assert.Equal("3,あ,2,10,皿#1,B,30,皿|2,あ,10,皿|2,C,10,皿", Get("rankingSelect.php?aid=53&os=1&uid=1"));
        Assert.Equal("3,,,,#1,B,30,皿|2,あ,10,皿|2,C,10,皿", Get("rankingSelect.php?aid=53&os=1&uid=4"));
    }

    [Fact]
    public void WeeklyListHoldsThisWeeksBestsAndItsDates()
    {
        Play.Serve();
        DateTime thursday = new DateTime(2026, 12, 17);
        Play.Server.Today = () => thursday.AddDays(-7);
        Name(0, "A");
        Score(1, 40);
        Play.Server.Today = () => thursday;
        Name(0, "B");
        Score(2, 20);
        Score(1, 15);
        Name(0, "C");

        // A's 40 came a week earlier, so this week's list has A at 15 behind B. C is named but has
        // no score, so it shows as -,0 in the total list.
        Assert.Equal("2,A,2,15,皿#1,B,20,皿|2,A,15,皿#2026/12/14,2026/12/20", Get("rankingSelectWeekly.php?aid=53&os=1&uid=1"));
        Assert.Equal("2,C,-,0,皿#1,A,40,皿|2,B,20,皿", Get("rankingSelect.php?aid=53&os=1&uid=3"));
    }
}
