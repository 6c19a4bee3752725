using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The game saves after every turn and on quit, and the next start resumes the
/// same board.
/// </summary>
public class SaveTests
{
    /// <summary>The grid and its background (kills, moon) of the last screen dump, sorted.</summary>
    static List<string> Board(string printed)
    {
        string[] lines = printed.Substring(printed.LastIndexOf("PageGame (")).Split('\n');
        List<string> board = new List<string>();
        bool inBoard = false;
        foreach (string line in lines.Skip(1))
        {
            if (!line.StartsWith("   "))
            {
                inBoard = line.StartsWith("  Grid (") || line.StartsWith("  GridBg (");
                if (!line.StartsWith("  "))
                {
                    break;
                }
            }
            // The losange sprites show day on a first start even at night (left as found).
            if (inBoard && !line.Contains("grid_losange_"))
            {
                board.Add(line);
            }
        }
        board.Sort();
        return board;
    }

    [Fact]
    public void NextStartResumesTheBoardLeftAtQuit()
    {
        string folder = Play.NewSaveFolder();
        string first = Play.Run(folder, "wait 2", "tap 0 0", "wait 3", "key LeftArrow", "wait 1", "key UpArrow", "wait 1",
            "key RightArrow", "wait 1", "key DownArrow", "wait 1", "key LeftArrow", "wait 2", "dump");
        string second = Play.Run(folder, "wait 2", "tap 0 0", "wait 3", "dump");

        List<string> board = Board(first);
        Assert.True(board.Count(l => l.Contains("Tile (")) >= 2, string.Join("\n", board));
        Assert.Equal(board, Board(second));
    }

    [Fact]
    public void EveryTurnEndSavesTheSessionThatTheNextReadGivesBack()
    {
        string folder = Play.NewSaveFolder();
        Grid grid = Play.GridOf(Play.ToGame(folder));
        GameSessionData session = GenericProgressData.Instance.currentGameSession;
        int turns = session.turns;
        foreach (string key in new[] { "LeftArrow", "UpArrow", "RightArrow", "DownArrow" })
        {
            // A turn that ends on a tutorial lasts 0.5 s more (its bubble's delay).
            Play.Do("key " + key, "wait 1.5");
            Assert.False(grid.TurnPending());

            GameSessionData saved = new GameSessionData(session.sessionId);
            Assert.Equal(session.turns, saved.turns);
            Assert.Equal(session.dayCountdown, saved.dayCountdown);
            Assert.Equal(session.enemyCountdown, saved.enemyCountdown);
            Assert.Equal(grid.tiles.Select(t => t == null ? "" : t.GetType().Name + t.type1 + "@" + t.r + t.c),
                saved.tiles.Select(t => t == null ? "" : t.GetType().Name + t.type1 + "@" + t.r + t.c));
        }
        Assert.True(session.turns > turns);

        // The stats and the hero's data, and the turn snapshot that rewinding reads.
        session.PickWeapon(3);
        session.KillEnemy(1001);
        session.bossOn = 1002;
        Main.instance.TrySaving();
        GameSessionData read = new GameSessionData(session.sessionId);
        Assert.Equal(session.kills, read.kills);
        Assert.Equal(1002, read.bossOn);
        Assert.Equal(session.weaponPicks, read.weaponPicks);
        Assert.Equal(session.enemyKills, read.enemyKills);
        CharacterTile hero = read.tiles.OfType<CharacterTile>().Single(t => t.type1 == 0);
        CharacterTile live = grid.tiles.OfType<CharacterTile>().Single(t => t.type1 == 0);
        Assert.Equal(live.characterData.life, hero.characterData.life);
        Assert.Equal(live.characterData.remainingLife, hero.characterData.remainingLife);
        Assert.True(hero.characterData.IsGoodGuy());
        Assert.True(File.Exists(Path.Combine(folder, "gamesession" + session.sessionId, "turn" + session.turns + ".data")));
    }
}
