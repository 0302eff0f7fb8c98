/*
 * Turns input into velocity changes on the attached CustomRigidbody. Walking adds speed up to a
 * cap, and a jump is allowed only when the body is grounded. Extra gravity makes falls and
 * released jumps heavier. Two helpers convert between the player's position and grid blocks
 * through PixelMapVisual. They run Start themselves when needed, since PixelMap may place the
 * player before this component starts.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    private CustomRigidbody rigidbody;

    [SerializeField]
    private float fallMultiplierFloat = 2.5f;
    [SerializeField]
    private float lowJumpMultiplierFloat = 2f;

    [SerializeField]
    private float jumpVelocity = 5f;

    [SerializeField]
    private float walkVelocity = 1f;
    [SerializeField]
    private float maxWalkSpeed = 1f;

    private bool continueJump;

    private bool grounded;

    private PixelMapVisual pixelMapVisual;

    void Start()
    {
        rigidbody = GetComponent<CustomRigidbody>();
        pixelMapVisual = FindObjectOfType<PixelMapVisual>();
    }

    void Update()
    {
        BetterJump();
    }

    public void SetToPosition(Vector2Int block)
    {
        if (pixelMapVisual == null)
            Start();
        transform.position = pixelMapVisual.BlockToWorldPosition(block);
    }

    public Vector2Int GetBlockFromPosition()
    {
        if (pixelMapVisual == null)
            Start();

        return pixelMapVisual.WorldPositionToBlock(transform.position);
    }

    private void BetterJump()
    {
        // Flags input so the body skips ground friction this frame.
        if (Input.GetButton("Left"))
        {
            rigidbody.horizontalInput = true;
            // walkVelocity is added per frame, not scaled by time, and capped. With both values at
            // 1, a speed of -0.5 becomes -1.5 and is clamped to -1. A speed already past the cap
            // is left unchanged.
            if (rigidbody.velocity.x > -maxWalkSpeed)
            {
                rigidbody.velocity += Vector2.left * walkVelocity;
                if (rigidbody.velocity.x < -maxWalkSpeed)
                    rigidbody.velocity = new Vector2(-maxWalkSpeed, rigidbody.velocity.y);
            }
        }
        // With both directions held, the two steps cancel: from 0, left gives -1 and right then
        // returns it to 0.
        if (Input.GetButton("Right"))
        {
            rigidbody.horizontalInput = true;
            if (rigidbody.velocity.x < maxWalkSpeed)
            {
                rigidbody.velocity += Vector2.right * walkVelocity;
                if (rigidbody.velocity.x > maxWalkSpeed)
                    rigidbody.velocity = new Vector2(maxWalkSpeed, rigidbody.velocity.y);
            }
        }

        if (Input.GetButtonDown("Jump") && rigidbody.Grounded)
        {
            continueJump = true;
            // Replaces the whole velocity, so horizontal speed drops to zero on take-off.
            rigidbody.velocity = Vector2.up * jumpVelocity;
        }

        if (!Input.GetButton("Jump"))
        {
            continueJump = false;
        }

        // These add to the gravity CustomRigidbody already applies. Falling feels
        // fallMultiplierFloat times gravity, 2.5 by default. Rising without the jump button held
        // feels lowJumpMultiplierFloat times gravity, 2 by default.
        if (rigidbody.velocity.y < 0)
            rigidbody.velocity += Vector2.up * Physics.gravity.y * (fallMultiplierFloat - 1) * Time.deltaTime;
        if (rigidbody.velocity.y > 0 && !continueJump)
            rigidbody.velocity += Vector2.up * Physics.gravity.y * (lowJumpMultiplierFloat - 1) * Time.deltaTime;
    }

    /// <summary>
    /// Snaps the player onto the world position of the block it currently occupies.
    /// </summary>
    public void FloorPosition()
    {
        SetToPosition(GetBlockFromPosition());
    }
}
