/*
 * Exercises level scripts: a key-locked switch with a gate and trapdoor, typed dialogue that
 * pauses play, a grandpa scene, portals that scale and change level, and the scene screens. Tests
 * drive the scripts with key presses and Host steps. The grandpa and screen tests also call the
 * scripts' public event methods directly, in order. MakeDialogueSystem and MakeDialogue share one
 * DialogueSystem between NPC triggers.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : Game
{
    [Fact]
    public void SwitchWantsItsKeysThenOpensTheGateAndDropsTheTrapdoorOnce()
    {
        GameObject shown = null, checkpoint = null;
        TextMeshPro failed = null;
        // Two distinct sprites, so Assert.Same can tell which one the switch shows.
        Sprite on = Host.Sprite(1, 1), off = Host.Sprite(1, 1);
        EmptyLevel(() =>
        {
            var gate = Scenes.Make("Gate", 5, 20);
            gate.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
            Scenes.Box(gate, 1, 4);
            Scenes.Sound(gate);
            shown = Scenes.Make("Shown");
            shown.SetActive(false);
            // The gate at (5, 20) needs key 5 and enables Shown when destroyed.
            gate.AddComponent<TrapGate>().Set("neededKeysIDs", new List<int> { 5 }).Set("_objectToEnableOnDestroy", shown);
            var trapdoor = Scenes.Make("Trapdoor", -5, 20);
            trapdoor.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            Scenes.Box(trapdoor, 2, 0.5f);
            trapdoor.AddComponent<TrapdoorController>();
            checkpoint = Scenes.Make("SwitchCheckpoint");
            checkpoint.SetActive(false);
            var lever = Scenes.Make("Switch", 0, 0, null, typeof(SpriteRenderer));
            Scenes.Box(lever, 1, 1, true);
            failed = Scenes.Make("Failed", 0, 2, null, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
            // The switch at the origin overlaps the player, is single use, and acts on both the
            // gate and the trapdoor.
            lever.AddComponent<InteractionHandler>().Set("interactionFailedText", failed).Set("singleUseOnly", true)
                .Set("interactableGameObjects", new List<GameObject> { gate, trapdoor }).Set("enabledSprite", on)
                .Set("disabledSprite", off).Set("checkPoint", checkpoint);
        });
        var sprite = GameObject.Find("Switch").GetComponent<SpriteRenderer>();
        Assert.Same(off, sprite.sprite);
        // Without key 5 the press shows "Missing Key 5" at full alpha and still enables the
        // checkpoint; 2.1 s later the text has faded and the gate is unmoved.
        Host.Press(KeyCode.E);
        Assert.Equal(("Missing Key 5", 1f), (failed.text, failed.alpha));
        Assert.True(checkpoint.activeSelf);
        Host.Seconds(2.1f);
        Assert.Equal(0f, failed.alpha);
        Assert.Equal(new Vector3(5, 20, 0), GameObject.Find("Gate").transform.position);

        // With the key the sprite turns on; within 0.5 s the gate is past x=5.5 and the trapdoor
        // below y=19, and by 2 s the gate is gone and Shown is active.
        Status.AddKey(5);
        Host.Press(KeyCode.E);
        Assert.Same(on, sprite.sprite);
        Host.Seconds(0.5f);
        Assert.True(GameObject.Find("Gate").transform.position.x > 5.5f);
        Assert.True(GameObject.Find("Trapdoor").transform.position.y < 19);
        Host.Seconds(1.5f);
        Assert.True(shown.activeSelf);
        Assert.Null(GameObject.Find("Gate"));

        Host.Press(KeyCode.E);
        Assert.Same(on, sprite.sprite);
    }

    private static DialogueSystem MakeDialogueSystem()
    {
        var system = Scenes.Make("DialogueSystem", 0, 0, null, typeof(Canvas), typeof(AudioSource));
        Scenes.Text("DialogueText", system.transform);
        // HUD is found by name, so this must run after EmptyLevel has made it.
        return system.AddComponent<DialogueSystem>().Set("HUD", GameObject.Find("HUD"));
    }

    private static Dialogue MakeDialogue(float x, DialogueSystem system, params string[] lines)
    {
        // A 3-wide trigger centred on x, so an NPC at x=1 covers -0.5 to 2.5 and contains the
        // player at the origin.
        var npc = Scenes.Make("Npc", x, 0);
        Scenes.Box(npc, 3, 2, true);
        return npc.AddComponent<Dialogue>().Set("dialogueSystem", system).Set("dialogue", new List<string>(lines));
    }

    [Fact]
    public void DialogueTypesItsLinesWhileTheGameWaitsAndGivesItBackAfter()
    {
        GameObject portal = null;
        EmptyLevel(() =>
        {
            var system = MakeDialogueSystem();
            portal = Scenes.Make("Portal");
            portal.SetActive(false);
            // The first NPC ends the level and shows the portal; the second, at x=12, starts by
            // itself when the player arrives.
            MakeDialogue(1, system, "Hi", "Bye now").Set("portal", portal).Set("dialogueEndsLevel", true);
            MakeDialogue(12, system, "Again?").Set("autoStartDialogue", true);
        });
        var camera = GameObject.Find("Main Camera").transform;
        var hud = GameObject.Find("HUD");
        var text = GameObject.Find("DialogueText").GetComponent<TextMeshProUGUI>();
        Host.Step(60);
        float cameraY = camera.position.y;
        // E opens the dialogue: H is typed, the game pauses, the HUD hides and the portal appears.
        Host.Press(KeyCode.E);
        Assert.Equal("H", text.text);
        Assert.True(Status.gamePaused);
        Assert.False(hud.activeSelf);
        Assert.True(portal.activeSelf);
        // Holding right while the text types must not move the player, while the camera drops more
        // than 2 units.
        Host.Hold(KeyCode.RightArrow);
        Host.Seconds(0.6f);
        Assert.Equal("Hi", text.text);
        Assert.Equal(0f, Player.transform.position.x, 2);
        Assert.True(camera.position.y < cameraY - 2);

        Host.Hold();
        // Space moves to the second line; on the last line it closes the dialogue and restores the
        // HUD, and the camera is back at its height within a second.
        Host.Press(KeyCode.Space);
        Host.Seconds(0.3f);
        Assert.Equal("Bye now", text.text);
        Host.Press(KeyCode.Space);
        Assert.False(Status.gamePaused);
        Assert.True(hud.activeSelf);
        Host.Seconds(1f);
        Assert.Equal(cameraY, camera.position.y, 1);

        // At x=12 the auto-start dialogue pauses the game; after it closes, leaving left and
        // coming back must start it again.
        Player.transform.position = new Vector3(12, 0, 0);
        Host.Seconds(0.5f);
        Assert.True(Status.gamePaused);
        Host.Press(KeyCode.Space);
        Host.Seconds(0.5f);
        Assert.False(Status.gamePaused);
        Host.Hold(KeyCode.LeftArrow);
        Host.Seconds(0.5f);
        Host.Hold(KeyCode.RightArrow);
        Host.Seconds(1f);
        Assert.True(Status.gamePaused);
    }

    [Fact]
    public void GrandpaTakesTheArtefactAndItsSceneEventsPlayOut()
    {
        GrandpaGiveHimArtefact grandpa = null;
        GameObject before = null, after = null, rain = null, alexa = null, friend = null, reference = null;
        AudioSource music = null, heart = null, rainSound = null;
        SpriteRenderer background = null, secondLayer = null;
        EmptyLevel(() =>
        {
            MakeDialogueSystem();
            Scenes.Make("EventSystem", 0, 0, null, typeof(EventSystem));
            var o = Scenes.Make("Grandpa", 2, 0, null, typeof(Animator));
            Scenes.Box(o, 2, 2, true);
            (before, after, alexa, reference) = (Scenes.Make("Before"), Scenes.Make("After"), Scenes.Make("Alexa"), Scenes.Make("There", 50, 3));
            after.SetActive(false);
            alexa.SetActive(false);
            rain = Scenes.Make("Rain", 0, 0, null, typeof(ParticleSystem));
            rain.SetActive(false);
            friend = Scenes.Make("Friend", 0, 0, null, typeof(SpriteRenderer));
            friend.AddComponent<AutoRotateToPlayer>().enabled = false;
            // Each background has two children; the second child's colour must later match its
            // parent's.
            var backgrounds = new[] { "Back2", "Back3" };
            foreach (var name in backgrounds)
            {
                var parent = Scenes.Make(name, 0, 0, null, typeof(SpriteRenderer)).transform;
                Scenes.Make(name + "Layer", 0, 0, parent, typeof(SpriteRenderer));
                Scenes.Make(name + "Layer2", 0, 0, parent, typeof(SpriteRenderer));
            }
            (music, heart, rainSound) = (Scenes.Sound(o), Scenes.Sound(o, 5), Scenes.Sound(o));
            rainSound.volume = 0;
            grandpa = o.AddComponent<GrandpaGiveHimArtefact>().Set("_dialogueWithGrandpaBeforeArtefact", before)
                .Set("_dialogueWithGrandpaAfterArtefact", after).Set("_afterGiveArtefact", o.GetComponent<Animator>())
                .Set("_heartSound", heart).Set("_showBossSound", Scenes.Sound(o)).Set("_gameMusic", music)
                .Set("HUD", GameObject.Find("HUD")).Set("positionReference", reference).Set("_rain", rain)
                .Set("_rainSound", rainSound).Set("_rainVolume", 0.6f).Set("_background2", GameObject.Find("Back2"))
                .Set("_background3", GameObject.Find("Back3")).Set("_dialogueWithAlexa", alexa).Set("_friend", friend);
            background = GameObject.Find("Back2").GetComponent<SpriteRenderer>();
            secondLayer = GameObject.Find("Back2Layer2").GetComponent<SpriteRenderer>();
        });
        // With the artefact held and the player in the grandpa trigger, the before dialogue hides;
        // E opens the after dialogue, hides the HUD and starts ChangeGrandpa.
        Status.haveArtefactFromCave = true;
        Player.transform.position = new Vector3(1.5f, 0, 0);
        Host.Step(2);
        Assert.False(before.activeSelf);
        Host.Press(KeyCode.E);
        Assert.True(after.activeSelf);
        Assert.False(GameObject.Find("HUD") != null);
        Assert.Equal("ChangeGrandpa", grandpa.GetComponent<Animator>().stateName);
        // Setting PlaySoundHeart fades the music below 0.1 within 0.5 s and plays the heart sound
        // exactly once.
        grandpa.PlaySoundHeart = true;
        Host.Seconds(0.5f);
        Assert.True(music.volume < 0.1f);
        Assert.Equal((1, true), (heart.timesPlayed, heart.isPlaying));

        // A second after these calls, rain volume is rising toward 0.6, background red is below 1,
        // the held key has not moved the player, and the EventSystem is off.
        grandpa.StartRain();
        grandpa.ChangeBackgroundColors();
        Host.Hold(KeyCode.RightArrow);
        Host.Seconds(1f);
        Assert.True(rain.activeSelf && rain.GetComponent<ParticleSystem>().isPlaying);
        Assert.InRange(rainSound.volume, 0.1f, 0.6f);
        Assert.InRange(background.color.r, 0.52f, 0.99f);
        Assert.Equal(background.color, secondLayer.color);
        Assert.Equal(1.5f, Player.transform.position.x, 2);
        Assert.False(Object.FindAnyObjectByType<EventSystem>().enabled);

        // StopAnimation returns the grandpa to Idle and control to the player, who moves past x=2
        // with the EventSystem on again.
        grandpa.StopAnimation();
        Host.Seconds(0.3f);
        Assert.Equal("Idle", grandpa.GetComponent<Animator>().stateName);
        Assert.True(Player.transform.position.x > 2);
        Assert.True(Object.FindAnyObjectByType<EventSystem>().enabled);

        Host.Hold();
        // The player lands on the reference at (50, 3) and Alexa's dialogue shows; stopping the
        // dialogue unpauses the game but leaves the HUD hidden.
        grandpa.MovePlayerToNextArea();
        grandpa.StartDialogueWithAlexa();
        grandpa.FlipAlexa();
        Assert.Equal(new Vector3(50, 3, 0), Player.transform.position);
        Assert.True(alexa.activeSelf);
        Assert.True(friend.GetComponent<AutoRotateToPlayer>().enabled);
        Object.FindAnyObjectByType<DialogueSystem>().StartDialogue();
        grandpa.StopDialogue();
        Assert.False(Status.gamePaused);
        Assert.False(GameObject.Find("HUD") != null);
    }

    [Fact]
    public void PortalGrowsAsThePlayerNearsAndTakesThemToTheNextLevel()
    {
        // An empty Level2 is registered so the portal has a scene to load.
        Host.Scene("Level2", () => { });
        NewGame("1");
        PortalBehaviour portal = null;
        Host.Build(() =>
        {
            var light = Scenes.Make("PortalLight", 0, 0, null, typeof(Light2D)).GetComponent<Light2D>();
            // Both portals share one light; the one at -30 has an empty scene name, and portal
            // ends up holding the one at 30.
            foreach (var (x, scene) in new[] { (-30f, ""), (30f, "Level2") })
            {
                var o = Scenes.Make("Portal", x, 0);
                Scenes.Box(o, 1, 2, true);
                portal = o.AddComponent<PortalBehaviour>().Set("sceneToLoad", scene).Set("minScale", 0.2f).Set("portalLight", light);
            }
        });
        Host.Step();
        // Far away, the scale is minScale 0.2 and the light is off; 6.5 units away, the scale is
        // 0.6, halfway from 0.2 to 1, and the light is 0.5.
        Assert.Equal(0.2f, portal.transform.localScale.x, 3);
        Assert.Equal(0f, GameObject.Find("PortalLight").GetComponent<Light2D>().intensity);
        Player.transform.position = new Vector3(23.5f, 0, 0);
        Host.Step();
        Assert.Equal(0.6f, portal.transform.localScale.x, 3);
        Assert.Equal(0.5f, GameObject.Find("PortalLight").GetComponent<Light2D>().intensity, 3);

        Player.transform.position = new Vector3(-30, 0, 0);
        Host.Step(2);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Player.transform.position = new Vector3(30, 0, 0);
        Host.Step(2);
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        // The new level is saved as CurrentScene, and LevelTime0 must read 300.
        Assert.Equal("Level2", PlayerPrefs.GetString("CurrentScene"));
        Assert.Equal(300f, PlayerPrefs.GetFloat("LevelTime0"));
    }

    [Fact]
    public void SceneScreensFadeShowGameOverAndGoBackToTheMenuOnceAllowed()
    {
        OnSceneLoad screens = null;
        GameObject dialog = null, canvas = null, intro = null;
        EmptyLevel(() =>
        {
            (dialog, canvas, intro) = (Scenes.Make("Dialog"), Scenes.Make("Canvas"), Scenes.Make("Intro"));
            foreach (var o in new[] { dialog, canvas, intro }) o.SetActive(false);
            var s = Scenes.Make("Screens", 0, 0, null, typeof(Animator), typeof(AudioSource));
            screens = s.AddComponent<OnSceneLoad>().Set("transition", s.GetComponent<Animator>()).Set("gameOverDialog", dialog)
                .Set("gameOverCanvas", canvas).Set("introCanvas", intro).Set("gameEndSound", Host.Clip(3))
                .Set("audioSource", s.GetComponent<AudioSource>());
        });
        var transition = screens.GetComponent<Animator>();
        // The screens start in FadeOut, and StopAnimation disables the animator.
        Assert.Equal("FadeOut", transition.stateName);
        screens.StopAnimation();
        Assert.False(transition.enabled);
        screens.ShowGameOverDialog();
        screens.EnableGameOverCanvas();
        screens.EnableIntroCanvas();
        Assert.True(dialog.activeSelf && canvas.activeSelf && intro.activeSelf);
        Assert.True(screens.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(3f, screens.GetComponent<AudioSource>().clip.length);

        // Escape does nothing before AllowBackToMainMenu, so the scene name stays empty; once
        // allowed, CurrentScene is MainMenu and Escape loads it.
        Host.Press(KeyCode.Escape);
        Assert.Equal("", SceneManager.GetActiveScene().name);
        screens.AllowBackToMainMenu();
        Assert.Equal("MainMenu", PlayerPrefs.GetString("CurrentScene"));
        Host.Press(KeyCode.Escape);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }
}
