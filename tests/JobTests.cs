// One test a job, played from the host's start as a player would.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>
/// Drives the game through Game's helpers, one test for each thing a player does: starting a new
/// game and the intro, walking on the field, meeting and fighting enemies, winning, losing,
/// choosing a boss route, pausing, saving, loading, quitting and changing scenes. Every test starts
/// with Boot, directly or through NewGame, Meet or Fight, so each gets a fresh save folder; only
/// Boot(keepSaves: true) reuses the previous one. Asserts read scene names, on-screen texts,
/// whether objects are active, and the Resources assets that hold the hero's and enemies' stats.
/// </summary>
public class JobTests
{
    [Fact]
    public void NewGameGoesToTheIntroAndStartsWithFreshStats()
    {
        Boot();
        // Level 9 and 1 HP are set before the new game so that the tuple below proves New Game
        // overwrites them with the starting stats.
        Hero.playerLvl = 9;
        Hero.currentHP = 1;
        Play("click NewGame", "");
        Assert.Equal("Intro", Scene);
        // Idle lines before the intro is passed show that the intro waits for confirms and does
        // not advance on its own.
        Play("x3");
        PassIntro();
        Assert.Equal("First_Scene", Scene);
        Assert.Equal((1, 0, 100, 385, 285, 5), (Hero.playerLvl, Hero.playerCurrentExp, Hero.playerMaxExp, Hero.currentHP, Hero.currentMP, Hero.speed));
        Assert.Equal(new Vector3(0f, 0.55f, 1f), Find("Player").transform.position);
    }

    [Fact]
    public void IntroStepsThroughItsSlides()
    {
        Boot();
        Play("click NewGame", "", "Return", "", "Return", "");
        // Two confirms after entering the intro put it on its third line and second slide.
        Assert.Equal("Intro 3/13 (texto provisório).", Text("IntroText"));
        Assert.Equal("slide2", Find<Image>().sprite.name);
    }

    [Fact]
    public void FieldMovementWalksRunsTurnsAndTheCameraFollows()
    {
        NewGame();
        var hero = Find("Player").transform;
        Play("W x10");
        // From the start at z 1, walking for the ten-frame line reaches z 6, which is 0.5 a frame.
        Assert.Equal(6f, hero.position.z, 3);
        Play("LeftShift W x10");
        // The same line with LeftShift held moves 10 more, from 6 to 16, which is twice the
        // walking distance.
        Assert.Equal(16f, hero.position.z, 3);
        Play("D x10");
        Assert.Equal(90f, hero.eulerAngles.y, 3);
        Play("S", "");
        // S after facing along D turns the hero to 270 degrees, the opposite of the 90 that D
        // gave.
        Assert.Equal(270f, hero.eulerAngles.y, 3);
        Play("mouse 1 0");
        // One unit of horizontal mouse movement turns the camera by 10 degrees.
        Assert.Equal(10f, Find("MainCamera").transform.eulerAngles.y, 3);
        Play("x40");
        // After idle frames the camera has settled at the offset (0, 2, -4) taken in the hero's
        // own axes, so it follows his turns as well as his position.
        Assert.Equal(hero.position + hero.TransformDirection(new Vector3(0f, 2f, -4f)), Find("MainCamera").transform.position);
    }

    [Fact]
    public void WalkingMeetsARandomEnemy()
    {
        var combat = Meet("Slime");
        // Right after the meeting only the transition is showing; the combat UI appears once it
        // ends.
        Assert.True(Find("Transition").activeSelf);
        Assert.False(Find("CombatUI").activeSelf);
        WaitFor(() => !Find("Transition").activeSelf);
        Assert.True(combat.isFighting);
        Assert.True(Find("CombatUI").activeSelf);
        Assert.False(Find("MainCamera").activeSelf);
        Assert.Equal("Slime", Text("enemyName"));
        // Exactly one object with an enemy status is spawned under EnemySpot.
        Assert.Single(Engine.Objects, o => o.transform.parent == Find("EnemySpot").transform && o.GetComponent<Enemies_Status>() != null);
    }

    [Fact]
    public void SkillButtonsShowThePlayersAttacks()
    {
        Fight("Slime");
        var buttons = Engine.Objects.Select(o => o.GetComponent<Button_Behaviour>()).Where(b => b != null).ToArray();
        Assert.Equal(new[] { "Golpe", "Bola de Fogo", "Cura" }, buttons.Select(b => b.btnSkillName.text));
        Assert.Equal(new[] { "10", "12", "20" }, buttons.Select(b => b.btnSkillPwr.text));
        Assert.Equal(new[] { "0", "15", "20" }, buttons.Select(b => b.btnSkillCost.text));
        // This checks the computed vertical place of the second of the three buttons.
        Assert.Equal(22f + 85f / 3f, ((RectTransform)buttons[1].transform).anchoredPosition.y, 3);
    }

    [Fact]
    public void ACombatTurnTradesBlows()
    {
        Fight("Slime");
        Play("click Golpe", "");
        Assert.Equal("Heroi usou Golpe e causou 18 de dano à Slime", Text("PlayerDialogueText"));
        Assert.Equal("Slime usou Investida e causou 15 de dano à Heroi", Text("EnemyDialogueText"));
        // The Slime starts at 40 HP, and 40 minus 18 leaves 22; the hero's 385 minus 15 leaves
        // 370.
        Assert.Equal(("22", "370"), (Text("currentEnemyHP"), Text("currentPlayerHP")));
        Assert.False(Find("SkillList").activeSelf);
        Confirm();
        Assert.True(Find("SkillList").activeSelf);
        // With defence 30 the hero's blow deals 0, not a negative amount, so the Slime's HP stays
        // 22.
        Foe("Slime").def = 30;
        Play("click Golpe", "");
        Assert.Equal("Heroi usou Golpe e causou 0 de dano à Slime", Text("PlayerDialogueText"));
        Assert.Equal(("22", "370"), (Text("currentEnemyHP"), Text("currentPlayerHP")));
    }

    [Fact]
    public void VictoryGivesExpLevelsUpAndReturnsToTheMap()
    {
        var combat = Fight("Fada");
        Foe("Fada").currentHP = 1;
        // With 1 HP and speed 1 the Fada is slower than the hero and dies to his first blow.
        Foe("Fada").speed = 1;
        Play("click Golpe", "", "Return", "", "");
        Assert.Equal("Heroi recebeu 128 de experiência após vencer a luta!", Text("PlayerDialogueText"));
        // The 128 exp passes the first threshold of 100, but current exp ends at 0 with no carry
        // of the extra 28. Level 2 raises the threshold to 400, str from 7 to 10 and max HP from
        // 385 to 435, and HP is refilled to the new maximum.
        Assert.Equal((2, 0, 400, 10, 435, 435), (Hero.playerLvl, Hero.playerCurrentExp, Hero.playerMaxExp, Hero.str, Hero.maxHP, Hero.currentHP));
        Play("Return", "");
        Assert.False(combat.isFighting);
        Assert.False(Find("CombatUI").activeSelf);
        Assert.Equal(0.55f, Find("Player").transform.position.y, 3);
    }

    [Fact]
    public void DefeatGoesToGameOverAndBackToTheMenu()
    {
        Fight("Fada");
        // With 1 HP the Fada's counterattack kills the hero.
        Hero.currentHP = 1;
        Play("click Golpe", "");
        Confirm();
        Assert.Equal("Game_Over", Scene);
        Play("Return", "");
        // A confirm right away is ignored; Return works only after the idle frames below.
        Assert.Equal("Game_Over", Scene);
        Play("x50", "Return", "");
        Assert.Equal("Main_Menu", Scene);
    }

    [Theory]
    [InlineData("LawRoute", "Abaddon")]
    [InlineData("ChaosRoute", "Uriel")]
    [InlineData("NeutralRoute", "Uriel")]
    public void TheBossTriggerOpensTheRouteChoice(string route, string boss)
    {
        NewGame();
        var combat = Find<Combat_Handler>();
        // Walking 58 frames north reaches the boss trigger, which opens the dialogue and switches
        // to the boss camera.
        Play("W x58");
        Assert.True(Find("DialogueCanvas").activeSelf);
        Assert.True(Find("BossCamera").activeSelf);
        Play("Return", "", "Return", "", "Return", "");
        Assert.True(Find("RouteButtons").activeSelf);
        Play("click " + route, "", "Return", "", "Return", "");
        Assert.True(combat.isBossBattle);
        // The Law route fights Abaddon; the Chaos and Neutral routes both fight Uriel.
        Assert.Equal(boss, Text("enemyName"));
    }

    [Fact]
    public void TheNeutralRouteChainsBothBossesToTheEnding()
    {
        NewGame();
        Play("W x58", "Return", "", "Return", "", "Return", "", "click NeutralRoute", "", "Return", "", "Return", "", "");
        Foe("Uriel").currentHP = 1;
        // Uriel is left with 1 HP and no mana, so one blow ends the first fight.
        Foe("Uriel").currentMP = 0;
        Play("click Golpe", "");
        Confirm();
        Assert.Equal("Abaddon", Text("enemyName"));
        Foe("Abaddon").currentHP = 1;
        Play("click Golpe", "");
        Confirm();
        Assert.Equal("Ending", Scene);
        Play("");
        // The credits animation is only reported through the console output that Boot captured.
        Assert.Contains("[anim] Credits: Credits", Output.ToString());
    }

    [Fact]
    public void PauseStopsTheGameAndShowsTheStats()
    {
        NewGame();
        var hero = Find("Player").transform;
        Play("Escape", "");
        Assert.True(Find("PauseMenu").activeSelf);
        var menu = Find<Menu_Controller>();
        // Heroi, 385 and 7 are the starting name, max HP and str.
        Assert.Equal(("Heroi", "385", "7"), (menu.playerName.text, menu.maxPlayerHP.text, menu.playerStr.text));
        Assert.False(Find("StageMusic").GetComponent<AudioSource>().enabled);
        Play("W x10");
        // While paused the walking frames do not move the hero from z 1.
        Assert.Equal(1f, hero.position.z);
        Play("Escape", "", "W x10");
        Assert.False(Find("PauseMenu").activeSelf);
        // After unpausing, the same walk covers the same 5 units as an unpaused one.
        Assert.Equal(6f, hero.position.z, 3);
    }

    [Fact]
    public void SaveWritesTheGameAndContinues()
    {
        NewGame();
        Play("W x4", "Escape", "", "click SaveGame", "");
        var data = JsonUtility.FromJson<PlayerData>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "savefile.json")));
        Assert.Equal(("First_Scene", 385, 3f), (data.sceneName, data.maxHP, data.position.z));
        // The save lists skills by the names that Skill loads them under, so it holds Fogo where
        // the button reads Bola de Fogo.
        Assert.Equal(new[] { "Golpe", "Fogo", "Cura" }, data.attackNames);
        Assert.False(Find("PauseMenu").activeSelf);
        // Saving also closes the pause menu and restores the time scale to 1.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LoadFromTheMenuRestoresTheSavedGame()
    {
        NewGame();
        Hero.playerLvl = 3;
        Play("W x4", "Escape", "", "click SaveGame", "");
        // Keeping the saves leaves PERSISTENT_DATA_PATH unchanged, so the new boot reads the file
        // that the first game wrote.
        Boot(keepSaves: true);
        Play("click LoadGame", "", "");
        Assert.Equal("First_Scene", Scene);
        Assert.Equal(3, Hero.playerLvl);
        Assert.Equal(3f, Find("Player").transform.position.z, 3);
    }

    [Fact]
    public void LoadFromThePauseMenuGoesBackToTheSave()
    {
        NewGame();
        // After walking on from the save point, loading from pause puts the hero back at z 3.
        Play("W x4", "Escape", "", "click SaveGame", "", "W x10", "Escape", "", "click LoadGame", "", "");
        Assert.Equal(3f, Find("Player").transform.position.z, 3);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Find("PauseMenu").activeSelf);
    }

    [Fact]
    public void QuitEndsTheGame()
    {
        NewGame();
        Play("Escape", "", "click QuitGame");
        Assert.True(Application.quitting);
        // Quitting must not leave a LastSceneIndex entry in the stored preferences.
        Assert.DoesNotContain("LastSceneIndex", File.ReadAllText(Path.Combine(Application.persistentDataPath, "prefs.json")));
    }

    [Fact]
    public void NextSceneLoadsTheFollowingScene()
    {
        Boot();
        Play("click NextScene", "");
        Assert.Equal("Intro", Scene);
    }

    [Fact]
    public void TheAAndSKeysPlayTheTransitions()
    {
        NewGame();
        Play("A", "", "S", "");
        Assert.Contains("[anim] TransitionPanel: In", Output.ToString());
        // A plays the transition in and S plays it out; both are only visible in the captured
        // output.
        Assert.Contains("[anim] TransitionPanel: Out", Output.ToString());
    }
}
