/*
 * Each LateUpdate snaps this object to the world position of the grid cell that holds its parent,
 * plus offset. It exposes that cell as Point and the vector from the player to itself as
 * Direction.
 */
using UnityEngine;

public class FloorPosition : MonoBehaviour
{
    private PixelMapVisual pixelMapVisual;

    [SerializeField]
    private Vector2 offset;

    public Vector2Int Point => point;
    private Vector2Int point;

    public Vector2 Direction => transform.position - player.position;
    [SerializeField] private Transform player;

    private void Start()
    {
        pixelMapVisual = FindObjectOfType<PixelMapVisual>();
    }

    private void LateUpdate()
    {
        point = pixelMapVisual.WorldPositionToBlock(transform.parent.position);
        transform.position = pixelMapVisual.BlockToWorldPosition(point) + offset;
    }
}
