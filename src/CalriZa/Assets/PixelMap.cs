/*
 * Owns the grid of pixels, stored as columns and indexed [x][y], with row y+1 below row y. Start
 * first builds the static material pair tables that Pixel code reads. It then loads the grid from
 * a texture, surrounds it with bedrock and runs settling passes with falling off. Each
 * PhysicsUpdate has three stages. It starts an iteration on every pixel, then lets each pixel
 * grant support upward and apply force downward. Last, unless falling is disabled, it moves pixels
 * down, diagonally or sideways by swapping grid entries.
 */
using System.Linq;
using UnityEngine;

public class PixelMap : MonoBehaviour
{
    private Pixel[][] pixels;
    public Pixel[][] Pixels => pixels;

    public PixelMaterial sandMaterial;
    public PixelMaterial concreteMaterial;
    public PixelMaterial badrockMaterial;

    public PixelMaterial[] allMaterials;

    public static float basicSupport = 20f;
    public static float diagonalSupport = 1f;
    public static float horizontalSupport = 1f / 2f;

    public Texture2D loadMap;

    public int worldWidth = 162;
    public int worldHeight = 92;

    public int simulationDelay = 5;

    public int delay;

    public Color playerStartColor;

    /// <summary>
    /// Sets each material's id to its index in allMaterials. Then it fills static square tables for
    /// every ordered pair of materials. Numeric entries are the smaller of the two materials'
    /// values: friction 0.8 against 0.3 gives 0.3 both ways. relativeSupports[i][j] is false when j
    /// appears in i's ignoreSupportTo list. relativeFlowAwayFrom[i][j] is true when j is in i's
    /// flowAwayFrom list; these two tables need not be symmetric. The tables are static, so they
    /// are shared by every map instance.
    /// </summary>
    public void CalculateRelativeFriction()
    {
        PixelMaterial.relativeFriction = new float[allMaterials.Length][];
        PixelMaterial.relativeDiagonalForce = new float[allMaterials.Length][];
        PixelMaterial.relativeHorizontalForce = new float[allMaterials.Length][];
        PixelMaterial.relativeDiagonalSupport = new float[allMaterials.Length][];
        PixelMaterial.relativeHorizontalSupport = new float[allMaterials.Length][];
        PixelMaterial.relativeSupports = new bool[allMaterials.Length][];
        PixelMaterial.relativeFlowAwayFrom = new bool[allMaterials.Length][];

        for (int i = 0; i < allMaterials.Length; i++)
        {
            allMaterials[i].id = i;
            PixelMaterial.relativeFriction[i] = new float[allMaterials.Length];
            PixelMaterial.relativeHorizontalForce[i] = new float[allMaterials.Length];
            PixelMaterial.relativeDiagonalForce[i] = new float[allMaterials.Length];
            PixelMaterial.relativeDiagonalSupport[i] = new float[allMaterials.Length];
            PixelMaterial.relativeHorizontalSupport[i] = new float[allMaterials.Length];
            PixelMaterial.relativeSupports[i] = new bool[allMaterials.Length];
            PixelMaterial.relativeFlowAwayFrom[i] = new bool[allMaterials.Length];
            
            for (int j = 0; j < allMaterials.Length; j++)
            {
                PixelMaterial.relativeFriction[i][j] = Mathf.Min(allMaterials[i].friction, allMaterials[j].friction);
                PixelMaterial.relativeHorizontalForce[i][j] = Mathf.Min(allMaterials[i].horizontalForce, allMaterials[j].horizontalForce);
                PixelMaterial.relativeDiagonalForce[i][j] = Mathf.Min(allMaterials[i].diagonalForce, allMaterials[j].diagonalForce);
                PixelMaterial.relativeDiagonalSupport[i][j] = Mathf.Min(allMaterials[i].diagonalSupport, allMaterials[j].diagonalSupport);
                PixelMaterial.relativeHorizontalSupport[i][j] = Mathf.Min(allMaterials[i].horizontalSupport, allMaterials[j].horizontalSupport);
                PixelMaterial.relativeSupports[i][j] = !allMaterials[i].ignoreSupportTo.Contains(allMaterials[j]);
                PixelMaterial.relativeFlowAwayFrom[i][j] = allMaterials[i].flowAwayFrom.Contains(allMaterials[j]);
            }
        }
    }

    public void Start()
    {
        // The tables must exist before any Pixel is built or simulated.
        CalculateRelativeFriction();

        pixels = new Pixel[worldWidth][];

        var colors = loadMap.GetPixels();

        for (int x = 0; x < pixels.Length; x++)
        {
            pixels[x] = new Pixel[worldHeight];
            for (int y = 0; y < pixels[x].Length; y++)
            {
                // Columns and rows 0 and 1 become bedrock, and so do the last three of each. With
                // 162 columns, that is columns 0, 1, 159, 160 and 161.
                if (x > 1 && y > 1 && x < pixels.Length - 3 && y < pixels[x].Length - 3)
                {
                    // GetPixels returns rows from the bottom of the image up, so flipping y makes
                    // grid row 0 the image's top row. The index uses worldWidth as the stride, so
                    // the texture must be worldWidth pixels wide.
                    var color = colors[x + (pixels[x].Length - 1 - y) * pixels.Length];
                    if (color == playerStartColor)
                        FindObjectOfType<PlayerController>().SetToPosition(new Vector2Int(x, y));

                    // Only the first material whose load color matches is used; a color with no
                    // match leaves the cell empty.
                    foreach (var material in allMaterials)
                    {
                        if (color == material.loadColor)
                        {
                            pixels[x][y] = new Pixel(material, null, false);
                            break;
                        }
                    }
                }
                else
                {
                    pixels[x][y] = new Pixel(badrockMaterial, null, false);
                }
            }
        }

        // Runs as many passes as there are rows, computing support and force with no cell allowed
        // to move.
        for (int y = 0; y < worldHeight; y++)
        {
            PhysicsUpdate(false);
        }
    }

    /// <summary>
    /// Empty cells never block; indices must lie inside the grid.
    /// </summary>
    public bool CollidesWithHuman(int x, int y)
    {
        var pixel = pixels[x][y];
        if (pixel == null)
            return false;
        return pixel.BlocksHuman();
    }

    public void PhysicsUpdate(bool canFall = true)
    {
        // Skips the outermost columns and the last row.
        for (int x = 1; x < pixels.Length - 1; x++)
        {
            for (int y = 0; y < pixels[x].Length - 1; y++)
            {
                if (pixels[x][y] != null)
                    pixels[x][y].StartIteration();
            }
        }

        for (int x = 1; x < pixels.Length - 1; x++)
        {
            // Interior cells only, so all eight neighbours exist. Here top is row y-1, which lies
            // above.
            for (int y = 1; y < pixels[x].Length - 1; y++)
            {
                if (pixels[x][y] != null)
                {
                    var top = pixels[x][y - 1];
                    var bottom = pixels[x][y + 1];

                    var left = pixels[x - 1][y];
                    var bottomLeft = pixels[x - 1][y + 1];
                    var topLeft = pixels[x - 1][y - 1];

                    var right = pixels[x + 1][y];
                    var bottomRight = pixels[x + 1][y + 1];
                    var topRight = pixels[x + 1][y - 1];

                    pixels[x][y].GrantSupport(left, topLeft, top, topRight, right);
                    pixels[x][y].ApplyForce(left, bottomLeft, bottom, bottomRight, right);
                }
            }
        }

        if (!canFall)
            return;

        // Rows go bottom-up, so a pixel moved down into a row already handled is not moved again
        // in the same pass. Rows 0 and 1 never fall.
        for (int y = pixels[0].Length - 2; y > 1; y--)
        {
            // Columns are visited in two interleaved sets: x mod 4 equal to 1 or 2 first (1, 2, 5,
            // 6, ...), then the rest (3, 4, 7, 8, ...).
            for (int x = 1; x < pixels.Length - 1; x++)
            {
                if (pixels[x][y] != null && x % 4 != 3 && x % 4 != 0)
                    CheckFall(x, y);
            }

            for (int x = 1; x < pixels.Length - 1; x++)
            {
                if (pixels[x][y] != null && x % 4 != 1 && x % 4 != 2)
                    CheckFall(x, y);
            }
        }
    }

    /// <summary>
    /// Moves at most one pixel, with straight down taking precedence, then diagonals, then left,
    /// then right. Each move swaps with the target entry, which may be empty or hold another pixel,
    /// so no pixel is lost.
    /// </summary>
    private void CheckFall(int x, int y)
    {
        var bottom = pixels[x][y + 1];
        var bottomLeft = pixels[x - 1][y + 1];
        var bottomRight = pixels[x + 1][y + 1];

        var left = pixels[x - 1][y];
        var right = pixels[x + 1][y];

        if (pixels[x][y].WantToFall(bottom, bottomLeft, bottomRight, left, right,
            out bool fallDown, out bool fallDiagL, out bool fallDiagR, out bool fallRight, out bool fallLeft))
        {
            if (fallDown)
            {
                var other = pixels[x][y + 1];
                pixels[x][y + 1] = pixels[x][y];
                pixels[x][y] = other;
            }
            else if (fallDiagR)
            {
                // When both diagonals are open, a coin flip chooses the side; otherwise the right
                // diagonal is taken.
                if (!fallDiagL || UnityEngine.Random.value > 0.5f)
                {
                    var other = pixels[x + 1][y + 1];
                    pixels[x + 1][y + 1] = pixels[x][y];
                    pixels[x][y] = other;
                }
                else
                {
                    var other = pixels[x - 1][y + 1];
                    pixels[x - 1][y + 1] = pixels[x][y];
                    pixels[x][y] = other;
                }
            }
            else if (fallDiagL)
            {
                var other = pixels[x - 1][y + 1];
                pixels[x - 1][y + 1] = pixels[x][y];
                pixels[x][y] = other;
            }
            else if (fallLeft)
            {
                // Sideways flow waits: while lastWillFlowLeft is positive, willFlowLeft is written
                // one lower and the pixel stays put. It only moves once the count reaches zero.
                if (pixels[x][y].lastWillFlowLeft <= 0)
                {
                    var other = pixels[x - 1][y];
                    pixels[x - 1][y] = pixels[x][y];
                    pixels[x][y] = other;
                }
                else
                {
                    pixels[x][y].willFlowLeft = (byte)(pixels[x][y].lastWillFlowLeft - 1);
                }
            }
            else if (fallRight)
            {
                if (pixels[x][y].lastWillFlowRight <= 0)
                {
                    var other = pixels[x + 1][y];
                    pixels[x + 1][y] = pixels[x][y];
                    pixels[x][y] = other;
                }
                else
                {
                    pixels[x][y].willFlowRight = (byte)(pixels[x][y].lastWillFlowRight - 1);
                }
            }
        }
    }
}
