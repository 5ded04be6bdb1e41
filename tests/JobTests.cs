// One test a job of ../shared/JOBS.md, then the rules they rest on. Levels come from the example's own
// code and run on the stand-in engine, whose scene is shared: the tests run one at a time.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// Reads Game.tank on every use, so after Level1 loads the level again each test sees the new
    /// tank rather than the previous one.
    /// </summary>
    static Tank tank => Game.tank;

    // Level 1 after its first frame; setup runs before the scripts start.
    static void Level1(Action<Tank> setup = null)
    {
        // The setup callback runs between this load and the first frame, so changes such as
        // trimming PartList or disabling the saucer manager are already in place when the level's
        // first frame runs.
        Game.Load(1);
        setup?.Invoke(Game.tank);
        Game.Run(0);
    }

    static void Play(params string[] commands)
    {
        // Each command runs in the order given, so a sequence like "wait 2", "click 400 300"
        // clicks only after the wait has passed.
        foreach (string c in commands) Game.Command(c);
    }

    /// <summary>
    /// Scans every object in Engine.scene, keeps those that have a T, and returns them in scene
    /// order; it returns an empty array when none exist.
    /// </summary>
    static T[] All<T>() where T : Component => Engine.scene.Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();
    /// <summary>
    /// Keeps an object when its tag equals any of the given tags, so one call can count several
    /// bullet kinds together.
    /// </summary>
    static GameObject[] Tagged(params string[] tags) => Engine.scene.Where(g => tags.Contains(g.tag)).ToArray();
    /// <summary>
    /// Reads the saucer prefab from the first AlienManager, so at least one AlienManager must be in
    /// the scene.
    /// </summary>
    static GameObject OvniPrefab => All<AlienManager>()[0].Ovni;

    static GameObject Spawn(GameObject prefab, Vector3 at, string tag = null)
    {
        // Copies the prefab at the given point with no rotation; a tag passed to Spawn then
        // replaces the tag that came with the prefab.
        var go = (GameObject)UnityEngine.Object.Instantiate(prefab, at, Quaternion.identity);
        if (tag != null) go.tag = tag;
        return go;
    }

    /// <summary>
    /// Vectors count as equal within one thousandth of a unit, and the failure message shows both
    /// vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"{expected} != {actual}");
    /// <summary>
    /// Puts a saucer laser directly on the tank so that it hits on the next frame.
    /// </summary>
    static void Laser() => Spawn(OvniPrefab.GetComponent<Ovni>().Laser, tank.transform.position);
    /// <summary>
    /// Removes every part whose tag differs from the one given, leaving a tank built from a single
    /// kind of part.
    /// </summary>
    static void KeepParts(string tag) => tank.PartList.RemoveAll(p => !p.CompareTag(tag));
    /// <summary>
    /// Its parameter is unused, so it can be passed to Level1 as setup; it turns off the object
    /// named AlienManager.
    /// </summary>
    static void NoSaucers(Tank t) => GameObject.Find("AlienManager").SetActive(false);

    [Fact]
    public void Menu_ShowsTutorialThenLoadsTheGame_IgnoringClicksWhileASoundPlays()
    {
        Game.Load(0);
        // A click this early leaves the title screen showing.
        Play("click 400 300");
        Assert.True(Game.menu.TitleScreen.activeSelf);
        Play("wait 2", "click 400 300");
        Assert.False(Game.menu.TitleScreen.activeSelf);
        Assert.True(Game.menu.TutoScreen.activeSelf);
        Assert.True(Game.menu.TutoScreen.GetComponent<AudioSource>().isPlaying);
        // The tutorial sound is still playing, so this click is ignored and the level stays 0.
        Play("click 400 300");
        Assert.Equal(0, Engine.level);
        Play("wait 3", "click 400 300");
        Assert.Equal(1, Engine.level);
        Assert.NotNull(GameObject.Find("Tank"));
    }

    [Fact]
    public void Drive_MovesAtSpeedTimesWheels_FacesTravel_NotWithoutWheels()
    {
        Level1(NoSaucers);
        Play("move 1 1 1");
        Vector3 p = tank.transform.position;
        // Equal x and z show diagonal travel for the input "1 1".
        Assert.Equal(p.x, p.z, 3);
        Assert.InRange(Vector3.Distance(p, new Vector3(0, 1.5f, 0)), 11.5f, 12f);
        Assert.Equal(1.5f, p.y, 2);
        // Travel at 45 degrees should turn the tank to face between 40 and 45.01 degrees of yaw.
        Assert.InRange(tank.transform.eulerAngles.y, 40, 45.01f);
        float facing = tank.transform.eulerAngles.y;
        Play("wait 1");
        // The tank keeps its facing after the input stops.
        Assert.Equal(facing, tank.transform.eulerAngles.y, 3);

        Level1(t => KeepParts("ReactorNormal"));
        Play("move 1 0 1");
        // A tank with only reactors left does not move when given input.
        Assert.Equal(0, tank.transform.position.x, 3);
    }

    [Fact]
    public void Jump_RisesByReactors_FallsBack_NotDuringCooldown_NotWithoutReactors()
    {
        Level1(NoSaucers);
        var body = tank.GetComponent<Rigidbody>();
        Play("jump");
        // The expected value is 4 * 7000 * 2 / 100 = 560 times Game.Step, compared to one decimal
        // place.
        Assert.Equal(4 * 7000 * 2 / 100f * Game.Step, body.velocity.y, 1);
        Play("wait 1");
        float vy = body.velocity.y;
        Play("jump");
        // A second jump one second after the first adds no lift, so the tank keeps falling and vy
        // drops.
        Assert.True(body.velocity.y < vy);
        Play("wait 2");
        Assert.Equal(1.5f, tank.transform.position.y, 2);

        Level1(t => KeepParts("WheelNormal"));
        Play("jump", "wait 0.5");
        // Without reactors a jump leaves the height at 1.5.
        Assert.Equal(1.5f, tank.transform.position.y, 2);
    }

    [Fact]
    public void Aim_PutsMarkerOnHitSurface_TurnsCanonAboutVertical_StopsWithoutCanon()
    {
        Level1(t => KeepParts("CanonNormal"));
        Play("aim 600 200");
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(600, 200, 0));
        // The ray skips only layer 7, the bit 1 << 7.
        Assert.True(Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, ~(1 << 7)));
        // The marker should sit 0.1 above the surface point the ray hits.
        Near(hit.point + Vector3.up * 0.1f, tank.AimObect.transform.position);
        Vector3 to = hit.point - tank.Canon.transform.position, aim = tank.Canon.transform.TransformDirection(Vector3.forward);
        Assert.Equal(0, aim.y, 4);
        // Both headings are Atan2(x, z) in radians, so the canon's yaw must point at the hit in
        // the horizontal plane.
        Assert.Equal(Math.Atan2(to.x, to.z), Math.Atan2(aim.x, aim.z), 3);

        Play("click 600 200");
        // The tank has only its canon left, so this shot launches the canon, and the canon and the
        // marker are hidden.
        Assert.False(tank.Canon.activeSelf);
        Assert.False(tank.AimObect.activeSelf);
        Vector3 marker = tank.AimObect.transform.position;
        Play("aim 200 200", "click 200 200");
        // With no canon the marker stops following the cursor.
        Near(marker, tank.AimObect.transform.position);
        // Exactly one canon object exists, so the second click launched nothing.
        Assert.Single(Tagged("CanonBullet", "Canon"));
    }

    [Fact]
    public void Fire_LaunchesAnItemOrAPartFromTheCanon_PartBecomesCollectableOnceOut()
    {
        Level1(NoSaucers);
        Play("click 400 300");
        Assert.Equal(6, tank.PartList.Count);
        // A click launches one projectile, tagged as a wheel, reactor or canon bullet.
        GameObject shot = Assert.Single(Tagged("WheelBullet", "ReactorBullet", "CanonBullet"));
        Assert.Single(Engine.scene, g => g.transform.parent == tank.transform && !g.activeSelf);
        // A canon shot adds no broken part, while a wheel or reactor shot adds exactly one across
        // both broken lists.
        Assert.Equal(tank.BrokenWheelList.Count + tank.BrokenReactorList.Count, shot.CompareTag("CanonBullet") ? 0 : 1);
        var source = tank.GetComponent<AudioSource>();
        Assert.True(source.clip == tank.ShootSound && source.isPlaying);
        // For example "WheelBullet" becomes "Wheel"; after half a second the flying part should
        // carry that collectable tag.
        string collectable = shot.tag.Replace("Bullet", "");
        Play("wait 0.5");
        Assert.Equal(collectable, shot.tag);

        Level1(t => t.PartList.Remove(t.Canon));
        GameObject item = Spawn(tank.WheelObject, tank.transform.position, "Object");
        Play("wait 0.1", "click 400 300");
        // This passes in either of two cases: the item is still tagged Object and ItemList is
        // empty, or a part was fired and five parts remain.
        Assert.True(item.CompareTag("Object") && tank.ItemList.Count == 0 || tank.PartList.Count == 5);
    }

    [Fact]
    public void Collect_CarriesObjects_DropsThemOnExit_RestoresBrokenParts()
    {
        Level1(NoSaucers);
        // At 1.8 units from the tank's start the item is close enough to be picked up.
        GameObject item = Spawn(tank.WheelObject, new Vector3(1.8f, 1.5f, 0), "Object");
        Play("wait 0.02");
        Assert.Equal(item, Assert.Single(tank.ItemList));
        Assert.Equal("ObjectNormal", item.tag);
        Assert.True(tank.GetComponent<AudioSource>().clip == tank.CollectSound);
        // Moving the item far away drops it, and it goes back to the plain Object tag.
        item.transform.position = new Vector3(30, 1, 30);
        Play("wait 0.02");
        Assert.Empty(tank.ItemList);
        Assert.Equal("Object", item.tag);

        GameObject wheel = Spawn(tank.WheelObject, tank.transform.position, "Wheel");
        Play("wait 0.1");
        // Unity objects test false once they are destroyed, so this checks that the wheel still
        // exists after it was collected.
        Assert.True(wheel);
        Assert.Equal(7, tank.PartList.Count);

        KeepParts("WheelNormal");
        Play("click 400 300");
        GameObject broken = Assert.Single(tank.BrokenWheelList), fired = Assert.Single(Tagged("WheelBullet"));
        Play("wait 0.5");
        // The fired wheel is brought back onto the tank once it has had time to become
        // collectable.
        fired.transform.position = tank.transform.position;
        Play("wait 0.02");
        // Picking the wheel back up destroys the loose one and shows the broken wheel again.
        Assert.False(fired);
        Assert.True(broken.activeSelf);
        Assert.Empty(tank.BrokenWheelList);
        Assert.Equal(4, tank.PartList.Count);
    }

    [Fact]
    public void Collect_Canon_RestoresCanonAndAimMarker()
    {
        Level1(t => KeepParts("CanonNormal"));
        Play("click 400 300");
        Spawn(tank.CanonObject, tank.transform.position, "Canon");
        Play("wait 0.1");
        Assert.True(tank.Canon.activeSelf && tank.AimObect.activeSelf);
        Assert.Contains(tank.Canon, tank.PartList);
    }

    [Fact]
    public void Score_ShowsRoundedSecondsSurvived()
    {
        Level1(NoSaucers);
        Play("wait 2.6");
        // 2.6 seconds round to 3, and all three score texts must show the same value.
        Assert.All(new[] { tank.Score, tank.ScoreBas, tank.ScoreHaut }, t => Assert.Equal("3 sec", t.text));
    }

    [Fact]
    public void Damage_KnocksOffAPart_FlashesAndIsImmuneForOneSecond()
    {
        Level1(NoSaucers);
        Laser();
        Play("wait 0.02");
        Assert.Empty(All<Laser>());
        // The explosion is attached to the tank as its child.
        Assert.Equal(tank.transform, Assert.Single(All<Explosion>()).transform.parent);
        Assert.Equal(6, tank.PartList.Count);
        Assert.Single(Tagged("WheelBullet", "ReactorBullet", "CanonBullet"));
        var renderer = tank.MainPart.GetComponent<Renderer>();
        // A missing main texture marks the damage flash.
        Assert.Null(renderer.material.mainTexture);
        Laser();
        // This laser arrives while the tank is immune, so it is absorbed and the part count stays
        // at 6.
        Play("wait 0.3");
        Assert.Empty(All<Laser>());
        Assert.Equal(6, tank.PartList.Count);
        // About 1.12 s after the first hit, the immunity is over and the texture is restored.
        Play("wait 0.8");
        Assert.Equal(tank.MainPartTexture, renderer.material.mainTexture);
        Laser();
        Play("wait 0.02");
        Assert.Equal(5, tank.PartList.Count);
    }

    [Fact]
    public void GameOver_OnTheHitAfterTheLastPart_FreezesAndRestartsClean()
    {
        // RemoveRange(1, 6) needs at least seven parts and leaves only the first one.
        Level1(t => t.PartList.RemoveRange(1, 6));
        GameObject saucer = Spawn(OvniPrefab, new Vector3(20, 5, 20));
        Laser();
        // The 1.1 s wait lets the first hit's one-second immunity run out before the next laser.
        Play("wait 1.1");
        Assert.False(Tank.GameOver);
        Laser();
        Play("wait 0.02");
        Assert.True(Tank.GameOver);
        Assert.True(tank.GameOverScreen.activeSelf && tank.GameOverScreen.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(tank.Score.text, tank.EndScore.text);
        Vector3 at = saucer.transform.position;
        int saucers = All<Ovni>().Length;
        // While the game is over, a click and a 5 s wait change nothing: the level, the score, the
        // saucer's position and the saucer count all stay the same.
        Play("click 400 300", "wait 5");
        Assert.Equal(1, Engine.level);
        Assert.Equal(tank.Score.text, tank.EndScore.text);
        Near(at, saucer.transform.position);
        Assert.Equal(saucers, All<Ovni>().Length);

        // Four seconds into the new run, the score shows "4 sec" and exactly one saucer has
        // appeared, since the first saucer spawns at 4 s.
        Play("click 400 300", "wait 2", "click 400 300", "wait 3", "click 400 300", "wait 4.1");
        Assert.False(Tank.GameOver);
        Assert.Equal("4 sec", tank.Score.text);
        Assert.Single(All<Ovni>());
    }

    [Fact]
    public void Saucers_SpawnAfterMaxDelay_AtHeight20_SoonerEachTime()
    {
        Level1();
        Play("wait 3.9");
        Assert.Empty(All<Ovni>());
        Play("wait 0.1");
        Vector3 p = Assert.Single(All<Ovni>()).transform.position;
        Assert.Equal(20, p.y);
        // The spawn point uses whole-number x and z values in the range -25 to 24.
        Assert.True(p.x == (int)p.x && p.z == (int)p.z && p.x >= -25 && p.x <= 24 && p.z >= -25 && p.z <= 24);
        Play("wait 3.7");
        Assert.Single(All<Ovni>());
        Play("wait 0.1");
        // The second saucer arrives 3.8 s after the first, sooner than the first wait of 4 s; at
        // 7.7 s there is still one saucer, and at 7.8 s there are two.
        Assert.Equal(2, All<Ovni>().Length);
    }

    [Fact]
    public void Saucer_ChasesFromAfar_HoversAndFiresAtTheTank()
    {
        Level1(NoSaucers);
        GameObject saucer = Spawn(OvniPrefab, new Vector3(15, 8, 0));
        GameObject near = Spawn(OvniPrefab, new Vector3(-6, 5, 0));
        Play("wait 0.6");
        Vector3 p = saucer.transform.position;
        // The saucer that starts far away moves toward the tank, both across and down.
        Assert.InRange(p.x, 12, 14.5f);
        Assert.InRange(p.y, 5, 7.5f);
        // A saucer already close to the tank holds its place.
        Near(new Vector3(-6, 5, 0), near.transform.position);
        // The laser with positive x is the one fired by the saucer that started at x 15.
        Laser laser = All<Laser>().First(l => l.transform.position.x > 0);
        Vector3 toTank = tank.transform.position - laser.transform.position;
        // The laser's forward direction must be the unit vector pointing from the laser to the
        // tank.
        Near(toTank / Vector3.Distance(tank.transform.position, laser.transform.position), laser.transform.TransformDirection(Vector3.forward));
    }

    [Fact]
    public void Saucer_LosesLifeByWhatHitsIt_FlashesThenExplodes()
    {
        Level1(NoSaucers);
        Ovni ovni = Spawn(OvniPrefab, new Vector3(20, 5, 20)).GetComponent<Ovni>();
        Spawn(tank.WheelObject, ovni.transform.position, "Object");
        Play("wait 0.02");
        // An Object hit leaves 3 life, a Reactor hit leaves 1, and a Canon hit destroys the
        // saucer.
        Assert.Equal(3, ovni.life);
        Assert.Null(ovni.MainPart.GetComponent<Renderer>().material.mainTexture);
        Play("wait 0.2");
        Assert.Equal(ovni.MainTexture, ovni.MainPart.GetComponent<Renderer>().material.mainTexture);
        Spawn(tank.WheelObject, ovni.transform.position, "Reactor");
        Play("wait 0.02");
        Assert.Equal(1, ovni.life);
        Spawn(tank.WheelObject, ovni.transform.position, "Canon");
        Play("wait 0.02");
        Assert.False(ovni);
        Assert.Single(All<Explosion>());
    }

    [Fact]
    public void Laser_FliesForward_LeavesExplosionAndImpactOnGround_OrExpiresAfter10s()
    {
        Level1(NoSaucers);
        GameObject laser = Spawn(OvniPrefab.GetComponent<Ovni>().Laser, new Vector3(20, 3, 20));
        laser.transform.LookAt(new Vector3(21, 2, 20));
        Play("wait 0.1");
        // Moving 1.5 units in 0.1 s means 15 units per second; along (1, -1, 0) that gives 1.5 /
        // sqrt(2) on each axis.
        Near(new Vector3(20, 3, 20) + new Vector3(1, -1, 0) * (15 * 0.1f / MathF.Sqrt(2)), laser.transform.position);
        Play("wait 0.2");
        Assert.False(laser);
        Assert.Single(All<Explosion>());
        Transform mark = Assert.Single(All<Impact>()).transform;
        // The impact mark sits at y 0.01, just above the ground.
        Assert.Equal(0.01f, mark.position.y, 4);

        GameObject up = Spawn(OvniPrefab.GetComponent<Ovni>().Laser, new Vector3(20, 3, 20));
        up.transform.LookAt(new Vector3(20, 10, 20));
        // The laser aimed upward never hits anything; it is still alive at 9.9 s and gone by 10.1
        // s.
        Play("wait 9.9");
        Assert.True(up);
        Play("wait 0.2");
        Assert.False(up);
    }

    [Fact]
    public void Explosion_And_Impact_FadeOutThenGo()
    {
        Level1(NoSaucers);
        GameObject explosion = Spawn(tank.Explosion, new Vector3(20, 1, 20));
        Impact impact = Spawn(OvniPrefab.GetComponent<Ovni>().Laser.GetComponent<Laser>().Impact, new Vector3(20, 0, 20)).GetComponent<Impact>();
        Play("wait 0.5");
        // Halfway through its life the explosion is about half transparent and has grown larger.
        Assert.Equal(0.5f, explosion.GetComponent<Renderer>().material.color.a, 1);
        Assert.True(explosion.transform.localScale.x > 1);
        Assert.Equal(0.75f, impact.visual.GetComponent<Renderer>().material.color.a, 1);
        // The prefab's material keeps alpha 1, so the fading changes only the copy in the scene.
        Assert.Equal(1, tank.Explosion.GetComponent<Renderer>().material.color.a);
        Play("wait 0.6");
        // The explosion is gone by 1.1 s, while the impact lasts until sometime before 2.1 s.
        Assert.False(explosion);
        Assert.True(impact);
        Play("wait 1");
        Assert.False(impact);
    }

    [Fact]
    public void Cactus_FreesItsPiecesOnFirstTouch_NeverOnGround()
    {
        Level1(NoSaucers);
        Cactus cactus = All<Cactus>()[0];
        Spawn(tank.WheelObject, cactus.transform.position, "Ground");
        Play("wait 0.02");
        // A touch from something tagged Ground leaves every piece kinematic.
        Assert.All(cactus.CactusList, p => Assert.True(p.GetComponent<Rigidbody>().isKinematic));
        Play("move 1 1 0.8");
        Assert.All(cactus.CactusList, p => Assert.False(p.GetComponent<Rigidbody>().isKinematic));
        // Once freed, each piece gets a tag that starts with "Object".
        Assert.All(cactus.CactusList, p => Assert.StartsWith("Object", p.tag));
        cactus.CactusList[0].tag = "Kept";
        Spawn(tank.WheelObject, cactus.transform.position, "Wheel");
        Play("wait 0.02");
        // A second touch does not retag the piece, so the pieces are freed only once.
        Assert.Equal("Kept", cactus.CactusList[0].tag);
    }

    [Fact]
    public void Camera_FollowsBehindAlongMinusZ_EasesHeight_StaysWhenUnitIsGone()
    {
        Level1(NoSaucers);
        Play("move 1 0 0.5", "jump", "wait 0.3");
        Vector3 cam = Camera.main.transform.position, unit = tank.transform.position;
        Assert.Equal(unit.x, cam.x, 3);
        Assert.Equal(unit.z - 10, cam.z, 3);
        // The height lies between 6.6 and 0.1 below the tank's height plus 5, so the camera is
        // still easing toward it.
        Assert.InRange(cam.y, 6.6f, unit.y + 5 - 0.1f);
        UnityEngine.Object.Destroy(tank.gameObject);
        Play("wait 0.02");
        cam = Camera.main.transform.position;
        Play("wait 0.5");
        // With the tank destroyed, the camera stays where it was.
        Near(cam, Camera.main.transform.position);
    }

    [Fact]
    public void Banners_ShowEvery20sWithSound_NeverTheLastOneAgain()
    {
        Level1(NoSaucers);
        GameObject banner = All<Banners>()[0].Banner;
        Sprite last = All<Banners>()[0].BannerArray[0].GetComponent<SpriteRenderer>().sprite;
        for (int i = 0; i < 3; i++)
        {
            Play("wait 19.8");
            Assert.False(banner.activeSelf);
            // This runs up to 100 single frames until the banner appears, allowing for frame steps
            // that do not land exactly on 20 s.
            for (int f = 0; f < 100 && !banner.activeSelf; f++) Game.Run(0);
            Assert.True(banner.activeSelf && banner.GetComponent<AudioSource>().isPlaying);
            Sprite shown = banner.GetComponent<UnityEngine.UI.Image>().sprite;
            // Each banner must differ from the one shown just before it.
            Assert.NotEqual(last, shown);
            last = shown;
            Play("wait 2.1");
            Assert.False(banner.activeSelf);
        }

        // With only one sprite there is no other choice, and the banner must still appear.
        Level1(t => { NoSaucers(t); Banners b = All<Banners>()[0]; b.BannerArray = b.BannerArray.Take(1).ToArray(); });
        Play("wait 20.1");
        Assert.True(All<Banners>()[0].Banner.activeSelf);
    }
}
