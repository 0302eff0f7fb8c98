/*
 * Two mouse handlers, each taking a block and a ctrl flag, both with empty bodies.
 */
using UnityEngine;

public class PixelTool
{
    public void OnLeftMouse(Vector2Int block, bool ctrl)
    {
    }

    public void OnRightMouse(Vector2Int block, bool ctrl)
    {
    }
}
