/*
 * Drives the game through the Play harness to check the game-over sign-in dialog, the login panel,
 * the score ranking screen and a few helpers. Most tests start from Record. It runs a first launch
 * through a match, a save and game over, and can first write an encrypted local score file with
 * SaveLocal. Each test then clicks, presses or waits, and checks what Engine.Drawn recorded, what
 * was printed and the state of the shared ManagerHelper services. Local and SaveLocal both go
 * through ManagerHelper.Cryptography, so the score file is only compared after decryption. Ranking
 * and Rows read shared state rather than a given Play, so they reflect whatever ran last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Velvetra.Device.Engine;
using Velvetra.Device.Engine.Services;
using Velvetra.Game.Engine.Unity.Plugin;
using Velvetra.Game.Engine.Unity.Plugin.BaseFreamework;
using Xunit;

public class ScreenTests
{
    // The game-over dialog's sign-in buttons for a new record (1280x800, scale 1).
    const string Facebook = "click 480 588", Email = "click 765 590";

    /// <summary>A first launch, one save and three goals: the game-over dialog for a new record, nobody signed in.</summary>
    static Play Record(string localScores = null)
    {
        var play = new Play();
        // The score file is written before the match, so the game-over flow already finds it; a
        // null argument skips the write.
        if (localScores != null) SaveLocal(play, localScores);
        return play.Match().Save().GameOver();
    }

    static void SaveLocal(Play play, string scores) =>
        File.WriteAllText(Path.Combine(play.Data, "Localscore.evritro"), ManagerHelper.Cryptography.EncryptString(scores));

    static string Local(Play play) =>
        ManagerHelper.Cryptography.DecryptString(File.ReadAllText(Path.Combine(play.Data, "Localscore.evritro")));

    static List<ScoreItem> Ranking()
    {
        List<ScoreItem> items = null;
        // The handler is attached before the request and items is returned right after the call.
        // This only works if the completed event fires inside RetrieveScoreAsync; otherwise the
        // method returns null.
        ManagerHelper.VelvetraScore.OnRetrieveScoreCompleted += (sender, e) => items = e.Items;
        ManagerHelper.VelvetraScore.RetrieveScoreAsync(new RetrieveScoreRequest());
        return items;
    }

    /// <summary>The drawn labels grouped by row (same y), texts joined in drawing order.</summary>
    static List<string> Rows() =>
        Engine.Drawn.Where(d => d.Kind == "Label").GroupBy(d => d.Rect.y).Select(g => string.Join(" ", g.Select(d => d.Text))).ToList();

    [Fact]
    public void ScoreSubmission_AppendedToLocalFile_AndSentToRanking()
    {
        // Waiting 2.2 s after the email click covers the 2 s link confirmation. The record of 1 is
        // then appended after the saved ,5; entry and submitted as the only ranking entry, under
        // the signed-in user's name.
        var play = Record(",5;").Run(Email, "wait 2.2");
        Assert.Equal(",5;,1;", Local(play));
        var best = Assert.Single(Ranking());
        Assert.Equal((1, ManagerHelper.VelvetraID.CurrentUser.UserName), (best.Score, best.Username));
    }

    [Fact]
    public void SignInPanel_FacebookAndEmail_DialogTurnsToCongratulations()
    {
        var facebook = Record();
        VelvetraLoginArgs raised = null;
        // The handler is attached after Record has opened the panel and before the click, so the
        // completed login is seen.
        facebook.Get<VelvetraLoginManager>("LoginManager(Clone)").OnLoginCompleted += a => raised = a;
        facebook.Run(Facebook, "wait 1");
        Assert.True(raised.UserLogged);
        Assert.True(facebook.Drew("Parabéns " + ManagerHelper.VelvetraID.CurrentUser.UserName + "!"));
        Assert.True(facebook.Drew("Seu recorde foi enviado para o ranking mundial!"));
        Assert.Equal(",1;", Local(facebook));  // sent once

        var email = Record().Run(Email);
        // With email sign-in no user exists yet: the login link is only printed as an opened URL,
        // and the panel shows its waiting text.
        Assert.True(email.Printed("[open url] http://www.velvetraid.example/login?token="));
        Assert.True(email.Drew("Aguardando autenticação"));
        Assert.Null(ManagerHelper.VelvetraID.CurrentUser);
        // Resetting raised and attaching to the second play's own panel keeps the Facebook run
        // from satisfying the asserts that follow.
        raised = null;
        email.Get<VelvetraLoginManager>("LoginManager(Clone)").OnLoginCompleted += a => raised = a;
        email.Run("wait 3.2");  // the link is confirmed at 2 s, then the panel slides out
        Assert.True(raised.UserLogged);
        Assert.Null(email.Find("LoginManager(Clone)"));
        Assert.False(email.Drew("Aguardando autenticação"));
        Assert.True(email.Drew("Parabéns " + ManagerHelper.VelvetraID.CurrentUser.UserName + "!"));
    }

    [Fact]
    public void LoginPanel_EmailPending_CloseIgnored_CancelRaisesNotLoggedAndRemovesPanel()
    {
        // Find keeps a reference to the panel object, so its destruction can be checked after
        // cancel.
        var play = Record().Run(Email);
        var panel = play.Find("LoginManager(Clone)");
        VelvetraLoginArgs raised = null;
        panel.GetComponent<VelvetraLoginManager>().OnLoginCompleted += a => raised = a;
        // While email authentication is pending, pressing close and waiting a second raises
        // nothing and leaves the waiting text drawn; only cancel_login ends the attempt.
        play.Press("login_close").Run("wait 1");
        Assert.Null(raised);
        Assert.True(play.Drew("Aguardando autenticação"));
        play.Press("cancel_login");
        Assert.False(raised.UserLogged);
        // Unity's overloaded == reports a destroyed object as null even though the panel reference
        // is still held.
        Assert.True(panel == null);
        Assert.False(play.Drew("Aguardando autenticação"));
        Assert.Null(ManagerHelper.VelvetraID.CurrentUser);
    }

    [Fact]
    public void LoginPanel_GoneAfterItsLogin_TheSharedManagersNoLongerCallIt()
    {
        var play = Record().Run(Facebook, "wait 1");
        int answers = 0;
        // The counter is attached only after the Facebook login has finished and its panel is
        // gone, so any call it sees comes from the later broker login.
        ManagerHelper.VelvetraID.OnAuthenticateEmailCompleted += (sender, e) => answers++;
        ManagerHelper.Hardware.LoginWithBroker(ManagerHelper.VelvetraID.Providers[0]);  // a later login elsewhere
        Assert.Equal(0, answers);
    }

    [Fact]
    public void EvritroAuthManager_EachPollAnswersOnce()
    {
        var play = new Play();
        // PoolingTime 0 removes any delay between polls. Each RequestAuth after a one-frame wait
        // must raise exactly one completion, so three loops expect three.
        var auth = new EvritroAuthManager { PoolingTime = 0 };
        int answers = 0;
        auth.OnEvritroAuthCompleted += success => answers++;
        for (int i = 0; i < 3; i++)
        {
            play.Run("wait 0.016");
            auth.RequestAuth();
        }
        Assert.Equal(3, answers);
    }

    [Fact]
    public void LoginPanel_ClosedWhileIdle_SlidesOutThenRaisesNotLogged()
    {
        // Waiting 2.1 s passes the splash, then the game scene is loaded and given a tenth of a
        // second to start.
        var play = new Play().Run("wait 2.1", "load GameScene", "wait 0.1");
        // Opened as a script opens it: an instance of the game's login panel prefab.
        var panel = (GameObject)UnityEngine.Object.Instantiate(play.Get<GameControl>("GameControl").LoginManager);
        VelvetraLoginArgs raised = null;
        panel.GetComponent<VelvetraLoginManager>().OnLoginCompleted += a => raised = a;
        play.Run("wait 1");
        // The container's y while open is the baseline. After close it has a smaller y, but no
        // event has fired yet; not-logged is raised only after the slide, and the panel is
        // destroyed.
        float open = Engine.Drawn.Single(d => d.Texture == "login_container").Rect.y;
        play.Press("login_close");
        Assert.Null(raised);
        Assert.True(Engine.Drawn.Single(d => d.Texture == "login_container").Rect.y < open);
        play.Run("wait 1");
        Assert.False(raised.UserLogged);
        Assert.True(panel == null);
    }

    [Fact]
    public void Ranking_GlobalAndLocalTabs_FilledTo10_CloseOrEscapeToMenu()
    {
        var play = new Play();
        // Two global scores go straight to the shared score manager and one local score is
        // written, all before Ranking loads. The global tab lists them highest first and pads with
        // numbered --- rows up to 10.
        ManagerHelper.VelvetraScore.SubmitScoreAsync(new SubmitScoreRequest { VelvetraID = "ana", Score = 30 });
        ManagerHelper.VelvetraScore.SubmitScoreAsync(new SubmitScoreRequest { VelvetraID = "bia", Score = 20 });
        SaveLocal(play, ",77;");
        play.Run("wait 2.1", "load Ranking");
        Assert.True(play.Printed("[audio] AudioController plays score_music"));
        Assert.Equal(new[] { "1. ana 30 pts.", "2. bia 20 pts.", "3 ---" }, Rows().Take(3));
        Assert.Equal(10, Rows().Count);

        play.Press("local");
        // Local rows have an empty name between rank and score, which gives the double space.
        Assert.Equal(new[] { "1.  77 pts.", "2 ---" }, Rows().Take(2));
        Assert.Equal(10, Rows().Count);
        play.Press("global");
        Assert.Equal("1. ana 30 pts.", Rows()[0]);

        // Escape and the score_close button each return to the menu, so the scene is reloaded
        // between the two checks.
        play.Run("key Escape");
        Assert.Equal("MenuScene", Engine.SceneName);
        play.Run("load Ranking").Press("score_close");
        Assert.Equal("MenuScene", Engine.SceneName);
    }

    [Fact]
    public void EvritroScore_LocalFile_HighestFirst_PlaceholdersOnlyUpTo10()
    {
        var play = new Play().Run("wait 2.1");
        SaveLocal(play, ",5;,12;,7;");
        play.Run("load Ranking").Press("local");
        // Scores 5, 12 and 7 sort to 12, 7, 5 for ranks 1 to 3, and Range(4, 7) yields
        // placeholders 4 through 10, ten rows in all.
        var expected = new[] { "1.  12 pts.", "2.  7 pts.", "3.  5 pts." }.Concat(Enumerable.Range(4, 7).Select(i => i + " ---"));
        Assert.Equal(expected, Rows());

        // Twelve entries, ,1; through ,12;, produce twelve rows and no placeholder, so 10 is a
        // minimum row count, not a cap.
        SaveLocal(play, string.Concat(Enumerable.Range(1, 12).Select(i => "," + i + ";")));
        play.Run("load Ranking").Press("local");
        Assert.Equal(12, Rows().Count);
        Assert.DoesNotContain(Rows(), row => row.Contains("---"));
    }

    [Fact]
    public void Label_ConvertHexToDec_PairsGoToRedGreenBlueInOrder()
    {
        // The pairs FF, 80 and 00 go to red, green and blue in turn: 255/255 = 1, 128/255 and 0,
        // with alpha 1.
        Color c = Label.ConvertHexToDec("#FF8000");
        Assert.Equal((1f, 128 / 255f, 0f, 1f), (c.r, c.g, c.b, c.a));
    }

    [Fact]
    public void SimpleSprite_HttpOrWwwDownloaded_OtherPathsLoadImagesFromResources()
    {
        var play = new Play();
        // Paths starting with http or www go to the downloader, which fails with no network and
        // leaves CurrentTexture null. Other paths load from Resources: confirm comes back at
        // 150x50, and a missing path leaves Width 0 and logs an error.
        var web = new SimpleSprite("http://cdn.example/a.png");
        new SimpleSprite("www.example/b.png");
        var local = new SimpleSprite("MessageBox/confirm");
        play.Run("wait 0.1");
        Assert.True(play.Printed("Problem when download http://cdn.example/a.png: no network"));
        Assert.True(play.Printed("Problem when download www.example/b.png"));
        Assert.Null(web.CurrentTexture);
        Assert.Equal(("confirm", 150, 50), (local.CurrentTexture.name, local.Width, local.Height));
        Assert.Equal(0, new SimpleSprite("missing").Width);
        Assert.True(play.Printed("Erro ao carregar Textura - Caminho: missing"));
    }
}
