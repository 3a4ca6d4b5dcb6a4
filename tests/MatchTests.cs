/*
 * Plays the goalkeeper game end to end through Play, which starts the host in a fresh data folder
 * and feeds it the host's own commands (wait, load, hit, click, swipe, key, screen). Most tests
 * first call Play.Match, which gets through the splash, the tutorial on a first run and the
 * countdown, up to the first shot. The tests then check what the player would see: scene objects,
 * animator states, GUI items drawn last frame, the printed log and the PlayerPrefs file. Engine's
 * members are used through the type itself, so they are shared by every Play, and tests are run
 * one at a time. A second launch passes the first Play's Data folder so that it sees the saved
 * preferences.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Velvetra.Game.Engine.Unity.Plugin;
using Velvetra.Game.SuperPenaty.Unity.Assets.Scripts.Player;
using Xunit;

public class MatchTests
{
    [Fact]
    public void Shots_SaveCountsOnScoreboard()
    {
        // The first ball meets the keeper, which is a save, so the last of the three digit
        // renderers shows sprite 1.
        var play = new Play().Match().Run("hit Ball(Clone) Keeper");
        Assert.Equal("1", play.Get<UnityEngine.SpriteRenderer>("Dozen").sprite.name);
    }

    // ---- the match as it is played ----

    [Fact]
    public void MatchStart_CameraDownTutorialCountdownCrowdMusic()
    {
        // The 2.1 s wait gets past the splash before the game scene is loaded; right after
        // loading, the camera plays CameraDown and the match music loops.
        var play = new Play().Run("wait 2.1", "load GameScene");
        Assert.Equal("CameraDown", play.Get<Animator>("Main Camera").State);
        Assert.True(play.Printed("[audio] AudioController plays game_running (loop)"));
        // The tutorial ball is still hidden 1.8 s after loading and shown by 2.1 s, so it appears
        // between those two times.
        play.Run("wait 1.8");
        Assert.False(play.Find("TutorialBall").activeSelf);
        play.Run("wait 0.3");
        Assert.True(play.Find("TutorialBall").activeSelf);
        Assert.True(play.Find("TutorialCursor").activeSelf);

        // Saving the tutorial ball stores TutorialCompleted and starts the countdown, which is
        // still showing after 2.8 s and gone by 3.1 s.
        play.Run("hit Keeper TutorialBall");
        Assert.Equal("True", Pref(play, "TutorialCompleted"));
        Assert.True(play.Find("CountDown").activeSelf);
        play.Run("wait 2.8");
        Assert.True(play.Find("CountDown").activeSelf);
        play.Run("wait 0.3");
        Assert.False(play.Find("CountDown").activeSelf);
        for (int i = 1; i <= 4; i++) Assert.Equal("AnimacaoVelvetra", play.Get<Animator>("Plaque" + i).State);
    }

    [Fact]
    public void Shots_GoalsFillSlotsWithAnimationAndThirdEndsMatch()
    {
        // The first ball's goal fills the first slot on both the goal row and the Placar board and
        // leaves the second slot empty.
        var play = new Play().Match().Run("hit Ball(Clone) Net");
        Assert.Equal("PlacarAnimation", play.Get<Animator>("Placar").State);
        Assert.Equal("goal_ball", Slot(play, "Goal1"));
        Assert.Equal("goal_ball", Slot(play, "PlacarGoal1"));
        Assert.Null(Slot(play, "Goal2"));

        // Play.Shot always takes the newest thrown object, so the 3 s wait lets the next ball
        // appear first; the third goal plus 4 s reaches the game-over screen.
        play.Run("wait 3");
        play.Shot("Net", 3);
        Assert.NotNull(Slot(play, "Goal2"));
        Assert.Null(Slot(play, "Goal3"));
        play.Shot("Net", 4);
        Assert.NotNull(Slot(play, "Goal3"));
        Assert.True(play.Drew("Total de Defesas"));
        Assert.True(play.Printed("[audio] AudioController plays game_over (loop)"));
    }

    [Fact]
    public void Shots_ChickenGoalShowsChickenSprite()
    {
        // With a 0.1 s delay, no shrink and a 0.1 s minimum, shots come every 0.1 s, so up to 200
        // waits (20 s of play) are given for a chicken to be thrown.
        var play = Fast(new Play(), 0.1f, 0f, 0.1f);
        for (int i = 0; i < 200 && play.Find("Chicken(Clone)") == null; i++) play.Run("wait 0.1");
        play.Run("hit Chicken(Clone) Net");
        Assert.Equal("goal_chicken", Slot(play, "Goal1"));
        Assert.Equal("goal_chicken", Slot(play, "PlacarGoal1"));
    }

    [Fact]
    public void Shots_NearMissPlaysUhh()
    {
        var play = new Play().Match().Run("hit Ball(Clone) Uhh");
        Assert.True(play.Printed("[audio] Ball(Clone) plays uhh"));
    }

    [Fact]
    public void KeeperByMouse_ClickDivesCursorDrawnShadowFollows()
    {
        // A click at (1100, 300), to the right of the keeper, makes it dive right; the cursor
        // texture is drawn at the click point and the system cursor is hidden.
        var play = new Play().Match().Run("click 1100 300");
        Assert.Equal("JumpRight", play.Get<Animator>("Keeper").State);
        Assert.True(play.Get<Rigidbody>("Keeper").velocity.x > 0);
        Assert.True(play.Printed("[audio] Keeper plays jump"));
        Assert.Contains(Engine.Drawn, i => i.Texture == "Cursor" && i.Rect.x == 1100 && i.Rect.y == 300);
        Assert.False(Screen.showCursor);

        // Moving the keeper to x = -4 and letting one 0.1 s step pass checks that the shadow
        // follows to 3 decimals.
        play.Find("Keeper").transform.position = new Vector3(-4, -2.5f, 0);
        play.Run("wait 0.1");
        Assert.Equal(-4, play.Find("Shadow").transform.position.x, 3);
    }

    [Fact]
    public void KeeperByTouch_SwipeDives()
    {
        // With touch as the input, the tutorial shows but its mouse cursor does not.
        var play = TouchMatch(new Play()).Run("wait 2.1");
        Assert.True(play.Find("Tutorial").activeSelf);
        Assert.False(play.Find("TutorialCursor").activeSelf);
        // The swipe moves 300 px to the left, and the keeper's speed is expected to be 600 × 0.02
        // = 12.
        play.Run("hit Keeper TutorialBall", "wait 4.2", "swipe 640 500 340 500");
        Assert.Equal("JumpLeft", play.Get<Animator>("Keeper").State);
        Assert.True(play.Get<Rigidbody>("Keeper").velocity.x < 0);
        Assert.Equal(600 * 0.02f, play.Get<Rigidbody>("Keeper").velocity.magnitude, 3);
    }

    [Fact]
    public void Keeper_SwipeEndedWhereItCannotLaunchIsDropped()
    {
        var play = TouchMatch(new Play()).Run("wait 2.1", "hit Keeper TutorialBall", "wait 4.2");
        // The finger goes down, a goal is scored while it is down, and then it lifts at (340,
        // 300); that lift must not launch a dive, so the later rightward swipe is what sets
        // JumpRight.
        Engine.Touches.Add(new Touch { phase = TouchPhase.Began, position = new Vector2(640, 300) });
        play.Run("wait 0.016").Shot("Net", 0.016f);  // a goal while the finger is down
        Engine.Touches.Add(new Touch { phase = TouchPhase.Ended, position = new Vector2(340, 300) });
        play.Run("wait 3", "swipe 100 500 400 500");
        Assert.Equal("JumpRight", play.Get<Animator>("Keeper").State);
    }

    [Fact]
    public void Pause_ButtonPausesDespausarResumes()
    {
        var play = new Play().Match();
        // The paused time scale is 0.001, not 0; after resuming, one more ball is thrown within
        // 1.1 s.
        play.Press("pause_button");
        Assert.Equal(0.001f, Time.timeScale);
        Assert.True(play.Drew("DESPAUSAR"));
        play.Press("DESPAUSAR");
        Assert.Equal(1f, Time.timeScale);
        int thrown = Manager(play).LaunchedBall;
        play.Run("wait 1.1");
        Assert.Equal(thrown + 1, Manager(play).LaunchedBall);
    }

    [Fact]
    public void GameOver_NewRecordKeptAndAskedToBeSent_PlayAgain()
    {
        // One save, then three goals: the match ends with 1 save, which becomes BestScore and is
        // shown as a record to send.
        var play = new Play().Match().Run("hit Ball(Clone) Keeper", "wait 10");
        play.GameOver();
        Assert.Equal("1", Pref(play, "BestScore"));
        Assert.True(play.Drew("1"));
        Assert.True(play.Drew("Parabéns! Envie seu recorde para o ranking"));
        play.Press("JOGAR DE NOVO");
        // With no screen command, playing again loads GameSceneFull; at 1024×768 it loads
        // GameScene instead (see the last GameOver test).
        Assert.Equal("GameSceneFull", Engine.SceneName);
    }

    [Theory]
    [InlineData(1024, 768, 4f / 3f)]
    [InlineData(1280, 720, 16f / 10f)]
    public void ScreenAspect_CameraFitsScreen(int width, int height, float aspect)
    {
        // 1024×768 expects 4/3 ≈ 1.3333, while 1280×720 (16/9 ≈ 1.7778) expects 16/10 = 1.6, so
        // the camera aspect is not always the screen's own ratio.
        var play = new Play().Run($"screen {width} {height}", "wait 2.1", "load GameScene");
        Assert.Equal(aspect, play.Get<Camera>("Main Camera").aspect, 4);
    }

    // ---- the rules under it ----

    [Fact]
    public void Shots_ChickenChanceGrowsPerBallAndResetsAfterChicken()
    {
        // Shots come every 0.1 s; each new ball or chicken is recorded once, by its first letter B
        // or C, until 300 shots or 3600 frames of 0.016 s (57.6 s).
        var play = Fast(new Play(), 0.1f, 0f, 0.1f);
        var seen = new HashSet<GameObject>();
        var kinds = new List<char>();
        for (int frame = 0; frame < 3600 && kinds.Count < 300; frame++)
        {
            play.Run("wait 0.016");
            kinds.AddRange(Engine.Objects.Where(o => (o.name == "Ball(Clone)" || o.name == "Chicken(Clone)") && seen.Add(o)).Select(o => o.name[0]));
        }
        string shots = new string(kinds.ToArray());
        // The first shot is a ball, chickens do occur, two never come in a row, and balls never
        // run past 100 in a row.
        Assert.Equal(300, shots.Length);
        Assert.Equal('B', shots[0]);
        Assert.Contains("C", shots);
        Assert.DoesNotContain("CC", shots);
        Assert.DoesNotContain(new string('B', 101), shots);
    }

    [Fact]
    public void Shots_DelayShrinksByGrowTimeDownToMinValue()
    {
        var play = Fast(new Play(), 1f, 0.25f, 0.5f, "wait 4.1");
        Assert.Equal(1, Manager(play).LaunchedBall);
        play.Run("wait 3");  // next shots after 0.75, 1.25, 1.75, 2.25, 2.75 s
        // The delay starts at 1 s and shrinks by 0.25 s per shot down to 0.5 s: the first gap is 1
        // − 0.25 = 0.75 s and the later gaps stay at 0.5 s, so five more throws fit into 3 s, six
        // in all.
        Assert.Equal(6, Manager(play).LaunchedBall);
    }

    [Fact]
    public void Shots_AfterAGoalOnlyTheNewChainShoots()
    {
        var play = new Play().Match().Goal();
        // The count is taken after Goal, whose 3 s wait already covers the throw that follows the
        // goal.
        int thrown = Manager(play).LaunchedBall;
        play.Run("wait 8");  // the shot due before the goal is not thrown as well
        Assert.Equal(thrown, Manager(play).LaunchedBall);
    }

    [Fact]
    public void Start_TutorialSkippedOnceCompleted()
    {
        // The second launch reuses the first one's data folder, so the saved TutorialCompleted
        // sends it straight to the countdown.
        var first = new Play().Match();
        var second = new Play(first.Data).Run("wait 2.1", "load GameScene", "wait 2.1");
        Assert.False(second.Find("TutorialBall").activeSelf);
        Assert.False(second.Find("TutorialCursor").activeSelf);
        Assert.True(second.Find("CountDown").activeSelf);
    }

    [Fact]
    public void Combo_SavesCountAndGoalResets()
    {
        var play = new Play().Match();
        play.Shot("Keeper", 10);
        play.Shot("Keeper", 0.1f);
        Assert.Equal(2, Manager(play)._comboCount);
        Assert.Equal(3, Manager(play)._defenses);
        // The save before waited only 0.1 s, so this wait lets a new ball be thrown before the
        // goal.
        play.Run("wait 10");
        play.Shot("Net", 0.1f);
        Assert.Equal(0, Manager(play)._comboCount);
        Assert.Equal(1, Manager(play)._defenses);
    }

    [Fact]
    public void ScoreBoard_ShowsThreeDigits()
    {
        // Twelve saves a second apart: the digits read 0, 1, 2 from Thousand to Dozen, so Dozen
        // holds units and Hundred tens.
        var play = Fast(new Play(), 1f, 0f, 0.1f);
        for (int i = 0; i < 12; i++) play.Shot("Keeper", 1);
        Assert.Equal(new[] { "0", "1", "2" }, new[] { "Thousand", "Hundred", "Dozen" }.Select(n => Slot(play, n)));
    }

    [Theory]
    [InlineData(848, 400, "JumpRight")]  // 2.6 units right of the keeper
    [InlineData(432, 400, "JumpLeft")]   // 2.6 units left
    [InlineData(832, 400, "Jump")]       // 2.4 units right, above
    [InlineData(448, 700, "Down")]       // 2.4 units left, below
    public void Keeper_DiveSidewaysOnlyBeyondSensitivity(int x, int y, string dive)
    {
        // Clicks 2.6 units to either side dive sideways and clicks 2.4 units off do not, so the
        // sideways threshold lies between those two distances; inside it, a click above gives Jump
        // and one below gives Down.
        var play = new Play().Match().Run($"click {x} {y}");
        Assert.Equal(dive, play.Get<Animator>("Keeper").State);
    }

    [Fact]
    public void Keeper_DiveSpeedIsTheSameAtAnyFrameRate()
    {
        var play = new Play().Match().Run("click 1100 300");
        float x = play.Get<Rigidbody>("Keeper").velocity.x;
        play.Run("wait 1");
        // Mouse button 0 is pressed again and one 1/20 s frame is run; the dive's horizontal speed
        // must equal the first dive's, which was made at normal frame time.
        Engine.Press(0);
        Engine.Frame(1 / 20f);  // a slow frame
        Assert.Equal("JumpRight", play.Get<Animator>("Keeper").State);
        Assert.Equal(x, play.Get<Rigidbody>("Keeper").velocity.x, 3);
    }

    [Fact]
    public void Keeper_ClickOnPauseButtonDoesNotDive()
    {
        var play = new Play().Run("screen 1920 1200").Match();  // the GUI scaled by 1.5
        // Press clicks the middle of the button's drawn rectangle, so at this scale the keeper
        // must ignore a click that lands on the pause button.
        play.Press("pause_button");
        Assert.Equal("Idle", play.Get<Animator>("Keeper").State);
        Assert.False(play.Printed("[audio] Keeper plays jump"));
    }

    [Fact]
    public void Keeper_RunsBackToCentreAfterADive()
    {
        var play = new Play().Match();
        play.Find("Keeper").transform.position = new Vector3(-3, -2.5f, 0);  // where a dive to the right left it
        play.Run("wait 0.1");
        Assert.Equal("RunRight", play.Get<Animator>("Keeper").State);
        Assert.True(play.Printed("[audio] Keeper plays running"));
        play.Run("wait 2");
        Assert.Equal(-7.7f, play.Find("Keeper").transform.position.x, 1);
        Assert.Equal(-7.7f, play.Find("Shadow").transform.position.x, 1);
    }

    [Fact]
    public void Pause_EscapePausesAndEscapeResumes()
    {
        var play = new Play().Match().Run("key Escape");
        Assert.Equal(0.001f, Time.timeScale);
        Assert.True(play.Drew("DESPAUSAR"));
        play.Run("key Escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(play.Drew("DESPAUSAR"));

        // Escape twice during the countdown leaves the game in its Start state, not running a
        // match.
        var countdown = new Play().Run("wait 2.1", "load GameScene", "wait 2.1", "hit Keeper TutorialBall", "key Escape", "key Escape");
        Assert.Equal(GameControl.GameState.Start, countdown.Get<GameControl>("GameControl").gameState);
    }

    [Fact]
    public void Pause_MenuGoesToMenuScene()
    {
        var play = new Play().Match().Run("key Escape");
        play.Press("MENU");
        Assert.Equal("MenuScene", Engine.SceneName);
        // Leaving through MENU while paused restores time scale 1.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Sound_SomMutesAndUnmutesEverySourceAndSaves()
    {
        var play = new Play().Match().Run("key Escape");
        // The labels carry three spaces after the colon, as drawn; after the press the looping
        // music source still exists, only muted.
        play.Press("SOM:   ON");
        Assert.Equal("OFF", Pref(play, "Sound"));
        Assert.All(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => Assert.True(s.mute, s.name));
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.name == "AudioController" && s.loop);
        play.Press("SOM:   OFF");
        Assert.Equal("ON", Pref(play, "Sound"));
        Assert.All(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => Assert.False(s.mute, s.name));
    }

    [Fact]
    public void Sound_NewMatchWithSoundOffStartsMuted()
    {
        var first = new Play().Match().Run("key Escape");
        first.Press("SOM:   ON");
        // A second launch on the same data folder reads Sound OFF, so every source starts muted
        // and each sound is logged as muted.
        var play = new Play(first.Data).Match();
        Assert.All(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => Assert.True(s.mute, s.name));
        Assert.True(play.Printed("[audio] AudioController plays kick (muted)"));
    }

    [Fact]
    public void GameOver_LaterMatchWithFewerSavesIsNoRecord()
    {
        var play = new Play().Match().Run("hit Ball(Clone) Keeper", "wait 10");
        play.GameOver();
        // The 6.2 s wait reaches the next match; its zero saves leave BestScore at 1, and no
        // congratulation is drawn.
        play.Press("JOGAR DE NOVO").Run("wait 6.2");
        play.GameOver();
        Assert.Equal("1", Pref(play, "BestScore"));
        Assert.True(play.Drew("0"));
        Assert.True(play.Drew("Total de Defesas"));
        Assert.DoesNotContain(Engine.Drawn, i => i.Text != null && i.Text.StartsWith("Parabéns"));
    }

    [Fact]
    public void GameOver_PromoVersionShowsNewRecordAndSendsAtOnce()
    {
        var play = new Play();
        // PromoVersion is set before the match, so at game over the record is called new and
        // submitted at once, which writes Localscore.evritro in the data folder.
        play.Get<EvritroMonoBehaviour>("Velvetra").PromoVersion = true;
        play.Match().Run("hit Ball(Clone) Keeper", "wait 10");
        play.GameOver();
        Assert.True(play.Drew("Parabéns! Esse é um novo recorde!"));
        Assert.True(play.Printed("Submit score"));
        Assert.True(File.Exists(Path.Combine(play.Data, "Localscore.evritro")));
    }

    [Fact]
    public void GameOver_PlayAgainOn4By3ReloadsGameScene()
    {
        var play = new Play().Run("screen 1024 768").Match();
        play.GameOver();
        play.Press("JOGAR DE NOVO");
        Assert.Equal("GameScene", Engine.SceneName);
    }

    // ---- helpers ----

    /// <summary>A first match with the shot timing set as the scene's inspector would, up to the first shot.</summary>
    static Play Fast(Play play, float delay, float grow, float min, string then = "wait 4.2")
    {
        play.Run("wait 2.1", "load GameScene");
        var control = play.Get<GameControl>("GameControl");
        // The timing is set after the scene loads and before the tutorial is cleared, so the match
        // uses it from its first shot.
        control.DelayTime = delay;
        control.GrowTime = grow;
        control.MinValue = min;
        return play.Run("wait 2.1", "hit Keeper TutorialBall", then);
    }

    /// <summary>A first match where touch is the enabled input, as on a build that enables it.</summary>
    static Play TouchMatch(Play play)
    {
        play.Run("wait 2.1", "load GameScene");
        // Touch input replaces mouse input on the keeper before the tutorial starts.
        play.Get<PlayerTouch>("Keeper").enabled = true;
        play.Get<PlayerMouse>("Keeper").enabled = false;
        return play;
    }

    static GameManager Manager(Play play) => play.Get<GameManager>("GameManager");

    static string Slot(Play play, string name)
    {
        var renderer = play.Get<SpriteRenderer>(name);
        // A disabled renderer and a renderer with no sprite both read as null, so hidden slots and
        // blank slots look alike.
        return renderer.enabled && renderer.sprite != null ? renderer.sprite.name : null;
    }

    /// <summary>A value saved in the data folder's PlayerPrefs file.</summary>
    static string Pref(Play play, string key)
    {
        // Each line holds tab-separated fields: the key first, the value third. A missing key
        // gives null, and a key written twice makes SingleOrDefault throw.
        return File.ReadAllLines(Path.Combine(play.Data, "PlayerPrefs.txt"))
            .Select(l => l.Split('\t')).Where(p => p[0] == key).Select(p => p[2]).SingleOrDefault();
    }
}
