/*
 * Draws a movable window of the PixelMap grid into textures and advances the simulation while play
 * is set. Update steps PixelMap.PhysicsUpdate through PhysicsAndRefreshImage using the map's delay
 * counter. UpdateView then writes one byte texture per listed material, plus an occupancy texture
 * and a debug stress texture. viewX/viewY give the window's top-left cell, with y growing
 * downward, and the block/world conversions map cells to positions on testRenderer's bounds.
 */
using System.Linq;
using UnityEngine;

public class PixelMapVisual : MonoBehaviour
{
    public PixelMaterial[] materialsToOutput;
    public int viewX, viewY, viewWidth, viewHeight;
    public Texture2D nonAirTexture, debugTexture, sand;
    public SpriteRenderer testRenderer;
    public Sprite overrideSprite;
    public bool play;

    [SerializeField] private float worldXStart, worldYStart, worldBlockSize;

    private PixelMap pixelMap;

    public float WorldBlockSize => worldBlockSize;

    private void Awake()
    {
        CalculateWorldSize();
    }

    private void Start()
    {
        pixelMap = GetComponent<PixelMap>();
    }
    private void Update()
    {
        if (play)
        {
            // Physics runs once every simulationDelay + 1 frames: with simulationDelay 2, a run
            // resets delay to 2, two frames count it down to 0, and the fourth frame runs again.
            if (pixelMap.delay <= 0)
            {
                PhysicsAndRefreshImage();
                pixelMap.delay = pixelMap.simulationDelay;
            }
            else
                pixelMap.delay--;
        }
    }

    internal bool TryGoLeft()
    {
        if (viewX > 0)
        {
            viewX--;
            return true;
        }
        return false;
    }
    internal bool TryGoRight()
    {
        // After a move, the window's far edge is at most worldWidth - 1, so the last visible
        // column index is at most worldWidth - 2.
        if (viewX + viewWidth < pixelMap.worldWidth - 1)
        {
            viewX++;
            return true;
        }
        return false;
    }

    internal bool TryGoUp()
    {
        // Moving up decreases viewY because grid rows count downward.
        if (viewY > 0)
        {
            viewY--;
            return true;
        }
        return false;
    }
    internal bool TryGoDown()
    {
        if (viewY + viewHeight < pixelMap.worldHeight - 1)
        {
            viewY++;
            return true;
        }
        return false;
    }

    private void CalculateWorldSize()
    {
        // The view sprite's width is split into viewWidth blocks; the origin sits one block in
        // from the sprite's top-left corner, matching the +1 cell offsets in the conversions.
        worldBlockSize = testRenderer.bounds.size.x / viewWidth;
        worldXStart = testRenderer.bounds.min.x + worldBlockSize;
        worldYStart = testRenderer.bounds.max.y - worldBlockSize;
    }

    public Vector2 BlockToWorldPosition(Vector2Int block)
    {
        // Example: block (viewX + 1, viewY + 1) lands exactly on (worldXStart, worldYStart), and
        // each row further down subtracts one block size from world y.
        var x = block.x - (viewX + 1);
        var y = -(block.y - (viewY + 1));

        return new Vector2(worldXStart + x * worldBlockSize, worldYStart + y * worldBlockSize);
    }

    private void UpdateView()
    {
        var debugBytes = new byte[viewWidth * viewHeight];
        var pixelsPlacedBytes = new byte[viewWidth * viewHeight];

        for (int i = 0; i < materialsToOutput.Length; i++)
        {
            var pixelMaterial = materialsToOutput[i];
            var bytes = new byte[viewWidth * viewHeight];

            var tex = pixelMaterial.outputTexture;

            int index = 0;
            // Rows are written from the window's bottom upward so byte 0 is the bottom-left cell,
            // matching Texture2D's bottom-up row order.
            for (int y = viewY + viewHeight - 1; y >= viewY; y--)
            {
                for (int x = viewX; x < viewX + viewWidth; x++)
                {
                    var pixel = pixelMap.Pixels[x][y];
                    if (pixel != null && pixel.pixelMaterial == pixelMaterial)
                    {
                        bytes[index] = (byte)Mathf.Lerp(pixelMaterial.minShaderByte, pixelMaterial.maxShaderByte, pixel.random);

                        if (pixel.isDoor)
                            bytes[index] = (byte)Mathf.Max(1, bytes[index] - pixel.pixelMaterial.byteSubstractionIfDoor);

                        pixelsPlacedBytes[index] |= 255;
                        debugBytes[index] = pixel.DebugValue();

                        // A single air gap between two cells of the same material is painted with
                        // this cell's shade; the x bounds keep index + 1 on the same row and x + 2
                        // inside the map.
                        if (pixel.pixelMaterial.renderSurroundedAirAsThis && x < viewX + viewWidth - 1 && x < pixelMap.worldWidth - 3 && pixelMap.Pixels[x + 1][y] == null && pixelMap.Pixels[x + 2][y] != null && pixelMap.Pixels[x + 2][y].pixelMaterial == pixel.pixelMaterial)
                        {
                            bytes[index + 1] = bytes[index];
                            pixelsPlacedBytes[index + 1] |= 255;
                        }
                    }
                    index++;
                }
            }

            tex.SetPixelData(bytes, 0);
            tex.Apply();
        }

        nonAirTexture.SetPixelData(pixelsPlacedBytes, 0);
        nonAirTexture.Apply();

        debugTexture.SetPixelData(debugBytes, 0);
        debugTexture.Apply();
    }

    public void NewImage()
    {
        // These entry points fetch the PixelMap themselves, so they also work when called before
        // Unity has run Start.
        if (pixelMap == null)
            Start();

        // Reruns the map's own Start before drawing.
        pixelMap.Start();
        UpdateView();
    }

    public void RefreshImage()
    {
        if (pixelMap == null)
            Start();

        UpdateView();
    }

    public void PhysicsAndRefreshImage()
    {
        if (pixelMap == null)
            Start();

        pixelMap.PhysicsUpdate(true);
        UpdateView();
    }

    public Vector2Int WorldPositionToBlock(Vector2 pos)
    {
        int x = Mathf.FloorToInt((pos.x - worldXStart) / worldBlockSize) + (viewX + 1);
        int y = Mathf.FloorToInt(viewY + 1 - ((pos.y - worldYStart) / worldBlockSize));
        return new Vector2Int(x, y);
    }
}
