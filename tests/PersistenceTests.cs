using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 6: the game's own save data (GenericProgressData, GameSessionData, TutoManager) written
/// and read back through BinaryUtils and FileUtils.
/// </summary>
public class PersistenceTests
{
    static string SaveFolder()
    {
        string folder = Play.NewSaveFolder();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
        return folder;
    }

    [Fact]
    public void GameSessionSavedByTheGamePageReadsBackItsStatsAndTheHerosData()
    {
        string folder = Play.NewSaveFolder();
        Play.ToGame(folder);
        GameSessionData session = GenericProgressData.Instance.currentGameSession;
        session.PickWeapon(3);
        session.KillEnemy(1001);
        session.bossOn = 1002;

        Main.instance.TrySaving();

        GameSessionData read = new GameSessionData(session.sessionId);
        // SaveTests checks turns, countdowns and tile places; here the stats and the hero's data.
        Assert.Equal(session.kills, read.kills);
        Assert.Equal(1002, read.bossOn);
        Assert.Equal(session.weaponPicks, read.weaponPicks);
        Assert.Equal(session.enemyKills, read.enemyKills);
        CharacterTile hero = read.tiles.OfType<CharacterTile>().Single(t => t.type1 == 0);
        Grid grid = null;
        for (int i = 0; i < Main.instance.currentPage.GetChildCount(); i++)
        {
            grid = Main.instance.currentPage.GetChildAt(i) as Grid ?? grid;
        }
        CharacterTile live = grid.tiles.OfType<CharacterTile>().Single(t => t.type1 == 0);
        Assert.Equal(live.characterData.life, hero.characterData.life);
        Assert.Equal(live.characterData.remainingLife, hero.characterData.remainingLife);
        Assert.True(hero.characterData.IsGoodGuy());
        // The turn snapshot that rewinding reads.
        Assert.True(File.Exists(Path.Combine(folder, "gamesession" + session.sessionId, "turn" + session.turns + ".data")));
    }

    [Fact]
    public void MissingOrTruncatedGameSessionFileGivesTheDefaults()
    {
        string folder = SaveFolder();
        GameSessionData fresh = new GameSessionData(90);
        Assert.Empty(fresh.tiles);
        Assert.Equal(int.MaxValue, fresh.enemyCountdown);
        Assert.Equal(20, fresh.maxDayCount);
        Assert.Equal(-1, fresh.lastRewindTurn);

        fresh.KillEnemy(1000);
        fresh.dayCountdown = 7;
        BinaryUtils.Save("gamesession90.data", fresh);
        Assert.Equal(7, new GameSessionData(90).dayCountdown);
        Assert.Equal(1, new GameSessionData(90).enemyKills[1000]);

        string path = Path.Combine(folder, "gamesession90.data");
        byte[] bytes = File.ReadAllBytes(path);
        File.WriteAllBytes(path, bytes.Take(bytes.Length / 2).ToArray());
        GameSessionData truncated = new GameSessionData(90);
        Assert.Equal(0, truncated.kills);
        Assert.Equal(0, truncated.dayCountdown);
        Assert.Empty(truncated.enemyKills);
    }

    [Fact]
    public void GenericProgressKeepsSessionIdAndPlayTimeAndFallsBackToDefaults()
    {
        GenericProgressData data = GenericProgressData.Instance;
        int sessionId = data.sessionId;
        float playDuration = data.playDuration;
        string folder = SaveFolder();
        try
        {
            data.sessionId = 41;
            data.playDuration = 123f;
            data.Save();
            float saved = data.playDuration;
            Assert.True(saved >= 123f);

            data.sessionId = 0;
            data.playDuration = 0;
            data.Load();
            Assert.Equal(41, data.sessionId);
            Assert.Equal(saved, data.playDuration);

            string path = Path.Combine(folder, "generic_progress.data");
            File.WriteAllBytes(path, File.ReadAllBytes(path).Take(6).ToArray());
            data.Load();
            Assert.Equal(0, data.sessionId);
            Assert.Equal(0f, data.playDuration);

            data.sessionId = 41;
            File.Delete(path);
            data.Load();
            Assert.Equal(0, data.sessionId);
        }
        finally
        {
            data.sessionId = sessionId;
            data.playDuration = playDuration;
            data.ResetCurrentGameSession();
        }
    }

    [Fact]
    public void TutoManagerRemembersShownTutorialsInItsFileAndForgetsOnABadFile()
    {
        string folder = SaveFolder();
        string path = Path.Combine(folder, "tutostate_0.bin");
        TutoManager.instance.Save();
        byte[] before = File.ReadAllBytes(path);
        try
        {
            File.Delete(path);
            TutoManager.instance.Load();
            Assert.False(TutoManager.instance.IsTutoAlreadyShown(TutoType.RewindMore));

            TutoManager.instance.TutoHasBeenShown(TutoType.RewindMore);
            TutoManager.instance.Load();
            Assert.True(TutoManager.instance.IsTutoAlreadyShown(TutoType.RewindMore));
            Assert.False(TutoManager.instance.IsTutoAlreadyShown(TutoType.MaxLifePotion));

            // Version 0, a count of 5 entries, then nothing.
            File.WriteAllBytes(path, new byte[] { 0, 0, 0, 0, 5, 0, 0, 0 });
            TutoManager.instance.Load();
            Assert.False(TutoManager.instance.IsTutoAlreadyShown(TutoType.RewindMore));
        }
        finally
        {
            File.WriteAllBytes(path, before);
            TutoManager.instance.Load();
        }
    }
}
