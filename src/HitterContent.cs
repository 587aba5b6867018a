/*
 * Asset listing users, each with a display name and a handle, and the post texts that
 * HittController draws from when filling each spawned hitt.
 */
using UnityEngine;

[CreateAssetMenu]
public class HitterContent : ScriptableObject
{
    [System.Serializable]
    public class HitterUser
    {
        public string name;
        public string username;
    }

    [System.Serializable]
    public class HittText
    {
        [TextArea(4, 10)]
        public string text;
    }

    public HitterUser[] hitterUsers;
    public HittText[] hittContentTexts;
}
