/*
 * Wires the game's behaviours together entirely in code. Each scene name is registered with Host
 * along with a build method, and loading that name runs the method. Small helpers create named
 * GameObjects and attach components, placing an object at the root when its parent is null. The
 * field values set here are the only configuration the behaviours get. In Gameplay, UnityEvent
 * listeners connect the hitts, menus and tutorial to the single GameController built in the same
 * call.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

// The host's part: builds the scenes in code as the editor's scenes hold them, loads Start (or the
// scene named by the first argument) and runs a frame for each line of standard input.
public static class Program
{
    /// <summary>
    /// The one layer hitts sit on. A mask built from it, 1 &lt;&lt; 8 = 256, has only that bit set,
    /// so the player's punchLayerMask and each hitt's collisionDamageLayers select hitts alone.
    /// </summary>
    const int HittLayer = 8;

    /// <summary>
    /// Shared by every Wheel build and disposed only once, at the end of Main, after the last frame
    /// has run.
    /// </summary>
    public static MaterialFactory materialFactory = new MaterialFactory();

    /// <summary>
    /// One instance serves every Gameplay build: each load hands this same object to the new
    /// HittController, so anything changed on it stays changed across reloads.
    /// </summary>
    static HitterContent content = new HitterContent
    {
        hitterUsers = new[]
        {
            new HitterContent.HitterUser { name = "Ada Lovelace", username = "ada" },
            new HitterContent.HitterUser { name = "Grace Hopper", username = "grace" },
            new HitterContent.HitterUser { name = "Alan Turing", username = "alan" },
        },
        hittContentTexts = new[]
        {
            new HitterContent.HittText { text = "Hot take: punching is overrated." },
            new HitterContent.HittText { text = "You won't believe what happened next!" },
            new HitterContent.HittText { text = "Like and share if you agree." },
        },
    };

    public static void Main(string[] args)
    {
        // Registration must come first, because Host.Start looks the scene up by name and builds
        // it at once.
        AddScenes();
        Host.Start(args.Length > 0 ? args[0] : "Start");
        // Returns when the input ends or Host.quit becomes true; only then is the factory
        // disposed.
        Host.Run(Console.In);
        materialFactory.Dispose();
    }

    public static void AddScenes()
    {
        Host.AddScene("Start", BuildStart);
        Host.AddScene("Gameplay", BuildGameplay);
        Host.AddScene("Wheel", BuildWheel);
        // Same name that BuildWheel later asks materialFactory for.
        Host.AddShader("Hidden/Post FX/Motion Vectors");
    }

    static void BuildStart()
    {
        HitterData data = Add<HitterData>("HitterData", null);
        Fade();
        Transform menu = new GameObject("Menu").transform;
        Toggle toggle = Add<Toggle>("ShowTutorial", menu);
        // The lambda captures this scene's HitterData, so each change of the toggle is stored
        // there.
        toggle.onValueChanged.AddListener(value => data.ShowTutorial = value);
        // The controller sits on the Menu root itself. The buttons below bind its methods through
        // method-group conversion to UnityAction, each bound to this instance.
        StartMenuController controller = menu.gameObject.AddComponent<StartMenuController>();
        controller.showTutorialToggle = toggle;
        Button("Start", menu, controller.OnStart);
        Button("Quit", menu, controller.OnQuit);
    }

    static void BuildGameplay()
    {
        Fade();

        Player player = Add<Player>("Player", null);
        player.gameObject.tag = "Player";
        player.punchForce = 4;
        player.maxPunchDistance = 4;
        player.punchLayerMask = 1 << HittLayer;
        Sounds(player.gameObject, "Punch", "Swoosh");
        player.gameObject.AddComponent<vp_FPInput>();
        Camera camera = Add<Camera>("MainCamera", player.transform);
        camera.gameObject.tag = "MainCamera";
        // Puts the camera 1.5 units above the player's origin, the same height as the hitts'
        // targetOffsetY.
        camera.transform.localPosition = new Vector3(0, 1.5f, 0);
        player.armsAnimator = Add<Animator>("Arms", camera.transform);
        player.armsAnimator.clipEvents["Punch Left"] = "Punch";
        player.armsAnimator.clipEvents["Punch Right"] = "Punch";
        player.armsAnimator.gameObject.AddComponent<PunchEventController>().player = player;

        SafeSpaceController safeSpace = Add<SafeSpaceController>("SafeSpace", null);
        safeSpace.maxRadius = 8;
        safeSpace.minRadius = 4;
        safeSpace.model = new GameObject("Model").transform;
        safeSpace.modelMin = new GameObject("ModelMin").transform;

        GameController game = Add<GameController>("GameController", null);
        game.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "Music" };
        // Linear from 1 at 0 to 0.5 at 30; for example, an input of 15 gives 1 + (0.5 - 1) * 15 /
        // 30 = 0.75.
        game.scorePerHittByLifetime = AnimationCurve.Linear(0, 1, 30, 0.5f);
        Transform hud = new GameObject("HUD").transform;
        game.staticCanvas = hud.gameObject.AddComponent<Canvas>();
        game.killsLabel = Add<Text>("Kills", hud);
        game.rehittLabel = Add<Text>("Rehitts", hud);
        game.scoreLabel = Add<Text>("Followers", hud);
        game.notificationContainer = Child("Notifications", hud);
        game.notifications = Add<Text>("NotificationCount", game.notificationContainer.transform);
        game.dynamicCanvasElements = new GameObject("Dynamic");
        game.comboAnimator = Add<Animator>("Combo", game.dynamicCanvasElements.transform);
        game.comboAnimator.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "Combo" };
        game.comboLabel = Add<Text>("ComboLabel", game.comboAnimator.transform);
        game.pauseMenu = Add<Animator>("PauseMenu", null).gameObject;
        Button("Resume", game.pauseMenu.transform, game.Pause);
        Button("Restart", game.pauseMenu.transform, game.Restart);
        Button("Quit", game.pauseMenu.transform, game.Quit);
        Slider sensitivity = Add<Slider>("Sensitivity", game.pauseMenu.transform);
        // Set before the listener is added, so this starting value of 5 is not passed to
        // player.SetMouseSensitivity; only later changes are.
        sensitivity.value = 5;
        sensitivity.onValueChanged.AddListener(player.SetMouseSensitivity);
        game.gameOver = new GameObject("GameOver");
        game.finalKillsLabel = Add<Text>("FinalKills", game.gameOver.transform);
        game.finalRehittLabel = Add<Text>("FinalRehitts", game.gameOver.transform);
        game.finalSoreLabel = Add<Text>("FinalFollowers", game.gameOver.transform);
        game.highScoreKillsLabel = Add<Text>("RecordKills", game.gameOver.transform);
        game.highScoreRehittLabel = Add<Text>("RecordRehitts", game.gameOver.transform);
        game.highScoreFollowersLabel = Add<Text>("RecordFollowers", game.gameOver.transform);
        Button("Restart", game.gameOver.transform, game.Restart);
        Button("Quit", game.gameOver.transform, game.Quit);
        game.gameOverCamera = Add<Camera>("GameOverCamera", null);
        // Like the tutorial camera, it starts inactive, which leaves MainCamera as the only active
        // camera when the scene starts.
        game.gameOverCamera.gameObject.SetActive(false);

        HittController hitts = Add<HittController>("HittController", null);
        hitts.spawnCount = 3;
        hitts.spawnIncrement = 2;
        hitts.spawnTime = 1;
        hitts.waitBeforeSpawn = 1;
        hitts.waitBetweenWaves = 2;
        hitts.minRadius = 8;
        hitts.maxRadius = 4;
        hitts.content = content;
        // The prefab is a complete hitt that the next line deactivates, so only the clones
        // HittPool makes take part in play; GetComponent there returns the pool added here.
        hitts.gameObject.AddComponent<HittPool>().hittPrefab = Hitt("Hitt", new Vector3(0, 1.5f, 10), game);
        hitts.GetComponent<HittPool>().hittPrefab.gameObject.SetActive(false);
        // The hint stays active at z 2.5, nearer than the prefab's 10, and is shared by the
        // HittController and the tutorial.
        Hitt hint = Hitt("HintHitt", new Vector3(0, 1.5f, 2.5f), game);
        hitts.hintHitts = new[] { hint.gameObject };
        game.onGameOver = new UnityEvent();
        game.onGameOver.AddListener(hitts.OnGameOver);

        TutorialController tutorial = Add<TutorialController>("Tutorial", null);
        tutorial.player = player.gameObject;
        tutorial.tutorialHitt = hint;
        tutorial.tutorialCamera = Add<Camera>("TutorialCamera", null).gameObject;
        tutorial.tutorialCamera.SetActive(false);
        tutorial.onTutorialStart = new UnityEvent();
        tutorial.onTutorialStart.AddListener(() => tutorial.tutorialCamera.SetActive(true));
        // Listeners run in the order added: the tutorial camera is switched off before the
        // Tutorial object itself is deactivated.
        tutorial.onTutorialFinished = new UnityEvent();
        tutorial.onTutorialFinished.AddListener(() => tutorial.tutorialCamera.SetActive(false));
        tutorial.onTutorialFinished.AddListener(() => tutorial.gameObject.SetActive(false));
    }

    /// <summary>
    /// Builds one hitt with its physics, UI and sounds, and hooks its spawn, death and rehitt
    /// events to the given GameController, so the prefab and the hint report to the same game.
    /// </summary>
    static Hitt Hitt(string name, Vector3 position, GameController game)
    {
        Hitt hitt = Add<Hitt>(name, null);
        hitt.gameObject.tag = "Hitt";
        hitt.gameObject.layer = HittLayer;
        hitt.transform.position = position;
        hitt.targetOffsetY = new Vector3(0, 1.5f, 0);
        hitt.minMovementSpeed = 100;
        hitt.maxMovementSpeed = 300;
        hitt.rotationSpeed = 0.5f;
        hitt.timeUnconcious = 1.5f;
        hitt.knockBackThreshold = 1;
        hitt.collisionDamageLayers = 1 << HittLayer;
        // The Rigidbody lets this SphereCollider take part in collisions, even against colliders
        // that have no body.
        hitt.gameObject.AddComponent<Rigidbody>().drag = 4;
        hitt.gameObject.AddComponent<SphereCollider>();
        hitt.gameObject.AddComponent<HittHitCollider>().hitt = hitt;
        hitt.gameObject.AddComponent<Animator>();
        Sounds(hitt.gameObject, "Punch", "Explode");
        hitt.container = Child("Container", hitt.transform);
        hitt.fullname = Add<Text>("Name", hitt.container.transform);
        hitt.username = Add<Text>("Handle", hitt.container.transform);
        hitt.content = Add<Text>("Post", hitt.container.transform);
        hitt.eggAvatar = Add<Image>("Avatar", hitt.container.transform);
        hitt.damageSprite0 = new Sprite { name = "Egg" };
        hitt.damageSprite1 = new Sprite { name = "Egg Cracked" };
        hitt.damageSprite2 = new Sprite { name = "Egg Broken" };
        hitt.explosion = Add<ParticleSystem>("Explosion", hitt.transform);
        hitt.explosion.gameObject.SetActive(false);
        hitt.onSpawn = new UnityEvent();
        hitt.onSpawn.AddListener(game.OnHittSpawn);
        hitt.onDeath = new HittEvent();
        hitt.onDeath.AddListener(game.OnHittDie);
        hitt.onRehitt = new UnityEvent();
        hitt.onRehitt.AddListener(game.OnRehitt);
        return hitt;
    }

    static void BuildWheel()
    {
        ExampleWheelController wheel = Add<ExampleWheelController>("Wheel", null);
        wheel.gameObject.AddComponent<Rigidbody>();
        wheel.acceleration = 50;
        wheel.motionVectorRenderer = Add<Renderer>("MotionVectors", wheel.transform);
        wheel.motionVectorRenderer.material = materialFactory.Get("Hidden/Post FX/Motion Vectors");
    }

    /// <summary>
    /// A null parent leaves the object at the root, and Host.Load destroys such root objects
    /// (unless kept) when the next scene loads.
    /// </summary>
    static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        return go;
    }

    /// <summary>
    /// Each call makes a fresh GameObject; components that must share one object are added with
    /// AddComponent instead, as the AudioSources are.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        return Child(name, parent).AddComponent<T>();
    }

    static void Button(string name, Transform parent, UnityAction onClick)
    {
        Add<Button>(name, parent).onClick.AddListener(onClick);
    }

    static void Fade()
    {
        // The CanvasGroup goes on its own root object, so the overlay is not a child of the
        // FadeController.
        Add<FadeController>("Fade", null).overlay = new GameObject("Overlay").AddComponent<CanvasGroup>();
    }

    /// <summary>
    /// Each name becomes a library holding one clip of the same name. For example, Sounds(go,
    /// "Punch", "Swoosh") gives two libraries beside the single AudioSource added first.
    /// </summary>
    static void Sounds(GameObject go, params string[] names)
    {
        go.AddComponent<AudioSource>();
        go.AddComponent<SoundPlayer>().soundLibraries = names.Select(name => new SoundPlayer.SoundLibrary
        {
            name = name,
            soundSelection = new SoundSelection { sounds = new[] { new AudioClip { name = name } } },
        }).ToArray();
    }
}
