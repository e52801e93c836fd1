// The combat, experience and save rules that the jobs rest on, through the game's own classes.
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>
/// Calls the combat handler's methods directly during a fight to pin down its rules: healing capped
/// at max HP, the mana check for both sides, when the enemy heals and which attacks it picks,
/// damage text, turn order by speed and the exp formula. The last two tests check that pause is
/// refused in combat and that loading with no save file stays on the menu. Each test starts a new
/// game through Fight or Boot, so stats set by one test do not reach the next.
/// </summary>
public class RuleTests
{
    [Fact]
    public void HealRestoresUpToMaxHPAndCostsMana()
    {
        var combat = Fight("Slime");
        Hero.currentHP = 380;
        // Cura costs 20, so MP drops from 285 to 265, while HP stops at 385 although the text
        // reports 22.
        combat.ExecutePlayerAttack(Skill("Cura"));
        Assert.Equal((385, 265), (Hero.currentHP, Hero.currentMP));
        Assert.Equal("Heroi usou Cura e recuperou 22 de vida", Text("PlayerDialogueText"));
    }

    [Fact]
    public void WithoutEnoughManaNoAttackIsMade()
    {
        var combat = Fight("Slime");
        // 10 MP is below Fogo's cost of 15, so the Slime keeps its 40 HP and no mana is spent.
        Hero.currentMP = 10;
        combat.ExecutePlayerAttack(Skill("Fogo"));
        Assert.Equal((40, 10), (Foe("Slime").currentHP, Hero.currentMP));
        Assert.Equal("Mana insuficiente", Text("PlayerDialogueText"));
        Foe("Slime").attackList = new[] { Skill("Chama") };
        combat.EnemyAttackAI();
        Assert.Equal(385, Hero.currentHP);
        // The enemy's failed cast writes its own message, ending in a period, into the player's
        // dialogue text, and no damage is done.
        Assert.Equal("Mana insuficiente.", Text("PlayerDialogueText"));
    }

    [Fact]
    public void TheEnemyHealsOnlyWhenLowOnHPAndAbleToPay()
    {
        var combat = Fight("Fada");
        Foe("Fada").currentHP = 24;
        combat.EnemyAttackAI();
        // At 24 HP the Fada heals up to 47 and its MP drops to 20; at 25 it attacks instead.
        Assert.Equal((47, 20), (Foe("Fada").currentHP, Foe("Fada").currentMP));
        Foe("Fada").currentHP = 25;
        combat.EnemyAttackAI();
        Assert.Equal(25, Foe("Fada").currentHP);
        Assert.True(Hero.currentHP < 385);
    }

    [Fact]
    public void AnEnemyWithAHealNeverAttacksWithIt()
    {
        var combat = Fight("Slime");
        Foe("Slime").attackList = new[] { Skill("Cura"), Skill("Investida") };
        combat.EnemyAttackAI();
        // Even with Cura first in its list, the Slime attacks with Investida.
        Assert.Equal("Slime usou Investida e causou 9 de dano à Heroi", Text("EnemyDialogueText"));
    }

    [Fact]
    public void AnEnemyWithoutAHealUsesEveryAttack()
    {
        var combat = Fight("Slime");
        Foe("Slime").attackList = new[] { Skill("Investida"), Skill("Golpe") };
        // Each of the 40 turns records the third word of the text, which is the name of the skill
        // used.
        var used = Enumerable.Range(0, 40).Select(_ => { combat.EnemyAttackAI(); return Text("EnemyDialogueText").Split(' ')[2]; }).ToHashSet();
        Assert.Equal(new[] { "Golpe", "Investida" }, used.OrderBy(n => n));
    }

    [Fact]
    public void TheEnemyDamageTextShowsTheHPLost()
    {
        var combat = Fight("Fada");
        Foe("Fada").attackList = Foe("Fada").attackList.Take(1).Append(Skill("Cura")).ToArray();
        combat.EnemyAttackAI();
        Assert.Equal("Fada usou Faísca e causou 15 de dano à Heroi", Text("EnemyDialogueText"));
        Assert.Equal(370, Hero.currentHP);
        // Fight starts a new game, so the hero is back at 385 before the Slime's 15 damage.
        Fight("Slime").EnemyAttackAI();
        Assert.Equal("Slime usou Investida e causou 15 de dano à Heroi", Text("EnemyDialogueText"));
        Assert.Equal(370, Hero.currentHP);
    }

    [Fact]
    public void TheFasterSideStrikesFirstAndTheHeroWinsTies()
    {
        var combat = Fight("Fada");
        Hero.currentHP = 1;
        combat.StartAttack(Skill("Golpe"));
        // The Fada is faster, so its blow kills the hero at 1 HP first and the hero's Golpe never
        // lands; the Fada stays at 60.
        Assert.Equal(60, Foe("Fada").currentHP);
        combat = Fight("Slime");
        // Speed 5 equals the hero's, and in this tie the hero strikes first and kills the 1-HP
        // Slime before it can reply.
        Foe("Slime").speed = 5;
        Foe("Slime").currentHP = 1;
        combat.StartAttack(Skill("Golpe"));
        Assert.Equal(385, Hero.currentHP);
    }

    [Fact]
    public void ExpGrowsWithTheEnemyLevelAndShrinksFarBelowTheHero()
    {
        var combat = Fight("Slime");
        // Levels 2 and 2 give 40, (6, 2) gives 8 and (1, 6) gives 288.
        Assert.Equal((40, 8, 288), (combat.HandleExpGain(2, 2), combat.HandleExpGain(6, 2), combat.HandleExpGain(1, 6)));
    }

    [Fact]
    public void PauseIsRefusedDuringCombat()
    {
        Fight("Slime");
        Play("Escape", "");
        Assert.False(Find("PauseMenu").activeSelf);
    }

    [Fact]
    public void LoadWithoutASaveFileStaysOnTheMenu()
    {
        Boot();
        // HP is set to 1 so the end of the test shows that starting through NextScene and the
        // intro refills it to 385.
        Hero.currentHP = 1;
        Play("click LoadGame", "", "");
        Assert.Equal("Main_Menu", Scene);
        Play("click NextScene", "");
        PassIntro();
        Assert.Equal(385, Hero.currentHP);
    }
}
