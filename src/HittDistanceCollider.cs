/*
 * Holds a Hitt reference; its collision handler does nothing.
 */
using UnityEngine;

public class HittDistanceCollider : MonoBehaviour
{
    public Hitt hitt;
    
    void OnCollisionEnter(Collision collision)
    {
    }
}
