using System.Collections.Generic;
using UnityEngine;

public class HittPool : MonoBehaviour
{
    public Hitt hittPrefab;

    private List<Hitt> hitts = new List<Hitt>();

    // Reuses an inactive Hitt, else clones the prefab and keeps the clone for later waves; the
    // caller positions, fills, activates and inits it.
    public Hitt GetHitt()
    {
        foreach (Hitt hitt in hitts)
        {
            if (!hitt.gameObject.activeSelf) return hitt;
        }
        Hitt newHitt = Instantiate(hittPrefab);
        hitts.Add(newHitt);
        return newHitt;
    }
}
