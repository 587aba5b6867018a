/*
 * Checks the start menu, the tutorial, pausing and mouse sensitivity by feeding input lines to the
 * host and reading its printed output, saved prefs, scene index, cursor and time state. Reopening
 * Start with keepPrefs shows the saved tutorial choice carrying over.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartMenuShowsAndSavesTheChoiceThenFadesIntoGameplayKeepingHitterData()
    {
        Game.Open("Start");
        Game.Play("1");
        Assert.Contains("toggle ShowTutorial: True", Game.Shown);
        // Clicking the toggle turns it off and saves 0 under showTutorial.
        Game.Play("click=ShowTutorial");
        Assert.Equal(0, PlayerPrefs.GetInt("showTutorial"));

        Game.Open("Start", keepPrefs: true);
        Game.Play("1");
        Assert.Contains("toggle ShowTutorial: False", Game.Shown);
        HitterData data = Game.Find<HitterData>();
        // Ten steps after Start, the Start scene (index 0) is still active; twenty more steps
        // reach Gameplay (index 1), with the same HitterData.
        Game.Play("click=Start", "10");
        Assert.Contains("analytics game_start", Game.Shown);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Game.Play("20");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Same(data, Game.Find<HitterData>());

        Game.Open("Start");
        Game.Play("click=Quit");
        Assert.True(Host.quit);
    }

    [Fact]
    public void TutorialStartsWithTheChoiceOnFinishesAtOnceWithItOffAndEscapeSkipsIt()
    {
        Game.Open("Gameplay");
        TutorialController tutorial = Game.Find<TutorialController>();
        Game.Play("1");
        Assert.Contains("analytics tutorial_start", Game.Shown);
        Assert.True(tutorial.tutorialCamera.activeSelf);
        Game.Play("Escape");
        Assert.Contains("analytics tutorial_skip", Game.Shown);
        Assert.False(tutorial.gameObject.activeSelf);
        Assert.False(tutorial.tutorialCamera.activeSelf);

        Game.Open("Start");
        // With the tutorial choice turned off, Gameplay opens without any tutorial.
        Game.Play("1", "click=ShowTutorial", "click=Start", "30");
        Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.Null(Game.Find<TutorialController>());
        Assert.DoesNotContain("tutorial_start", Game.Shown);
    }

    [Fact]
    public void EscapePausesOnlyAfterTheTutorialAndAClickRelocksTheCursor()
    {
        Game.Open("Gameplay");
        GameController game = Game.Find<GameController>();
        // The first Escape skips the tutorial instead of pausing; only the next Escape opens the
        // pause menu, which stops time and unlocks the cursor.
        Game.Play("1", "Escape");
        Assert.False(game.pauseMenu.activeSelf);

        Game.Play("1", "Escape");
        Assert.True(game.pauseMenu.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Equal(0, Time.timeScale);
        Assert.EndsWith("stop GameController: Music\ntrigger PauseMenu: Show\n", Game.Shown);
        // A click while paused leaves the cursor unlocked, and a click during play locks it again.
        Game.Play("Mouse0");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        Game.Play("click=Resume");
        Assert.False(game.pauseMenu.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal(1, Time.timeScale);
        Assert.EndsWith("play GameController: Music\n", Game.Shown);

        Cursor.lockState = CursorLockMode.None;
        Game.Play("Mouse0");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void TheSensitivitySliderScalesHowFarTheMouseTurnsThePlayer()
    {
        Game.Open("Gameplay");
        Transform player = Game.Find<Player>().transform;
        Game.Play("1", "Escape", "mouse=2,0");
        // The same mouse move turns the player 10 degrees at the default setting and 30 degrees
        // with the slider at 10, within three decimal places.
        Assert.Equal(10, Yaw(player), 3);

        Game.Play("Escape", "slider=Sensitivity:10", "Escape", "mouse=2,0");
        Assert.Equal(30, Yaw(player), 3);
    }

    /// <summary>
    /// Gives the heading in degrees about the vertical axis, 0 along +z; for example, forward (1,
    /// 0, 0) gives atan2(1, 0) = 90.
    /// </summary>
    static float Yaw(Transform t)
    {
        return (float)System.Math.Atan2(t.forward.x, t.forward.z) * Mathf.Rad2Deg;
    }
}
