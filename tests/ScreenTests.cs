/*
 * The quit test runs the player in its own process and presses Escape twice, dumping the screen
 * after each press. It counts the page dumps printed before the quit: none on the title, one on
 * the game page. The resize test lays the game page out in landscape and then in portrait, and
 * checks where the grid and the buttons end up.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ScreenTests
{
    [Theory]
    [InlineData("title", 0)]
    [InlineData("game", 1)]
    public void EscapeQuitsAfterOnApplicationQuitOnceNoPopupIsLeftToClose(string page, int dumpsBeforeQuit)
    {
        string folder = Play.NewSaveFolder();
        string[] toPage = page == "game" ? new[] { "wait 2", "tap 0 0", "wait 3" } : new[] { "wait 2" };
        // On a first start the game page shows the Welcome bubble: the first Escape only closes it.
        string printed = Play.Run(folder, toPage.Concat(new[] { "key Escape", "wait 1", "dump", "key Escape", "wait 1", "dump" }).ToArray());

        // Each dump starts a line with "Page" followed by a name and " (", so counting those lines
        // counts the screens printed before the quit.
        Assert.Equal(dumpsBeforeQuit, Regex.Matches(printed, "^Page\\w+ \\(", RegexOptions.Multiline).Count);
        Assert.Single(Regex.Matches(printed, "exit_running_time"));
        // The quit line is the last thing printed: no later key or dump printed anything.
        Assert.Contains("exit_running_time", printed.TrimEnd().Split('\n').Last());
    }

    [Fact]
    public void ResizeLaysTheGamePageOutAgainWithTheGridFittingTheNewShape()
    {
        Play.ToGame();
        Play.Do("resize 960 640", "wait 0.5");
        PageGame page = (PageGame)Main.instance.currentPage;
        Grid grid = Play.Nodes(page).OfType<Grid>().Single();
        FPageGameButton[] buttons = Play.Nodes(page).OfType<FPageGameButton>().ToArray();

        // After "resize 960 640" the screen width reads 480.
        Assert.Equal(480f, Futile.screen.width);
        // Landscape: the buttons make a column on the left, the grid fills the band beside it.
        Assert.Equal(new Vector2(PageGame.MENU_SIZE * 0.5f, 0f), grid.GetPosition());
        // Scaled, the grid fits within the 320 height and within the width left beside the menu.
        Assert.True(grid.height * grid.scale <= 320f && grid.width * grid.scale <= 480f - PageGame.MENU_SIZE);
        Assert.All(buttons, b => Assert.True(b.x < -grid.width * grid.scale * 0.5f && b.x == buttons[0].x));
        // The buttons of the column sit at three different heights.
        Assert.Equal(3, buttons.Select(b => b.y).Distinct().Count());

        Play.Do("resize 640 960", "wait 0.5");
        Assert.Equal(new Vector2(0f, PageGame.MENU_SIZE * 0.5f), grid.GetPosition());
        // In portrait the buttons form a row under the grid instead.
        Assert.All(buttons, b => Assert.True(b.y < -grid.height * grid.scale * 0.5f && b.y == buttons[0].y));
    }
}
