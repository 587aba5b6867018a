/*
 * Plays the Gameplay scene through the Game helper and checks combat against the host's printed
 * output and the game's public state: punch cooldown, waves drawn from the pool, the safe space,
 * rehitts, combos, game over with its records, and restart and quit. OpenGameplay ends with Escape
 * after one step, which skips the tutorial as the menu tests show, so play starts at once.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CombatTests
{
    GameController game;
    Hitt hint;

    void OpenGameplay()
    {
        Game.Open("Gameplay");
        game = Game.Find<GameController>();
        hint = Game.Find<HittController>().hintHitts[0].GetComponent<Hitt>();
        Game.Play("1", "Escape", "30");
    }

    [Fact]
    public void PunchesAlternateArmsWithACooldownKillTheHittInFrontOnTheThirdAndAMissSwooshes()
    {
        OpenGameplay();
        // The second Fire1, one step after the first, falls inside the punch cooldown, so only one
        // arm trigger is printed.
        Game.Play("Fire1", "1", "Fire1");
        Assert.Single(Regex.Matches(Game.Shown, "trigger Arms"));
        Assert.Equal("Egg Cracked", hint.eggAvatar.sprite.name);
        Game.Play("30", "Fire1");
        Assert.Equal("Egg Broken", hint.eggAvatar.sprite.name);
        Game.Play("30", "Fire1", "30");
        // Arms alternate starting with the right, and each of the three punches plays a Punch
        // sound.
        Assert.Equal(new[] { "Punch Right", "Punch Left", "Punch Right" }, Regex.Matches(Game.Shown, "trigger Arms: (.*)").Select(m => m.Groups[1].Value));
        Assert.Equal(3, Regex.Matches(Game.Shown, "play Player: Punch").Count);
        Assert.Contains("play HintHitt: Explode", Game.Shown);
        Assert.Equal(1, game.KillCount);
        Assert.True(game.Score > 0);

        Game.Play("Fire1");
        Assert.EndsWith("play Player: Swoosh\n", Game.Shown);
    }

    [Fact]
    public void KillingTheHintStartsWavesThatFillHittsFromThePoolAndGrow()
    {
        OpenGameplay();
        Game.Kill(hint);
        // Killing the hint starts the waves, and each later wave has two more hitts than the one
        // before: 3, then 5, then 7.
        Game.Play("300");
        Hitt[] first = Wave();
        Assert.Equal(3, first.Length);
        HitterContent content = Game.Find<HittController>().content;
        Assert.Equal(content.hittContentTexts[1].text, first[0].content.text);
        foreach (Hitt hitt in first)
        {
            HitterContent.HitterUser user = content.hitterUsers.Single(u => u.name == hitt.fullname.text);
            Assert.Equal("@" + user.username, hitt.username.text);
            Game.Kill(hitt);
        }

        Game.Play("400");
        Hitt[] second = Wave();
        Assert.Equal(5, second.Length);
        // No hitt from the first wave appears in the second, but the third and larger wave
        // contains all three of them, so killed hitts come back in a later wave.
        Assert.Empty(second.Intersect(first));
        foreach (Hitt hitt in second) Game.Kill(hitt);

        Game.Play("400");
        Hitt[] third = Wave();
        Assert.Equal(7, third.Length);
        Assert.Subset(third.ToHashSet(), first.ToHashSet());
    }

    [Fact]
    public void AKilledHintStaysDownAndCountedWhileItsSlowWaveIsClearedAsItSpawns()
    {
        OpenGameplay();
        Game.Find<HittController>().spawnTime = 10;
        Game.Kill(hint);
        for (int i = 0; i < 500; i++)
        {
            Game.Play("1");
            // Each step kills every hitt that is alive and whose spawn time has passed, so the
            // wave is cleared as it appears; spawnTime 10 keeps the wave slow.
            foreach (Hitt hitt in Wave()) if (hitt.Health > 0 && hitt.SpawnTime < Time.time) Game.Kill(hitt);
        }
        Assert.False(hint.gameObject.activeSelf);
        Assert.DoesNotContain("NotificationCount: -1", Game.Shown);
    }

    static Hitt[] Wave()
    {
        // A wave's members are the active hitts named exactly Hitt, which leaves out the HintHitt;
        // this depends on clones keeping their source's name.
        return UnityEngine.Object.FindObjectsOfType<Hitt>().Where(h => h.name == "Hitt").ToArray();
    }

    [Fact]
    public void AHittLeftAloneClosesInAndDrainsTheSafeSpace()
    {
        OpenGameplay();
        SafeSpaceController safeSpace = Game.Find<SafeSpaceController>();
        Vector3 target = Game.Find<Player>().transform.position + hint.targetOffsetY;
        float distance = (hint.transform.position - target).magnitude;
        Game.Play("50");
        Assert.True((hint.transform.position - target).magnitude < distance);
        Assert.True(safeSpace.Radius < safeSpace.maxRadius);
    }

    [Fact]
    public void AKillWidensTheSafeSpaceUpToItsMaximumAndItKnowsWhetherThePlayerIsInside()
    {
        OpenGameplay();
        SafeSpaceController safeSpace = Game.Find<SafeSpaceController>();
        Game.Play("50");
        float drained = safeSpace.Radius;
        Game.Kill(hint);
        Game.Play("20");
        // One kill widens the drained radius by exactly 0.075, checked with float equality.
        Assert.Equal(drained + 0.075f, safeSpace.Radius);

        Hitt far = Game.Spawn(new Vector3(30, 1.5f, 0));
        // With the radius reset, one more kill leaves it at maxRadius and not above it.
        safeSpace.Reset();
        Game.Kill(far);
        Game.Play("20");
        Assert.Equal(safeSpace.maxRadius, safeSpace.Radius);

        Assert.True(safeSpace.IsPlayerInSafeSpace);
        Game.Find<Player>().transform.position = new Vector3(30, 0, 0);
        Game.Play("1");
        Assert.False(safeSpace.IsPlayerInSafeSpace);
    }

    [Fact]
    public void AHittPunchedIntoAnotherIsAReHittThatDamagesBoth()
    {
        OpenGameplay();
        // Placed 1.3 units beyond the hint along z, the second hitt is the one the punched hint
        // strikes.
        Hitt other = Game.Spawn(hint.transform.position + new Vector3(0, 0, 1.3f));
        Game.Play("Fire1", "20");
        Assert.Equal(1, game.RehittCount);
        Assert.Equal(game.scorePerRehitt, game.Score);
        // Both take damage, and the punched hint loses more than the one it hit.
        Assert.Equal(32, hint.Health);
        Assert.Equal(66, other.Health);
    }

    [Fact]
    public void KillsWithinTheComboWindowEarnTheBonusAndFollowersClimbToTheScore()
    {
        OpenGameplay();
        Hitt a = Game.Spawn(new Vector3(3, 1.5f, 0));
        Hitt b = Game.Spawn(new Vector3(-3, 1.5f, 0));
        Assert.True(game.notificationContainer.activeSelf);
        Game.Kill(a);
        Game.Kill(b);
        Game.Kill(hint);
        Game.Play("20");
        Assert.Contains("text ComboLabel: 3x Hitt Combo", Game.Shown);
        Assert.Contains("play Combo: Combo", Game.Shown);
        Assert.False(game.notificationContainer.activeSelf);
        int killScore = game.Score;

        // After 60 more steps the combo is back to 0 and the score has become three times its
        // value right after the kills.
        Game.Play("60");
        Assert.Equal(0, game.Combo);
        Assert.Equal(3 * killScore, game.Score);
        Game.Play("300");
        Assert.Equal(game.Score.ToString(), game.scoreLabel.text);
    }

    [Fact]
    public void TheSafeSpaceBelowItsMinimumEndsTheGameKeepingEachRecordOnItsOwn()
    {
        OpenGameplay();
        // A stored rehitt record of 5 must survive the game's end, while the kill record is saved
        // separately as 1.
        PlayerPrefs.SetInt("highscoreRehitts", 5);
        Game.Kill(hint);
        // With only the hint killed, the safe space drains below its minimum and the game ends.
        Game.Play("1500");
        Assert.Contains("analytics level_complete", Game.Shown);
        Assert.Equal("1", game.finalKillsLabel.text);
        Assert.Equal("1", game.highScoreKillsLabel.text);
        Assert.Equal("5", game.highScoreRehittLabel.text);
        Assert.Equal(1, PlayerPrefs.GetInt("highscoreHitts"));
        Assert.Equal(5, PlayerPrefs.GetInt("highscoreRehitts"));
        Assert.True(game.gameOver.activeSelf);
        Assert.True(game.gameOverCamera.gameObject.activeSelf);
        Assert.Null(Game.Find<Player>());

        int shown = Game.Shown.Length;
        game.KillCount = 9;
        Game.Play("500");
        Assert.Equal(1, game.KillCount);
        Assert.DoesNotContain("text Name", Game.Shown.Substring(shown));
    }

    [Fact]
    public void RestartReloadsGameplayAndQuitDropsHitterDataForTheStartMenu()
    {
        Game.Open("Start");
        Game.Play("1", "click=Start", "30");
        HitterData data = Game.Find<HitterData>();
        GameController first = Game.Find<GameController>();
        // The first Escape skips the tutorial, and the second opens the pause menu, where Restart
        // is clicked.
        Game.Play("Escape", "1", "Escape", "click=Restart", "30");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.NotSame(first, Game.Find<GameController>());
        Assert.Same(data, Game.Find<HitterData>());
        Assert.Equal(1, Time.timeScale);

        Game.Play("Escape", "1", "Escape", "click=Quit", "30");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        // The overloaded == treats a destroyed object as null, so this confirms that Quit
        // destroyed the kept HitterData, while the Start scene creates a new one.
        Assert.True(data == null);
        Assert.NotNull(Game.Find<HitterData>());
    }
}
