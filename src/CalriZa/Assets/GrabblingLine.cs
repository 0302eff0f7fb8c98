/*
 * Runs in edit mode as well as play mode. It places the object at a fraction position along the
 * line from start to end, where 0 is start, 1 is end and 0.5 is the midpoint. When rotate is set,
 * it also turns the object about z. Nothing happens while either end is null.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GrabblingLine : MonoBehaviour
{
    public Transform start;
    public Transform end;
    public float position;
    public bool move = true;
    public bool rotate;
    public bool inverseRotate;

    private void Update()
    {
        if (start != null && end != null)
        {
            var delta = (end.position - start.position) * position;
            if (move)
            {
                transform.position = start.position + delta;
            }
            if (rotate)
            {
                if (inverseRotate)
                {
                    // An angle of Atan2(-dx, dy) turns the local up axis to point along delta,
                    // from start toward end; the other branch adds 180 degrees so up points back
                    // toward start. If position is 0, delta is zero and the angle is 0.
                    transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(-delta.x, delta.y) * Mathf.Rad2Deg, Vector3.forward);
                }
                else
                {
                    transform.rotation = Quaternion.AngleAxis(180 + Mathf.Atan2(-delta.x, delta.y) * Mathf.Rad2Deg, Vector3.forward);
                }
            }
        }
    }
}
