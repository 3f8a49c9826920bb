using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What the game's two scenes hold, built on the Unity stand-in as Unity would load them. Sprites, clips and sounds
/// are blank placeholders of the sizes and lengths the scripts need.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Host.Layers("Ground", "Wall");
        Host.Scene("MainMenu", MainMenu);
        Host.Scene("Level1", Level1);
    }

    /// <summary>
    /// The object is parented first and then its transform.position is set. Callers therefore pass
    /// absolute coordinates rather than offsets, as Player does with x, y - 1 for its ground check.
    /// z is always 0.
    /// </summary>
    public static GameObject Make(string name, float x = 0, float y = 0, Transform parent = null, params Type[] components)
    {
        var o = new GameObject(name, components);
        if (parent != null) o.transform.SetParent(parent);
        o.transform.position = new Vector3(x, y, 0);
        return o;
    }

    public static AudioSource Sound(GameObject o, float length = 0.3f)
    {
        var source = o.AddComponent<AudioSource>();
        source.clip = Host.Clip(length);
        return source;
    }

    public static BoxCollider2D Box(GameObject o, float width, float height, bool trigger = false)
    {
        var box = o.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// The object is named after its layer, so a wall made here is named Wall. For example,
    /// Ground(30, -1.5f, 80) gives a box centred on the object, spanning x from -10 to 70 with its
    /// top at y = -1.
    /// </summary>
    public static GameObject Ground(float x, float y, float width, string layer = "Ground")
    {
        var ground = Make(layer, x, y);
        ground.layer = LayerMask.NameToLayer(layer);
        Box(ground, width, 1);
        return ground;
    }

    // A button as a child of a menu: an object with a RectTransform, the Button and its text.
    public static Button MenuButton(Transform menu, string label, Action onClick)
    {
        var o = Make(label, 0, 0, menu, typeof(RectTransform), typeof(Button));
        Make("Text", 0, 0, o.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = label;
        var button = o.GetComponent<Button>();
        // The lambda adapts the plain Action to the UnityAction that the click event takes.
        button.onClick.AddListener(() => onClick());
        return button;
    }

    public static GameObject Menu(string name, Transform parent = null)
    {
        var menu = Make(name, 0, 0, parent, typeof(Canvas), typeof(AudioSource));
        // MenuNavigation gets this menu's canvas and starts active. Both fields are set by name,
        // as the scene loader sets serialized fields.
        menu.AddComponent<MenuNavigation>().Set("menuCanvasReference", menu.GetComponent<Canvas>()).Set("isMenuActive", true);
        return menu;
    }

    public static void MainMenu()
    {
        var statusObject = Make("GameStatus");
        statusObject.tag = "GameStatus";
        var status = statusObject.AddComponent<GameStatus>().Set("hitSound", Sound(statusObject));
        var callbacks = Make("MainMenuButtonCallbacks").AddComponent<MainMenuButtonCallbacks>();
        var menu = Menu("Menu").transform;
        // The difficulties reach StartNewGame as the strings "0", "1" and "2". Continue is handled
        // by GameStatus itself, not by the callbacks object.
        MenuButton(menu, "Easy", () => callbacks.StartNewGame("0"));
        MenuButton(menu, "Normal", () => callbacks.StartNewGame("1"));
        MenuButton(menu, "Hard", () => callbacks.StartNewGame("2"));
        MenuButton(menu, "Continue", status.ContinuePreviousGame);
        MenuButton(menu, "Quit", callbacks.QuitGame);
    }

    public static TextMeshProUGUI Text(string name, Transform parent) =>
        Make(name, 0, 0, parent, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();

    public static void Level1()
    {
        // The HUD and its texts are made first so that GameStatus can be given them below.
        var hud = Make("HUD", 0, 0, null, typeof(Canvas)).transform;
        var gameOver = Menu("GameOver");
        // The game-over menu starts hidden. GameStatus and CheckpointSystem each hold it, and its
        // only button reloads the last checkpoint.
        gameOver.SetActive(false);
        var statusObject = Make("GameStatus");
        statusObject.tag = "GameStatus";
        statusObject.AddComponent<GameStatus>()
            .Set("_coinsTextReference", Text("Coins", hud)).Set("_healthTextReference", Text("Health", hud))
            .Set("_timeTextReference", Text("Time", hud)).Set("GameOver", gameOver).Set("hitSound", Sound(statusObject));

        var player = Player(0, 0);
        MainCamera();

        var checkpoints = Make("CheckpointSystem").AddComponent<CheckpointSystem>().Set("_gameOver", gameOver);
        MenuButton(gameOver.transform, "Load checkpoint", checkpoints.LoadLastCheckpoint);

        // The dialogue canvas gets its text child before DialogueSystem is added, and
        // DialogueSystem is handed the HUD object.
        var dialogue = Make("DialogueSystem", 0, 0, null, typeof(Canvas), typeof(AudioSource));
        Text("DialogueText", dialogue.transform);
        dialogue.AddComponent<DialogueSystem>().Set("HUD", hud.gameObject);
        Make("EventSystem", 0, 0, null, typeof(EventSystem));

        Ground(30, -1.5f, 80);
        // Four coins sit at x = 3, 4, 5 and 6, at the player's starting height.
        for (int i = 0; i < 4; i++) Coin(3 + i, 0);
        // The enemy starts at x = 16, midway between waypoints at 14 and 18, which are plain
        // objects in the scene.
        Enemy(16, 0, Make("Waypoint A", 14, 0).transform, Make("Waypoint B", 18, 0).transform);
        var checkpoint = Make("Checkpoint", 10, 0);
        // The checkpoint is a 1-by-3 trigger at x = 10, between the coins and the enemy.
        Box(checkpoint, 1, 3, true);
        checkpoint.AddComponent<Chec>();
    }

    public static CameraController MainCamera()
    {
        var camera = Make("Main Camera", 0, 0, null, typeof(Camera));
        // The camera is tagged MainCamera so that Camera.main finds it.
        camera.tag = "MainCamera";
        return camera.AddComponent<CameraController>().Set("constraints", new Constraints());
    }

    public static GameObject Player(float x, float y)
    {
        var player = Make("Player", x, y, null, typeof(SpriteRenderer), typeof(Animator), typeof(TrailRenderer));
        player.tag = "Player";
        var body = player.AddComponent<Rigidbody2D>();
        // The player has mass 20 and a solid 1-by-2 box.
        body.mass = 20;
        Box(player, 1, 2);
        Make("DustParticles", x, y - 1, player.transform, typeof(ParticleSystem));
        Make("SlideParticles", x, y, player.transform, typeof(ParticleSystem));
        Make("DashingDownDust", x, y - 1, player.transform, typeof(Animator));
        var sword = Make("Sword", x + 1, y, player.transform);
        // The sword's trigger hitbox sits one unit ahead of the player and starts off; the attack
        // clip below turns it on and off.
        var swordBox = Box(sword, 1.2f, 1.5f, true);
        swordBox.enabled = false;
        // JumpDust is taken out of the scene as a prefab, so it gets no messages; only its copies
        // made by Instantiate act.
        var jumpDust = Host.Prefab(new GameObject("JumpDust"));
        jumpDust.AddComponent<DestroyAfterTime>();
        var controller = player.AddComponent<PlayerController>()
            .Set("wallCheck", Make("WallCheck", x + 0.5f, y, player.transform).transform)
            .Set("groundCheck", Make("GroundCheck", x, y - 1, player.transform).transform)
            .Set("wallLayer", (LayerMask)LayerMask.GetMask("Wall"))
            .Set("jumpSound", Sound(player)).Set("attackSound", Sound(player)).Set("dashSound", Sound(player))
            .Set("_swordBehaviour", sword.AddComponent<SwordBehaviour>()).Set("jumpDust", jumpDust);
        // The attack clip, as long as the fast attack's cooldown: the sword's hitbox is on while it plays.
        Host.State(player.GetComponent<Animator>(), "Attack", Host.Animation(0.3f,
            (0, () => swordBox.enabled = true), (0.3f, () => (swordBox.enabled, controller.isAttacking) = (false, false))));
        return player;
    }

    public static GameObject Coin(float x, float y)
    {
        var coin = Make("Coin", x, y, null, typeof(SpriteRenderer));
        Box(coin, 0.5f, 0.5f, true);
        Sound(coin, 0.2f);
        coin.AddComponent<Coins>();
        return coin;
    }

    public static Enemy Enemy(float x, float y, params Transform[] waypoints)
    {
        var enemy = Make("Enemy", x, y, null, typeof(Animator));
        enemy.tag = "Enemy";
        // It walks by its transform: its body only takes the knockback. Its trigger hurts the player on contact, and
        // a solid child, untagged so the sword does not hit it twice, stops the player.
        var body = enemy.AddComponent<Rigidbody2D>();
        // With no gravity, the body does not pull the enemy off the line it walks between
        // waypoints.
        body.gravityScale = 0;
        Box(enemy, 1.6f, 2, true);
        Box(Make("Body", x, y, enemy.transform), 1, 2);
        // The health bar and its two sliders start hidden.
        var bar = Make("HealthBar", x, y + 1.5f, enemy.transform, typeof(Canvas));
        bar.SetActive(false);
        // The attack and death animations are 0.8 s and 0.5 s placeholders with no events. The
        // three sounds use the 0.3 s default clip.
        return enemy.AddComponent<Enemy>().Set("waypoints", waypoints)
            .Set("attackAnimation", Host.Animation(0.8f)).Set("deathAnimation", Host.Animation(0.5f))
            .Set("hitSound", Sound(enemy)).Set("attackSound", Sound(enemy)).Set("coinSound", Sound(enemy))
            .Set("slider", Make("Health", x, y, bar.transform, typeof(Slider)).GetComponent<Slider>())
            .Set("sliderHit", Make("HealthHit", x, y, bar.transform, typeof(Slider)).GetComponent<Slider>());
    }
}
