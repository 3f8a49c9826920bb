/*
 * Drives light, sound, text and sprite effect scripts inside EmptyLevel scenes. Each test builds
 * its objects in the EmptyLevel callback and keeps them in captured locals. It then moves the
 * Player by hand, advances frames or seconds with Host, and asserts intensities, volumes, play
 * counts, alpha, positions and flips. Zone supplies the trigger areas the player is moved into,
 * and Tolerance lets pairs of floats match within 0.01 so fades need not land exactly.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

public class EffectTests : Game
{
    /// <summary>
    /// Creates a Light2D at the origin with a tag and a starting intensity; the cave test tags its
    /// sun WorldLight, and every other light stays Untagged.
    /// </summary>
    private static Light2D Light(string name, float intensity, string tag = "Untagged")
    {
        var light = Scenes.Make(name, 0, 0, null, typeof(Light2D));
        light.tag = tag;
        light.GetComponent<Light2D>().intensity = intensity;
        return light.GetComponent<Light2D>();
    }

    [Fact]
    public void CaveDimsTheWorldAndLightsThePlayerUntilTheyLeave()
    {
        Light2D world = null, own = null;
        EmptyLevel(() =>
        {
            world = Light("Sun", 1, "WorldLight");
            own = Light("PlayerLight", 0.8f);
            // The entry trigger at x=3 gets the player's own light and the exit sits at x=-3, so
            // the player at x=0 starts outside both.
            Zone("CaveIn", 3).AddComponent<PlayerLightInCave>().Set("_playerLightInCave", own);
            Zone("CaveOut", -3).AddComponent<ExitPlayerLightInCave>();
        });
        Host.Step(60);
        Assert.Equal((1f, 0f), (world.intensity, own.intensity), new Tolerance());
        Player.transform.position = new Vector3(3, 0, 0);
        Host.Step(60);
        Assert.True(Status.playerInCave);
        Assert.Equal((0f, 0.8f), (world.intensity, own.intensity), new Tolerance());
        Player.transform.position = new Vector3(-3, 0, 0);
        Host.Step(60);
        Assert.Equal((1f, 0f), (world.intensity, own.intensity), new Tolerance());
    }

    /// <summary>
    /// Each item may differ by less than 0.01; GetHashCode is constant, so only Equals decides a
    /// match.
    /// </summary>
    private class Tolerance : System.Collections.Generic.IEqualityComparer<(float, float)>
    {
        public bool Equals((float, float) a, (float, float) b) => Mathf.Abs(a.Item1 - b.Item1) < 0.01f && Mathf.Abs(a.Item2 - b.Item2) < 0.01f;
        public int GetHashCode((float, float) a) => 0;
    }

    [Fact]
    public void LightningFlashesThenThunderPlaysAndLightsPulse()
    {
        Light2D global = null, flash = null;
        AudioSource thunder = null;
        AudioClip clip = Host.Clip(2);
        EmptyLevel(() =>
        {
            global = Light("Global", 0.5f);
            var sky = Scenes.Make("Sky");
            thunder = Scenes.Sound(sky);
            sky.AddComponent<ThunderController>().Set("globalLight", global).Set("thunderSounds", new[] { clip });
            flash = Light("Flash", 0);
            flash.gameObject.AddComponent<Flash>();
        });
        // Times add up: the flash must read about 0.5 at 0.25 s and at 0.75 s, and be out by 1.15
        // s.
        Host.Seconds(0.25f);
        Assert.InRange(flash.intensity, 0.4f, 0.6f);
        Host.Seconds(0.5f);
        Assert.InRange(flash.intensity, 0.4f, 0.6f);
        Host.Seconds(0.4f);
        Assert.True(flash.intensity <= 0);
        // At 2.95 s the global light is back at 0.5 and the thunder is silent; by 3.35 s it plays
        // the one clip supplied.
        Host.Seconds(1.8f);
        Assert.Equal(0.5f, global.intensity, 2);
        Assert.False(thunder.isPlaying);
        Host.Seconds(0.4f);
        Assert.True(thunder.isPlaying);
        Assert.Same(clip, thunder.clip);
        Host.Seconds(0.5f);
        Assert.Equal(0.5f, global.intensity, 2);
    }

    [Fact]
    public void SoundsFollowThePlayerAndTextFadesInAndOut()
    {
        AudioSource fire = null, fading = null, once = null;
        TextMeshPro text = null, shadow = null;
        EmptyLevel(() =>
        {
            var camp = Scenes.Make("Camp", 20, 0);
            fire = Scenes.Sound(camp);
            fire.volume = 0;
            // The camp at x=20 has range 5 and volume 0.8; its source starts at 0, so it must stay
            // silent while the player is at the origin.
            camp.AddComponent<FireCamp>().Set("_range", 5f).Set("_soundVolume", 0.8f);
            var down = Zone("Down", 3);
            fading = Scenes.Sound(down);
            down.AddComponent<SoundVolumeDown>().Set("audioSource", fading).Set("targetVolume", 0.2f);
            var v = Zone("Once", 6);
            once = Scenes.Sound(v);
            v.AddComponent<PlaySoundV>().audioSource = once;
            (text, shadow) = (Scenes.Make("Sign", 0, 0, null, typeof(TextMeshPro)).GetComponent<TextMeshPro>(), Scenes.Make("Shadow", 0, 0, null, typeof(TextMeshPro)).GetComponent<TextMeshPro>());
            Zone("SignZone", 9).AddComponent<DynamicShowBasedOnTrigger>().Set("text", text).Set("textShadow", shadow);
        });
        Host.Step(30);
        Assert.Equal((0f, 1f, 0), (fire.volume, fading.volume, once.timesPlayed));
        Assert.True(text.alpha < 0.01f && shadow.alpha < 0.01f);

        // Moving through x=3, 6 and 9 with two frames at each gives every trigger a step to notice
        // the player, ending in the sign zone.
        foreach (var x in new[] { 3f, 6f, 9f })
        {
            Player.transform.position = new Vector3(x, 0, 0);
            Host.Step(2);
        }
        Host.Seconds(0.5f);
        Assert.True(text.alpha > 0.99f && shadow.alpha > 0.99f);
        Assert.Equal(1, once.timesPlayed);
        Assert.InRange(fading.volume, 0.21f, 0.9f);

        // Re-entering Once must not replay it; at x=17 the player is 3 units from the camp, inside
        // range 5, and out of the sign zone.
        Player.transform.position = new Vector3(6, 0, 0);
        Host.Step(2);
        Player.transform.position = new Vector3(17, 0, 0);
        Host.Seconds(2f);
        Assert.Equal(1, once.timesPlayed);
        Assert.Equal(0.8f, fire.volume, 2);
        Assert.True(text.alpha < 0.01f);
        Assert.InRange(fading.volume, 0.2f, 0.3f);
    }

    [Fact]
    public void EagleFliesSevenUnitsAndBackAndSpritesFaceThePlayer()
    {
        GameObject eagle = null;
        SpriteRenderer friend = null;
        EmptyLevel(() =>
        {
            // Starting at (10, 5), the eagle is expected near x=16 after 1 s, still facing right
            // at 1.3 s, and turned at 2.4 s with its height unchanged.
            eagle = Scenes.Make("Eagle", 10, 5);
            eagle.AddComponent<EagleMovement>();
            friend = Scenes.Make("Friend", 3, 0, null, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            friend.gameObject.AddComponent<AutoRotateToPlayer>();
        });
        Host.Seconds(1f);
        Assert.InRange(eagle.transform.position.x, 15.8f, 16.2f);
        Host.Seconds(0.3f);
        Assert.Equal(1f, eagle.transform.localScale.x);
        Assert.InRange(eagle.transform.position.x, 15f, 16.9f);
        Host.Seconds(1.1f);
        Assert.Equal(-1f, eagle.transform.localScale.x);
        Assert.Equal(5f, eagle.transform.position.y);
        // The friend at x=3 lies right of the player and is flipped; the player at x=5 puts it on
        // the left and unflips it.
        Assert.True(friend.flipX);
        Player.transform.position = new Vector3(5, 0, 0);
        Host.Step();
        Assert.False(friend.flipX);
    }
}
