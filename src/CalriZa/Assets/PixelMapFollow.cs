/*
 * Scrolls the map view to keep the followed transform in the middle third of the screen, but only
 * once CamSmooth reports the camera has settled at the origin. For each axis, a position outside
 * the middle third asks PixelMapVisual for a one-step scroll. When that scroll succeeds, every
 * MapObjects object is moved one block the other way.
 */
using UnityEngine;

public class PixelMapFollow : MonoBehaviour
{
    [SerializeField]
    private Transform follow;

    private MapObjects mapObjects;
    private PixelMapVisual pixelMapVisual;
    private CamSmooth camSmooth;

    private void Start()
    {
        mapObjects = FindObjectOfType<MapObjects>();
        pixelMapVisual = FindObjectOfType<PixelMapVisual>();
        camSmooth = FindObjectOfType<CamSmooth>();
    }

    private void Update()
    {
        if (!camSmooth.canMove)
            return;

        var screenPos = Camera.main.WorldToScreenPoint(follow.position);

        // Integer division sets the bands: a width of 1920 gives edges at 640 and 1280.
        if (screenPos.x < Screen.width / 3)
        {
            if (pixelMapVisual.TryGoLeft())
                mapObjects.MoveRight();
        }
        else if (screenPos.x > 2 * (Screen.width / 3))
        {
            if (pixelMapVisual.TryGoRight())
                mapObjects.MoveLeft();
        }

        // Screen y grows upward, so a low y scrolls the view down.
        if (screenPos.y < Screen.height / 3)
        {
            if (pixelMapVisual.TryGoDown())
                mapObjects.MoveUp();
        }
        else if (screenPos.y > 2 * (Screen.height / 3))
        {
            if (pixelMapVisual.TryGoUp())
                mapObjects.MoveDown();
        }
    }
}
