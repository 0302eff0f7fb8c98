// The start: does Unity's part around the scene. Loads the map, feeds the input script a step a line
// (FRAMES [NAME ...] [X,Y] [ui]) and prints the view after each step.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
    public static void Main(string[] args)
    {
        var loadMap = new Texture2D(1, 1);
        loadMap.LoadImage(File.ReadAllBytes(args[0]));
        var scene = Scene.Load(loadMap);

        int frame = 0;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                continue;

            Input.held.Clear();
            EventSystem.current.pointerOverUI = false;
            foreach (var word in words.Skip(1))
            {
                var xy = word.Split(',');
                if (word == "ui")
                    EventSystem.current.pointerOverUI = true;
                else if (xy.Length == 2)
                    Input.mousePosition = new Vector3(int.Parse(xy[0]), int.Parse(xy[1]), 0);
                else
                    Input.held.Add(word);
            }

            for (int i = int.Parse(words[0]); i > 0; i--, frame++)
                PlayerLoop.RunFrame();

            Console.Write(Describe(scene, frame));
        }
    }

    // The frame, the player's block, whether it is grounded, the view's corner, the camera and the grabbling
    // line's position and angle; then the view as drawn into the materials' textures.
    private static string Describe(Scene scene, int frame)
    {
        var visual = scene.visual;
        var player = scene.player.GetBlockFromPosition();
        var cursor = scene.point.activeSelf ? scene.pointBlock.Point : scene.succer.activeSelf ? scene.succerBlock.Point : new Vector2Int(-1, -1);
        var camera = Camera.main.transform.position;
        var line = scene.line.transform;
        var angle = 2 * Mathf.Atan2(line.rotation.z, line.rotation.w) * Mathf.Rad2Deg;
        var text = new StringBuilder($"frame {frame} player {player} grounded {scene.body.Grounded} view {visual.viewX},{visual.viewY} camera {camera.x:0.00},{camera.y:0.00} line {line.position.x:0.00},{line.position.y:0.00} {angle:0}\n");
        for (int row = 0; row < visual.viewHeight; row++)
        {
            for (int column = 0; column < visual.viewWidth; column++)
            {
                var block = new Vector2Int(visual.viewX + column, visual.viewY + row);
                text.Append(block.Equals(player) ? '@' : block.Equals(cursor) ? '+' : Letter(visual, (visual.viewHeight - 1 - row) * visual.viewWidth + column));
            }
            text.Append('\n');
        }
        return text.ToString();
    }

    // A material's first letter where its texture is filled, upper case where it is drawn as a door.
    private static char Letter(PixelMapVisual visual, int index)
    {
        foreach (var material in visual.materialsToOutput)
        {
            var shade = material.outputTexture.GetRawTextureData()[index];
            if (shade > 0)
                return shade < material.minShaderByte ? char.ToUpper(material.name[0]) : material.name[0];
        }
        return '.';
    }
}
