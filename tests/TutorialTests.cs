/*
 * Checks tutorial display in two ways. Scripted sessions are run against one save folder, and the
 * tutorial names logged in their output are read back. TutoManager is also driven directly through
 * a turn. The session test relies on the save folder carrying the shown tutorials from one run to
 * the next, while the direct test clears that record first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Tutorials shown at the end of a turn, remembered in the save folder; the
/// TutoManager queue rules they rest on.
/// </summary>
public class TutorialTests
{
    /// <summary>
    /// Collects the type name after each "TutoManager show type=" in log order, keeping duplicates
    /// so that a repeat shows up in the count.
    /// </summary>
    static List<string> Shown(string printed)
    {
        return Regex.Matches(printed, "TutoManager show type=(\\w+)").Select(m => m.Groups[1].Value).ToList();
    }

    /// <summary>
    /// Builds a run script from the opening waits, tap and dump, then one arrow key per turn
    /// cycling Left, Up, Right, Down, so turns = 5 ends on a second LeftArrow.
    /// </summary>
    static string[] Session(int turns)
    {
        List<string> lines = new List<string>() { "wait 2", "tap 0 0", "wait 3", "dump" };
        string[] keys = { "LeftArrow", "UpArrow", "RightArrow", "DownArrow" };
        for (int i = 0; i < turns; i++)
        {
            lines.Add("key " + keys[i % 4]);
            lines.Add("wait 0.8");
        }
        // A tutorial logged at the last turn's end shows 0.5 s later: let it show before the quit.
        lines.Add("wait 1");
        return lines.ToArray();
    }

    [Fact]
    public void FirstTurnShowsTheWelcomeAndLaterOnesOnceEachAndTheNextStartShowsNoneAgain()
    {
        string folder = Play.NewSaveFolder();
        // Both runs share the folder, so the second starts from whatever the first saved.
        string first = Play.Run(folder, Session(30));
        string second = Play.Run(folder, Session(30));

        List<string> shownFirst = Shown(first);
        Assert.Equal("GridShow", shownFirst[0]);
        // Welcome is searched for only from the dumped game screen onward.
        Assert.Contains("\"Welcome\"", first.Substring(first.IndexOf("PageGame (")));
        Assert.True(shownFirst.Count >= 2, "no tutorial after the first turn");
        // Equal counts mean no tutorial type was logged twice.
        Assert.Equal(shownFirst.Distinct().Count(), shownFirst.Count);
        Assert.Empty(Shown(second).Intersect(shownFirst));
        Assert.DoesNotContain("\"Welcome\"", second);
    }

    [Fact]
    public void EndOfTurnShowsTheMostImportantValidRequestOnlyOnceGridShowWasShown()
    {
        Play.Start();
        Play.Do("wait 1");
        TutoManager tutos = TutoManager.instance;
        // Clears the shown record so that earlier tests cannot decide the outcome.
        tutos.ResetTutos();

        tutos.StartOfTurn();
        tutos.RequestShowTutoEndOfTurn(TutoType.PeaceTime, null, Vector2.zero, null);
        // GridShow has not been shown yet, so the queued request does not show.
        Assert.False(tutos.EndOfTurn());

        tutos.TutoHasBeenShown(TutoType.GridShow);
        tutos.StartOfTurn();
        tutos.RequestShowTutoEndOfTurn(TutoType.Overwhelm, null, Vector2.zero, null);
        tutos.RequestShowTutoEndOfTurn(TutoType.PeaceTime, null, Vector2.zero, null);
        tutos.RequestShowTutoEndOfTurn(TutoType.ItemIgnored, null, Vector2.zero, null);
        Assert.True(tutos.EndOfTurn());
        Assert.False(tutos.IsTutoAlreadyShown(TutoType.PeaceTime));
        // Of the three requests, only PeaceTime is expected to be displayed and recorded during
        // this wait.
        string printed = Play.Do("wait 1");

        Assert.Contains("\"Day\"", Play.Screen());
        Assert.True(tutos.IsTutoAlreadyShown(TutoType.PeaceTime));
        Assert.False(tutos.IsTutoAlreadyShown(TutoType.Overwhelm));
        Assert.False(tutos.IsTutoAlreadyShown(TutoType.ItemIgnored));
        // Once a type is recorded, an immediate request for it is refused.
        Assert.False(tutos.RequestShowTutoNow(TutoType.PeaceTime, 0, null, Vector2.zero, null));
    }
}
