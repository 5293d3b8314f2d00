/*
 * xUnit tests that load a scene, drive it with scripted command strings passed to Play, and then
 * check where player shots, drops, life pieces, movers and the camera end up, along with the
 * statics on Gsm, ChainBehaviour and ObjectPooler. Each test first loads a scene with Stage() or
 * EngineHost.LoadScene(1), may change a component or prefab before time moves, and only then plays
 * commands such as wait, hold, press, axis, put and send. The helpers read state back through
 * Unity's FindObjectsOfType, which returns only active objects, so pooled objects that have been
 * deactivated drop out of every count.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShipTests : GameTest
{
    /// <summary>
    /// Prefix for send commands aimed at the "Layer One Manager" object; the method name and any
    /// argument follow, as in Lom + "SpawnPrefab 2".
    /// </summary>
    const string Lom = "send \"Layer One Manager\" ";

    /// <summary>
    /// Keeps only shots with no parent, so clones that still sit under some other object are not
    /// counted as fired main shots.
    /// </summary>
    static ShootForward[] MainShots() =>
        Object.FindObjectsOfType<ShootForward>().Where(s => s.name == "PlayerShot(Clone)" && s.transform.parent == null).ToArray();

    /// <summary>
    /// Matches names exactly, and because inactive objects are skipped, a pooled clone counts only
    /// while it is switched on.
    /// </summary>
    static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

    /// <summary>
    /// Compares by distance rather than per axis, so a tolerance of 0.01 bounds the whole 3D error,
    /// and the failure message shows both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float within = 0.01f) =>
        Assert.True(Vector3.Distance(expected, actual) < within, expected + " != " + actual);

    [Fact]
    public void MainShotFiresOncePerCooldownWithinClampAndHandsOverOnFocus()
    {
        Stage();
        Play("axis \"Aim Horizontal\" -1", "wait 0.4");
        ShootForward[] shots = MainShots();
        // After 0.4 s with the aim pushed fully left, the test expects exactly four live main
        // shots.
        Assert.Equal(4, shots.Length);
        Transform shot = shots[0].transform;
        // An aim of -1 does not tilt the shot any further than 45 degrees.
        Assert.Equal(45f, shot.eulerAngles.z, 3);
        Vector3 at = shot.position;
        Play("wait 0.02");
        // In 0.02 s the shot moves 0.6 units along its own up vector, which is 30 units per
        // second.
        Near(at + shot.up * 0.6f, shot.position, 0.001f);
        Play("hold Focus", "wait 0.6");
        // Holding Focus takes main shots off screen and puts Focus Shot clones in their place.
        Assert.Empty(MainShots());
        Assert.NotEqual(0, Count("Focus Shot(Clone)"));
        Play("release Focus", "hold \"Travis Scott\"", "wait 0.1");
        // With the fire input held, every main shot keeps the identity rotation even though the
        // aim axis was left at -1.
        Assert.All(MainShots(), s => Assert.Equal(Quaternion.identity, s.transform.rotation));
        Assert.NotEmpty(MainShots());
    }

    [Fact]
    public void BombTurretIgnoresAimAndFiresStraightUpWhileTravisScottIsHeld()
    {
        Stage();
        Get<TurretShoot>("Main Turret").isBomb = true; // the example's ship has no bomb turret
        Play("axis \"Aim Horizontal\" -1", "wait 0.4");
        // Once isBomb is set, aiming alone produces no main shots; they appear only while the fire
        // input is held.
        Assert.Empty(MainShots());
        Play("hold \"Travis Scott\"", "wait 0.1");
        Assert.NotEmpty(MainShots());
        Assert.All(MainShots(), s => Assert.Equal(Quaternion.identity, s.transform.rotation));
    }

    [Fact]
    public void MainShotReusedAfterTheFamiliarFiredItFliesFromTheMuzzleAtTheClampedAngle()
    {
        Stage();
        // Three seconds of Focus plus fire let the familiar use up the pooled main shots; the next
        // shot taken from the pool must then start again at the muzzle.
        Play("hold Focus", "hold \"Travis Scott\"", "wait 3", "release Focus", "release \"Travis Scott\"", "axis \"Aim Horizontal\" -1", "wait 0.08");
        Transform shot = Assert.Single(MainShots()).transform;
        Assert.Equal(45f, shot.eulerAngles.z, 3);
        // At 30 units per second, 0.08 s gives 2.4 units along the shot's up vector from the Main
        // Turret position.
        Near(Find("Main Turret").transform.position + shot.up * 2.4f, shot.position);
    }

    [Fact]
    public void ShotHittingAnEnemyAddsToChainSpawnsHitFxAndGoesBackToPool()
    {
        Stage();
        Play("wait 0.6", "press \"Travis Scott\"");
        GameObject shot = MainShots()[0].gameObject;
        Play("wait 0.54");
        // A single hit adds 0.1 to the chain and takes the Curfew Core from 300 to 299 health.
        Assert.Equal(0.1f, ChainBehaviour.cB.chain, 4);
        Assert.Equal(299, Get<EnemyBehaviour>("Curfew Core").currentHealth);
        // The shot is deactivated rather than destroyed, so the shot object is still there to
        // check.
        Assert.False(shot.activeSelf);
        Assert.True(Find("Hit Fx(Clone)").activeSelf);
    }

    [Fact]
    public void PoolPlacesTheNextCopyAndReusesTheOldest()
    {
        Stage();
        ObjectPooler pool = ObjectPooler.oP;
        GameObject a = pool.SpawnFromPool("Nuke Fx", Vector3.one, Quaternion.identity);
        GameObject b = pool.SpawnFromPool("Nuke Fx", Vector3.zero, Quaternion.identity);
        // A second spawn while the first copy is still active hands out a different copy.
        Assert.NotSame(a, b);
        Assert.Equal(Vector3.one, a.transform.position);
        a.SetActive(false);
        // A deactivated copy comes back from the pool as the same object, switched on again and
        // given the new position and rotation.
        Assert.Same(a, pool.SpawnFromPool("Nuke Fx", Vector3.up, Quaternion.Euler(0f, 0f, 90f)));
        Assert.True(a.activeSelf);
        Assert.Equal(Vector3.up, a.transform.position);
        Assert.Equal(90f, a.transform.eulerAngles.z, 3);
        // The next spawn after that returns b, the older copy, even though b is still active.
        Assert.Same(b, pool.SpawnFromPool("Nuke Fx", Vector3.one, Quaternion.identity));
        // An unknown tag makes the pooler return null instead of throwing.
        Assert.Null(pool.SpawnFromPool("Nope", Vector3.one, Quaternion.identity));
    }

    [Fact]
    public void DropsDriftHomeOnPocAndGoCollectedOrAtTheEdge()
    {
        Stage();
        Play("send \"Curfew Enforcers\" DealDamage 300");
        Transform pow = Find("Pow Item(Clone)").transform, score = Find("Score Item(Clone)").transform;
        // Killing the Curfew Enforcers drops one Pow Item and one Score Item, and both are tracked
        // in Gsm.spawnedItems.
        Assert.Equal(2, Gsm.spawnedItems.Count);
        float y = pow.position.y;
        Play("wait 0.5");
        // Left alone, the pow drop falls 0.71 units in 0.5 s.
        Assert.Equal(y - 0.71f, pow.position.y, 3);
        // SetPOC sends the pow item to the ship, and the score item is placed at y -10.6 near the
        // bottom edge; both must be switched off and taken out of spawnedItems.
        Play("send \"Pow Item(Clone)\" SetPOC", "put \"Score Item(Clone)\" 5 -10.6", "wait 1.2");
        Assert.False(pow.gameObject.activeSelf);
        Assert.False(score.gameObject.activeSelf);
        Assert.Empty(Gsm.spawnedItems);
        // Collecting the pow item leaves the Pow Slider at 250000.
        Assert.Equal(250000f, Get<Slider>("Pow Slider").value);
        // Spawning a score item right on the Hitbox collects it in the next frame, and the
        // 18-digit score then ends in 11000.
        ObjectPooler.oP.SpawnFromPool("Score Item", Find("Hitbox").transform.position, Quaternion.identity);
        Play("wait 0.02");
        Assert.Equal("000000000000011000", Text("Score"));
    }

    [Fact]
    public void ChainPastEach200SpawnsLifePiecesThatHomeAndMakeALife()
    {
        Stage();
        Gsm.ChangeStatInstant("lifePiece", 3);
        // A chain of exactly 200 spawns no life piece; only going past 200, here to 200.5, spawns
        // them.
        ChainBehaviour.ChangeChain(200f);
        Play("wait 0.1");
        Assert.Null(Find("Life Piece(Clone)"));
        ChainBehaviour.ChangeChain(200.5f);
        Play("wait 0.6");
        // Two pieces spawn above y 3, then home in on the ship and are gone within 0.8 s.
        Assert.Equal(2, Count("Life Piece(Clone)"));
        Assert.True(Find("Life Piece(Clone)").transform.position.y > 3f);
        Play("wait 0.8");
        Assert.Equal(0, Count("Life Piece(Clone)"));
        // Starting from 3 pieces, the two new ones make 5, which turns into a life: the label goes
        // from 2 to 3 lives and the counter back to (0/5).
        Assert.Equal("<size=24>Lives x</size><b>3</b> <size=19>(0/5)</size>", Text("Lives"));
    }

    [Fact]
    public void BulletHitTakesALifeBreaksChainClearsAroundAndLeavesShipInvulnerable()
    {
        Stage();
        ChainBehaviour.ChangeChain(5f);
        Play(Lom + "SpawnPrefab 2", "put \"Bullet 0\" 0 -6", "put \"Bullet 1\" 0 -3", "wait 0.02", "show");
        // The first bullet takes a life (3 to 2) and breaks the chain, which is logged as "Chain
        // broken"; after it two bullets and two POCPoof effects remain.
        Assert.Equal(2, Gsm.currentLives);
        Assert.Equal(0f, ChainBehaviour.cB.chain);
        Assert.Contains("Chain Popup Text: Chain broken", log.ToString());
        Assert.Equal(2, Object.FindObjectsOfType<HurtToPlayer>().Count(h => h.isBullet));
        Assert.Equal(2, Count("POCPoof(Clone)"));
        Play("put \"Bullet 2\" 0 -6", "wait 0.02");
        // A second bullet straight after does not cost a life, and it is not counted as a graze
        // either.
        Assert.Equal(2, Gsm.currentLives);
        Assert.Equal(0, Get<PlayerBehaviour>("Hitbox").grazeCount);
        Gsm.ChangeStatInstant("lives", 1);
        // After 2.5 s a bullet hit on the last life loads build index 0, and lives read 3 again.
        Play("wait 2.5", Lom + "SpawnPrefab 2", "put \"Bullet 0\" 0 -6", "wait 0.04");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(3, Gsm.currentLives);
    }

    [Fact]
    public void TouchingAnEnemyTakesALifeOnceWhileInvulnerableAndTheEnemyStays()
    {
        Stage();
        Play("wait 1.5", "put Mook 0 -6", "wait 0.02");
        Assert.Equal(2, Gsm.currentLives);
        // Touching the Mook a second time within the invulnerable window takes no further life,
        // and the Mook stays active.
        Play("put Mook 0 0", "wait 0.02", "put Mook 0 -6", "wait 0.02");
        Assert.Equal(2, Gsm.currentLives);
        Assert.True(Find("Mook").activeInHierarchy);
    }

    [Fact]
    public void BulletsPassingCloseAreCountedAsGrazes()
    {
        Stage();
        PlayerBehaviour pb = Get<PlayerBehaviour>("Hitbox");
        // At x 0.45 the spray pattern counts no grazes; moved to x 3 it counts four without taking
        // a life.
        Play(Lom + "SpawnPrefab 2", "put \"Spray Pattern(Clone)\" 0.45 -6", "wait 0.04");
        Assert.Equal(0, pb.grazeCount);
        Play("put \"Spray Pattern(Clone)\" 3 -6", "wait 0.02");
        Assert.Equal(4, pb.grazeCount);
        Assert.Equal(3, Gsm.currentLives);
    }

    [Fact]
    public void PowLevelAndSliderFollowThroughFamiliarWhichFollowsTheShip()
    {
        Stage();
        Gsm.ChangeStatInstant("pow", 3250000);
        // 3250000 pow shows as level 3 with 250000 left on the slider; 100 pow shows level 0 and
        // an empty slider.
        Assert.Equal("<size=24>Lv </size><b>3</b>", Text("Pow Label"));
        Assert.Equal(250000f, Get<Slider>("Pow Slider").value);
        Gsm.ChangeStatInstant("pow", 100);
        Assert.Equal("<size=24>Lv </size><b>0</b>", Text("Pow Label"));
        Assert.Equal(0f, Get<Slider>("Pow Slider").value);
        Play("put \"Lumiette Ship\" 3 -2", "wait 1");
        // With the ship at (3, -2), after one second the familiar sits at (4, -1.5), offset by (1,
        // 0.5).
        Near(new Vector3(4f, -1.5f, 0f), Find("Familiar").transform.position);
    }

    [Fact]
    public void BombAndReEnabledCancelShakeTheCameraBackToItsPlace()
    {
        Stage();
        Transform cam = Find("Main Camera").transform;
        GameObject cancel = Find("Death Cancel");
        // Switching Death Cancel off and on again restarts its camera shake.
        cancel.SetActive(false);
        cancel.SetActive(true);
        Play("wait 0.3");
        Assert.NotEqual(0f, cam.position.x);
        Play(Lom + "BulletCancel", "wait 14");
        Assert.NotEqual(0f, cam.position.x);
        Play("wait 3");
        // After BulletCancel, the shake still runs at 14 s, and 3 s later the camera is back at
        // exactly (0, 0, -10).
        Assert.Equal(new Vector3(0f, 0f, -10f), cam.position);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void StraightRailRunsAtSpeedLoopsAndIsDestroyedAfterLifeTime(bool reversed)
    {
        EngineHost.LoadScene(1);
        Get<Mover>("Embiggened Ship One").isReversed = reversed;
        Play("wait 1.1");
        Transform ship = Find("Ship").transform, rail = Find("Rail").transform;
        // s flips the expected geometry: forward, the ride starts at (-6, 6) and heads along (4,
        // -1); reversed, it starts at (6, 3) and heads along (-4, 1).
        float s = reversed ? -1f : 1f;
        // After 1.1 s the ship is expected 2.9 units along that direction, within 0.06.
        Near(new Vector3(-6f * s, 4.5f + 1.5f * s, 0f) + new Vector3(4f * s, -s, 0f).normalized * 2.9f, ship.position, 0.06f);
        Play("wait 3.9");
        Assert.True(ship.position.x * s < -4f);
        Play("wait 7.1");
        // Unity's overloaded == reports destroyed objects as null, so both ship and rail are gone
        // 12.1 s in.
        Assert.True(ship == null && rail == null);
    }

    [Fact]
    public void CurvedPingPongRailFacesAlongAndPooledMoverIsDeactivatedAfterLifeTime()
    {
        EngineHost.LoadScene(1);
        Get<Mover>("Embiggened Ship Two").isPooled = true;
        Play("send \"Curfew Enforcers\" SpawnEmbiggenedShipTwo", "wait 1");
        Mover mover = Get<Mover>("Embiggened Ship Two(Clone)");
        Transform ship = mover.objToMove;
        // The curved rail keeps the ship above the line y = 6.2 + 0.5(x + 6), and its up vector
        // points along (4, 2).
        Assert.True(ship.position.y > 6.2f + 0.5f * (ship.position.x + 6f));
        Near(new Vector3(4f, 2f, 0f).normalized, ship.up);
        Play("wait 4.2");
        float x = ship.position.x;
        Play("wait 0.2");
        // Between 4.2 s and 4.4 s the ping-pong reverses, isReversed is set and x starts to fall.
        Assert.True(mover.isReversed && ship.position.x < x);
        Play("wait 6.8");
        Assert.False(ship.gameObject.activeSelf || mover.rail.gameObject.activeSelf);
        // A pooled mover only deactivates the ship and rail at the end of its lifetime; the ship
        // object is not destroyed.
        Assert.True(ship != null);
    }

    [Fact]
    public void PooledMoverRidesItsRailAgainFromTheStartOnceTheRideIsOver()
    {
        EngineHost.LoadScene(1);
        Mover prefab = Get<Mover>("Embiggened Ship One");
        prefab.isPooled = true;
        prefab.isLooping = false;
        prefab.lifeTime = 6f;
        Play("wait 6.1");
        Mover mover = Get<Mover>("Embiggened Ship One(Clone)");
        // Switching rail and ship back on after a 6 s non-looping ride restarts it, so 0.1 s later
        // the ship is back near the start at x below -5.
        mover.rail.gameObject.SetActive(true);
        mover.objToMove.gameObject.SetActive(true);
        Play("wait 0.1");
        Assert.True(mover.objToMove.position.x < -5f);
    }

    [Fact]
    public void MoverWithNothingAssignedRidesItsOwnObjectAndRemovesIt()
    {
        EngineHost.LoadScene(1);
        Mover prefab = Get<Mover>("Embiggened Ship One");
        prefab.objToMove = null;
        // With objToMove null and the rail unparented, the mover has to move its own root along a
        // rail that does not move with it.
        prefab.rail.transform.SetParent(null); // a rail of the scene's, outside the moved object
        Play("wait 1.1");
        Transform root = Find("Embiggened Ship One(Clone)").transform;
        // The root starts from (-6, 0) and after 1.1 s is 2.9 units along (4, -1).
        Near(new Vector3(-6f, 0f, 0f) + new Vector3(4f, -1f, 0f).normalized * 2.9f, root.position, 0.06f);
        Play("wait 11");
        Assert.Null(Find("Embiggened Ship One(Clone)"));
    }
}
