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
        foreach (var x in new[] { 0, 1, 8, 9, 10 })
            Assert.True(scene.map.Pixels[x][3].pixelMaterial.bedrock);
        Assert.Equal(new Vector2Int(4, 2), scene.player.GetBlockFromPosition());
        Assert.Null(scene.map.Pixels[4][2]);
        Assert.True(scene.map.Pixels[4][5].lastForce > 0 && scene.map.Pixels[4][5].lastSupport > 0);
    }
}
