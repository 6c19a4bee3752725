using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 2: the game's data files read through the engine stand-in (Resources, TextAsset) and
/// MiniJSON by Settings, Levels and SocialManager.
/// </summary>
public class DataTests
{
    [Fact]
    public void CharactersFileGivesTheHeroAndSixEnemiesThroughLevels()
    {
        Settings.Instance.ClearCache();
        Levels.Instance.ClearCache();

        CharacterData hero = new CharacterData(Levels.Instance.GetCharacter(0));
        Assert.True(hero.IsGoodGuy());
        Assert.False(hero.IsBadGuy());
        Assert.Equal(hero.life, hero.remainingLife);
        Assert.True(hero.life > 0);
        for (int id = 1000; id <= 1005; id++)
        {
            JsonCharacter json = Levels.Instance.GetCharacter(id);
            CharacterData enemy = new CharacterData(json);
            Assert.True(enemy.IsBadGuy(), "id " + id);
            Assert.False(enemy.IsFriendWith(hero), "id " + id);
            Assert.False(string.IsNullOrEmpty(json.GetAsset()));
            Assert.False(string.IsNullOrEmpty(json.GetBgAsset()));
            Assert.False(string.IsNullOrEmpty(json.GetName()));
        }
        // CharacterTile.CheckDowngrade and Merge stop on null below 1000 and above 1005.
        Assert.Null(Levels.Instance.GetCharacter(999));
        Assert.Null(Levels.Instance.GetCharacter(1006));
        Assert.Null(Levels.Instance.GetCharacter(1));
    }

    [Fact]
    public void EnemyLivesLeaveRoomForStartingAndMergedLife()
    {
        // Grid starts early 1000s with RXRandom.Range(7, 10) remaining life, at most 9.
        Assert.True(Levels.Instance.GetCharacter(1000).GetLife() >= 9);
        // A merge gives the next id's life and the sum of both remaining lives.
        for (int id = 1000; id < 1005; id++)
        {
            int life = Levels.Instance.GetCharacter(id).GetLife();
            Assert.True(Levels.Instance.GetCharacter(id + 1).GetLife() >= 2 * life, "id " + (id + 1));
        }
    }

    [Fact]
    public void SocialManagerReadsItsLeaderboardsAndKeepsTheBestScoreInItsFile()
    {
        string folder = Play.NewSaveFolder();
        Play.Start(folder);
        Play.Do("wait 0.5");

        Assert.True(SocialManager.Instance.ReportScore(7, "total_kills"));
        Assert.False(SocialManager.Instance.ReportScore(5, "total_kills"));
        Assert.Throws<KeyNotFoundException>(() => SocialManager.Instance.ReportScore(5, "no_such_board"));
        Assert.True(File.Exists(Path.Combine(folder, "socialtobesent.bin")));

        SocialManager.Instance.Load();
        Assert.False(SocialManager.Instance.ReportScore(6, "total_kills"));
        Assert.True(SocialManager.Instance.ReportScore(8, "total_kills"));
    }
}
