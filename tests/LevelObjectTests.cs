/*
 * Runs end-to-end checks of a hole's level objects: each test drives a GameHost to a hole through
 * World, scripted menu presses, taps and frame steps, then moves the ball or changes objects
 * directly and asserts on what follows. The checks read recorded sounds, particles, shader
 * keywords, PlayerPrefs, analytics events and the scene listing. Shader keywords, MasterAudio's
 * played sounds and GameAnalytics' events are static, so tests clear what they count before
 * acting. The timings assume frames of 1/30 s.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

public class LevelObjectTests
{
    // The third hole of the first course holds the level objects.
    private static GameHost ToWindyHole(string savedSecrets = null)
    {
        GameHost host = World.ToHoleSelector();
        // Saved secret progress has to be in PlayerPrefs before the hole loads so the hole reads
        // it on start; null leaves the stored value as it is.
        if (savedSecrets != null) PlayerPrefs.SetString("secrets_Halloween2017", savedSecrets);
        // Presses the menu button with argument 2, waits 30 frames, taps the middle of the default
        // 1280x720 screen, then lets the hole run for 120 frames.
        host.Run("press DotMenuButton.OnButtonPressed 2", "frames 30", "tap 640 360", "frames 120");
        // Drops sounds played on the way in, so Played counts only what the test itself causes.
        MasterAudio.PlayedSounds.Clear();
        return host;
    }

    private static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    private static int Played(string sound)
    {
        // Counts every play of that name since the last clear, so repeated plays add up.
        return MasterAudio.PlayedSounds.Count(s => s == sound);
    }

    private static int Playing()
    {
        // Counts variations playing on the SFX bus right now, not ever played, so a looping sound
        // shows up here while it runs and drops out once it stops.
        return MasterAudio.GetAllPlayingVariationsInBus("SFX").Count;
    }

    private static bool Over(Rect area, float x, float z)
    {
        // The Rect's y range is matched against world z, so the rect stands for the ground plane;
        // points on an edge count as inside.
        return x >= area.xMin && x <= area.xMax && z >= area.yMin && z <= area.yMax;
    }

    // The ball meets the trigger at position for a frame.
    private static void BallAt(GameHost host, Vector3 position)
    {
        Find<GolfBall>().transform.position = position;
        host.Run("frames 1");
    }

    [Fact]
    public void AWindmillCreaksWhenSlowAndLoopsItsSoundOnlyWhileFast()
    {
        GameHost host = ToWindyHole();
        Windmill mill = Find<Windmill>();
        // Very large acceleration and deceleration make each spin start and stop almost at once,
        // and equal minimum and maximum leave one value for each setting, so the times below can
        // be exact.
        mill.AccelRate = mill.DecelRate = 10000f;
        mill.MinDelay = mill.MaxDelay = 1f;
        mill.MinSpinDuration = mill.MaxSpinDuration = 4f;
        mill.MinSpinAngleSpeed = mill.MaxSpinAngleSpeed = 60f;
        // Drawn again: the next frame starts a spin of 4 s at 60 degrees a second.
        mill.enabled = false;
        mill.enabled = true;
        host.Run("frames 40");
        // 40 frames are 1.33 s, and 60 degrees a second over 1.33 s turns the vane about 80
        // degrees.
        Assert.InRange(Vector3.Angle(Vector3.up, mill.SpinTarget.localRotation * Vector3.up), 76f, 84f);
        host.Run("frames 60");
        // At frame 100 (3.33 s) the 4 s spin is still running: the slow spin has creaked once and
        // started no loop.
        Assert.Equal((1, 0), (Played("Windmill_Creak"), Played("Windmill_Loop")));

        // Then 1 s idle, and spins of 1 s at 120 with 1 s idle between.
        mill.MinSpinDuration = mill.MaxSpinDuration = 1f;
        mill.MinSpinAngleSpeed = mill.MaxSpinAngleSpeed = 120f;
        // At frame 160 (5.33 s) the first spin ended at 4 s and the idle second at 5 s, so a fast
        // spin is running and its loop is among the playing sounds.
        host.Run("frames 60");
        int playing = Playing();
        host.Run("frames 30");
        // At frame 190 (6.33 s) that 1 s spin ended at about 6 s, so its loop has stopped.
        Assert.Equal(playing - 1, Playing());
        host.Run("frames 30");
        // At frame 220 (7.33 s) the next fast spin started near 7 s after one idle second, which
        // gives a second loop; fast spins add no creak.
        Assert.Equal((1, 2), (Played("Windmill_Creak"), Played("Windmill_Loop")));
    }

    [Fact]
    public void WindGrowsWithHeightGustsAndSendsParticlesAcrossTheTerrain()
    {
        GameHost host = ToWindyHole();
        WindObject wind = WindObject.WindInstance;
        Vector3 force = wind.GetWindStrength(false);
        // The height checks below need force.z to be 7, since 3.5 is half of it.
        Assert.InRange(wind.GetWindStrength(true).z, 7f, 9.1f);
        // None at the ground, half halfway up (over 1 s), all above the top (over 0.5 s).
        Assert.Equal(new[] { 0f, 3.5f, 3.5f }, new[] { 0f, 1.5f, 5f }.Select(h => wind.GetResolvedWind(force, h, h > 3f ? 0.5f : 1f).z));

        int before = wind.WindParticles.particleCount;
        host.Run("frames 30");
        // The array is sized to the live count so GetParticles fills every slot and every element
        // checked is a real particle.
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[wind.WindParticles.particleCount];
        // Thirty frames add three or four particles.
        Assert.InRange(particles.Length - before, 3, 4);
        wind.WindParticles.GetParticles(particles);
        // Terrain bounds as x and z; Over matches each particle after moving it 7 units back along
        // z.
        Rect bounds = Find<Terrain>().GetBounds();
        // Over the terrain, pulled back upwind by the strength.
        Assert.All(particles, p => Assert.True(Over(bounds, p.position.x, p.position.z + 7f) && p.position.y >= 5f));
    }

    [Fact]
    public void ABallInTheAirIsBlownFromAboveItsLaunchHeight()
    {
        GameHost host = ToWindyHole();
        GolfBall ball = Find<GolfBall>();
        ball.transform.position += Vector3.up * 5f;
        ball.Launch(Vector3.right, 1f, false, false, false);
        host.Run("frames 10");
        // The 5 units raised before launch become the launch height, so after 10 frames the wind
        // has added nothing along z.
        Assert.Equal(0f, ball.RigidBody.velocity.z);
        // 3 units above the launch point is the top of the height range in the wind test, so
        // within 30 frames the ball takes up close to the full z strength.
        ball.transform.position += Vector3.up * 3f;
        host.Run("frames 30");
        Assert.InRange(ball.RigidBody.velocity.z, 6.5f, 9.1f);
    }

    [Fact]
    public void WaterTakesItsShaderSettingsOnItsOwnMaterialCopies()
    {
        // Keywords are global and static, so they are switched off first; then only the hole's
        // water can turn them on.
        Shader.DisableKeyword("WATER_WAVES");
        Shader.DisableKeyword("SCROLL_WATER");
        ToWindyHole();
        WaterBlockReplacement water = Find<WaterBlockReplacement>();
        Assert.True(Shader.IsKeywordEnabled("WATER_WAVES") && Shader.IsKeywordEnabled("SCROLL_WATER"));
        // Takes the sharedMaterial of the main, fringe and edge filters, which the water has set
        // from its own values.
        Material[] own = new[] { water.Filter, water.FringesFilter, water.EdgesFilter }.Select(f => f.GetComponent<Renderer>().sharedMaterial).ToArray();
        Assert.All(own, m => Assert.Equal((0.1f, 0.28f), (m.GetFloat("_WaveHeight"), m.GetFloat("_WaveSpeed"))));
        // Only the fringe material gets foam speed 0.3; the main and edge materials keep 0.
        Assert.Equal(new[] { 0f, 0.3f, 0f }, own.Select(m => m.GetFloat("_FoamSpeed")));

        WaterBlock prefab = Find<TerrainConfig>().TerrainTiles[3].Block;
        // The prefab's material still reads 0 wave height, so the placed water changed copies and
        // left the prefab's material as it was.
        Assert.Equal(0f, prefab.Replacement.Filter.GetComponent<Renderer>().sharedMaterial.GetFloat("_WaveHeight"));
        prefab.Replacement.UseWaves = false;
        Object.Instantiate(prefab);
        // A new water with waves off turns WATER_WAVES off again, so the keyword follows the
        // newest water rather than staying on.
        Assert.False(Shader.IsKeywordEnabled("WATER_WAVES"));
    }

    [Fact]
    public void AMovingBlockFollowsItsTerrain()
    {
        ToWindyHole();
        Transform block = Find<MovingBlock>().transform;
        Vector3 start = block.position;
        Find<Terrain>().transform.position += Vector3.one;
        // == on Vector3 allows an error of 1e-5, so small float drift from the parent chain still
        // passes.
        Assert.True(block.position == start + Vector3.one);
    }

    [Fact]
    public void OnlyTheBallSmashesTheCrateAndItsEffectPlaysOnAlone()
    {
        GameHost host = ToWindyHole();
        SmashObject crate = Find<SmashObject>();
        // A rigidbody with a sphere collider placed on the crate overlaps it for a frame but is
        // not the ball, so the crate must survive.
        GameObject pebble = new GameObject("Pebble", typeof(Rigidbody), typeof(SphereCollider));
        pebble.transform.position = crate.transform.position;
        host.Run("frames 1");
        Object.Destroy(pebble);
        // Unity's Object == treats a destroyed object as null, so this holds only while the crate
        // still exists.
        Assert.True(crate != null);

        // The effect is read first because the crate reference reads as null once it is smashed.
        ParticleGroup fx = crate.DestroyFx;
        BallAt(host, crate.transform.position);
        // The effect is detached to the scene root and keeps playing after its crate is gone.
        Assert.True(crate == null && fx != null && fx.transform.parent == null && fx.GetComponent<ParticleSystem>().isPlaying);
        Assert.DoesNotContain("SmashObject", host.Run("show"));
    }

    [Fact]
    public void AFoundSecretIsSavedAndSpawnsNoMore()
    {
        GameHost host = ToWindyHole();
        // Secrets carry ids; the one with id 0 is found first.
        SecretObject first = Object.FindObjectsOfType<SecretObject>().Single(s => s.Id == 0);
        ParticleGroup fx = first.DestroyFx;
        BallAt(host, first.transform.position);
        Assert.True(first == null && fx != null && fx.transform.parent == null && fx.GetComponent<ParticleSystem>().isPlaying);
        // Progress is one character per secret: after finding id 0 of two it reads 10.
        Assert.Equal("10", PlayerPrefs.GetString("secrets_Halloween2017"));

        // Reloading the same scene spawns only secrets not yet found, so id 1 is the only one
        // left.
        Engine.LoadScene(Engine.ActiveSceneName);
        host.Run("frames 1");
        Assert.Equal(1, Object.FindObjectsOfType<SecretObject>().Single().Id);
    }

    [Fact]
    public void SavedProgressLongerThanTheCountKeepsItsFindsAndTakesNewOnes()
    {
        GameHost host = ToWindyHole("1011");
        SecretObjectController secrets = Find<SecretObjectController>();
        // From 1011: character 0 is 1 (found), character 1 is 0 (not found), and characters past
        // the two secrets are ignored, so one is found.
        Assert.Equal((true, false, 1), (secrets.HasBeenFound(0), secrets.HasBeenFound(1), secrets.GetNumFound()));
        BallAt(host, Object.FindObjectsOfType<SecretObject>().Single().transform.position);
        // Saving writes one character per secret, so the trailing 11 of 1011 is dropped and 11 is
        // stored.
        Assert.Equal((2, "11"), (secrets.GetNumFound(), PlayerPrefs.GetString(secrets.SecretKey)));
    }

    [Fact]
    public void FindingEnoughSecretsUnlocksTheSecretHole()
    {
        // The event list is static, so it is cleared to check only this run's events.
        GameAnalytics.Events.Clear();
        GameHost host = ToWindyHole();
        SecretObjectController secrets = Find<SecretObjectController>();
        HoleData unlocked = null;
        // The second argument is the secret hole that winning unlocked; the handler keeps it for
        // the asserts.
        GameScene.OnHoleWon += (hole, secretHole) => unlocked = secretHole;
        // In id order the unlock must come exactly with id 1, the second and last secret, never
        // with id 0.
        foreach (SecretObject secret in Object.FindObjectsOfType<SecretObject>().OrderBy(s => s.Id))
        {
            BallAt(host, secret.transform.position);
            Assert.Equal(secret.Id == 1, unlocked != null);
        }
        // The unlocked hole is the controller's HoleToUnlock and is marked as found.
        Assert.True(unlocked == secrets.HoleToUnlock && unlocked.SecretFound);
        Assert.Equal("11", PlayerPrefs.GetString(secrets.SecretKey));
        // The event name joins secret_unlocked with the controller's save key.
        Assert.Contains(GameAnalytics.Events, e => e.Key == "secret_unlocked:secrets_Halloween2017");
    }

    [Fact]
    public void AFlagFlapsInTheWindWhileItShowsAndSecretEntrancesHideOutsideFreePlay()
    {
        ToWindyHole();
        // Hidden first so the playing count is taken without the flag's wind sound.
        GameScene.Instance.SetFlagActive(false);
        int playing = Playing();
        MasterAudio.PlayedSounds.Clear();
        GameScene.Instance.SetFlagActive(true);
        // The second call while already shown plays nothing more: one Flag_Wind and one more
        // playing sound in all.
        GameScene.Instance.SetFlagActive(true);
        Assert.Equal(("Flag_Wind", playing + 1), (MasterAudio.PlayedSounds.Single(), Playing()));
        GameScene.Instance.SetFlagActive(false);
        // Hiding the flag deactivates the pole and stops its sound.
        Assert.Equal((false, playing), (Find<GolfHole>().FlagPole.activeSelf, Playing()));
        // With no wind object, showing the flag again plays no sound.
        Object.DestroyImmediate(WindObject.WindInstance.gameObject);
        GameScene.Instance.SetFlagActive(true);
        Assert.Single(MasterAudio.PlayedSounds);

        Assert.True(Entrance().activeSelf);
        // Entrance builds a new object on each call, so this one is set up in championship mode.
        GameScene.Instance.InChampionshipMode = true;
        Assert.False(Entrance().activeSelf);
    }

    private static GameObject Entrance()
    {
        GameObject go = new GameObject("Entrance");
        // In Unity a component added to an inactive object gets Awake and OnEnable only on
        // SetActive(true), so SecretHole is already set when GolfHole starts.
        go.SetActive(false);
        go.AddComponent<GolfHole>().SecretHole = ScriptableObject.CreateInstance<HoleData>();
        go.SetActive(true);
        return go;
    }

    [Fact]
    public void ATreePlaysItsImpactWhereTheBallHitsAndItsBounceWhereSet()
    {
        ToWindyHole();
        TerrainProp tree = Find<TerrainProp>();
        Vector3 at = new Vector3(7.3f, 0.4f, 0.5f);
        tree.PlayImpact(at, Vector3.right * 3f);
        // The impact effect moves to the hit point and faces along the velocity, normalized: 3
        // units to the right gives forward (1, 0, 0).
        Assert.True(tree.ImpactFx.isPlaying && tree.ImpactFx.transform.position == at && tree.ImpactFx.transform.forward == Vector3.right);
        Vector3 placed = tree.BounceFx.transform.position;
        tree.PlayBounce(at, Vector3.back);
        // With RepositionBounceFx off the bounce plays where it was placed, not at the contact
        // point.
        Assert.True(tree.BounceFx.isPlaying && tree.BounceFx.transform.position == placed);
        tree.RepositionBounceFx = true;
        tree.PlayBounce(at, Vector3.back);
        // With it on, the bounce moves to the contact point.
        Assert.True(tree.BounceFx.transform.position == at);
    }

    [Fact]
    public void TheTerrainPlantsTuftsOnItsLongGrassTile()
    {
        ToWindyHole();
        ParticleSystem grass = Find<Terrain>().GrassParticles;
        ParticleSystem.Particle[] tufts = new ParticleSystem.Particle[6];
        // The long-grass tile gets exactly six tufts.
        Assert.Equal(6, grass.particleCount);
        // Through Over, Rect(1, 6, 1, 1) covers x 1 to 2 and world z 6 to 7; y must be 1 within
        // 1e-4.
        grass.GetParticles(tufts);
        // Half a unit above the tile's raised ground.
        Assert.All(tufts, t => Assert.True(Over(new Rect(1f, 6f, 1f, 1f), t.position.x, t.position.z) && Mathf.Abs(t.position.y - 1f) < 1e-4f));
    }

    [Fact]
    public void DisableUIInSceneRemovesTheScreenAFrameAfterItStarts()
    {
        GameHost host = World.ToFirstHole();
        new GameObject("NoUI").AddComponent<DisableUIInScene>();
        host.Run("frames 1");
        // One frame after being added, the component has started but the view is still there; it
        // goes on the next frame.
        Assert.NotNull(Find<InGameView>());
        host.Run("frames 1");
        Assert.Null(Find<InGameView>());
    }

    [Fact]
    public void RainSlowsAPuttOnTheWetGreen()
    {
        GameHost host = World.ToFirstHole();
        // On the first hole a putt at 2 units a second rolls 1 to 1.5 units.
        Assert.InRange(Putt(host), 1f, 1.5f);
        Engine.LoadScene("Course2Hole1");
        // Thirty frames let the second course's hole load and create its rain object.
        host.Run("frames 30");
        Assert.NotNull(RainObject.RainInstance);
        // On the wet green the same putt stops after 0.4 to 0.7 units.
        Assert.InRange(Putt(host), 0.4f, 0.7f);
    }

    // How far a putt of 2 units a second rolls.
    private static float Putt(GameHost host)
    {
        GolfBall ball = Find<GolfBall>();
        Vector3 start = ball.transform.position;
        ball.Launch(new Vector3(0f, 0f, 2f), 0.5f, true, false, false);
        host.Run("frames 150");
        // The ball must be resting after 150 frames (5 s), or the test fails before the distance
        // is measured.
        Assert.True(ball.IsResting());
        return Vector3.Distance(start, ball.transform.position);
    }
}
