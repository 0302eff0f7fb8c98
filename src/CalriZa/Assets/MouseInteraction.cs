/*
 * Lets the mouse edit the pixel grid. Use switches the active toolbar slot: it copies the slot's
 * materials and delete flag and swaps which input object is shown. While a button is held outside
 * UI and inside the window, Update acts through whichever input object is active. With fromPoint
 * it writes or erases the pixel in that cell. With fromSuccer, left click removes the weakest
 * nearby pixel through FindTile. The delay counter, reset to the map's simulationDelay on each
 * write, limits how often erasing can happen.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseInteraction : MonoBehaviour
{
    private PixelMap pixelMap;
    private PixelMapVisual pixelMapVisual;
    private float screenToBlockX;
    private float screenToBlockY;
    private float movePerPixel = 0.00082f;

    public PixelMaterial leftClick;
    public PixelMaterial rightClick;
    private bool nullIsDelete;

    public bool MouseOverUI => EventSystem.current.IsPointerOverGameObject();

    [SerializeField]
    private FloorPosition fromPoint;
    [SerializeField]
    private FloorPosition fromSuccer;

    private ToolbarSlot currentActiveToolbarSlot;
    private GameObject currentActiveInput;

    private int delay;

    void Start()
    {
        pixelMap = GetComponent<PixelMap>();
        pixelMapVisual = GetComponent<PixelMapVisual>();

        screenToBlockX = (pixelMapVisual.viewWidth - 2) / (float)Screen.width;
        screenToBlockY = (pixelMapVisual.viewHeight - 2) / (float)Screen.height;
    }

    internal void Use(ToolbarSlot toolbarSlot)
    {
        // Selecting the current slot again does nothing, so its OnDeselect is not called.
        if (toolbarSlot == currentActiveToolbarSlot)
            return;

        currentActiveToolbarSlot?.OnDeselect();
        currentActiveToolbarSlot = toolbarSlot;
        // The shown input object only changes when the new slot uses a different one, so slots
        // that share an input keep it active.
        if (toolbarSlot.inputUsed != currentActiveInput)
        {
            currentActiveInput?.SetActive(false);
            toolbarSlot.inputUsed.SetActive(true);
            currentActiveInput = toolbarSlot.inputUsed;
        }
        leftClick = toolbarSlot.leftClick;
        rightClick = toolbarSlot.rightClick;
        nullIsDelete = toolbarSlot.nullIsDelete;
    }

    void Update()
    {
        // Counts down every frame, even while the pointer is over UI.
        delay--;

        if (MouseOverUI)
            return;

        if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
        {
            var shift = Input.GetKey(KeyCode.LeftShift);

            var pos = Input.mousePosition;
            // Presses outside the game window are ignored.
            if (pos.x < 0 || pos.x > Screen.width || pos.y < 0 || pos.y > Screen.height)
                return;

            if (fromPoint.gameObject.activeInHierarchy)
            {
                var selectedPoint = fromPoint.Point;
                var selectedPixel = pixelMap.Pixels[selectedPoint.x][selectedPoint.y];
                // Bedrock cells can be neither replaced nor erased.
                if (selectedPixel != null && selectedPixel.pixelMaterial.bedrock)
                    return;
                Pixel pixelToSpawn = null;

                if (Input.GetMouseButton(0) && leftClick != null)
                {
                    if (leftClick.doorAlternative && shift)
                    {
                        // With shift held and a material that has a door alternative, the pixel is
                        // built with its third argument true.
                        pixelToSpawn = new Pixel(leftClick, selectedPixel, true);
                    }
                    else
                    {
                        pixelToSpawn = new Pixel(leftClick, selectedPixel, false);
                    }
                }

                // If both buttons are held, the right-click material wins because it is assigned
                // last.
                if (Input.GetMouseButton(1) && rightClick != null)
                {
                    pixelToSpawn = new Pixel(rightClick, selectedPixel, false);
                }

                // Placing a material happens every frame. Erasing with a null pixel waits for
                // delay to run out: with simulationDelay 5, one erase goes through every fifth
                // frame while held.
                if (pixelToSpawn != null || (nullIsDelete && delay <= 0))
                {
                    delay = pixelMap.simulationDelay;
                    pixelMap.Pixels[selectedPoint.x][selectedPoint.y] = pixelToSpawn;
                }
            }
            else if (fromSuccer.gameObject.activeInHierarchy)
            {
                var succerPoint = fromSuccer.Point;

                if (Input.GetMouseButton(0))
                {
                    FindTile(succerPoint, fromSuccer.Direction, pixelMap);
                }
            }
            else
            {
                return;
            }
        }
    }

    /// <summary>
    /// Searches the square of cells around point for the non-empty, non-bedrock pixel with the
    /// lowest lastSupport times friction, then clears it. If no cell qualifies, nothing changes.
    /// </summary>
    private void FindTile(Vector2Int point, Vector2 direction, PixelMap map)
    {
        int searchRangeRadius = 5;

        float minSupportMultipliedFriction = float.MaxValue;
        int minX = -1;
        int minY = -1;

        // Bounds run from point-5 up to point+4, kept inside the grid and off its last column and
        // row.
        for (int x = Mathf.Max(point.x - searchRangeRadius, 0); x < Mathf.Min(point.x + searchRangeRadius, map.worldWidth - 1); x++)
        {
            for (int y = Mathf.Max(point.y - searchRangeRadius, 0); y < Mathf.Min(point.y + searchRangeRadius, map.worldHeight - 1); y++)
            {
                // The y offset is flipped so that it points up in world space. A negative dot
                // keeps only cells behind the line through point, facing away from direction;
                // since Direction runs from the player to the succer, these cells lie on the
                // player's side. The point's own cell scores 0 and is skipped.
                if (Vector2.Dot(direction, new Vector2(x - point.x, point.y - y)) < 0)
                {
                    var pixel = map.Pixels[x][y];

                    if (pixel == null || pixel.pixelMaterial.bedrock)
                        continue;

                    var val = pixel.lastSupport * pixel.pixelMaterial.friction;

                    // Strict comparison keeps the first cell found on ties. Example: support 2 and
                    // friction 0.5 scores 1, which beats support 4 and friction 0.5 scoring 2.
                    if (val < minSupportMultipliedFriction)
                    {
                        minSupportMultipliedFriction = val;
                        minX = x;
                        minY = y;
                    }
                }
            }
        }
        if (minSupportMultipliedFriction != float.MaxValue)
        {
            map.Pixels[minX][minY] = null;
        }
    }
}
