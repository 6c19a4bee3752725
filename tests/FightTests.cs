/*
 * Sets up fights on a cleared grid and checks how a hero's attack wears the enemy's life and
 * shield, and the attacker's own attack. It also checks when two tiles may fight at all.
 * SwipeTests places the tiles and presses keys, and Play dumps the screen.
 */
using System;
using Xunit;

public class FightTests
{
    [Fact]
    public void TheHeroAttacksTheEnemyItStopsByGetsStruckBackThenKillsItAndTheKillsBadgeCounts()
    {
        Grid grid = Play.GridOf(Play.ToGame());
        CharacterTile hero = SwipeTests.Clear(grid, 0, 0);
        CharacterTile enemy = SwipeTests.Put(grid, new CharacterTile(grid, 0, 0), 1000, 0, 2);

        // A pooled Character keeps its last damage label for 500 ms of real time (a Threading.Timer),
        // and adds new damage to it; let an earlier test's label lapse.
        System.Threading.Thread.Sleep(1500);
        SwipeTests.Key("RightArrow", 0.1f);
        string screens = "";
        for (int i = 0; i < 20; i++)
        {
            // Twenty dumps, 0.1 s apart, catch the short-lived "-1" damage label that appears
            // while the hero is struck back.
            screens += Play.Do("wait 0.1", "dump");
        }
        Assert.Same(hero, SwipeTests.At(grid, 0, 2));
        Assert.Equal(9, enemy.characterData.remainingLife);
        Assert.Equal(19, hero.characterData.remainingLife);
        Assert.Contains("FLabel \"-1\"", screens);

        // An attack of 32 kills the enemy in one hit; kills going from 4 to 5 must show on the
        // kills badge.
        hero.characterData.attack = 32;
        SwipeTests.Session.kills = 4;
        string printed = SwipeTests.Key("RightArrow");
        Assert.Contains("sound: skeletondeath0", printed);
        Assert.DoesNotContain(enemy, grid.tiles);
        Assert.False(enemy.isOnStage);
        Assert.Equal(5, SwipeTests.Session.kills);
        string badge = Play.Screen();
        badge = badge.Substring(badge.IndexOf("GridBgLosangeKills"));
        // In the dump, the badge's count label is the sixth line from the line naming
        // GridBgLosangeKills.
        Assert.StartsWith("FLabel \"5\"", badge.Split('\n')[5].Trim());
    }

    /// <summary>
    /// First row: attack 5 against shield 2 takes 3 life (10 to 7), breaks the shield to 0 and
    /// lowers the attack to 3. Second row: attack 2 against shield 5 leaves the life at 10, lowers
    /// the shield to 3 and the attack to 1. Third row: 12 against no shield stops the life at 0
    /// rather than -2 and lowers the attack to 11.
    /// </summary>
    [Theory]
    [InlineData(5, 2, 10, 7, 0, 3)]
    [InlineData(2, 5, 10, 10, 3, 1)]
    [InlineData(12, 0, 10, 0, 0, 11)]
    public void DamageIsAttackOverDefenseTheShieldBreaksAndTheAttackerWears(int attack, int defense, int life, int lifeAfter, int defenseAfter, int attackAfter)
    {
        Grid grid = Play.GridOf(Play.ToGame());
        CharacterTile hero = SwipeTests.Clear(grid, 0, 0);
        CharacterTile enemy = SwipeTests.Put(grid, new CharacterTile(grid, 0, 0), 1000, 0, 1);
        hero.characterData.attack = attack;
        enemy.characterData.defense = defense;
        enemy.characterData.remainingLife = life;
        hero.characterData.AttackEnemy(enemy.characterData);
        Assert.Equal(lifeAfter, enemy.characterData.remainingLife);
        Assert.Equal(defenseAfter, enemy.characterData.defense);
        Assert.Equal(attackAfter, hero.characterData.attack);
        Assert.Equal(lifeAfter == 0, enemy.characterData.IsDead());
    }

    [Fact]
    public void ACopyWithNoViewTakesTheHitAndAnUncappedRepeatKeepsTheSkillsMaxTurns()
    {
        CharacterData hero = new CharacterData(Levels.Instance.GetCharacter(0));
        // A Clone has no tile or view, yet AttackEnemy must still take the full 5 off its life.
        CharacterData copy = new CharacterData(Levels.Instance.GetCharacter(1000)).Clone();
        hero.attack = 5;
        hero.AttackEnemy(copy);
        Assert.Equal(copy.life - 5, copy.remainingLife);

        copy.AddTemporarySkill(CharacterDataSkills.GoodGuy, 5);
        copy.EndOfTurn(2);
        // With -1 as its last argument, adding the skill again leaves maxTurns at 5; the remaining
        // count ends at 4.
        copy.AddTemporarySkill(CharacterDataSkills.GoodGuy, 1, -1);
        Assert.Equal(4, copy.temporarySkills[0].remainingTurns);
        Assert.Equal(5, copy.temporarySkills[0].maxTurns);
    }

    [Fact]
    public void OnlyFoesFightAndWallsStopFights()
    {
        Grid grid = Play.GridOf(Play.ToGame());
        CharacterTile hero = SwipeTests.Clear(grid, 0, 0);
        CharacterTile e0 = SwipeTests.Put(grid, new CharacterTile(grid, 0, 0), 1000, 0, 1);
        CharacterTile e1 = SwipeTests.Put(grid, new CharacterTile(grid, 0, 0), 1001, 0, 2);
        GridTile item = SwipeTests.Put(grid, new AttackTile(grid, 0, 0), 0, 0, 3);
        Assert.True(hero.CanFightWithTile(e0));
        Assert.True(e0.CanFightWithTile(hero));
        Assert.False(e0.CanFightWithTile(e1));
        Assert.False(hero.CanFightWithTile(item));
        // Walls on the hero block fights in both directions, not only the hero's attacks.
        hero.SetWallsProtection(true);
        Assert.False(hero.CanFightWithTile(e0));
        Assert.False(e0.CanFightWithTile(hero));
    }
}
