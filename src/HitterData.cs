/*
 * Keeps the show-tutorial flag. Start loads it from PlayerPrefs as 1 or 0, defaults it to true
 * when the key is absent, and every set writes it back.
 */
using UnityEngine;

public class HitterData : MonoBehaviour
{
    private bool _showTutorial = true;
    public bool ShowTutorial
    {
        get { return _showTutorial; }
        set
        {
            _showTutorial = value;
            // save value
            PlayerPrefs.SetInt("showTutorial", value ? 1 : 0);
        }
    }

    void Start()
    {
        if (PlayerPrefs.HasKey("showTutorial"))
        {
            _showTutorial = PlayerPrefs.GetInt("showTutorial") == 1;
        } else {
            ShowTutorial = true;
        }
    }
}
