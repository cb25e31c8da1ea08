/*
 * Plays the Game scene from Title and checks what taps on passing plates do to the score, the
 * timer bar, the cat sprites and the music. ToGame stores the running GameController in the static
 * game that every helper reads, so each test calls it first. Private counters are set through
 * Play.SetField to reach a combo, the bonus or a cat level without playing up to it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class GameTests
{
    static GameController game;

    // From Title's start button through the instructions, ready and go to the game's start.
    static void ToGame()
    {
        Play.Start();
        Play.Click("OnStartButtonClicked");
        Play.Scene("Game");
        game = Play.Find("GameController").GetComponent<GameController>();
        Assert.True(Play.Until(() => Play.Shown("Setumei") && !Play.Field<bool>(game, "noTapFlg"), 3));
        Host.Press(new Vector3(540, 960));
        Assert.True(Play.Until(() => GameController.gameStartFlg, 6));
    }

    static string[] Orders => game.odaiSusi.Select(o => o.GetComponent<SpriteRenderer>().sprite.name).ToArray();

    static string Score => game.score.text;

    // A plate well inside the screen whose sushi is (or is not) one of the orders.
    static string Plate(bool ordered, string kind = null)
    {
        string name = null;
        // Polls frames for up to 20 seconds and writes any match into name. Until's result is
        // dropped because the NotNull check below fails the test instead. Screen x between 120 and
        // 900 keeps off the edges. The neta prefix skips emptied plates, which show sara after a
        // correct tap. neta9 is left out unless kind asks for it, and then the orders are ignored.
        Play.Until(() => (name = game.susi.Where(p =>
        {
            float x = Host.ScreenPoint(p).x;
            string sushi = p.GetComponent<SpriteRenderer>().sprite.name;
            return x > 120 && x < 900 && sushi.StartsWith("neta") && (kind == null ? Orders.Contains(sushi) == ordered && sushi != "neta9" : sushi == kind);
        }).Select(p => p.name).FirstOrDefault()) != null, 20);
        Assert.NotNull(name);
        return name;
    }

    static float Alpha(string name) => Play.Find(name).GetComponent<SpriteRenderer>().color.a;

    static string Music => Play.Find("SoundManager").GetComponent<AudioSource>().clip.name;

    [Fact]
    public void CorrectPlateScoresAndTenInARowAddTimeAndAWrongPlateBlocksTaps()
    {
        ToGame();
        Assert.Equal(2 * Camera.main.orthographicSize, SetScale.worldHight);
        Engine.Run(6);
        // At 9, the next correct tap is the tenth in a row.
        Play.SetField(game, "comboCnt", 9);
        string plate = Plate(true);
        float before = game.bar.fillAmount;
        Host.Tap(plate);
        Assert.Equal("1", Score);
        Assert.Equal("sara", Play.Find(plate).GetComponent<SpriteRenderer>().sprite.name);
        // The bar runs out 45 seconds after the start, so a gain of 4/45 to 5/45 means about 5
        // seconds added, less up to a second of drain.
        Assert.InRange(game.bar.fillAmount - before, 4 / 45f, 5 / 45f);
        Assert.True(game.plusTime5J.GetComponent<Image>().color.a > 0);

        // While batu is shown, a correct tap leaves the score at 1. The mark goes within 0.6
        // seconds, and then taps score again.
        Host.Tap(Plate(false));
        Assert.True(Play.Shown("batu"));
        Host.Tap(Plate(true));
        Assert.Equal("1", Score);
        Assert.True(Play.Until(() => !Play.Shown("batu"), 0.6f));
        Host.Tap(Plate(true));
        Assert.Equal("2", Score);
    }

    [Fact]
    public void PauseStopsTheClockAndTitleLeavesTheGame()
    {
        ToGame();
        Engine.Run(1);
        float before = game.bar.fillAmount;
        Play.Click("stopTap");
        Assert.True(Play.Until(() => Play.Shown("ReturnButton"), 1));
        Assert.False(Play.Find("odai").GetComponent<iTween>().enabled);
        Engine.Run(3);
        Play.Click("tapReturn");
        Assert.True(Play.Until(() => !GameController.stopFlg, 1));
        Assert.True(Play.Find("odai").GetComponent<iTween>().enabled);
        // One second ran before the reading and three more while paused, yet the bar may drop at
        // most 2/45, so paused time does not drain it.
        Assert.InRange(before - game.bar.fillAmount, 0, 2 / 45f);

        Play.Click("stopTap");
        Assert.True(Play.Until(() => Play.Shown("TitleButton"), 1));
        Play.Click("tapGoTitle");
        Play.Scene("Title");
    }

    [Fact]
    public void GameEndsAfter45SecondsAndResultShowsTheScore()
    {
        ToGame();
        float start = Time.time;
        Host.Tap(Plate(true));
        Assert.True(Play.Until(() => game.bar.fillAmount == 0, 50));
        Assert.InRange(Time.time - start, 44.5f, 45.5f);
        Assert.Equal(5, Play.Field<int>(game, "level"));
        Assert.Equal(8, Play.Field<int>(game, "nowNetaKindCnt"));
        Play.Scene("Result");
        Assert.Equal(1, CommonItem.nowScore);
        Assert.Equal("1", Play.Text("NowScore"));
    }

    [Fact]
    public void TeaCalmsTheCatAndAfterAChokeTapsCountAgain()
    {
        ToGame();
        Play.SetField(game, "kouhunLevelCnt", 11);
        Host.Tap(Plate(true));
        Assert.Equal(1, Play.Field<int>(game, "kouhunLevel"));
        Assert.True(Alpha("catL1") > 0);
        // Tea sets the count to 9 and swaps catL1 back to the plain cat.
        Play.Click("tapOtya");
        Assert.Equal(9, Play.Field<int>(game, "kouhunLevelCnt"));
        Assert.True(Alpha("cat") > 0);
        Assert.Equal(0f, Alpha("catL1"));

        // At count 29 and level 2, a correct tap sets the choke animation instead of scoring, and
        // taps stay ignored until huseikaiFlg clears.
        Play.SetField(game, "kouhunLevelCnt", 29);
        Play.SetField(game, "kouhunLevel", 2);
        Host.Tap(Plate(true));
        Assert.Equal("1", Score);
        Assert.True(game.catObjL2.GetComponent<Animator>().GetBool("muse"));
        Host.Tap(Plate(true));
        Assert.Equal("1", Score);

        Assert.True(Play.Until(() => !Play.Field<bool>(game, "huseikaiFlg"), 3));
        Assert.True(Alpha("cat") > 0);
        Assert.Equal(0f, Alpha("catL2"));
        Host.Tap(Plate(true));
        Assert.Equal("2", Score);
    }

    [Fact]
    public void BonusPlateGivesTenSecondsOfBonus()
    {
        ToGame();
        Play.SetField(game, "bonusRandCnt", 1);
        Host.Tap(Plate(true, "neta9"));
        Assert.True(Play.Shown("fire"));
        Assert.Equal("part3", Music);
        Assert.False(game.otyaBtn.enabled);
        Assert.True(Play.Until(() => Orders.All(o => o == "neta0"), 1));
        float start = Time.time;

        Assert.True(Play.Until(() => !Play.Shown("fire"), 11));
        Assert.InRange(Time.time - start, 9.5f, 10.5f);
        Assert.Equal("part2", Music);
        Assert.True(game.otyaBtn.enabled);
    }
}
