/*
 * Checks the fades between scenes and the sound object kept from the first scene.
 */
using UnityEngine;
using Xunit;

[Collection("engine")]
public class StartTests
{
    [Fact]
    public void FirstSceneFadesThenTitleKeepingTheSoundObject()
    {
        Play.Serve();
        Scenes.Register();
        Engine.Start("Load");
        Engine.Frame();
        Assert.True(FDManager.nowFadeFlg);
        GameObject sound = Play.Find("SoundManager");

        Play.Scene("Title");
        // The same SoundManager survives the scene change, and no second one is made.
        Assert.Same(sound, Play.Find("SoundManager"));
        Assert.Single(GameObject.FindGameObjectsWithTag("SoundManager"));
        AudioSource music = sound.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Equal("title", music.clip.name);
    }

    [Fact]
    public void TapsWaitForTheFadeAndNextSceneLoadsAfterItsFadeOut()
    {
        Play.Start(faded: false);
        Assert.True(FDManager.nowFadeFlg);
        // A click while Title is still fading in is ignored, so 0.6 seconds later the scene is
        // still Title.
        Play.Click("OnStartButtonClicked");
        Engine.Run(0.6f);
        Assert.Equal("Title", Engine.SceneName);

        // This click starts the fade-out. Game loads after more than 0.3 seconds and within 1.3.
        Play.Click("OnStartButtonClicked");
        Assert.True(FDManager.nowFadeFlg);
        Engine.Run(0.3f);
        Assert.Equal("Title", Engine.SceneName);
        Assert.True(Play.Until(() => Engine.SceneName == "Game", 1));
    }

    [Fact]
    public void SceneFadeRunsItsCallbackAfterTheFadeIn()
    {
        Play.Start();
        Play.Click("OnStartButtonClicked");
        Assert.True(Play.Until(() => Engine.SceneName == "Game", 2));
        Engine.Frame();
        Assert.True(FDManager.nowFadeFlg);
        // Setumei appears only once Game's fade-in has ended.
        Assert.False(Play.Shown("Setumei"));

        Assert.True(Play.Until(() => !FDManager.nowFadeFlg, 1));
        Assert.True(Play.Shown("Setumei"));
    }
}
