/*
 * Plays loaded levels and checks the HUD and the end of a run: the HUD texts follow Status, the
 * countdown kills the player when it expires, and game over saves coins, artefact, damage and
 * health to PlayerPrefs, hides the HUD, disables and hides the player and shows the GameOver
 * object.
 */
using UnityEngine;
using Xunit;

public class StatusTests : Game
{
    [Fact]
    public void HudShowsTheRunAndTimeRunningOutKillsThePlayer()
    {
        NewGame("1");
        Status.Coins += 3;
        Host.Step();
        Assert.Equal(("3", "100"), (HudText("Coins"), HudText("Health")));
        var time = GameObject.Find("Time").GetComponent<TMPro.TextMeshProUGUI>();
        Assert.Equal("01:59", time.text);

        // A hundredth of a second runs out within two steps; health drops to zero or below and the
        // clock stops at 00:00 rather than going negative.
        Status.LevelTime = 0.01f;
        Host.Step(2);
        Assert.True(Status.PlayerHealth <= 0);
        Assert.True(Status.gameOver);
        Assert.Equal("00:00", time.text);
    }

    [Fact]
    public void GameOverSavesTheRunHidesTheHudAndShowsGameOver()
    {
        NewGame("2");
        Status.Coins = 7;
        Status.haveArtefactFromCave = true;
        Status.HitPlayer(40);
        // The saved health is 60, which does not count this lethal 100-point hit.
        Controller.TakeDamage(100, Player.transform.position - new Vector3(1, 0, 0), 0.5f, 50);
        Host.Step();

        Assert.Equal(7, PlayerPrefs.GetInt("Coins"));
        Assert.Equal(1, PlayerPrefs.GetInt("Artefact"));
        Assert.Equal((30, 15), (PlayerPrefs.GetInt("PlayerDamageStrongAttack"), PlayerPrefs.GetInt("PlayerDamageFastAttack")));
        Assert.Equal(60f, PlayerPrefs.GetFloat("Health"));
        Assert.False(GameObject.Find("HUD") != null);
        Assert.False(Controller.enabled);
        Assert.Equal(0f, Player.GetComponent<SpriteRenderer>().color.a);
        Assert.True(GameObject.Find("GameOver").activeSelf);
        // A second later the dead player is expected to be still, with no horizontal speed and at
        // y 0.
        Host.Seconds(1f);
        Assert.Equal((0f, 0f), (Body.linearVelocity.x, (float)System.Math.Round(Player.transform.position.y, 2)));
    }
}
