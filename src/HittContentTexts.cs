/*
 * Asset holding one multi-line text, creatable from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class HittContentTexts : ScriptableObject
{
    [TextArea]
    public string text;
}
