/*
 * Defines a material asset's per-cell properties. The static tables hold pairwise values indexed
 * [a.id][b.id] that Pixel reads on every transfer, so id must be a valid index into them.
 */
using UnityEngine;

[CreateAssetMenu]
public class PixelMaterial : ScriptableObject
{
    public static float[][] relativeFriction;
    public static float[][] relativeHorizontalForce, relativeDiagonalForce, relativeHorizontalSupport, relativeDiagonalSupport;
    public static bool[][] relativeSupports, relativeFlowAwayFrom;

    public int id;
    public float friction;
    public float bonusSupport = 0f, rigidity = 0;
    public bool floatable;
    public float weight;
    public bool bedrock;
    public string shaderTextureName;
    public Color loadColor;
    public Texture2D outputTexture;

    public float horizontalForce = 0.5f, diagonalForce = 1, horizontalSupport = 0.5f, diagonalSupport = 1;

    /// <summary>
    /// Pixel.StartIteration switches a cell to transformInto after more than ticksToTransform
    /// consecutive ticks with previous force above minForceToTransform.
    /// </summary>
    public PixelMaterial transformInto;
    public float minForceToTransform = 0;
    public int ticksToTransform = 0;

    public Sprite itemSprite; // Of toolbar item;

    public bool doorAlternative;
    public bool blocksHuman = true;
    public byte minShaderByte = 100, maxShaderByte = 255;
    public byte byteSubstractionIfDoor;
    public bool flowHorizontal;
    public bool renderSurroundedAirAsThis;

    public float horizontalFlowForceThreshold = 0f;

    public PixelMaterial[] ignoreSupportTo;
    public PixelMaterial[] flowAwayFrom;

    /// <summary>
    /// Rebuilds the pairwise tables through the PixelMap found in the scene.
    /// </summary>
    private static void RecalculateForces() => FindObjectOfType<PixelMap>().CalculateRelativeFriction();
}
