using System.Linq;
using UnityEngine;
using Xunit;

// The scene, the materials and Unity's static state are one per process, as in Unity.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads examples/Play's scene on a map drawn in text, and reads the world back as text.
public static class Maps
{
    /// <summary>
    /// The index of a letter in this string picks its load colour; '.' is white.
    /// </summary>
    private const string Letters = ".bscw@";

    // rows: the world inside its bedrock border (two blocks left and top, three right and bottom), top row
    // first: '.' air, 'b' bedrock, 's' sand, 'c' concrete, 'w' water, '@' the player's start. The view is
    // as large as the rows unless given, its corner on the first row (y = 2) and column (x = 2).
    public static Scene Load(params string[] rows)
    {
        return Load(rows, rows[0].Length, rows.Length);
    }

    public static Scene Load(string[] rows, int viewWidth, int viewHeight)
    {
        // The border adds five to each side length: two before the text and three after it.
        int width = rows[0].Length + 5, height = rows.Length + 5;
        var loadMap = new Texture2D(width, height);
        var scene = Scene.Load(loadMap, viewWidth, viewHeight);
        scene.visual.viewX = scene.visual.viewY = 2;
        var colors = new[] { new Color(1, 1, 1), scene.bedrock.loadColor, scene.sand.loadColor, scene.concrete.loadColor, scene.water.loadColor, scene.map.playerStartColor };
        var pixels = new Color[width * height];
        for (int y = 0; y < rows.Length; y++)
            for (int x = 0; x < rows[y].Length; x++)
                pixels[x + 2 + (height - 3 - y) * width] = colors[Letters.IndexOf(rows[y][x])];
        loadMap.SetPixels(pixels);
        return scene;
    }

    public static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
            PlayerLoop.RunFrame();
    }

    // Holds the named keys and buttons for a number of frames.
    public static void Hold(int frames, params string[] names)
    {
        // Cleared first so keys held earlier do not carry over.
        Input.held.Clear();
        Input.held.UnionWith(names);
        Run(frames);
        Input.held.Clear();
    }

    // Puts the mouse over block x, y of the world, as the camera at rest sees it.
    public static void Mouse(Scene scene, int x, int y)
    {
        // Screen y counts up from the bottom, so rows further down subtract. The 10 puts the point
        // 10 pixels in from the block's corner.
        Input.mousePosition = new Vector3((x - scene.visual.viewX) * Scene.PixelsPerBlock + 10, Screen.height - (y - scene.visual.viewY) * Scene.PixelsPerBlock - 10, 0);
    }

    // The byte that the view's texture holds for block x, y of the world.
    public static byte Shade(Scene scene, Texture2D texture, int x, int y)
    {
        var visual = scene.visual;
        // Raw data runs bottom row first. In a 3 by 2 view at 2,2, block 2,3 is byte 0 and block
        // 2,2 is byte 3.
        return texture.GetRawTextureData()[(visual.viewY + visual.viewHeight - 1 - y) * visual.viewWidth + x - visual.viewX];
    }

    // Row y of the world inside its border, a material's first letter a block (upper case for a door).
    public static string Row(Scene scene, int y)
    {
        var pixels = scene.map.Pixels;
        // Range(2, Length - 5) skips the border. The letter is the first of the material's name,
        // so names must start with the letters in Letters for rows to compare.
        return new string(Enumerable.Range(2, pixels.Length - 5).Select(x => pixels[x][y] == null ? '.' : pixels[x][y].isDoor ? char.ToUpper(pixels[x][y].pixelMaterial.name[0]) : pixels[x][y].pixelMaterial.name[0]).ToArray());
    }
}
