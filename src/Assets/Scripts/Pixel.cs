/*
 * Represents one cell of a grid simulation and its per-tick structural state. Force, support and
 * infinite support are double-buffered: StartIteration copies the current values into the last*
 * fields and resets the current ones to the material's base values. GrantSupport and ApplyForce
 * then read a cell's last* values and add into its neighbours' current values. StartIteration must
 * therefore run on every cell before either spreading pass, or its reset would wipe contributions
 * already made. WantToFall then compares the accumulated force with support to pick a move.
 */
using UnityEngine;

public class Pixel
{
    // Assigned properties
    public PixelMaterial pixelMaterial;
    /// <summary>
    /// The last* fields hold the previous tick's values and are what neighbours read; the
    /// unprefixed fields collect this tick's contributions.
    /// </summary>
    public float lastForce = 0, force = 0;
    public float lastSupport = 0, support = 0;
    public bool lastInfiniteSupport = false, infiniteSupport = false;
    /// <summary>
    /// A value in [0, 1] fixed at creation; the view uses it to pick this cell's shade between the
    /// material's min and max shader bytes.
    /// </summary>
    public float random;
    public bool isDoor;
    /// <summary>
    /// Counts consecutive ticks whose previous force exceeded the material's transform threshold;
    /// it drops back to zero as soon as one tick falls short.
    /// </summary>
    public int ticksUnderPressure = 0;
    public byte lastWillFlowLeft = 0, lastWillFlowRight = 0;
    public byte willFlowLeft = 0, willFlowRight = 0;

    public Pixel(PixelMaterial pixelMaterial, Pixel oldPixel, bool isDoor = false)
    {
        this.pixelMaterial = pixelMaterial;

        random = Random.value;
        this.isDoor = isDoor;

        // A replacement cell copies the old cell's previous-tick stress into both buffers, so
        // neighbours read the same load and support on the next spreading pass as before the swap.
        if (oldPixel != null)
        {
            force = lastForce = oldPixel.lastForce;
            support = lastSupport = oldPixel.lastSupport;
            infiniteSupport = lastInfiniteSupport = oldPixel.lastInfiniteSupport;
        }
    }

    public bool BlocksHuman()
    {
        // Doors never block, whatever their material says.
        return pixelMaterial.blocksHuman && !isDoor;
    }

    public void StartIteration()
    {
        lastForce = force;
        lastSupport = support;
        lastInfiniteSupport = infiniteSupport;

        lastWillFlowLeft = willFlowLeft;
        lastWillFlowRight = willFlowRight;
        willFlowRight = willFlowLeft = 3;

        // Each tick starts from the material's own weight and bonus support; bedrock seeds the
        // infinite support that GrantSupport passes upward.
        force = pixelMaterial.weight;
        support = pixelMaterial.bonusSupport;
        infiniteSupport = pixelMaterial.bedrock;

        // Uses the previous tick's force. Example: with ticksToTransform 2, the counter reaches 3
        // on the third consecutive pressured tick, which exceeds 2 and swaps the material. This
        // tick's force and support were already taken from the old material above.
        if (pixelMaterial.transformInto != null && lastForce > pixelMaterial.minForceToTransform)
        {
            ticksUnderPressure++;
            if (ticksUnderPressure > pixelMaterial.ticksToTransform)
            {
                ticksUnderPressure = 0;
                pixelMaterial = pixelMaterial.transformInto;
            }
        }
        else
            ticksUnderPressure = 0;
    }

    public void GrantSupport(Pixel left, Pixel topLeft, Pixel top, Pixel topRight, Pixel right)
    {
        // Spreads last tick's support to the five cells above and beside. The top cell gets it in
        // full, while sides and diagonals are scaled by the pairwise support and friction tables,
        // and relativeSupports gates every transfer.
        float support = lastSupport;
        // An infinitely supported cell passes that flag to a compatible cell above, and spreads
        // the fixed PixelMap.basicSupport instead of its own accumulated value.
        if (lastInfiniteSupport)
        {
            if (top != null && PixelMaterial.relativeSupports[pixelMaterial.id][top.pixelMaterial.id])
                top.infiniteSupport = true;

            support = PixelMap.basicSupport;
        }

        if (left != null && PixelMaterial.relativeSupports[pixelMaterial.id][left.pixelMaterial.id])
            left.support += support * PixelMaterial.relativeHorizontalSupport[pixelMaterial.id][left.pixelMaterial.id] * PixelMaterial.relativeFriction[pixelMaterial.id][left.pixelMaterial.id];

        if (topLeft != null && PixelMaterial.relativeSupports[pixelMaterial.id][topLeft.pixelMaterial.id])
            topLeft.support += support * PixelMaterial.relativeDiagonalSupport[pixelMaterial.id][topLeft.pixelMaterial.id] * PixelMaterial.relativeFriction[pixelMaterial.id][topLeft.pixelMaterial.id];

        if (top != null && PixelMaterial.relativeSupports[pixelMaterial.id][top.pixelMaterial.id])
            top.support += support;

        if (topRight != null && PixelMaterial.relativeSupports[pixelMaterial.id][topRight.pixelMaterial.id])
            topRight.support += support * PixelMaterial.relativeDiagonalSupport[pixelMaterial.id][topRight.pixelMaterial.id] * PixelMaterial.relativeFriction[pixelMaterial.id][topRight.pixelMaterial.id];

        if (right != null && PixelMaterial.relativeSupports[pixelMaterial.id][right.pixelMaterial.id])
            right.support += support * PixelMaterial.relativeHorizontalSupport[pixelMaterial.id][right.pixelMaterial.id] * PixelMaterial.relativeFriction[pixelMaterial.id][right.pixelMaterial.id];
    }

    public void ApplyForce(Pixel left, Pixel bottomLeft, Pixel bottom, Pixel bottomRight, Pixel right)
    {
        // Last tick's force flows downward: the diagonals get their table-scaled share, the bottom
        // cell gets the rest, and only force not placed below spreads sideways.
        float force = lastForce;

        float leftForce = 0;
        float rightForce = 0;

        // Bottom corners
        if (bottomLeft != null)
        {
            leftForce = force * (PixelMaterial.relativeDiagonalForce[pixelMaterial.id][bottomLeft.pixelMaterial.id] * PixelMaterial.relativeFriction[pixelMaterial.id][bottomLeft.pixelMaterial.id]);
        }
        if (bottomRight != null)
        {
            rightForce = force * (PixelMaterial.relativeDiagonalForce[pixelMaterial.id][bottomRight.pixelMaterial.id] * PixelMaterial.relativeFriction[pixelMaterial.id][bottomRight.pixelMaterial.id]);
        }

        // Bottom
        float removed = 0;
        if (bottom != null)
        {
            // With a cell below, each corner share is capped at 5% of the force. Example: force 10
            // and corner factor 0.3 give 3, which is capped to 0.5 each, so the bottom takes 9 and
            // removed totals 10.
            float maxCornerForce = 0.05f * force;
            if (rightForce > maxCornerForce)
                rightForce = maxCornerForce;
            if (leftForce > maxCornerForce)
                leftForce = maxCornerForce;

            removed = force - (rightForce + leftForce);
            bottom.force += (force - (rightForce + leftForce));
        }
        if (bottomLeft != null)
        {
            bottomLeft.force += leftForce;
            removed += leftForce;
        }
        if (bottomRight != null)
        {
            bottomRight.force += rightForce;
            removed += rightForce;
        }

        // With a bottom neighbour the shares sum back to the full force, so this normally returns.
        // Without one, corners taking 2 + 2 of 10 leave 6, which goes to the sides scaled by the
        // horizontal tables.
        if (removed >= force)
            return;

        float leftover = force - removed;

        // Left and right
        if (left != null)
            left.force += leftover * PixelMaterial.relativeHorizontalForce[pixelMaterial.id][left.pixelMaterial.id] * PixelMaterial.relativeFriction[pixelMaterial.id][left.pixelMaterial.id];
        if (right != null)
            right.force += leftover * PixelMaterial.relativeHorizontalForce[pixelMaterial.id][right.pixelMaterial.id] * PixelMaterial.relativeFriction[pixelMaterial.id][right.pixelMaterial.id];
    }

    public bool WantToFall(Pixel bottom, Pixel bottomLeft, Pixel bottomRight, Pixel left, Pixel right, out bool canFallDown, out bool canFallBottomLeft, out bool canFallBottomRight, out bool canFallRight, out bool canFallLeft)
    {
        // All outputs start false; each true return sets one direction, except the diagonal case,
        // which can set both diagonal flags.
        canFallBottomLeft = canFallDown = canFallBottomRight = canFallLeft = canFallRight = false;

        if (pixelMaterial.bedrock)
            return false;

        // A blocking material treats a non-blocking cell below as free space and can sink through
        // it; falling straight down only needs current force to exceed support.
        if (bottom == null || (!bottom.pixelMaterial.blocksHuman && pixelMaterial.blocksHuman))
        {
            if (force > support)
            {
                canFallDown = true;
                return true;
            }
        }

        // Only floatable materials move diagonally or sideways, and only once force reaches
        // support times rigidity; for example, support 4 and rigidity 1.5 need force 6.
        if (!pixelMaterial.floatable || force < support * pixelMaterial.rigidity)
            return false;

        bool atLeastOneBottomFreeSpace = false;

        if (bottomLeft == null || (!bottomLeft.pixelMaterial.blocksHuman && pixelMaterial.blocksHuman))
        {
            canFallBottomLeft = true;
            atLeastOneBottomFreeSpace = true;
        }

        if (bottomRight == null || (!bottomRight.pixelMaterial.blocksHuman && pixelMaterial.blocksHuman))
        {
            canFallBottomRight = true;
            atLeastOneBottomFreeSpace = true;
        }

        // Either one of the two or both sides are free. Pixel can go down
        if (atLeastOneBottomFreeSpace)
            return true;

        // Both bottomLeft bottomRight are full an must now either go to the left or the right
        if (left == null && right != null && PixelMaterial.relativeFlowAwayFrom[pixelMaterial.id][right.pixelMaterial.id])
        {
            // Sideways moves go toward the empty side only when the opposite neighbour is a
            // material this one flows away from; with both sides empty, or both filled, the cell
            // stays.
            canFallLeft = true;
            return true;
        }

        if (right == null && left != null && PixelMaterial.relativeFlowAwayFrom[pixelMaterial.id][left.pixelMaterial.id])
        {
            canFallRight = true;
            return true;
        }

        return false;
    }

    internal byte DebugValue()
    {
        // Zero support shows as full intensity; otherwise force/support maps into 0–255, and
        // Mathf.Lerp clamps ratios above 1 to 255. Example: force 2 and support 4 give 127.
        if (lastSupport == 0)
            return byte.MaxValue;

        return (byte)Mathf.Lerp(0, 255, lastForce / lastSupport);
    }
}
