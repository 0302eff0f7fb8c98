/*
 * Moves an axis-aligned box through the PixelMap grid. Each Update adds gravity to velocity and
 * damps horizontal speed while grounded with no input. It then turns velocity into this frame's
 * movement, which CheckCollision trims against blocked cells before it is applied. The box edges
 * are converted to block coordinates through PixelMapVisual. Block rows count downward, as
 * PixelMap treats y+1 as below, so the top edge has the smaller row. horizontalInput is cleared
 * after every step, so whatever drives the body must set it again each frame to suppress friction.
 */
using UnityEngine;

public class CustomRigidbody : MonoBehaviour
{
    [SerializeField]
    private Vector2 halfSize = Vector2.one;

    public Vector2 velocity;

    private Vector2 halfSizeScaled;

    private bool grounded;
    public bool Grounded => grounded;

    [SerializeField]
    private float horizontalFriction;

    /// <summary>
    /// Set by a driver such as PlayerController and reset at the end of each Update.
    /// </summary>
    public bool horizontalInput;

    private PixelMapVisual pixelMapVisual;
    private PixelMap pixelMap;

    private void Start()
    {
        pixelMapVisual = FindObjectOfType<PixelMapVisual>();
        pixelMap = FindObjectOfType<PixelMap>();

        // Needs PixelMapVisual's block size, so the box is only valid after Start has run.
        halfSizeScaled = pixelMapVisual.WorldBlockSize * halfSize;
    }

    private void Update()
    {
        // Only the x and y of the 3D physics gravity setting are used.
        velocity += new Vector2(Physics.gravity.x, Physics.gravity.y) * Time.deltaTime;

        if (grounded && !horizontalInput)
            velocity.x *= 1 - horizontalFriction * Time.deltaTime;

        var movement = velocity * Time.deltaTime;
        // Collision can zero either axis of movement and velocity and sets grounded.
        movement = CheckCollision(movement);

        transform.position += new Vector3(movement.x, movement.y, 0);
        // Cleared so friction resumes on any frame without fresh input.
        horizontalInput = false;
    }

    /// <summary>
    /// Tests each axis separately. An axis is only checked when the leading edge of the projected
    /// box enters a new block column or row. The X test scans the new column across the box's
    /// current rows. The Y test scans the new row across the box's current columns.
    /// </summary>
    private Vector2 CheckCollision(Vector2 movement)
    {
        var blockMin = BlockMin(movement);
        var blockMax = BlockMax(movement);

        var lastBlockMin = BlockMin();
        var lastBlockMax = BlockMax();

        bool testRightSideFromMax;
        int x;
        // Moving right leads with the max edge; zero or leftward movement leads with the min edge,
        // and the Y choice works the same way.
        if (movement.x > 0)
        {
            x = blockMax.x;
            testRightSideFromMax = blockMax.x != lastBlockMax.x;
        }
        else
        {
            x = blockMin.x;
            testRightSideFromMax = blockMin.x != lastBlockMin.x;
        }

        bool testUpSideFromMax;
        int y;
        if (movement.y > 0)
        {
            y = blockMax.y;
            testUpSideFromMax = blockMax.y != lastBlockMax.y;
        }
        else
        {
            y = blockMin.y;
            testUpSideFromMax = blockMin.y != lastBlockMin.y;
        }

        bool collidesInX = false;
        bool collidesInY = false;

        if (testRightSideFromMax)
        {
            // Runs from lastBlockMax.y to lastBlockMin.y because rows grow downward, so the top
            // edge has the smaller row.
            for (int ty = lastBlockMax.y; ty <= lastBlockMin.y; ty++)
            {
                collidesInX |= pixelMap.CollidesWithHuman(x, ty);
            }
        }

        if (testUpSideFromMax)
        {
            for (int tx = lastBlockMin.x; tx <= lastBlockMax.x; tx++)
            {
                collidesInY |= pixelMap.CollidesWithHuman(tx, y);
            }
        }

        if (collidesInX)
        {
            movement.x = 0;
            velocity.x = 0;
        }

        if (collidesInY)
        {
            // On a downward hit the bottom edge is snapped to one block below the world y of its
            // current bottom row, then lifted by 0.000001. That keeps the edge just above the
            // boundary instead of on it.
            if (movement.y < 0)
            {
                grounded = true;
                movement.y = -(((Vector2)transform.position - halfSizeScaled).y - (pixelMapVisual.BlockToWorldPosition(new Vector2Int(0, lastBlockMin.y)).y - pixelMapVisual.WorldBlockSize));
                movement.y += 0.000001f;
            }
            else
            {
                movement.y = 0;
            }

            velocity.y = 0;
        }
        else
        {
            // Any frame without a Y hit, including a rise or a frame that stays within its rows,
            // clears grounded.
            grounded = false;
        }

        return movement;
    }

    /// <summary>
    /// Block cell of the top-right corner after moving by offset; the parameterless overload uses
    /// the current position.
    /// </summary>
    private Vector2Int BlockMax(Vector2 offset)
    {
        var test = (Vector2)transform.position + halfSizeScaled + offset;
        return pixelMapVisual.WorldPositionToBlock(test);
    }

    /// <summary>
    /// Block cell of the bottom-left corner after moving by offset.
    /// </summary>
    private Vector2Int BlockMin(Vector2 offset)
    {
        var test = (Vector2)transform.position - halfSizeScaled + offset;
        return pixelMapVisual.WorldPositionToBlock(test);
    }

    private Vector2Int BlockMax()
    {
        var test = (Vector2)transform.position + halfSizeScaled;
        return pixelMapVisual.WorldPositionToBlock(test);
    }

    private Vector2Int BlockMin()
    {
        var test = (Vector2)transform.position - halfSizeScaled;
        return pixelMapVisual.WorldPositionToBlock(test);
    }

    private Vector2Int Block()
    {
        var test = (Vector2)transform.position;
        return pixelMapVisual.WorldPositionToBlock(test);
    }

    private Vector2 BoundsMax()
    {
        return pixelMapVisual.BlockToWorldPosition(BlockMax());
    }

    private Vector2 BoundsMin()
    {
        return pixelMapVisual.BlockToWorldPosition(BlockMin());
    }

    private Vector2 BoundsMax(Vector2 offset)
    {
        return pixelMapVisual.BlockToWorldPosition(BlockMax(offset));
    }

    private Vector2 BoundsMin(Vector2 offset)
    {
        return pixelMapVisual.BlockToWorldPosition(BlockMin(offset));
    }
}
