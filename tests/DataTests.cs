/*
 * Checks that the characters file gives the hero under id 0 and six enemies under ids 1000 to
 * 1005, and that SocialManager keeps one best score per board and restores it from its save file
 * on Load.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

/// <summary>
/// The game's data files read through the engine stand-in (Resources, TextAsset) and
/// MiniJSON by Settings, Levels and SocialManager.
/// </summary>
public class DataTests
{
    [Fact]
    public void CharactersFileGivesTheHeroAndSixEnemiesThroughLevels()
    {
        // Both caches are cleared first, so the test does not depend on what an earlier test left
        // in them.
        Settings.Instance.ClearCache();
        Levels.Instance.ClearCache();

        CharacterData hero = new CharacterData(Levels.Instance.GetCharacter(0));
        Assert.True(hero.IsGoodGuy());
        Assert.False(hero.IsBadGuy());
        Assert.Equal(hero.life, hero.remainingLife);
        Assert.True(hero.life > 0);
        // Ids 1000 to 1005 inclusive are the six enemies.
        for (int id = 1000; id <= 1005; id++)
        {
            CharacterData enemy = new CharacterData(Levels.Instance.GetCharacter(id));
            Assert.True(enemy.IsBadGuy(), "id " + id);
            Assert.False(enemy.IsFriendWith(hero), "id " + id);
        }
        // CharacterTile.CheckDowngrade and Merge stop on null below 1000 and above 1005.
        Assert.Null(Levels.Instance.GetCharacter(999));
        Assert.Null(Levels.Instance.GetCharacter(1006));
        Assert.Null(Levels.Instance.GetCharacter(1));
    }

    [Fact]
    public void SocialManagerReadsItsLeaderboardsAndKeepsTheBestScoreInItsFile()
    {
        string folder = Play.NewSaveFolder();
        Play.Start(folder);
        Play.Do("wait 0.5");

        // 7 is a new best and 5 is not; a board name that is not known throws rather than
        // returning false.
        Assert.True(SocialManager.Instance.ReportScore(7, "total_kills"));
        Assert.False(SocialManager.Instance.ReportScore(5, "total_kills"));
        Assert.Throws<KeyNotFoundException>(() => SocialManager.Instance.ReportScore(5, "no_such_board"));
        Assert.True(File.Exists(Path.Combine(folder, "socialtobesent.bin")));

        // After Load, 6 still loses to the 7 read back from the file and 8 beats it, so the best
        // score survived the reload.
        SocialManager.Instance.Load();
        Assert.False(SocialManager.Instance.ReportScore(6, "total_kills"));
        Assert.True(SocialManager.Instance.ReportScore(8, "total_kills"));
    }
}
