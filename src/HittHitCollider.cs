/*
 * Component that only holds a reference to a Hitt.
 */
using UnityEngine;

public class HittHitCollider : MonoBehaviour
{
    public Hitt hitt;
}
