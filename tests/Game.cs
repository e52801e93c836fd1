// Plays the game as a player does: the host's scenes, fed one input line a frame.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    public static StringWriter Output;

    /// <summary>Starts the program on the main menu; a new save folder unless keepSaves.</summary>
    public static void Boot(bool keepSaves = false)
    {
        if (!keepSaves)
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "rpg-tests", Guid.NewGuid().ToString()));
        Console.SetOut(Output = new StringWriter());
        Host.Boot();
    }

    public static void Play(params string[] lines)
    {
        foreach (var line in lines) Host.Play(line);
    }

    public static GameObject Find(string name) => Engine.Objects.First(o => o.name == name);

    public static T Find<T>() where T : Component => Engine.Objects.Select(o => o.GetComponent<T>()).First(c => c != null);

    public static string Text(string name) => Find(name).GetComponent<TMP_Text>().text;

    public static string Scene => SceneManager.GetActiveScene().name;

    public static Player Hero => Resources.Load<Player>("Player");

    public static Enemy Foe(string name) => Resources.Load<Enemy>("Enemies/" + name);

    public static Attacks_Objects Skill(string name) => Resources.Load<Attacks_Objects>("Attacks/" + name);

    /// <summary>Confirms each of the intro's 13 lines, which ends in First_Scene.</summary>
    public static void PassIntro()
    {
        for (int i = 0; i < 13; i++) Play("Return", "");
        Play("");
    }

    /// <summary>New game from the menu through the intro to First_Scene, with no random encounters.</summary>
    public static void NewGame()
    {
        Boot();
        Play("click NewGame", "");
        PassIntro();
        Foe("Slime").encounterChance = Foe("Fada").encounterChance = 2f;
    }

    /// <summary>A new game, then a walk after the grace period until the only field enemy is met.</summary>
    public static Combat_Handler Meet(string enemy)
    {
        NewGame();
        var combat = Find<Combat_Handler>();
        combat.enemy = new[] { Foe(enemy) };
        Foe(enemy).encounterChance = 0f;
        Play("x60", "W x3", "");
        return combat;
    }

    /// <summary>Meets the enemy and plays idle frames until the transition into combat is over.</summary>
    public static Combat_Handler Fight(string enemy)
    {
        var combat = Meet(enemy);
        WaitFor(() => !combat.transition.activeSelf);
        return combat;
    }

    /// <summary>Plays idle frames until the condition holds, for at most five seconds of real time.</summary>
    public static void WaitFor(Func<bool> condition)
    {
        for (var end = DateTime.Now.AddSeconds(5); !condition() && DateTime.Now < end; Thread.Sleep(10)) Play("");
    }

    /// <summary>Closes the turn's dialogue boxes, one confirm each, and lets the skill list come back.</summary>
    public static void Confirm() => Play("Return", "", "Return", "", "");
}
