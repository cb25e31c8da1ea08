/*
 * Checks the ranking sign-up scene RankChk and the list scene Rank against the local GameServer
 * from Play.Start. Ask seeds players by calling Answer directly instead of over HTTP, and Rows
 * reads back the rows under a list's content object. Panels count as shown at local y 0 and as
 * hidden at -2000. Play.Reply swaps in a server that answers everything with one fixed text.
 */
using System.Linq;
using System.Web;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class RankingTests
{
    /// <summary>
    /// The query must contain '?'. ParseQueryString decodes it as UTF-8, so non-ASCII units can be
    /// written raw.
    /// </summary>
    static string Ask(string query) => Play.Server.Answer(query.Split('?')[0], HttpUtility.ParseQueryString(query.Split('?')[1]));

    static float Y(string name) => Play.Find(name).transform.localPosition.y;

    // The rows listed under a list's content, each as its shown mark or rank text, name and score.
    static string[] Rows(string content) => Engine.Objects
        .Where(o => o.activeInHierarchy && o.transform.parent != null && o.transform.parent.gameObject.name == content)
        .Select(o => string.Join(" ", new[] { "rank1", "rank2", "rank3", "RankTxt", "NameTxt", "ScoreTxt" }
            .Select(n => o.transform.Find(n).gameObject)
            .Where(c => c.activeSelf)
            .Select(c => c.GetComponent<UnityEngine.UI.Text>()?.text ?? c.name))).ToArray();

    /// <summary>
    /// The rank button leads to RankChk until POLICYOK is saved and to Rank after that, as the
    /// tests below expect.
    /// </summary>
    static void ToRanking(string scene)
    {
        Play.Click("OnRankButtonClicked");
        Play.Scene(scene);
    }

    [Fact]
    public void SignUpNeedsTheToggleSendsTheDefaultNameAndLeadsToTheList()
    {
        Play.Start();
        ToRanking("RankChk");
        Play.Click("tapPP");
        Engine.Run(0.5f);
        Assert.Contains("open: http://game-server.example/portal/policy/index.html", Play.Output.ToString());

        // Without the policy toggle no id comes back, so after a second RANKUID is still 0.
        Play.Click("tapAddBtn");
        Engine.Run(1);
        Assert.Equal(0, PlayerPrefs.GetInt("RANKUID"));
        Assert.True(Host.Tap("PolicyToggle"));
        // GameServer answers a blank name with failure, so the success here and the default name
        // shown below mean the game sends a non-blank default in its place.
        Host.Type("NameInput", "  ");
        Play.Click("tapAddBtn");
        Assert.True(Play.Until(() => Y("SuccessPanel") == 0, 2));
        Assert.Equal(1, PlayerPrefs.GetInt("POLICYOK"));
        Assert.Equal(1, PlayerPrefs.GetInt("RANKUID"));
        Play.Scene("Rank");
        Assert.True(Play.Until(() => !RankListManager.noTapFlg, 2));
        Assert.Equal("ななしのねこ", Play.Text("NameT"));

        Play.Click("tapCloseBtn");
        Play.Scene("Title");
        // With POLICYOK saved, the rank button now goes straight to Rank.
        ToRanking("Rank");
    }

    [Fact]
    public void FailedSignUpShowsItsPanelUntilATapAndBackReturns()
    {
        // Without a server WWW_SERVER is cleared, so sign-up fails and POLICYOK stays 0.
        Play.Start(withServer: false);
        ToRanking("RankChk");
        Host.Tap("PolicyToggle");
        Play.Click("tapAddBtn");
        Assert.True(Play.Until(() => Y("FailedPanel") == 0, 1));
        Assert.Equal(0, PlayerPrefs.GetInt("POLICYOK"));
        Host.Press(new Vector3(10, 10));
        Assert.True(Play.Until(() => Y("FailedPanel") == -2000, 1));

        Play.Serve();
        // GameServer rejects names containing a comma, a bar or a hash, so this sign-up fails even
        // with a server.
        Host.Type("NameInput", "a,b");
        Play.Click("tapAddBtn");
        Assert.True(Play.Until(() => Y("FailedPanel") == 0, 2));
        Host.Press(new Vector3(10, 10));
        Play.Click("tapBackBtn");
        Play.Scene("Title");

        // When RankChk is entered from Result, its back button returns to Result rather than
        // Title.
        CommonItem.rankSeniKbn = 0;
        FDManager.nextScene(FDManager.sceneid.instshow);
        Play.Scene("Result");
        ToRanking("RankChk");
        Play.Click("tapBackBtn");
        Play.Scene("Result");

        int uid = PlayerPrefs.GetInt("RANKUID");
        // A success reply with an empty id still signs up, but the saved RANKUID is kept.
        Play.Reply("success,");
        ToRanking("RankChk");
        Host.Tap("PolicyToggle");
        Play.Click("tapAddBtn");
        Assert.True(Play.Until(() => Engine.SceneName == "Rank", 3));
        Assert.Equal(1, PlayerPrefs.GetInt("POLICYOK"));
        Assert.Equal(uid, PlayerPrefs.GetInt("RANKUID"));
    }

    [Fact]
    public void ListsShowTheRowsMyLineAndTheWeekWithTabs()
    {
        Play.Start();
        // Each name update with uid 0 creates the next id, 1 to 4, and the score update that
        // follows uses that id. RANKUID 2 makes B the own line.
        Ask("rankingNameUpdate.php?uid=0&name=A&unit=皿");
        Ask("rankingScoreUpdateWeekly.php?uid=1&score=30&unit=皿");
        Ask("rankingNameUpdate.php?uid=0&name=B&unit=皿");
        Ask("rankingScoreUpdateWeekly.php?uid=2&score=20&unit=皿");
        Ask("rankingNameUpdate.php?uid=0&name=C&unit=皿");
        Ask("rankingScoreUpdateWeekly.php?uid=3&score=10&unit=皿");
        Ask("rankingNameUpdate.php?uid=0&name=D&unit=皿");
        Ask("rankingScoreUpdateWeekly.php?uid=4&score=5&unit=皿");
        PlayerPrefs.SetInt("POLICYOK", 1);
        PlayerPrefs.SetInt("RANKUID", 2);
        ToRanking("Rank");
        Assert.True(Play.Until(() => !RankListManager.noTapFlg, 2));

        // The top three rows show the name of a rank1 to rank3 object, which has no Text, so A's
        // row reads rank1 A 30皿.
        Assert.Equal(new[] { "rank1 A 30皿", "rank2 B 20皿", "rank3 C 10皿", "4 D 5皿" }, Rows("ContentT"));
        Assert.Equal(Rows("ContentT"), Rows("ContentW"));
        Assert.Equal(new[] { "B", "2", "20皿", "4" }, new[] { Play.Text("NameT"), Play.Text("RankT"), Play.Text("ScoreT"), Play.Text("AllRankT") });
        Assert.Matches(@"^\d{4}/\d\d/\d\d〜\d{4}/\d\d/\d\d$", Play.Text("WeekDT"));
        Assert.False(Play.Shown("NoData"));
        Assert.False(Play.Shown("Loading"));

        Play.Click("tapWeekBtn");
        Assert.False(Play.Shown("ScrollViewT"));
        Assert.True(Play.Shown("ScrollViewW"));
        Play.Click("tapAllRankBtn");
        Assert.True(Play.Shown("ScrollViewT"));
        Assert.False(Play.Shown("ScrollViewW"));
        Play.Click("tapCloseBtn");
        Play.Scene("Title");
    }

    [Fact]
    public void EmptyOrFailedListsShowTheNoDataText()
    {
        Play.Start();
        PlayerPrefs.SetInt("POLICYOK", 1);
        ToRanking("Rank");
        Assert.True(Play.Until(() => !RankListManager.noTapFlg, 2));
        // With no players and RANKUID 0, the reply is 0,,,,# with nothing after it, so the list is
        // empty and the own name shows the text for no id.
        Assert.Equal("登録データ無し", Play.Text("NoData"));
        Assert.Equal("未登録", Play.Text("NameT"));
        Play.Click("tapCloseBtn");
        Play.Scene("Title");

        Play.Serve(false);
        // Serve(false) stops the server, so the fetch fails and a different NoData text replaces
        // the list.
        ToRanking("Rank");
        Assert.True(Play.Until(() => !RankListManager.noTapFlg, 2));
        Assert.True(Play.Shown("NoData"));
        Assert.Equal("ランキングを取得できませんでした", Play.Text("NoData"));
        Assert.False(Play.Shown("Loading"));
        Assert.Empty(Rows("ContentT"));
    }

    [Fact]
    public void NameChangeUpdatesTheHeadingAndKeepsTheId()
    {
        Play.Start();
        Ask("rankingNameUpdate.php?uid=0&name=Old&unit=皿");
        PlayerPrefs.SetInt("POLICYOK", 1);
        PlayerPrefs.SetInt("RANKUID", 1);
        ToRanking("Rank");
        Assert.True(Play.Until(() => !RankListManager.noTapFlg, 2));

        Play.Click("SlideInFirst");
        Assert.True(Play.Until(() => Y("NamePanel") == 0, 1));
        Host.Type("NameInput", " Tama ");
        Play.Click("tapAddBtn");
        Assert.True(Play.Until(() => Y("SuccessPanel") == 0, 2));
        Assert.Equal("Tama", Play.Text("NameT"));
        Assert.Equal(1, PlayerPrefs.GetInt("RANKUID"));
        // Player 1 has a name but no score, so GameServer counts 0 ranked players and gives the
        // own line as Tama,-,0. The stored name is trimmed.
        Assert.StartsWith("0,Tama,", Ask("rankingSelect.php?uid=1"));
        Host.Press(new Vector3(10, 10));
        Assert.True(Play.Until(() => Y("SuccessPanel") == -2000, 1));

        Play.Click("SlideInFirst");
        Assert.True(Play.Until(() => Y("NamePanel") == 0, 1));
        Host.Type("NameInput", "a|b");
        Play.Click("tapAddBtn");
        Assert.True(Play.Until(() => Y("FailedPanel") == 0, 2));
        Assert.Equal("Tama", Play.Text("NameT"));
        Host.Press(new Vector3(10, 10));
        Assert.True(Play.Until(() => Y("FailedPanel") == -2000, 1));

        // An empty id in the reply leaves RANKUID at 1.
        Play.Reply("success,");
        Play.Click("SlideInFirst");
        Assert.True(Play.Until(() => Y("NamePanel") == 0, 1));
        Play.Click("tapAddBtn");
        Assert.True(Play.Until(() => Y("SuccessPanel") == 0, 2));
        Host.Press(new Vector3(10, 10));
        Assert.True(Play.Until(() => Y("SuccessPanel") == -2000, 1));
        Assert.Equal(1, PlayerPrefs.GetInt("RANKUID"));

        Play.Click("SlideInFirst");
        Assert.True(Play.Until(() => Y("NamePanel") == 0, 1));
        Play.Click("tapBackBtn");
        Assert.True(Play.Until(() => Y("NamePanel") == -2000, 1));
    }
}
