/*
 * xUnit checks of the block world that Maps builds from text: the bedrock border and the player's
 * start, the tick that runs every sixth frame while visual.play is on, how concrete, sand and
 * water move, the textures the view is drawn into, and the teleport system. A text row i is world
 * row i + 2 and a column c is world x c + 2, with y growing downwards. Checks that look at one
 * moment set play to false and then step the world by calling PhysicsUpdate or the visual's
 * methods themselves.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MapTests
{
    [Fact]
    public void LoadTurnsColoursIntoPixelsInsideABedrockBorderAndPlacesThePlayer()
    {
        var scene = Maps.Load(
            "..@...",
            "......",
            ".c..w.",
            ".cs...");
        scene.visual.play = false;
        Maps.Run(1);

        Assert.Equal("bbbbbb", Maps.Row(scene, 1));
        Assert.Equal("......", Maps.Row(scene, 3));
        Assert.Equal(".c..w.", Maps.Row(scene, 4));
        Assert.Equal(".cs...", Maps.Row(scene, 5));
        Assert.Equal("bbbbbb", Maps.Row(scene, 6));
        // The map is 6 + 5 = 11 blocks wide, so x 0 and 1 form the left border and x 8 to 10 the
        // right one; y 3 is the second text row.
        foreach (var x in new[] { 0, 1, 8, 9, 10 })
            Assert.True(scene.map.Pixels[x][3].pixelMaterial.bedrock);
        // The '@' at column 2 of the top text row gives the player's block (4, 2), and that block
        // is left as air.
        Assert.Equal(new Vector2Int(4, 2), scene.player.GetBlockFromPosition());
        Assert.Null(scene.map.Pixels[4][2]);
        // (4, 5) is the sand of the last text row; a single frame is expected to fill in its force
        // and support.
        Assert.True(scene.map.Pixels[4][5].lastForce > 0 && scene.map.Pixels[4][5].lastSupport > 0);
    }

    [Fact]
    public void TheWorldIsSimulatedEverySimulationDelayFramesWhilePlaying()
    {
        var scene = Maps.Load("....", ".c..", "....", "....", "....");

        // The first frame already runs a tick: the concrete of text row 1 (y 3) is one row lower,
        // at y 4.
        Maps.Run(1);
        Assert.Equal(".c..", Maps.Row(scene, 4));
        // Five more frames bring no tick and the seventh frame does, so ticks fall on frames 1, 7,
        // 13 and so on.
        Maps.Run(5);
        Assert.Equal(".c..", Maps.Row(scene, 4));
        Maps.Run(1);
        Assert.Equal(".c..", Maps.Row(scene, 5));
        scene.visual.play = false;
        // With play off, twelve frames, which is two delays, leave the concrete where it is.
        Maps.Run(12);
        Assert.Equal(".c..", Maps.Row(scene, 5));
    }

    [Fact]
    public void BedrockAndAShortLedgeOnAPillarHoldWhileUnsupportedConcreteFalls()
    {
        var scene = Maps.Load(
            "..b......",
            ".c.......",
            "...cccc..",
            "......c..",
            "......c..");

        // Sixty frames are ten ticks, enough for the lone concrete at (3, 3) to drop to the bottom
        // row, y 6.
        Maps.Run(60);

        Assert.Equal("..b......", Maps.Row(scene, 2));
        // The four-block ledge at y 4 rests on the pillar at x 8 under its right end and stays in
        // place.
        Assert.Equal("...cccc..", Maps.Row(scene, 4));
        Assert.Equal(".c....c..", Maps.Row(scene, 6));
    }

    [Fact]
    public void SandSlidesDiagonallyIntoAPile()
    {
        var scene = Maps.Load("s.....", "s.....", "s.....", "s.....");

        Maps.Run(30);

        Assert.Equal("......", Maps.Row(scene, 3));
        Assert.StartsWith("sss", Maps.Row(scene, 5));
        // Splitting on 's' gives one more part than there are 's' letters, so this counts the sand
        // in the two bottom rows: all four grains are there.
        Assert.Equal(4, (Maps.Row(scene, 4) + Maps.Row(scene, 5)).Split('s').Length - 1);
    }

    [Fact]
    public void LiquidFlowsSidewaysAwayFromItselfOnlyAfterItsCount()
    {
        var scene = Maps.Load("......", "..ww..");

        // Thirteen frames are three ticks, and the water at (4, 3) and (5, 3) has not moved yet.
        Maps.Run(13);
        Assert.Equal("..ww..", Maps.Row(scene, 3));
        Maps.Run(6);
        // The fourth tick, on frame 19, moves the right-hand water to x 6.
        Assert.Equal("..w.w.", Maps.Row(scene, 3));
    }

    [Fact]
    public void SandTurnsIntoConcreteAfterItsTicksUnderPressureOnly()
    {
        // Both sand columns are walled in by concrete and by the bottom border, so they can
        // neither fall nor slide: x 3 holds seven grains and x 5 holds two.
        var scene = Maps.Load("csc..", "csc..", "csc..", "csc..", "csc..", "cscsc", "cscsc");
        scene.visual.play = false;
        Maps.Run(1);

        // Eighty ticks turn nothing yet.
        for (int i = 0; i < 80; i++)
            scene.map.PhysicsUpdate();
        Assert.Equal("cscsc", Maps.Row(scene, 8));
        for (int i = 0; i < 20; i++)
            scene.map.PhysicsUpdate();
        // By 100 ticks the lowest grain of the tall column, at (3, 8), is concrete, while the
        // grain at (5, 8), with only one grain above it, and the top grain at (3, 2) are still
        // sand.
        Assert.Equal("cccsc", Maps.Row(scene, 8));
        Assert.Equal("csc..", Maps.Row(scene, 2));
    }

    [Fact]
    public void TheViewIsDrawnIntoEachMaterialsTextureWithDoorsDarker()
    {
        var scene = Maps.Load("sc.", "...");
        scene.visual.play = false;
        Maps.Run(1);
        // A concrete door is put in the air block at (4, 2), the view's top right corner.
        scene.map.Pixels[4][2] = new Pixel(scene.concrete, null, true);

        scene.visual.RefreshImage();

        // Each material has its own texture, holding a nonzero byte only where that material lies:
        // sand at (2, 2), concrete at (3, 2).
        Assert.InRange(Maps.Shade(scene, scene.sand.outputTexture, 2, 2), 100, 255);
        Assert.Equal(0, Maps.Shade(scene, scene.concrete.outputTexture, 2, 2));
        Assert.InRange(Maps.Shade(scene, scene.concrete.outputTexture, 3, 2), 150, 255);
        // The door's byte lies in 1 to 149 and plain concrete's in 150 to 255; Program.Letter
        // prints upper case for bytes below the material's minShaderByte.
        Assert.InRange(Maps.Shade(scene, scene.concrete.outputTexture, 4, 2), 1, 149);
        // Raw bytes run bottom row first: the three air blocks of y 3, then the three filled
        // blocks of y 2, with the door counting as filled.
        Assert.Equal(new byte[] { 0, 0, 0, 255, 255, 255 }, scene.visual.nonAirTexture.GetRawTextureData());
        // The debug texture is expected to mark (2, 2) but not the air at (2, 3).
        Assert.NotEqual(0, Maps.Shade(scene, scene.visual.debugTexture, 2, 2));
        Assert.Equal(0, Maps.Shade(scene, scene.visual.debugTexture, 2, 3));
    }

    [Fact]
    public void AirBetweenTwoLiquidBlocksIsDrawnAsLiquidInsideTheViewOnly()
    {
        // A 4 by 2 view over a world 8 wide, so the view covers only x 2 to 5.
        var scene = Maps.Load(new[] { "...w.w..", "w.ww.w.." }, 4, 2);
        scene.visual.play = false;
        Maps.Run(1);

        scene.visual.RefreshImage();

        // (3, 3) is air with water at (2, 3) and (4, 3) on either side; (2, 2) and (4, 2) are air
        // with water on one side only, and they stay empty.
        Assert.NotEqual(0, Maps.Shade(scene, scene.water.outputTexture, 3, 3));
        Assert.Equal(0, Maps.Shade(scene, scene.water.outputTexture, 2, 2));
        Assert.Equal(0, Maps.Shade(scene, scene.water.outputTexture, 4, 2));
    }

    [Fact]
    public void NewImageReloadsRefreshImageRedrawsAndPhysicsAndRefreshImageTicksOnce()
    {
        var scene = Maps.Load(".c.", "...", "...");
        scene.visual.play = false;
        Maps.Run(1);
        // The concrete at (3, 2) is removed from the world but is still in the load map.
        scene.map.Pixels[3][2] = null;

        scene.visual.RefreshImage();
        Assert.Equal(0, Maps.Shade(scene, scene.concrete.outputTexture, 3, 2));
        scene.visual.NewImage();
        // NewImage is expected to build the world again from the load map, which brings the
        // concrete back.
        Assert.NotEqual(0, Maps.Shade(scene, scene.concrete.outputTexture, 3, 2));
        // A single call does one tick and one redraw: the concrete drops a row and the texture
        // follows it.
        scene.visual.PhysicsAndRefreshImage();
        Assert.Equal(".c.", Maps.Row(scene, 3));
        Assert.Equal(0, Maps.Shade(scene, scene.concrete.outputTexture, 3, 2));
        Assert.NotEqual(0, Maps.Shade(scene, scene.concrete.outputTexture, 3, 3));
    }

    [Fact]
    public void TeleportMovesAPixelIntoAnEmptyBlock()
    {
        var scene = Maps.Load("s..", "...");
        scene.visual.play = false;
        Maps.Run(1);

        // The sand at (2, 2) moves to the air at (4, 2).
        Assert.True(scene.teleportSystem.TryTeleport(new Vector2Int(2, 2), new Vector2Int(4, 2)));
        Assert.Equal("..s", Maps.Row(scene, 2));
    }

    [Fact]
    public void TeleportRefusesAnOccupiedTargetAnEmptySourceAndAnUnlistedMaterial()
    {
        var scene = Maps.Load("sc.", "...");
        scene.visual.play = false;
        Maps.Run(1);
        var teleport = scene.teleportSystem;

        // The target (3, 2) holds concrete.
        Assert.False(teleport.TryTeleport(new Vector2Int(2, 2), new Vector2Int(3, 2)));
        // The source (4, 2) is air.
        Assert.False(teleport.TryTeleport(new Vector2Int(4, 2), new Vector2Int(4, 3)));
        // When a material set is given, only pixels of a listed material may move.
        Assert.False(teleport.TryTeleport(new Vector2Int(2, 2), new Vector2Int(4, 2), new HashSet<PixelMaterial> { scene.concrete }));
        Assert.Equal("sc.", Maps.Row(scene, 2));
        // The same move goes through once sand is in the set, and the assert above shows the
        // refusals left the world unchanged.
        Assert.True(teleport.TryTeleport(new Vector2Int(2, 2), new Vector2Int(4, 2), new HashSet<PixelMaterial> { scene.sand }));
    }
}
