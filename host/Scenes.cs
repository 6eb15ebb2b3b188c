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
            ui.InGameUIPrefab = Blank.Make<InGameView>("InGameView", null);
            MapSelectorView map = Blank.Make<MapSelectorView>("MapSelectorView", null);
            // Panel contents go inside their panels; the info panel opens on its button.
            Blank.Move(map, map.CourseCanvasGroup, "Championship", "TimedMode", "TargetTime", "FreePlay", "CourseInfo", "BestTime", "CancelCourseInfo");
            Blank.Move(map, map.CourseLockedPrompt, "CourseLockedText");
            Blank.Move(map, map.SubOptions, "Quality", "Audio", "Leaderboard");
            Blank.Move(map, map.InfoPanel.transform, "CheatUnlock", "InfoPage", "StatsPage", "StatsButton",
                "ShowTouches", "HideTouches", "InfoBack", "Privacy", "Support", "ResetStats", "ResetAchievements");
            Blank.Move(map, map.StatsPageContents.transform, "StatsGrid");
            Blank.Move(map, map.LanguagePanel.transform, "LanguageGridTV", "LanguageBack");
            map.CreditsText.transform.SetParent(Blank.Make<ScrollRect>("Credits", map.InfoPageContents.transform).transform, false);
            foreach (Image icon in map.OtherLanguageButtonIcons)
            {
                icon.transform.SetParent(Blank.Make<Button>("Language", map.LanguageGridTV).transform, false);
            }
            map.InfoPanel.SetActive(false);
            ui.MapSelectorUIPrefab = map;
        });
        Blank.Fill(ui);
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
        GameObject cameraGo = new GameObject("Camera");
        cameraGo.transform.SetParent(rig.transform, false);
        cameraGo.transform.localPosition = new Vector3(0f, 0f, -pc.IdleHeight);
        pc.CameraObj = cameraGo.AddComponent<Camera>();
        pc.PredictionArc = new GameObject("PredictionArc").AddComponent<LineRenderer>();
        pc.PredictionArc.transform.SetParent(rig.transform, false);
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
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        Projector projector = go.AddComponent<Projector>();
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
