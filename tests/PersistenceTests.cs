/*
 * Writes the game's save files into a fresh folder and reads them back. The checks cover game
 * sessions, the overall progress record, and the record of which tutorials were shown, and a
 * damaged file must fall back to defaults rather than partial values.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The game's own save data (GenericProgressData, GameSessionData, TutoManager) written and read
/// back through BinaryUtils and FileUtils.
/// </summary>
public class PersistenceTests
{
    static string SaveFolder()
    {
        string folder = Play.NewSaveFolder();
        // Setting the variable is process-wide, so later saves and loads in other tests also use
        // this folder.
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
        return folder;
    }

    [Fact]
    public void TruncatedGameSessionFileGivesTheDefaults()
    {
        string folder = Play.NewSaveFolder();
        Play.ToGame(folder);
        GameSessionData session = GenericProgressData.Instance.currentGameSession;
        session.KillEnemy(1000);
        Main.instance.TrySaving();
        // A new GameSessionData with the same id reads the saved file, so one kill of enemy 1000
        // must come back.
        Assert.Equal(1, new GameSessionData(session.sessionId).enemyKills[1000]);

        string path = Path.Combine(folder, "gamesession" + session.sessionId + ".data");
        byte[] bytes = File.ReadAllBytes(path);
        // Keeping only the first half of the file leaves a truncated read; every field must then
        // be at its default, with no half-read values.
        File.WriteAllBytes(path, bytes.Take(bytes.Length / 2).ToArray());
        GameSessionData truncated = new GameSessionData(session.sessionId);
        Assert.Equal(0, truncated.kills);
        Assert.Equal(0, truncated.dayCountdown);
        Assert.Empty(truncated.enemyKills);
    }

    [Fact]
    public void GenericProgressKeepsSessionIdAndPlayTime()
    {
        GenericProgressData data = GenericProgressData.Instance;
        SaveFolder();
        data.sessionId = 41;
        data.playDuration = 123f;
        data.Save();
        // Save may add elapsed play time, so the value kept after it, at least 123, is what Load
        // must restore.
        float saved = data.playDuration;
        Assert.True(saved >= 123f);

        data.sessionId = 0;
        data.playDuration = 0;
        data.Load();
        Assert.Equal(41, data.sessionId);
        Assert.Equal(saved, data.playDuration);
    }

    [Fact]
    public void TutoManagerRemembersShownTutorialsInItsFileAndForgetsOnABadFile()
    {
        string folder = SaveFolder();
        string path = Path.Combine(folder, "tutostate_0.bin");
        TutoManager.instance.Save();
        // The file is saved and kept here and written back in the finally block, so later tests
        // find the tutorial state unchanged.
        byte[] before = File.ReadAllBytes(path);
        try
        {
            File.Delete(path);
            TutoManager.instance.Load();
            Assert.False(TutoManager.instance.IsTutoAlreadyShown(TutoType.RewindMore));

            TutoManager.instance.TutoHasBeenShown(TutoType.RewindMore);
            // Load reads from the file, so the shown state must have been saved by
            // TutoHasBeenShown itself.
            TutoManager.instance.Load();
            Assert.True(TutoManager.instance.IsTutoAlreadyShown(TutoType.RewindMore));
            Assert.False(TutoManager.instance.IsTutoAlreadyShown(TutoType.MaxLifePotion));

            // Version 0, a count of 5 entries, then nothing.
            File.WriteAllBytes(path, new byte[] { 0, 0, 0, 0, 5, 0, 0, 0 });
            // A file that claims 5 entries but holds none must leave every tutorial marked as not
            // shown.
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
