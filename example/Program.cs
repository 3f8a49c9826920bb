using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the host's part that Unity does for the game: opens MainMenu, then reads lines of "KEYS FRAMES" (KeyCode
/// names joined by +, or - for none), holds those keys for that many frames and prints what the screen shows.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Host.Reset();
        Host.KeepPrefsIn("player.prefs");
        Scenes.Register();
        Host.Load("MainMenu");
        Console.WriteLine(Screen());
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) continue;
            Host.Hold(parts[0] == "-" ? new KeyCode[0] : parts[0].Split('+').Select(Enum.Parse<KeyCode>).ToArray());
            Host.Step(parts.Length > 1 ? int.Parse(parts[1]) : 1);
            Console.WriteLine(Screen());
        }
    }

    private static string Screen()
    {
        string screen = "scene " + SceneManager.GetActiveScene().name;
        var player = GameObject.Find("Player");
        if (player != null) screen += $" player {player.transform.position}";
        var status = GameObject.Find("GameStatus")?.GetComponent<GameStatus>();
        if (status == null || player == null) return screen;
        screen += $" health {status.PlayerHealth} coins {status.Coins} time {Math.Max(0, status.LevelTime):F1}";
        if (status.gameOver) screen += " game over";
        if (status.gamePaused) screen += " paused";
        return screen;
    }
}
