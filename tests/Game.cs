using System;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts every test afresh on the stand-in: a new game from the main menu, as a player starts one, into the
/// example's Level1, or an empty scene for a test to fill.
/// </summary>
public abstract class Game
{
    protected Game()
    {
        Host.Reset();
        Scenes.Register();
    }

    protected static GameStatus Status => GameObject.Find("GameStatus").GetComponent<GameStatus>();
    protected static GameObject Player => GameObject.Find("Player");
    protected static PlayerController Controller => Player.GetComponent<PlayerController>();
    protected static Rigidbody2D Body => Player.GetComponent<Rigidbody2D>();
    protected static string HudText(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

    // An object with a trigger the player walks into.
    protected static GameObject Zone(string name, float x, float width = 1)
    {
        var zone = Scenes.Make(name, x, 0);
        Scenes.Box(zone, width, 2, true);
        return zone;
    }

    protected static void NewGame(string mode = "1")
    {
        Host.Load("MainMenu");
        UnityEngine.Object.FindAnyObjectByType<MainMenuButtonCallbacks>().StartNewGame(mode);
        Host.Step(2);
    }

    // An empty scene with GameStatus and the Player, the two objects most scripts look up.
    protected static void EmptyLevel(Action build = null)
    {
        PlayerPrefs.SetFloat("Health0", 100);
        PlayerPrefs.SetFloat("LevelTime0", 100);
        Host.Build(() =>
        {
            var hud = Scenes.Make("HUD").transform;
            var gameOver = Scenes.Make("GameOver");
            gameOver.SetActive(false);
            var statusObject = Scenes.Make("GameStatus");
            statusObject.tag = "GameStatus";
            statusObject.AddComponent<GameStatus>().Set("hitSound", Scenes.Sound(statusObject)).Set("GameOver", gameOver)
                .Set("_healthTextReference", Scenes.Text("Health", hud)).Set("_coinsTextReference", Scenes.Text("Coins", hud));
            Scenes.Player(0, 0);
            Scenes.MainCamera();
            Scenes.Ground(0, -1.5f, 200);
            build?.Invoke();
        });
        Host.Step();
    }
}
