using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The game's scenes, built in code from blank placeholders holding the game's components: boot,
/// splash, course selector, each course's hole selector, each hole, and the cheat-unlock hole.
/// </summary>
public static class Scenes
{
    // The hole scenes: a green of Width x Depth tiles inside a ring of fairway; the ball starts on
    // the middle row, BallToHole tiles before the hole.
    private const int Width = 8;
    private const int Depth = 5;
    private const int BallTile = 2;
    private const int BallToHole = 3;
    private const float BallScale = 0.15f;
    // The holes with level objects and with rain.
    private const string LevelObjectsScene = "Course1Hole3";
    private const string RainScene = "Course2Hole1";
    // The hole with the entrance to the secret hole.
    private const string SecretEntranceScene = "Course1Hole2";
    // The hole with out-of-bounds ground.
    private const string OutOfBoundsScene = "Course1Hole1";

    public static void Register(Assets assets)
    {
        GameData data = assets.GameData;
        Engine.RegisterScene(Assets.BootScene, () => Boot(assets));
        Engine.RegisterScene(Assets.SplashScene, Splash);
        Engine.RegisterScene(data.CourseSelectorScene, () => Menu(data.Courses, null));
        foreach (CourseData course in data.Courses)
        {
            CourseData c = course;
            Engine.RegisterScene(c.Scene, () => Menu(null, c.Holes));
            foreach (HoleData hole in c.Holes)
            {
                Engine.RegisterScene(hole.Scene, () => Hole(assets, false));
            }
        }
        Engine.RegisterScene(data.CheatUnlockScene, () => Hole(assets, true));
    }

    /// <summary>
    /// The objects kept for the whole run: GameScene, the UI with its screens, the clocks, the
    /// screen watcher and the event system.
    /// </summary>
    private static void Boot(Assets assets)
    {
        GameScene scene = Kept("GameScene").AddComponent<GameScene>();
        scene.GameData = assets.GameData;
        Kept("TimeHelper").AddComponent<TimeHelper>();
        Kept("DeviceChange").AddComponent<DeviceChange>();
        Kept("EventSystem").AddComponent<EventSystem>();

        GameObject root = Blank.Object("GameUI", null);
        UnityEngine.Object.DontDestroyOnLoad(root);
        root.AddComponent<Canvas>();
        GameUI ui = root.AddComponent<GameUI>();
        ui.Canvas = root.GetComponent<Canvas>();
        ui.SplashScene = Assets.SplashScene;
        Engine.BuildAssets(() =>
        {
            ui.SplashScreenUIPrefab = Blank.Make<SplashScreenUI>("SplashScreenUI", null);
            ui.SplashScreenUIPrefab.NextScene = assets.GameData.CourseSelectorScene;
            InGameView inGame = Blank.Make<InGameView>("InGameView", null);
            // A scorecard for each player, its name with a shadow.
            Array.Resize(ref inGame.PlayerBoards, GameScene.MAX_PLAYERS);
            for (int i = 0; i < inGame.PlayerBoards.Length; ++i)
            {
                inGame.PlayerBoards[i] = inGame.PlayerBoards[i] ?? Blank.Make<ParBoard>("PlayerBoards" + i, inGame.transform);
                inGame.PlayerBoards[i].PlayerNameText.gameObject.AddComponent<Shadow>();
                NineHoles(inGame.PlayerBoards[i]);
            }
            ui.InGameUIPrefab = inGame;
            MapSelectorView map = Blank.Make<MapSelectorView>("MapSelectorView", null);
            NineHoles(map.YourMPGameParBoard);
            NineHoles(map.TheirMPGameParBoard);
            // Panel contents go inside their panels; the info panel opens on its button.
            Blank.Move(map, map.ChampionshipGroup.transform, "ChampionshipScore", "ChampionshipStars");
            Blank.Move(map, map.TargetTimeGroup.transform, "TargetTimeBronze", "TargetTimeSilver", "TargetTimeGold", "TimedModeStars");
            Blank.Move(map, map.TargetTimeCourseInfoGroup.transform, "BestTime");
            Blank.Move(map, map.CourseCanvasGroup, "Championship", "TimedMode", "TargetTime", "FreePlay", "CourseInfo", "CancelCourseInfo");
            Blank.Move(map, map.CourseLockedPrompt, "CourseLockedText");
            // The course panel's content sits in its landscape or its portrait place.
            View.OrientationItem panelContent = new View.OrientationItem();
            panelContent.Item = map.CourseInfoContent;
            panelContent.LandscapeParent = (RectTransform)map.CourseInfoLandscapePanel;
            panelContent.PortraitParent = (RectTransform)map.CourseInfoPortraitPanel;
            map.OrientationItems.Add(panelContent);
            Blank.Move(map, map.SubOptions, "Quality", "Audio", "Leaderboard");
            Blank.Move(map, map.InfoPanel.transform, "CheatUnlock", "InfoPage", "StatsPage", "StatsButton",
                "ShowTouches", "HideTouches", "InfoBack", "Privacy", "Support", "ResetAchievements");
            Blank.Move(map, map.StatsPageContents.transform, "StatsGrid", "ResetStats");
            Blank.Move(map, map.LanguagePanel.transform, "LanguageGridTV", "LanguageBack");
            // The multiplayer screen: the mode choice, the match list and the selected match's info.
            Blank.Move(map, map.MPGameInfoContentsGroup.transform, "YourMPGame", "TheirMPGame", "MPMatchName", "WaitForMatch", "PlayMatch", "QuitMatch");
            Blank.Move(map, map.MPGameInfoGroup.transform, "MPGameInfoContents", "GetMatchInfo");
            Blank.Move(map, map.MPGamesListGroup.transform, "MPGamesHolder", "MPGamesSpinner", "RefreshMatches");
            Blank.Move(map, map.MPChooseModeGroup.transform, "PlayOffline", "PlayOnline");
            Blank.Move(map, map.MPScreen.transform, "MPChooseMode", "MPChooseNumPlayers", "MPGamesList", "MPGameInfoGroup", "AwaitingConnection");
            Blank.Move(map, map.MPChooseCourse.transform, "MPGameType");
            map.CreditsText.transform.SetParent(Blank.Make<ScrollRect>("Credits", map.InfoPageContents.transform).transform, false);
            // A flag for each language of the table; the panel holds a button for each other one.
            map.LanguageSprites = new MapSelectorView.LanguageSprite[] { Language("English"), Language("French") };
            for (int i = map.LanguageSprites.Length - 1; i < map.OtherLanguageButtonIcons.Length; ++i)
            {
                UnityEngine.Object.DestroyImmediate(map.OtherLanguageButtonIcons[i].gameObject);
            }
            Array.Resize(ref map.OtherLanguageButtonIcons, map.LanguageSprites.Length - 1);
            foreach (Image icon in map.OtherLanguageButtonIcons)
            {
                icon.transform.SetParent(Blank.Make<Button>("Language", map.LanguageGridTV).transform, false);
            }
            map.HideTouchesButton.gameObject.SetActive(false);
            map.InfoPanel.SetActive(false);
            ui.MapSelectorUIPrefab = map;
        });
        Blank.Fill(ui);
        // A tutorial's text fades with its canvas.
        Blank.Move(ui.TutorialUI, ui.TutorialUI.Canvas, "Text");
        Blank.Move(ui.SecondaryTutorialUI, ui.SecondaryTutorialUI.Canvas, "Text");
        ui.Popup.gameObject.SetActive(false);
        ui.LoadingIcon.gameObject.SetActive(false);
        ui.DebugText.gameObject.SetActive(false);
        ui.CheatInUse.SetActive(false);
        ui.FadeOverlay.gameObject.SetActive(false);
        foreach (RectTransform indicator in ui.TouchIndicators)
        {
            indicator.gameObject.SetActive(false);
        }
    }

    // A score card holds a cell for each of a round's nine holes.
    private static void NineHoles(ParBoard board)
    {
        int made = board.ScoreItems.Length;
        Array.Resize(ref board.ScoreItems, 9);
        for (int i = made; i < board.ScoreItems.Length; ++i)
        {
            board.ScoreItems[i] = Blank.Make<Text>("ScoreItems" + i, board.transform);
        }
    }

    private static MapSelectorView.LanguageSprite Language(string language)
    {
        MapSelectorView.LanguageSprite entry = new MapSelectorView.LanguageSprite();
        entry.Language = language;
        entry.LanguageIconSource = new Sprite();
        entry.LanguageIconSource.name = language;
        return entry;
    }

    private static GameObject Kept(string name)
    {
        GameObject go = new GameObject(name);
        UnityEngine.Object.DontDestroyOnLoad(go);
        return go;
    }

    private static void Splash()
    {
        GameObject go = new GameObject("SplashCamera");
        go.transform.position = new Vector3(0f, 10f, -20f);
        SplashCamera splash = go.AddComponent<SplashCamera>();
        splash.Camera = go.AddComponent<Camera>();
    }

    /// <summary>
    /// A menu: the menu camera and one small terrain per course (course selector) or per hole
    /// (a course's hole selector), in a row along x.
    /// </summary>
    private static void Menu(CourseData[] courses, HoleData[] holes)
    {
        GameObject go = new GameObject("MenuCamera");
        go.transform.position = new Vector3(0f, 10f, -20f);
        go.transform.eulerAngles = new Vector3(25f, 0f, 0f);
        go.AddComponent<Camera>();
        go.AddComponent<BlurOptimized>();
        go.AddComponent<MenuCamera>();

        int count = courses != null ? courses.Length : holes.Length;
        for (int i = 0; i < count; ++i)
        {
            string name = courses != null ? courses[i].name : holes[i].name;
            GameObject terrainGo = new GameObject(name);
            terrainGo.transform.position = new Vector3(i * 20f, 0f, 0f);
            Terrain terrain = terrainGo.AddComponent<Terrain>();
            terrain.TerrainConfig = terrainGo.AddComponent<TerrainConfig>();
            SceneSelection selection = terrainGo.AddComponent<SceneSelection>();
            if (courses != null)
            {
                selection.Course = courses[i];
            }
            else
            {
                selection.Hole = holes[i];
            }
        }
    }

    /// <summary>
    /// A hole: the terrain with its tiles and the hole, the ball and the camera rig.
    /// </summary>
    private static void Hole(Assets assets, bool unlocksAllHolesCheat)
    {
        // The ball and the rig first: the terrain's start resets the ball, which needs its own.
        float row = (Depth + 2) * 0.5f;
        Vector3 start = new Vector3(BallTile + 0.5f, BallScale * 0.5f, row);
        GameObject ballGo = new GameObject("GolfBall");
        ballGo.transform.position = start;
        ballGo.transform.localScale = Vector3.one * BallScale;
        ballGo.AddComponent<Rigidbody>();
        SphereCollider ballCollider = ballGo.AddComponent<SphereCollider>();
        ballCollider.sharedMaterial = new PhysicMaterial();
        ballCollider.sharedMaterial.dynamicFriction = assets.Green.Material.dynamicFriction;
        GolfBall ball = ballGo.AddComponent<GolfBall>();
        ball.Collider = ballCollider;
        ball.Renderer = ballGo.AddComponent<MeshRenderer>();
        Blank.Fill(ball);
        ball.HitBallSound = "HitBall";
        ball.HitBallStrongSound = "HitBallStrong";
        ball.HitBallWeakSound = "HitBallWeak";
        ball.PuttSound = "Putt";
        ball.PuttWeakSound = "PuttWeak";

        Rig(ball, start);

        GameObject root = new GameObject("Terrain");
        TerrainConfig config = root.AddComponent<TerrainConfig>();
        config.TerrainTiles.Add(Tile(TerrainTile.ETileType.Edge, 0, assets.Fairway));
        config.TerrainTiles.Add(Tile(TerrainTile.ETileType.Grass, 1, assets.Fairway));
        config.TerrainTiles.Add(Tile(TerrainTile.ETileType.CutGrass, 2, assets.Green));
        Terrain terrain = root.AddComponent<Terrain>();
        terrain.TerrainConfig = config;

        Mesh mesh = TileMesh();
        int floor = LayerMask.NameToLayer("Floor");
        for (int x = 0; x < Width + 2; ++x)
        {
            for (int z = 0; z < Depth + 2; ++z)
            {
                GameObject go = new GameObject("Block " + x + "," + z);
                go.layer = floor;
                go.transform.SetParent(root.transform, false);
                go.transform.localPosition = new Vector3(x * Terrain.TILE_SIZE, 0f, z * Terrain.TILE_SIZE);
                MeshFilter filter = go.AddComponent<MeshFilter>();
                filter.sharedMesh = mesh;
                go.AddComponent<MeshRenderer>();
                MeshCollider collider = go.AddComponent<MeshCollider>();
                collider.sharedMesh = mesh;
                TerrainBlock block = go.AddComponent<TerrainBlock>();
                block.Config = config;
                block.Filter = filter;
                block.MeshHits = collider;
                block.BlockX = x;
                block.BlockZ = z;
                bool green = x > 0 && x <= Width && z > 0 && z <= Depth;
                block.TileIndex = green ? 2 : 1;
                block.SurfaceType = config.TerrainTiles[block.TileIndex].TileType;
            }
        }

        GameObject holeGo = new GameObject("GolfHole");
        holeGo.layer = LayerMask.NameToLayer("Ignore Raycast");
        holeGo.transform.SetParent(root.transform, false);
        holeGo.transform.localPosition = new Vector3(BallTile + BallToHole + 0.5f, 0f, row);
        SphereCollider trigger = holeGo.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = 0.1f;
        GolfHole hole = holeGo.AddComponent<GolfHole>();
        hole.UnlocksAllHolesCheat = unlocksAllHolesCheat;
        Blank.Fill(hole);

        if (Engine.ActiveSceneName == SecretEntranceScene)
        {
            // Off the ball's row, two tiles beside the flag.
            GameObject secretGo = new GameObject("SecretEntrance");
            secretGo.layer = holeGo.layer;
            secretGo.transform.SetParent(root.transform, false);
            secretGo.transform.localPosition = holeGo.transform.localPosition + new Vector3(0f, 0f, -2f);
            secretGo.AddComponent<SphereCollider>().isTrigger = true;
            secretGo.GetComponent<SphereCollider>().radius = trigger.radius;
            GolfHole entrance = secretGo.AddComponent<GolfHole>();
            entrance.SecretHole = assets.SecretHole;
            Blank.Fill(entrance);
        }

        if (Engine.ActiveSceneName == OutOfBoundsScene)
        {
            OutOfBounds(assets, root.transform, config);
        }

        if (Engine.ActiveSceneName == LevelObjectsScene)
        {
            LevelObjects(assets, terrain, hole);
        }
        else if (Engine.ActiveSceneName == RainScene)
        {
            new GameObject("Rain").AddComponent<RainObject>();
        }
    }

    /// <summary>
    /// The windy hole's level objects, off the ball's row: wind, a windmill, a water tile, a tile
    /// of long grass, a tree, a crate that the ball smashes, two secrets to find (they unlock the
    /// secret hole) and a block that moves with the terrain.
    /// </summary>
    private static void LevelObjects(Assets assets, Terrain terrain, GolfHole hole)
    {
        Transform root = terrain.transform;
        TerrainConfig config = terrain.TerrainConfig;
        hole.WindyFlagSound = "Flag_Wind";

        WindObject wind = Child<WindObject>("Wind", null);
        wind.transform.position = new Vector3(5f, 3f, 3.5f);
        wind.WindParticles = Child<ParticleSystem>("WindParticles", wind.transform);

        Windmill windmill = Child<Windmill>("Windmill", null);
        windmill.transform.position = new Vector3(8.5f, 0f, 0.5f);
        windmill.SpinTarget = Child<MeshFilter>("Sails", windmill.transform).transform;
        windmill.CreakSound = "Windmill_Creak";
        windmill.SpinLoopSound = "Windmill_Loop";

        // The water tile gets its water block as the level editor gives it one.
        WaterBlock water = null;
        Engine.BuildAssets(() =>
        {
            water = Child<WaterBlock>("WaterBlock", null);
            water.UID = 1;
            water.Replacement = water.gameObject.AddComponent<WaterBlockReplacement>();
            water.Replacement.Filter = Drawn("Surface", water.transform);
            water.Replacement.FringesFilter = Drawn("Fringes", water.transform);
            water.Replacement.EdgesFilter = Drawn("Edges", water.transform);
        });
        TerrainTile waterTile = Tile(TerrainTile.ETileType.Water, 3, null);
        waterTile.Block = water;
        config.TerrainTiles.Add(waterTile);
        config.TerrainTiles.Add(Tile(TerrainTile.ETileType.LongGrass, 4, assets.Fairway));
        TerrainBlock pond = Block(root, 9, 6);
        pond.TileIndex = 3;
        pond.UpdateSurface();
        TerrainBlock rough = Block(root, 1, 6);
        rough.TileIndex = 4;
        rough.SurfaceType = TerrainTile.ETileType.LongGrass;
        // Raised with the level editor's tool on a mesh of its own: ground is never below 0.5.
        rough.Filter.sharedMesh = rough.MeshHits.sharedMesh = TileMesh();
        rough.SetHeight(rough.transform.position + new Vector3(0.5f, 0f, 0.5f), 0.5f, 1f, 2f, 5f);
        terrain.GrassParticles = Child<ParticleSystem>("Grass", null);

        TerrainProp tree = Trigger("Tree", new Vector3(7.5f, 0f, 0.5f), root).AddComponent<TerrainProp>();
        tree.gameObject.layer = LayerMask.NameToLayer("Tree");
        tree.Block = Block(root, 7, 0);
        tree.Block.Trees.Add(tree);
        tree.ImpactFx = Child<ParticleSystem>("ImpactFx", tree.transform);
        tree.BounceFx = Child<ParticleSystem>("BounceFx", tree.transform);

        SmashObject crate = Trigger("Crate", new Vector3(4.5f, 0.2f, 1.5f), null).AddComponent<SmashObject>();
        crate.DestroyFx = Fx(crate.transform);
        crate.MeshFilter = crate.GetComponent<MeshFilter>();

        SecretObjectController secrets = Child<SecretObjectController>("Secrets", null);
        Engine.BuildAssets(() =>
        {
            secrets.Prefab = Trigger("Pumpkin", Vector3.zero, null).AddComponent<SecretObject>();
            secrets.Prefab.DestroyFx = Fx(secrets.Prefab.transform);
            secrets.Prefab.MeshFilter = secrets.Prefab.GetComponent<MeshFilter>();
        });
        secrets.Count = 2;
        secrets.NumNeededToFind = 2;
        secrets.HoleToUnlock = assets.SecretHole;
        for (int id = 0; id < secrets.Count; ++id)
        {
            SecretObjectSpawner spawner = Child<SecretObjectSpawner>("Secret " + id, null);
            spawner.transform.position = new Vector3(6.5f + id, 0.2f, id == 0 ? 5.5f : 1.5f);
            spawner.Id = id;
        }

        MovingBlock moving = Child<MovingBlock>("MovingBlock", null);
        moving.transform.position = new Vector3(8.5f, 0f, 5.5f);
        moving.TerrainParent = terrain;
    }

    /// <summary>
    /// Out of bounds: the column of tiles behind the tee, and a region over the row on the ball's
    /// left.
    /// </summary>
    private static void OutOfBounds(Assets assets, Transform root, TerrainConfig config)
    {
        config.TerrainTiles.Add(Tile(TerrainTile.ETileType.OutOfBounds, config.TerrainTiles.Count, assets.Fairway));
        for (int z = 0; z < Depth + 2; ++z)
        {
            TerrainBlock block = Block(root, 0, z);
            block.TileIndex = config.TerrainTiles.Count - 1;
            block.SurfaceType = TerrainTile.ETileType.OutOfBounds;
        }

        // Its points are set before it wakes, which turns them into world points.
        GameObject regionGo = new GameObject("Region");
        regionGo.SetActive(false);
        regionGo.layer = LayerMask.NameToLayer("EditorOnly");
        regionGo.transform.SetParent(root, false);
        regionGo.AddComponent<MeshRenderer>();
        TerrainRegion region = regionGo.AddComponent<TerrainRegion>();
        region.Points.Add(new Vector3(1f, 0f, Depth + 1));
        region.Points.Add(new Vector3(Width + 2, 0f, Depth + 1));
        region.Points.Add(new Vector3(Width + 2, 0f, Depth + 2));
        region.Points.Add(new Vector3(1f, 0f, Depth + 2));
        regionGo.SetActive(true);
    }

    // The terrain's tile at (x, z): its children are the tiles, column by column.
    private static TerrainBlock Block(Transform terrain, int x, int z)
    {
        return terrain.GetChild(x * (Depth + 2) + z).GetComponent<TerrainBlock>();
    }

    // A new object holding a T, under parent or at the root.
    private static T Child<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go.AddComponent<T>();
    }

    private static MeshFilter Drawn(string name, Transform parent)
    {
        MeshFilter filter = Child<MeshFilter>(name, parent);
        filter.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Water"));
        return filter;
    }

    // An object at position that the ball passes through (a trigger), with a mesh.
    private static GameObject Trigger(string name, Vector3 position, Transform parent)
    {
        SphereCollider trigger = Child<SphereCollider>(name, parent);
        trigger.isTrigger = true;
        trigger.radius = 0.3f;
        trigger.transform.position = position;
        trigger.gameObject.AddComponent<MeshFilter>();
        return trigger.gameObject;
    }

    // An object's break effect: an inactive particle group with its particles.
    private static ParticleGroup Fx(Transform parent)
    {
        ParticleGroup fx = Child<ParticleSystem>(parent.name + "Fx", parent).gameObject.AddComponent<ParticleGroup>();
        fx.gameObject.SetActive(false);
        return fx;
    }

    /// <summary>
    /// The camera rig: the pivot looks along +x at the hole, the camera sits behind it.
    /// </summary>
    private static void Rig(GolfBall ball, Vector3 target)
    {
        GameObject rig = new GameObject("PlayerCamera");
        rig.transform.position = target;
        rig.transform.eulerAngles = new Vector3(45f, 90f, 0f);
        PlayerCamera pc = rig.AddComponent<PlayerCamera>();
        pc.Ball = ball;
        pc.CameraObj = Child<Camera>("Camera", rig.transform);
        pc.CameraObj.transform.localPosition = new Vector3(0f, 0f, -pc.IdleHeight);
        pc.PredictionArc = Child<LineRenderer>("PredictionArc", rig.transform);
        pc.ImpactProjector = Projector("ImpactProjector", rig.transform);
        pc.TouchProjector = Projector("TouchProjector", rig.transform);
        pc.ArcLineShadowProjector = Projector("ArcLineShadowProjector", new GameObject("ArcLineShadow").transform);
        pc.ArcLineShadowProjector.transform.parent.SetParent(rig.transform, false);
        pc.LookTarget = new GameObject("LookTarget").transform;
        pc.LookTarget.position = target;
        pc.LookTarget.SetParent(rig.transform, true);

        AnimationCurve linear = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        pc.PullBackCurve = linear;
        pc.AimAmountCurve = linear;
        pc.AimAmountCurvePortrait = linear;
        pc.ControllerAxisCurve = linear;
        pc.RiskyShotCurve = linear;
        pc.RiskyShotCircleCurve = linear;
        pc.PowerShotFadeCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
        Blank.Fill(pc);
    }

    private static Projector Projector(string name, Transform parent)
    {
        Projector projector = Child<Projector>(name, parent);
        projector.material = new Material(Shader.Find("Projector/Light"));
        return projector;
    }

    private static TerrainTile Tile(TerrainTile.ETileType type, int index, SurfaceData surface)
    {
        TerrainTile tile = new TerrainTile();
        tile.TileType = type;
        tile.Index = index;
        tile.SurfaceData = surface;
        return tile;
    }

    /// <summary>
    /// A flat tile: a 4 by 4 grid of vertices over one tile (index z * 4 + x), facing up.
    /// </summary>
    private static Mesh TileMesh()
    {
        Vector3[] verts = new Vector3[16];
        for (int i = 0; i < 16; ++i)
        {
            verts[i] = new Vector3((i % 4) * Terrain.TILE_SIZE / 3f, 0f, (i / 4) * Terrain.TILE_SIZE / 3f);
        }
        List<int> tris = new List<int>();
        for (int z = 0; z < 3; ++z)
        {
            for (int x = 0; x < 3; ++x)
            {
                int a = z * 4 + x;
                tris.AddRange(new int[] { a, a + 4, a + 5, a, a + 5, a + 1 });
            }
        }
        Mesh mesh = new Mesh();
        mesh.vertices = verts;
        mesh.triangles = tris.ToArray();
        mesh.RecalculateNormals();
        return mesh;
    }
}
