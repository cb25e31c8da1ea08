/*
 * The scenes, built by code as the engine would load them: each scene's objects with the
 * components and inspector fields that its scripts use, blank placeholder sprites and clips, and
 * the object names that the scripts look up. The screen is 1080 by 1920; UI objects sit in screen
 * pixels under the Canvas, the rest in a world 10.8 units wide seen by an orthographic camera.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Load", Load);
        Engine.RegisterScene("Title", Title);
        Engine.RegisterScene("Game", Game);
        Engine.RegisterScene("Result", Result);
        Engine.RegisterScene("Rank", Rank);
        Engine.RegisterScene("RankChk", RankChk);
    }

    static Sprite Art(string name, int width = 100, int height = 100) =>
        Sprite.Create(new Texture2D(width, height) { name = name }, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));

    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
    {
        GameObject o = new GameObject(name);
        o.transform.SetParent(parent);
        o.transform.localPosition = new Vector3(x, y);
        o.SetActive(active);
        return o;
    }

    static GameObject WorldSprite(string name, string sprite, int width = 100, int height = 100, bool active = true)
    {
        GameObject o = Obj(name, null, 0, 0, active);
        o.AddComponent<SpriteRenderer>().sprite = Art(sprite, width, height);
        return o;
    }

    static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        GameObject o = new GameObject(name, typeof(RectTransform));
        o.transform.SetParent(parent);
        o.transform.localPosition = new Vector3(x, y);
        o.SetActive(active);
        return o;
    }

    static Image Picture(string name, Transform parent, float x, float y, bool active = true)
    {
        Image img = Ui(name, parent, x, y, active).AddComponent<Image>();
        img.sprite = Art(name);
        return img;
    }

    static Text Label(string name, Transform parent, float x, float y, string text = "")
    {
        Text t = Ui(name, parent, x, y).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static GameObject Button(string name, Transform parent, float x, float y, MonoBehaviour target, string method)
    {
        GameObject o = Picture(name, parent, x, y).gameObject;
        ButtonWire wire = o.AddComponent<ButtonWire>();
        wire.target = target;
        wire.method = method;
        return o;
    }

    static void MainCamera()
    {
        Camera cam = Obj("Main Camera").AddComponent<Camera>();
        cam.orthographicSize = 9.6f;
        cam.transform.position = new Vector3(0, 0, -10);
    }

    // The canvas, and the panel that SafeAreaBounds fits to the screen's safe area.
    static Transform Canvas()
    {
        GameObject canvas = Ui("Canvas", null, Screen.width / 2f, Screen.height / 2f);
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        GameObject safe = Ui("SafeArea", canvas.transform);
        ((RectTransform)safe.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        safe.AddComponent<SafeAreaBounds>();
        return safe.transform;
    }

    static void Load()
    {
        MainCamera();
        Obj("LoadScript").AddComponent<LoadScript>();
        GameObject sound = Obj("SoundManager");
        sound.tag = "SoundManager";
        SoundManager sm = sound.AddComponent<SoundManager>();
        sm.BGM = new[] { Clip("title", 60), Clip("part2", 60), Clip("part3", 60) };
        sm.SE = Enumerable.Range(0, 12).Select(i => Clip("se" + i.ToString("00"), 0.5f)).ToArray();
        sm.Voice = new AudioClip[0];
    }

    static void Title()
    {
        MainCamera();
        Transform ui = Canvas();
        GameObject go = Obj("TitleController");
        TitleController title = go.AddComponent<TitleController>();
        HttpRequestManager http = go.AddComponent<HttpRequestManager>();
        LogoController logo = go.AddComponent<LogoController>();
        title.titleImg = Picture("TitleImg", ui, 0, 300).gameObject;
        logo.logoObj = Picture("Logo", ui, 0, 760).gameObject;
        logo.logoTopObj = Ui("LogoTop", ui, 0, 700);
        Button("StartButton", ui, 0, -200, title, "OnStartButtonClicked");
        Button("RankButton", ui, 0, -400, title, "OnRankButtonClicked");
        GameObject other = Button("OtherAppButton", ui, -300, -620, title, "OnOtherAppButtonClicked");
        title.newReleaseImg = Picture("NewRelease", other.transform, 60, 60, false);
        title.soundTgl = Button("SoundToggle", ui, 300, -620, title, "OnSoundButtonClicked").AddComponent<Toggle>();
        Banner(ui, http, title);
    }

    static void Banner(Transform ui, HttpRequestManager http, MonoBehaviour screen)
    {
        GameObject banner = Button("bannerIMG", ui, 0, -860, screen, "bannerTap");
        Image img = banner.GetComponent<Image>();
        img.sprite = null;
        img.color = new Color(1, 1, 1, 0);
        http.imageObj = banner;
    }

    static void Game()
    {
        MainCamera();
        GameObject back = WorldSprite("back", "back", 750, 1334);
        back.AddComponent<SetScale>().back2 = WorldSprite("back2", "back2", 750, 400);

        GameObject go = Obj("GameController");
        GameController gc = go.AddComponent<GameController>();
        GameObject Paused(GameObject o)
        {
            o.AddComponent<Pauser>();
            return o;
        }
        GameObject Cat(string name)
        {
            GameObject cat = Paused(WorldSprite(name, name, 300, 300));
            cat.AddComponent<Animator>();
            return cat;
        }
        gc.catObj = Cat("cat");
        gc.catObjL1 = Cat("catL1");
        gc.catObjL2 = Cat("catL2");
        gc.catObjL2.AddComponent<MuseEnd>();
        gc.catObjB = Cat("catB");
        gc.fireObj = Paused(WorldSprite("fire", "fire", 200, 200));
        gc.kyakuObj1 = Cat("kyaku1");
        gc.kyakuObj2 = Cat("kyaku2");
        gc.batuObj = WorldSprite("batu", "batu", 400, 400);
        gc.mask = WorldSprite("mask", "mask", 750, 1334);
        gc.susineta = Enumerable.Range(0, 10).Select(i => Art("neta" + i, 120, 100)).ToArray();
        gc.susi = Enumerable.Range(0, 7).Select(i => WorldSprite("susi" + i, "neta0", 120, 100)).ToArray();
        foreach (GameObject plate in gc.susi)
        {
            plate.AddComponent<Collider2D>();
        }
        gc.getSara = Art("sara", 120, 100);
        gc.getSaraBonus = Art("saraBonus", 120, 100);
        gc.rane = new[] { WorldSprite("rane0", "rane", 750, 60), WorldSprite("rane1", "rane", 750, 60) };
        gc.odai = Paused(WorldSprite("odai", "odai", 300, 300));
        gc.odaiSusi = Enumerable.Range(0, 3).Select(i => WorldSprite("odaiSusi" + i, "neta0", 120, 100)).ToArray();

        Transform ui = Canvas();
        gc.bar = Picture("TimeBar", ui, 0, 820);
        gc.score = Label("Score", ui, -380, 880, "0");
        gc.taisyoObj = Picture("Taisyo", ui, 380, 880).gameObject;
        Image[] plus = new[] { "plusTime10J", "plusTime5J", "plusTime3J", "plusTime10E", "plusTime5E", "plusTime3E" }
            .Select(n => Picture(n, ui, 300, 700)).ToArray();
        foreach (Image img in plus)
        {
            img.color = new Color(1, 1, 1, 0);
        }
        gc.plusTime10J = plus[0].gameObject;
        gc.plusTime5J = plus[1].gameObject;
        gc.plusTime3J = plus[2].gameObject;
        gc.plusTime10E = plus[3].gameObject;
        gc.plusTime5E = plus[4].gameObject;
        gc.plusTime3E = plus[5].gameObject;
        gc.otyaBtn = Button("OtyaButton", ui, 380, -820, gc, "tapOtya").GetComponent<Image>();
        Button("StopButton", ui, 460, 880, gc, "stopTap");
        gc.setumei = Picture("Setumei", ui, 0, 0, false).gameObject;
        gc.ready = Picture("Ready", ui, 0, 0, false).gameObject;
        gc.ready.transform.localScale = new Vector3(2, 2, 1);
        gc.ready.AddComponent<FadeNoDestroy>().enabled = false;
        gc.go = Picture("Go", ui, 0, 0, false).gameObject;
        gc.go.transform.localScale = new Vector3(0, 0, 1);
        gc.stopWin = Picture("StopWin", ui, 0, 0, false).gameObject;
        gc.titleBtn = Button("TitleButton", gc.stopWin.transform, 0, 100, gc, "tapGoTitle");
        gc.returnBtn = Button("ReturnButton", gc.stopWin.transform, 0, -100, gc, "tapReturn");
        gc.titleBtn.SetActive(false);
        gc.returnBtn.SetActive(false);
        gc.end = Picture("End", ui, 0, 0, false).gameObject;
    }

    static void Result()
    {
        MainCamera();
        Transform ui = Canvas();
        GameObject go = Obj("ResultController");
        ResultController result = go.AddComponent<ResultController>();
        HttpRequestManager http = go.AddComponent<HttpRequestManager>();
        result.nowScoreTxt = Label("NowScore", ui, 0, 400);
        Button("RetryButton", ui, 0, -100, result, "OnRetryButtonClicked");
        Button("RankButton", ui, 0, -300, result, "OnRankButtonClicked");
        Button("SNSButton", ui, 300, -500, result, "OnSNSButtonClicked");
        GameObject other = Button("OtherAppButton", ui, -300, -500, result, "OnOtherAppButtonClicked");
        result.newReleaseImg = Picture("NewRelease", other.transform, 60, 60, false);
        result.outPosition = new Vector3(0, -2000);
        result.reviewPanel = Picture("ReviewPanel", ui, 0, -2000).gameObject;
        Button("ReviewOK", result.reviewPanel.transform, -200, -100, result, "reviewOKClicked");
        Button("ReviewNG", result.reviewPanel.transform, 200, -100, result, "reviewNGClicked");
        Banner(ui, http, result);
    }

    static void Rank()
    {
        MainCamera();
        Transform ui = Canvas();
        GameObject go = Obj("RankListManager");
        RankListManager rank = go.AddComponent<RankListManager>();
        NameInputManager names = go.AddComponent<NameInputManager>();

        rank.loadingJP = Picture("Loading", ui, 0, 0, false).gameObject;
        rank.loadingEn = Picture("LoadingEn", ui, 0, 0, false).gameObject;
        GameObject setT = Ui("RankSetT", ui, 0, 650);
        rank.rankSetT = setT;
        rank.uNameTxtT = Label("NameT", setT.transform, -300, 0);
        rank.rankTxtT = Label("RankT", setT.transform, 0, 0);
        rank.scoreTxtT = Label("ScoreT", setT.transform, 200, 0);
        rank.allRankTxtT = Label("AllRankT", setT.transform, 400, 0);
        GameObject setW = Ui("RankSetW", ui, 0, 550);
        rank.rankSetW = setW;
        rank.uNameTxtW = Label("NameW", setW.transform, -300, 0);
        rank.rankTxtW = Label("RankW", setW.transform, 0, 0);
        rank.scoreTxtW = Label("ScoreW", setW.transform, 200, 0);
        rank.allRankTxtW = Label("AllRankW", setW.transform, 400, 0);
        rank.weekDTTxt = Label("WeekDT", setW.transform, 0, 60);
        rank.scViewT = Ui("ScrollViewT", ui, -270, -100);
        rank.scViewT.AddComponent<ScrollRect>();
        rank.scrollViewT = Ui("ContentT", rank.scViewT.transform);
        rank.scViewW = Ui("ScrollViewW", ui, 270, -100);
        rank.scViewW.AddComponent<ScrollRect>();
        rank.scrollViewW = Ui("ContentW", rank.scViewW.transform);
        rank.noDataTxt = Label("NoData", ui, 0, 0, "ランキングを取得できませんでした");
        rank.noDataTxt.gameObject.SetActive(false);

        // The row templates stand outside the screen, as prefabs do.
        GameObject prefabs = Ui("Prefabs", ui, 0, 0, false);
        GameObject Row(string name)
        {
            GameObject row = Ui(name, prefabs.transform);
            Label("RankTxt", row.transform, -200, 0);
            Label("NameTxt", row.transform, 0, 0);
            Label("ScoreTxt", row.transform, 200, 0);
            for (int i = 1; i <= 4; i++)
            {
                Picture("rank" + i, row.transform, -200, 0);
            }
            return row;
        }
        rank.row1 = Row("Row1");
        rank.row2 = Row("Row2");

        Button("WeekButton", ui, 270, 450, rank, "tapWeekBtn");
        Button("AllButton", ui, -270, 450, rank, "tapAllRankBtn");
        Button("CloseButton", ui, 0, -860, rank, "tapCloseBtn");
        Button("NameButton", ui, -400, 860, names, "SlideInFirst");

        names.outPosition = new Vector3(0, -2000);
        names.duration = 0.3f;
        names.headNameTxt = rank.uNameTxtT;
        names.namePanel = Picture("NamePanel", ui, 0, -2000).gameObject;
        Ui("NameInput", names.namePanel.transform, 0, 100).AddComponent<InputField>();
        names.nameIpt = Label("NameInputText", names.namePanel.transform.Find("NameInput"), 0, 0);
        Button("AddButton", names.namePanel.transform, -200, -100, names, "tapAddBtn");
        Button("BackButton", names.namePanel.transform, 200, -100, names, "tapBackBtn");
        names.successPanel = Picture("SuccessPanel", ui, 0, -2000).gameObject;
        names.failedPanel = Picture("FailedPanel", ui, 0, -2000).gameObject;
    }

    static void RankChk()
    {
        MainCamera();
        Transform ui = Canvas();
        RankChk chk = Obj("RankChk").AddComponent<RankChk>();
        chk.outPosition = new Vector3(0, -2000);
        chk.duration = 0.3f;
        Button("PolicyButton", ui, 0, 300, chk, "tapPP");
        chk.chkTgl = Picture("PolicyToggle", ui, -300, 150).gameObject.AddComponent<Toggle>();
        chk.nameText = Ui("NameInput", ui, 0, 0).AddComponent<InputField>();
        Button("AddButton", ui, 0, -200, chk, "tapAddBtn");
        Button("BackButton", ui, 0, -400, chk, "tapBackBtn");
        chk.successPanel = Picture("SuccessPanel", ui, 0, -2000).gameObject;
        chk.failedPanel = Picture("FailedPanel", ui, 0, -2000).gameObject;
    }
}
