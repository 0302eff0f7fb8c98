/*
 * Moves a cell's Pixel object to another grid position, but only when the source holds a pixel and
 * the target is empty. A null filter allows any material; otherwise the material must be in the
 * set. Moving the same object keeps its stress state.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeleportSystem : MonoBehaviour
{
    private PixelMap pixelMap;

    private void Awake()
    {
        pixelMap = GetComponent<PixelMap>();
    }

    public bool TryTeleport(Vector2Int from, Vector2Int to, HashSet<PixelMaterial> teleportableMaterials = null)
    {
        var toPixel = pixelMap.Pixels[to.x][to.y];
        var fromPixel = pixelMap.Pixels[from.x][from.y];

        if(toPixel == null && fromPixel != null)
        {
            if(teleportableMaterials == null || teleportableMaterials.Contains(fromPixel.pixelMaterial))
            {
                pixelMap.Pixels[to.x][to.y] = fromPixel;
                pixelMap.Pixels[from.x][from.y] = null;
                return true;
            }
        }

        return false;
    }
}
