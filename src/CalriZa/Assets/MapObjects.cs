/*
 * Shifts this object by one grid block in a given direction, using step vectors built from
 * PixelMapVisual's block size. PixelMapFollow calls these moves opposite to each view scroll.
 */
using UnityEngine;

public class MapObjects : MonoBehaviour
{
    private PixelMapVisual pixelMapVisual;

    private Vector3 up;
    private Vector3 down;
    private Vector3 left;
    private Vector3 right;

    /// <summary>
    /// The step vectors stay zero until Start runs, so earlier calls do not move anything.
    /// </summary>
    void Start()
    {
        pixelMapVisual = FindObjectOfType<PixelMapVisual>();
        up = Vector3.up * pixelMapVisual.WorldBlockSize;
        down = Vector3.down * pixelMapVisual.WorldBlockSize;
        left = Vector3.left * pixelMapVisual.WorldBlockSize;
        right = Vector3.right * pixelMapVisual.WorldBlockSize;
    }

    public void MoveLeft()
    {
        transform.position += left;
    }
    public void MoveRight()
    {
        transform.position += right;
    }
    public void MoveUp()
    {
        transform.position += up;
    }
    public void MoveDown()
    {
        transform.position += down;
    }
}
