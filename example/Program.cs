using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: plays the engine host's part. Loads "Loading", waits for the main menu, presses its
/// demo button as a player would, and runs the demo match to full time, pressing resume when the
/// pause menu shows at half time or before overtime. It prints the HUD's clock (each new match
/// minute) and score, the statistics screen, then presses Quit and ends at the main menu.
/// </summary>
public static class Program
{
    // Generous frame limits (60 frames a second): nothing here should take this long.
    const int LoadFrames = 60 * 30;
    const int MatchFrames = 60 * 60 * 30;

    public static int Main()
    {
        Scenes.Register();
        Application.LoadLevel("Loading");
        Host.RunFrame();

        if (!Host.RunUntil(MainMenuUp, LoadFrames))
            return Fail("the main menu did not come up");
        Console.WriteLine("Main menu is up; pressing Demo.");
        Press("ButtonDemo");

        if (!Host.RunUntil(() => Application.loadedLevelName == "Game" && GameObject.Find("Time") != null, LoadFrames))
            return Fail("the demo match did not start");
        Host.RunFrame();
        Console.WriteLine("Demo match: " + Label("Name (1)") + " - " + Label("Name (2)"));

        string lastMinute = null;
        string lastScore = null;
        bool fullTime = Host.RunUntil(() =>
        {
            string clock = Label("Time");
            string score = Label("Score (1)") + ":" + Label("Score (2)");
            string minute = clock.Split(':')[0];
            if (score != lastScore || minute != lastMinute)
            {
                Console.WriteLine("  " + clock.PadRight(9) + score);
                lastScore = score;
                lastMinute = minute;
            }
            if (PauseMenuUp() && GameObject.Find("ButtonResume") != null)
            {
                Console.WriteLine("Break (half time or before overtime): pause menu up, pressing Resume.");
                Press("ButtonResume");
            }
            // the statistics screen is the pause menu without its resume button
            return PauseMenuUp() && GameObject.Find("ButtonResume") == null;
        }, MatchFrames);
        if (!fullTime)
            return Fail("the match did not reach full time");

        Console.WriteLine("Full time " + Label("Score (1)") + ":" + Label("Score (2)") + ". Statistics:");
        string[] names = Text("LabelStatsNames").Split('\n');
        string[] team1 = Text("LabelStatsTeam1").Split('\n');
        string[] team2 = Text("LabelStatsTeam2").Split('\n');
        Console.WriteLine("  " + "".PadRight(8) + Label("Name (1)").PadRight(12) + Label("Name (2)"));
        for (int i = 0; i < team1.Length; i++)
            Console.WriteLine("  " + (i < names.Length ? names[i] : string.Empty).PadRight(8) + team1[i].PadRight(12) + (i < team2.Length ? team2[i] : string.Empty));

        Console.WriteLine("Pressing Quit.");
        Press("ButtonQuitMatch");
        if (!Host.RunUntil(() => Application.loadedLevelName == "Menu" && MainMenuUp(), LoadFrames))
            return Fail("did not return to the main menu");
        Console.WriteLine("Back at the main menu.");
        return 0;
    }

    static bool MainMenuUp()
    {
        GameObject manager = GameObject.Find("MenuManager");
        return manager != null && manager.GetComponent<MenuManager>().CurrentMenu is MenuMain;
    }

    static bool PauseMenuUp()
    {
        return GameObject.Find("MenuPause") != null;
    }

    static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    // The text of the named label, on one line.
    static string Label(string name)
    {
        return Text(name).Replace('\n', ' ');
    }

    static void Press(string name)
    {
        GameObject.Find(name).GetComponent<Button>().onClick.Invoke();
    }

    static int Fail(string what)
    {
        Console.WriteLine("Stopped: " + what + " (frame " + Host.frameCount + ").");
        return 1;
    }
}
