/*
 * Builds each playable scene in code. Register maps scene names to builder methods in
 * Engine.Scenes; Engine.Load calls the builder while building is set, then wakes its scripts. Each
 * builder creates GameObjects through the small helpers at the end, then fills the game scripts'
 * public fields with other objects, animators and blank named assets. Textures, sprites and clips
 * carry only a name and a size, so Look and the GUI log show which art a script chose. Prefabs
 * come from Engine.Prefab, so they stay out of the scene until something instantiates them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Velvetra.Game.Engine.Unity.Plugin;
using Velvetra.Game.SuperPenaty.Unity.Assets.Scripts;
using Velvetra.Game.SuperPenaty.Unity.Assets.Scripts.Player;

public static class Scenes
{
    public static void Register()
    {
        Engine.Scenes["Intro"] = Intro;
        // The menu scene is only a camera.
        Engine.Scenes["MenuScene"] = () => MainCamera(0, 0);
        Engine.Scenes["GameScene"] = Match;
        // Both match scene names share one builder.
        Engine.Scenes["GameSceneFull"] = Match;
        Engine.Scenes["Options"] = Options;
        Engine.Scenes["Ranking"] = Ranking;
        Engine.Scenes["Prototypes"] = Prototypes;
    }

    static void Intro()
    {
        // The intro scripts sit on the camera object itself, which is named "Velvetra" here
        // instead of "Main Camera".
        var velvetra = MainCamera(0, 0, "Velvetra").gameObject;
        var evritro = velvetra.AddComponent<EvritroMonoBehaviour>();
        evritro.PromoVersion = false;
        var intro = velvetra.AddComponent<VelvetraIntroScene>();
        intro.Splash = Tex("splash", 512, 256);
        intro.SplashTime = 2;
        intro.NextSceneName = "MenuScene";
    }

    static void Match()
    {
        var camera = MainCamera(-7.7f, 0);
        // Each tuple is (trigger, state, tag, length in seconds). For example, "Down" plays
        // CameraDown for 2 s with the tag AnimationDown.
        var cameraAnimator = Anim(camera.gameObject, "Idle", ("Down", "CameraDown", "AnimationDown", 2f), ("Up", "CameraUp", "AnimationUp", 1f));
        camera.gameObject.AddComponent<SwitchScreenResolution>();

        var keeper = Obj("Keeper", -7.7f, -2.5f);
        keeper.tag = "Player";
        var startPos = Obj("StartPos", -7.7f, -2.5f);
        var groundCheck = Obj("GroundCheck", -7.7f, -3.4f, keeper);
        var playerCenter = Obj("PlayerCenter", -7.7f, -2.5f, keeper);
        var keeperAnimator = Anim(keeper, "Idle", ("Idle", "Idle", "", 0f), ("CorrectLeft", "RunLeft", "", .5f), ("CorrectRight", "RunRight", "", .5f));
        // These four states share their trigger's name and last 0.8 s each.
        Same(keeperAnimator, .8f, "Down", "Jump", "JumpLeft", "JumpRight");
        keeper.AddComponent<Rigidbody>();
        Box(keeper, 1.5f, 2.5f);
        keeper.AddComponent<AudioSource>();
        Show(keeper, "keeper", 150, 250);
        // The mouse and touch controllers sit on the same keeper and get identical settings.
        foreach (PlayerBase player in new PlayerBase[] { keeper.AddComponent<PlayerMouse>(), keeper.AddComponent<PlayerTouch>() })
        {
            player.speed = 600;
            player.startPos = startPos.transform;
            player.groundCheck = groundCheck.transform;
            player.playerCenter = playerCenter.transform;
            // The bit for layer 8 (mask value 256) matches the ground layer set below.
            player.whatIsGround = 1 << 8;
            player.soundJump = Clip("jump");
            player.soundRunning = Clip("running");
        }

        var ground = Obj("Ground", -7.7f, -4);
        ground.layer = 8;
        Box(ground, 40, 1);
        var shadow = Obj("Shadow", -7.7f, -3.655028f);
        Show(shadow, "shadow", 150, 40);
        shadow.AddComponent<ShadowMovement>().playerTransform = keeper.transform;
        var net = Obj("Net", -7.7f, -1.5f, null, 1);
        // The trigger flag makes Engine.Contact send OnTriggerEnter, and ThrownObject counts a
        // goal when the other collider carries Rede.
        Box(net, 8, 3).isTrigger = true;
        net.AddComponent<Rede>();
        var uhh = Obj("Uhh", -7.7f, 0.5f, null, 1);
        Box(uhh, 10, 1).isTrigger = true;

        var crowd = Obj("Crowd", -7.7f, 3.5f);
        crowd.tag = "PlaquesControl";
        var plaques = new List<Animator>();
        for (int i = 1; i <= 4; i++)
        {
            // The four plaques sit at x -10.7, -7.7, -4.7 and -1.7, as children of the crowd.
            var plaque = Obj("Plaque" + i, -13.7f + 3 * i, 3.5f, crowd);
            Show(plaque, "plaque", 300, 100);
            plaques.Add(Anim(plaque, "Idle", ("AnimacaoVelvetra", "AnimacaoVelvetra", "", 1f)));
        }
        // Torcida receives the plaque animators in order, Plaque1 first.
        crowd.AddComponent<Torcida>()._animacao = plaques;

        var countDown = Obj("CountDown", -7.7f, 0);
        Anim(countDown, "CountDown");
        Show(countDown, "countdown", 200, 200);
        Show(Obj("Tutorial", -7.7f, 1), "tutorial_swipe", 300, 200);
        Obj("TutorialCamera", -7.7f, 0);
        var tutorialBall = Obj("TutorialBall", -7.7f, 0.5f);
        tutorialBall.tag = "TutorialBall";
        Box(tutorialBall, .5f, .5f);
        tutorialBall.AddComponent<Rigidbody>();
        Show(tutorialBall, "ball", 50, 50);
        Show(Obj("TutorialCursor", -5, 0.5f), "tutorial_click", 100, 100);

        var board = Obj("ScoreBoard", 3, 4);
        var scoreBoard = board.AddComponent<ScoreBoard>();
        // The digit renderers start without sprites. Numbers holds the sprites named "0" to "9",
        // indexed by digit.
        scoreBoard.Thousand = Show(Obj("Thousand", 2.5f, 4, board), null);
        scoreBoard.Hundred = Show(Obj("Hundred", 3, 4, board), null);
        scoreBoard.Dozen = Show(Obj("Dozen", 3.5f, 4, board), null);
        scoreBoard.Numbers = Enumerable.Range(0, 10).Select(i => Spr(i.ToString(), 40, 60)).ToList();

        var placar = Obj("Placar", -7.7f, 2);
        var goalAnimation = Anim(placar, "Idle", ("Goal", "PlacarAnimation", "", 1.5f));
        // Three hidden renderers under Placar sit at x -7.7, -6.7 and -5.7. The three goal
        // renderers sit at x 5, 6 and 7.
        var placarSprites = Enumerable.Range(1, 3).Select(i => Hidden(Obj("PlacarGoal" + i, -8.7f + i, 2, placar))).ToList();
        var goalSprites = Enumerable.Range(1, 3).Select(i => Hidden(Obj("Goal" + i, 4 + i, 4))).ToList();

        // The ads get indexes 0 to 2 and fill the banner slots in that order. ScoreAd below gets
        // index 3.
        var ads = Enumerable.Range(0, 3).Select(i => Ad("Ad" + (i + 1), i)).ToList();
        var bannerObject = Obj("ADBanner", -7.7f, 4.3f);
        Anim(bannerObject, "Hidden", ("Show", "Show", "", 3f));
        // Four empty slot renderers under the banner, at its position.
        for (int i = 1; i <= 4; i++) Show(Obj("Slot" + i, -7.7f, 4.3f, bannerObject), null);
        var banner = bannerObject.AddComponent<ADBanner>();
        banner.Slot1 = ads[0];
        banner.Slot2 = ads[1];
        banner.Slot3 = ads[2];

        var manager = Obj("GameManager", 0, 0);
        manager.tag = "GameManager";
        // ThrownObject reads this player when it aims its single force, so every thrown object
        // heads for the keeper.
        manager.AddComponent<GameManager>().player = keeper;

        var control = Obj("GameControl", 4, -2);
        control.tag = "GameControl";
        control.AddComponent<AudioSource>();
        var game = control.AddComponent<GameControl>();
        game.CountDown = countDown;
        game.ObjectsToThrow = new List<PenaltyBall> { Thrown("Ball", GameManager.TypeOfGoals.Ball), Thrown("Chicken", GameManager.TypeOfGoals.Chicken) };
        game._goalAnimation = goalAnimation;
        game.TypesOfGoalsChange = new List<Sprite> { Spr("goal_ball", 60, 60), Spr("goal_chicken", 60, 60), Spr("goal_suitcase", 60, 60) };
        game.SpritesToChangeOnAnimationGoal = placarSprites;
        game.SpritesToChangeGoal = goalSprites;
        game.LoginManager = LoginPanel();
        game.CameraAnimator = cameraAnimator;
        game.soundKick = Clip("kick");
        game.soundGameRunning = Clip("game_running");
        game.soundGameOver = Clip("game_over");
        game.ButtonPause = Tex("pause_button", 67, 67);
        game.scoreBoard = scoreBoard;
        game._scoreAD = Ad("ScoreAd", 3);
        game.BlackGround = Tex("black", 1280, 800);
        game.BackGround = Tex("game_over_background", 932, 590);
        game.NewRecord = Tex("new_record", 932, 72);
        // The custom styles are created by name, so a script can look each one up in the skin.
        game.Skin = Skin("game_skin", "LabelGameScore", "LabelGameScoreHIGH", "LabelGameTotalDefesas", "LabelGameNewRecord", "Congratz", "FacebookButton", "LoginButton");
        game.PointGUIStyle = new GUIStyle { name = "Point" };
    }

    /// <summary>
    /// Each thrown kind is a prefab with physics, sound and a 50x50 sprite named in lowercase
    /// ("Ball" becomes "ball"). ThrownObject pushes it with force 50 and destroys it 3 s after
    /// Start.
    /// </summary>
    static PenaltyBall Thrown(string name, GameManager.TypeOfGoals type)
    {
        var prefab = Engine.Prefab(name);
        prefab.AddComponent<Rigidbody>();
        Box(prefab, .5f, .5f);
        prefab.AddComponent<AudioSource>();
        prefab.AddComponent<SoundUhh>()._UhhSound = Clip("uhh");
        Show(prefab, name.ToLowerInvariant(), 50, 50);
        var thrown = prefab.AddComponent<ThrownObject>();
        thrown.Speed = 50;
        thrown.TimeToDeath = 3;
        thrown.TypeOfGoal = type;
        return thrown;
    }

    /// <summary>
    /// The login panel is a prefab, so it exists in the scene only once GameControl instantiates
    /// it.
    /// </summary>
    static GameObject LoginPanel()
    {
        var prefab = Engine.Prefab("LoginManager");
        var login = prefab.AddComponent<VelvetraLoginManager>();
        login.Background = Tex("login_background", 1280, 800);
        login.Container = Tex("login_container", 600, 600);
        login.EvritroAuthButton = Tex("login_velvetra", 400, 80);
        login.CloseButton = Tex("login_close", 60, 60);
        login.LoginHeader = Tex("login_header", 400, 60);
        login.PoolingTime = 2;
        return prefab;
    }

    /// <summary>
    /// Each ad is its own scene object at the origin, sized 768x128.
    /// </summary>
    static VelvetraAdsManager Ad(string name, int index)
    {
        var ad = Obj(name, 0, 0).AddComponent<VelvetraAdsManager>();
        ad.AdIndex = index;
        ad.Width = 768;
        ad.Height = 128;
        return ad;
    }

    static void Options()
    {
        MainCamera(0, 0);
        var options = Obj("Options", 0, 0);
        options.AddComponent<AudioSource>();
        var menu = options.AddComponent<OptionsMenu>();
        menu.Title = "OPÇÕES";
        menu.WindowRect = new Rect(635, 395, 10, 10);
        menu.ButtonSize = new Vector2(357, 84);
        menu.ButtonLabel = new[] { "SOM", "CONTATO", "SITE", "VOLTAR" };
        menu.skin = Skin("options_skin");
    }

    static void Ranking()
    {
        MainCamera(0, 0);
        var score = Obj("Score", 0, 0);
        score.AddComponent<AudioSource>();
        var ranking = score.AddComponent<EvritroScore>();
        // Each button gets two images, with the selected one first.
        ranking.LocalButtonImage = new[] { Tex("local_selected", 308, 325), Tex("local", 308, 325) };
        ranking.GlobalButtonImage = new[] { Tex("global_selected", 308, 325), Tex("global", 308, 325) };
        ranking.RowBackgroundImage = Tex("score_row", 918, 65);
        ranking.ScoreBlankBackground = Tex("score_background", 1280, 800);
        ranking.HeaderImage = Tex("score_header", 1280, 147);
        ranking.CloseButtonImage = Tex("score_close", 60, 60);
        score.AddComponent<ScoreControl>().ScoreMusic = Clip("score_music");
    }

    /// <summary>
    /// A test scene holding several prototype scripts side by side, each on its own object with its
    /// own sprite and animator.
    /// </summary>
    static void Prototypes()
    {
        var camera = MainCamera(0, 0);
        var background = Obj("Background", 0, 2);
        var ball = Engine.Prefab("ProtoBall");
        Show(ball, "ball", 50, 50);
        var scene = Obj("GameScene", 0, 0).AddComponent<GameScene>();
        scene.Ball = ball;
        scene.camera = camera;
        scene.backGround = background;

        Box(Obj("Floor", 0, -1), 20, .5f);
        var jumper = Obj("Jumper", -4, 0);
        Anim(jumper, "Idle", ("Jump", "Jump", "", .8f));
        jumper.AddComponent<Rigidbody>();
        Show(jumper, "jumper", 100, 100);
        jumper.AddComponent<TestAnimation>().obj = Obj("Feet", -4, -.6f, jumper).transform;

        var pulo = Obj("Pulo", 4, 0);
        Same(Anim(pulo, "Idle"), .8f, "JumpLeft", "JumpRight");
        pulo.AddComponent<Rigidbody>();
        Show(pulo, "pulo", 100, 100);
        pulo.AddComponent<testepulo>().groundCheck = Obj("GroundCheck", 4, -.6f, pulo).transform;

        var genie = Obj("Genie", 0, 0);
        Same(Anim(genie, "Parado"), .8f, "Acima", "Baixo", "PulaDireitoTop", "PulaDireitoMid", "PulaDireitoBot", "PulaEsquerdaTop", "PulaEsquerdaMid", "PulaEsquerdaBot");
        genie.AddComponent<Rigidbody>();
        Box(genie, 1, 2);
        Show(genie, "genie", 100, 200);
        genie.AddComponent<Player>().speed = 2;

        Obj("MessageBox", 0, 0).AddComponent<MessageBoxcamera>();
        var messageBox = Obj("MessageBoxSprite", 0, 0);
        Show(messageBox, "messagebox", 400, 200);
        messageBox.AddComponent<MessageBoxSprite>();
    }

    /// <summary>
    /// The camera sits at z -10, behind the objects at z 0 and 1, and is tagged MainCamera. Its
    /// orthographic size is 5.
    /// </summary>
    static Camera MainCamera(float x, float y, string name = "Main Camera")
    {
        var go = Obj(name, x, y, null, -10);
        go.tag = "MainCamera";
        var camera = go.AddComponent<Camera>();
        camera.orthographicSize = 5;
        return camera;
    }

    static GameObject Obj(string name, float x, float y, GameObject parent = null, float z = 0)
    {
        var go = new GameObject(name);
        // The parent is set before the position, so x, y and z are always world coordinates,
        // whatever the parent's position.
        if (parent != null) go.transform.SetParent(parent.transform);
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    static Collider Box(GameObject go, float width, float height)
    {
        var collider = go.AddComponent<Collider>();
        // The depth is always 1; only width and height vary.
        collider.size = new Vector3(width, height, 1);
        return collider;
    }

    /// <summary>
    /// The entry state is the one the animator starts in. Each tuple adds a state that a trigger
    /// can reach.
    /// </summary>
    static Animator Anim(GameObject go, string entry, params (string trigger, string state, string tag, float length)[] states)
    {
        var animator = go.AddComponent<Animator>();
        animator.Entry = entry;
        foreach (var s in states) animator.AddState(s.trigger, s.state, s.tag, s.length);
        return animator;
    }

    static void Same(Animator animator, float length, params string[] names)
    {
        // Each name serves as both trigger and state, with no tag.
        foreach (var name in names) animator.AddState(name, name, "", length);
    }

    static SpriteRenderer Show(GameObject go, string sprite, int width = 100, int height = 100)
    {
        var renderer = go.AddComponent<SpriteRenderer>();
        // A null sprite leaves an empty renderer for a script to fill later, as with the score
        // digits.
        if (sprite != null) renderer.sprite = Spr(sprite, width, height);
        return renderer;
    }

    static SpriteRenderer Hidden(GameObject go)
    {
        var renderer = Show(go, null);
        // The renderer exists but draws nothing until a script enables it.
        renderer.enabled = false;
        return renderer;
    }

    static Texture2D Tex(string name, int width, int height) =>
        new Texture2D(width, height, TextureFormat.RGBA32, false) { name = name };

    static Sprite Spr(string name, int width, int height) =>
        Sprite.Create(Tex(name, width, height), new Rect(0, 0, width, height), new Vector2(.5f, .5f), 100f);

    static AudioClip Clip(string name) => new AudioClip { name = name };

    static GUISkin Skin(string name, params string[] styles) =>
        new GUISkin { name = name, customStyles = styles.Select(s => new GUIStyle { name = s }).ToArray() };
}
