/*
 * Covers scene flow: starting and continuing games, menu callbacks, restoring a saved run after
 * death, and breakable platforms. NewGame goes through MainMenu into Level1, so those assertions
 * rest on that scene's values. PlayerPrefs carry the scene name and saved run data between loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FlowTests : Game
{
    [Fact]
    public void NewGameStartsLevelOneWithTheChosenDifficulty()
    {
        // Mode "2" is expected to give 30 strong and 15 fast damage, GameMode 2, and a timer just
        // under 60 after two frames.
        NewGame("2");
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Assert.Equal(100f, Status.PlayerHealth);
        Assert.Equal((30, 15), (Status.PlayerDamageStrongAttack, Status.PlayerDamageFastAttack));
        Assert.InRange(Status.LevelTime, 59.9f, 60f);
        Assert.Equal(2u, Status.GameMode);
    }

    [Fact]
    public void ContinueReloadMenuAndQuitDoWhatTheirButtonsSay()
    {
        Host.Load("MainMenu");
        // With no CurrentScene saved, continuing stays in MainMenu; once it names Level1,
        // continuing loads it.
        Status.ContinuePreviousGame();
        Host.Step();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

        PlayerPrefs.SetString("CurrentScene", "Level1");
        Status.ContinuePreviousGame();
        Host.Step();
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);

        var callbacks = Scenes.Make("Callbacks").AddComponent<MainMenuButtonCallbacks>();
        Player.transform.position = new Vector3(5, 0, 0);
        // Reloading the scene puts the player back at x=0.
        callbacks.LoadScene();
        Host.Step();
        Assert.Equal(0f, Player.transform.position.x);
        callbacks.OpenMainMenu();
        Host.Step();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        var modes = Scenes.Make("Modes").AddComponent<StartNewGame>();
        Host.Step();
        modes.SetHardMode();
        Assert.Equal(2u, Status.GameMode);
        modes.SetNormalMode();
        Assert.Equal(1u, Status.GameMode);
        callbacks = Object.FindAnyObjectByType<MainMenuButtonCallbacks>();
        callbacks.QuitGame();
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void LoadingTheCheckpointRestoresTheSavedRun()
    {
        NewGame("1");
        // Two frames at x=10 mark where the later load returns the player; the run data is then
        // changed and the player takes 15 (85 left) and a hit of 1000.
        Player.transform.position = new Vector3(10, 0, 0);
        Host.Step(2);
        Player.transform.position = new Vector3(30, 0, 0);
        Status.Coins = 12;
        Status.haveArtefactFromCave = true;
        Status.PlayerDamageFastAttack = 31;
        Status.HitPlayer(15);
        Status.HitPlayer(1000);
        Host.Step();
        // The timer is read after death so the restored value can be compared to it exactly.
        float savedTime = PlayerPrefs.GetFloat("LevelTime");
        Status.Coins = 0;
        Status.haveArtefactFromCave = false;
        Status.PlayerDamageFastAttack = 0;

        var checkpoints = Object.FindAnyObjectByType<CheckpointSystem>();
        checkpoints.LoadLastCheckpoint();
        Assert.Equal(10f, Player.transform.position.x);
        Assert.Equal(85f, Status.PlayerHealth);
        Assert.Equal((12, true, 31), (Status.Coins, Status.haveArtefactFromCave, Status.PlayerDamageFastAttack));
        Assert.Equal(savedTime, Status.LevelTime);
        Assert.True(savedTime > 100);
        Assert.True(Controller.enabled);
        Assert.False(Status.gameOver);
        Assert.False(GameObject.Find("GameOver") != null);

        // A second death from 85 - 65 = 20 must still restore a full 100.
        Status.HitPlayer(65);
        Status.HitPlayer(1000);
        checkpoints.LoadLastCheckpoint();
        Assert.Equal(100f, Status.PlayerHealth);
    }

    [Fact]
    public void BreakablePlatformBreaksWhenThePlayerTouchesIt()
    {
        EmptyLevel(() =>
        {
            foreach (var x in new[] { 3f, -3f })
            {
                var platform = Scenes.Make("Breakable", x, 0);
                Scenes.Box(platform, 1, 1, true);
                platform.AddComponent<BreakablePlatform>();
            }
            // A coin overlaps the left platform; after walking right, Find returns the left one,
            // so only the platform the player reached is gone.
            Scenes.Coin(-3, 0).AddComponent<Rigidbody2D>().gravityScale = 0;
        });
        Assert.Equal(3f, GameObject.Find("Breakable").transform.position.x);
        Host.Hold(KeyCode.RightArrow);
        Host.Step(30);
        Assert.Equal(-3f, GameObject.Find("Breakable").transform.position.x);
    }
}
