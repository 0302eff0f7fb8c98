using UnityEngine;

public class CamSmooth : MonoBehaviour
{
    private float z;

    public float moveTime = 1.0f;

    public bool canMove => ((Vector2)this.transform.position).magnitude < 0.001f;

    void Awake() => z = transform.position.z;

    void Update()
    {
        var movementVector = (Vector2.zero - (Vector2)transform.position);
        var movementVectorNormalize = (movementVector.normalized * Time.deltaTime * moveTime);
        if (movementVector.magnitude < movementVectorNormalize.magnitude)
            movementVectorNormalize = movementVector;

        var target = transform.position + new Vector3(movementVectorNormalize.x, movementVectorNormalize.y, 0);
        transform.position = target;
    }
}
