/*
 * The two scenes, built in code as Unity would load them: each root is created inactive, gets its
 * components and inspector values, then is activated so Awake sees the fields. Loading shows the
 * progress bar and owns the SDK object; Battle holds the camera, the game controller, the map
 * (gun, paddle, walls, tile level, prop pool, touch area) and the block pool.
 */
using CommonWorkFlow;
using GracesGames._2DTileMapLevelEditor.Scripts;
using GracesGames._2DTileMapLevelEditor.Scripts.LevelBuilder;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class GameScenes
{
    // Tileset.Tiles order (index 0 is the plain block pooled by LoadingLevelPerfabs)
    static readonly string[] TileNames = {
        "ChunkCollider", "FixationChunkCollider", "SwitchChunkCollider",
        "BoomSquareCollider", "BarCollider", "DoubleBallCollider" };

    // layer pairs that never collide: 8 balls, 9 blocks, 10 walls/paddle, 11 props, 12 fixed blocks, 13 touch area
    static readonly int[,] IgnoredLayers = {
        { 8, 8 }, { 8, 11 }, { 8, 13 }, { 9, 11 }, { 12, 11 }, { 11, 11 }, { 11, 13 }, { 9, 13 },
        { 10, 13 }, { 12, 13 }, { 9, 9 }, { 9, 12 }, { 12, 12 }, { 9, 10 }, { 10, 12 }, { 10, 10 } };

    public static void Loading()
    {
        GameObject camera = MainCamera("Main Camera", Vector3.zero);

        GameObject canvas = Root("Canvas");
        canvas.layer = 5;
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        LoadingScene loading = canvas.AddComponent<LoadingScene>();
        loading.tweenAlpha = FadeImage("Background", canvas.transform);
        loading.mHCTweenAlphas = new HCTweenAlpha[] {
            FadeImage("Logo", canvas.transform), FadeImage("Title", canvas.transform) };
        loading.tweenAlphaSilder = FadeImage("Slider", canvas.transform);
        loading.mySlider = loading.tweenAlphaSilder.gameObject.AddComponent<Slider>();

        GameObject sdk = Root("SDKManager");
        loading._SDk = sdk.AddComponent<SDKSupervisorDemo>();
        sdk.AddComponent<Purchaser>();
        sdk.AddComponent<UmengManager>();

        camera.SetActive(true);
        sdk.SetActive(true);
        canvas.SetActive(true);
    }

    public static void Battle()
    {
        for (int i = 0; i < IgnoredLayers.GetLength(0); i++)
            Physics2D.IgnoreLayerCollision(IgnoredLayers[i, 0], IgnoredLayers[i, 1]);

        Tileset tileset = ScriptableObject.CreateInstance<Tileset>();
        tileset.Tiles = new GameObject[TileNames.Length];
        for (int i = 0; i < TileNames.Length; i++)
            tileset.Tiles[i] = Resources.Load<GameObject>("Prefab/Tiles/" + TileNames[i]);

        GameObject camera = MainCamera("Main Camera", new Vector3(2.5f, 4.5f, -10f));
        camera.AddComponent<UICanvasAdptiveCom>();

        GameObject eventSystem = Root("EventSystem");
        eventSystem.AddComponent<EventSystem>();

        GameObject mapObj = BuildMapRoot(tileset);

        GameObject controllerObj = Root("GameController");
        GameController controller = controllerObj.AddComponent<GameController>();
        controller.dataManager = controllerObj.AddComponent<DataManager>();
        controllerObj.AddComponent<WebRequestMonitor>();
        controllerObj.AddComponent<Purchaser>();
        controller.audioCtrl = controllerObj.AddComponent<AudioSource>();
        controller.mapRoot = mapObj.GetComponent<MapRoot>();

        GameObject pools = Root("LoadingLevelPerfabs");
        pools.AddComponent<LoadingLevelPerfabs>()._tileset = tileset;

        GameObject input = Root("InputManager");
        input.AddComponent<InputManager>();

        camera.SetActive(true);
        eventSystem.SetActive(true);
        mapObj.SetActive(true);
        controllerObj.SetActive(true);
        pools.SetActive(true);
        input.SetActive(true);
    }

    static GameObject BuildMapRoot(Tileset tileset)
    {
        GameObject mapObj = Root("MapRoot");
        MapRoot map = mapObj.AddComponent<MapRoot>();
        LevelBuilder builder = mapObj.AddComponent<LevelBuilder>();
        map.levelBuilder = builder;

        // gun: drop point, speed-up effect and the paddle (inactive until a battle starts)
        GameObject gunObj = Child("ShootGun", mapObj.transform, Vector3.zero);
        Transform balllist = Child("Balllist", gunObj.transform, new Vector3(2.5f, 0.5f, 0)).transform;
        Child("PlusSpeed", gunObj.transform, Vector3.zero).AddComponent<Animator>();
        GameObject paddle = Child("MovingCollider", gunObj.transform, new Vector3(2.5f, 1.9f, 0));
        paddle.layer = 10;
        paddle.AddComponent<BoxCollider2D>().size = new Vector2(1.0f, 0.2f);
        paddle.SetActive(false);
        BBGun gun = gunObj.AddComponent<BBGun>();
        gun.BallPerfabs = Resources.Load<GameObject>("Prefab/Ball");
        gun.MovingColliderTrans = paddle.transform;
        gun.BallSize = 0.55f;

        // walls: sides 0.6 x 12 centred at y 5, top, floor outside battle, floor below the paddle
        Transform walls = Child("WallCollider", mapObj.transform, Vector3.zero).transform;
        Wall("WallLeft", walls, new Vector2(-0.5f, 5f), new Vector2(0.6f, 12f));
        Wall("WallRight", walls, new Vector2(5.5f, 5f), new Vector2(0.6f, 12f));
        Wall("WallTop", walls, new Vector2(2.5f, 9.6f), new Vector2(7f, 0.3f));
        Wall("WallButtom", walls, new Vector2(2.5f, 1.45f), new Vector2(7f, 0.3f));
        Wall("WallButtomTest", walls, new Vector2(2.5f, 1.1f), new Vector2(7f, 0.3f));

        // blocks sit at whole local units under TileLevel: world x = 0.25 + 0.5 * x, y = 3.94 + 0.5 * y
        GameObject tileLevel = Child("TileLevel", mapObj.transform, new Vector3(0.25f, 3.94f, 0));
        tileLevel.transform.localScale = Vector3.one * 0.5f;
        builder.TileLevelParent = tileLevel;
        builder.tileset = tileset;

        map.gameMargin = Child("gameMargin", mapObj.transform, Vector3.zero);
        map.PropPool = Child("PropPool", mapObj.transform, new Vector3(-4f, -4f, 0)).transform;

        // touch area of the second control mode, around the paddle and nearer the camera, so a press there reaches it
        GameObject mouse = Child("MouseCollider", mapObj.transform, new Vector3(2.5f, 1.9f, -1f));
        mouse.layer = 13;
        BoxCollider2D area = mouse.AddComponent<BoxCollider2D>();
        area.size = new Vector2(6f, 1.2f);
        area.isTrigger = true;
        mouse.AddComponent<MouseCollider>();
        mouse.SetActive(false);
        map.mouseCollider = mouse;
        return mapObj;
    }

    static GameObject MainCamera(string name, Vector3 position)
    {
        GameObject go = Root(name);
        go.tag = "MainCamera";
        go.transform.position = position;
        Camera camera = go.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5.4f;
        return go;
    }

    static HCTweenAlpha FadeImage(string name, Transform parent)
    {
        GameObject go = Child(name, parent, Vector3.zero);
        go.layer = 5;
        go.AddComponent<Image>();
        HCTweenAlpha fade = go.AddComponent<HCTweenAlpha>();
        fade.from = 1f;
        fade.to = 0f;
        fade.duration = 0.5f;
        return fade;
    }

    static void Wall(string name, Transform parent, Vector2 centre, Vector2 size)
    {
        GameObject go = Child(name, parent, centre);
        go.layer = 10;
        go.AddComponent<BoxCollider2D>().size = size;
        go.AddComponent<WallCollider>();
    }

    // a scene root, inactive until its builder has filled it
    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static GameObject Child(string name, Transform parent, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }
}
