/*
 * Plays the day and night cycle and enemy arrivals on a cleared grid. A move with dayCountdown at
 * 0 brings the day and walls; a full, blocked board brings the night, and the enemy and danger
 * countdowns drive the warnings, spawns and bosses. SwipeTests sets up tiles and keys, and Play
 * dumps the screen.
 */
using System;
using Xunit;

public class NightTests
{
    [Fact]
    public void TheFirstNightLasts25TurnsDaybreakWallsTheCharactersAndAFullBlockedBoardBringsTheNight()
    {
        Grid grid = Play.GridOf(Play.ToGame());
        GameSessionData session = SwipeTests.Session;
        Assert.Equal(25, session.maxDayCount);
        // The countdown starts one below maxDayCount: 25 turns counted from 24 down to 0.
        Assert.Equal(24, session.dayCountdown);

        CharacterTile hero = SwipeTests.Clear(grid, 0, 0);
        CharacterTile enemy = SwipeTests.Put(grid, new CharacterTile(grid, 0, 0), 1000, 3, 0);
        session.dayCountdown = 0;
        SwipeTests.Key("DownArrow", 1.5f);
        string day = Play.Screen();
        Assert.Contains("FSprite newday", day);
        Assert.Contains("FSplitSprite sun", day);
        // Walls are raised only after the daybreak banner is dismissed with Space, not when it
        // appears.
        Assert.False(hero.wallsProtection);
        Play.Do("key Space", "wait 1.5");
        Assert.True(hero.wallsProtection);
        Assert.True(enemy.wallsProtection);

        SwipeTests.Clear(grid, 0, 0);
        // With every cell filled, the move below leaves the board blocked, which brings the night
        // and cuts maxDayCount from 25 to 20.
        SwipeTests.Fill(grid);
        string printed = SwipeTests.Key("LeftArrow", 1.5f);
        string night = Play.Screen();
        Assert.Contains("sound: wartimeintro0", printed);
        Assert.Contains("FSprite newnight", night);
        Assert.Contains("FSplitSprite moon", night);
        Assert.Equal(20, session.maxDayCount);
        Play.Do("key Space", "wait 1.5");
        Assert.False(hero.wallsProtection);
    }

    [Fact]
    public void AWarningComesBeforeEachEnemyAndTheKillMilestoneBringsABoss()
    {
        Grid grid = Play.GridOf(Play.ToGame());
        GameSessionData session = SwipeTests.Session;
        CharacterTile hero = SwipeTests.Clear(grid, 0, 0);
        session.kills = 3;
        // With enemyCountdown 2 and dangerZoneCountdown 1, the first move only sounds the warning
        // and the second spawns the enemy.
        session.enemyCountdown = 2;
        session.dangerZoneCountdown = 1;
        Assert.Contains("sound: warningloop0", SwipeTests.Key("RightArrow"));
        Assert.Equal(0, CountEnemies(grid));
        Assert.Contains("sound: skeletonbase0", SwipeTests.Key("UpArrow"));
        Assert.Equal(1, CountEnemies(grid));
        Assert.True(session.enemyCountdown > session.dangerZoneCountdown);

        SwipeTests.Clear(grid, 0, 0);
        hero.characterData.attack = 64;
        SwipeTests.Put(grid, new CharacterTile(grid, 0, 0), 1000, 0, 1);
        // Killing the enemy takes kills from 59 to 60, which sets bossOn to 1000002; the next
        // move, with no spawn possible, turns it into 1002.
        session.kills = 59;
        SwipeTests.Key("RightArrow");
        Assert.Equal(1000002, session.bossOn);
        session.enemyCountdown = int.MaxValue;
        SwipeTests.Key("LeftArrow");
        Assert.Equal(1002, session.bossOn);
        // The boss spawn gives an enemy of type 1005 and leaves bossOn at 2.
        session.enemyCountdown = 1;
        session.dangerZoneCountdown = 0;
        Assert.Contains("sound: skeletonboss0", SwipeTests.Key("UpArrow", 8f));
        Assert.Equal(1005, Array.Find(grid.tiles, t => t is CharacterTile && t != hero).type1);
        Assert.Equal(2, session.bossOn);
    }

    [Fact]
    public void ATileRemovedBeforeItsWallsShowLeavesNoWallsBehind()
    {
        Grid grid = Play.GridOf(Play.ToGame());
        SwipeTests.Clear(grid, 0, 0);
        CharacterTile enemy = SwipeTests.Put(grid, new CharacterTile(grid, 0, 0), 1000, 3, 0);
        // Removing the tile at once must leave no castle wall sprite in the dump half a second
        // later.
        enemy.SetWallsProtection(true);
        enemy.Remove();
        Assert.DoesNotContain("bg_castle", Play.Do("wait 0.5", "dump"));
    }

    static int CountEnemies(Grid grid)
    {
        // Enemies are the character tiles whose type is 1000 or more.
        return Array.FindAll(grid.tiles, t => t is CharacterTile c && c.type1 >= 1000).Length;
    }
}
