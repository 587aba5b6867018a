/*
 * Start menu that shows the stored tutorial setting. On start it logs an analytics event, fades
 * out and loads the Gameplay scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.Analytics.Experimental;

public class StartMenuController : MonoBehaviour
{
    public Toggle showTutorialToggle;

    private void Start()
    {
        var data = FindObjectOfType<HitterData>();
        showTutorialToggle.isOn = data.ShowTutorial;
        // Keeping HitterData alive across the scene load lets TutorialController read ShowTutorial
        // later.
        DontDestroyOnLoad(data);
    }

    public void OnStart()
    {
        AnalyticsEvent.GameStart();
        StartCoroutine(FadeAndStart());
    }

    IEnumerator FadeAndStart()
    {
        // The scene loads only after whatever FadeOut returns has finished.
        yield return FindObjectOfType<FadeController>().FadeOut();
        SceneManager.LoadScene("Gameplay");
    }

    public void OnQuit()
    {
        Application.Quit();
    }
}
