/*
 * Each frame this slides the object's x and y toward the world origin at moveTime units per second
 * and leaves z untouched; canMove turns true once the object is within 0.001 of the origin.
 */
using UnityEngine;

public class CamSmooth : MonoBehaviour
{
    private float z;

    public float moveTime = 1.0f;

    public bool canMove => ((Vector2)transform.position).magnitude < 0.001f;

    void Awake() => z = transform.position.z;

    void Update()
    {
        var movementVector = Vector2.zero - (Vector2)transform.position;
        var movementVectorNormalize = movementVector.normalized * Time.deltaTime * moveTime;
        // The last step is clamped to the remaining distance, so the object lands on the origin
        // instead of overshooting it.
        if (movementVector.magnitude < movementVectorNormalize.magnitude)
            movementVectorNormalize = movementVector;

        transform.position += new Vector3(movementVectorNormalize.x, movementVectorNormalize.y, 0);
    }
}
