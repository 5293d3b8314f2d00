// The host's part: builds scene 0 (the apartment) and scene 1 (the first stage) the way their scene
// files would hold them. Art is blank: sprites and clips are empty named objects.
using System.Collections.Generic;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds both scenes in code, object by object. It keeps one piece of state shared across calls:
/// the prefab holder in the prefabs field. Each scene builder calls BuildCommon first, which sets
/// that holder, and only then calls Prefab, Boss or FindPrefab.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Enemy bodies go on layer 8, so the bit mask 1 &lt;&lt; 8 = 256 selects them. Bomb.layerMask
    /// in BuildStage is built this way.
    /// </summary>
    public const int EnemyLayer = 8;
    /// <summary>
    /// Enemy bullets go on layer 9, so 1 &lt;&lt; 9 = 512 selects them. The player's grazeMask is
    /// built this way.
    /// </summary>
    public const int BulletLayer = 9;

    /// <summary>
    /// The inactive holder of the scene being built: its children are the scene's prefabs.
    /// </summary>
    static Transform prefabs;

    /// <summary>
    /// Hands the engine host a builder for each scene index. Registering builds nothing: a builder
    /// runs only when EngineHost.LoadScene asks for its index, as Program.Main does for 0.
    /// </summary>
    public static void Register()
    {
        EngineHost.AddScene(0, BuildApartment);
        EngineHost.AddScene(1, BuildStage);
    }

    // Shapes that repeat ////////////////////////////////////////////

    static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, string tag = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            // Passing false keeps the local values, so the localPosition set next is measured from
            // the parent and not from the world origin.
            go.transform.SetParent(parent, false);
        }
        // With no parent, the local position is the world position. z is always 0 here, which is
        // why the camera resets its own z afterwards.
        go.transform.localPosition = new Vector3(x, y, 0f);
        if (tag != null)
        {
            go.tag = tag;
        }
        return go;
    }

    /// <summary>
    /// Creates a child of the current prefab holder. While the holder is inactive, every prefab
    /// under it is inactive in the hierarchy, however it is set itself.
    /// </summary>
    static GameObject Prefab(string name, string tag = null)
    {
        return Obj(name, prefabs, 0f, 0f, tag);
    }

    /// <summary>
    /// Returns the object it was given, so a call can wrap a construction expression and still be
    /// assigned.
    /// </summary>
    static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Adds a new component each time it is called. Calling it twice for the same type on one
    /// object gives two components.
    /// </summary>
    static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The label's object is named by name, and that name is what the show line prints beside the
    /// text. An empty text is skipped by show.
    /// </summary>
    static TextMeshProUGUI Label(string name, Transform parent, string text = "")
    {
        TextMeshProUGUI label = Add<TextMeshProUGUI>(Obj(name, parent));
        label.text = text;
        return label;
    }

    /// <summary>
    /// Only the maximum is set. The slider's other settings stay at whatever AddComponent gives it.
    /// </summary>
    static Slider Bar(string name, Transform parent, float max)
    {
        Slider slider = Add<Slider>(Obj(name, parent));
        slider.maxValue = max;
        return slider;
    }

    /// <summary>
    /// isTrigger is set, so overlaps with this circle are reported as trigger contacts and not as
    /// solid collisions. Box below does the same.
    /// </summary>
    static CircleCollider2D Circle(GameObject go, float radius)
    {
        CircleCollider2D c = Add<CircleCollider2D>(go);
        c.radius = radius;
        c.isTrigger = true;
        return c;
    }

    /// <summary>
    /// width and height are full sizes, centred on the object. For example, 2 by 3 on an object at
    /// (-4, 0) spans x -5 to -3 and y -1.5 to 1.5.
    /// </summary>
    static BoxCollider2D Box(GameObject go, float width, float height)
    {
        BoxCollider2D c = Add<BoxCollider2D>(go);
        c.size = new Vector2(width, height);
        c.isTrigger = true;
        return c;
    }

    /// <summary>
    /// A prompt or popup: an object with a text child.
    /// </summary>
    static GameObject Prompt(string name, Transform parent, string text)
    {
        GameObject go = Obj(name, parent);
        Label(name + " Text", go.transform, text);
        return go;
    }

    /// <summary>
    /// The text child is a UI Text, unlike Prompt, which uses a TextMeshProUGUI label.
    /// </summary>
    static GameObject TextPopup(string name)
    {
        GameObject go = Prefab(name);
        Add<Text>(Obj(name + " Text", go.transform));
        return go;
    }

    /// <summary>
    /// Creates the asset with its parameterless constructor and gives it only a name, so the clip
    /// or sprite carries no data.
    /// </summary>
    static T Named<T>(string name) where T : Object, new()
    {
        T asset = new T();
        asset.name = name;
        return asset;
    }

    /// <summary>
    /// Creates an inactive prefab under the holder that holds only a SpriteRenderer.
    /// </summary>
    static GameObject Effect(string name)
    {
        GameObject go = Prefab(name);
        Add<SpriteRenderer>(go);
        return go;
    }

    // What both scenes hold ///////////////////////////////////////////

    class Common
    {
        /// <summary>
        /// The objects BuildCommon creates that a scene builder still needs afterwards. Everything
        /// else BuildCommon makes is reached only through the fields it set.
        /// </summary>
        public GameSessionManager gsm;
        public Jukebox jukebox;
        public Transform canvas;
        public Transform topHud;
        public TextMeshProUGUI layerLabel;
        public GameObject pausePrefab;
        public GameObject ship;
        public GameObject familiar;
        public GameObject sprayPattern;
        public GameObject deathFx;
        public GameObject explosion;
        public GameObject nukeFx;
    }

    /// <summary>
    /// Runs once per scene load. It makes a fresh prefab holder, then the camera, HUD, session,
    /// music, chain, pause menu, pool, bullet pattern and ship. The order matters: prefabs that
    /// later steps look up, such as Clear Award and Credit Popup, are created here before any Boss
    /// call.
    /// </summary>
    static Common BuildCommon()
    {
        Common c = new Common();
        // Replaces the holder left over from the previous build, so FindPrefab only ever searches
        // the scene now being built.
        prefabs = Inactive(Obj("Prefabs")).transform;

        // Camera
        GameObject cam = Obj("Main Camera", null, 0f, 0f);
        // Sets z to -10 after Obj has set it to 0, which puts the camera in front of the z = 0
        // plane the other objects lie on.
        cam.transform.position = new Vector3(0f, 0f, -10f);
        Add<CameraLock>(cam);
        Add<CameraShake>(cam);

        // Canvas and HUD
        c.canvas = Obj("Canvas").transform;
        GameObject bars = Obj("CinematicBars", c.canvas);
        CinematicBars cB = Add<CinematicBars>(bars);
        c.topHud = Obj("Top HUD", c.canvas).transform;
        // The top and bottom HUD CanvasGroups are stored on the bars. The top one is also fetched
        // again by GetComponent in BuildStage for the HUD fade zone.
        cB.top = Add<CanvasGroup>(c.topHud.gameObject);
        Transform bottomHud = Obj("Bottom HUD", c.canvas).transform;
        cB.bottom = Add<CanvasGroup>(bottomHud.gameObject);
        c.layerLabel = Label("Layer Label", c.topHud);
        GameObject difficulty = Obj("Difficulty Label", c.topHud);
        Add<TextMeshProUGUI>(difficulty).text = "Normal";
        Add<DifficultyBehaviour>(difficulty);

        // Popups
        GameObject popup = Prefab("Popup");
        Label("Popup Text", popup.transform);
        GameObject chainPopup = TextPopup("Chain Popup");
        GameObject creditPopup = TextPopup("Credit Popup");
        GameObject award = Prefab("Clear Award");
        Label("Clear Award Text", award.transform);

        // Game session
        GameObject gsmGo = Obj("Game Session Manager", null, 0f, 0f, "GameSessionManager");
        c.gsm = Add<GameSessionManager>(gsmGo);
        Add<JsonHelper>(gsmGo);
        Add<AudioSource>(gsmGo);
        // A one-element array, so index 0 is the only valid clip index.
        c.gsm.clips = new[] { Named<AudioClip>("Phase Change") };
        GameObject box = Prefab("Dialogue Box");
        DialogueJank dj = Add<DialogueJank>(box);
        dj.speakerUguu = Label("Speaker", box.transform);
        dj.messageUguu = Label("Message", box.transform);
        // The dialogue box and popup given to the session manager are prefabs under the inactive
        // holder, not scene instances.
        c.gsm.dialogueBox = box;
        c.gsm.popupText = popup;
        c.gsm.popupSpawnLoc = Obj("Popup Spawn Loc", c.canvas).transform;

        // Music
        GameObject jbGo = Obj("Jukebox");
        c.jukebox = Add<Jukebox>(jbGo);
        c.jukebox.aS = Add<AudioSource>(jbGo);
        c.jukebox.anim = Add<Animator>(jbGo);
        c.jukebox.bgmLabel = Add<Text>(Obj("BGM Label", bottomHud));
        c.jukebox.bgmTitles = new[] { "Hammock Lullaby", "Night Window", "Paper Stars", "Static Test",
            "Curfew", "Umbrella Rain", "Wardrobe Waltz", "First Layer" };
        // Holds eight clips, matching the eight titles above. Changing the loop bound without the
        // title list leaves the two arrays with different lengths.
        c.jukebox.bgm = new AudioClip[8];
        for (int i = 0; i < 8; i++)
        {
            c.jukebox.bgm[i] = Named<AudioClip>("BGM " + i);
        }

        // Chain
        GameObject chainGo = Obj("Chain Container", c.canvas);
        ChainBehaviour chain = Add<ChainBehaviour>(chainGo);
        chain.cG = Add<CanvasGroup>(chainGo);
        chain.chainLabel = Add<Text>(Obj("Chain Label", chainGo.transform));
        // The slider's maximum is 3.
        chain.chainSlider = Bar("Chain Slider", chainGo.transform, 3f);
        chain.popupScore = chainPopup;
        chain.popupSpawnLoc = Obj("Chain Spawn Loc", c.canvas).transform;
        Obj("Chain Reward Spawn", null, 0f, 4f);
        // Tagged Item like the pooled items, but marked isPooled = false below and left out of the
        // pooler's list.
        GameObject lifePiece = Prefab("Life Piece", "Item");
        Circle(lifePiece, 0.3f);
        ItemMovement piece = Add<ItemMovement>(lifePiece);
        piece.stat = "lifePiece";
        piece.amount = 1;
        piece.isPooled = false;
        chain.lifePiece = lifePiece;

        // Boss labels, tests and timer
        GameObject bossLabel = Obj("Boss Label Container", c.canvas);
        // Starts fully transparent. The timer's CanvasGroup below starts the same way.
        Add<CanvasGroup>(bossLabel).alpha = 0f;
        Label("Boss Label", bossLabel.transform);
        // The slider's maximum is 10.
        Bar("Tests Slider", bossLabel.transform, 10f);
        GameObject tests = Obj("Test of Resolve Container", c.canvas);
        Add<Animator>(tests);
        Label("Test Name", tests.transform);
        Label("Bonus Counter", tests.transform);
        Label("History Counter", tests.transform);
        GameObject timer = Obj("Timer", c.canvas);
        Add<CanvasGroup>(timer).alpha = 0f;
        Label("Timer Label", timer.transform);
        Add<HighScoreBehaviour>(Obj("High Scores Container", c.canvas));
        Add<HighScoreBehaviour>(Obj("Stage Clear Score Process", c.canvas));

        // Pause menu
        c.pausePrefab = Prefab("Pause Menu", "Pause");
        // Each PauseButton call adds one child to the pause prefab. Only the Resume button, passed
        // true, becomes the default button here.
        SelectDefaultButton select = Add<SelectDefaultButton>(c.pausePrefab);
        select.defaultButton = PauseButton(c.pausePrefab, "Resume", true);
        PauseButton(c.pausePrefab, "Retry", false);
        PauseButton(c.pausePrefab, "Wake Up", false);
        PauseButton(c.pausePrefab, "Exit Game", false);

        // Effects, items and shots kept in the pool
        c.deathFx = Effect("Death Fx");
        c.nukeFx = Effect("Nuke Fx");
        c.explosion = Prefab("Explosion");
        // Adds three debris children under the explosion prefab, all with the same delay.
        for (int i = 0; i < 3; i++)
        {
            RandomDir debris = Add<RandomDir>(Obj("Debris " + i, c.explosion.transform));
            debris.delay = 0.24f;
        }
        GameObject poolerGo = Obj("Object Pooler", null, 0f, 0f, "ObjectPooler");
        ObjectPooler pooler = Add<ObjectPooler>(poolerGo);
        // Each pool's tag is written to match its prefab's name. Other strings in this file reuse
        // these tags: the turrets' prefab names, the shot's hitFx and the enemy drops.
        pooler.pools = new List<ObjectPooler.Pool>
        {
            Pool("PlayerShot", Shot("PlayerShot", 1), 24),
            Pool("Focus Shot", Shot("Focus Shot", 2), 24),
            Pool("POCPoof", Effect("POCPoof"), 16),
            Pool("Hit Fx", Effect("Hit Fx"), 8),
            Pool("Death Fx", c.deathFx, 8),
            Pool("Nuke Fx", c.nukeFx, 2),
            Pool("Score Popup", ScorePopup(), 8),
            Pool("Pow Item", Item("Pow Item", "pow", 250000), 8),
            Pool("Score Item", Item("Score Item", "score", 10000), 8),
        };

        // Enemy bullets
        c.sprayPattern = Prefab("Spray Pattern", "Pattern");
        // Adds four bullets stacked at the pattern's origin, each on the bullet layer and tagged
        // Hurt.
        for (int i = 0; i < 4; i++)
        {
            GameObject bullet = Obj("Bullet " + i, c.sprayPattern.transform, 0f, 0f, "Hurt");
            bullet.layer = BulletLayer;
            Circle(bullet, 0.1f);
            // Each bullet gets a HurtToPlayer with isBullet set and a RandomDir with no delay.
            Add<HurtToPlayer>(bullet).isBullet = true;
            RandomDir dir = Add<RandomDir>(bullet);
            dir.delay = 0f;
            dir.orphanedLand = false;
        }

        // The ship, its familiar and their turrets
        c.ship = Obj("Lumiette Ship", null, 0f, -6f);
        Add<Rigidbody2D>(c.ship);
        // The PlayerBehaviour and its 0.1 radius trigger sit on this child, not on the ship's
        // root, which has only the Rigidbody2D.
        GameObject hitbox = Obj("Hitbox", c.ship.transform, 0f, 0f, "Player");
        Circle(hitbox, 0.1f);
        PlayerBehaviour pb = Add<PlayerBehaviour>(hitbox);
        // 1 << 9 = 512, so only objects on the bullet layer match. Enemy bodies on layer 8 do not.
        pb.grazeMask = 1 << BulletLayer;
        GameObject cancel = Obj("Death Cancel", c.ship.transform);
        Add<PortableBulletCancel>(cancel).playerDeath = true;
        pb.deathCancel = cancel;
        // The turret adds its child at local (0, 0.3) on the ship. Its prefab name matches the
        // PlayerShot pool tag.
        TurretShoot main = Turret("Main Turret", c.ship.transform, "PlayerShot");
        main.isMainShot = true;
        main.laser = Add<SpriteRenderer>(Obj("Laser", main.transform));
        Turret("Focus Turret", c.ship.transform, "Focus Shot");
        // Starts at (1, -5.5), which is the ship's (0, -6) plus the offset (1, 0.5) set below.
        c.familiar = Obj("Familiar", null, 1f, -5.5f);
        FamiliarFollow ff = Add<FamiliarFollow>(c.familiar);
        ff.target = c.ship.transform;
        ff.offset = new Vector3(1f, 0.5f, 0f);
        // The familiar's turret uses the same PlayerShot pool as the main turret and is set apart
        // only by isFamiliar.
        Turret("Familiar Turret", c.familiar.transform, "PlayerShot").isFamiliar = true;

        // The score and lives labels go on the top HUD, and the pow label and slider on the bottom
        // one.
        JankUIBehaviour jank = Add<JankUIBehaviour>(Obj("Jank UI Management", c.canvas));
        jank.ff = ff;
        jank.uiScore = Label("Score", c.topHud);
        jank.uiLives = Label("Lives", c.topHud);
        jank.uiPowLabel = Label("Pow Label", bottomHud);
        // The slider's maximum is 999999.
        jank.uiPowSlider = Bar("Pow Slider", bottomHud, 999999f);
        return c;
    }

    /// <summary>
    /// The button and its DetectGsm share the object that Prompt creates. Prompt also adds a text
    /// child named after the button, such as "Resume Text".
    /// </summary>
    static Button PauseButton(GameObject menu, string name, bool isDefault)
    {
        GameObject go = Prompt(name, menu.transform, name);
        Button button = Add<Button>(go);
        DetectGsm d = Add<DetectGsm>(go);
        d.isDefault = isDefault;
        // Every button points back at the menu prefab it was built under.
        d.killParent = menu;
        return button;
    }

    /// <summary>
    /// tag is the key, prefab the template and size the count.
    /// </summary>
    static ObjectPooler.Pool Pool(string tag, GameObject prefab, int size)
    {
        return new ObjectPooler.Pool { tag = tag, prefab = prefab, size = size };
    }

    /// <summary>
    /// Both shots are tagged PlayerBullet and have a 0.2 radius. The main shot is built with power
    /// 1 and the focus shot with 2.
    /// </summary>
    static GameObject Shot(string name, int power)
    {
        GameObject shot = Prefab(name, "PlayerBullet");
        Circle(shot, 0.2f);
        ShootForward sf = Add<ShootForward>(shot);
        // This is the Hit Fx pool's tag, so the two strings must change together.
        sf.hitFx = "Hit Fx";
        sf.shotPower = power;
        return shot;
    }

    /// <summary>
    /// Uses a world-space TextMeshPro, not the UI label the other popups use.
    /// </summary>
    static GameObject ScorePopup()
    {
        GameObject go = Prefab("Score Popup");
        Add<TextMeshPro>(Obj("Score Popup Text", go.transform));
        return go;
    }

    /// <summary>
    /// Each item is tagged Item, has a 0.3 radius and is marked pooled, because both calls feed the
    /// pooler list.
    /// </summary>
    static GameObject Item(string name, string stat, int amount)
    {
        GameObject go = Prefab(name, "Item");
        Circle(go, 0.3f);
        ItemMovement item = Add<ItemMovement>(go);
        item.stat = stat;
        item.amount = amount;
        item.isPooled = true;
        return go;
    }

    /// <summary>
    /// Every turret sits 0.3 units above its parent's origin. prefabName is one of the pool tags.
    /// </summary>
    static TurretShoot Turret(string name, Transform parent, string prefabName)
    {
        TurretShoot t = Add<TurretShoot>(Obj(name, parent, 0f, 0.3f));
        t.prefabName = prefabName;
        return t;
    }

    /// <summary>
    /// An enemy body: tagged Enemy on the enemy layer, with its hitbox, sprite and drops, and a child
    /// tagged Hurt that takes a life from the ship on touch.
    /// </summary>
    static EnemyBehaviour Enemy(string name, Transform parent, Common c, float x = 0f, float y = 0f)
    {
        // Only this body object is put on the enemy layer. The hurtbox child keeps the default
        // layer 0 that a new GameObject gets, so masks built from EnemyLayer leave it out.
        GameObject go = Obj(name, parent, x, y, "Enemy");
        go.layer = EnemyLayer;
        Circle(go, 0.6f);
        Add<SpriteRenderer>(go);
        // The hurtbox is the same size as the body, with a radius of 0.6.
        GameObject hurt = Obj("Hurtbox", go.transform, 0f, 0f, "Hurt");
        Circle(hurt, 0.6f);
        Add<HurtToPlayer>(hurt);
        EnemyBehaviour eB = Add<EnemyBehaviour>(go);
        eB.deathFx = c.deathFx;
        eB.deathFxNonPooled = c.explosion;
        // Both strings are pool tags from BuildCommon.
        eB.drops = new[] { "Pow Item", "Score Item" };
        return eB;
    }

    /// <summary>
    /// The caller passes the pattern to fire, whether it repeats and its start and delay times, and
    /// they are stored on the gun as given.
    /// </summary>
    static BasicAI Gun(string name, Transform parent, GameObject pattern, bool repeat, float start, float delay)
    {
        BasicAI ai = Add<BasicAI>(Obj(name, parent));
        ai.pattern = pattern;
        ai.repeat = repeat;
        ai.start = start;
        ai.delay = delay;
        return ai;
    }

    /// <summary>
    /// Builds the boss as a prefab whose child named Body carries the enemy, boss and phase
    /// components, which are wired to each other both ways. BuildApartment finds that child by the
    /// name Body, so the name must stay.
    /// </summary>
    static GameObject Boss(string name, Common c, Phase[] phases, bool debugBoss)
    {
        GameObject root = Prefab(name);
        // Enemy reads the death effects from the Common, so BuildCommon has to have run first.
        EnemyBehaviour eB = Enemy("Body", root.transform, c);
        eB.enemyParentObject = root;
        eB.score = 100000;
        // Clears the explosion that Enemy set, so the boss keeps only the pooled death effect.
        eB.deathFxNonPooled = null;
        GameObject body = eB.gameObject;
        BossBehaviour bossB = Add<BossBehaviour>(body);
        PhaseBehaviour pB = Add<PhaseBehaviour>(body);
        eB.bossB = bossB;
        eB.pB = pB;
        bossB.pB = pB;
        bossB.eB = eB;
        // GetComponent returns the body's own 0.6 circle. The hurtbox collider is on a child and
        // is not included.
        bossB.hitboxes = new Collider2D[] { body.GetComponent<Collider2D>() };
        bossB.awardPrefab = FindPrefab("Clear Award");
        bossB.awardAmt = 1000000;
        bossB.postFightDialogue = 17;
        pB.nameOfBoss = name;
        pB.bossB = bossB;
        pB.eB = eB;
        // The phases are copied into a new list, so later changes to the caller's array do not
        // reach the boss.
        pB.phases = new PhaseList { Phase = new List<Phase>(phases) };
        // The sprite is the SpriteRenderer that Enemy added to the body.
        pB.sprites = new[] { body.GetComponent<SpriteRenderer>() };
        pB.particles = new[] { Add<ParticleSystem>(Obj("Aura", body.transform)) };
        GameObject hpBar = Obj("HP Bar", Obj("Boss Canvas", root.transform).transform);
        pB.hpSlider = Bar("HP Slider", hpBar.transform, 1f);
        // Created inactive under the boss root.
        pB.testsBackdrop = Inactive(Obj("Tests Backdrop", root.transform));
        pB.creditBalanceUpdate = FindPrefab("Credit Popup");
        Add<IssaBoss>(body);
        // Only the stage's boss, built with debugBoss true, gets this component. The tutorial boss
        // does not.
        if (debugBoss)
        {
            DebugBoss db = Add<DebugBoss>(body);
            db.songIndex = 3;
            db.objToMove = body.transform;
            db.pB = pB;
            db.patterns = new PatternList();
            for (int i = 0; i < 5; i++)
            {
                // Adds five guns, all at the body's origin and all firing the shared spray
                // pattern.
                db.patterns.Pattern.Add(new Pattern { patternPrefab = c.sprayPattern, bulletSource = Obj("Gun " + i, body.transform).transform });
            }
            Transform nodes = Obj("Nodes", root.transform).transform;
            db.phaseOneNodes = new Transform[6];
            for (int i = 0; i < 6; i++)
            {
                // x steps by 1.2 and y alternates between 0 and 1.5. For example, i = 0 gives (-3,
                // 0), i = 1 gives (-1.8, 1.5) and i = 5 gives (3, 1.5).
                db.phaseOneNodes[i] = Obj("Phase One Node " + i, nodes, -3f + i * 1.2f, (i % 2) * 1.5f).transform;
            }
            db.phaseTwoNodes = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                // x alternates between -2.5 and 2.5 while y falls by 0.5 each step, giving (-2.5,
                // 0), (2.5, -0.5), (-2.5, -1) and (2.5, -1.5).
                db.phaseTwoNodes[i] = Obj("Phase Two Node " + i, nodes, i % 2 == 0 ? -2.5f : 2.5f, -i * 0.5f).transform;
            }
        }
        return root;
    }

    static GameObject FindPrefab(string name)
    {
        // Transform.Find searches only the holder's direct children and returns null if none
        // matches. An unknown name then makes .gameObject throw. If two prefabs share a name, Find
        // returns one of them.
        return prefabs.Find(name).gameObject;
    }

    static Phase NewPhase(string phaseName, string prefsName, bool isTest, int health, float timer)
    {
        return new Phase { phaseName = phaseName, playerPrefsName = prefsName, isTest = isTest, phaseHealth = health, timer = timer };
    }

    // Scene 0: the apartment /////////////////////////////////////////

    static void BuildApartment()
    {
        // BuildCommon has to run first so that Boss and Effect below build into this scene's
        // holder.
        Common c = BuildCommon();
        Transform canvas = c.canvas;

        CinemachineVirtualCamera[] cams =
        {
            Add<CinemachineVirtualCamera>(Obj("CM Room")),
            Add<CinemachineVirtualCamera>(Obj("CM Hammock")),
        };
        // A CinemachineVirtualCamera's priority defaults to 10, so CM Room (10) outranks CM
        // Hammock (0) at the start.
        cams[1].Priority = 0;

        // Sits at (-4, 0), the same point as the hammock, with a 2 by 3 trigger.
        GameObject ssmGo = Obj("Start Screen Manager", null, -4f, 0f);
        Box(ssmGo, 2f, 3f);
        StartScreenManager ssm = Add<StartScreenManager>(ssmGo);
        ssm.jukebox = c.jukebox;
        ssm.loadingSplash = Add<Animator>(Obj("Loading Splash", canvas));
        ssm.logo = Add<CanvasGroup>(Prompt("Logo", canvas, "Press any button"));
        ssm.cM = cams;
        GameObject lumiette = Obj("Lumiette", null, -4f, -2f, "MenuPlayer");
        Add<Rigidbody2D>(lumiette);
        Circle(lumiette, 0.5f);
        Add<SpriteRenderer>(Obj("Lumiette Sprite", lumiette.transform));
        ssm.lumietteGround = lumiette;
        GameObject hammock = Obj("Hammock", null, -4f, 0f);
        Add<SpriteRenderer>(hammock);
        Add<ParticleSystem>(Obj("Hammock Particles", hammock.transform));
        ssm.lumietteHammock = hammock;
        ssm.lumietteSleepSprite = Named<Sprite>("Lumiette Asleep");
        ssm.lumietteAwakeSprite = Named<Sprite>("Lumiette Awake");
        // The ship and familiar are switched off in this scene and stored on the start screen
        // manager. BuildStage leaves them active.
        Inactive(c.ship);
        Inactive(c.familiar);
        ssm.lumietteStgContainers = new[] { c.ship, c.familiar };
        ssm.layerLabel = c.layerLabel;
        // The tutorial boss has a single test phase.
        ssm.tutorialBoss = Boss("Tutorial Boss", c, new[] { NewPhase("Test of Patience", "tutorialTest", true, 30, 20f) }, false);
        // Finds the child by its exact name, Body, as created by Boss. Only direct children are
        // searched.
        GameObject tutorialBody = ssm.tutorialBoss.transform.Find("Body").gameObject;
        Tutorial tutorial = Add<Tutorial>(tutorialBody);
        // These return the PhaseBehaviour and EnemyBehaviour that Boss added to this same body.
        tutorial.pB = tutorialBody.GetComponent<PhaseBehaviour>();
        tutorial.eB = tutorialBody.GetComponent<EnemyBehaviour>();
        ssm.pausePrefab = c.pausePrefab;
        ssm.outer = Obj("Outer");
        ssm.sleepInputPrompt = Prompt("Sleep Prompt", canvas, "Accept: back to sleep");
        ssm.groundConfiner = Obj("Ground Confiner");
        ssm.tutorialConfiner = Obj("Tutorial Confiner");
        GameObject clock = Obj("Clock Label", null, -4f, 1.5f);
        // The Clock and its TextMeshPro share one object, and the label field is given that
        // object.
        Add<Clock>(clock).clockText = Add<TextMeshPro>(clock);
        ssm.clockLabel = clock;
        ssm.spawnFx = Effect("Spawn Fx");
        ssm.umbrellaInteractable = Obj("Umbrella", null, 3f, -2f);

        // Room furniture
        GameObject wardrobeGo = Obj("Wardrobe", null, 2f, -2f);
        Box(wardrobeGo, 1.5f, 3f);
        Wardrobe wardrobe = Add<Wardrobe>(wardrobeGo);
        wardrobe.closetAnim = Add<Animator>(wardrobeGo);
        // The wardrobe, jukebox and computer prompts start inactive. The telescope's start prompt
        // below is left active.
        wardrobe.wardrobeInputPrompt = Inactive(Prompt("Wardrobe Prompt", canvas, "Accept: look inside"));

        GameObject telescopeGo = Obj("Telescope", null, 7f, -2f);
        Box(telescopeGo, 1.5f, 3f);
        Telescope telescope = Add<Telescope>(telescopeGo);
        telescope.ssm = ssm;
        telescope.startInputPrompt = Prompt("Start Prompt", canvas, "Accept: tutorial  Cancel: start");
        telescope.tutorialInputPrompt = Inactive(Prompt("Tutorial Prompt", canvas, "Shoot the target"));
        // The flash starts inactive. Its SpawnObj holds the Flash Burst prefab.
        GameObject flash = Inactive(Obj("Transition Flash", canvas));
        Add<SpawnObj>(flash).obj = Effect("Flash Burst");
        telescope.transitionFlash = flash;
        telescope.tutorialBossLoc = Obj("Tutorial Boss Loc", null, 0f, 3f).transform;

        GameObject jukeboxMenuGo = Obj("Jukebox Menu", null, -1f, -2f);
        Box(jukeboxMenuGo, 1.5f, 3f);
        JukeboxMenu jukeboxMenu = Add<JukeboxMenu>(jukeboxMenuGo);
        jukeboxMenu.closetAnim = Add<Animator>(jukeboxMenuGo);
        jukeboxMenu.wardrobeInputPrompt = Inactive(Prompt("Jukebox Prompt", canvas, "Accept: change the track"));
        jukeboxMenu.jb = c.jukebox;

        GameObject computerGo = Obj("Computer", null, 4.5f, -2f);
        Box(computerGo, 1.5f, 3f);
        Computer computer = Add<Computer>(computerGo);
        computer.closetAnim = Add<Animator>(computerGo);
        computer.wardrobeInputPrompt = Inactive(Prompt("Computer Prompt", canvas, "Accept: use the computer"));
        // Inactive, and parented to the computer so it moves with it.
        computer.inGameMonitor = Inactive(Obj("Monitor", computerGo.transform));
        Transform screen = Obj("Computer Canvas", canvas).transform;
        computer.worldspaceCanvas = screen.gameObject;
        computer.unlockablesUI = Obj("Unlockables UI", screen);
        computer.settingsUI = Obj("Settings UI", screen);
        computer.graphicsQuality = Label("Graphics Quality", screen);
        computer.fullscreenToggle = Label("Fullscreen Toggle", screen, "Toggle Fullscreen");
        computer.vibrationToggle = Label("Vibration Toggle", screen);
        computer.creditBalance = Label("Credit Balance", screen);
        // These are indices handed over as plain numbers.
        computer.tipsDialogue = new[] { 14, 15, 16 };

        // The room's interactables lie along y = -2 at x = -1, 2, 4.5 and 7. This 0.5-wide box at
        // x = 9.5 lies beyond them.
        GameObject edge = Obj("Room Edge", null, 9.5f, -2f);
        Box(edge, 0.5f, 3f);
        Add<InNOut>(edge).ssm = ssm;

        GameObject snow = Obj("Snow", null, 0f, 5f);
        Add<SnowBehaviour>(snow).snow = Add<ParticleSystem>(snow);

        GameObject portrait = Obj("Portrait", null, 0f, 1f);
        Add<SomebodysWatchingMe>(portrait);
        // zMod is set to 90.
        Add<TrackTarget>(Obj("Portrait Eyes", portrait.transform)).zMod = 90f;

        // Parented to the outer object, which sits at the origin, so its world position is also
        // (12, 2).
        GameObject drone = Obj("Drone", ssm.outer.transform, 12f, 2f);
        Add<NPCMovement>(drone);
    }

    // Scene 1: the first stage ///////////////////////////////////////

    static void BuildStage()
    {
        // Builds the stage in this order: shared objects, play-area edges, waves, manager, debug
        // boss, background and radial slider. The waves come before the manager and the debug
        // manager because both take them as references.
        Common c = BuildCommon();
        Transform canvas = c.canvas;

        // Play area edges
        Despawner("Despawner Top", 0f, 12f, 30f, 2f);
        Despawner("Despawner Bottom", 0f, -12f, 30f, 2f);
        Despawner("Despawner Left", -12f, 0f, 2f, 30f);
        Despawner("Despawner Right", 12f, 0f, 2f, 30f);

        // The 20 by 3 box at y = 8.5 spans y 7 to 10 across the top of the play area.
        GameObject fade = Obj("HUD Fade Zone", null, 0f, 8.5f);
        Box(fade, 20f, 3f);
        // This returns the CanvasGroup that BuildCommon put on the top HUD.
        Add<OverlapFade>(fade).canvasToFade = c.topHud.GetComponent<CanvasGroup>();

        // Waves
        GameObject paramookA = Paramook("Paramook A", c, -4f, false);
        // Only Paramook B is built with a mini mook to spawn. A and C, at x = -4 and 4, are built
        // without one.
        GameObject paramookB = Paramook("Paramook B", c, 0f, true);
        GameObject paramookC = Paramook("Paramook C", c, 4f, false);
        GameObject curfewGo = Obj("Curfew Enforcers", null, 0f, 6f);
        CurfewEnforcers curfew = Add<CurfewEnforcers>(curfewGo);
        // Five spawns in this order: the straight rail ship, the curved one, then paramooks A, B
        // and C.
        curfew.spawns = new[] { RailShip("Embiggened Ship One", c, PlayMode.Linear, false), RailShip("Embiggened Ship Two", c, PlayMode.Catmull, true), paramookA, paramookB, paramookC };
        // The core sits at local (0, 3) under an object at (0, 6), so its world position is (0,
        // 9).
        EnemyBehaviour core = Enemy("Curfew Core", curfewGo.transform, c, 0f, 3f);
        core.defaultHealth = 300;
        curfew.eB = core;

        GameObject drip = Prefab("Drip Wave");
        DripFeedSpawner dfs = Add<DripFeedSpawner>(drip);
        dfs.dripStart = 0.42f;
        // The array has three slots, one for each mook the loop below creates.
        dfs.spawns = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // x = -2 + 2i, so the mooks sit at -2, 0 and 2.
            EnemyBehaviour eB = Enemy("Drip Mook " + i, drip.transform, c, -2f + i * 2f, 0f);
            // Each drip mook is its own parent object, unlike paramooks and rail ships, whose
            // parent is their prefab root.
            eB.enemyParentObject = eB.gameObject;
            eB.bulletPatterns = new[] { Gun("Drip Gun " + i, eB.transform, c.sprayPattern, false, 0.69f, 0f) };
            // Each mook is deactivated after it is wired, and the same objects are what the
            // spawner's array holds.
            dfs.spawns[i] = Inactive(eB.gameObject);
        }

        // Stage manager, nuke and debug keys
        GameObject nuke = Prefab("Nuke");
        BombBehaviour bomb = Add<BombBehaviour>(nuke);
        bomb.executeOnStart = true;
        bomb.superNuke = true;
        bomb.bombFx = c.nukeFx;
        // 1 << 8 = 256, so only enemy bodies match. Hurtboxes on layer 0 and bullets on layer 9 do
        // not.
        bomb.layerMask = 1 << EnemyLayer;
        // Sets the array size to 69.
        bomb.nonAllocArraySize = 69;
        GameObject managerGo = Obj("Layer One Manager");
        LayerOneManager manager = Add<LayerOneManager>(managerGo);
        manager.jukebox = c.jukebox;
        manager.introAnim = Add<Animator>(Obj("Intro", canvas));
        manager.layerLabel = c.layerLabel;
        manager.spawnLoc = Obj("Spawn Loc", null, 0f, 4f).transform;
        // Paramook A and the spray pattern are also used elsewhere: A is in the curfew spawns and
        // the debug list, and the pattern is the shared spray pattern.
        manager.prefabs = new[] { drip, paramookA, c.sprayPattern };
        manager.pausePrefab = c.pausePrefab;
        manager.nuke = nuke;

        GameObject debugGo = Obj("Debug Mode Manager");
        DebugModeManager debug = Add<DebugModeManager>(debugGo);
        // The debug boss has two phases. The second, passed string.Empty, has no prefs name.
        debug.boss = Boss("Boss", c, new[]
        {
            NewPhase("Test of Resolve", "testOfResolve", true, 60, 30f),
            NewPhase("Curfew Bell", string.Empty, false, 90, 40f),
        }, true);
        debug.bossSpawnLoc = Obj("Boss Spawn Loc", null, 0f, 3f).transform;
        debug.mookSpawnLoc = Obj("Mook Spawn Loc", null, 0f, 6f).transform;
        debug.mookSpawners = new[] { paramookA, paramookB, paramookC };
        debug.jukebox = c.jukebox;
        debug.dialogueCanvas = canvas;

        // Background
        GameObject bg = Obj("Background", null, 0f, 0f);
        BGScroller scroller = Add<BGScroller>(bg);
        // Three sky and three rooftop children are added to each group.
        scroller.groupOne = new GameObject[3];
        scroller.groupTwo = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            scroller.groupOne[i] = Obj("Sky " + i, bg.transform);
            scroller.groupTwo[i] = Obj("Rooftops " + i, bg.transform);
            // Only index 0 of each group starts active.
            if (i > 0)
            {
                scroller.groupOne[i].SetActive(false);
                scroller.groupTwo[i].SetActive(false);
            }
        }

        GameObject radial = Obj("Radial Slider", canvas);
        RadialMultiValueSlider slider = Add<RadialMultiValueSlider>(radial);
        // Two named values are added, at 0.25 and 0.75.
        slider.values.Add(new RadialMultiValueSlider.Value { name = "Shot", actualValue = 0.25f });
        slider.values.Add(new RadialMultiValueSlider.Value { name = "Bomb", actualValue = 0.75f });
        Add<ExampleScript>(radial).slider = slider;
    }

    /// <summary>
    /// A trigger box with a DespawnerBehaviour, placed in world space because it has no parent.
    /// </summary>
    static void Despawner(string name, float x, float y, float width, float height)
    {
        GameObject go = Obj(name, null, x, y);
        Box(go, width, height);
        Add<DespawnerBehaviour>(go);
    }

    /// <summary>
    /// A mook that walks to its target, faces the ship and attacks on a timer.
    /// </summary>
    static GameObject Paramook(string name, Common c, float x, bool spawnsMook)
    {
        // Everything is built under a prefab root at the origin. For x = -4, the mook sits at (-4,
        // 0) and its target at (-4, -2), two units straight below it.
        GameObject root = Prefab(name);
        Transform target = Obj("Mook Target", root.transform, x, -2f).transform;
        EnemyBehaviour eB = Enemy("Mook", root.transform, c, x, 0f);
        eB.enemyParentObject = root;
        // When spawnsMook is true, a separate Mini Mook prefab is made, with its body as the only
        // child, and handed to the mook.
        if (spawnsMook)
        {
            GameObject mini = Prefab("Mini Mook");
            Enemy("Mini Mook Body", mini.transform, c).enemyParentObject = mini;
            eB.spawnOfMook = mini;
        }
        EnemyAnimBehaviour anim = Add<EnemyAnimBehaviour>(eB.gameObject);
        anim.anim = Add<Animator>(eB.gameObject);
        anim.sR = eB.GetComponent<SpriteRenderer>();
        anim.moveTarget = target;
        anim.objToMove = eB.transform;
        // The animation component fires the shared spray pattern from the mook's own transform.
        anim.repeatAnim = true;
        anim.bulletPattern = c.sprayPattern;
        anim.bulletSource = eB.transform;
        anim.trackHorizontally = true;
        return root;
    }

    /// <summary>
    /// A ship that rides its rail, firing its pattern on repeat.
    /// </summary>
    static GameObject RailShip(string name, Common c, PlayMode mode, bool curved)
    {
        // Builds a rail with four nodes under a prefab root, puts the ship at node 0 and has a
        // Mover carry the ship along the rail.
        GameObject root = Prefab(name);
        Rail rail = Add<Rail>(Obj("Rail", root.transform));
        rail.nodes = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            // x = -6 + 4i gives -6, -2, 2 and 6. A straight rail drops y by 1 each node (0, -1,
            // -2, -3). A curved rail alternates y between 0 and 2.
            rail.nodes[i] = Obj("Node " + i, rail.transform, -6f + i * 4f, curved ? (i % 2) * 2f : -i).transform;
        }
        // Starts at (-6, 0), the same spot as node 0.
        EnemyBehaviour eB = Enemy("Ship", root.transform, c, -6f, 0f);
        eB.enemyParentObject = root;
        eB.score = 5000;
        eB.defaultHealth = 20;
        // Unlike the drip guns, this one repeats, with a start of 0.69 and a delay of 1.42.
        eB.bulletPatterns = new[] { Gun("Ship Gun", eB.transform, c.sprayPattern, true, 0.69f, 1.42f) };
        Mover mover = Add<Mover>(root);
        mover.rail = rail;
        mover.objToMove = eB.transform;
        mover.mode = mode;
        mover.isLooping = true;
        // Only the curved ship sets pingPong and isRotating. The straight one leaves both false.
        mover.pingPong = curved;
        mover.isRotating = curved;
        mover.lifeTime = 12f;
        return root;
    }
}
