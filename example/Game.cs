// Does Unity's part for the game: builds level 0 (the menu) and level 1 (the game) from the project's
// classes on the stand-in engine, and plays typed commands on it a frame at a time. Art and sound are
// blank placeholders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Game
{
    public const float Step = 0.02f;
    public static Menu menu;
    public static Tank tank;

    public static void Load(int level)
    {
        Engine.Levels = new Action[] { Level0, Level1 };
        Input.mousePosition = new Vector3(400, 300, 0);
        Engine.Load(level);
    }

    /// <summary>
    /// The parent is set before localPosition, so the given position is local to the parent. In the
    /// other order, the parent setter would keep the world position, and the value would act as a
    /// world position.
    /// </summary>
    static GameObject Make(string name, Vector3 position, Transform parent = null, string tag = "Untagged", int layer = 0)
    {
        var go = new GameObject(name) { tag = tag, layer = layer };
        go.transform.parent = parent;
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// size is the full box, centred on the object's position. A trigger box still takes part in
    /// touch messages, but no falling body is landed on it.
    /// </summary>
    static GameObject Box(GameObject go, Vector3 size, bool trigger = false)
    {
        Collider c = go.AddComponent<Collider>();
        c.size = size;
        c.isTrigger = trigger;
        return go;
    }

    static Rigidbody Body(GameObject go, float mass, bool gravity = true)
    {
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.mass = mass;
        body.useGravity = gravity;
        return body;
    }

    static AudioSource Sound(GameObject go, float length)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = new AudioClip { name = go.name + "Sound", length = length };
        return source;
    }

    static Renderer Art(GameObject go, Texture texture = null)
    {
        Renderer renderer = go.AddComponent<Renderer>();
        renderer.material.mainTexture = texture;
        return renderer;
    }

    /// <summary>
    /// Taking the object and its children out of the scene stops them running or colliding, so they
    /// serve only as templates for Instantiate. Returning go lets calls be chained.
    /// </summary>
    static GameObject Prefab(GameObject go)
    {
        Engine.Prefab(go);
        return go;
    }

    static Text Label(string name) => Make(name, Vector3.zero).AddComponent<Text>();

    static void Level0()
    {
        // Only the title screen starts active and playing its sound. The other two screens are
        // hidden below, so Status on level 0 first lists TitleScreen alone.
        menu = Make("Menu", Vector3.zero).AddComponent<Menu>();
        menu.TitleScreen = Make("TitleScreen", Vector3.zero);
        Sound(menu.TitleScreen, 2).Play();
        menu.TutoScreen = Make("TutoScreen", Vector3.zero);
        Sound(menu.TutoScreen, 3);
        menu.LoadingScreen = Make("LoadingScreen", Vector3.zero);
        menu.TutoScreen.SetActive(false);
        menu.LoadingScreen.SetActive(false);
    }

    static void Level1()
    {
        // The ground's box is 1 high and centred at y -0.5, so its top is at y 0. It is solid and
        // has no Rigidbody, which is the kind of collider Physics.Step lands falling bodies on.
        Box(Make("Ground", new Vector3(0, -0.5f, 0), null, "Ground"), new Vector3(200, 1, 200));

        // The tank's 3-high box centred at y 1.5 has its bottom at y 0, resting on the ground's
        // top. Its box is a trigger, yet it still lands, because landing checks only the ground's
        // box.
        GameObject go = Box(Make("Tank", new Vector3(0, 1.5f, 0), null, "Untagged", 7), new Vector3(3, 3, 3), true);
        Body(go, 100);
        Sound(go, 0);
        tank = go.AddComponent<Tank>();
        tank.ShootSound = new AudioClip { name = "ShootSound", length = 0.5f };
        tank.CollectSound = new AudioClip { name = "CollectSound", length = 0.5f };
        tank.ItemList = new List<GameObject>();
        tank.BrokenWheelList = new List<GameObject>();
        tank.BrokenReactorList = new List<GameObject>();
        tank.PartList = new List<GameObject>();
        // Four corner wheels (x and z each -1 or 1), two rear reactors and the canon all go into
        // PartList. Status counts the wheels and reactors in it by their Normal tags.
        foreach (float x in new[] { -1f, 1f })
            foreach (float z in new[] { -1f, 1f })
                tank.PartList.Add(Make("Wheel", new Vector3(x, -1, z), go.transform, "WheelNormal"));
        foreach (float x in new[] { -1f, 1f })
            tank.PartList.Add(Make("Reactor", new Vector3(x, 0, -1.2f), go.transform, "ReactorNormal"));
        tank.Canon = Make("Canon", new Vector3(0, 1, 0), go.transform, "CanonNormal");
        tank.PartList.Add(tank.Canon);
        tank.MainPartTexture = new Texture { name = "TankTexture" };
        tank.MainPart = Make("MainPart", Vector3.zero, go.transform);
        Art(tank.MainPart, tank.MainPartTexture);
        tank.AimObect = Make("Aim", Vector3.zero);
        tank.Score = Label("Score");
        tank.ScoreBas = Label("ScoreBas");
        tank.ScoreHaut = Label("ScoreHaut");
        tank.EndScore = Label("EndScore");
        tank.GameOverScreen = Make("GameOverScreen", Vector3.zero);
        Sound(tank.GameOverScreen, 3);
        tank.GameOverScreen.SetActive(false);
        tank.WheelObject = Part("WheelObject", "WheelBullet");
        tank.ReactorObject = Part("ReactorObject", "ReactorBullet");
        tank.CanonObject = Part("CanonObject", "CanonBullet");

        tank.Explosion = Make("Explosion", Vector3.zero);
        Art(tank.Explosion);
        tank.Explosion.AddComponent<Explosion>();
        Prefab(tank.Explosion);
        Impact impact = Make("Impact", Vector3.zero).AddComponent<Impact>();
        impact.visual = Make("visual", Vector3.zero, impact.transform);
        Art(impact.visual);
        Prefab(impact.gameObject);
        Laser laser = Box(Make("Laser", Vector3.zero, null, "Laser", 7), Vector3.one, true).AddComponent<Laser>();
        Body(laser.gameObject, 1, false);
        laser.Speed = 15;
        laser.Explosion = tank.Explosion;
        laser.Impact = impact.gameObject;
        Prefab(laser.gameObject);
        Ovni ovni = Box(Make("Ovni", Vector3.zero, null, "Untagged", 7), new Vector3(3, 2, 3), true).AddComponent<Ovni>();
        // With drag 50 and Step 0.02, Physics.Step multiplies the velocity by Clamp(1 - 50 * 0.02,
        // 0, 1) = 0 after moving the body. So any velocity set on a saucer carries it for one step
        // only.
        Body(ovni.gameObject, 1, false).drag = 50;
        ovni.MainTexture = new Texture { name = "OvniTexture" };
        ovni.MainPart = Make("MainPart", Vector3.zero, ovni.transform);
        Art(ovni.MainPart, ovni.MainTexture);
        ovni.Explosion = tank.Explosion;
        ovni.Laser = laser.gameObject;
        Prefab(ovni.gameObject);
        Make("AlienManager", Vector3.zero).AddComponent<AlienManager>().Ovni = ovni.gameObject;

        GameObject camera = Make("Main Camera", new Vector3(0, 6.5f, -10), null, "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CamFollow>().Unit = go;

        // The cactus is a 2 x 3 x 2 trigger at (8, 1.5, 8). Its three pieces sit at local y -1, 0
        // and 1 and are kinematic, so physics neither moves them nor lets them fall.
        Cactus cactus = Box(Make("Cactus", new Vector3(8, 1.5f, 8)), new Vector3(2, 3, 2), true).AddComponent<Cactus>();
        cactus.CactusList = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            GameObject piece = Box(Make("CactusPiece", new Vector3(0, i - 1, 0), cactus.transform), new Vector3(0.8f, 0.8f, 0.8f));
            Body(piece, 0.5f).isKinematic = true;
            cactus.CactusList.Add(piece);
        }

        // The banner starts hidden. GameObject.Find skips inactive objects, so Status shows "-"
        // for the banner while it is hidden.
        Banners banners = Make("Banners", Vector3.zero).AddComponent<Banners>();
        banners.Banner = Make("Banner", Vector3.zero);
        banners.Banner.AddComponent<Image>();
        Sound(banners.Banner, 2);
        banners.Banner.SetActive(false);
        banners.BannerArray = new GameObject[3];
        banners.SoundArray = new AudioClip[3];
        for (int i = 0; i < 3; i++)
        {
            banners.BannerArray[i] = Prefab(Make("Banner" + i, Vector3.zero));
            banners.BannerArray[i].AddComponent<SpriteRenderer>().sprite = new Sprite { name = "Banner" + i };
            banners.SoundArray[i] = new AudioClip { name = "BannerSound" + i, length = 2 };
        }
    }

    // A loose part that the tank fires or loses; light, so that a shot reaches a hovering saucer.
    static GameObject Part(string name, string tag)
    {
        GameObject part = Box(Make(name, Vector3.zero, null, tag), Vector3.one);
        Body(part, 0.5f);
        return Prefab(part);
    }

    public static void Run(float seconds)
    {
        // At least one frame runs, so Run(0) still plays a single frame. Otherwise the count is
        // seconds / Step rounded: 0.5 / 0.02 gives 25 frames.
        for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / Step)); i++) Engine.Frame(Step);
    }

    // One typed command; returns what the scripts changed, or null at quit.
    public static string Command(string line)
    {
        // Words are split on spaces, with empty ones dropped. F parses word i with the invariant
        // culture, so a decimal point works in any locale. A missing or malformed word throws to
        // the caller.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        switch (w.FirstOrDefault())
        {
            case "wait": Run(F(1)); break;
            case "move":
                Input.axes["Horizontal"] = F(1);
                Input.axes["Vertical"] = F(2);
                Run(F(3));
                Input.axes.Clear();
                break;
            // The engine clears keysDown at the end of each frame, so a key added here is seen in
            // exactly the one frame that Run(0) plays.
            case "jump": Input.keysDown.Add(KeyCode.Space); Run(0); break;
            case "aim": Input.mousePosition = new Vector3(F(1), F(2), 0); Run(0); break;
            case "click":
                Input.mousePosition = new Vector3(F(1), F(2), 0);
                Input.keysDown.Add(KeyCode.Mouse0);
                Run(0);
                break;
            case "quit": return null;
            default: return "commands: wait S | move H V S | jump | aim X Y | click X Y | quit";
        }
        return Status();
    }

    static int Count<T>() where T : Component => Engine.scene.Count(g => g.GetComponent<T>() != null);
    static int Tagged(params string[] tags) => Engine.scene.Count(g => tags.Contains(g.tag));

    static string Status()
    {
        string screen = string.Join(",", Engine.scene.Where(g => g.name.EndsWith("Screen") && g.activeSelf).Select(g => g.name));
        if (Engine.level == 0) return $"level 0 | screen {screen}";
        GameObject banner = GameObject.Find("Banner");
        // This is the saucer nearest the tank, or null when there is none; in that case the report
        // leaves out the nearest entry.
        Ovni near = Engine.scene.Select(g => g.GetComponent<Ovni>()).Where(o => o != null)
            .OrderBy(o => Vector3.Distance(o.transform.position, tank.transform.position)).FirstOrDefault();
        return $"level 1 | screen {screen} | score {tank.Score.text} | tank {tank.transform.position} facing {tank.transform.eulerAngles.y:F0}"
            + $" | wheels {tank.PartList.Count(p => p.CompareTag("WheelNormal"))} reactors {tank.PartList.Count(p => p.CompareTag("ReactorNormal"))}"
            + $" canon {(tank.Canon.activeSelf ? "on" : "off")} items {tank.ItemList.Count} | aim {(tank.AimObect.activeSelf ? tank.AimObect.transform.position.ToString() : "off")}"
            + $" | camera {Camera.main.transform.position} | saucers {Count<Ovni>()}{(near ? $" (nearest {near.transform.position}, life {near.life})" : "")} lasers {Count<Laser>()} explosions {Count<Explosion>()} impacts {Count<Impact>()}"
            + $" loose parts {Tagged("Wheel", "Reactor", "Canon", "WheelBullet", "ReactorBullet", "CanonBullet")} objects {Tagged("Object")}"
            + $" | banner {(banner ? banner.GetComponent<Image>().sprite.name : "-")}"
            + (Tank.GameOver ? $" | GAME OVER, end score {tank.EndScore.text}" : "");
    }
}
