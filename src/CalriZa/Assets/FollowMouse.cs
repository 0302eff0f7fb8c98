/*
 * Puts this object at the mouse's world position, but never farther than maxDistance from the from
 * transform.
 */
using UnityEngine;

public class FollowMouse : MonoBehaviour
{
    [SerializeField]
    private Transform from;

    [SerializeField]
    private float maxDistance;

    private void Start()
    {
        
    }

    private void Update()
    {
        var mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        var source = from.position;

        var delta = (Vector2)mousePosition - (Vector2)source;

        // Example: maxDistance 2 with the mouse 5 units away puts the object 2 units along the
        // same direction.
        if (delta.magnitude > maxDistance)
            delta = delta.normalized * maxDistance;

        transform.position = (Vector2)source + delta;
    }
}
