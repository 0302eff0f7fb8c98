// What the Unity scene and its assets hold: the materials, the scene's objects and their serialized
// fields, set the way Unity's loader sets them.
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds what Load builds, so the caller can read the map, view, player, cursors and toolbar
/// between frames.
/// </summary>
public class Scene
{
    /// <summary>
    /// World units per block: with the default 40 x 20 block view, the view spans 20 x 10 units.
    /// </summary>
    public const float BlockSize = 0.5f;
    /// <summary>
    /// Screen pixels per block, which sets the Screen size in Load.
    /// </summary>
    public const int PixelsPerBlock = 20;

    public PixelMaterial bedrock, sand, concrete, water;
    public PixelMap map;
    public PixelMapVisual visual;
    public MouseInteraction mouseInteraction;
    public TeleportSystem teleportSystem;
    public MapObjects mapObjects;
    public CustomRigidbody body;
    public PlayerController player;
    public GameObject point, succer;
    public FloorPosition pointBlock, succerBlock;
    public GrabblingLine line;
    public CamSmooth camSmooth;
    public ToolbarSlot[] slots;
    public GameObject[] markers;

    // Loads the scene with loadMap as the world, seen through a view of viewWidth x viewHeight blocks.
    public static Scene Load(Texture2D loadMap, int viewWidth = 40, int viewHeight = 20)
    {
        PlayerLoop.Clear();
        // The defaults make Screen 800 x 400. The camera's half width is then orthographicSize *
        // 800 / 400 = 10 units against a half height of 5, so the screen shows exactly 40 x 20
        // blocks.
        Screen.width = viewWidth * PixelsPerBlock;
        Screen.height = viewHeight * PixelsPerBlock;

        var scene = new Scene();
        scene.bedrock = Material("bedrock", new Color(0, 0, 0));
        scene.bedrock.bedrock = true;
        scene.concrete = Material("concrete", new Color(128 / 255f, 128 / 255f, 128 / 255f));
        scene.concrete.doorAlternative = true;
        scene.concrete.minShaderByte = 150;
        scene.concrete.byteSubstractionIfDoor = 150;
        scene.sand = Material("sand", new Color(1, 1, 0));
        scene.sand.floatable = true;
        scene.sand.friction = 0.5f;
        // Concrete is made before sand so that sand can name it here.
        scene.sand.transformInto = scene.concrete;
        scene.sand.minForceToTransform = 6;
        scene.sand.ticksToTransform = 100;
        scene.water = Material("water", new Color(0, 0, 1));
        scene.water.floatable = true;
        scene.water.blocksHuman = false;
        scene.water.renderSurroundedAirAsThis = true;
        // Water lists itself, so this field is set only once the material exists.
        scene.water.flowAwayFrom = new[] { scene.water };
        // The order matters: Letter in Program takes the first of these materials whose texture
        // byte is above zero. An earlier material therefore wins a cell over a later one.
        var materials = new[] { scene.bedrock, scene.sand, scene.concrete, scene.water };
        // One view-sized texture per material. Letter reads its raw bytes by cell index, bottom
        // row first.
        foreach (var material in materials)
            material.outputTexture = new Texture2D(viewWidth, viewHeight);

        var cameraObject = new GameObject("Main Camera");
        cameraObject.transform.position = new Vector3(0, 1, -10);
        // Half the view height in world units: 20 * 0.5 / 2 = 5 with the defaults.
        cameraObject.AddComponent<Camera>().orthographicSize = viewHeight * BlockSize / 2;
        scene.camSmooth = cameraObject.AddComponent<CamSmooth>();
        var view = new GameObject("View").AddComponent<SpriteRenderer>();
        // Spans the whole view, centred on the origin.
        view.bounds = new Bounds(new Vector3(0, 0, 0), new Vector3(viewWidth * BlockSize, viewHeight * BlockSize, 0));

        var mapObject = new GameObject("Map");
        // Kept inactive while its components are added and filled in. It is activated only at the
        // end of Load, once the camera, player, cursors, toolbar and event system all exist.
        mapObject.SetActive(false);
        scene.map = mapObject.AddComponent<PixelMap>();
        scene.map.allMaterials = materials;
        scene.map.badrockMaterial = scene.bedrock;
        scene.map.sandMaterial = scene.sand;
        scene.map.concreteMaterial = scene.concrete;
        scene.map.loadMap = loadMap;
        // The world is as wide and high as the loaded image, in pixels.
        scene.map.worldWidth = loadMap.width;
        scene.map.worldHeight = loadMap.height;
        scene.map.playerStartColor = new Color(1, 0, 0);
        scene.visual = mapObject.AddComponent<PixelMapVisual>();
        scene.visual.materialsToOutput = materials;
        scene.visual.viewWidth = viewWidth;
        scene.visual.viewHeight = viewHeight;
        // Like the material textures, these are one pixel per view cell.
        scene.visual.nonAirTexture = new Texture2D(viewWidth, viewHeight);
        scene.visual.debugTexture = new Texture2D(viewWidth, viewHeight);
        scene.visual.testRenderer = view;
        scene.visual.play = true;
        scene.mouseInteraction = mapObject.AddComponent<MouseInteraction>();
        scene.teleportSystem = mapObject.AddComponent<TeleportSystem>();

        var mapObjectsObject = new GameObject("MapObjects");
        scene.mapObjects = mapObjectsObject.AddComponent<MapObjects>();
        var player = Child("Player", mapObjectsObject);
        scene.body = player.AddComponent<CustomRigidbody>();
        // Writes private fields by name, filling them as a loader fills serialized fields.
        Set(scene.body, "horizontalFriction", 10f);
        scene.player = player.AddComponent<PlayerController>();
        Set(scene.player, "maxWalkSpeed", 3f);
        Set(mapObjectsObject.AddComponent<PixelMapFollow>(), "follow", player.transform);
        scene.point = Cursor("Point", mapObjectsObject, player, out scene.pointBlock);
        scene.succer = Cursor("Succer", mapObjectsObject, player, out scene.succerBlock);
        scene.line = Child("GrabblingLine", mapObjectsObject).AddComponent<GrabblingLine>();
        scene.line.start = player.transform;
        scene.line.end = scene.succer.transform;
        scene.line.position = 0.5f;
        scene.line.rotate = true;
        Set(scene.mouseInteraction, "fromPoint", scene.pointBlock);
        Set(scene.mouseInteraction, "fromSuccer", scene.succerBlock);

        var toolbar = new GameObject("Toolbar");
        // One marker per slot; Slot stores each at index key - Alpha1.
        scene.markers = new GameObject[4];
        scene.slots = new[]
        {
            Slot(scene, toolbar, KeyCode.Alpha1, scene.sand, null, true, scene.point),
            Slot(scene, toolbar, KeyCode.Alpha2, scene.concrete, null, false, scene.point),
            Slot(scene, toolbar, KeyCode.Alpha3, scene.water, scene.concrete, false, scene.point),
            Slot(scene, toolbar, KeyCode.Alpha4, null, null, false, scene.succer),
        };
        Set(scene.slots[0], "toggleOnStart", true);
        // EventSystem.current looks this object up, and Program sets its pointerOverUI on every
        // input line, so it must exist before that loop runs.
        new GameObject("EventSystem").AddComponent<EventSystem>();

        mapObject.SetActive(true);
        return scene;
    }

    private static PixelMaterial Material(string name, Color loadColor)
    {
        var material = ScriptableObject.CreateInstance<PixelMaterial>();
        material.name = name;
        material.loadColor = loadColor;
        // Defaults that every material starts from; Load overrides some afterwards, such as sand's
        // friction of 0.5.
        material.friction = 1;
        material.weight = 1;
        // Empty arrays rather than null for materials that set none.
        material.ignoreSupportTo = new PixelMaterial[0];
        material.flowAwayFrom = new PixelMaterial[0];
        material.itemSprite = new Sprite { name = name };
        return material;
    }

    private static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    // A cursor that follows the mouse around the player, with a child that snaps to the block grid.
    private static GameObject Cursor(string name, GameObject parent, GameObject player, out FloorPosition block)
    {
        var cursor = Child(name, parent);
        // Starts inactive. While both cursors are inactive, Describe uses (-1, -1) and marks no
        // cursor cell.
        cursor.SetActive(false);
        var followMouse = cursor.AddComponent<FollowMouse>();
        Set(followMouse, "from", player.transform);
        Set(followMouse, "maxDistance", 3f);
        // Named, for example, "PointBlock"; Describe reads its Point for the '+' cell.
        block = Child(name + "Block", cursor).AddComponent<FloorPosition>();
        Set(block, "player", player.transform);
        return cursor;
    }

    private static ToolbarSlot Slot(Scene scene, GameObject toolbar, KeyCode key, PixelMaterial leftClick, PixelMaterial rightClick, bool nullIsDelete, GameObject inputUsed)
    {
        // The key's enum name gives names such as "SlotAlpha1".
        var slotObject = Child("Slot" + key, toolbar);
        var marker = Child("Marker", slotObject);
        marker.SetActive(false);
        // Alpha1 to Alpha4 are consecutive in KeyCode, so Alpha3 - Alpha1 = 2. A key outside that
        // range would index past the four-element array.
        scene.markers[key - KeyCode.Alpha1] = marker;
        var slot = slotObject.AddComponent<ToolbarSlot>();
        slot.leftClick = leftClick;
        slot.rightClick = rightClick;
        slot.nullIsDelete = nullIsDelete;
        slot.inputUsed = inputUsed;
        Set(slot, "listenToInput", key);
        Set(slot, "onActive", marker);
        Set(slot, "itemToRender", slotObject.AddComponent<Image>());
        return slot;
    }

    /// <summary>
    /// Looks up a non-public instance field on the target's runtime type; private fields of a base
    /// class are not found. If the name is wrong, GetField returns null and SetValue then throws a
    /// NullReferenceException.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
