/*
 * xUnit checks of the mouse tools: the cursor block, placing and deleting with the toolbar slot's
 * materials, the succer, the toolbar keys and the grabbling line. Maps.Mouse aims the mouse at a
 * world block as the camera at rest sees it, so most checks first let the camera settle. Mouse0 is
 * the left button and Mouse1 the right, and Alpha4 selects slot 3, which shows the succer instead
 * of the cursor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ToolTests
{
    /// <summary>
    /// Text rows of an empty room 12 by 7: world x 2 to 13 and y 2 to 8, with the player starting
    /// at (7, 5) and bedrock from y 9 down.
    /// </summary>
    private static readonly string[] Room = { "............", "............", "............", ".....@......", "............", "............", "............" };

    // Loads the room and waits until the player stands and the camera is at rest.
    private static Scene LoadRoom()
    {
        var scene = Maps.Load(Room);
        // Ninety frames cover the fall and the camera's 61-frame glide.
        Maps.Run(90);
        return scene;
    }

    // Moves the mouse over block x, y, then holds the buttons for a frame.
    private static void Click(Scene scene, int x, int y, params string[] buttons)
    {
        Maps.Mouse(scene, x, y);
        // The frame between moving the mouse and pressing lets the cursor reach the block before
        // the buttons are held.
        Maps.Run(1);
        Maps.Hold(1, buttons);
    }

    [Fact]
    public void TheCursorFollowsTheMouseAndSnapsToTheBlockUnderIt()
    {
        var scene = LoadRoom();

        Maps.Mouse(scene, 9, 7);
        Maps.Run(1);

        Assert.Equal(new Vector2Int(9, 7), scene.pointBlock.Point);
        Assert.Equal(scene.visual.BlockToWorldPosition(new Vector2Int(9, 7)), (Vector2)scene.pointBlock.transform.position);
        // (9, 7) lies to the right of the player, so the direction is expected to point right.
        Assert.True(scene.pointBlock.Direction.x > 0);
    }

    [Fact]
    public void TheCursorStaysWithinMaxDistanceOfThePlayer()
    {
        var scene = LoadRoom();

        // The top right corner of the screen lies further away than the cursor may go.
        Input.mousePosition = new Vector3(Screen.width, Screen.height, 0);
        Maps.Run(1);

        var distance = (Vector2)(scene.point.transform.position - scene.player.transform.position);
        // The cursor is held back at exactly 3 world units from the player.
        Assert.Equal(3, distance.magnitude, 4);
    }

    [Fact]
    public void LeftClickPlacesTheSlotsMaterialAndRightClickDeletesIt()
    {
        var scene = LoadRoom();

        Click(scene, 9, 8, "Mouse0");
        // Slot 0 places sand at (9, 8); the first ten letters of row 8 cover x 2 to 11.
        Assert.Equal(".......s..", Maps.Row(scene, 8).Substring(0, 10));
        // Six frames, one simulation delay, pass before the right click.
        Maps.Run(6);
        Click(scene, 9, 8, "Mouse1");
        Assert.Equal("............", Maps.Row(scene, 8));
    }

    [Fact]
    public void LeftShiftPlacesADoorOnlyForADoorAlternative()
    {
        var scene = LoadRoom();

        // With slot 0, Left Shift still places plain sand; after Alpha2 it places a concrete door,
        // shown as 'C'.
        Click(scene, 9, 8, "Mouse0", "LeftShift");
        Maps.Hold(1, "Alpha2");
        Click(scene, 10, 8, "Mouse0", "LeftShift");

        Assert.Equal(".......sC...", Maps.Row(scene, 8));
    }

    [Fact]
    public void RightClickDeletesAtMostOncePerSimulationDelayOnlyWhenNullIsDeleteAndPlacesRightClick()
    {
        var scene = LoadRoom();
        scene.visual.play = false;
        // With play off, no tick moves the two sand blocks set by hand on the floor row, y 8.
        scene.map.Pixels[9][8] = new Pixel(scene.sand, null);
        scene.map.Pixels[10][8] = new Pixel(scene.sand, null);

        Click(scene, 9, 8, "Mouse1");
        // The second delete comes two frames after the first and is refused, so (10, 8) keeps its
        // sand.
        Click(scene, 10, 8, "Mouse1");
        Assert.Equal("........s...", Maps.Row(scene, 8));
        Maps.Run(5);
        // Five frames later, with the cursor still on (10, 8), holding Mouse1 deletes it.
        Maps.Hold(1, "Mouse1");
        Assert.Equal("............", Maps.Row(scene, 8));

        scene.map.Pixels[9][8] = new Pixel(scene.sand, null);
        Maps.Hold(1, "Alpha2");
        Maps.Run(6);
        Click(scene, 9, 8, "Mouse1");
        // With the slot that Alpha2 selects, the right click leaves the sand at (9, 8).
        Assert.Equal(".......s....", Maps.Row(scene, 8));
        Maps.Hold(1, "Alpha3");
        Click(scene, 10, 8, "Mouse1");
        // With the slot that Alpha3 selects, the right click places concrete in the air at (10,
        // 8).
        Assert.Equal(".......sc...", Maps.Row(scene, 8));
    }

    [Fact]
    public void NothingChangesOnBedrockOverTheUiOrOffTheScreen()
    {
        var scene = LoadRoom();

        Click(scene, 9, 9, "Mouse0");
        // (9, 9) is the bedrock under the room and stays bedrock.
        Assert.True(scene.map.Pixels[9][9].pixelMaterial.bedrock);
        EventSystem.current.pointerOverUI = true;
        Click(scene, 9, 8, "Mouse0");
        EventSystem.current.pointerOverUI = false;
        Maps.Mouse(scene, 9, 8);
        Maps.Run(1);
        // The cursor is first brought to (9, 8), then the mouse moves off the left edge of the
        // screen, and a press there places nothing either.
        Input.mousePosition = new Vector3(-1, Input.mousePosition.y, 0);
        Maps.Hold(1, "Mouse0");
        Assert.Equal("............", Maps.Row(scene, 8));
    }

    [Fact]
    public void TheSuccerRemovesTheWeakestPixelWithinItsRadiusOnThePlayersSide()
    {
        // Sand at (6, 2) above the player, the player at (6, 4) on a concrete floor at y 5, and
        // sand at (6, 7) and (6, 9) below the floor.
        var scene = Maps.Load("....s....", ".........", "....@....", "ccccccccc", ".........", "....s....", ".........", "....s....", ".........");
        scene.visual.play = false;
        // Sixty frames let the player and the camera settle, and with play off the sand does not
        // fall.
        Maps.Run(60);
        Maps.Hold(1, "Alpha4");

        // The succer is aimed at the air at (6, 8).
        Click(scene, 6, 8, "Mouse0");

        Assert.Equal("....s....", Maps.Row(scene, 2));
        // Only the sand at (6, 7), between the aimed block and the player, is removed; the sand
        // above the player and the sand below the aimed block stay.
        Assert.Equal(".........", Maps.Row(scene, 7));
        Assert.Equal("....s....", Maps.Row(scene, 9));
    }

    [Fact]
    public void TheSuccerNeverRemovesBedrock()
    {
        var scene = Maps.Load(".........", ".........", "..@......", ".........");
        scene.visual.play = false;
        Maps.Run(60);
        // A bedrock pixel is set at (2, 4).
        scene.map.Pixels[2][4] = new Pixel(scene.bedrock, null);
        Maps.Hold(1, "Alpha4");

        Click(scene, 2, 4, "Mouse0");
        // Ten more frames of holding the button remove neither it nor the border row at y 6.
        Maps.Hold(10, "Mouse0");

        Assert.Equal("b........", Maps.Row(scene, 4));
        Assert.Equal("bbbbbbbbb", Maps.Row(scene, 6));
    }

    [Fact]
    public void AToolbarSlotIsSelectedAtStartOrByItsKeyAndSwitchesTheInputAndMaterials()
    {
        var scene = Maps.Load(Room);
        Maps.Run(1);
        // At the start slot 0 is marked, the cursor is shown and the succer hidden, slot 0's
        // material is the left-click one, and its sprite is on the slot's image.
        Assert.True(scene.markers[0].activeSelf && scene.point.activeSelf && !scene.succer.activeSelf);
        Assert.Same(scene.sand, scene.mouseInteraction.leftClick);
        Assert.Same(scene.sand.itemSprite, scene.slots[0].GetComponent<UnityEngine.UI.Image>().sprite);

        Maps.Hold(1, "Alpha4");
        Assert.True(scene.markers[3].activeSelf && !scene.markers[0].activeSelf);
        Assert.True(scene.succer.activeSelf && !scene.point.activeSelf);

        // OnSelect selects a slot without a key: slot 2 takes the marker, brings the cursor back,
        // and sets water for the left click and concrete for the right.
        scene.slots[2].OnSelect();
        Assert.True(scene.markers[2].activeSelf && !scene.markers[3].activeSelf);
        Assert.True(scene.point.activeSelf && !scene.succer.activeSelf);
        Assert.Same(scene.water, scene.mouseInteraction.leftClick);
        Assert.Same(scene.concrete, scene.mouseInteraction.rightClick);
    }

    [Fact]
    public void TheGrabblingLineStandsHalfwayFromThePlayerToTheSuccerTurnedAlongIt()
    {
        var scene = LoadRoom();
        Maps.Hold(1, "Alpha4");

        Maps.Mouse(scene, 9, 7);
        Maps.Run(1);

        var player = scene.player.transform.position;
        var succer = scene.succer.transform.position;
        Assert.Equal((player.x + succer.x) / 2, scene.line.transform.position.x, 4);
        Assert.Equal((player.y + succer.y) / 2, scene.line.transform.position.y, 4);
        // The expected turn is 180 degrees plus the angle atan2 gives for the line from the player
        // to the succer; comparing z and w is enough, because a turn about the z axis leaves x and
        // y at zero, and Program.Describe reads the angle back as 2·atan2(z, w).
        var expected = Quaternion.AngleAxis(180 + Mathf.Atan2(player.x - succer.x, succer.y - player.y) * Mathf.Rad2Deg, Vector3.forward);
        Assert.Equal(expected.z, scene.line.transform.rotation.z, 4);
        Assert.Equal(expected.w, scene.line.transform.rotation.w, 4);
    }
}
