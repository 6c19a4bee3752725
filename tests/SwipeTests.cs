/*
 * Sets up the 4 by 4 board by hand, reaching private grid members through reflection, then checks
 * slides, merges, spawn odds and item values. Cell (r, c) is held at tiles[r * 4 + c]. Clear
 * empties the board but the hero and holds off enemy spawns, Put adds tiles, and Key hides any
 * bubble before it plays a key.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SwipeTests
{
    /// <summary>
    /// Lets reflection reach the private fields and methods of GridTile and Grid.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    internal static GameSessionData Session => GenericProgressData.Instance.currentGameSession;

    internal static CharacterTile Hero(Grid grid)
    {
        return grid.GetRemainingHero();
    }

    /// <summary>Empties the board but the hero, puts the hero at (r, c) and stops enemy spawns.</summary>
    internal static CharacterTile Clear(Grid grid, int r, int c)
    {
        CharacterTile hero = Hero(grid);
        for (int i = 0; i < grid.tiles.Length; i++)
        {
            if (grid.tiles[i] != null && grid.tiles[i] != hero)
            {
                // Removes the tile from the scene; the next line then empties its cell, which
                // Remove is not relied on to do.
                grid.tiles[i].Remove();
            }
            grid.tiles[i] = null;
        }
        // The hero is moved without animation, so it is already at (r, c) when the cell is set.
        hero.GoTo(r, c, true);
        hero.MoveNotAnimated();
        grid.tiles[r * 4 + c] = hero;
        // Both countdowns are set out of reach, so no enemy or danger zone comes during the test.
        Session.enemyCountdown = Session.dangerZoneCountdown = int.MaxValue - 1;
        return hero;
    }

    /// <summary>Puts a tile of that kind and level at (r, c), as the grid adds tiles.</summary>
    internal static T Put<T>(Grid grid, T tile, int type1, int r, int c) where T : GridTile
    {
        // The type is set first, and the private row and column next, because the private add
        // method places the tile from these fields.
        tile.InitType(type1);
        typeof(GridTile).GetField("_r", Any).SetValue(tile, r);
        typeof(GridTile).GetField("_c", Any).SetValue(tile, c);
        typeof(Grid).GetMethod("AddNewTileInTheBoardNotAnimated", Any).Invoke(grid, new object[] { tile });
        return tile;
    }

    /// <summary>Closes any tutorial bubble, then plays one key and lets the turn run.</summary>
    internal static string Key(string name, float wait = 3f)
    {
        ContextualPopupManager.Instance.Hide();
        return Play.Do("key " + name, "wait " + wait.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    internal static GridTile At(Grid grid, int r, int c)
    {
        return grid.tiles[r * 4 + c];
    }

    /// <summary>Fills every cell but the hero's with items, no two equal items side by side.</summary>
    internal static void Fill(Grid grid)
    {
        for (int i = 0; i < 16; i++)
        {
            if (grid.tiles[i] == null)
            {
                // Checkerboard by row plus column: i = 5 is (1, 1), even, so attack; i = 6 is (1,
                // 2), odd, so defense. All are level 0, so no two neighbours can merge.
                GridTile item = (i / 4 + i % 4) % 2 == 0 ? new AttackTile(grid, 0, 0) : new DefenseTile(grid, 0, 0);
                Put(grid, item, 0, i / 4, i % 4);
            }
        }
    }

    static void Give(ProgressTile item, int level, CharacterTile character)
    {
        item.InitType(level);
        // Applies the item's effect straight to the character, without a slide.
        item.MergeActionOnCharacter(character);
    }

    internal static int Count(Grid grid)
    {
        return Array.FindAll(grid.tiles, t => t != null).Length;
    }

    [Fact]
    public void DragOrArrowSlidesMergesTakesAnItemAndBringsOneTileUnlessBlocked()
    {
        Grid grid = Play.GridOf(Play.ToGame());
        CharacterTile hero = Clear(grid, 0, 0);
        Put(grid, new DefenseTile(grid, 0, 0), 1, 0, 3);
        Put(grid, new AttackTile(grid, 0, 0), 0, 1, 0);
        Put(grid, new AttackTile(grid, 0, 0), 0, 1, 2);
        int turns = Session.turns;

        ContextualPopupManager.Instance.Hide();
        // A 15-unit drag is too short to count: the turn count and the hero stay the same.
        Play.Do("swipe 0 0 15 0", "wait 2");
        Assert.Equal(turns, Session.turns);
        Assert.Same(hero, At(grid, 0, 0));

        // A 40-unit drag slides right: the hero goes from (0, 0) to (0, 3) and takes the level-1
        // defense (defense 4), the two level-0 attacks in row 1 merge into one level-1 attack at
        // (1, 3), and one new tile enters, giving 3 tiles.
        Play.Do("swipe 0 0 40 0", "wait 3");
        Assert.Equal(turns + 1, Session.turns);
        Assert.Same(hero, At(grid, 0, 3));
        Assert.Equal(4, hero.characterData.defense);
        Assert.IsType<AttackTile>(At(grid, 1, 3));
        Assert.Equal(1, At(grid, 1, 3).type1);
        Assert.Equal(3, Count(grid));
        GridTile entered = Array.Find(grid.tiles, t => t != null && t != hero && t != At(grid, 1, 3));
        Assert.True(entered.c >= 2, "the new tile slides from the left edge as far as it can");

        Clear(grid, 0, 3);
        Fill(grid);
        Key("RightArrow", 0.1f);
        // On a full board with no merge, the key moves the grid off x 0 for a moment, but no turn
        // passes and all 16 tiles stay.
        Assert.NotEqual(0f, grid.x);
        Play.Do("wait 2");
        Assert.Equal(turns + 1, Session.turns);
        Assert.Same(hero, At(grid, 0, 3));
        Assert.Equal(16, Count(grid));
    }

    [Fact]
    public void AHeroWithMoreThan16AttackMeetsEnemiesSoonerAndFindsFewerWeapons()
    {
        Grid grid = Play.GridOf(Play.ToGame());
        // Attack 20 is above 16.
        Clear(grid, 0, 0).characterData.attack = 20;
        Session.kills = 10;
        MethodInfo resetEnemyCountdown = typeof(Grid).GetMethod("ResetEnemycountDown", Any);
        MethodInfo regularNewTile = typeof(Grid).GetMethod("GetRegularNewTile", Any);
        int weapons = 0;
        for (int i = 0; i < 400; i++)
        {
            // The countdowns are reset 400 times; each time they must fall in 3 to 6 and in 2 to
            // 4.
            resetEnemyCountdown.Invoke(grid, new object[] { false, 0 });
            Assert.InRange(Session.enemyCountdown, 3, 6);
            Assert.InRange(Session.dangerZoneCountdown, 2, 4);
            if (regularNewTile.Invoke(grid, null) is AttackTile) weapons++;
        }
        // A 9% chance: about 36 weapons; 72 lies six deviations above.
        Assert.True(weapons < 72, weapons + " weapons");
    }

    [Fact]
    public void AnItemLevelDoublesItsValueAndAValueShowsTheLowestItemReachingIt()
    {
        // Level 3 is worth 16; 15 maps to level 3 too, since no lower level reaches 15.
        Assert.Equal(16, ProgressTile.MergeValue(3));
        Assert.Equal(3, ProgressTile.TypeFromMergeValue(16));
        Assert.Equal(3, ProgressTile.TypeFromMergeValue(15));
    }

    [Fact]
    public void ItemsRaiseAttackAndDefenseOnlyUpwardFoodHealsToTheMaxAndOnlyEqualsMerge()
    {
        Grid grid = Play.GridOf(Play.ToGame());
        CharacterTile hero = Clear(grid, 0, 0);
        // A value of 0 maps to no level.
        Assert.Equal(-1, ProgressTile.TypeFromMergeValue(0));

        Give(new AttackTile(grid, 0, 0), 2, hero);
        Give(new AttackTile(grid, 0, 0), 0, hero);
        // Attack stays 8 after the level-0 weapon: a weaker item does not lower it.
        Assert.Equal(8, hero.characterData.attack);
        Give(new DefenseTile(grid, 0, 0), 1, hero);
        Assert.Equal(4, hero.characterData.defense);
        hero.characterData.remainingLife = 15;
        Give(new HealthTile(grid, 0, 0), 1, hero);
        // Level-1 food heals 15 to 19; the next one stops at 20 rather than 23.
        Assert.Equal(19, hero.characterData.remainingLife);
        Give(new HealthTile(grid, 0, 0), 1, hero);
        Assert.Equal(20, hero.characterData.remainingLife);
        Give(new HealthTile(grid, 0, 0), 2, hero);
        // Level-2 food raises life itself to 21.
        Assert.Equal(21, hero.characterData.life);

        AttackTile a0 = Put(grid, new AttackTile(grid, 0, 0), 0, 1, 0);
        AttackTile other = Put(grid, new AttackTile(grid, 0, 0), 0, 1, 1);
        DefenseTile d0 = Put(grid, new DefenseTile(grid, 0, 0), 0, 1, 2);
        AttackTile a1 = Put(grid, new AttackTile(grid, 0, 0), 1, 1, 3);
        CharacterTile e0 = Put(grid, new CharacterTile(grid, 0, 0), 1000, 2, 0);
        CharacterTile e1 = Put(grid, new CharacterTile(grid, 0, 0), 1000, 2, 1);
        CharacterTile e2 = Put(grid, new CharacterTile(grid, 0, 0), 1001, 2, 2);
        // Only equal items of the same kind merge; the hero can go onto an item, enemies merge
        // with enemies of the same type, and wall protection blocks a merge.
        Assert.True(a0.CanMergeOnTile(other));
        Assert.False(a0.CanMergeOnTile(d0));
        Assert.False(a0.CanMergeOnTile(a1));
        Assert.False(a0.CanMergeOnTile(hero));
        Assert.True(hero.CanMergeOnTile(a1));
        Assert.True(e0.CanMergeOnTile(e1));
        Assert.False(e0.CanMergeOnTile(e2));
        Assert.False(e0.CanMergeOnTile(hero));
        e1.SetWallsProtection(true);
        Assert.False(e0.CanMergeOnTile(e1));

        e1.characterData.remainingLife = 7;
        // Two type-1000 enemies, the second with 7 life left, merge into type 1001 with life 20
        // and 17 left.
        e0.Merge(e1);
        Assert.Equal(1001, e0.type1);
        Assert.Equal(20, e0.characterData.life);
        Assert.Equal(17, e0.characterData.remainingLife);
    }
}
