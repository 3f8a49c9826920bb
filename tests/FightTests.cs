/*
 * Checks combat and checkpoint scripts in EmptyLevel scenes: a patrolling Enemy, a BossBehaviour
 * assembled by Boss, and the Chec, CheckpointController and CheckpointSystem components. Tests
 * move the Player, call TakeDamage or press keys, and switch _dodgeChance between 0 and 100 before
 * hits to force or prevent dodges. After fixed delays they read health, coins, positions, facing
 * and Slider values. Private fields are read back with Get to confirm delayed damage, bars and
 * summoned enemies.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FightTests : Game
{
    /// <summary>
    /// An enemy at x=30 patrolling between waypoints at 28 and 32, with _delayBeforeSimulation
    /// zeroed.
    /// </summary>
    private static Enemy PatrollingEnemy() =>
        Scenes.Enemy(30, 0, Scenes.Make("A", 28, 0).transform, Scenes.Make("B", 32, 0).transform).Set("_delayBeforeSimulation", 0f);

    [Fact]
    public void EnemyPatrolsChasesAttacksAtThreeQuartersOfTheClipIsHurtAndDies()
    {
        Enemy enemy = null;
        EmptyLevel(() => enemy = PatrollingEnemy());
        // Heading left toward 28 it faces -1; a second later it has turned toward 32 and faces 1.
        Host.Seconds(0.5f);
        Assert.InRange(enemy.transform.position.x, 28f, 29.9f);
        Assert.Equal(-1f, enemy.transform.localScale.x);
        Host.Seconds(1f);
        Assert.InRange(enemy.transform.position.x, 28.5f, 32f);
        Assert.Equal(1f, enemy.transform.localScale.x);

        Player.transform.position = new Vector3(26.5f, 0, 0);
        var animator = enemy.GetComponent<Animator>();
        // Steps one frame at a time, up to 300, until the Animator's Attack flag is set, so later
        // delays count from the start of the attack; by then the enemy should have stopped near
        // x=28.
        for (int i = 0; i < 300 && !animator.GetBool("Attack"); i++) Host.Step();
        Assert.InRange(enemy.transform.position.x, 27.5f, 28.1f);
        // The hit must not have landed 0.55 s into the attack but must have by 0.65 s, taking 100
        // down to 90.
        Host.Seconds(0.55f);
        Assert.Equal(100f, Status.PlayerHealth);
        Host.Seconds(0.1f);
        Assert.Equal(90f, Status.PlayerHealth);

        Player.transform.position = new Vector3(10, 0, 0);
        Host.Seconds(1.5f);
        // With the player left at x=10, the hit pushes the enemy toward +x at once, but health
        // still reads 100 two frames later and only drops to 40 by 0.2 s; the slider shows 40/100
        // = 0.4.
        enemy.TakeDamage(60);
        Host.Step(2);
        Assert.True(enemy.GetComponent<Rigidbody2D>().linearVelocity.x > 0);
        Assert.Equal(100f, enemy.Get<float>("_health"));
        Host.Seconds(0.2f);
        Assert.Equal(40f, enemy.Get<float>("_health"));
        Assert.Equal(0.4f, enemy.Get<Slider>("slider").value, 3);

        // The second 60 kills it from 40 and pays 30 coins; a third hit must not pay again, and
        // within 0.5 s the object is destroyed, which Unity's == reports as null.
        enemy.TakeDamage(60);
        Host.Seconds(0.2f);
        Assert.Equal(30, Status.Coins);
        Assert.True(enemy != null);
        enemy.TakeDamage(60);
        Host.Seconds(0.2f);
        Assert.Equal(30, Status.Coins);
        Host.Seconds(0.5f);
        Assert.True(enemy == null);
    }

    [Fact]
    public void EnemyPatrolsAllItsWaypointsFromTheOneItStandsOn()
    {
        Enemy enemy = null;
        // Starting on the middle waypoint at 32, the enemy reaches 30 within a second, then by 3.5
        // s is between 32.5 and 33.5 facing -1.
        EmptyLevel(() => enemy = Scenes.Enemy(32, 0, new[] { 30f, 32f, 34f }.Select(x => Scenes.Make("W", x, 0).transform).ToArray())
            .Set("_delayBeforeSimulation", 0f));
        Host.Seconds(1f);
        Assert.InRange(enemy.transform.position.x, 30f, 30.2f);
        Host.Seconds(2.5f);
        Assert.InRange(enemy.transform.position.x, 32.5f, 33.5f);
        Assert.Equal(-1f, enemy.transform.localScale.x);
    }

    /// <summary>
    /// Builds a boss at x=40 with teleport spots at 40, 50 and 60. Each spot has a first waypoint 2
    /// units left and a second 2 units right. The sword collider starts disabled, and a bare enemy
    /// prefab is the summon template.
    /// </summary>
    private static BossBehaviour Boss(GameObject gameOverDialog, Animator level)
    {
        var locations = new List<GameObject> { Scenes.Make("L0", 40, 0), Scenes.Make("L1", 50, 0), Scenes.Make("L2", 60, 0) };
        var enemyPrefab = Host.Prefab(Scenes.Enemy(0, 0, null).gameObject);
        var dialogue = Scenes.Make("DialogueSystem", 0, 0, null, typeof(Canvas), typeof(AudioSource));
        Scenes.Text("Text", dialogue.transform);
        dialogue.AddComponent<DialogueSystem>().Set("HUD", GameObject.Find("HUD"));
        var boss = Scenes.Make("Boss", 40, 0, null, typeof(SpriteRenderer), typeof(Animator));
        boss.tag = "Boss";
        Scenes.Box(boss, 2, 2, true);
        boss.AddComponent<Rigidbody2D>().gravityScale = 0;
        var bar = Scenes.Make("Bar", 40, 2, boss.transform);
        var sword = Scenes.Make("BossSword", 39, 0, boss.transform);
        Scenes.Box(sword, 1, 1, true).enabled = false;
        sword.AddComponent<BossSword>();
        return boss.AddComponent<BossBehaviour>().Set("_teleportLocations", locations)
            .Set("_waypointsForEachLocation", locations.Select(l => Scenes.Make("W1", l.transform.position.x - 2, 0)).ToList())
            .Set("_waypointsForEachLocation2", locations.Select(l => Scenes.Make("W2", l.transform.position.x + 2, 0)).ToList())
            .Set("_attackAnimation", Host.Animation(0.5f)).Set("_deadAnimation", Host.Animation(0.5f))
            .Set("_getHitAnimation", Host.Animation(0.2f)).Set("_teleportAnimation", Host.Animation(0.4f))
            .Set("_healthBar", Scenes.Make("Health", 40, 2, bar.transform, typeof(Slider)).GetComponent<Slider>())
            .Set("_healthBarBackground", Scenes.Make("Trail", 40, 2, bar.transform, typeof(Slider)).GetComponent<Slider>())
            .Set("_getHitSound", Scenes.Sound(boss)).Set("_attackSound", Scenes.Sound(boss)).Set("_teleportSound", Scenes.Sound(boss))
            .Set("enemyPrefab", enemyPrefab).Set("_gameOverDialog", gameOverDialog).Set("_levelAnimator", level);
    }

    [Fact]
    public void BossAttacksDodgesTakesHitsTeleportsSummonsAndDies()
    {
        BossBehaviour boss = null;
        var dialog = (GameObject)null;
        Animator level = null;
        EmptyLevel(() =>
        {
            dialog = Scenes.Make("BossDialog");
            dialog.SetActive(false);
            level = Scenes.Make("Level", 0, 0, null, typeof(Animator)).GetComponent<Animator>();
            boss = Boss(dialog, level);
        });
        // Half a unit from the boss, the player draws an attack within five frames; the test
        // enables the sword collider so the hit registers, costing 12 health.
        Player.transform.position = new Vector3(39.5f, 0, 0);
        Host.Step(5);
        Assert.True(boss.IsAttacking);
        GameObject.Find("BossSword").GetComponent<BoxCollider2D>().enabled = true;
        Host.Step(2);
        Assert.True(boss.hitPlayer);
        Host.Seconds(0.5f);
        Assert.Equal(88f, Status.PlayerHealth);

        Player.transform.position = new Vector3(30, 0, 0);
        Host.Seconds(1f);
        // With dodge chance 100 the hit is ignored and health stays at 1000.
        boss.Set("_dodgeChance", 100f).TakeDamage(50);
        Assert.Equal(1000f, boss.Health);
        Host.Seconds(0.6f);
        boss.Set("_dodgeChance", 0f);
        Status.PlayerDamageFastAttack = 50;
        // A fast attack of 50 pressed with H at x=38.2 lands: 1000 - 50 = 950; two direct hits
        // then give 850 and a bar of 850/1000 = 0.85.
        Player.transform.position = new Vector3(38.2f, 0, 0);
        Host.Press(KeyCode.H);
        Host.Seconds(0.3f);
        Assert.Equal(950f, boss.Health);
        Player.transform.position = new Vector3(30, 0, 0);
        for (int i = 0; i < 2; i++)
        {
            boss.TakeDamage(50);
            Host.Seconds(0.3f);
        }
        Assert.Equal(850f, boss.Health);
        Assert.Equal(0.85f, boss.Get<Slider>("_healthBar").value, 3);
        boss.Set("_dodgeChance", 100f).TakeDamage(50);
        Host.Seconds(0.6f);
        Assert.Equal(40f, boss.transform.position.x);

        // After 100 more damage (750 left), a dodge moves the boss to x=40 or 60 and summons one
        // enemy, whose first waypoint is the 38 built for the spot at 40.
        boss.Set("_dodgeChance", 0f).TakeDamage(100);
        Host.Seconds(0.3f);
        boss.Set("_dodgeChance", 100f).TakeDamage(50);
        Host.Seconds(0.5f);
        Assert.Contains(boss.transform.position.x, new[] { 40f, 60f });
        var summoned = Assert.Single(boss.Get<List<GameObject>>("_spawnedEnemies"));
        Assert.Equal(38f, Host.Get<Transform[]>(summoned.GetComponent<Enemy>(), "waypoints")[0].position.x);

        Host.Seconds(1f);
        // 900 exceeds the remaining 750: the dialog opens and the game pauses, and 1.1 s later the
        // level animator is in EndGame and the boss is inactive.
        boss.Set("_dodgeChance", 0f).TakeDamage(900);
        Host.Seconds(0.6f);
        Assert.True(dialog.activeSelf);
        Assert.True(Status.gamePaused);
        Host.Seconds(1.1f);
        Assert.Equal("EndGame", level.stateName);
        Assert.False(boss.gameObject.activeSelf);
    }

    [Fact]
    public void CheckpointsKeepTheLatestNewOneAndRestoreItsObjectOrTheBoss()
    {
        BossBehaviour boss = null;
        EmptyLevel(() =>
        {
            var gameOver = Scenes.Make("CheckpointGameOver");
            Scenes.Make("CheckpointSystem").AddComponent<CheckpointSystem>().Set("_gameOver", gameOver);
            var crate = Host.Prefab(new GameObject("Crate"));
            // Checkpoints at x=3 (number 2) and x=6 (number 1) each restore a crate at a spot 5
            // units above them; the final one at x=40 restores the boss at x=45.
            foreach (var (x, number) in new[] { (3f, 2), (6f, 1) })
            {
                var checkpoint = Scenes.Make("Checkpoint" + number, x, 0);
                Scenes.Box(checkpoint, 1, 3, true);
                checkpoint.AddComponent<Chec>().Set("_objectToRestore", Scenes.Make("Spot", x, 5)).Set("_objectPrefab", crate);
                checkpoint.AddComponent<CheckpointController>().Set("checkpointNumber", number);
            }
            var final = Scenes.Make("Final", 40, 0);
            Scenes.Box(final, 1, 3, true);
            final.AddComponent<Chec>().Set("_objectToRestore", Scenes.Make("BossSpot", 45, 0)).Set("isFinalCheckpoint", true);
            boss = Boss(gameOver, null);
        });
        var checkpoints = Object.FindAnyObjectByType<CheckpointSystem>();
        // Walking right for 1.2 s then left for 1.5 s crosses both checkpoints twice and ends left
        // of x=2, with the status reporting the one at x=3.
        Host.Hold(KeyCode.RightArrow);
        Host.Seconds(1.2f);
        Host.Hold(KeyCode.LeftArrow);
        Host.Seconds(1.5f);
        Assert.True(Player.transform.position.x < 2);
        Assert.Equal(3f, Status.GetCurrentCheckpoint().position.x);

        Host.Hold();
        // Loading puts the player at x=6 and spawns a crate clone at (6, 5).
        checkpoints.LoadLastCheckpoint();
        Assert.Equal(6f, Player.transform.position.x);
        var crate = GameObject.Find("Crate(Clone)");
        Assert.Equal(new Vector3(6, 5, 0), crate.transform.position);

        // At the final checkpoint the boss is damaged and moved; loading must give back 1000
        // health and x=45.
        Player.transform.position = new Vector3(40, 0, 0);
        boss.Set("_dodgeChance", 0f);
        Host.Step(2);
        boss.TakeDamage(100);
        boss.transform.position = new Vector3(60, 0, 0);
        Host.Step();
        checkpoints.LoadLastCheckpoint();
        Assert.Equal((1000f, 45f), (boss.Health, boss.transform.position.x));
    }
}
