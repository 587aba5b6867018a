/*
 * At scene start, either invokes onTutorialStart or goes straight to onTutorialFinished, based on
 * the HitterData setting. Escape ends the tutorial.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Analytics.Experimental;

public class TutorialController : MonoBehaviour
{
    public GameObject tutorialCamera;

    public Hitt tutorialHitt;

    public GameObject player;

    public UnityEvent onTutorialStart;

    public UnityEvent onTutorialFinished;

    void Start()
    {
        var data = FindObjectOfType<HitterData>();
        // If no HitterData object exists, the tutorial is shown by default.
        bool showTutorial = true;

        if (data)
        {
            showTutorial = data.ShowTutorial;
        }

        if (showTutorial)
        {
            AnalyticsEvent.TutorialStart();
            onTutorialStart.Invoke();
        }
        else
        {
            FinishTutorial();
        }
    }

    void FinishTutorial()
    {
        onTutorialFinished.Invoke();
    }

    private void Update()
    {
        // Escape is not limited to the tutorial phase; every press invokes onTutorialFinished
        // again and logs another skip event.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            FinishTutorial();
            AnalyticsEvent.TutorialSkip();
        }
    }
}
