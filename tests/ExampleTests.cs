/*
 * Plays the demo match from start to finish. It waits for the main menu after loading, starts the
 * demo, and presses resume each time the half-time pause menu offers it. It stops at the
 * statistics screen, checks the final clock and that each team's statistics label starts with its
 * score, then quits back to the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ExampleTests
{
    static string Text(string name)
    {
        return Harness.Find<Text>(name).text;
    }

    [Fact]
    public void DemoPlaysAMatchFromTheMainMenuToTheStatisticsAndBack()
    {
        Harness.Start("Loading");
        Assert.True(Host.RunUntil(() => Harness.Find<MenuMain>("MenuMain") != null, 60 * 30));

        Harness.Press("ButtonDemo");
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "Game", 10));
        Host.RunFrame();
        Assert.Equal("0:00", Text("Time"));

        // the half-time pause menu has its resume button; the statistics screen has none
        int resumed = 0;
        Assert.True(Host.RunUntil(() =>
        {
            if (GameObject.Find("ButtonResume") != null)
            {
                Harness.Press("ButtonResume");
                resumed++;
            }
            return GameObject.Find("MenuPause") != null && GameObject.Find("ButtonResume") == null;
        }, 60 * 60 * 20));

        Assert.True(resumed >= 1);
        // The clock reads minutes before the colon, so a final "90:00" gives 90: the match must
        // have run its full time.
        Assert.True(int.Parse(Text("Time").Split(':')[0]) >= 90);
        Assert.Equal(Text("Score (1)"), Text("LabelStatsTeam1").Split('\n')[0]);
        Assert.Equal(Text("Score (2)"), Text("LabelStatsTeam2").Split('\n')[0]);

        Harness.Press("ButtonQuitMatch");
        Assert.True(Host.RunUntil(() => Harness.Find<MenuMain>("MenuMain") != null, 60 * 5));
        Assert.Equal("Menu", Application.loadedLevelName);
    }
}
