/*
 * Drives the player with held and pressed keys in a test level and checks running, jumping, wall
 * sliding, dashing, attacks, knockback and pick-ups by reading the Rigidbody2D, the transform and
 * Status afterwards. Expected ground speeds are the target speed minus FrictionStep, because the
 * velocity is read after a physics step in which friction has already acted. Tests advance a fixed
 * number of steps or seconds, so their thresholds are tied to the step length used in
 * FrictionStep.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

public class PlayerTests : Game
{
    // What friction takes from the speed of a body resting on the ground in one physics step.
    private const float FrictionStep = 0.4f * 9.81f * 0.02f;

    [Fact]
    public void RunsTowardNineAndTurnsRound()
    {
        EmptyLevel();
        Host.Hold(KeyCode.RightArrow);
        Host.Step(6);
        // After only six steps the speed is expected to lie between 1 and 8, which shows the
        // player speeds up over several steps rather than jumping straight to full speed.
        float early = Body.linearVelocity.x;
        Assert.InRange(early, 1f, 8f);
        Host.Step(30);
        // 9 minus 0.4 × 9.81 × 0.02 = 0.07848 gives 8.92152, compared to four decimals.
        Assert.Equal(9f - FrictionStep, Body.linearVelocity.x, 4);
        Assert.True(Player.transform.position.x > 2);
        Assert.Equal(1f, Player.transform.localScale.x);
        Assert.True(Controller.IsMoving);

        // localScale.x is the facing: 1 while moving right, and it flips to -1 within two steps of
        // holding left.
        Host.Hold(KeyCode.LeftArrow);
        Host.Step(2);
        Assert.Equal(-1f, Player.transform.localScale.x);
    }

    [Fact]
    public void JumpsJumpsAgainInTheAirFallsAndLands()
    {
        EmptyLevel();
        Host.Press(KeyCode.Space);
        Host.Step(8);
        float firstHeight = Player.transform.position.y;
        Assert.True(firstHeight > 1f);
        Assert.False(Controller.isGrounded());

        // A second Space press in mid-air must lift the player at least 0.5 above the first jump's
        // height.
        Host.Press(KeyCode.Space);
        Host.Step(8);
        Assert.True(Player.transform.position.y > firstHeight + 0.5f);

        Host.Step(40);
        Assert.True(Controller.isGrounded());
        Assert.False(Controller.IsFalling());
        Assert.Equal(0f, Player.transform.position.y, 2);
        // Once the player has landed, gravityScale is expected to be 8.
        Assert.Equal(8f, Body.gravityScale);
    }

    [Fact]
    public void SlidesSlowlyDownAWallAndJumpsAwayFromIt()
    {
        // The wall's collider is resized to 1 by 20, so it stays beside the player for the whole
        // slide.
        EmptyLevel(() => Scenes.Ground(1.5f, 5, 1, "Wall").GetComponent<BoxCollider2D>().size = new Vector2(1, 20));
        Player.transform.position = new Vector3(0.5f, 8, 0);
        Host.Step(20);
        float y = Player.transform.position.y;
        Host.Step(30);
        // Over 30 steps the player may drop only between 0.2 and 1.5, much slower than a free
        // fall.
        Assert.InRange(y - Player.transform.position.y, 0.2f, 1.5f);
        Assert.InRange(Body.linearVelocity.y, -2.5f, -0.8f);

        // Jumping off the wall moves the player left, away from it, and turns the player to face
        // left.
        Host.Press(KeyCode.Space);
        Host.Step(5);
        Assert.True(Player.transform.position.x < -0.5f);
        Assert.True(Player.transform.position.y > y);
        Assert.Equal(-1f, Player.transform.localScale.x);
    }

    [Fact]
    public void DashesSidewaysAtTwentyFiveDownAtFiftyAndWaitsForTheNext()
    {
        EmptyLevel();
        Host.Hold(KeyCode.RightArrow, KeyCode.LeftShift);
        Host.Step(2);
        // A dash while holding right sets the speed to 25, less one step of friction.
        Assert.Equal(25f - FrictionStep, Body.linearVelocity.x, 4);
        Host.Hold();
        Host.Seconds(0.4f);
        // 0.4 s after the first dash, a second dash must not yet reach 25.
        Host.Hold(KeyCode.LeftShift);
        Host.Step(2);
        Assert.NotEqual(25f, Body.linearVelocity.x);

        Host.Hold();
        // Lifting the player to y 20 puts it in the air, where Shift alone dashes straight down at
        // about 50.
        Player.transform.position = new Vector3(0, 20, 0);
        Host.Seconds(0.5f);
        Host.Hold(KeyCode.LeftShift);
        Host.Step(3);
        Assert.InRange(Body.linearVelocity.y, -52f, -45f);
        Assert.Equal(0f, Body.linearVelocity.x);
    }

    [Fact]
    public void FastAndStrongAttacksHitTheEnemyForTheirDamage()
    {
        NewGame("1");
        Player.transform.position = new Vector3(14.6f, 0, 0);
        var enemy = Object.FindAnyObjectByType<Enemy>();
        Host.Press(KeyCode.H);
        Host.Seconds(0.3f);
        // H is expected to take 25 from the enemy's health and G a further 50, leaving 25; the
        // player can still run left afterwards.
        Assert.Equal(75f, enemy.Get<float>("_health"));

        Host.Press(KeyCode.G);
        Host.Seconds(0.3f);
        Assert.Equal(25f, enemy.Get<float>("_health"));
        Host.Hold(KeyCode.LeftArrow);
        Host.Step(10);
        Assert.True(Body.linearVelocity.x < 0);
    }

    [Fact]
    public void EnemyContactHurtsPushesAwayAndControlComesBackAfterTheKnockback()
    {
        // The enemy sits just left of the player and patrols between x -5 and -3, so walking left
        // reaches it within three steps.
        EmptyLevel(() => Scenes.Enemy(-1.1f, 0, Scenes.Make("A", -5, 0).transform, Scenes.Make("B", -3, 0).transform));
        Host.Hold(KeyCode.LeftArrow);
        Host.Step(3);
        Assert.Equal(98f, Status.PlayerHealth);
        // The hit costs 2 health and pushes the player right, against the held key.
        Assert.True(Body.linearVelocity.x > 0);

        // After 0.55 s the held left key controls the player again.
        Host.Seconds(0.55f);
        Assert.True(Body.linearVelocity.x < 0);
    }

    [Fact]
    public void PickUpsAddCoinsHealGiveTheKeyAndTheArtefact()
    {
        var message = (GameObject)null;
        EmptyLevel(() =>
        {
            Scenes.Coin(2, 0);
            var heart = Scenes.Make("Heart", 4, 0);
            Scenes.Box(heart, 0.5f, 0.5f, true);
            heart.AddComponent<HeartBehaviour>();
            var key = Scenes.Make("Key", 6, 0, null, typeof(SpriteRenderer));
            Scenes.Box(key, 0.5f, 0.5f, true);
            Scenes.Sound(key);
            Scenes.Make("KeyLight", 6, 0, key.transform, typeof(Light2D));
            key.AddComponent<KeyBehaviour>().Set("_keyID", 3);
            message = Scenes.Make("Message");
            message.SetActive(false);
            var artefact = Scenes.Make("Artefact", 8, 0, null, typeof(SpriteRenderer));
            Scenes.Box(artefact, 0.5f, 0.5f, true);
            Scenes.Sound(artefact);
            artefact.AddComponent<ArtefactFromCave>().Set("message", message);
        });
        // Running right collects the coin at x 2 and the heart at 4; the heart raises health from
        // 340 to 350.
        Status.PlayerHealth = 340;
        Host.Hold(KeyCode.RightArrow);
        Host.Step(30);
        Assert.Equal(1, Status.Coins);
        Assert.Equal("1", HudText("Coins"));
        Assert.Null(GameObject.Find("Coin"));
        Assert.Equal(350f, Status.PlayerHealth);
        Host.Step(30);
        // Only the key's ID of 3 is recorded.
        Assert.True(Status.HasKey(3));
        Assert.False(Status.HasKey(2));
        Assert.True(Status.haveArtefactFromCave);
        Assert.True(message.activeSelf);
    }
}
