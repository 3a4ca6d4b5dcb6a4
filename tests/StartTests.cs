/*
 * Checks the start-up path and the menu-side screens through the Play harness. Covered are the
 * splash and its timing, the launch counters and device guid kept in configuration.txt, the
 * constants check, and messages sent to the Velvetra object. Options, ad banners, prototype scenes
 * and some type declarations are checked as well. Scene starts a Play, optionally on an existing
 * data folder, waits past the splash and loads a scene by name. Reusing a folder models a
 * relaunch, because the new Play reads the files the earlier one wrote. Config parses
 * configuration.txt from that folder into a dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NativeDialogModes;
using UnityEngine;
using Velvetra.Device.Engine;
using Velvetra.Game.Engine.Unity.Plugin;
using Xunit;

public class StartTests
{
    /// <summary>A launch past the splash (or on a given data folder), then the named scene loaded as a user types it.</summary>
    static Play Scene(string name, string data = null)
    {
        // Waiting 2.1 s passes the splash, which switches to MenuScene between 1.9 and 2.1 s.
        return new Play(data).Run("wait 2.1", "load " + name);
    }

    /// <summary>configuration.txt in the data folder, key=value a line.</summary>
    static Dictionary<string, string> Config(Play play)
    {
        // Splitting with a limit of 2 keeps any later = inside the value; a duplicate key would
        // make ToDictionary throw.
        return File.ReadAllLines(Path.Combine(play.Data, "configuration.txt"))
            .Select(line => line.Split('=', 2)).ToDictionary(p => p[0], p => p[1]);
    }

    [Fact]
    public void Splash_DrawnCentred_ThenMenuSceneAfterSplashTime()
    {
        var play = new Play().Run("wait 1.9");
        Assert.Equal("Intro", Engine.SceneName);
        // Centred on 1280x800, an origin at (384, 272) means the drawn splash is 512x256: (1280 -
        // 512) / 2 = 384 and (800 - 256) / 2 = 272.
        Assert.Contains(Engine.Drawn, d => d.Texture == "splash" && d.Rect.x == 384 && d.Rect.y == 272);
        play.Run("wait 0.2");
        Assert.Equal("MenuScene", Engine.SceneName);
    }

    [Fact]
    public void StartUp_LaunchCountedAndSaved_GuidKept_UsageReported()
    {
        var first = new Play();
        var one = Config(first);
        // A second Play on the first one's data folder is a relaunch: both counters reach 2, and
        // the guid read back is the one made on the first launch.
        var second = new Play(first.Data);
        var two = Config(second);
        Assert.Equal(("1", "1"), (one["USES"], one["TOTALUSES"]));
        Assert.Equal(("2", "2"), (two["USES"], two["TOTALUSES"]));
        Assert.True(Guid.TryParse(one["DEVICEGUID"], out _));
        Assert.Equal(one["DEVICEGUID"], two["DEVICEGUID"]);
        Assert.True(second.Printed("[usage] product YOUR-PRODUCT-KEY version 1.0.0.0"));
    }

    [Fact]
    public void CheckUse_UsesWrapsToZeroOnFifthLaunch_TotalUsesKeepsGrowing()
    {
        var play = new Play();
        // Six launches in all: USES runs 1 to 4 and then reads 0 on the fifth launch, while
        // TOTALUSES counts every launch.
        var counts = new List<string> { Config(play)["USES"] + "/" + Config(play)["TOTALUSES"] };
        for (int i = 0; i < 5; i++)
        {
            play = new Play(play.Data);
            counts.Add(Config(play)["USES"] + "/" + Config(play)["TOTALUSES"]);
        }
        Assert.Equal(new[] { "1/1", "2/2", "3/3", "4/4", "0/5", "1/6" }, counts);
    }

    [Fact]
    public void CheckConstants_NamesEveryMissingConstantInOneMessage()
    {
        var evritro = new Play().Get<EvritroMonoBehaviour>("Velvetra");
        // All four constants are blanked on a running instance. The single exception must name
        // each of them, so the check gathers every failure before throwing. SetConstants restores
        // values, after which CheckConstants returns without throwing.
        EvritroConstants.ProductKey = "";
        EvritroConstants.ClientVersion = null;
        EvritroConstants.DeviceTypeCode = 0;
        EvritroConstants.VelvetraServicesVersion = 0;
        var e = Assert.Throws<Exception>(() => evritro.CheckConstants());
        foreach (var name in new[] { "ProductKey", "ClientVersion", "DeviceTypeCode", "VelvetraServicesVersion" })
            Assert.Contains(name + " is a required constant", e.Message);
        evritro.SetConstants();
        evritro.CheckConstants();
    }

    [Fact]
    public void PageHandOff_InitializeSignsInAndMovesOn_GeolocationSetsPosition()
    {
        // The message arrives at 0.5 s, before the splash would end, and still moves to MenuScene.
        // Its semicolon-separated parts become the hardware ID, the user's key and the auth token,
        // and key and token are saved encrypted in auth.txt as key,token.
        var play = new Play().Run("wait 0.5", "send Velvetra Initialize device-7;key-7;token-7");
        Assert.Equal("MenuScene", Engine.SceneName);
        Assert.Equal("device-7", ManagerHelper.Hardware.ID);
        var user = ManagerHelper.VelvetraID.CurrentUser;
        Assert.Equal(("key-7", "token-7"), (user.VelvetraIDKey, user.AuthToken));
        string auth = File.ReadAllText(Path.Combine(play.Data, "auth.txt"));
        Assert.Equal("key-7,token-7", ManagerHelper.Cryptography.DecryptString(auth));

        // A Geolocation message carrying latitude;longitude sets the position. The second, with no
        // argument, must add no Error line, and the position read afterwards is still the first
        // one's.
        play.Run("send Velvetra Geolocation 12.5;-3.25", "send Velvetra Geolocation");
        var at = ManagerHelper.Geolocation.Position;
        Assert.Equal((12.5, -3.25), (at.Latitude, at.Longitude));
        Assert.DoesNotContain(play.Log, line => line.StartsWith("Error"));
    }

    // The options buttons (1280x800, scale 1): SOM, CONTATO, SITE, VOLTAR, 114 px apart.
    const string Som = "click 640 364", Contato = "click 640 478", Site = "click 640 592", Voltar = "click 640 706";

    [Fact]
    public void Options_SoundKeptInPrefs_LinksOpened_BackToMenu()
    {
        // One click on SOM stores OFF in PlayerPrefs. A relaunch on the same data folder reads it
        // back, draws OFF and mutes the Options audio source.
        var first = Scene("Options").Run(Som);
        Assert.Equal("OFF", PlayerPrefs.GetString("Sound"));
        var play = Scene("Options", first.Data);
        Assert.True(play.Drew("SOM:   OFF"));
        Assert.True(play.Get<AudioSource>("Options").mute);
        play.Run(Contato, Site);
        Assert.Contains("[open url] http://www.gamestudio.example/site/contact", play.Log);
        Assert.Contains("[open url] http://www.gamestudio.example/", play.Log);
        play.Run(Voltar);
        Assert.Equal("MenuScene", Engine.SceneName);
    }

    [Fact]
    public void OptionsMenu_NoSavedKey_SavesOnAtStart_FirstClickTurnsOff()
    {
        // With no saved Sound key, the options screen stores ON at start, so the first click flips
        // it to OFF.
        var play = Scene("Options");
        Assert.Equal("ON", PlayerPrefs.GetString("Sound"));
        Assert.True(play.Drew("SOM:   ON"));
        play.Run(Som);
        Assert.Equal("OFF", PlayerPrefs.GetString("Sound"));
        Assert.True(play.Drew("SOM:   OFF"));
    }

    [Fact]
    public void AdBanners_ThreeAdsFillFourSlots_ShowEveryAdDelay()
    {
        // At 0.9 s after the scene loads, all four slots hold 768x128 sprites. The banner state is
        // then read after each wait, tracing one show, hide, show cycle.
        var play = Scene("GameScene").Run("wait 0.9");
        foreach (var slot in new[] { "Slot1", "Slot2", "Slot3", "Slot4" })
            Assert.Equal((768f, 128f), (play.Get<SpriteRenderer>(slot).sprite.rect.width, play.Get<SpriteRenderer>(slot).sprite.rect.height));
        var banner = play.Get<Animator>("ADBanner");
        var states = new List<string> { banner.State };
        foreach (var wait in new[] { "wait 0.2", "wait 4.7", "wait 0.3" })
        {
            play.Run(wait);
            states.Add(banner.State);
        }
        Assert.Equal(new[] { "Hidden", "Show", "Hidden", "Show" }, states); // at 0.9, 1.1, 5.8 and 6.1 s
    }

    [Fact]
    public void Prototypes_BallToClick_Jumps_MessageBox()
    {
        // A click at (1040, 200) spawns a ball and makes Pulo jump left with force (-200, 400).
        var play = Scene("Prototypes").Run("click 1040 200");
        Assert.InRange(play.Find("ProtoBall(Clone)").transform.position.y, -3f, -2.5f); // leaves from below the background
        Assert.Equal("JumpLeft", play.Get<Animator>("Pulo").State);
        Assert.Equal("(-200.0, 400.0, 0.0)", play.Get<Rigidbody>("Pulo").force.ToString());
        play.Run("wait 2");  // 7.4 units from its start at 3 units/s
        Assert.NotEqual("(5.0, 2.5, 0.0)", play.Find("ProtoBall(Clone)").transform.position.ToString());
        play.Run("wait 0.5");
        Assert.Equal("(5.0, 2.5, 0.0)", play.Find("ProtoBall(Clone)").transform.position.ToString());
        // The click with the extra argument 1 gives JumpRight and a purely upward force of 800.
        play.Run("click 1040 200 1");
        Assert.Equal("JumpRight", play.Get<Animator>("Pulo").State);
        Assert.Equal("(0.0, 800.0, 0.0)", play.Get<Rigidbody>("Pulo").force.ToString());
        play.Find("Pulo").transform.position = new Vector3(4, 3, 0);  // in the air: no jump
        play.Run("click 1040 200");
        // The force is unchanged from the previous jump, which shows the click while airborne was
        // ignored.
        Assert.Equal("(0.0, 800.0, 0.0)", play.Get<Rigidbody>("Pulo").force.ToString());

        play.Run("key Space");
        Assert.Equal("Jump", play.Get<Animator>("Jumper").State);
        Assert.Equal("(0.0, 700.0, 0.0)", play.Get<Rigidbody>("Jumper").force.ToString());

        // The Genie jump is triggered by setting its public fields. After a 0.1 s wait, TopRight
        // gives the PulaDireitoTop state and a force of (300, 300).
        var genie = play.Get<Player>("Genie");
        genie.jumpType = "TopRight";
        genie.canJump = true;
        play.Run("wait 0.1");
        Assert.Equal("PulaDireitoTop", play.Get<Animator>("Genie").State);
        Assert.Equal("(300.0, 300.0, 0.0)", play.Get<Rigidbody>("Genie").force.ToString());

        // The message box draws a 400x250 background and then the confirm and cancel buttons in
        // that order, with its sprite at (0, 1, 0).
        Assert.Contains(Engine.Drawn, d => d.Kind == "Texture" && d.Texture == "background" && d.Rect.width == 400 && d.Rect.height == 250);
        Assert.Equal(new[] { "confirm", "cancel" }, Engine.Drawn.Where(d => d.Kind == "Button").Select(d => d.Texture));
        Assert.Equal("(0.0, 1.0, 0.0)", play.Find("MessageBoxSprite").transform.position.ToString());
    }

    [Fact]
    public void TypeDeclarations_SwipeUnionsAndDialogModes()
    {
        // Horizontal, Vertical and All are unions of the single directions, and the two dialog
        // modes have the values 0 and 1.
        Assert.Equal(TKSwipeDirection.Left | TKSwipeDirection.Right, TKSwipeDirection.Horizontal);
        Assert.Equal(TKSwipeDirection.Up | TKSwipeDirection.Down, TKSwipeDirection.Vertical);
        Assert.Equal(TKSwipeDirection.Horizontal | TKSwipeDirection.Vertical, TKSwipeDirection.All);
        Assert.Equal(new[] { 0, 1 }, new[] { (int)eModes.WEBVIEW_DIALOG_MODE, (int)eModes.FAST_APP_SWITCH_SHARE_DIALOG });
    }
}
