/*
 * Checks the world behaviours: camera follow and bounds, a camera scrolling at constant speed,
 * parallax wrapping, waypoint platforms and their editor helpers, falling platforms, timed
 * destroyers, damage zones and traps. Each test builds objects in a setup lambda, fills private
 * fields with Set, then advances time by steps or seconds and compares positions, Status and the
 * logged Debug.errors. The expected values are worked from the sizes and speeds set up in each
 * test.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

public class WorldTests : Game
{
    [Fact]
    public void CameraFollowsSmoothlyInsideItsBoundsAndTheScrollingCameraMovesRight()
    {
        CameraAlwaysMoving scrolling = null;
        EmptyLevel(() =>
        {
            RectTransform Side(float x, float y) => (RectTransform)Scenes.Make("Side", x, y, null, typeof(RectTransform)).transform;
            // Each side is a thin 2-unit rect, so its inner edge lies 1 unit in from its centre;
            // for example, the left side at -12 gives a limit at -11.
            var (left, right, top, bottom) = (Side(-12, 0), Side(45, 0), Side(0, 12), Side(0, -9));
            (left.sizeDelta, right.sizeDelta, top.sizeDelta, bottom.sizeDelta) = (new Vector2(2, 100), new Vector2(2, 100), new Vector2(100, 2), new Vector2(100, 2));
            Object.FindAnyObjectByType<CameraController>().Set("constraints", new Constraints { left = left, right = right, top = top, bottom = bottom });
            scrolling = Scenes.Make("Scrolling").AddComponent<CameraAlwaysMoving>().Set("speed", 3f);
        });
        var camera = GameObject.Find("Main Camera").transform;
        Player.transform.position = new Vector3(20, 0, 0);
        Host.Step();
        // After one step the camera has moved only partway toward x 20, which shows the follow is
        // smoothed.
        Assert.InRange(camera.position.x, 0.01f, 5f);
        Host.Seconds(2f);
        Assert.Equal(20f, camera.position.x, 1);
        Assert.Equal(0f, camera.position.y, 1);
        // Making the body kinematic stops gravity from pulling the player away from the far-off
        // target.
        Body.bodyType = RigidbodyType2D.Kinematic;
        Player.transform.position = new Vector3(-30, 30, 0);
        Host.Seconds(3f);
        // The camera's edge stops at the left limit of -11, so its centre sits half a view width,
        // 8.889, further in; the top limit of 11 less a half-height of 5 gives 6, a 16:9 view.
        Assert.Equal(-11f + 8.889f, camera.position.x, 2);
        Assert.Equal(11f - 5f, camera.position.y, 2);
        // The scrolling object moves right at 3 units per second from x 0.
        Assert.Equal(3f * Time.time, scrolling.transform.position.x, 3);
    }

    [Fact]
    public void ParallaxLayerMovesByItsFactorAndWrapsByASpriteWidth()
    {
        GameObject camera = null, layer = null;
        Host.Build(() =>
        {
            camera = Scenes.Make("Cam");
            layer = Scenes.Make("Layer", 7, -2, null, typeof(SpriteRenderer));
            layer.GetComponent<SpriteRenderer>().sprite = Host.Sprite(10, 5);
            layer.AddComponent<BackgroundParallax>().Set("Camera", camera).Set("ParallaxEffect", 0.5f).Set("moveInHorizontal", true);
        });
        camera.transform.position = new Vector3(4, 2, 0);
        Host.Step();
        // Layer moves by half the camera move: 7 + 4 × 0.5 = 9 and -2 + 2 × 0.5 = -1.
        Assert.Equal(new Vector3(9, -1, 0), layer.transform.position);
        camera.transform.position = new Vector3(40, 2, 0);
        Host.Step(2);
        // Half of a camera move to 40 puts the layer at 27, 13 behind the camera, which is more
        // than the sprite width of 10, so one width is added, giving 37.
        Assert.Equal(new Vector3(37, -1, 0), layer.transform.position);
    }

    private static PlatformController MovingPlatform(bool loop)
    {
        var root = Scenes.Make("Moving");
        var waypoints = Scenes.Make("Waypoints", 0, 0, root.transform);
        // The path runs from (0,0) to (4,0) to (4,4), relative to the root; at speed 4 each leg
        // takes one second.
        var path = new[] { (0, 0), (4, 0), (4, 4) }.Select(p => Scenes.Make("Waypoint", p.Item1, p.Item2, waypoints.transform).transform).ToArray();
        waypoints.AddComponent<WaypointSystem>();
        var platform = Scenes.Make("Platform", 0, 0, root.transform);
        Scenes.Box(platform, 2, 2, true);
        return platform.AddComponent<PlatformController>().Set("moveAcrossAllWaypoints", true).Set("speed", 4f)
            .Set("pathBasedOnWaypoints", path).Set("moveFromEndToStart", loop);
    }

    [Fact]
    public void MovingPlatformsGoBackAndForthOrRoundAndCarryTheirRiders()
    {
        PlatformController pingPong = null, loop = null, single = null;
        GameObject crate = null;
        EmptyLevel(() =>
        {
            (pingPong, loop, single) = (MovingPlatform(false), MovingPlatform(true), MovingPlatform(false));
            // This platform's path is cut to the single waypoint (4,0), so it must park there
            // without logging errors.
            single.Set("pathBasedOnWaypoints", new[] { single.Get<Transform[]>("pathBasedOnWaypoints")[1] });
            crate = Scenes.Make("Crate");
            crate.AddComponent<Rigidbody2D>().gravityScale = 0;
            Scenes.Box(crate, 1, 1, true);
        });
        loop.transform.parent.position = new Vector3(0, 10, 0);
        single.transform.parent.position = new Vector3(0, -10, 0);
        Host.Seconds(1f);
        // Both the player and the crate ride on the ping-pong platform, so they are parented to it
        // and carried to about x 4.
        Assert.Equal((pingPong.transform, pingPong.transform), (Player.transform.parent, crate.transform.parent));
        Assert.InRange(Player.transform.position.x, 3.5f, 4.5f);
        Player.transform.position = new Vector3(-20, 0, 0);
        crate.transform.position = new Vector3(-30, 0, 0);
        Host.Step(2);
        // Moving the riders off the platform clears their parent.
        Assert.Equal((null, null), (Player.transform.parent, crate.transform.parent));

        Host.Seconds(2f);
        // At 3 s the ping-pong platform has reached (4,4) and come back to near (4,0).
        Assert.InRange(pingPong.transform.position.x, 3.5f, 4.1f);
        Assert.InRange(pingPong.transform.position.y, 0f, 0.5f);
        // The looping platform goes straight from (4,4) back to (0,0); in its third second it
        // covers 4 of about 5.66 units, reaching about (1.17, 1.17) above its root at y 10.
        Assert.InRange(loop.transform.position.x, 0.5f, 2f);
        Assert.InRange(loop.transform.position.y, 10.5f, 12f);
        Assert.Equal(new Vector3(4, -10, 0), single.transform.position);
        Assert.Empty(Debug.errors);
        pingPong.SnapPositionToWaypoint(2);
        pingPong.SnapToWaypoint();
        Assert.Equal(new Vector3(4, 4, 0), pingPong.transform.position);
        pingPong.Set("moveAcrossAllWaypoints", false).UpdatePath();
        // With moveAcrossAllWaypoints off, UpdatePath leaves a single null entry.
        Assert.Null(Assert.Single(pingPong.Get<Transform[]>("pathBasedOnWaypoints")));
    }

    [Fact]
    public void EditorToolsDrawWaypointsAndPutPlatformsOnThem()
    {
        WaypointSystem waypoints = null;
        PlatformSystem platforms = null;
        Host.Layers("Ground");
        Host.Build(() =>
        {
            platforms = Scenes.Make("Platforms", 1, 2).AddComponent<PlatformSystem>();
            platforms.sprite = Host.Sprite(3, 1);
            waypoints = Scenes.Make("Waypoints", 0, 0, platforms.transform).AddComponent<WaypointSystem>();
        });
        waypoints.numberOfWaypoints = 4;
        waypoints.DrawCircle();
        // The waypoint system sits at (1,2), and waypoint 1 of the circle lands 2 units above it.
        Assert.Equal(new Vector3(1, 4, 0), waypoints.GetWaypoints()[1].position);
        waypoints.DrawLine();
        // DrawLine spaces the waypoints 2 apart, starting at the system's x.
        Assert.Equal(new[] { 1f, 3f, 5f, 7f }, waypoints.GetWaypoints().Select(w => w.position.x));
        waypoints.rotation = 90;
        waypoints.Rotate();
        Assert.Equal(new Vector3(-2, 3, 0), waypoints.GetWaypoints()[1].position);
        Host.DrawGizmos();
        // Four waypoints are joined by three gizmo lines.
        Assert.Equal(3, Gizmos.lines.Count);

        platforms.numberOfPlatforms = 5;
        platforms.CreatePlatforms();
        Assert.Equal("Number of platforms is greater than number of waypoints", Debug.errors.Single());
        platforms.numberOfPlatforms = 3;
        platforms.CreatePlatforms();
        // The platforms are placed three waypoints apart (indices 0, 3 and 6), so four waypoints,
        // and below also six, are too few, each logging this error and creating no platform.
        Assert.Equal("Total distance between platforms is greater than number of waypoints", Debug.errors.Last());
        waypoints.numberOfWaypoints = 6;
        waypoints.DrawLine();
        platforms.CreatePlatforms();
        Assert.Equal((3, 0), (Debug.errors.Count, platforms.GetComponentsInChildren<PlatformController>().Length));
        waypoints.numberOfWaypoints = 10;
        waypoints.DrawLine();
        platforms.CreatePlatforms();
        var made = platforms.GetComponentsInChildren<PlatformController>();
        // With ten waypoints 2 apart, the platforms land at x 1, 7 and 13, each with two
        // BoxCollider2Ds on the Ground layer.
        Assert.Equal(new[] { 1f, 7f, 13f }, made.Select(p => p.transform.position.x));
        Assert.Equal(2, made[0].GetComponents<BoxCollider2D>().Length);
        Assert.Equal(LayerMask.NameToLayer("Ground"), made[0].gameObject.layer);
        platforms.RemovePlatforms();
        Assert.Empty(platforms.GetComponentsInChildren<PlatformController>());
        // Removing the platforms leaves the waypoint system in place.
        Assert.NotNull(waypoints.gameObject);
    }

    [Fact]
    public void FallingPlatformShakesThenFallsAndTimedObjectsGo()
    {
        GameObject falling = null, timed = null, touched = null;
        EmptyLevel(() =>
        {
            falling = Scenes.Make("Falling", 10, 3);
            falling.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            Scenes.Box(falling, 3, 1);
            falling.AddComponent<FallingPlatform>();
            timed = Scenes.Make("Timed");
            timed.AddComponent<DestroyAfterTime>();
            touched = Zone("Touched", -3);
            touched.AddComponent<DestroyAfterTimeAfterTrigger>().Set("_timeToDestroy", 1f);
        });
        Player.transform.position = new Vector3(10, 5, 0);
        Host.Seconds(1f);
        // While the player stands on it, the platform shakes by 0.1 to either side of x 10.
        Assert.Contains(falling.transform.position.x, new[] { 9.9f, 10.1f });
        Assert.True(timed != null);
        Host.Seconds(1.1f);
        // The untimed object is still there after 1 s and gone by 2.1 s.
        Assert.True(timed == null);
        Assert.True(falling.transform.position.y < 2);
        Host.Seconds(12f);
        Assert.True(falling == null);

        Player.transform.position = new Vector3(-3, 0, 0);
        // The zone is destroyed 1 s after the player enters it: still there at 0.9 s, gone by 1.1
        // s.
        Host.Seconds(0.9f);
        Assert.True(touched != null);
        Host.Seconds(0.2f);
        Assert.True(touched == null);
    }

    [Fact]
    public void KillAreaHurtsEverySecondWhileTheStoneTrapKillsOnlyWhenNotRisingAndRocksReset()
    {
        GameObject trap = null, rock = null;
        EmptyLevel(() =>
        {
            Zone("Kill", -5, 2).AddComponent<KillArea>().Set("damage", 10f);
            trap = Zone("Trap", 5, 6);
            trap.AddComponent<SpriteRenderer>().sprite = Host.Sprite(2, 2);
            Scenes.Sound(trap);
            Zone("Stone", 5, 2).transform.SetParent(trap.transform);
            GameObject.Find("Stone").AddComponent<StoneUpDamage>();
            trap.AddComponent<TrapUpBehaviour>();
            rock = Scenes.Make("Rock", 30, 10);
            rock.AddComponent<Rigidbody2D>().gravityScale = 0;
            rock.AddComponent<FallingRockBehaviour>().Set("_destination", Scenes.Make("Down", 30, 5).transform).Set("_fallAcceleration", 5f);
        });
        Host.Seconds(1.5f);
        // The rock falls past its destination at y 5 within 1.5 s, then is back above 9 by 0.75 s
        // later.
        Assert.True(rock.transform.position.y < 5);
        Host.Seconds(0.75f);
        Assert.True(rock.transform.position.y > 9);

        Player.transform.position = new Vector3(-5, 0, 0);
        Host.Step(2);
        // The kill area does 10 damage as soon as the player enters and another 10 each second the
        // player stays.
        Assert.Equal(90f, Status.PlayerHealth);
        Host.Seconds(1.1f);
        Assert.Equal(80f, Status.PlayerHealth);
        Player.transform.position = new Vector3(1.5f, 0, 0);
        Host.Seconds(1f);
        // At x 1.5 the trap is not set off: no damage, and it stays at y 0.
        Assert.Equal((80f, 0f), (Status.PlayerHealth, trap.transform.position.y));

        Player.transform.position = new Vector3(2.6f, 0, 0);
        Host.Seconds(0.35f);
        // At x 2.6 the trap has begun to rise.
        Assert.InRange(trap.transform.position.y, 0.05f, 1.5f);
        Player.transform.position = new Vector3(5, 0, 0);
        Host.Step(2);
        // The stone does no damage while it is rising, but once it comes down under the player it
        // kills.
        Assert.Equal(80f, Status.PlayerHealth);
        Host.Seconds(0.6f);
        Assert.True(Status.PlayerHealth <= 0);

        Enemy enemy = null;
        // Setting _delayBeforeSimulation to 9 keeps the enemy in place, so the trap's stone kills
        // it too.
        Host.Build(() => enemy = Scenes.Enemy(5, 0, Scenes.Make("A", 4, 0).transform, Scenes.Make("B", 6, 0).transform).Set("_delayBeforeSimulation", 9f));
        Host.Seconds(1.5f);
        Assert.True(enemy.Get<float>("_health") <= 0);
    }
}
