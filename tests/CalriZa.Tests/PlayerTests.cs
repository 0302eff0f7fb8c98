/*
 * xUnit checks of the player's falling, walking and jumping, the camera's glide and the view's
 * scrolling, run through whole frames, with Maps.Hold pressing the Left, Right and Jump buttons.
 * Blocks come from GetBlockFromPosition, and a smaller y is higher up, so a jump shows as a
 * falling y.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    private static Vector2Int Block(Scene scene) => scene.player.GetBlockFromPosition();

    [Fact]
    public void ThePlayerFallsLandsGroundedAndSlowsDownOnTheGround()
    {
        // The player starts at (4, 3) in a room whose lowest row is y 6.
        var scene = Maps.Load("......", "..@...", "......", "......", "......");

        Maps.Run(5);
        // Five frames in, the player is still falling; after 65 frames it stands, with its block
        // at (4, 5).
        Assert.False(scene.body.Grounded);
        Maps.Run(60);
        Assert.True(scene.body.Grounded);
        Assert.Equal(new Vector2Int(4, 5), Block(scene));

        // A sideways speed of 2 given on the ground is expected to have all but died away after 30
        // frames.
        scene.body.velocity = new Vector2(2, 0);
        Maps.Run(30);
        Assert.InRange(scene.body.velocity.x, 0, 0.05f);
    }

    [Fact]
    public void ThePlayerStopsAtAWall()
    {
        // The concrete wall is the column at x 8, and the player starts at (3, 4).
        var scene = Maps.Load("......c", "......c", ".@....c", "......c");

        Maps.Hold(80, "Right");
        Assert.Equal(new Vector2Int(6, 4), Block(scene));
        // Twenty more frames of holding Right don't push the player past x 6.
        Maps.Hold(20, "Right");
        Assert.Equal(new Vector2Int(6, 4), Block(scene));
    }

    [Fact]
    public void ADoorAndANonBlockingMaterialLetThePlayerThrough()
    {
        var scene = Maps.Load("..........", "..........", ".@....w...", "......w...");
        Maps.Run(1);
        // Door concrete is put at (5, 4) and (5, 5) in the player's path, with the water column at
        // x 8 behind it.
        scene.map.Pixels[5][4] = new Pixel(scene.concrete, null, true);
        scene.map.Pixels[5][5] = new Pixel(scene.concrete, null, true);

        Maps.Hold(120, "Right");

        // Holding Right carries the player through both of them, to (10, 4).
        Assert.Equal(new Vector2Int(10, 4), Block(scene));
    }

    [Fact]
    public void ThePlayerWalksBothWaysAndJumpsFromTheGround()
    {
        var scene = Maps.Load("........", "........", "........", "...@....", "........");
        // Thirty frames let the player land before it walks.
        Maps.Run(30);
        var start = Block(scene);

        Maps.Hold(20, "Right");
        Assert.True(Block(scene).x > start.x);
        Maps.Hold(40, "Left");
        Assert.True(Block(scene).x < start.x);
        Maps.Hold(10, "Jump");
        Assert.True(Block(scene).y < start.y);
        Assert.False(scene.body.Grounded);
    }

    [Fact]
    public void JumpDoesNothingInTheAirAndHoldingItJumpsHigherThanATap()
    {
        var scene = Maps.Load("......", "......", "..@...", "......", "......", "......");
        Maps.Run(1);
        var lastY = Block(scene).y;
        // While the player falls, Jump is held on every other frame, so each press is a new
        // button-down; the block's y must never shrink, that is, the player never rises.
        for (int i = 0; !scene.body.Grounded; i++)
        {
            Maps.Hold(1, i % 2 == 0 ? "Jump" : "None");
            Assert.True(Block(scene).y >= lastY);
            lastY = Block(scene).y;
        }
        // Sixty frames let the player settle before the jumps are measured.
        Maps.Run(60);

        var tapTop = Peak(scene, false);
        var heldTop = Peak(scene, true);
        Assert.True(heldTop < tapTop);
    }

    /// <summary>
    /// Jumps with one frame of Jump, then holds either Jump or no button for 60 frames, and returns
    /// the smallest y seen, which is the highest block reached.
    /// </summary>
    private static int Peak(Scene scene, bool holdJump)
    {
        var top = Block(scene).y;
        Maps.Hold(1, "Jump");
        for (int i = 0; i < 60; i++)
        {
            Maps.Hold(1, holdJump ? "Jump" : "None");
            top = Mathf.Min(top, Block(scene).y);
        }
        return top;
    }

    [Fact]
    public void WalkingNeverPassesMaxWalkSpeed()
    {
        var scene = Maps.Load("..........", "....@.....", "..........");
        Maps.Run(30);

        for (int i = 0; i < 20; i++)
        {
            Maps.Hold(1, "Right");
            // Each frame of holding Right keeps the speed between 0 and 3, and twenty frames reach
            // exactly 3.
            Assert.InRange(scene.body.velocity.x, 0, 3);
        }
        Assert.Equal(3, scene.body.velocity.x);
    }

    [Fact]
    public void SetToPositionPutsThePlayerOnABlockThatFloorPositionSnapsBackTo()
    {
        var scene = Maps.Load("......", "......", "......", "......");
        scene.visual.play = false;
        Maps.Run(1);

        scene.player.SetToPosition(new Vector2Int(5, 3));
        var position = scene.player.transform.position;
        Assert.Equal(new Vector2Int(5, 3), Block(scene));
        // The player is pushed 0.2 and -0.1 world units off the block's position; FloorPosition is
        // expected to snap it back to within four decimals.
        scene.player.transform.position += new Vector3(0.2f, -0.1f, 0);
        scene.player.FloorPosition();
        Assert.Equal(position.x, scene.player.transform.position.x, 4);
        Assert.Equal(position.y, scene.player.transform.position.y, 4);
    }

    [Fact]
    public void OnceTheCameraIsAtRestTheViewScrollsTowardsThePlayerAndShiftsTheMapObjectsBack()
    {
        // A world 16 wide under an 8 by 3 view, with the player starting at (12, 3), outside the
        // view's columns 2 to 9.
        var scene = Maps.Load(new[] { "................", "..........@.....", "................" }, 8, 3);
        Maps.Run(30);
        var block = Block(scene);
        // At 30 frames the view has not scrolled yet; the camera check below shows the camera
        // still moving at that time.
        Assert.Equal(2, scene.visual.viewX);

        Maps.Run(40);
        // By frame 70 the view has scrolled five blocks and the map objects have moved back 0.5
        // world units a block: (7 - 2) × 0.5 = 2.5. The player keeps its block.
        Assert.Equal(7, scene.visual.viewX);
        Assert.Equal(-2.5f, scene.mapObjects.transform.position.x, 4);
        Assert.Equal(block, Block(scene));
    }

    [Fact]
    public void TheViewNeverScrollsPastTheWorldsEdge()
    {
        var scene = Maps.Load(new[] { "..................", "................@.", ".................." }, 12, 3);
        Maps.Run(100);
        // The view stops at x 10 with the player at (18, 3) by the right border, and the map
        // objects are (10 - 2) × 0.5 = 4 units back.
        Assert.Equal(10, scene.visual.viewX);
        Assert.Equal(-4, scene.mapObjects.transform.position.x, 4);

        // Moving the player to the left side scrolls the view back to x 0.
        scene.player.SetToPosition(new Vector2Int(3, 3));
        Maps.Run(100);
        Assert.Equal(0, scene.visual.viewX);
    }

    [Fact]
    public void TheCameraGlidesBackToTheOriginAtMoveTimePerSecondKeepingItsZ()
    {
        var scene = Maps.Load("....", "....");

        Maps.Run(30);
        // At 30 frames the camera is at y 0.5 with z -10, and canMove is still false.
        Assert.Equal(0.5f, Camera.main.transform.position.y, 4);
        Assert.Equal(-10, Camera.main.transform.position.z);
        Assert.False(scene.camSmooth.canMove);
        Maps.Run(31);
        // By frame 61 it has reached the origin and canMove has turned true.
        Assert.Equal(0, Camera.main.transform.position.y, 4);
        Assert.True(scene.camSmooth.canMove);
    }
}
