/*
 * Attaches no behaviour: Start and Update both have empty bodies.
 */
using UnityEngine;

public class MapPosition : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
